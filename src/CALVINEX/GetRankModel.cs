/*
 * Serializable payloads for leaderboard queries and replies, with no logic of their own. There are
 * two request shapes, and the second adds a userids list and a score. The response holds a list of
 * LeadboardInfo rows plus an integer self field.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CALVINEX
{
    [System.Serializable]
    public class LeadboardInfo
    {
        public string nickname;
        public int score;
        public string profile;
        public int mrid;
        public MRBasicGameDatas gamedata;
    }

    [System.Serializable]
    public class NetReqFetchLeadBoardOld : NetDataBase
    {
        public int mrid;
        public string type;
        public List<int> ids;

        public string leveltype;
        public string levelid;
    }

    [System.Serializable]
    public class NetReqFetchLeadBoard : NetDataBase
    {
        public List<int> ids;
        public int mrid;
        public string type;
        public List<string> userids;

        public string leveltype;
        public string levelid;

        public int score;
    }

    [System.Serializable]
    public class NetResFetchLeadboard : NetDataBase
    {
        public List<LeadboardInfo> rank;
        public int self;
    }
}
