/*
 * Describes the friend-list request and its response. The request carries a list of integer IDs,
 * and the response is a list of FriendsData entries, each with profile fields and basic game data.
 * FetchFriendsHandler parses the reply JSON into NetResFetchFriendsData. Its Execute forwards that
 * data with the result code as FetchFriendsArgs through the fetch-friends event.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CALVINEX
{
    /// <summary>
    /// 拉取好友列表请求
    /// </summary>
    [System.Serializable]
    public class NetReqFetchFriendsData : NetDataBase
    {
        public List<int> ids;
    }

    /// <summary>
    /// 好友数据实体类
    /// </summary>
    [System.Serializable]
    public class FriendsData
    {
        public string nickname;
        public string profile;
        public int mrid;
        public string userid;
        public MRBasicGameDatas gamedata;
    }

    /// <summary>
    /// 拉取好友列表返回
    /// </summary>
    [System.Serializable]
    public class NetResFetchFriendsData : NetDataBase
    {
        public List<FriendsData> friends;
    }

    /// <summary>
    /// 获取好友列表处理
    /// </summary>
    public class FetchFriendsHandler : INetworkHandlerBase
    {
        public void Execute(NetDataBase data, NetCode code)
        {
            FetchFriendsArgs resultData = new FetchFriendsArgs();
            resultData.code = code;
            if (code == NetCode.RespondSuccess)
            {
                // A null or differently typed argument leaves resultData.data unset and logs an
                // error. The event below still fires with the code.
                NetResFetchFriendsData friendsData = data as NetResFetchFriendsData;
                if (friendsData != null)
                {
                    resultData.data = friendsData;                  
                }
                else
                {
                    Debug.LogError("Fetch friends data error !");
                }
            }
            Singleton<MREventSystem>.Instance.FireFetchFriendsDataEvent(this, resultData);
        }

        public NetDataBase ParseReceieve(string param)
        {
            NetDataBase dataBase = null;
            try
            {
                dataBase = JsonUtility.FromJson<NetResFetchFriendsData>(param);
            }
            catch (System.Exception e)
            {
                // Exceptions from JsonUtility are logged and swallowed, and null is returned.
                Debug.Log("Parse FetchFriends Data Exception : " + e.Message);
            }
            return dataBase;
        }       
    }
}
