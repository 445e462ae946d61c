/*
 * Builds and sends the client's account, friend, gift, purchase, leaderboard and score requests.
 * Each public call builds a JSON body with SimpleJson or JsonUtility and sends it through
 * NetworkManager as a ProtocolMessage on the route NetworkManager.Router gives its request type.
 * Two kinds of work wait for LateUpdate while the network is reachable: profile changes merged by
 * Mark into a static JsonObject and sent as one update, and score entries kept in a queue saved to
 * PlayerPrefs and uploaded head first, one at a time. Init must run before the queue methods,
 * since it creates the queue and subscribes the upload handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJson;
using System;

namespace CALVINEX
{
    [Serializable]
    public class NetReqPurchaseData : NetDataBase
    {
        public int mrid;         // userid
        public string orderid;          // order id
        public long date;              // request order time , UTC .
        public string platform;         // payment platform
        public string productid;       // product id 
        public float cost;              // product cost
    }

    public class NetRequestManager : Singleton<NetRequestManager>
    {
        /// <summary>
        /// PlayerPrefs key under which the pending score queue is stored as JSON, so unsent scores
        /// survive a restart.
        /// </summary>
        private const string SCORE_INFOS = "scoreInfo";
        /// <summary>
        /// Static so the static Mark can fill it; null means no pending profile changes, and
        /// LateUpdate sends and clears it.
        /// </summary>
        private static JsonObject m_userProfileCache;
        /// <summary>
        /// Scores waiting to be uploaded, oldest first; only index 0 is ever sent, and it is
        /// removed after a success reply.
        /// </summary>
        private List<UpdateScoreInfo> m_scoreInfos;
        /// <summary>
        /// True while an upload of the head entry awaits its reply; it keeps LateUpdate and
        /// CheckScoreInfo from sending the entry again.
        /// </summary>
        private bool m_updatingScore;
        /// <summary>
        /// Set by SetUpdateAllFlag for the rest of the frame in which UpdateAllUserData sent the
        /// whole profile.
        /// </summary>
        private bool m_updateAll;

        // helper method for user profile update.
        public static void Mark(JsonObject obj)
        {
            // Changes are dropped, not kept, until the profile has a nonzero MrID.
            if (Singleton<MRData>.Instance.UserProfile.MrID == 0)
                return;
            // The first Mark after a flush starts a new cache stamped with mrid, userid and the
            // UTC time of that first change.
            if (m_userProfileCache == null)
            {
                m_userProfileCache = new JsonObject();
                if (!m_userProfileCache.ContainsKey("mrid"))
                {
                    m_userProfileCache.Add("mrid", Singleton<MRData>.Instance.UserProfile.MrID);
                    m_userProfileCache.Add("userid", Singleton<MRData>.Instance.UserProfile.UserID);
                    m_userProfileCache.Add("date", MRGameUtility.GetUTCTime());
                }
            }
            // Later marks overwrite earlier values per key: Mark({coins:5}) then Mark({coins:7})
            // before the next LateUpdate sends coins once, as 7.
            foreach (KeyValuePair<string,object> pair in obj)
			{
				m_userProfileCache [pair.Key] = pair.Value;
			}
        }

        public void MarkScore(UpdateScoreInfo info)
        {
            // Scores made before an MrID exists are discarded rather than queued.
            if (Singleton<MRData>.Instance.UserProfile.MrID == 0)
                return;
            m_scoreInfos.Add(info);
            // Saved at once so the entry survives if the app closes before it is uploaded.
            SaveScoreInfo();
        }

        void LateUpdate()
        {
            // With no connection, both the profile cache and the score queue wait for a later
            // frame.
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                if (m_userProfileCache != null)
                {
                    // If UpdateAllUserData already sent the full profile this frame, the cached
                    // field changes are dropped instead of being sent as a separate update.
                    if (m_updateAll)
                    {
                        Debug.Log("Remove auto update operation !");
                        m_userProfileCache = null;
                    }
                    else
                    {
                        Debug.Log("Start auto update operation !");
                        UpdateUserData();
                        m_userProfileCache = null;
                    }
                }
                // Only the head entry is sent; the next one waits until HandlerScoresUpload clears
                // m_updatingScore.
                if (m_scoreInfos != null && m_scoreInfos.Count != 0 && !m_updatingScore)
                {
                    Singleton<NetRequestManager>.Instance.UpdateScore(m_scoreInfos[0]);
                    m_updatingScore = true;
                }
            }
        }

        /// <summary>
        /// Must run once before the score methods, since m_scoreInfos is null until LoadScoreInfos
        /// creates it; a second call would add HandlerScoresUpload to the event again.
        /// </summary>
        public void Init()
        {
            m_userProfileCache = null;
            m_updatingScore = false;
            m_updateAll = false;
            LoadScoreInfos();
            Singleton<MREventSystem>.Instance.UpdateScoreInfoHandler += new EventHandler<NetEventArgs>(HandlerScoresUpload);
        }

        private void LoadScoreInfos()
        {
            // A missing key returns the empty default, which leads to a fresh empty queue.
            string json = PlayerPrefs.GetString(SCORE_INFOS, string.Empty);
            if (!string.IsNullOrEmpty(json))
            {
                m_scoreInfos = MRGameUtility.FromJson<UpdateScoreInfo>(json);
            }
            else
            {
                m_scoreInfos = new List<UpdateScoreInfo>();
            }
        }

        /// <summary>
        /// Same as MarkScore but without the MrID check, so the entry is queued even before an
        /// account exists.
        /// </summary>
        public void AddScoreInfo(UpdateScoreInfo info)
        {
            m_scoreInfos.Add(info);
            SaveScoreInfo();
        }

        /// <summary>
        /// Drops the oldest entry, the one just confirmed; an empty queue is left as it is and
        /// nothing is saved.
        /// </summary>
        public void RemoveScoreInfo()
        {
            if (m_scoreInfos.Count > 0)
            {
                m_scoreInfos.RemoveAt(0);
                SaveScoreInfo();
            }
        }

        public void SaveScoreInfo()
        {
            // The whole queue is rewritten after each add or remove, so PlayerPrefs matches the
            // in-memory list.
            PlayerPrefs.SetString(SCORE_INFOS, MRGameUtility.ToJson(m_scoreInfos));
        }

        /// <summary>
        /// Starts the head upload on demand, with the same guards LateUpdate uses: reachable
        /// network, non-empty queue, nothing in flight.
        /// </summary>
        public void CheckScoreInfo()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
                return;
            if (m_scoreInfos.Count <= 0)
                return;
            if (m_updatingScore)
                return;
            Singleton<NetRequestManager>.Instance.UpdateScore(m_scoreInfos[0]);
            m_updatingScore = true;
        }

        /// <summary>
        /// On success the confirmed head is removed and the next one can go. On failure the
        /// in-flight flag is cleared, so the same entry is retried by the loop.
        /// </summary>
        private void HandlerScoresUpload(object obj, NetEventArgs arg)
        {
            if (arg.code == NetCode.RespondSuccess)
            {
                RemoveScoreInfo();
                m_updatingScore = false;
            }
            else
            {
                // update error , next sync ....
                Debug.Log("Update info error !!");
                m_updatingScore = false;
            }
        }

        // create new CALVINEX account ,  bind uniquely device id when create ..
        public void CreateUserData()
        {
            // Account creation runs only while MrID is still zero, so the request carries mrid 0
            // and date 0 with the local userid, nickname and profile URL.
            if (Singleton<MRData>.Instance.UserProfile.MrID == 0)
            {
                Debug.Log("UserId------" + Singleton<MRData>.Instance.UserProfile.UserID);
                JsonObject json = new JsonObject();
                json.Add("mrid", Singleton<MRData>.Instance.UserProfile.MrID);
                json.Add("userid", Singleton<MRData>.Instance.UserProfile.UserID);
                json.Add("date", 0);
                json.Add("nickname", Singleton<MRData>.Instance.UserProfile.NickName);
                json.Add("profile", Singleton<MRData>.Instance.UserProfile.ProfileUrl);
                string msg = json.ToString();
                ProtocolMessage procotolMsg = new ProtocolMessage(NetworkManager.Router[NetRequestType.createuserdata], msg);
                Singleton<NetworkManager>.Instance.Send(procotolMsg);
            }
            else
            {
                Debug.Log("Already has mrid , can't create user multi times");
            }
        }

        // get userdata from mrserver , userid or mrid will used .
        public void GetUserData()
        {
            // Sends whichever identifiers the profile has: mrid when nonzero, userid when
            // non-empty; with neither, the body is just {}.
            JsonObject json = new JsonObject();
            if (Singleton<MRData>.Instance.UserProfile.MrID != 0)
            {
                json.Add("mrid", Singleton<MRData>.Instance.UserProfile.MrID);
            }
            if (!string.IsNullOrEmpty(Singleton<MRData>.Instance.UserProfile.UserID))
            {
                json.Add("userid", Singleton<MRData>.Instance.UserProfile.UserID);
            }
            string msg = json.ToString();
            ProtocolMessage procotolMsg = new ProtocolMessage(NetworkManager.Router[NetRequestType.getuserdata], msg);
            Singleton<NetworkManager>.Instance.Send(procotolMsg);
        }

        // get userdata from mrserver , userid or mrid will used .
        public void GetUserData(List<string> attributes)
        {
            JsonObject json = new JsonObject();
            if (Singleton<MRData>.Instance.UserProfile.MrID != 0)
            {
                json.Add("mrid", Singleton<MRData>.Instance.UserProfile.MrID);
            }
            if (!string.IsNullOrEmpty(Singleton<MRData>.Instance.UserProfile.UserID))
            {
                json.Add("userid", Singleton<MRData>.Instance.UserProfile.UserID);
            }
            // The requested attribute names go in a keys array; attributes must not be null, since
            // its Count is read.
            JsonArray array = new JsonArray();
            for (int i = 0; i < attributes.Count; i++)
            {
                array.Add(attributes[i]);
            }
            json.Add("keys", array);
            string msg = json.ToString();
            ProtocolMessage procotolMsg = new ProtocolMessage(NetworkManager.Router[NetRequestType.getuserdata], msg);
            Singleton<NetworkManager>.Instance.Send(procotolMsg);
        }

        public void UpdateOrderData(NetReqPurchaseData data)
        {
            if (Singleton<MRData>.Instance.UserProfile.MrID != 0)
            {
                // A null argument is replaced by a default NetReqPurchaseData, so a request with
                // empty fields and a new uuid is still sent.
                NetReqPurchaseData ndata = data ?? new NetReqPurchaseData();

                string msg = JsonUtility.ToJson(ndata);
                ProtocolMessage procotolMsg = new ProtocolMessage(NetworkManager.Router[NetRequestType.postorder], msg);
                Singleton<NetworkManager>.Instance.Send(procotolMsg);

            }
        }

        /// <summary>
        /// Sets m_updatingScore itself, so even a direct call holds back the queue loop until
        /// HandlerScoresUpload runs.
        /// </summary>
        public void UpdateScore(UpdateScoreInfo info)
        {
            string msg = JsonUtility.ToJson(info);
            ProtocolMessage procotolMsg = new ProtocolMessage(NetworkManager.Router[NetRequestType.updatescore], msg);
            Singleton<NetworkManager>.Instance.Send(procotolMsg);
            m_updatingScore = true;
        }

        public void UpdateAllUserData()
        {
            if (Singleton<MRData>.Instance.UserProfile.MrID != 0)
            {
                // Serialises the entire UserProfile with JsonUtility, unlike UpdateUserData, which
                // sends only the cached changes.
                string msg = JsonUtility.ToJson(Singleton<MRData>.Instance.UserProfile);
                ProtocolMessage procotolMsg = new ProtocolMessage(NetworkManager.Router[NetRequestType.updateuserdata], msg);
                Singleton<NetworkManager>.Instance.Send(procotolMsg);

                // Raises m_updateAll until the end of this frame, so LateUpdate discards the
                // profile cache instead of sending it alongside the full upload.
                StartCoroutine(SetUpdateAllFlag());
            }
        }

        // update user datas with the cached profile changes.
        public void UpdateUserData()
        {
            // Reads m_userProfileCache as filled by Mark; LateUpdate calls this only when the
            // cache is non-null.
            if (Singleton<MRData>.Instance.UserProfile.MrID != 0)
            {
                string msg = m_userProfileCache.ToString();
                ProtocolMessage procotolMsg = new ProtocolMessage(NetworkManager.Router[NetRequestType.updateuserdata], msg);
                Singleton<NetworkManager>.Instance.Send(procotolMsg);
                // Clearing the cache lets the next Mark start a new batch with fresh mrid, userid
                // and date.
                m_userProfileCache = null;
            }
        }

        public void UpdateUserData(string content)
        {
            if (Singleton<MRData>.Instance.UserProfile.MrID != 0)
            {
                // Sends content as the body unchanged, with no mrid added.
                ProtocolMessage procotolMsg = new ProtocolMessage(NetworkManager.Router[NetRequestType.updateuserdata], content);
                Singleton<NetworkManager>.Instance.Send(procotolMsg);
            }
        }

		public void UpdateUserData(JsonObject elements){
			if (Singleton<MRData>.Instance.UserProfile.MrID != 0)
            {
                Debug.Log("Update User Data !");
                // mrid comes from the profile, and every key of elements is then copied in beside
                // it.
                JsonObject msgData = new JsonObject();
                msgData.Add("mrid", Singleton<MRData>.Instance.UserProfile.MrID);
                foreach (KeyValuePair<string,object> p in elements)
                {
                    msgData.Add(p.Key, p.Value);
                }
                string msg = msgData.ToString();
                ProtocolMessage procotolMsg = new ProtocolMessage(NetworkManager.Router[NetRequestType.updateuserdata], msg);
                Singleton<NetworkManager>.Instance.Send(procotolMsg);
            }
            else
            {
                Debug.Log("CALVINEX ID is undefined , update user profile not execute !");
            }
		}

        // remove friend request .
        public void RemoveFriendRequest(int friendid)
        {
            if (Singleton<MRData>.Instance.UserProfile.MrID != 0)
            {
                // Sends the caller's mrid and the friend id; with no MrID only a log line is
                // written.
                JsonObject msgINFO = new JsonObject();
                msgINFO.Add("mrid", Singleton<MRData>.Instance.UserProfile.MrID);
                msgINFO.Add("friendid", friendid);
                string msg = msgINFO.ToString();
                ProtocolMessage msgProtocol = new ProtocolMessage(NetworkManager.Router[NetRequestType.removefriendrequest], msg);
                Singleton<NetworkManager>.Instance.Send(msgProtocol);
            }
            else
            {
                Debug.Log("Remove FriendRequest Error !!");
            }
        }

        public void SendFriendRequest(int friendid)
        {
            // Gated on IsLogined rather than on a nonzero MrID like the other friend calls.
            if (Singleton<MRData>.Instance.UserProfile.IsLogined)
            {
                Debug.Log("Send Friend Request !");
                JsonObject msgINFO = new JsonObject();
                msgINFO.Add("mrid", Singleton<MRData>.Instance.UserProfile.MrID);
                msgINFO.Add("friendid", friendid);
                string msg = msgINFO.ToString();
                ProtocolMessage msgProtocol = new ProtocolMessage(NetworkManager.Router[NetRequestType.sendfriendrequest], msg);
                Singleton<NetworkManager>.Instance.Send(msgProtocol);
            }
            else
            {
                Debug.Log("CALVINEX ID is undefined , send friend request faild");
            }
        }

        public void SearchFriend(int friendid)
        {
            // Both the searched id and the caller's MrID must be nonzero; the body carries only
            // friendid.
            if (friendid != 0)
                if (Singleton<MRData>.Instance.UserProfile.MrID != 0)
                {
                    JsonObject msgInfo = new JsonObject();
                    msgInfo.Add("friendid", friendid);
                    string msg = msgInfo.ToString();
                    ProtocolMessage msgProtocol = new ProtocolMessage(NetworkManager.Router[NetRequestType.searchfriend], msg);
                    Singleton<NetworkManager>.Instance.Send(msgProtocol);
                }
        }

        public void AddFriend(int friendId)
        {
            JsonObject msgInfo = new JsonObject();
            // Both ids must be nonzero; otherwise only a log line is written and nothing is sent.
            if (friendId != 0 && Singleton<MRData>.Instance.UserProfile.MrID != 0)
            {
                msgInfo.Add("mrid", Singleton<MRData>.Instance.UserProfile.MrID);
                msgInfo.Add("friendid", friendId);
                string msg = msgInfo.ToString();
                ProtocolMessage msgProtocol = new ProtocolMessage(NetworkManager.Router[NetRequestType.addfriend], msg);
                Debug.Log(msgProtocol);
                Singleton<NetworkManager>.Instance.Send(msgProtocol);
            }
            else
            {
                Debug.Log("CALVINEX ID OR Friend ID Invalid !");
            }
        }

        public void RemoveFriend(int friendId)
        {
            JsonObject msgInfo = new JsonObject();
            if (friendId != 0 && Singleton<MRData>.Instance.UserProfile.MrID != 0)
            {
                msgInfo.Add("mrid", Singleton<MRData>.Instance.UserProfile.MrID);
                msgInfo.Add("friendid", friendId);
                string msg = msgInfo.ToString();
                ProtocolMessage msgProtocol = new ProtocolMessage(NetworkManager.Router[NetRequestType.removefriend], msg);
                Debug.Log(msgProtocol);
                Singleton<NetworkManager>.Instance.Send(msgProtocol);
            }
            else
            {
                Debug.Log("CALVINEX ID OR Friend ID Invalid!");
            }
        }

        public void SendGiftToFriend(int friendid)
        {
            // After the gift request, the profile's GetSendFriendsGiftString result goes out as a
            // separate user-data update.
            if (friendid != 0 && Singleton<MRData>.Instance.UserProfile.MrID != 0)
            {
                JsonObject msgInfo = new JsonObject();
                msgInfo.Add("mrid", Singleton<MRData>.Instance.UserProfile.MrID);
                msgInfo.Add("friendid", friendid);
                string msg = msgInfo.ToString();
                ProtocolMessage msgProtocol = new ProtocolMessage(NetworkManager.Router[NetRequestType.sendGift], msg);
                Debug.Log(msgProtocol);
                Singleton<NetworkManager>.Instance.Send(msgProtocol);

                UpdateUserData(Singleton<MRData>.Instance.UserProfile.GetSendFriendsGiftString());
            }
        }

        public void ReceieveGift(List<MRGiftData> gifts)
        {
            // Requires both an MrID and a non-null list; the list object itself is placed in the
            // body for SimpleJson to serialise.
            if (Singleton<MRData>.Instance.UserProfile.MrID != 0&&gifts!=null)
            {
                JsonObject msgInfo = new JsonObject();
                msgInfo.Add("mrid", Singleton<MRData>.Instance.UserProfile.MrID);
                msgInfo.Add("gifts", gifts);
                string msg = msgInfo.ToString();
                ProtocolMessage msgProtocol = new ProtocolMessage(NetworkManager.Router[NetRequestType.receievegift], msg);
                Debug.Log(msg);
                Singleton<NetworkManager>.Instance.Send(msgProtocol);
            }
        }

        public void CheckRecipt(string item, string recipt)
        {
            // No MrID is checked here; the body holds only the item id and receipt.
            NetReqCheckReciptData data = new NetReqCheckReciptData();
            data.itemid = item;
            data.receipt = recipt;
            string msg = JsonUtility.ToJson(data);
            ProtocolMessage msgProtocol = new ProtocolMessage(NetworkManager.Router[NetRequestType.checkiapreceipt], msg);
            Singleton<NetworkManager>.Instance.Send(msgProtocol);
        }

        public void FetchFriends()
        {
            NetReqFetchFriendsData data = new NetReqFetchFriendsData();
            // The friend ids come straight from the profile's FriendList.
            data.ids = Singleton<MRData>.Instance.UserProfile.FriendList;
            string msg = JsonUtility.ToJson(data);
            ProtocolMessage msgProtocol = new ProtocolMessage(NetworkManager.Router[NetRequestType.fetchfriendlist], msg);
            Singleton<NetworkManager>.Instance.Send(msgProtocol);
        }

        public void GetNotice()
        {
            // The notice request needs no parameters, so an empty JSON object is sent.
            ProtocolMessage msgProtocol = new ProtocolMessage(NetworkManager.Router[NetRequestType.getnotice], "{}");
            Singleton<NetworkManager>.Instance.Send(msgProtocol);
        }

        /// <summary>
        /// Both overloads post to the same fetchleadboard route; only the serialised request type
        /// differs.
        /// </summary>
        public void FetchLeadboard(NetReqFetchLeadBoardOld info)
        {
            string msg = JsonUtility.ToJson(info);
            ProtocolMessage msgProtocol = new ProtocolMessage(NetworkManager.Router[NetRequestType.fetchleadboard], msg);
            Singleton<NetworkManager>.Instance.Send(msgProtocol);
        }

        public void FetchLeadboard(NetReqFetchLeadBoard info)
        {
            string msg = JsonUtility.ToJson(info);
            ProtocolMessage msgProtocol = new ProtocolMessage(NetworkManager.Router[NetRequestType.fetchleadboard], msg);
            Singleton<NetworkManager>.Instance.Send(msgProtocol);
        }

        /// <summary>
        /// Lookup by numeric ids goes under ids; the string overload below sends userids instead,
        /// on the same route.
        /// </summary>
        public void GetBasicUserData(List<int> ids)
        {
            JsonObject j = new JsonObject();
            j.Add("ids", ids);
            string msg = j.ToString();
            ProtocolMessage msgProtocol = new ProtocolMessage(NetworkManager.Router[NetRequestType.getbasicuserdatas], msg);
            Singleton<NetworkManager>.Instance.Send(msgProtocol);
        }

        public void GetBasicUserData(List<string> userids)
        {
            JsonObject j = new JsonObject();
            j.Add("userids", userids);
            string msg = j.ToString();
            ProtocolMessage msgProtocol = new ProtocolMessage(NetworkManager.Router[NetRequestType.getbasicuserdatas], msg);
            Singleton<NetworkManager>.Instance.Send(msgProtocol);
        }

        public void ResetGift(List<MRGiftData> datas)
        {
            // The gift list is sent whole under gifts, with the current mrid; nothing is sent
            // while MrID is zero.
            int mrid = Singleton<MRData>.Instance.UserProfile.MrID;
            if (mrid != 0)
            {
                JsonObject j = new JsonObject();
                j.Add("mrid", mrid);
                j.Add("gifts", datas);
                string msg = j.ToString();
                ProtocolMessage msgProtocol = new ProtocolMessage(NetworkManager.Router[NetRequestType.resetgift], msg);
                Singleton<NetworkManager>.Instance.Send(msgProtocol);
            }
        }

        /// <summary>
        /// StartCoroutine runs this up to the yield at once, so the flag is true for the rest of
        /// the frame, including that frame's LateUpdate, and WaitForEndOfFrame clears it after
        /// rendering.
        /// </summary>
        IEnumerator SetUpdateAllFlag()
        {
            m_updateAll = true;
            yield return new WaitForEndOfFrame();
            m_updateAll = false;
        }


    }
}
