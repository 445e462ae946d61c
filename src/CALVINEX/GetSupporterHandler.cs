/*
 * Declares the supporter response, a nickname and a profile string on top of NetDataBase, and a
 * handler whose ParseReceieve reads that type from JSON, logging and returning null when parsing
 * throws.
 */
using UnityEngine;

namespace CALVINEX
{
    [System.Serializable]
    public class NetResGetSupporter : NetDataBase
    {
        public string nickname;
        public string profile;
    }

    public class GetSupporterHandler : INetworkHandlerBase
    {
        public void Execute(NetDataBase param,NetCode code)
        {
        }

        public NetDataBase ParseReceieve(string param)
        {
            NetDataBase data = null;
            try
            {
                data = JsonUtility.FromJson<NetResGetSupporter>(param);
            }
            catch(System.Exception ex)
            {
                Debug.Log("Parse Get supporter receieve error : " + ex.Message);
            }
            return data;
        }
    }
}
