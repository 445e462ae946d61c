/*
 * Receives another user's profile, nickname and level for a lookup by ID. ParseReceieve
 * deserializes the JSON into NetResSearchData. Execute packs that with the result code into a
 * SearchFriendArg and raises it through MREventSystem whatever the outcome.
 */
using UnityEngine;

namespace CALVINEX
{
    /// <summary>
    /// 根据用户ID获取详细信息数据类
    /// </summary>
    [System.Serializable]
    public class NetResSearchData : NetDataBase
    {
        public string profile;
        public string nickname;
        public int level;
    }

    /// <summary>
    /// 搜索好友处理类（注：此数据通过Request Api 的方式获取的）
    /// </summary>
    public class SearchFriendHandler : INetworkHandlerBase
    {
        public void Execute(NetDataBase data, NetCode code)
        {
            SearchFriendArg resultData = new SearchFriendArg();
            resultData.code = code;
            if (code == NetCode.RespondSuccess)
            {
                // A null argument also lands in the error branch, because `as` applied to null
                // yields null.
                NetResSearchData searchData = data as NetResSearchData;
                if (searchData != null)
                {
                    resultData.data = searchData;
                }
                else
                {
                    Debug.LogError("Fetch friends data error !");
                }
            }
            // Fired for failures too, with data unset and only the code filled in.
            Singleton<MREventSystem>.Instance.FireSearchFriendInfoEvent(this, resultData);
        }

        public NetDataBase ParseReceieve(string param)
        {
            NetDataBase dataBase = null;
            try
            {
                dataBase = JsonUtility.FromJson<NetResSearchData>(param);
            }
            catch (System.Exception e)
            {
                Debug.Log("Parse Search Friend Data Exception : " + e.Message);
            }
            return dataBase;
        }
    }
}
