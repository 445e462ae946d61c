/*
 * Raises the send-gift event with the response code alone. The parsed reply, a base NetDataBase
 * from ParseReceieve or null if the JSON throws, is not used by Execute.
 */
using UnityEngine;


namespace CALVINEX
{
    public class SendGiftHandler : INetworkHandlerBase
    {
        public void Execute(NetDataBase data, NetCode code)
        {
            NetEventArgs arg = new NetEventArgs();
            arg.code = code;
            Singleton<MREventSystem>.Instance.FireSendGiftInfoEvent(this, arg);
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
                Debug.Log("Parse SendGift Handler Exception : " + ex.Message);
            }
            return data;
        }
    }
}
