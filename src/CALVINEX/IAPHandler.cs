/*
 * Handles the reply to a purchase receipt check. ParseReceieve logs the raw reply and reads it
 * into NetResCheckReciptData. Execute copies the item id and success flag into a PurcheseResultArg
 * and raises the purchase-verified event.
 */
using UnityEngine;

namespace CALVINEX
{
    public class IAPHandler : INetworkHandlerBase
    {
        public void Execute(NetDataBase data, NetCode code)
        {
            PurcheseResultArg arg = new PurcheseResultArg();
            arg.code = code;
            // arg.code tells whether the call came back as RespondSuccess, while arg.success is
            // the flag from the reply body, so listeners check both.
            if (code == NetCode.RespondSuccess)
            {
                if (data != null)
                {
                    NetResCheckReciptData restData = data as NetResCheckReciptData;
                    if (restData != null)
                    {
                        arg.itemid = restData.itemid;
                        arg.success = restData.success;
                        arg.code = code;
                        Singleton<MREventSystem>.Instance.FirePurcheseVerfiedEvent(this, arg);
                    }
                    else
                    {
                        Debug.LogError("Cast data to NetResCheckReciptData Error !");
                    }
                }
                else
                {
                    Debug.LogError("IAPHandler NetDataBase is Null !");
                }
            }
            // When the code is not success, the arg carries only the code; itemid and success keep
            // their defaults.
            Singleton<MREventSystem>.Instance.FirePurcheseVerfiedEvent(this, arg);
        }

        public NetDataBase ParseReceieve(string param)
        {
            NetDataBase data = null;
            try
            {
                Debug.Log("Start Parse Check Recipt Receieve string :");
                Debug.Log(param);
                data = JsonUtility.FromJson<NetResCheckReciptData>(param);
            }
            catch (System.Exception ex)
            {
                Debug.Log("Parse IAP Check Reciept Exception : " + ex.Message);
            }
            return data;
        }
    }
}
