/*
 * Handles the receive-gift response. ParseReceieve reads JSON into NetResGetGift, a list of
 * MRGiftData, and Execute places that object in a GetGiftDataArg on success and fires the
 * receive-gift event for every code.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CALVINEX
{
    [System.Serializable]
    public class NetResGetGift : NetDataBase
    {
        public List<MRGiftData> gifts;
    }

    public class ReceieveGiftHandler : INetworkHandlerBase
    {
        public void Execute(NetDataBase data, NetCode code )
        {
            GetGiftDataArg arg = new GetGiftDataArg();
            arg.code = code;
            if (code == NetCode.RespondSuccess)
            {
                NetResGetGift data1 = data as NetResGetGift;
                if (data != null)
                {
                    arg.data = data1;
                }
            }
            // Listeners get the code even on failure, when arg.data is left unset.
            Singleton<MREventSystem>.Instance.FireReceieveGiftInfoEvent(this,arg);
        }

        public NetDataBase ParseReceieve(string param)
        {
            NetDataBase dataBase = null;
            try
            {
                dataBase = JsonUtility.FromJson<NetResGetGift>(param);
            }
            catch (System.Exception ex)
            {
                Debug.Log("Parse Receieve Gift Exception : " + ex.Message);
            }
            return dataBase;
        }

    }
}
