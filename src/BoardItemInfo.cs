/*
 * Binds one leaderboard row to its on-screen widgets. InitBoardInfo finds the row's labels,
 * texture and sprites by child name under the given object, fills them from a LeadboardInfo entry,
 * and asks the owning MRUIFriendList to load the profile picture. MRUIFriendList uses the same
 * type for its spawned rows and for the player's own row, which it keeps and binds again on each
 * refresh.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using CALVINEX;

public class BoardItemInfo
{
		public GameObject BoardObj;
		public UILabel BoardName;
		public UITexture BoardProfile;
		public UILabel BoardScore;
		public UILabel BoardRank ;
		public UILabel BoardLevel ;
		public UISprite BoardFavSprite;
		public UILabel BoardFavLabel;
		public UILabel	BoardFavLv;
		public UILabel BoardDate;
		private LeadboardInfo m_info = null;

		public BoardItemInfo ()
		{
		}

		/// <summary>
		/// rankNum is shown as given. For the player's own row, MRUIFriendList passes the server's
		/// self rank, which can be -1 when the player has a nonzero local best.
		/// </summary>
		public void InitBoardInfo(MRUIFriendList leaderboard , GameObject obj , LeadboardInfo info , int rankNum )
		{
				BoardObj = obj;
				m_info = info;
				BoardName = MRHelper.FindInChildren (BoardObj, "Label_Friend", false).GetComponent<UILabel> ();

				// In Chinese, the bitmap font is cleared so the nickname renders with the shared
				// Chinese TrueType font.
				if (Global.language == LanguageENUM.CHINESE) {
						BoardName.bitmapFont = null;
						BoardName.trueTypeFont = Singleton<MRLanguage>.Instance.chineseTTF;
				}
	
				BoardProfile = MRHelper.FindInChildren (BoardObj, "Sprite_Profile", false).GetComponent<UITexture> ();
				BoardScore = MRHelper.FindInChildren (BoardObj, "Label_ScoreAmount", false).GetComponent<UILabel> ();
				// Label_Place is the only optional child here; rank text is set only when the
				// prefab has it. The other lookups are used directly.
				GameObject BoardRankObj = MRHelper.FindInChildren (BoardObj, "Label_Place", false);
				if (BoardRankObj != null) {
						BoardRank = BoardRankObj.GetComponent<UILabel> ();
				}
				BoardLevel = MRHelper.FindInChildren (BoardObj, "Label_PlayerLevel", false).GetComponent<UILabel> ();
				BoardFavSprite = MRHelper.FindInChildren (BoardObj, "Sprite_FavoriteMonster", false).GetComponent<UISprite> ();
				BoardFavLabel = MRHelper.FindInChildren (BoardObj, "Label_MonsterName", false).GetComponent<UILabel> ();
				BoardFavLv = MRHelper.FindInChildren (BoardObj, "Label_MonsterLevel", false).GetComponent<UILabel> ();
		
				if (BoardRank != null) {
						// Wraps the number in fixed text, so rank 3 shows the prefix, then 3, then
						// the suffix.
						BoardRank.text = "第" + rankNum.ToString () + "名";
				}
							
						BoardName.text = info.nickname;
						BoardScore.text = info.score.ToString ();
						BoardLevel.text = info.gamedata.userlevel.ToString ();
						BoardFavLv.text = "等级 " + info.gamedata.monsterlevel.ToString ();
						// An id of 0 is replaced before the lookup, and the replacement is written
						// back into info.gamedata, not only shown.
						if (info.gamedata.monsterid == 0)
								info.gamedata.monsterid = Global.MONSTER_INDEX_START;
						MonsterInfo monster_info = MonsterInfoMgr.GetInstance ().getInfoById (info.gamedata.monsterid);
						BoardFavSprite.spriteName = monster_info.EnglishName;
						BoardFavLabel.text = monster_info.Name;
						// Either uses the cache at once or starts a download coroutine on the
						// popup, so the picture can appear after this returns.
						leaderboard.LoadProfilePic (BoardProfile, info.profile);

		}



}
