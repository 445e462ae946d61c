/*
 * Handles the response to a basic-user-data request. ParseReceieve reads the JSON into
 * NetResGetBasicUserdata, whose list holds the returned MRBasicUserDatas entries. Execute passes
 * the code, and that object on success, to listeners in a GetBasicUserDatasArg.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CALVINEX
{
    [System.Serializable]
    public class NetResGetBasicUserdata : NetDataBase
    {
        public List<MRBasicUserDatas> userBasicDatas;
    }

    public class GetBasicUserDatasHandler : INetworkHandlerBase
    {
        public void Execute(NetDataBase param, NetCode code)
        {
            GetBasicUserDatasArg arg = new GetBasicUserDatasArg();
            arg.code = code;
            if (code == NetCode.RespondSuccess)
            {
                // Null here means ParseReceieve caught an exception or got nothing to parse; both
                // failure branches only log, and arg.data stays unset.
                if (param != null)
                {
                    NetResGetBasicUserdata data = param as NetResGetBasicUserdata;
                    if (data != null)
                    {
                        arg.data = data;
                        Debug.Log("Get Basic User Datas Success");
                    }
                    else
                    {
                        Debug.Log("Get Basic User Datas Error !");
                    }
                }
                else
                {
                    Debug.LogError("Get Basic User Data Param is Null !");
                }
            }
            // Raised on every path, so a failed request still reaches listeners with its code.
            Singleton<MREventSystem>.Instance.FireGetBasicUserDatasInfoEvent(this, arg);
        }

        public NetDataBase ParseReceieve(string param)
        {
            NetDataBase data = null;
            try
            {
                data = JsonUtility.FromJson<NetResGetBasicUserdata>(param);
            }
            catch (System.Exception ex)
            {
                Debug.Log("Parse get basic user data receieve error : " + ex.Message);
            }
            return data;
        }
    }
}
