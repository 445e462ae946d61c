/*
 * Defines UpdateScoreInfo, the entry NetRequestManager queues, saves and uploads, and the handler
 * for the upload reply. The handler raises the update-score event carrying only the result code;
 * ParseReceieve reads the body as a base NetDataBase, logging and returning null on a parse
 * exception.
 */
using UnityEngine;

namespace CALVINEX
{
    [System.Serializable]
    public class UpdateScoreInfo
    {
        public string userid;
        public string key;
        public int type;
        public int score;
        public long time;
    }

    public class UpdateScoreHandler : INetworkHandlerBase
    {
        public void Execute(NetDataBase data, NetCode code)
        {
            NetEventArgs arg = new NetEventArgs();
            arg.code = code;
            Singleton<MREventSystem>.Instance.FireUpdateScoreInfoEvent(this, arg);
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
                Debug.Log("Parse update score Exception : " + ex.Message);
            }
            return data;
        }
    }
}
