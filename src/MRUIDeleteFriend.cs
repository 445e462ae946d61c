/*
 * Confirmation popup for removing one friend. SetInfo fills in the name, picture and id. The
 * delete button sends RemoveFriend for that id, removes it from the local FriendList and drops the
 * cached friend data, then reopens the friend list popup. SetInfo has to run before delete is
 * pressed, since _id stays 0 until then.
 */
using System;
using UnityEngine;
using CALVINEX;

public class MRUIDeleteFriend : MRUIPopBase
{
	public GameObject CloseButton;
	public GameObject DeleteFriendButton;
	public UILabel LabelFriend;
	public UITexture SpriteProfile;
	private Camera _camera;
	private int _id;
	/// <summary>
	/// Key of the cache entry removed after a delete, so friend data cached before the delete is
	/// discarded.
	/// </summary>
	private const string GameFriendCacheKey = "GameFriendCacheKey";

	/// <summary>
	/// MRStart
	/// </summary>
	public override void MRStart()
	{
		_camera 					= _uiManager.gameObject.GetComponentInChildren<Camera>();
		// Replaces any inspector-assigned texture with the Sprite_Profile child found under this
		// popup.
		SpriteProfile 				= MRHelper.FindInChildren(gameObject, "Sprite_Profile", false).GetComponent<UITexture>();

		// Both buttons are optional; a missing one simply gets no handler.
		if (CloseButton != null)
		{
			UIEventListener.Get(CloseButton).onPress = ButtonClosePress;
		}

		if (DeleteFriendButton != null)
		{
			UIEventListener.Get(DeleteFriendButton).onPress = ButtonDeletePress;
		}
		base.MRStart();
	}

	public void Init()
	{
	}

	/// <summary>
	/// MREnter
	/// </summary>
	public override void MREnter()
	{
		base.MREnter();
	}

	/// <summary>
	/// MRLeave
	/// </summary>
	public override void MRLeave()
	{
		base.MRLeave();
	}

	/// <summary>
	/// MRReset
	/// </summary>
	public override void MRReset()
	{
		base.MRReset();
	}

	/// <summary>
	/// MRUpdate
	/// </summary>
	public override void MRUpdate()
	{
		base.MRUpdate();
	}

	/// <summary>
	/// press a button
	/// </summary>
	private void ButtonClosePress(GameObject obj, bool pressed)
	{
		if (pressCheck(obj, pressed))
		{	
			// Closing returns to the friend list popup, the same as after a delete.
			_uiManager.hidePopUI(MRUIType.UIDeleteFriend, 0f, false);
			_uiManager.openPopUI(MRUIType.UIGameFriend, 0f, true);
			MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
		}
	}

	private void ButtonDeletePress(GameObject obj, bool pressed)
	{
		if (pressCheck(obj, pressed))
		{
			Singleton<NetRequestManager>.Instance.RemoveFriend(_id);

			if (Singleton<MRData>.Instance.UserProfile.FriendList.Contains(_id))
			{
				Singleton<MRData>.Instance.UserProfile.FriendList.Remove(_id);
			}

			Singleton<MRCacheManager>.Instance.Remove(GameFriendCacheKey);
			_uiManager.hidePopUI(MRUIType.UIDeleteFriend, 0f, false);
			_uiManager.openPopUI(MRUIType.UIGameFriend, 0f, true);
			MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.menuCamera);
		}
	}

	public void SetInfo(string name, Texture tex, int id)
	{
		LabelFriend.text = name;
		SpriteProfile.mainTexture = tex;
		_id = id; 
	}

	void OnDestroy()
	{
	}
}
