/*
 * Defines the add-friend request and response payloads and the handler that turns a server reply
 * into an event. ParseReceieve deserializes the reply JSON into NetResAddFriend. Execute then
 * wraps that object and the result code in an AddFriendResultArg and raises it through
 * MREventSystem.
 */
using UnityEngine;

namespace CALVINEX
{
    /// <summary>
    /// 发送好友请求数据类
    /// </summary>
    [System.Serializable]
    public class NetReqAddFriend : NetDataBase
    {
        public int mrid;
        public int friendid;
    }

    [System.Serializable]
    public class NetResAddFriend : NetDataBase
    {
        public int mrid;
    }

    /// <summary>
    /// 添加好友处理类
    /// </summary>
    public class AddFriendHandler : INetworkHandlerBase
    {
        //结果处理
        public void Execute(NetDataBase param, NetCode code)
        {
            // The event below is raised on every path, so listeners also hear of failures. Data is
            // set only when the code is success and the payload has the expected type.
            AddFriendResultArg resultData = new AddFriendResultArg();
            resultData.code = code;
            if (code == NetCode.RespondSuccess)
            {
                if (param != null)
                {
                    NetResAddFriend tempData = param as NetResAddFriend;
                    if (tempData != null)
                    {
                        resultData.data = tempData;
                        Debug.Log("Add Friend Success ! ");
                    }
                    else
                    {
                        Debug.Log("Receive Add Friend Error !");
                    }
                }
                else
                {
                    Debug.LogError("Add Friend Data Param is Null !");
                }
            }
            Singleton<MREventSystem>.Instance.FireAddFriendDataEvent(this, resultData);
        }

        //返回数据解析
        public NetDataBase ParseReceieve(string param)
        {
            // A parse exception is logged, not rethrown, so a malformed reply gives the caller
            // null.
            NetDataBase data = null;
            try
            {
                data = JsonUtility.FromJson<NetResAddFriend>(param);
            }
            catch (System.Exception e)
            {
                Debug.Log("Parse addfriend receieve error : " + e.Message);
            }
            return data;
        }
    }
}
