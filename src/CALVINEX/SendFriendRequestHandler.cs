/*
 * Passes the send-friend-request outcome on as a NetEventArgs with just its code. Execute never
 * reads the parsed object, which ParseReceieve builds as a bare NetDataBase, or null on a parse
 * exception.
 */
using UnityEngine;

namespace CALVINEX
{
    public class SendFriendRequestHandler : INetworkHandlerBase
    {
        public void Execute(NetDataBase data, NetCode code)
        {
            NetEventArgs eArgs = new NetEventArgs();
            eArgs.code = code;
            Singleton<MREventSystem>.Instance.FireSendFriendReqInfoEvent(this, eArgs);
        }

        public NetDataBase ParseReceieve(string param)
        {
            NetDataBase data = null;
            try
            {
                data = JsonUtility.FromJson<NetDataBase>(param);
            }
            catch (System.Exception ex)
            {
                Debug.Log("Parse Send Friend Request Handler Exception : " + ex.Message);
            }
            return data;
        }
    }
}
