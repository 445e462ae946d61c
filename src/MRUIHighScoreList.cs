/*
 * Leaderboard pop-up with two data paths. ShowHighScore asks the game-center service for the
 * selected level's global scores, and OnReadGameCenterScores writes up to ten formatted scores
 * into fixed slots and then loads those players' names and pictures. The other path runs on
 * events: a successful score-update event fills _reqInfo for the all-time board and sends a fetch,
 * and the reply is cached and drawn by UpdateLeaderboardCN, which rebuilds one instantiated row
 * per rank plus the player's own row. Both handlers ignore events while the object is inactive;
 * they are subscribed in MRStart and removed in OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CALVINEX;
using UnityEngine.SocialPlatforms;

public class MRUIHighScoreList : MRUIPopBase
{
    /// <summary>
    /// The value names are sent as the request type string through ToString, so renaming one
    /// changes what the request carries and the cache key.
    /// </summary>
    public enum LeadBoardType
    {
        alltime = 0,    //type alltime
        friends = 1,    //type friends
        today   = 2,    //type today
        weekly  = 3,    //type weekly
    };

    /// <summary>
    /// Holds the widgets of one leaderboard row, found by child name in InitBoardInfo.
    /// </summary>
    public class BoardItemInfo
    {
        public GameObject BoardObj = null;

        public UILabel BoardName = null;
        public UITexture BoardProfile = null;
        public UILabel BoardScore = null;

        public UILabel BoardRank = null;
        public UILabel Level = null;

        public BoardItemInfo()
        {

        }

        /// <summary>
        /// Label_Place is the only child treated as optional: BoardRank stays null when it is
        /// absent, which is why callers check it before use.
        /// </summary>
        public void InitBoardInfo(GameObject obj)
        {
            BoardObj = obj;
            BoardName = MRHelper.FindInChildren(BoardObj, "Label_Friend", false).GetComponent<UILabel>();
            // For Chinese, the name label drops its bitmap font and uses the shared Chinese
            // TrueType font instead.
            if (Global.language == LanguageENUM.CHINESE)
            {
                BoardName.bitmapFont = null;
                BoardName.trueTypeFont = Singleton<MRLanguage>.Instance.chineseTTF;
            }
            BoardProfile = MRHelper.FindInChildren(BoardObj, "Sprite_Profile", false).GetComponent<UITexture>();
            BoardScore = MRHelper.FindInChildren(BoardObj, "Label_ScoreAmount", false).GetComponent<UILabel>();
            GameObject test = MRHelper.FindInChildren(BoardObj, "Label_Place", false);
            if (test != null)
            {
                BoardRank = test.GetComponent<UILabel>();
            }
            Level = MRHelper.FindInChildren(BoardObj, "Label_PlayerLevel", false).GetComponent<UILabel>();
        }
    };

    /// <summary>
    /// Rows created by UpdateLeaderboardCN; ClearLeaderboard destroys them and empties this list
    /// before each rebuild.
    /// </summary>
    List<BoardItemInfo> _leaderboardInfos = new List<BoardItemInfo>();

    /// <summary>
    /// Ten-entry slot arrays for the game-center path; OnReadGameCenterScores writes the i-th
    /// score, name and picture into index i.
    /// </summary>
    GameObject[] _friend = new GameObject[10];
    UILabel[] _friendName = new UILabel[10];
    UILabel[] _friendScore = new UILabel[10];
    UITexture[] _profilePics = new UITexture[10];
    
    UIScrollView scroll = null;
    int _showCount = 10;

    /// <summary>
    /// Put back on each row's picture in ClearLeaderboard before the row is destroyed.
    /// </summary>
    Texture _defaultTexture;
    BoardItemInfo _selfItem;

    ILeaderboard _gameCenterLeaderboard;

    private MRUITweenController _tweenController;
    /// <summary>
    /// Last successful server reply, replaced as a whole in HandlerLeaderboardInfo.
    /// </summary>
    private NetResFetchLeadboard _showLeaderboardInfo = new NetResFetchLeadboard();
    /// <summary>
    /// One request object reused for every fetch; its fields also make up the cache key.
    /// </summary>
    private NetReqFetchLeadBoard _reqInfo = new NetReqFetchLeadBoard();
    private GameObject _connecting;

    private int _downloadingPic;

    private LeadBoardType _curLeaderboardType;

    public override void MRStart()
    {
        _tweenController = this.gameObject.GetComponent<MRUITweenController>();
        _tweenController.Init();

        scroll = MRHelper.FindInChildren(gameObject, "Scroll View_Ranking", false).GetComponent<UIScrollView>();
        _connecting = MRHelper.FindInChildren(gameObject, "Connecting");

        // The player's own row is bound once here and reused; MREnter and ShowHighScore depend on
        // _selfItem being set.
        InitLeadboardCH();
        base.MRStart();

        RegisterEvent();
    }

    public override void MREnter()
    {
        base.MREnter();

        // The own row and the connecting indicator start hidden each time the pop-up is entered;
        // UpdateLeaderboardCN and HandlerUpdateUserData turn them back on.
        _selfItem.BoardObj.SetActive(false);
        _connecting.SetActive(false);
    }

    public void ShowHighScore()
    {
        this.gameObject.SetActive(true);

        _tweenController.TweenPlayForward();

        _selfItem.BoardObj.SetActive(false);

        // Results arrive later in OnReadGameCenterScores, and the own row stays hidden on this
        // path.
        Singleton<MRGameCenter>.Instance.GetGlobalLeaderboard(Global.selectedLevel.Gameplay, Global.selectedLevel.Mode, OnReadGameCenterScores);
    }

    public void HideHighScore() {
        _tweenController.TweenPlayReverse();
        this.gameObject.SetActive (false);
    }

    void OnReadGameCenterScores(ILeaderboard leaderboard)
    {
        // A null board or score array leaves the earlier contents in place.
        if (leaderboard == null || leaderboard.scores == null)
        {
            return;
        }

        _gameCenterLeaderboard = leaderboard;
        IScore[] scores = leaderboard.scores;
        // Only the first ten scores are shown, one per slot; with 25 scores, slots 0 to 9 are
        // filled and the rest are dropped.
        for (int i = 0; i < scores.Length && i < 10; i++)
        {
            _friendScore[i].text = scores[i].formattedValue;
        }

        _downloadingPic = 0;

        if (scores.Length > 0)
        {
            // The array length is the smaller of the score count and 10; with 4 scores, userIDs
            // has 4 entries.
            string[] userIDs = new string[scores.Length <= 10 ? scores.Length : 10];
            for (int i = 0; i < scores.Length && i < 10; i++)
            {
                userIDs[i] = scores[i].userID;
            }


            // Users are matched to slots by their position in the returned array, so slot i gets
            // the i-th user returned.
            Singleton<MRGameCenter>.Instance.LoadUsers(userIDs, (IUserProfile[] users) =>
            {
                for (int i = 0; i < users.Length && i < 10; i++)
                {
                    _friendName[i].text = users[i].userName;
                    _profilePics[i].mainTexture = users[i].image;
                }
            });
        }
    }

    void InitLeadboardCH()
    {
        GameObject obj = MRHelper.FindInChildren(gameObject, "User_LeaderBoard_GameUI");
        _selfItem = new BoardItemInfo();
        _selfItem.InitBoardInfo(obj);
    }

    void UpdateLeaderboardCN()
    {
        ClearLeaderboard();
        if (_showLeaderboardInfo == null) return;

        UIGrid grid = scroll.GetComponentInChildren<UIGrid>();
        // One row per rank entry, in order; the first three use their own prefabs, so i=0 loads
        // Friend_LeaderBoard_1st_GameUI and i=5 loads Friend_LeaderBoard_GameUI.
        for (int i = 0; _showLeaderboardInfo.rank != null && i < _showLeaderboardInfo.rank.Count;++i )
        {
            string objName = "Friend_LeaderBoard";
            switch (i)
            {
                case 0:
                    objName += "_1st";
                    break;
                case 1:
                    objName += "_2nd";
                    break;
                case 2:
                    objName += "_3rd";
                    break;
                default:
                    break;
            }
            objName += "_GameUI";
            GameObject rankingObj = MRAssetManager.Instance.Load(objName) as GameObject;
            GameObject inst = GameObject.Instantiate(rankingObj) as GameObject;
            // Parented without keeping world position, then registered with the grid for layout.
            inst.transform.SetParent(grid.transform, false);
            grid.AddChild(inst.transform);

            _leaderboardInfos.Add(new BoardItemInfo());
            _leaderboardInfos[i].InitBoardInfo(inst);
            if (_leaderboardInfos[i].BoardRank != null)
            {
                // The rank text is i + 1 inside a fixed Chinese prefix and suffix, so i=0 shows
                // 第1名.
                _leaderboardInfos[i].BoardRank.text = "第" + (i + 1).ToString() + "名";
            }

            _leaderboardInfos[i].Level.text = _showLeaderboardInfo.rank[i].gamedata.userlevel.ToString();
            _leaderboardInfos[i].BoardName.text = _showLeaderboardInfo.rank[i].nickname;
            _leaderboardInfos[i].BoardScore.text = _showLeaderboardInfo.rank[i].score.ToString();
            
            // Each picture downloads in its own coroutine, so pictures can appear after the rows
            // are filled and in any order.
            StartCoroutine(LoadUserInfo(_leaderboardInfos[i].BoardProfile, _showLeaderboardInfo.rank[i].profile));
        }

        scroll.ResetPosition();

        // Local best score for the selected level, indexed by the integer value of the level's
        // mode.
        int selfscore = Singleton<MRData>.Instance.UserProfile.GetLevelProfile(Global.selectedLevel).bestScores[(int)(Global.selectedLevel.Mode)].score;
        if (Singleton<MRData>.Instance.UserProfile.IsLogined)
        {
            // For a logged-in player the own row shows when the server gave a rank (self is not
            // -1) or a local best score exists; the rank comes from the server, while name, score
            // and level come from the local profile.
            if (_showLeaderboardInfo.self != -1 || selfscore != 0)
            {
                _selfItem.BoardObj.SetActive(true);
                _selfItem.BoardName.text = Singleton<MRData>.Instance.UserProfile.NickName;
                if (_selfItem.BoardRank != null)
                {
                    _selfItem.BoardRank.text = "第" + _showLeaderboardInfo.self.ToString() + "名";
                }
                _selfItem.BoardScore.text = Singleton<MRData>.Instance.UserProfile.GetLevelProfile(Global.selectedLevel).bestScores[(int)(Global.selectedLevel.Mode)].score.ToString();
                _selfItem.Level.text = Singleton<MRData>.Instance.UserProfile.CharacterProfile.characterLevel.ToString();

                StartCoroutine(LoadUserInfo(_selfItem.BoardProfile, Singleton<MRData>.Instance.UserProfile.ProfileUrl));
            }
            else
            {
                _selfItem.BoardObj.SetActive(false);
            }
        }
        else
        {
            _selfItem.BoardObj.SetActive(false);
        }
    }

    IEnumerator LoadUserInfo(UITexture tex, string str)
    {
        WWW www = new WWW(str);
        yield return www;
        // An error string that is neither null nor empty is logged and the texture left alone;
        // otherwise the downloaded texture replaces the row picture, and the request is disposed
        // in both cases.
        if (www.error != "" && www.error != null)
        {
            Debug.Log(www.error);
        }
        else
        {
            tex.mainTexture = www.texture;
        }

        www.Dispose();
    }

    void ClearLeaderboard()
    {
        UIGrid grid = scroll.GetComponentInChildren<UIGrid>();
        foreach (BoardItemInfo info in _leaderboardInfos)
        {
            info.BoardName.text = null;
            info.BoardScore.text = null;
            info.BoardProfile.mainTexture = _defaultTexture;

            // Unity delays destruction until the end of the frame, so the transform can still be
            // passed to RemoveChild on the next line.
            GameObject.DestroyObject(info.BoardObj);
            grid.RemoveChild(info.BoardObj.transform);
        }
        _leaderboardInfos.Clear();
    }

    private string LeadBoardCacheKey(NetReqFetchLeadBoard reqInfo)
    {
        // Joins mrid, type, leveltype and levelid with underscores; for example mrid 42, type
        // alltime, mode 1 and level key L3 give 42_alltime_1_L3.
        return reqInfo.mrid + "_" + reqInfo.type + "_" + reqInfo.leveltype + "_" +reqInfo.levelid;
    }

    private void ReqLeaderboardByType(LeadBoardType type)
    {
        // Does nothing without a selected level. It only fills _reqInfo and sends nothing, which
        // is why HandlerUpdateUserData calls FetchLeadboard afterwards.
        if (Global.selectedLevel != null)
        {
            _curLeaderboardType = type;

            // For the friends type, userids is also reset to a list that holds only the player's
            // own UserID.
            if (type == LeadBoardType.friends)
            {
                _reqInfo.mrid = Singleton<MRData>.Instance.UserProfile.MrID;
                _reqInfo.type = type.ToString();
                if (_reqInfo.userids == null)
                {
                    _reqInfo.userids = new List<string>();
                }
                _reqInfo.userids.Clear();

                List<String> vals = new List<string>();
                vals.Add(Singleton<MRData>.Instance.UserProfile.UserID);

                _reqInfo.userids.AddRange(vals);
                _reqInfo.leveltype = ((int)Global.selectedLevel.Mode).ToString();
                _reqInfo.levelid = Global.selectedLevel.Key;
            }
            else
            {
                _reqInfo.mrid = Singleton<MRData>.Instance.UserProfile.MrID;
                _reqInfo.type = type.ToString();
                _reqInfo.leveltype = ((int)Global.selectedLevel.Mode).ToString();
                _reqInfo.levelid = Global.selectedLevel.Key;
                
            }

            // Every request carries the player's local best score for this level and mode.
            _reqInfo.score = Singleton<MRData>.Instance.UserProfile.GetLevelProfile(Global.selectedLevel).bestScores[(int)(Global.selectedLevel.Mode)].score;
        }
    }

    #region Operation And Event
    void RegisterEvent()
    {
        CALVINEX.MREventSystem.Instance.FetchLeadboardInfoHandler += HandlerLeaderboardInfo;
        CALVINEX.MREventSystem.Instance.UpdateScoreInfoHandler += HandlerUpdateUserData;
    }

    void UnregisterEvent()
    {
        if (CALVINEX.MREventSystem.Instance != null)
        {
            CALVINEX.MREventSystem.Instance.FetchLeadboardInfoHandler -= HandlerLeaderboardInfo;
            CALVINEX.MREventSystem.Instance.UpdateScoreInfoHandler -= HandlerUpdateUserData;
        }
    }

    void HandlerLeaderboardInfo(object obj, FetchLeadboardInfoArg arg)
    {
        // Replies that reach an inactive pop-up are dropped, leaving the connecting indicator and
        // the rows as they were.
        if (this.gameObject.activeSelf == false) return;

        if (arg.code == NetCode.RespondSuccess)
        {
            _showLeaderboardInfo = arg.info;

            if (arg.info.rank != null)
            {
                // Only replies with a rank list are cached, keyed by the current _reqInfo and
                // stored as JSON with a lifetime argument of 5 * 60.
                MRCacheManager.Instance.AddString(LeadBoardCacheKey(_reqInfo), JsonUtility.ToJson(_showLeaderboardInfo), 5 * 60, false);
            }
            UpdateLeaderboardCN();
        }
        else
        {
            Debug.Log("Get Leaderboard Info error !");
        }

        // The connecting indicator is hidden after both success and failure.
        _connecting.SetActive(false);
    }

    void HandlerUpdateUserData(object obj, NetEventArgs arg)
    {
        if (this.gameObject.activeSelf == false) return;

        if (arg.code == NetCode.RespondSuccess)
        {
            // A successful score update starts a new all-time fetch, and the indicator stays
            // visible until HandlerLeaderboardInfo runs.
            _connecting.SetActive(true);
            ReqLeaderboardByType(LeadBoardType.alltime);
            NetRequestManager.Instance.FetchLeadboard(_reqInfo);
        }
    }

    void OnDestroy()
    {
        UnregisterEvent();
    }
    #endregion
}
