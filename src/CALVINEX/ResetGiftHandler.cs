/*
 * Reports the reset-gift result through the reset-gift event with only the code. ParseReceieve
 * reads the body as a base NetDataBase, logging and returning null if parsing throws.
 */
using UnityEngine;

namespace CALVINEX
{
    public class ResetGiftHandler : INetworkHandlerBase
    {
        public void Execute(NetDataBase data, NetCode code)
        {
            NetEventArgs arg = new NetEventArgs();
            arg.code = code;
            Singleton<MREventSystem>.Instance.FireResetGiftInfoEvent(this, arg);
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
                Debug.Log("Parse Reset Gift Exception : " + ex.Message);
            }
            return data;
        }
    }
}
