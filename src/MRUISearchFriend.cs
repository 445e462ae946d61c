/*
 * The search button checks the typed id, asks NetRequestManager for that player and remembers the
 * id in _friendId. The reply comes back later through MREventSystem.SearchFriendInfoHandler, which
 * fills the result panel or shows a tip. The add button then sends a friend request to the
 * remembered id. MREnter clears the id, the input and the result each time the popup opens. The
 * subscription made in MRStart lasts until OnDestroy.
 */
using UnityEngine;
using CALVINEX;

/// <summary>
/// Friend search, opened from the game friend list: looks a player up by id (user/searchfriend),
/// shows the result and sends that player a friend request. Closing returns to the friend list.
/// </summary>
public class MRUISearchFriend : MRUIPopBase
{
    [SerializeField] private UIInput _idInput;
    [SerializeField] private GameObject _searchBtn;
    [SerializeField] private GameObject _addBtn;
    [SerializeField] private GameObject _closeBtn;
    [SerializeField] private GameObject _resultObj;
    [SerializeField] private UILabel _nameLabel;
    [SerializeField] private UILabel _levelLabel;

    private int _friendId;

    public override void MRStart()
    {
        base.MRStart();
        UIEventListener.Get(_searchBtn).onPress = OnSearchBtnPress;
        UIEventListener.Get(_addBtn).onPress = OnAddBtnPress;
        UIEventListener.Get(_closeBtn).onPress = OnCloseBtnPress;
        Singleton<MREventSystem>.Instance.SearchFriendInfoHandler += HandlerSearchFriend;
    }

    void OnDestroy()
    {
        // Unsubscribing is needed because the hub's event holds a reference to this popup and
        // would keep calling HandlerSearchFriend after it is destroyed.
        if (Singleton<MREventSystem>.Instance != null)
        {
            Singleton<MREventSystem>.Instance.SearchFriendInfoHandler -= HandlerSearchFriend;
        }
    }

    public override void MREnter()
    {
        base.MREnter();
        _friendId = 0;
        _idInput.value = string.Empty;
        _resultObj.SetActive(false);
    }

    private void OnSearchBtnPress(GameObject obj, bool pressed)
    {
        if (!pressCheck(obj, pressed))
        {
            return;
        }
        int id;
        // Any earlier result is hidden first, so a rejected id leaves the panel empty instead of
        // still showing the previous player.
        _resultObj.SetActive(false);
        // Whitespace is trimmed. Text that is not an int, such as "12a", sends nothing, and so
        // does the player's own MrID; in both cases _friendId keeps its previous value.
        if (int.TryParse(_idInput.value.Trim(), out id) && id != Singleton<MRData>.Instance.UserProfile.MrID)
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
        // A success code that comes with no data is shown as a failure.
        if (arg.code == NetCode.RespondSuccess && arg.data != null)
        {
            _nameLabel.text = arg.data.nickname;
            _levelLabel.text = arg.data.level.ToString();
            _resultObj.SetActive(true);
        }
        else
        {
            _uiManager.ShowTip(Singleton<MRLanguage>.Instance.GetText(386));
        }
    }

    private void OnAddBtnPress(GameObject obj, bool pressed)
    {
        // _friendId is 0 until a valid search has been sent, so the add button does nothing before
        // then. The id is set when the search request goes out, not when the reply confirms the
        // player.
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

    /// <summary>
    /// Every exit, including the one after sending a request, returns to the game friend list.
    /// </summary>
    private void Close()
    {
        _uiManager.hidePopUI(MRUIType.UISearchFriend, 0);
        _uiManager.openPopUI(MRUIType.UIGameFriend, 0, true);
        MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
    }
}
