/*
 * Runs a leaderboard popup for one level. On entry MREnter resets to the global all-time board,
 * and most tab handlers clear the rows and call ReqLeaderboardByType, which fills the shared
 * _reqInfo from the user profile and the level given to SetCurLevelInfo. A reply cached under that
 * request's key is drawn at once by UpdateLeaderboardCN; otherwise FetchLeaderboard sends a
 * network request and the connecting indicator shows. HandlerLeaderboardInfo, subscribed in
 * MRStart and removed in OnDestroy, caches successful replies and draws one only if it matches the
 * board now requested. UpdateLeaderboardCN spawns a prefab row per entry plus the player's own
 * row, and ClearLeaderboard destroys the spawned rows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CALVINEX;
using UnityEngine.SocialPlatforms;


public class MRUIFriendList : MRUIPopBase
{
		/// <summary>
		/// Keys of _buttonInfos. InitButton adds entries for Global, Friend, AllTime, Weekly and
		/// Daily.
		/// </summary>
		public enum ButtonType
		{
				Global = 0 ,
				FackBook = 1,
				Friend = 2,
				AllTime = 3,
				Weekly = 4,
				Daily = 5
		}

		private enum MRUserScope
		{
				Global ,
				Friends,
				Facebook,
		}

		/// <summary>
		/// The member name, through ToString(), is sent as the request type and is part of the
		/// cache key, so renaming a member changes both.
		/// </summary>
		public enum LeadBoardType
		{
				alltime = 0 ,
				friends = 1,
				today = 2,
				weekly = 3,
		}

		public class ButtonInfo
		{
				public GameObject ButtonObj;
				public MRButtonSelectedController Controller;
				public ButtonType Key;
		}

		private string Level;
		private LevelInfo levelInfo;
		private MRMode GameMode;
		/// <summary>
		/// Setting this also copies Gameplay and Mode into Level and GameMode. SetStartLeaderboard
		/// reads its StageName for the title, while requests use _curLevelInfo from
		/// SetCurLevelInfo, so both must be set before MREnter.
		/// </summary>
		public LevelInfo LevelInfo {
				get { return levelInfo; }
				set {
						levelInfo = value;
						Level = levelInfo.Gameplay;
						GameMode = levelInfo.Mode;
				}
		}
		public bool IsOverallScore { get; set; }
		public GameObject _closeButton;
		public GameObject _nextButton ;
		public GameObject _facebookButton;

		private GameObject _globalRankings ;
		private GameObject _friendRankings;
		private GameObject _facebookRankings;
		private GameObject _connecting;
		private MRButtonSelectedController _globalRankingsController;
		private MRButtonSelectedController _friendRankingsController;
		private MRButtonSelectedController _facebookRankingsController;
		private Camera _camera;
		private Texture _placeholderPic;
		private bool _getFacebookLeaderboard = false;
		public bool _isShowCurrentLevel = false;
		private UIScrollView scroll;
		private UILabel _title;
		private BoardItemInfo _selfItem;
		private TimeScope _timeScope;
		private Dictionary<ButtonType, ButtonInfo> _buttonInfos = new Dictionary<ButtonType, ButtonInfo> ();
		private UILabel[] _friendName = new UILabel[10];
		private UILabel[] _friendScore = new UILabel[10];
		private UITexture[] _profilePics = new UITexture[10];
		/// <summary>
		/// Level key to best score per mode, filled by SetScoreInLevels.
		/// </summary>
		private Dictionary<string, Dictionary<MRMode, int>> _bestScoreInLevels = new Dictionary<string, Dictionary<MRMode, int>> ();
		/// <summary>
		/// Spawned rows in rank order; ClearLeaderboard destroys their objects and empties the
		/// list.
		/// </summary>
		private List<BoardItemInfo> _leaderboardInfos = new List<BoardItemInfo> ();
		private int _showCount = 10;
		/// <summary>
		/// Reply currently drawn, whether it came from the cache or the network.
		/// </summary>
		private NetResFetchLeadboard _showLeaderboardInfo = new NetResFetchLeadboard ();
		/// <summary>
		/// A single request object reused for every fetch. ReqLeaderboardByType overwrites it, and
		/// LeadBoardCacheKey reads it to tell which board is currently wanted.
		/// </summary>
		private NetReqFetchLeadBoard _reqInfo = new NetReqFetchLeadBoard ();
		private MRUserScope _userScope;
		private LevelInfo _curLevelInfo = null;
		public bool _isNeedBackToPopUI = false;
		private LeadBoardType _curLeaderboardType;
		// Cache key of the leaderboard request in flight, or null when none is.
		private string _pendingKey;

		/// <summary>
		/// Finds the popup's children, wraps the User child as the player's own row, and wires the
		/// buttons before subscribing to leaderboard replies.
		/// </summary>
		public override void MRStart ()
		{
				Singleton<MRGameCenter>.Instance.Authenticate (null);
				_closeButton = MRHelper.FindInChildren (gameObject, "GUI_X", true);
				_nextButton = MRHelper.FindInChildren (gameObject, "ButtonNextRace", true);
				_title = MRHelper.FindInChildren (gameObject, "Label_Title", true).GetComponent<UILabel> ();
				scroll = MRHelper.FindInChildren (gameObject, "Scroll View_Ranking", false).GetComponent<UIScrollView> ();
				_connecting = MRHelper.FindInChildren (gameObject, "Connecting", true);
				GameObject userObj = MRHelper.FindInChildren (gameObject, "User", false);

				_selfItem = new BoardItemInfo ();
				_selfItem.BoardObj = userObj;
				InitButton ();
				if (_closeButton != null) {
						UIEventListener.Get (_closeButton).onPress = buttonClosePress;
				}
				
				// Needs scroll, which is found above, because ClearLeaderboard reads its grid.
				ClearLeaderboard ();
				base.MRStart ();
				RegisterEvent ();
		}
	

		/// <summary>
		/// The time-scope entries carry only a key, with no object or controller. Running this
		/// twice would throw on the duplicate dictionary keys.
		/// </summary>
		private void InitButton ()
		{
				_facebookButton = MRHelper.FindInChildren (gameObject, "buttonFacebook", true);
				_globalRankings = MRHelper.FindInChildren (gameObject, "buttonGlobal", true);
				_friendRankings = MRHelper.FindInChildren (gameObject, "button_Friends", true);

				if (_globalRankings != null) {
						UIEventListener.Get (_globalRankings).onPress = OnGlobalRankingsPressed;
						_globalRankingsController = _globalRankings.AddComponent<MRButtonSelectedController> ();
				}
		
				if (_friendRankings != null) {
						UIEventListener.Get (_friendRankings).onPress = OnFriendRankingsPressed;
						_friendRankingsController = _friendRankings.AddComponent<MRButtonSelectedController> ();
				}

				if (_facebookRankings != null) {
						UIEventListener.Get (_facebookRankings).onPress = OnFacebookRankingsPressed;
						_facebookRankingsController = _facebookRankings.AddComponent<MRButtonSelectedController> ();
				}
		
				ButtonInfo gloablButton = new ButtonInfo ();
				gloablButton.ButtonObj = _globalRankings;
				gloablButton.Controller = _globalRankingsController;
				gloablButton.Key = ButtonType.Global;
		
				_buttonInfos.Add (gloablButton.Key, gloablButton);
		
				ButtonInfo friendButton = new ButtonInfo ();
				friendButton.ButtonObj = _friendRankings;
				friendButton.Controller = _friendRankingsController;
				friendButton.Key = ButtonType.Friend;
				_buttonInfos.Add (friendButton.Key, friendButton);
		
				// Each tab controller gets the other as a peer, so selecting global or friends can
				// update the other's highlight.
				if (_globalRankingsController != null && _friendRankingsController != null ) {
						_globalRankingsController.OtherButtonControllers.Add (_friendRankingsController); 
						_friendRankingsController.OtherButtonControllers.Add (_globalRankingsController);
				}
		
				ButtonInfo alltimeButton = new ButtonInfo ();
				alltimeButton.Key = ButtonType.AllTime;
				_buttonInfos.Add (alltimeButton.Key, alltimeButton);
		
				ButtonInfo weeklyButton = new ButtonInfo ();
				weeklyButton.Key = ButtonType.Weekly;
				_buttonInfos.Add (weeklyButton.Key, weeklyButton);
		
				ButtonInfo dailyButton = new ButtonInfo ();
				dailyButton.Key = ButtonType.Daily;
				_buttonInfos.Add (dailyButton.Key, dailyButton);
		
				// Facebook buttons are hidden for the Chinese language.
				if (Global.language == LanguageENUM.CHINESE) {
						if (_facebookButton != null) {
								_facebookButton.SetActive (false);
						}
				
						if (_facebookRankings != null) {
								_facebookRankings.SetActive (false);
						}
				}
		}

		public void SetCurLevelInfo(LevelInfo info)
		{
				_curLevelInfo = info;
		}

		/// <summary>
		/// Indexes best scores 0 to 6 and casts each index to MRMode. A profile with fewer than
		/// seven scores, or a level key already present, makes the index or Add throw, including on
		/// a second call.
		/// </summary>
		private void SetScoreInLevels ()
		{
				foreach (MRLevelProfile levelProfile in Singleton<MRData>.Instance.UserProfile.LevelProfiles) {
						Dictionary<MRMode, int> modeInLevelScore = new Dictionary<MRMode, int> ();
						for (int i = 0; i < 7; i++) {
								modeInLevelScore.Add ((MRMode)i, levelProfile.bestScores [i].score);
						}
						_bestScoreInLevels.Add (levelProfile.key, modeInLevelScore);
				}
		}

		public override void MREnter ()
		{
				base.MREnter ();

				// Cancels profile downloads from the previous visit before the rows are rebuilt.
				StopAllCoroutines ();
				_connecting.SetActive (false);
				_selfItem.BoardObj.SetActive (false);
				ClearLeaderboard ();
				SetStartLeaderboard ();
		}

		public override void MRLeave ()
		{
				base.MRLeave ();
		}

		public override void MRReset ()
		{
				base.MRReset ();
		}

		public override void MRUpdate ()
		{
				base.MRUpdate ();
		}

		private void buttonClosePress (GameObject obj, bool pressed)
		{
				if (pressCheck (obj, pressed)) {
						ClearLeaderboard ();
						_uiManager.hidePopUI (MRUIType.UIFriendList, 0.0f,_isNeedBackToPopUI);
						// After hiding, reopens the win/lose screen if that UI exists, otherwise
						// re-shows the common menu.
						if (_uiManager.UIs [(int)(MRUIType.UIWinLose)] != null) {
								((MRUIWinLose)_uiManager.UIs [(int)(MRUIType.UIWinLose)]).OpenWinLose ();
						} else if (_uiManager.UIs [(int)(MRUIType.UICommonMenu)] != null) {
								_uiManager.UIs [(int)(MRUIType.UICommonMenu)].gameObject.SetActive (true);
						}
						MRAudioManager.Instance.playSound (SoundType.Sound_UI_Title, _uiManager.menuCamera);
				}
		}

		private void SetStartLeaderboard ()
		{
				_timeScope = TimeScope.AllTime;
				_userScope = MRUserScope.Global;
				_title.text = levelInfo.StageName;
				ReqLeaderboardByType (LeadBoardType.alltime);
		}

		private void OnGlobalRankingsPressed (GameObject obj, bool pressed)
		{
				if (pressCheck (obj, pressed)) {
						MRButtonSelectedController controller = obj.GetComponent<MRButtonSelectedController> ();
						if (controller != null) {
								controller.SetSelectedButtonEffect (true);
						}

						_userScope = MRUserScope.Global;
						ClearLeaderboard ();
						// Keeps the earlier time scope: after the weekly tab, pressing global
						// requests the weekly board.
						if (_timeScope == TimeScope.AllTime) {
								ReqLeaderboardByType (LeadBoardType.alltime);
						} else if (_timeScope == TimeScope.Week) {
								ReqLeaderboardByType (LeadBoardType.weekly);
						} else if (_timeScope == TimeScope.Today) {
								ReqLeaderboardByType (LeadBoardType.today);
						}
				}
		}

		private void OnFriendRankingsPressed (GameObject obj, bool pressed)
		{
				if (pressCheck (obj, pressed)) {
						
						ClearLeaderboard ();
						_buttonInfos [ButtonType.Friend].Controller.SetSelectedButtonEffect (true);
						_userScope = MRUserScope.Friends;
                        // The friends board is requested only with an MR id and a friend list;
                        // otherwise it stays empty after the clear.
                        if (Singleton<MRData>.Instance.UserProfile.MrID != 0 && Singleton<MRData>.Instance.UserProfile.FriendList != null)
                        {
                            ReqLeaderboardByType(LeadBoardType.friends);
                        }
				}
		}
	
		private void OnFaceBookInviteClick (GameObject obj)
		{
		
		}

		/// <summary>
		/// Only clears and records the scope; no request is sent.
		/// </summary>
		private void OnFacebookRankingsPressed (GameObject obj, bool pressed)
		{
				if (pressCheck (obj, pressed)) {
						ClearLeaderboard ();
						_buttonInfos [ButtonType.FackBook].Controller.SetSelectedButtonEffect (true);
						_userScope = MRUserScope.Facebook;
				}
		}

		private void OnAllTimeRankingsPressed (GameObject obj, bool pressed)
		{
				if (pressCheck (obj, pressed)) {
						ClearLeaderboard ();
						_buttonInfos [ButtonType.AllTime].Controller.SetSelectedButtonEffect (true);
						_timeScope = TimeScope.AllTime;
						// Requests the all-time board whatever _userScope holds, and the same
						// holds for the weekly and daily handlers below.
						ReqLeaderboardByType (LeadBoardType.alltime);
				}
		}

		private void OnWeeklyRankingsPressed (GameObject obj, bool pressed)
		{
				if (pressCheck (obj, pressed)) {
						ClearLeaderboard ();
						_buttonInfos [ButtonType.Weekly].Controller.SetSelectedButtonEffect (true);
						_timeScope = TimeScope.Week;
						ReqLeaderboardByType (LeadBoardType.weekly);
				}
		}

		private void OnDailyRankingsPressed (GameObject obj, bool pressed)
		{
				if (pressCheck (obj, pressed)) {
						ClearLeaderboard ();
						_buttonInfos [ButtonType.Daily].Controller.SetSelectedButtonEffect (true);
						_timeScope = TimeScope.Today;
						ReqLeaderboardByType(LeadBoardType.today);
				}
		}

		/// <summary>
		/// Rebuilds the list from _showLeaderboardInfo. The first three entries load prefabs with
		/// the _1st, _2nd and _3rd suffixes and the rest load the plain prefab; entry i gets rank
		/// i+1. A four-entry reply spawns the 1st, 2nd and 3rd rows and one plain row ranked 4.
		/// </summary>
		private void UpdateLeaderboardCN ()
		{
				ClearLeaderboard ();
				if (_showLeaderboardInfo != null) {
						UIGrid grid = scroll.GetComponentInChildren<UIGrid> ();
						for (int i = 0; _showLeaderboardInfo.rank != null && i < _showLeaderboardInfo.rank.Count; i++) {

								string key = "Friend_LeaderBoard";
								if (i == 0) {
										key = key + "_1st";
								} else if (i == 1) {
										key = key + "_2nd";
								} else if (i == 2) {
										key = key + "_3rd";
								}
								GameObject prefab = Singleton<MRAssetManager>.Instance.Load (key) as GameObject;
								GameObject obj = GameObject.Instantiate (prefab) as GameObject;
								obj.transform.SetParent (scroll.transform, false);
								grid.AddChild (obj.transform);
								_leaderboardInfos.Add (new BoardItemInfo ());
								_leaderboardInfos [i].InitBoardInfo (this, obj, _showLeaderboardInfo.rank [i], i + 1);
						}

						// Lays out the grid once after all rows are added, then returns the scroll
						// view to its start.
						grid.repositionNow = true;
						grid.Reposition ();
						scroll.ResetPosition ();
						// The player's local best for this level and mode, read through
						// _curLevelInfo.
						int score = Singleton<MRData>.Instance.UserProfile.GetLevelProfile(_curLevelInfo).bestScores [(int)_curLevelInfo.Mode].score;
						
			if (Singleton<MRData>.Instance.UserProfile.IsLogined) {

            // The own row shows for a logged-in player whom the server ranked, or who has a
            // nonzero local best; it takes the server's self value as its rank.
            if (_showLeaderboardInfo.self != -1 || score != 0)
            {
                _selfItem.BoardObj.SetActive(true);
                LeadboardInfo leadboardInfo = new LeadboardInfo();
                MRUserProfile mrProfile = Singleton<MRData>.Instance.UserProfile;
                leadboardInfo.nickname = mrProfile.NickName;
                leadboardInfo.profile = mrProfile.ProfileUrl;
                leadboardInfo.score = mrProfile.GetLevelProfile(_curLevelInfo).bestScores[(int)_curLevelInfo.Mode].score;
                leadboardInfo.gamedata = mrProfile.BasicGameData;
                _selfItem.InitBoardInfo(this, _selfItem.BoardObj, leadboardInfo, _showLeaderboardInfo.self);
            } else {
                _selfItem.BoardObj.SetActive(false);
            }
			} else {
					_selfItem.BoardObj.SetActive (false);
			}
        }
		}

		public void LoadProfilePic (UITexture tex, string str)
		{
				// On a cache miss the download runs as a coroutine on this popup, so MREnter's
				// StopAllCoroutines also cancels it.
				if (Singleton<MRCacheManager>.Instance.Exist (str)) {
						tex.mainTexture = Singleton<MRCacheManager>.Instance.GetTextureByKey (str);
				} else {
						StartCoroutine (LoadAsync (tex, str));
				}
		}

		IEnumerator LoadAsync (UITexture tex, string str)
		{
				WWW www = new WWW (str);
				yield return www;
				// Failures are only logged, and the texture stays as it was.
				if (!string.IsNullOrEmpty (www.error)) {
						UnityEngine.Debug.Log (www.error);
				} else {
						tex.mainTexture = www.texture;
						// Another download of the same URL may have cached it meanwhile, so the
						// texture is added only if still absent, with the 600f lifetime argument.
						if (!Singleton<MRCacheManager>.Instance.Exist (str)) {
								Singleton<MRCacheManager>.Instance.AddTex (str, www.texture, 600f, false);
						}
				}
				www.Dispose ();
		}

		/// <summary>
		/// The player's own row is left alone here; MREnter and UpdateLeaderboardCN handle it.
		/// </summary>
		private void ClearLeaderboard ()
		{
				UIGrid grid = scroll.GetComponentInChildren<UIGrid> ();
				foreach (BoardItemInfo info in _leaderboardInfos) {
						info.BoardName.text = null;
						info.BoardScore.text = null;
						grid.RemoveChild (info.BoardObj.transform);
						// Destroyed immediately so the Reposition below lays out only the
						// remaining children.
						UnityEngine.GameObject.DestroyImmediate (info.BoardObj);
				}
				grid.Reposition();
				scroll.ResetPosition();
				_leaderboardInfos.Clear ();
		}

		/// <summary>
		/// mrid 42, type "weekly", leveltype "3" and levelid "L1" give "42_weekly_3_L1". Friend ids
		/// and score are not in the key, so a changed friend list still reads the same cached
		/// entry.
		/// </summary>
		private string LeadBoardCacheKey(NetReqFetchLeadBoard reqInfo)
		{
				string CacheKey = reqInfo.mrid.ToString() + "_" + reqInfo.type + "_" + reqInfo.leveltype + "_" + reqInfo.levelid;

				return CacheKey;
		}

		private void ReqLeaderboardByType(LeadBoardType type)
		{
        // Without SetCurLevelInfo nothing is requested and the indicator is not shown.
        if (_curLevelInfo != null)
        {
            _curLeaderboardType = type;

            if (type == LeadBoardType.friends)
            {
                _reqInfo.mrid = Singleton<MRData>.Instance.UserProfile.MrID;
                _reqInfo.type = type.ToString();

                // The id lists are created once, then cleared and refilled on each friends
                // request.
                if (_reqInfo.userids == null)
                {
                    _reqInfo.userids = new List<string>();
                }
                if (_reqInfo.ids == null)
                {
                    _reqInfo.ids = new List<int>();
                }
                _reqInfo.userids.Clear();
                _reqInfo.ids.Clear();

                List<string> userIds = new List<string>();
                userIds.Add(Singleton<MRData>.Instance.UserProfile.UserID);
                _reqInfo.userids.AddRange(userIds);
                // The friends request sends the player's user id, plus the MR ids of every friend
                // and the player's own.
                _reqInfo.ids.AddRange(Singleton<MRData>.Instance.UserProfile.FriendList);
                _reqInfo.ids.Add(Singleton<MRData>.Instance.UserProfile.MrID);
                
                _reqInfo.leveltype = ((int)_curLevelInfo.Mode).ToString();
                _reqInfo.levelid = _curLevelInfo.Key;
            }
            else
            {
                _reqInfo.mrid = Singleton<MRData>.Instance.UserProfile.MrID;
                _reqInfo.type = type.ToString();
                _reqInfo.leveltype = ((int)_curLevelInfo.Mode).ToString();
                _reqInfo.levelid = _curLevelInfo.Key;
            }
            
            // Every request carries the player's best for this level and mode.
            _reqInfo.score = Singleton<MRData>.Instance.UserProfile.GetLevelProfile(_curLevelInfo).bestScores[(int)_curLevelInfo.Mode].score;

            if (Singleton<MRCacheManager>.Instance.Exist(LeadBoardCacheKey(_reqInfo)))
            {
                string content = Singleton<MRCacheManager>.Instance.GetStringByKey(LeadBoardCacheKey(_reqInfo));
                NetResFetchLeadboard reqOut = JsonUtility.FromJson<NetResFetchLeadboard>(content);
                // Cached JSON that parses to null is treated as a cache miss and fetched again.
                if (reqOut != null)
                {
                    _showLeaderboardInfo = reqOut;
                    UpdateLeaderboardCN();
                }
                else
                {
                    _connecting.SetActive(true);
                    FetchLeaderboard();
                }

            }
            else
            {
                _connecting.SetActive(true);
                FetchLeaderboard();
            }
            
        }
		}

		// The reply does not say which request it answers, so one request is in flight at a time;
		// a tab chosen meanwhile sends its own when that reply arrives (HandlerLeaderboardInfo).
		private void FetchLeaderboard ()
		{
				// _pendingKey records the key of what was actually sent, since _reqInfo may be
				// overwritten by a tab change before the reply arrives.
				if (_pendingKey == null) {
						_pendingKey = LeadBoardCacheKey (_reqInfo);
						Singleton<NetRequestManager>.Instance.FetchLeadboard (_reqInfo);
				}
		}

		private void RegisterEvent ()
		{
				Singleton<MREventSystem>.Instance.FetchLeadboardInfoHandler += HandlerLeaderboardInfo;
		}

		private void UnregisterEvent ()
		{
				// Skipped when the singleton yields null, so OnDestroy does not throw.
				if (Singleton<MREventSystem>.Instance != null) {
						Singleton<MREventSystem>.Instance.FetchLeadboardInfoHandler -= HandlerLeaderboardInfo;
				}
		}

		/// <summary>
		/// Suppose all-time is pending and the user picks weekly, which is not cached.
		/// FetchLeaderboard sends nothing. The all-time reply arrives with a key that differs from
		/// the weekly shownKey, so it is only cached under the all-time key. Because weekly is
		/// still uncached, FetchLeaderboard then sends the weekly request, now held in _reqInfo.
		/// </summary>
		private void HandlerLeaderboardInfo (object obj, FetchLeadboardInfoArg arg)
		{
				string shownKey = LeadBoardCacheKey (_reqInfo);
				// A reply to no request of this popup is taken as the shown tab's.
				string key = _pendingKey ?? shownKey;
				_pendingKey = null;
				// While the popup is inactive the reply is dropped without caching, though
				// _pendingKey has already been cleared above.
				if (gameObject.activeSelf) {
						// A reply to a tab left while it was pending is only cached, under its own key.
						bool current = key == shownKey;
						if (arg.code == NetCode.RespondSuccess) {
								// Only replies carrying a rank list are cached, with the 300f
								// lifetime argument.
								if (arg.info.rank != null) {
										Singleton<CALVINEX.MRCacheManager>.Instance.AddString (key, JsonUtility.ToJson (arg.info), 300f, false);
								}
								if (current) {
										_showLeaderboardInfo = arg.info;
										UpdateLeaderboardCN ();
								}

						} else {
								UnityEngine.Debug.Log ("Get Leaderboard Info error !");
						}
						// The indicator turns off when the reply was for the shown board, even a
						// failed one, or when the shown board is already cached; a failed reply
						// for the shown board is not retried.
						if (current || Singleton<MRCacheManager>.Instance.Exist (shownKey)) {
								_connecting.SetActive (false);
						} else {
								FetchLeaderboard ();
						}
				}
		}

		// When the object is destroyed, remove all event-listeners
		void OnDestroy ()
		{
				UnregisterEvent ();
		}
}
