/*
 * Handles replies that are only parsed into the base NetDataBase type and then ignored, since
 * Execute has an empty body.
 */
using UnityEngine;

namespace CALVINEX {
    /// <summary>
    /// 底层保留数据处理
    /// </summary>
    public class DiscardHandler : INetworkHandlerBase
    {
        public void Execute(NetDataBase data, NetCode code)
        {
        }

        public NetDataBase ParseReceieve(string param)
        {
            NetDataBase dataBase = null;
            try
            {
                // A parse failure is logged and null is returned.
                dataBase = JsonUtility.FromJson<NetDataBase>(param);
            }
            catch (System.Exception e)
            {
                Debug.Log("Parse Discoard Data Exception : " + e.Message);
            }
            return dataBase;
        }
    }
}
