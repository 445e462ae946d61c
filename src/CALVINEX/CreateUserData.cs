/*
 * Holds the server's create-user response and the handler that parses and reports it.
 * ParseReceieve turns the JSON into NetResCreateUser. On success, Execute copies the payload and
 * the result code into a CreateUserResultArg, flags the social manager and raises the create-user
 * event.
 */
using UnityEngine;

namespace CALVINEX
{
    /// <summary>
    /// 创建用户网络返回数据实体类
    /// </summary>
    [System.Serializable]
    public class NetResCreateUser : NetDataBase
    {
        public int mrid;
        public string userid = string.Empty;
        public string nickname = string.Empty;
        public bool isbind;
    }

    /// <summary>
    /// 创建用户网络返回数据处理类
    /// </summary>
    public class CreateUserDataHandler : INetworkHandlerBase
    {
        //结果处理
        public void Execute(NetDataBase param, NetCode code)
        {
            CreateUserResultArg resultData = new CreateUserResultArg();
            resultData.code = code;
            if (code == NetCode.RespondSuccess)
            {
                if (param != null)
                {
                    NetResCreateUser createUserData = param as NetResCreateUser;
                    if (createUserData != null)
                    {
                        resultData.data = createUserData;
                    }
                    else
                    {
                        Debug.Log("Receive Create UserData Error !");
                    }
                    // The flag is set for any successful reply with a non-null payload, even when
                    // the cast above failed and no data was attached.
                    Singleton<GameManager>.Instance.SocialManager.IsSocialFirstBind = true;
                }
            }
            // Raised on every path, so a non-success code still reaches listeners, with data left
            // unset.
            Singleton<MREventSystem>.Instance.FireCreateUserResultEvent(this, resultData);
        }

        //返回数据解析
        public NetDataBase ParseReceieve(string param)
        {
            NetDataBase data = null;
            try
            {
                data = JsonUtility.FromJson<NetResCreateUser>(param);
            }
            catch (System.Exception e)
            {
                Debug.Log("Parse userdata error : " + e.Message);
            }
            return data;
        }
    }
}
