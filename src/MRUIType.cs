/// <summary>
/// Every screen UIManager keeps, by slot (UIManager.UIs[(int)type]); Total sizes that array and
/// stays last. None is the "no screen" value (Global.startType on a fresh entry). UIManager starts
/// the screens in this order, so a screen stands after those its MRStart calls into.
/// </summary>
public enum MRUIType
{
    None,
    UILogo,
    UIStage,
    UIStageSlection,
    UIEndlessSelection,
    UIModeSelection,
    UIMonsterShow,
    UICommon,
    UIMonsterBuy,
    UICommonMenu,
    UICommonInGame,
    UIWinLose,
    UIPause,
    UIContinueEndless,
    UIMonsterInfo,
    UIMonsterPurchased,
    UITryMonster,
    UISetting,
    UIUserInfo,
    UIFriendList,
    UIHighScoreList,
    UIGameFriend,
    UISearchFriend,
    UIInviteFriend,
    UIDeleteFriend,
    UIReceiveGift,
    UIMailBox,
    UINotification,
    UIDailyEvent,
    UIDailyMission,
    UIDailyChallenge,
    UISpecialMode,
    UIShop,
    UITiresShop,
    UICrystalShop,
    UICoinShop,
    UIBuyCoin,
    UISaleOffer,
    UIPowerUpBuy,
    UISkillShop,
    UIPowerUpList,
    UIPowerUpSelection,
    UIBuyPowerItem,
    UILevelUp,
    UILevelUpSkill,
    UIExpUp,
    UILootDrop,
    UIReward,
    UIExtraSupport,
    UISkipTraining,
    UITutorial,
    UIDialogue,
    UIDialogBox,
    UIConfirm,
    UIConfirmLogin,
    UILogin,
    UIFacebook,
    UITip,
    UITransaction,
    UILoading,
    UIVersionUpdate,
    UICredit,
    UIHelp,
    UILanguage,
    Total
}

/// <summary>
/// Text ids (translated table) of MRChapterSelectButton's unlock hints; the ids are not known.
/// </summary>
public enum UIType
{
    UnlockStarInfo,
    UnlockLevelInfo
}

/// <summary>
/// Text ids (translated table) of MRUISaleOffer's tips: 386 and 427 are the texts the other
/// screens show for these cases; the ids of the others are not known.
/// </summary>
public enum TextForMatType
{
    NoNetWork = 386,
    NoEnoughFriendPoint = 427,
    BuyCharactorAfterGetMonster,
    NoEnoughGoldGoToByGold,
    NoEnoughCrystalGoBuyCrystal
}

public enum MonsterState
{
    Lock,
    LockCanTry,
    LockCanNotTry,
    Select,
    Selected
}

public enum MouthState
{
    Open,
    Chew,
    Close
}

/// <summary>
/// The chest of the level-up and loot screens: None, then Drop, Shake, Open, Show, Loop.
/// </summary>
public enum ChestDropState
{
    None,
    Drop,
    Shake,
    Open,
    Show,
    Loop
}

public enum ConfirmDialogEnum
{
    Free,
    LevelUpCoin,
    LevelUpCrystal,
    SkipTraining,
    BuyCoinItem,
    Attack,
    Energy,
    Health
}

/// <summary>
/// Step kinds of the menu tutorial table (TutorialStepInfo), by name.
/// </summary>
public enum MRUITutorialState
{
    Dialog,
    Button,
    Progress,
    ChangeUI,
    LoadLevel,
    BuyMonster,
    TryMonster,
    ClickObject,
    WaitTime,
    Condition,
    EnableAllButton
}

public enum LogoStage
{
    None,
    CreatUser,
    GetUserData,
    SavingUserData,
    Done
}

public enum MRLevelMenu
{
    None,
    Race
}

public enum PanelTab
{
    Tab_1,
    Tab_2
}

public enum IconPivot
{
    LEFT
}

public delegate void ButtonClick();
