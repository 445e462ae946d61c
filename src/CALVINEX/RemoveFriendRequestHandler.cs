/*
 * Forwards the result of a remove-friend-request call as a bare NetEventArgs carrying only the
 * code. The reply body is parsed only as a NetDataBase, whose uuid is the one field JsonUtility
 * can fill.
 */
using UnityEngine;

namespace CALVINEX
{
    public class RemoveFriendRequestHandler : INetworkHandlerBase
    {
        public void Execute(NetDataBase data, NetCode code)
        {
            NetEventArgs args = new NetEventArgs();
            args.code = code;
            Singleton<MREventSystem>.Instance.FireRemoveFriendRequestEvent(this, args);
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
                Debug.Log("Parse Remove Friend Request Handler Exception : " + ex.Message);
            }
            return data;
        }
    }
}
