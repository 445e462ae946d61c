/*
 * Holds process-wide game settings and session state as static fields, alongside fixed constants
 * for IDs, limits, cache times and message formats. Menus and gameplay read and write the mutable
 * fields directly, so every scene sees the last value stored. Reset returns a chosen subset of
 * them to their start values. It leaves Language, language, platform, IntroCount, LoseCount,
 * UseHelpMonster, IsOwnHelpMonsterChange, startType and Track untouched.
 */
using UnityEngine;


using System.Collections.Generic;

using System;




using CALVINEX;



public static class Global
{
    public const int DEFAULT_SELECTED_ID = 0;

	public const int FreeMonsterId = 1;

	public const int TryMonsterId = 2;





	public const string REWARD_TYPE_COIN = "COIN";



	public const string REWARD_TYPE_GOLD = "TOKEN";



	public const string REWARD_TYPE_TITLE = "REWARD";





	public static string loadName;





	public static Texture PlayerTexture = null;



	//setting

	public static bool FadeReset = false;





	public static string Language;



	public static readonly int MONSTER_INDEX_START = 1001;



	public static readonly int TOTAL_MONSTER_COUNT = 8;



	public static readonly int OBJECTIVE_ID_PREFIX = 1001;



	public static readonly int TROPHY_ID_PREFIX = 1001;



	public static readonly int LEVEL_ID_PREFIX = 1;



	public static readonly int EXCHANGE_ID_PREFIX = 1;



    public static readonly int ABILITY_ID_PREFIX = 1;

	public const int FriendCountLimit = 50;



	public static readonly int POWERUP_ID_PREFIX = 1;



    public static readonly int SHOP_ID_PREFIX = 1;



	public const int SendFriendCountLimit = 3;



	public const int RewardFriendShipAmount = 10;



	public const int ReceiveGiftSaveTime = 3;



	public static readonly int BossStartOffset = -25;



	public static readonly int ScorpyStartOffset = -15;



	public static readonly int BossLineTag = -1;



	public const float LeaderboardCacheTime = 300F;



    public const float GameFriendCacheTime = 300F;



	public const float PlayerProfileHeadTime = 600F;



	public const bool IsNewActionMode = true;



	//add online mode
	public static bool IsStartSelect = false;

	public static bool IsOwnHelpMonsterChange = false;

	public const bool IsMultiPlayer = false;



	//game logic
	public static MRUIType startType = MRUIType.None;



	public static int IntroCount = 0;

	public static int LoseCount = 0;



	//BI
	public static int InGameSelectMonster = -1;

	public static int selectedAbility = -1;

	public static int selectedTip = 1;

	public static bool UseHelpMonster = false;

	public static int inSelectionMonster = 1;



	/// <summary>
	/// MRData.OnLevelWasLoaded compares scene indices against this. Index 6 or higher builds a
	/// gameplay object, and lower indices destroy it.
	/// </summary>
	public static readonly int LevelSceneStart = 6;



	public static ShopEnum SelectShopItem = ShopEnum.MAIN;



	public static readonly int MAX_MONSTER_LEVEL = 15;



	public static ChapterInfo selectedChapter = null;



	public static LevelInfo selectedLevel = null;



	public static LevelMonsterDifficulty LevelDifficulty = LevelMonsterDifficulty.Normal;



	public static Dictionary<int, LevelInfo> selectedLevels = new Dictionary<int, LevelInfo>();



	public static GameObject GamePlay = null;



	public static GameObject[] TrackLines = null;

	public static TrackInfo Track { get; set; }





	public static bool Ismute = false;



	/// <summary>
	/// Computed once, when the class is first initialized, as a tenth of the screen width in pixels
	/// at that moment. For example, a 1080-pixel-wide screen gives 108. Later resolution changes do
	/// not update it.
	/// </summary>
	public static readonly float CurScreenDpi = Screen.width * 0.1f;



	public static readonly float DefaultDpiFen1 = 0.012f;



	/// <summary>
	/// Filled through String.Format. This one needs three arguments, the fight and collect formats
	/// need one, and the rest take none.
	/// </summary>
	public static readonly string StarCondition = "ONE STAR: {0} TWO STARS: {1} THREE STARS: {2}";



	public static readonly string FightCondition = "YOU NEED CLEAR {0} ENEMIES! ";



	public static readonly string CollectCondition = "YOU NEED COLLECT {0} SUGARS! ";



	public static readonly string TimeAttackCondition = "YOU NEED BEAT THE CLOCK! ";



	public static readonly string BossCondition = "AVOID HIS FIREBALL ATTACK! ";



	public static readonly string LockedCondition = "CONDITIONS! ";



	public static LanguageENUM language = LanguageENUM.CHINESE;



	public static string platform = "UC";
    public static Texture[] NotificationTexs;

	public static bool IsFirstNotification = true;

	/// <summary>
	/// Restores session selections and scene references to the values their declarations give. The
	/// exceptions are selectedLevels, which gets a fresh instance, and NotificationTexs, which is
	/// cleared to null.
	/// </summary>
	public static void Reset()
	{
		FadeReset = false;

		loadName = String.Empty;



		PlayerTexture = null;



		IsStartSelect = false;



		// -1 is the value Reset uses for "no monster chosen" here and for selectedAbility below.
		InGameSelectMonster = -1;

		selectedAbility = -1;

		selectedTip = 1;

		inSelectionMonster = 1;



		SelectShopItem = ShopEnum.MAIN;



		selectedChapter = null;

		selectedLevel = null;



		LevelDifficulty = LevelMonsterDifficulty.Normal;



		// A new dictionary is assigned rather than the old one cleared, so code still holding the
		// old reference keeps its entries.
		selectedLevels = new Dictionary<int, LevelInfo>();







		GamePlay = null;



		TrackLines = null;





		Ismute = false;



		IsFirstNotification = true;

        NotificationTexs = null;


	}



}
