using UnityEngine;
using CALVINEX;

/// <summary>
/// Friend search, opened from the game friend list: looks a player up by id (user/searchfriend),
/// shows the result and sends that player a friend request. Closing returns to the friend list.
/// </summary>
public class MRUISearchFriend : MRUIPopBase
{
    public UIInput IdInput;
    public GameObject SearchBtn;
    public GameObject AddBtn;
    public GameObject CloseBtn;
    public GameObject ResultObj;
    public UILabel NameLabel;
    public UILabel LevelLabel;

    private int _friendId;

    public override void MRStart()
    {
        base.MRStart();
        UIEventListener.Get(SearchBtn).onPress = OnSearchBtnPress;
        UIEventListener.Get(AddBtn).onPress = OnAddBtnPress;
        UIEventListener.Get(CloseBtn).onPress = OnCloseBtnPress;
        Singleton<MREventSystem>.Instance.SearchFriendInfoHandler += HandlerSearchFriend;
    }

    void OnDestroy()
    {
        if (Singleton<MREventSystem>.Instance != null)
        {
            Singleton<MREventSystem>.Instance.SearchFriendInfoHandler -= HandlerSearchFriend;
        }
    }

    public override void MREnter()
    {
        base.MREnter();
        _friendId = 0;
        IdInput.value = string.Empty;
        ResultObj.SetActive(false);
    }

    private void OnSearchBtnPress(GameObject obj, bool pressed)
    {
        if (!pressCheck(obj, pressed))
        {
            return;
        }
        int id;
        ResultObj.SetActive(false);
        if (int.TryParse(IdInput.value.Trim(), out id) && id != Singleton<MRData>.Instance.UserProfile.MrID)
        {
            _friendId = id;
            Singleton<NetRequestManager>.Instance.SearchFriend(id);
        }
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.menuCamera);
    }

    private void HandlerSearchFriend(object sender, SearchFriendArg arg)
    {
        // Replies that arrive after the popup was closed are ignored.
        if (this != _uiManager.CurrentActiveUI)
        {
            return;
        }
        if (arg.code == NetCode.RespondSuccess && arg.data != null)
        {
            NameLabel.text = arg.data.nickname;
            LevelLabel.text = arg.data.level.ToString();
            ResultObj.SetActive(true);
        }
        else
        {
            _uiManager.ShowTip(Singleton<MRLanguage>.Instance.GetText(386));
        }
    }

    private void OnAddBtnPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed) && _friendId != 0)
        {
            Singleton<NetRequestManager>.Instance.SendFriendRequest(_friendId);
            Close();
        }
    }

    private void OnCloseBtnPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            Close();
        }
    }

    private void Close()
    {
        _uiManager.hidePopUI(MRUIType.UISearchFriend, 0);
        _uiManager.openPopUI(MRUIType.UIGameFriend, 0, true);
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
    }
}
