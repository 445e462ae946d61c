/*
 * Runs the shop pop-up where the player previews and buys outfits and head, hand and feet gear for
 * the currently selected monster. MRStart finds the panel's child objects by name, clones one list
 * entry per shop record from hidden templates and wires the NGUI button events. MREnter builds a
 * 3D preview of the monster and puts its equipped gear on it. The _shopEnum field decides which
 * category view is showing and which slot the clear, refresh and buy calls act on, so each handler
 * sets it before calling RefreshItemView. Buying spends currency through the user profile, marks
 * the item equipped and saves it, while clicking an owned item switches it between bought and
 * equipped; dragging the backdrop turns the preview model, and MRUpdate eases it back after
 * release.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using CALVINEX;

/// <summary>
/// Builds on MRUIPopBase, which supplies _uiManager, pressCheck and the MRStart, MREnter, MRLeave,
/// MRReset and MRUpdate lifecycle that this class overrides.
/// </summary>
public class MRUIShopMgr : MRUIPopBase
{
	/// <summary>
	/// Common UI panel, kept so that purchases can refresh the balances it shows through
	/// RefreshUserInfo.
	/// </summary>
	MRUICommon mMRUICommon;

	/// <summary>
	/// UI camera; its orthographicSize is used in MRStart to scale the preview camera's field of
	/// view.
	/// </summary>
	Camera _camera;

	/// <summary>
	/// Category buttons and the buy button, found by name in MRStart and given press handlers
	/// there.
	/// </summary>
	GameObject _buttonBack;
	GameObject _buttonOutfit;
	GameObject _buttonHead;
	GameObject _buttonHand;
	GameObject _buttonFeet;
	GameObject _buttonBuy;
	
	/// <summary>
	/// Header icons; RefreshBackButton shows the one matching _shopEnum and hides the rest.
	/// </summary>
	GameObject _iconFeet;
	GameObject _iconHand;
	GameObject _iconHead;
	GameObject _iconItems;

	/// <summary>
	/// Sprite and label inside the buy button that show the currency icon and the price text.
	/// </summary>
	UISprite _costType;
	UILabel _costLable;
	UIScrollBar _scrollBar;
	
	/// <summary>
	/// One scroll view per category; RefreshItemView activates just the one matching _shopEnum and
	/// resets every view's local y to 0.
	/// </summary>
	GameObject _scrollViewMain;
	GameObject _scrollViewOutfit;
	GameObject _scrollViewHead;
	GameObject _scrollViewHand;
	GameObject _scrollViewFeet;

	/// <summary>
	/// Current category; ClearEquipMent, RefreshMonster, RefreshAllUIItem and OnBuyBtnPress all
	/// branch on it, so it must be set before those calls.
	/// </summary>
	ShopEnum _shopEnum;

	/// <summary>
	/// Entries cloned by InstantiateItem (head, hand, feet) or collected by InstantiateMonsterIcon
	/// (outfits); buy and click handlers find the selected entry by scanning these lists.
	/// </summary>
	List<MRShopUIItem> ItemHeads = new List<MRShopUIItem>();
	List<MRShopUIItem> ItemHands = new List<MRShopUIItem>();
	List<MRShopUIItem> ItemFeets = new List<MRShopUIItem>();
	List<MRShopUIItem> ItemOutfits = new List<MRShopUIItem>();

	UILabel _discriptionLabel;
	/// <summary>
	/// Hidden template entries that InstantiateItem clones; MRStart deactivates the head, hand and
	/// feet templates only after cloning.
	/// </summary>
	GameObject _ChestGlowPFX;
	GameObject _itemOutfit;
	GameObject _itemHead;
	GameObject _itemHand;
	GameObject _itemFeet;
	/// <summary>
	/// Preview camera and the anchor transform under which the monster model is instantiated.
	/// </summary>
	GameObject _cameraMonster;
	GameObject _monsterPos;
	/// <summary>
	/// Current preview instance; InstantiateMonster compares its name with the wanted model plus
	/// "(Clone)" to skip rebuilding the same model.
	/// </summary>
	GameObject MonsterModel;
	/// <summary>
	/// Equipment component added to each new preview model; it is replaced whenever the model is
	/// rebuilt, so clear calls always act on the current model.
	/// </summary>
	MRRunnerEquipment equip;
	MRMonsterSelection _monsterSelection;
	/// <summary>
	/// Id of the outfit entry last clicked; -1 until an outfit is clicked.
	/// </summary>
	int _monsterSelectIndex = -1;
	GameObject _dragObj;
	/// <summary>
	/// Accumulated horizontal drag, in NGUI delta units, past which further drag no longer rotates
	/// the model.
	/// </summary>
	const float DragLimit = 1000;
	/// <summary>
	/// Rest value and current value of the y component of the preview's rotation quaternion;
	/// CheckDragBack eases the current value back toward the rest value.
	/// </summary>
	float _startRotationY;
	float _curRotationY;
	/// <summary>
	/// True while a drag is in progress; CheckDragBack only springs the model back when it is
	/// false.
	/// </summary>
	bool _onDrag = false;
	Vector2 _delta = Vector2.zero;
	Vector2 _dragDelta = Vector2.zero;
	public MRShopUIItem ShopItem;
	public GameObject CoinTab;
	public GameObject GoldTab;
	public UIScrollView CoinTabParent;
	public UIScrollView GoldTabParent;
	public GameObject CloseBtn;
	public TweenScale PanelTween;

	public override void MRStart ()
	{
		// UIs is indexed by the integer value of the MRUIType member, so the common UI must sit at
		// that position in the manager's array.
		mMRUICommon = (MRUICommon)_uiManager.UIs [Convert.ToInt32 (MRUIType.UICommon)];

		_camera = _uiManager.gameObject.GetComponentInChildren<Camera> ();
		// Scene component that MRUIShopMgr tells to refresh the selected monster's stance and gear
		// when the shop closes.
		_monsterSelection = _uiManager.bgCamera.GetComponent<MRMonsterSelection>();

		_buttonBack = MRHelper.FindInChildren (gameObject, "GUI_Return", true);
		
		_discriptionLabel = MRHelper.FindInChildren (gameObject, "Label_ItemDiscription", false).GetComponent<UILabel> ();

		// The header icons are looked up under this background object rather than under the whole
		// panel.
		GameObject sprite_BG_Item = MRHelper.FindInChildren (gameObject, "Sprite_BG_Item", true);
		_iconFeet = MRHelper.FindInChildren (sprite_BG_Item, "Sprite_Feet", true);
		_iconHand = MRHelper.FindInChildren (sprite_BG_Item, "Sprite_Hand", true);
		_iconHead = MRHelper.FindInChildren (sprite_BG_Item, "Sprite_Head", true);
		_iconItems = MRHelper.FindInChildren (sprite_BG_Item, "Sprite_Items", true);
		_scrollBar = MRHelper.FindInChildren (gameObject, "VerticalScrollBar", false).GetComponent<UIScrollBar> ();


		_scrollViewMain = MRHelper.FindInChildren (gameObject, "Scroll_View_Main", true);
		_buttonOutfit = MRHelper.FindInChildren (_scrollViewMain, "ItemOutfits", true);
		_buttonHead = MRHelper.FindInChildren (_scrollViewMain, "ItemHead", true);
		_buttonHand = MRHelper.FindInChildren (_scrollViewMain, "ItemHand", true);
		_buttonFeet = MRHelper.FindInChildren (_scrollViewMain, "ItemFeet", true);
		_buttonBuy = MRHelper.FindInChildren (gameObject, "BuyButton", false);
		_costType = MRHelper.FindInChildren (_buttonBuy, "CostType", false).GetComponent<UISprite> ();
		_costLable = MRHelper.FindInChildren (_buttonBuy, "Label_Cost", false).GetComponent<UILabel> ();
		_scrollViewOutfit = MRHelper.FindInChildren (gameObject, "Scroll_View_Outfits", true);
		_scrollViewHead = MRHelper.FindInChildren (gameObject, "Scroll_View_Head", true);
		_scrollViewHand = MRHelper.FindInChildren (gameObject, "Scroll_View_Hand", true);
		_scrollViewFeet = MRHelper.FindInChildren (gameObject, "Scroll_View_Foot", true);
		_itemOutfit = MRHelper.FindInChildren (_scrollViewOutfit, "Outfit_00", true);
		_itemHead = MRHelper.FindInChildren (_scrollViewHead, "ItemHead_00", true);
		_itemHand = MRHelper.FindInChildren (_scrollViewHand, "ItemHand_00", true);
		_itemFeet = MRHelper.FindInChildren (_scrollViewFeet, "ItemFoot_00", true);
		_ChestGlowPFX = MRHelper.FindInChildren (gameObject, "PFX_ChestGlow", false);

		// The outfit button is hidden on start; its press handler is still registered below.
		if(_buttonOutfit!=null)
				_buttonOutfit.SetActive (false);
		// Scrolls the main list back to its top by putting its local y at 0 while keeping x and z.
		_scrollViewMain.transform.localPosition = new Vector3 (
				_scrollViewMain.transform.localPosition.x,
				0,
				_scrollViewMain.transform.localPosition.z);
		
		_cameraMonster = MRHelper.FindInChildren (gameObject, "CameraMonster", true);
		_monsterPos = MRHelper.FindInChildren (gameObject, "MonsterPosition", true);
		// Multiplies the preview camera's field of view by the UI camera's orthographic size; this
		// runs once, so calling MRStart again would scale it a second time.
		_cameraMonster.GetComponent<Camera>().fieldOfView *= _camera.orthographicSize;
		
		// Must follow the lookup of _monsterPos, because InitDrag reads its rotation as the rest
		// pose.
		InitDrag();
		UIEventListener.Get (_buttonBack).onPress = OnBackBtnPress;
		UIEventListener.Get (_buttonOutfit).onPress = OnOutfitBtnPress;
		UIEventListener.Get (_buttonHead).onPress = OnHeadBtnPress;
		UIEventListener.Get (_buttonHand).onPress = OnHandBtnPress;
		UIEventListener.Get (_buttonFeet).onPress = OnFeetBtnPress;
		UIEventListener.Get (_buttonBuy).onPress = OnBuyBtnPress;

		RefreshBackButton ();
		UIEventListener.Get (CloseBtn).onPress = OnCloseBtnPress;

		// Init runs after the base start; it clones the templates while they are still active so
		// that the clones start active, and only then are the templates hidden.
		base.MRStart ();
		Init ();
		_itemHead.SetActive (false);
		_itemHand.SetActive (false);
		_itemFeet.SetActive (false);
	}

	/// <summary>
	/// Builds the head, hand and feet lists; outfit entries are not created here.
	/// </summary>
	void Init()
	{
		InstantiateItem (ShopEnum.HEAD, _itemHead);
		InstantiateItem (ShopEnum.HAND, _itemHand);
		InstantiateItem (ShopEnum.FEET, _itemFeet);
	}

	/// <summary>
	/// Clones the template once per ShopInfo of the given category, names it, sets it up as an
	/// MRShopUIItem, places it beside the template under the same parent and adds a 3D preview of
	/// the item. For a category with 5 records this adds 5 entries to the matching list, indexed 0
	/// to 4.
	/// </summary>
	void InstantiateItem(ShopEnum shopenum, GameObject item)
	{
		// The monster's record id is its selection index offset by MONSTER_INDEX_START; every
		// method in this class computes it the same way.
		int id = Global.inSelectionMonster + Global.MONSTER_INDEX_START;
		MonsterInfo info = MonsterInfoMgr.GetInstance ().getInfoById(id);
		ShopInfo[] infos = ShopInfoMgr.GetInstance ().getInfoByType(shopenum);
		for (int i = 0; i < infos.Length; i++) {
			GameObject go = UnityEngine.Object.Instantiate (item) as GameObject;
			// For the monster whose id is one past MONSTER_INDEX_START, the entry for item 1101
			// gets a fixed name so it can be found by that name; every other entry is named "Item"
			// plus category plus index, such as ItemHEAD2.
			if (info.Id == Global.MONSTER_INDEX_START + 1 && infos [i].Id == 1101)
				go.name = "ItemHead_tutorial";
			else go.name = "Item" + shopenum.ToString () + i;
			MRShopUIItem shopui = go.AddComponent<MRShopUIItem> ();
			shopui.Init (i, infos [i].Id, shopenum,null);
			shopui.Refresh (infos [i].Name, infos [i].attribute);
			
			// Removes the first child under the clone's item position, copied from the template,
			// before the item's own preview model is attached there.
			UnityEngine.Object.Destroy (shopui._itemPos.transform.GetChild (0).gameObject);
			go.transform.parent = item.transform.parent;
			go.transform.localScale = item.transform.localScale; 
			// Every clone takes the template's local position; the grid's Reposition in
			// RefreshAllUIItem lays the entries out afterwards.
			go.transform.localPosition = new Vector3 (
				item.transform.localPosition.x,
				item.transform.localPosition.y,
				item.transform.localPosition.z);
			UIEventListener.Get (go).onClick = OnClickItemPress;
			// This local is filled per category but not read later in the method.
			string prefab = string.Empty;
			if (shopenum == ShopEnum.HEAD) {
				ItemHeads.Add (shopui);
				prefab = "Head";
			} else if (shopenum == ShopEnum.HAND) {
				ItemHands.Add (shopui);
				prefab = "Hand";
			} else if (shopenum == ShopEnum.FEET) {
				ItemFeets.Add (shopui);
				prefab = "Feet";
			}
			
			// The preview prefab is loaded by prefixing the record's prefab name with "MenuItem_";
			// when loading returns null the entry simply has no 3D preview.
			GameObject tmp =(Singleton<MRAssetManager>.Instance.Load ("MenuItem_" + infos [i].prefab)) as GameObject; 
			
			if (tmp != null) {
				GameObject itemobj = GameObject.Instantiate (tmp) as GameObject;
				itemobj.transform.parent = shopui._itemPos.transform;
				itemobj.transform.localPosition = Vector3.zero;
				// Fixed local scale applied to the preview model under the item position.
				itemobj.transform.localScale = new Vector3 (219f, 219f, 219f);
				itemobj.transform.localEulerAngles = Vector3.zero;
				itemobj.AddComponent<ParticleMask>();
			}
		}
	}

	/// <summary>
	/// Returns true when the id is listed in ids, or when ids is null, which means the item fits
	/// every monster. For ids {3, 5}: id 5 gives true, id 4 gives false; an empty array gives false
	/// for any id.
	/// </summary>
	bool AcceptMonsterCheck(int[] ids, int id)
	{
		if (ids == null)
						return true;

		for (int i = 0; i<ids.Length; i++) {
				if(id == ids[i])
					return true;
		}

		return false;
	}

	/// <summary>
	/// Sets up one outfit entry for each model in the monster's ModelList, reusing the scene
	/// objects named Outfit_00, Outfit_01 and so on, and adds each to ItemOutfits. An entry whose
	/// first preview child is named after a different model has that child destroyed and gets the
	/// correct model loaded, so calling this again for the same monster keeps existing previews.
	/// </summary>
	void InstantiateMonsterIcon(GameObject item)
	{
		int id = Global.inSelectionMonster + Global.MONSTER_INDEX_START;
		MonsterInfo info = MonsterInfoMgr.GetInstance ().getInfoById(id);

		MRMonsterProfile profile = Singleton<MRData>.Instance.UserProfile.CharacterProfile.GetMRMonsterProfile (id);

		for (int i = 0; i < info.ModelList.Length; i++)
		{
			// The name is built as "Outfit_0" plus the index, so index 10 would look for
			// Outfit_010.
			GameObject go =  MRHelper.FindInChildren (_scrollViewOutfit, "Outfit_0" + i.ToString (), true);
			MRShopUIItem shopui = go.GetComponent<MRShopUIItem> ();
			if(shopui == null)
				shopui = go.AddComponent<MRShopUIItem> ();

			// An outfit entry's id is its index in ModelList; its shop item id is 0.
			shopui.Init (i, 0, ShopEnum.OUTFIT, info.ModelList[i]);
			shopui.Refresh (info.Name, info.Info);

			ItemOutfits.Add(shopui);
			Transform child = null;
			if(shopui._itemPos.transform.childCount>0)
				child = shopui._itemPos.transform.GetChild(0);
			if(child!=null)
			{
				// Unity names an instantiated copy after its source plus "(Clone)", which is how
				// an existing preview of the same model is recognised.
				if(child.name!=info.ModelList[i]+"(Clone)")
				{
					UnityEngine.Object.Destroy(shopui._itemPos.transform.GetChild(0).gameObject);
					child = null;
				}
			}

			if(child == null)
			{
				go.transform.parent = item.transform.parent;
				go.transform.localScale = item.transform.localScale; 
				UIEventListener.Get (go).onClick = OnClickMonsterModelPress;
				
				GameObject tmp =(Singleton<MRAssetManager>.Instance.Load (info.ModelList[i])) as GameObject; 
				GameObject itemobj = GameObject.Instantiate (tmp) as GameObject;
				itemobj.transform.parent = shopui._itemPos.transform;
				itemobj.transform.localPosition = Vector3.zero;
				itemobj.transform.localScale = new Vector3 (1, 1, 1);
				itemobj.transform.localEulerAngles = Vector3.zero;
				// Puts the preview on the "Items" layer, recursively through NGUITools.SetLayer,
				// so that only cameras rendering that layer show it.
				NGUITools.SetLayer (itemobj, LayerMask.NameToLayer ("Items"));
			}
		}
	}

	/// <summary>
	/// Handles a click on an outfit entry: when that outfit is owned it becomes the worn model, the
	/// clicked entry becomes the selection, its description is shown, the preview is rebuilt with
	/// that outfit and the entry states and buy button are refreshed. Gear is put back on the
	/// preview only when the outfit is owned.
	/// </summary>
	void OnClickMonsterModelPress(GameObject obj)
	{
		int id = Global.inSelectionMonster + Global.MONSTER_INDEX_START;
		MonsterInfo info = MonsterInfoMgr.GetInstance ().getInfoById(id);

		MRMonsterProfile profile = Singleton<MRData>.Instance.UserProfile.CharacterProfile.GetMRMonsterProfile (id);
		MRShopUIItem choice = null;
		bool isBuy = false;
		foreach (MRShopUIItem item in ItemOutfits) {
			// buyMonsterModel is indexed by the outfit id, so it must have an entry for every
			// index in ModelList.
			if(item.gameObject == obj && profile.buyMonsterModel[item.id])
			{
				isBuy = true;
				profile.MonsterModel = item.id;
			}

			if(item.gameObject == obj)
			{
				_monsterSelectIndex = item.id;
				choice = item;
			}
		}
		
		// The description comes from the OUTFIT shop record whose prefab equals the chosen entry's
		// Prefab; the first match wins.
		ShopInfo[] infos = ShopInfoMgr.GetInstance ().getInfoByType(ShopEnum.OUTFIT);

		foreach (ShopInfo info2 in infos) {
			if(choice.Prefab == info2.prefab)
			{
				_discriptionLabel.gameObject.SetActive(true);
				string s2 = info2.discription;
				// Turns the two-character sequence backslash-n from the data into real line breaks
				// for the label.
				s2 = s2.Replace("\\n","\n");	
				_discriptionLabel.text = s2;
				break;
			}
		}

		// Passes the clicked outfit as a temporary model, so a locked outfit can be previewed
		// without changing profile.MonsterModel.
		InstantiateMonster(true, obj.GetComponent<MRShopUIItem>().id);
		RefreshMonsterModel(obj, profile);
		// Clears the slot held in _shopEnum, then re-equips saved gear only when isBuy is true, so
		// a locked outfit is previewed with that slot bare.
		SetDefaultMonsterEquipment (isBuy);
	}
	/// <summary>
	/// Rebuilds the preview model under _monsterPos, either from the temporary index when usetemp
	/// is set or from the profile's worn outfit. An index outside ModelList falls back to
	/// info.Model: with 3 models, index 3 uses info.Model. The call returns early when the current
	/// preview is already that model, so the existing equip component and its gear stay.
	/// </summary>
	void InstantiateMonster(bool usetemp = false, int tempmodel = 0)
	{
		int id = Global.inSelectionMonster + Global.MONSTER_INDEX_START;
		MonsterInfo info = MonsterInfoMgr.GetInstance ().getInfoById (id);
		MRMonsterProfile profile = Singleton<MRData>.Instance.UserProfile.CharacterProfile.GetMRMonsterProfile (id);

		string modelstring = null;
		if (usetemp)
		{
			if(info.ModelList.Length > tempmodel)
				modelstring = info.ModelList[tempmodel];
			else modelstring = info.Model;
		}
		else
		{
			if(info.ModelList.Length > profile.MonsterModel)
				modelstring = info.ModelList[profile.MonsterModel];
			else modelstring = info.Model;
		}

		
		if(MonsterModel!=null)
		{
			if(MonsterModel.name == modelstring + "(Clone)")
				return;
		}

		if(MonsterModel!=null)
			UnityEngine.Object.Destroy(MonsterModel);

		// Loads the prefab into MonsterModel first; the field is then overwritten by the
		// instantiated copy below.
		MonsterModel = Singleton<MRAssetManager>.Instance.Load(modelstring) as GameObject; 
		
		if (MonsterModel == null)
				MonsterModel = Singleton<MRAssetManager>.Instance.Load(modelstring) as GameObject; 
		
		MonsterModel = GameObject.Instantiate (MonsterModel) as GameObject;
		MonsterModel.transform.parent = _monsterPos.transform;
		// Any child named "Camera" inside the model is switched off so only the shop's preview
		// camera renders it.
		if(MRHelper.FindInChildren(MonsterModel, "Camera", false)!=null)
					MRHelper.FindInChildren(MonsterModel, "Camera", false).SetActive(false);
		MonsterModel.transform.localPosition = Vector3.zero;
		MonsterModel.transform.localEulerAngles
		= new Vector3 (0, 0, 0);
		MonsterModel.transform.localScale = Vector3.one;
		
		// The model and the glow effect are moved to the "Monster" layer so the preview camera
		// picks them up.
		NGUITools.SetLayer (MonsterModel, LayerMask.NameToLayer("Monster"));
		GameObject particle = MRHelper.FindInChildren(_monsterPos, "PFX_ChestGlow", false);
		
		NGUITools.SetLayer (particle, LayerMask.NameToLayer("Monster"));
		GameObject warningTip = MRHelper.FindInChildren (MonsterModel, "WarningTip", false);
		if (warningTip != null)
			MRHelper.MRHideController (warningTip);
		// A fresh MRRunnerEquipment is attached and started on every rebuild; later clear and
		// refresh calls use this new equip.
		equip = MonsterModel.AddComponent<MRRunnerEquipment> ();
		equip.MRStart ();
	}

	/// <summary>
	/// Updates every outfit entry's selection, owned and worn markers against the profile, and sets
	/// the buy button for the clicked entry only. An unowned clicked outfit shows the buy button
	/// with the crystal icon and the price from info._coins at the outfit's index; an owned one
	/// hides the button.
	/// </summary>
	void RefreshMonsterModel(GameObject obj,  MRMonsterProfile profile)
	{
		int id = Global.inSelectionMonster + Global.MONSTER_INDEX_START;
		MonsterInfo info = MonsterInfoMgr.GetInstance ().getInfoById(id);
		foreach (MRShopUIItem item in ItemOutfits) {
			item._isSelect = (item.gameObject == obj);
			item.ShowSelect(item.gameObject == obj);
			item.ShowState(profile.buyMonsterModel[item.id]);
			item.ShowWear(item.id == profile.MonsterModel);
			if(!profile.buyMonsterModel[item.id] && item.gameObject == obj)
			{
				_buttonBuy.SetActive(true);
				_costType.spriteName = "Crystal_01";
				_costLable.text = info._coins[item.id].ToString();
			}
			else if(profile.buyMonsterModel[item.id] && item.gameObject == obj)
			{
				_buttonBuy.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Replays a click on the entry of the outfit currently worn, so opening the outfit view
	/// selects it, shows its description and loads its model.
	/// </summary>
	void EnterMonsterModelPanel()
	{
		int id = Global.inSelectionMonster + Global.MONSTER_INDEX_START;
		MRMonsterProfile profile = Singleton<MRData>.Instance.UserProfile.CharacterProfile.GetMRMonsterProfile (id);
		foreach (MRShopUIItem item in ItemOutfits) {
			if(item.id == profile.MonsterModel)
				OnClickMonsterModelPress(item.gameObject);
		}
	}

	/// <summary>
	/// Marks the outfit owned and worn on the monster profile, refreshes the outfit entries and
	/// balances and logs a purchase event; the currency is taken by the caller before this runs.
	/// </summary>
	void BuyMonsterModel(MRShopUIItem item)
	{
		int id = Global.inSelectionMonster + Global.MONSTER_INDEX_START;
		MRMonsterProfile profile = Singleton<MRData>.Instance.UserProfile.CharacterProfile.GetMRMonsterProfile (id);
		profile.MonsterModel = item.id;
		profile.buyMonsterModel [item.id] = true;
		RefreshMonsterModel (item.gameObject,  profile);
		mMRUICommon.RefreshUserInfo();
		Singleton<MRAnalytics>.Instance.LogEvent(EventName.purchase + "::" + EventName.outfit + item.name);
	}

	/// <summary>
	/// Clears the slot held in _shopEnum and, when isBuy is true, puts every item whose saved state
	/// is EQUIP back on the preview. _shopEnum is switched to each item's type around
	/// RefreshMonster and then restored, because RefreshMonster passes _shopEnum as the slot.
	/// </summary>
	void SetDefaultMonsterEquipment(bool isBuy = true)
	{
		ClearEquipMent ();
		if (isBuy) {
			foreach (ShopInfo info in ShopInfoMgr.GetInstance().Infos.Values) {
				MRItemShopProfile profile = Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START,info.Id);
				if(profile!=null && profile.ItemState == ItemState.EQUIP)
				{
					ShopEnum old = _shopEnum;
					_shopEnum = info.Type;
					RefreshMonster(info.Id);
					_shopEnum = old;
				}
			}

		}

	}

	/// <summary>
	/// Clears the equipment slot matching _shopEnum, or all three slots for MAIN; for OUTFIT none
	/// of the cases match and nothing is cleared. equip must already exist, so InstantiateMonster
	/// has to run first.
	/// </summary>
	void ClearEquipMent()
	{
		switch (_shopEnum) {
		case ShopEnum.HEAD:
			equip.clearHead();
			break;
			
		case ShopEnum.HAND:
			equip.clearHand();
			break;
			
		case ShopEnum.FEET:
			equip.clearFeet ();
			break;
		case ShopEnum.MAIN:
			equip.clearHead();
			equip.clearHand();
			equip.clearFeet ();
			break;
		}
	}

	/// <summary>
	/// Lets MRShopUIItem.RefreshMosnter put the given item on the preview for the current slot,
	/// then moves each returned object and all its children to layer 11, skipping null entries.
	/// </summary>
	void RefreshMonster(int index)
	{
		GameObject[] objs = MRShopUIItem.RefreshMosnter(equip, index, _shopEnum);

		foreach (GameObject obj in objs) {
			if(obj!=null)
				SetLayer(obj, 11, true);
		}
	}

	/// <summary>
	/// Clears each slot and re-applies every equipped head, hand and feet item from the lists, then
	/// replays a click on the worn outfit when it is owned, which rebuilds the model if needed and
	/// reapplies gear.
	/// </summary>
	void RefreshMonsterEquip()
	{
		equip.clearHead();
		foreach (MRShopUIItem shopitem in ItemHeads) {
			MRItemShopProfile profile = Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START,shopitem.ItemID);
			if(profile!=null && profile.ItemState == ItemState.EQUIP)
			{
				RefreshMonster(shopitem.ItemID);
			}
		}
		
		equip.clearHand();
		foreach (MRShopUIItem shopitem in ItemHands) {
			MRItemShopProfile profile = Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START,shopitem.ItemID);
			if(profile!=null && profile.ItemState == ItemState.EQUIP)
			{
				RefreshMonster(shopitem.ItemID);
			}
		}
		
		equip.clearFeet ();
		foreach (MRShopUIItem shopitem in ItemFeets) {
			MRItemShopProfile profile = Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START,shopitem.ItemID);
			if(profile!=null && profile.ItemState == ItemState.EQUIP)
			{
				RefreshMonster(shopitem.ItemID);
			}
		}

		int id = Global.inSelectionMonster + Global.MONSTER_INDEX_START;
		MRMonsterProfile profile2 = Singleton<MRData>.Instance.UserProfile.CharacterProfile.GetMRMonsterProfile (id);
		foreach (MRShopUIItem item in ItemOutfits) {		
			if(profile2.buyMonsterModel [item.id] && profile2.MonsterModel == item.id)
				OnClickMonsterModelPress(item.gameObject);
		}
	}

	/// <summary>
	/// Sets the layer on obj and, when inchild is true, on every descendant through recursion; the
	/// check avoids assigning a layer that is already set.
	/// </summary>
	void SetLayer(GameObject obj, int _layer, bool inchild)
	{
		if (obj.layer != _layer) {
						obj.layer = _layer;
				}
		
				if (inchild) {
					for (int i = 0;i<obj.transform.childCount;i++) {
						SetLayer(obj.transform.GetChild(i).gameObject, _layer, inchild);
						}
				}
		}

	/// <summary>
	/// Previews the clicked item on the model, then shows its description and sets the buy button.
	/// When the item is not yet owned (state NON) the button shows a price with the currency icon;
	/// a price of 0, or an unrecognised currency type, shows text entry 370 instead of a number. An
	/// owned or equipped item, or a missing profile, hides the button.
	/// </summary>
	void RefreshItemState(MRShopUIItem item)
	{
		RefreshMonster (item.ItemID);
		ShopInfo info = ShopInfoMgr.GetInstance ().getInfoById (item.ItemID);
		MRItemShopProfile profile = Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile (Global.inSelectionMonster + Global.MONSTER_INDEX_START, item.ItemID);
		if (profile != null && profile.ItemState == ItemState.NON) {
			
			_buttonBuy.SetActive (true);
			string itemStr = Singleton<MRLanguage>.Instance.GetText(370);

			// Items rewarded for this monster show the free text when a free claim is available
			// for it and otherwise hide the buy button; in this branch the currency icon is left
			// unchanged.
			if(info.RewardMonster == Global.inSelectionMonster + Global.MONSTER_INDEX_START)
			{
				if(Singleton<MRData>.Instance.UserProfile.FreeItemProfile.CheckFreeItem(Global.inSelectionMonster + Global.MONSTER_INDEX_START, item.ItemID))
				{
					_costLable.text = itemStr;
				}
				else _buttonBuy.SetActive(false);
			}
			else if (info.priceType == GoodsType.Coin) {
					_costType.spriteName = "Coin_01";
					if (info.Price == 0)
							_costLable.text = itemStr;
					else _costLable.text = info.Price.ToString ();
			} else if (info.priceType == GoodsType.Crystal) {
					_costType.spriteName = "Crystal_01";
					if (info.Price == 0)
							_costLable.text = itemStr;
					else _costLable.text = info.Price.ToString ();
			} else if (info.priceType == GoodsType.FriendShip)
			{
				_costType.spriteName = "FriendPoint";
				if (info.Price == 0)
					_costLable.text = itemStr;
				else _costLable.text = info.Price.ToString();
			}else{
					_costLable.text = itemStr;
			}
		} 
		else {
			MRHelper.MRHideController (_buttonBuy);
		}
		
		_discriptionLabel.gameObject.SetActive (true);
		string s = info.discription;
		s = s.Replace ("\\n", "\n");	
		_discriptionLabel.text = s;

	}

	void ShowDescription(MRShopUIItem item)
	{
		ShopInfo info = ShopInfoMgr.GetInstance ().getInfoById (item.ItemID);
		if (info != null) {
			_discriptionLabel.gameObject.SetActive (true);
			string s = info.discription;
			s = s.Replace ("\\n", "\n");	
			_discriptionLabel.text = s;
		}
	}

	/// <summary>
	/// Builds the preview and puts saved gear on it before switching to the main view; the clear
	/// step inside SetDefaultMonsterEquipment uses the _shopEnum still held from before, since it
	/// is reset to MAIN only afterwards.
	/// </summary>
	public override void MREnter ()
	{
		InstantiateMonster ();
		SetDefaultMonsterEquipment ();
		// Moves the head, hand and feet lists, including their item previews, to layer 10.
		SetLayer (_scrollViewHead, 10, true);
		SetLayer (_scrollViewHand, 10, true);
		SetLayer (_scrollViewFeet, 10, true);
		base.MREnter ();
		_shopEnum = ShopEnum.MAIN;
		_ChestGlowPFX.SetActive (true);
		RefreshItemView ();
	}

	/// <summary>
	/// After half a second opens the category stored in Global.SelectShopItem, if it is not MAIN,
	/// and then sets it back to MAIN so the request is acted on once.
	/// </summary>
	IEnumerator CheckEnterSelectItem()
	{
		yield return new WaitForSeconds(0.5f);
		if(Global.SelectShopItem!= ShopEnum.MAIN){
			_shopEnum = Global.SelectShopItem;
			RefreshItemView ();
		}

		Global.SelectShopItem = ShopEnum.MAIN;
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
        // Runs every frame so the preview model springs back to its rest rotation once a drag
        // ends.
        CheckDragBack();
	}

	/// <summary>
	/// Returns to the main view and re-applies all saved gear, undoing any preview of an unbought
	/// item.
	/// </summary>
	void OnBackBtnPress (GameObject obj, bool pressed)
	{
		if (Click (obj, pressed)) {
			_shopEnum = ShopEnum.MAIN;
			RefreshItemView ();
			SetDefaultMonsterEquipment ();
		}
	}
	
	/// <summary>
	/// Shows the outfit view and selects the worn outfit, which also reloads its model and gear.
	/// </summary>
	void OnOutfitBtnPress (GameObject obj, bool pressed)
	{
		if (Click (obj, pressed)) {
			_shopEnum = ShopEnum.OUTFIT;
			RefreshItemView ();
			EnterMonsterModelPanel();
		}
	}

	void OnHeadBtnPress(GameObject obj, bool pressed)
	{
		if (Click (obj, pressed)) {
			_shopEnum = ShopEnum.HEAD;
			RefreshItemView ();
		}
	}
	
	void OnHandBtnPress (GameObject obj, bool pressed)
	{
		if (Click (obj, pressed)) {
			_shopEnum = ShopEnum.HAND;
			RefreshItemView ();
		}
	}
	
	void OnFeetBtnPress (GameObject obj, bool pressed)
	{
		if (Click (obj, pressed)) {
			_shopEnum = ShopEnum.FEET;
			RefreshItemView ();
		}
	}
	
	/// <summary>
	/// Buys the selected entry of the current category. For gear, items not meant for this monster
	/// are skipped; a free claim is used first, storing a new free-item profile with all fields set
	/// to zero, otherwise the price is taken in the item's currency. ConsumeCurrency returning
	/// false leaves the item unbought. Outfits cost crystals at the outfit's index in _coins. Only
	/// a successful purchase sets isSave and saves the equipment progress.
	/// </summary>
	void OnBuyBtnPress (GameObject obj, bool pressed)
	{
		if (Click (obj, pressed)) {
			bool isSave = false;
			bool isRefreshinfo = false;
			if(_shopEnum == ShopEnum.HEAD)
			{
				foreach (MRShopUIItem item in ItemHeads) {
					if (item._isSelect) {
						ShopInfo info = ShopInfoMgr.GetInstance ().getInfoById (item.ItemID);
						if(!AcceptMonsterCheck(info.MonsterID,  Global.inSelectionMonster + Global.MONSTER_INDEX_START))
							continue;
						if (info.priceType == GoodsType.Coin) {
							if(Singleton<MRData>.Instance.UserProfile.FreeItemProfile.CheckFreeItem(Global.inSelectionMonster + Global.MONSTER_INDEX_START, item.ItemID))
							{
								MRFreeItemProfile profile = new MRFreeItemProfile();
								profile.MonsterID = 0;
								profile.ItemID = 0;
								profile.Count = 0;
								Singleton<MRData>.Instance.UserProfile.saveFreeItemProfileToStorage(profile);
								BuyItem(info);
								RefreshItemState(item);
								isSave = true;
							}
							else if (Singleton<MRData>.Instance.UserProfile.ConsumeCurrency (MRCurrencyType.Coin, info.Price, EventName.equipItem + ":" + info.Name)) {
								BuyItem(info);
								RefreshItemState(item);
								isSave = true;
							}
						} else if (info.priceType == GoodsType.Crystal) {
							if(Singleton<MRData>.Instance.UserProfile.FreeItemProfile.CheckFreeItem(Global.inSelectionMonster + Global.MONSTER_INDEX_START, item.ItemID))
							{
								MRFreeItemProfile profile = new MRFreeItemProfile();
								profile.MonsterID = 0;
								profile.ItemID = 0;
								profile.Count = 0;
								Singleton<MRData>.Instance.UserProfile.saveFreeItemProfileToStorage(profile);
								BuyItem(info);
								RefreshItemState(item);
								isSave = true;
							}
							else if (Singleton<MRData>.Instance.UserProfile.ConsumeCurrency (MRCurrencyType.Crystal, info.Price, EventName.equipItem + ":" + info.Name)) {
								BuyItem(info);
								RefreshItemState(item);
								isSave = true;
							}
						}
						else if (info.priceType == GoodsType.FriendShip) 
						{
							if(Singleton<MRData>.Instance.UserProfile.FreeItemProfile.CheckFreeItem(Global.inSelectionMonster + Global.MONSTER_INDEX_START, item.ItemID))
							{
								MRFreeItemProfile profile = new MRFreeItemProfile();
								profile.MonsterID = 0;
								profile.ItemID = 0;
								profile.Count = 0;
								Singleton<MRData>.Instance.UserProfile.saveFreeItemProfileToStorage(profile);
								BuyItem(info);
								RefreshItemState(item);
								isSave = true;
							}
							else if(info.Price > Singleton<MRData>.Instance.UserProfile.FriendshipCurrency)
							{
								// When friendship points fall short, a tip shows text entry 427
								// followed by the current balance instead of attempting the
								// purchase.
								string strMsg = Singleton<MRLanguage>.Instance.GetText(427) + Singleton<MRData>.Instance.UserProfile.FriendshipCurrency.ToString();
								((MRUITipPanel)_uiManager.getUIByType(MRUIType.UITip)).ShowTip(strMsg, true, null);
								_uiManager.openTopUI(MRUIType.UITip, 0, false);
							}
							else if(Singleton<MRData>.Instance.UserProfile.ConsumeCurrency(MRCurrencyType.Friendship, info.Price,EventName.equipItem + ":" + info.Name))
							{
								BuyItem(info);
								RefreshItemState(item);
								isSave = true;
							}
						}
					}
				}
			}else if(_shopEnum == ShopEnum.HAND)
			{
				foreach (MRShopUIItem item in ItemHands) {
					if (item._isSelect) {
						ShopInfo info = ShopInfoMgr.GetInstance ().getInfoById (item.ItemID);
						if(!AcceptMonsterCheck(info.MonsterID,  Global.inSelectionMonster + Global.MONSTER_INDEX_START))
							continue;
						if (info.priceType == GoodsType.Coin) {
							if(Singleton<MRData>.Instance.UserProfile.FreeItemProfile.CheckFreeItem(Global.inSelectionMonster + Global.MONSTER_INDEX_START, item.ItemID))
							{
								MRFreeItemProfile profile = new MRFreeItemProfile();
								profile.MonsterID = 0;
								profile.ItemID = 0;
								profile.Count = 0;
								Singleton<MRData>.Instance.UserProfile.saveFreeItemProfileToStorage(profile);
								BuyItem(info);
								RefreshItemState(item);
								isSave = true;
							}
							else if (Singleton<MRData>.Instance.UserProfile.ConsumeCurrency (MRCurrencyType.Coin, info.Price, EventName.equipItem + ":" + info.Name)) {
								BuyItem(info);
								RefreshItemState(item);
								isSave = true;
							}
						} else if (info.priceType == GoodsType.Crystal) {
							if(Singleton<MRData>.Instance.UserProfile.FreeItemProfile.CheckFreeItem(Global.inSelectionMonster + Global.MONSTER_INDEX_START, item.ItemID))
							{
								MRFreeItemProfile profile = new MRFreeItemProfile();
								profile.MonsterID = 0;
								profile.ItemID = 0;
								profile.Count = 0;
								Singleton<MRData>.Instance.UserProfile.saveFreeItemProfileToStorage(profile);
								BuyItem(info);
								RefreshItemState(item);
								isSave = true;
							}
							else if (Singleton<MRData>.Instance.UserProfile.ConsumeCurrency (MRCurrencyType.Crystal, info.Price, EventName.equipItem + ":" + info.Name)) {
								BuyItem(info);
								RefreshItemState(item);
								isSave = true;
							}
						} else if (info.priceType == GoodsType.FriendShip) 
						{
							if(Singleton<MRData>.Instance.UserProfile.FreeItemProfile.CheckFreeItem(Global.inSelectionMonster + Global.MONSTER_INDEX_START, item.ItemID))
							{
								MRFreeItemProfile profile = new MRFreeItemProfile();
								profile.MonsterID = 0;
								profile.ItemID = 0;
								profile.Count = 0;
								Singleton<MRData>.Instance.UserProfile.saveFreeItemProfileToStorage(profile);
								BuyItem(info);
								RefreshItemState(item);
								isSave = true;
							}
							else if(info.Price > Singleton<MRData>.Instance.UserProfile.FriendshipCurrency)
							{
								string strMsg = Singleton<MRLanguage>.Instance.GetText(427) + Singleton<MRData>.Instance.UserProfile.FriendshipCurrency.ToString();
								((MRUITipPanel)_uiManager.getUIByType(MRUIType.UITip)).ShowTip(strMsg, true, null);
								_uiManager.openTopUI(MRUIType.UITip, 0, false);
							}
							else if(Singleton<MRData>.Instance.UserProfile.ConsumeCurrency(MRCurrencyType.Friendship, info.Price,EventName.equipItem + ":" + info.Name))
							{
								BuyItem(info);
								RefreshItemState(item);
								isSave = true;
							}
						}
					}
				}
			}else if(_shopEnum == ShopEnum.FEET)
			{
				foreach (MRShopUIItem item in ItemFeets) {
					if (item._isSelect) {
						ShopInfo info = ShopInfoMgr.GetInstance ().getInfoById (item.ItemID);
						if(!AcceptMonsterCheck(info.MonsterID,  Global.inSelectionMonster + Global.MONSTER_INDEX_START))
							continue;
						if (info.priceType == GoodsType.Coin) {
							if(Singleton<MRData>.Instance.UserProfile.FreeItemProfile.CheckFreeItem(Global.inSelectionMonster + Global.MONSTER_INDEX_START, item.ItemID))
							{
								MRFreeItemProfile profile = new MRFreeItemProfile();
								profile.MonsterID = 0;
								profile.ItemID = 0;
								profile.Count = 0;
								Singleton<MRData>.Instance.UserProfile.saveFreeItemProfileToStorage(profile);
								BuyItem(info);
								RefreshItemState(item);
								isSave = true;
							}
							else if (Singleton<MRData>.Instance.UserProfile.ConsumeCurrency (MRCurrencyType.Coin, info.Price, EventName.equipItem + ":" + info.Name)) {
								BuyItem(info);
								RefreshItemState(item);
								isSave = true;
							}
						} else if (info.priceType == GoodsType.Crystal) {
							if(Singleton<MRData>.Instance.UserProfile.FreeItemProfile.CheckFreeItem(Global.inSelectionMonster + Global.MONSTER_INDEX_START, item.ItemID))
							{
								MRFreeItemProfile profile = new MRFreeItemProfile();
								profile.MonsterID = 0;
								profile.ItemID = 0;
								profile.Count = 0;
								Singleton<MRData>.Instance.UserProfile.saveFreeItemProfileToStorage(profile);
								BuyItem(info);
								RefreshItemState(item);
								isSave = true;
							}
							else if (Singleton<MRData>.Instance.UserProfile.ConsumeCurrency (MRCurrencyType.Crystal, info.Price, EventName.equipItem + ":" + info.Name)) {
								BuyItem(info);
								RefreshItemState(item);
								isSave = true;
							}
						}else if (info.priceType == GoodsType.FriendShip) 
						{
							if(Singleton<MRData>.Instance.UserProfile.FreeItemProfile.CheckFreeItem(Global.inSelectionMonster + Global.MONSTER_INDEX_START, item.ItemID))
							{
								MRFreeItemProfile profile = new MRFreeItemProfile();
								profile.MonsterID = 0;
								profile.ItemID = 0;
								profile.Count = 0;
								Singleton<MRData>.Instance.UserProfile.saveFreeItemProfileToStorage(profile);
								BuyItem(info);
								RefreshItemState(item);
								isSave = true;
							}
							else if(info.Price > Singleton<MRData>.Instance.UserProfile.FriendshipCurrency)
							{
								string strMsg = Singleton<MRLanguage>.Instance.GetText(427) + Singleton<MRData>.Instance.UserProfile.FriendshipCurrency.ToString();
								((MRUITipPanel)_uiManager.getUIByType(MRUIType.UITip)).ShowTip(strMsg, true, null);
								_uiManager.openTopUI(MRUIType.UITip, 0, false);
							}
							else if(Singleton<MRData>.Instance.UserProfile.ConsumeCurrency(MRCurrencyType.Friendship, info.Price,EventName.equipItem + ":" + info.Name))
							{
								BuyItem(info);
								RefreshItemState(item);
								isSave = true;
							}
						}
					}
				}
			}else if(_shopEnum == ShopEnum.OUTFIT)
			{
				foreach (MRShopUIItem item in ItemOutfits) {
					if (item._isSelect) {
						int id = Global.inSelectionMonster + Global.MONSTER_INDEX_START;
						MonsterInfo info = MonsterInfoMgr.GetInstance ().getInfoById(id);
						if(Singleton<MRData>.Instance.UserProfile.ConsumeCurrency (MRCurrencyType.Crystal, info._coins[item.id], EventName.outfit + ":" + item.name))
						{
							BuyMonsterModel(item);
							isSave = true;
							isRefreshinfo = true;
						}
					}
				}
			}
				
			if(isSave)
			{
                Debug.Log("Up load Buy Item event !");
				Singleton<MRData>.Instance.UserProfile.saveMonsterEquipmentProgressProfile();
			}
			else {
                Debug.Log("Buy failed ! , Not upload to server !");
			}
		}
	}

	/// <summary>
	/// Equips a newly bought item: every other item of the same type in EQUIP state for this
	/// monster is set back to BUY and saved, then this item is set to EQUIP and saved, so at most
	/// one item per slot stays equipped.
	/// </summary>
	void BuyItem(ShopInfo info)
	{
		int id = Global.inSelectionMonster + Global.MONSTER_INDEX_START;
		MRMonsterItemShopCollect collect = Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopCollect(id);
		//disable all equip gear
		foreach (ShopInfo info2 in ShopInfoMgr.GetInstance().Infos.Values) {
			MRItemShopProfile profile = Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START,info2.Id);
			
			if(info.Type == info2.Type && profile != null && profile.ItemState == ItemState.EQUIP){
				MRItemShopProfile tmpprofile = Singleton<MRData>.Instance.UserProfile.GetItemShopProfile(collect, info2.Id);
				tmpprofile.ItemState = ItemState.BUY;
				Singleton<MRData>.Instance.UserProfile.SaveMonsterItemShopToStorage(tmpprofile,collect.id);
			}
		}
		
		MRItemShopProfile profile2 = Singleton<MRData>.Instance.UserProfile.GetItemShopProfile(collect, info.Id);
		profile2.ItemState = ItemState.EQUIP;
		Singleton<MRData>.Instance.UserProfile.SaveMonsterItemShopToStorage(profile2,collect.id);
		
		// Refreshes entry markers without resetting the selection highlight, and updates the shown
		// balances after the spend.
		RefreshAllUIItem (false);
		mMRUICommon.RefreshUserInfo();

		var eventValue = new Dictionary<string, string> ();
		eventValue.Add ("id", info.Id.ToString ());
		eventValue.Add ("name", info.Name);
		eventValue.Add ("type", info.Type.ToString ());
		eventValue.Add ("prefab", info.prefab);
		eventValue.Add ("price", info.Price.ToString ());
		eventValue.Add ("price_type", info.priceType.ToString ());
		eventValue.Add ("attribute", info.attribute);
		eventValue.Add ("description", info.discription);

		// Adds one key per allowed monster, so MonsterID {2, 7} adds monster_id_0 = "2" and
		// monster_id_1 = "7"; a null list adds none.
		if (info.MonsterID != null) {
			for (int i = 0; i < info.MonsterID.Length; i ++) {
				eventValue ["monster_id_" + i] = info.MonsterID [i].ToString ();
			}
		}
		Singleton<MRAnalytics>.Instance.LogEvent("buy_gear", eventValue);
		Singleton<MRAnalytics>.Instance.LogEvent(EventName.purchase + "::" + EventName.equipItem + info.Name);
	}

	/// <summary>
	/// Handles a click on a gear entry in the current category. The clicked entry is selected and
	/// previewed; an owned item switches from BUY to EQUIP, or from EQUIP to BUY with its slot
	/// cleared on the model. When either switch happens, any other entry still in EQUIP is set to
	/// BUY. For example, with A equipped and B owned, clicking B equips B and un-equips A; clicking
	/// A again un-equips it and leaves the slot empty. These state changes are made on the profile
	/// objects and are not written to storage here.
	/// </summary>
	void OnClickItemPress (GameObject obj)
	{
		MRShopUIItem sender = obj.GetComponent<MRShopUIItem>();
		if (_shopEnum == ShopEnum.HEAD) {
			bool isEquip = false;
			foreach (MRShopUIItem item in ItemHeads) {
				item.ShowSelect (item.gameObject == obj);
				// Hidden entries, such as items for another model, are ignored even if their
				// object matches.
				if (item.gameObject.activeSelf && item.gameObject == obj) {
					sender = item;
					RefreshItemState (item);
					item._isSelect = true;
					if(Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START,item.ItemID).ItemState == ItemState.BUY)
					{
						isEquip = true;
						Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START,item.ItemID).ItemState = ItemState.EQUIP;
					}
					else if(Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START,item.ItemID).ItemState == ItemState.EQUIP)
					{
						isEquip = true;
						Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START,item.ItemID).ItemState = ItemState.BUY;
						ClearEquipMent();
					}
				}
			}

			foreach (MRShopUIItem item in ItemHeads) {
				item.ShowSelect (item.gameObject == obj);
				if (item.gameObject.activeSelf && item.gameObject != obj) {
					if(isEquip && Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START,item.ItemID).ItemState == ItemState.EQUIP)
						Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START,item.ItemID).ItemState = ItemState.BUY;
					item._isSelect = false;
				}
			}
		} else if (_shopEnum == ShopEnum.HAND) {
			bool isEquip = false;
			foreach (MRShopUIItem item in ItemHands) {
				item.ShowSelect (item.gameObject == obj);
				if (item.gameObject.activeSelf && item.gameObject == obj) {
					sender = item;
					RefreshItemState (item);
					item._isSelect = true;
					if(Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START,item.ItemID).ItemState == ItemState.BUY)
					{
						isEquip = true;
						Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START,item.ItemID).ItemState = ItemState.EQUIP;
					}
					else if(Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START,item.ItemID).ItemState == ItemState.EQUIP)
					{
						isEquip = true;
						Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START,item.ItemID).ItemState = ItemState.BUY;
						ClearEquipMent();
					}
				}
			}

			foreach (MRShopUIItem item in ItemHands) {
				item.ShowSelect (item.gameObject == obj);
				if (item.gameObject.activeSelf && item.gameObject != obj) {
					if(isEquip && Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START,item.ItemID).ItemState == ItemState.EQUIP)
						Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START,item.ItemID).ItemState = ItemState.BUY;
					item._isSelect = false;
				}
			}
		} else if (_shopEnum == ShopEnum.FEET) {
			bool isEquip = false;
			foreach (MRShopUIItem item in ItemFeets) {
				item.ShowSelect (item.gameObject == obj);
				if (item.gameObject.activeSelf && item.gameObject == obj) {
					sender = item;
					RefreshItemState (item);
					item._isSelect = true;
					if(Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START,item.ItemID).ItemState == ItemState.BUY)
					{
						isEquip = true;
						Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START,item.ItemID).ItemState = ItemState.EQUIP;
					}
					else if(Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START,item.ItemID).ItemState == ItemState.EQUIP)
					{
						isEquip = true;
						Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START,item.ItemID).ItemState = ItemState.BUY;
						ClearEquipMent();
					}
				}
			}
			
			foreach (MRShopUIItem item in ItemFeets) {
				item.ShowSelect (item.gameObject == obj);
				if (item.gameObject.activeSelf && item.gameObject != obj) {
					if(isEquip && Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START,item.ItemID).ItemState == ItemState.EQUIP)
						Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START,item.ItemID).ItemState = ItemState.BUY;
					item._isSelect = false;
				}
			}
		} 
		
		// Refreshes markers without resetting highlights, then re-highlights the clicked entry.
		RefreshAllUIItem (false);
		if (sender != null)
			sender.ShowSelect (true);
	}

	/// <summary>
	/// Shows only the entries of the current category that fit this monster and whose Model equals
	/// the monster's current model, and sets their owned and worn markers from the saved state: NON
	/// shows neither, BUY shows owned, EQUIP shows both. isenter also resets the highlight to the
	/// worn item, as when a view opens. The grid is repositioned afterwards so hidden entries leave
	/// no gaps.
	/// </summary>
	void RefreshAllUIItem(bool isenter = true)
	{
		int id = Global.inSelectionMonster + Global.MONSTER_INDEX_START;
		MRMonsterProfile monster = Singleton<MRData>.Instance.UserProfile.CharacterProfile.GetMRMonsterProfile (id);
		switch (_shopEnum) {
		case ShopEnum.HEAD:
			foreach (MRShopUIItem item in ItemHeads) {
				ShopInfo info = ShopInfoMgr.GetInstance().getInfoById(item.ItemID);

				if(!AcceptMonsterCheck(info.MonsterID, id) || info.Model != monster.GetCurMonsterModel())
					item.gameObject.SetActive(false);
				else {
					item.gameObject.SetActive(true);
					if (info.Model == monster.GetCurMonsterModel() && Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(id, item.ItemID).ItemState == ItemState.NON) {
						if(isenter)
							item.ShowSelect (false);
						item.ShowState (false);
						item.ShowWear (false);
					} else if (info.Model == monster.GetCurMonsterModel() && Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(id, item.ItemID).ItemState == ItemState.BUY) {
							if(isenter)
								item.ShowSelect (false);
							item.ShowState (true);
							item.ShowWear (false);
					} else if (info.Model == monster.GetCurMonsterModel() && Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(id, item.ItemID).ItemState == ItemState.EQUIP) {
							if(isenter)
								item.ShowSelect (true);
							item.ShowState (true);
							item.ShowWear (true);
					}
				}
			}
			_scrollViewHead.GetComponentInChildren<UIGrid> ().Reposition();
			break;
		case ShopEnum.HAND:
			foreach (MRShopUIItem item in ItemHands) {
				ShopInfo info = ShopInfoMgr.GetInstance().getInfoById(item.ItemID);
				
				if(!AcceptMonsterCheck(info.MonsterID, id) || info.Model != monster.GetCurMonsterModel())
					item.gameObject.SetActive(false);
				else{
					item.gameObject.SetActive(true);
					if (info.Model == monster.GetCurMonsterModel() && Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(id, item.ItemID).ItemState == ItemState.NON) {
						if(isenter)
							item.ShowSelect (false);
						item.ShowState (false);
						item.ShowWear (false);
					} else if (info.Model == monster.GetCurMonsterModel() && Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(id, item.ItemID).ItemState == ItemState.BUY) {
							if(isenter)
								item.ShowSelect (false);
							item.ShowState (true);
							item.ShowWear (false);
					} else if (info.Model == monster.GetCurMonsterModel() && Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(id, item.ItemID).ItemState == ItemState.EQUIP) {
							if(isenter)
								item.ShowSelect (true);
							item.ShowState (true);
							item.ShowWear (true);
					}
				}
			}
			_scrollViewHand.GetComponentInChildren<UIGrid> ().Reposition();
			break;
		case ShopEnum.FEET:
			foreach (MRShopUIItem item in ItemFeets) {
				ShopInfo info = ShopInfoMgr.GetInstance().getInfoById(item.ItemID);
				
				if(!AcceptMonsterCheck(info.MonsterID, id) || info.Model != monster.GetCurMonsterModel())
					item.gameObject.SetActive(false);
				else{
					item.gameObject.SetActive(true);
					if (info.Model == monster.GetCurMonsterModel() && Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(id, item.ItemID).ItemState == ItemState.NON) {
						if(isenter)
							item.ShowSelect (false);
						item.ShowState (false);
						item.ShowWear (false);
					} else if (info.Model == monster.GetCurMonsterModel() && Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(id, item.ItemID).ItemState == ItemState.BUY) {
							if(isenter)
								item.ShowSelect (false);
							item.ShowState (true);
							item.ShowWear (false);
					} else if (info.Model == monster.GetCurMonsterModel() && Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(id, item.ItemID).ItemState == ItemState.EQUIP) {
							if(isenter)
								item.ShowSelect (true);
							item.ShowState (true);
							item.ShowWear (true);
					}
				}
			}
			_scrollViewFeet.GetComponentInChildren<UIGrid> ().Reposition();
			break;
		}
	}

	/// <summary>
	/// Switches the visible scroll view, header icon and back or close button to match _shopEnum,
	/// hides the buy button and description until an entry is picked, refreshes entries with
	/// highlights reset and scrolls every list back to its top.
	/// </summary>
	void RefreshItemView ()
	{
		RefreshBackButton ();
		switch (_shopEnum) {
		case ShopEnum.MAIN:
			_scrollViewMain.SetActive (true);
			_scrollViewOutfit.SetActive (false);
			_scrollViewHead.SetActive(false);
			_scrollViewHand.SetActive(false);
			_scrollViewFeet.SetActive(false);
			_buttonBuy.SetActive (false);
			_discriptionLabel.gameObject.SetActive(false);
			break;
		case ShopEnum.OUTFIT:
			_scrollViewMain.SetActive (false);
			_scrollViewOutfit.SetActive (true);
			_scrollViewHead.SetActive(false);
			_scrollViewHand.SetActive(false);
			_scrollViewFeet.SetActive(false);
			_buttonBuy.SetActive(false);
			_discriptionLabel.gameObject.SetActive(false);
			// Runs with _shopEnum set to OUTFIT, for which ClearEquipMent has no case.
			ClearEquipMent ();
			break;
		case ShopEnum.HEAD:
			_scrollViewMain.SetActive (false);
			_scrollViewOutfit.SetActive (false);
			_scrollViewHead.SetActive(true);
			_scrollViewHand.SetActive(false);
			_scrollViewFeet.SetActive(false);
			_buttonBuy.SetActive(false);
			_discriptionLabel.gameObject.SetActive(false);
			break;
		case ShopEnum.HAND:
			_scrollViewMain.SetActive (false);
			_scrollViewOutfit.SetActive (false);
			_scrollViewHead.SetActive(false);
			_scrollViewHand.SetActive(true);
			_scrollViewFeet.SetActive(false);
			_buttonBuy.SetActive(false);
			_discriptionLabel.gameObject.SetActive(false);
			break;
		case ShopEnum.FEET:
			_scrollViewMain.SetActive (false);
			_scrollViewOutfit.SetActive (false);
			_scrollViewHead.SetActive(false);
			_scrollViewHand.SetActive(false);
			_scrollViewFeet.SetActive(true);
			_buttonBuy.SetActive(false);
			_discriptionLabel.gameObject.SetActive(false);
			break;
		}
		RefreshAllUIItem (true);
		_scrollBar.value = 0;
		_scrollViewMain.transform.localPosition = new Vector3 (
			_scrollViewMain.transform.localPosition.x,
			0,
			_scrollViewMain.transform.localPosition.z);
		_scrollViewOutfit.transform.localPosition = new Vector3 (
			_scrollViewOutfit.transform.localPosition.x,
			0,
			_scrollViewMain.transform.localPosition.z);
		_scrollViewHead.transform.localPosition = new Vector3 (
			_scrollViewHead.transform.localPosition.x,
			0,
			_scrollViewMain.transform.localPosition.z);
		_scrollViewHand.transform.localPosition = new Vector3 (
			_scrollViewHand.transform.localPosition.x,
			0,
			_scrollViewMain.transform.localPosition.z);
		_scrollViewFeet.transform.localPosition = new Vector3 (
			_scrollViewFeet.transform.localPosition.x,
			0,
			_scrollViewMain.transform.localPosition.z);
	}

	/// <summary>
	/// Puts every equipped item of the current category back on the preview, without clearing the
	/// slot first.
	/// </summary>
	void SelectDefaultEquipMent()
	{
		switch (_shopEnum) {
		case ShopEnum.HEAD:
			foreach (MRShopUIItem shopitem in ItemHeads) {
				if(Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START,shopitem.ItemID).ItemState == ItemState.EQUIP)
				{
					RefreshMonster(shopitem.ItemID);
				}
			}
			break;
		case ShopEnum.HAND:
			foreach (MRShopUIItem shopitem in ItemHands) {
				if(Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START,shopitem.ItemID).ItemState == ItemState.EQUIP)
				{
					RefreshMonster(shopitem.ItemID);
				}
			}
			break;
		case ShopEnum.FEET:
			foreach (MRShopUIItem shopitem in ItemFeets) {
				if(Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopProfile(Global.inSelectionMonster + Global.MONSTER_INDEX_START,shopitem.ItemID).ItemState == ItemState.EQUIP)
				{
					RefreshMonster(shopitem.ItemID);
				}
			}
			break;
		}
	}

	/// <summary>
	/// The main view shows the close button and the general items icon; each sub view shows the
	/// back button instead, with its own icon, and the outfit view reuses the items icon.
	/// </summary>
	void RefreshBackButton ()
	{
		switch (_shopEnum) {
		case ShopEnum.MAIN:
			_buttonBack.SetActive (false);
			CloseBtn.SetActive(true);
			_iconFeet.SetActive (false);
			_iconHand.SetActive	(false);
			_iconHead.SetActive	(false);
			_iconItems.SetActive (true);
			break;
		case ShopEnum.FEET:
			_buttonBack.SetActive (true);
			CloseBtn.SetActive(false);
			_iconFeet.SetActive (true);
			_iconHand.SetActive	(false);
			_iconHead.SetActive	(false);
			_iconItems.SetActive (false);
			break;
		case ShopEnum.HEAD:
			_buttonBack.SetActive (true);
			CloseBtn.SetActive(false);
			_iconFeet.SetActive (false);
			_iconHand.SetActive	(false);
			_iconHead.SetActive	(true);
			_iconItems.SetActive (false);
			break;
		case ShopEnum.HAND:
			_buttonBack.SetActive (true);
			CloseBtn.SetActive(false);
			_iconFeet.SetActive (false);
			_iconHand.SetActive	(true);
			_iconHead.SetActive	(false);
			_iconItems.SetActive (false);
			break;
		case ShopEnum.OUTFIT:
			_buttonBack.SetActive (true);
			CloseBtn.SetActive(false);
			_iconFeet.SetActive (false);
			_iconHand.SetActive	(false);
			_iconHead.SetActive	(false);
			_iconItems.SetActive (true);
			break;
		}
	}

	/// <summary>
	/// Wraps the inherited pressCheck and plays the select sound when it accepts the press.
	/// </summary>
	bool Click (GameObject obj, bool pressed)
	{
		if (pressCheck (obj, pressed)) {
			MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.bgCamera);
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Closes the shop, destroys the preview model and tells the selection scene to show the
	/// selected character with its current gear. Destroy does not clear the field, but Unity's
	/// equality check treats a destroyed object as null, so the next InstantiateMonster builds a
	/// new model.
	/// </summary>
	void OnCloseBtnPress(GameObject obj, bool pressed)
	{
		if (pressCheck (obj, pressed)) {
            _uiManager.hidePopUI(MRUIType.UIShop, 0.2f, false);
			if(MonsterModel != null)
				UnityEngine.Object.Destroy(MonsterModel);

			_ChestGlowPFX.SetActive (false);

			_monsterSelection.changeMonsterStand(Singleton<MRData>.Instance.UserProfile.SelectedCharacterId);
			_monsterSelection.UpdateMonsterEquipment ();
			_monsterSelection.CheckMonsterNormalState ();

			CheckOwnHelpMonsterProfileWhenEquip();

			MRAudioManager.Instance.playSound(SoundType.Sound_UI_Select, _uiManager.bgCamera);
		}
	}

	/// <summary>
	/// Checks the own help monster profile when player equip character in shop.
	/// </summary>
	void CheckOwnHelpMonsterProfileWhenEquip()
	{
		// Compares the items equipped in the current monster's saved collection with the equipped
		// list stored in the help monster profile; a different count, or an item not found by
		// Contains, counts as a change. On a change the help profile is rewritten and
		// Global.IsOwnHelpMonsterChange is set.
		if (Singleton<MRData>.Instance.UserProfile.CheckOwnHelpMonsterProfile())
        {
            var monsterData = Singleton<MRData>.Instance.UserProfile.GetMonsterItemShopCollect(Singleton<MRData>.Instance.UserProfile.CharacterProfile.CurMonster.MonsterID);

            List<MRItemShopProfile> ownEquipItems = Singleton<MRData>.Instance.UserProfile.OwnHelpMonsterProfile.equipItems;
            List<MRItemShopProfile> equipItems = new List<MRItemShopProfile>();

            foreach (var item in monsterData.profiles)
            {
                if (item.ItemState == ItemState.EQUIP)
                {
                    equipItems.Add(item);                    
                }
            }

            bool isDiffer = false;
            if (ownEquipItems.Count != equipItems.Count)
            {
                isDiffer = true;
            }
            else
            {
                foreach (MRItemShopProfile item in equipItems)
                {
                    if (!ownEquipItems.Contains(item))
                    {
                        isDiffer = true;
                        break;
                    }
                }
            }

            if (isDiffer)
            {
                Singleton<MRData>.Instance.UserProfile.SetOwnHelpMonsterProfile();

                Global.IsOwnHelpMonsterChange = true;
            }
        }
	}
	
	void InitDrag()
	{
		// The child named "Sprite" is the drag surface that turns the preview model.
		_dragObj = MRHelper.FindInChildren(gameObject, "Sprite", false);
		// Stores the y component of the rotation quaternion, not an angle in degrees;
		// RotateMonster and CheckDragBack build quaternions from this value.
		_startRotationY = 
			_curRotationY = _monsterPos.transform.localRotation.y;
		
		UIEventListener.Get (_dragObj).onDragEnd = OnRotateMonsterEnd;
		UIEventListener.Get (_dragObj).onDrag = OnRotateMonster;
		
	}
	
	/// <summary>
	/// Adds each drag delta to the total and rotates by the total divided by DragLimit, negated so
	/// dragging right turns the other way. Two events of 100 give totals 100 and 200, so values
	/// -0.1 then -0.2; once the total passes 1000 in either direction further events do not rotate.
	/// </summary>
	void OnRotateMonster(GameObject obj, Vector2 delta)
	{
		_delta = delta;
		_dragDelta += delta;
		if (Mathf.Abs(_dragDelta.x) <= DragLimit)
				RotateMonster (-_dragDelta.x / DragLimit);
		_onDrag = true;
	}
	
	/// <summary>
	/// Ending a drag lets CheckDragBack spring the model back and starts the next drag from a zero
	/// total.
	/// </summary>
	void OnRotateMonsterEnd(GameObject obj)
	{
		_onDrag = false;
		_dragDelta = Vector2.zero;
	}
	
	/// <summary>
	/// A lerp at 0.2 toward current plus value moves by a fifth of value, so a value of -0.2
	/// changes the stored component by -0.04. The quaternion is built with w fixed at 1.
	/// </summary>
	void RotateMonster(float value)
	{
		_curRotationY = Mathf.Lerp (
				_curRotationY, 
				_curRotationY + value,
				0.2f);
		if(gameObject.activeSelf && MonsterModel!=null)
						MonsterModel.transform.localRotation = new Quaternion(0, _curRotationY, 0, 1);
	}

	/// <summary>
	/// While not dragging, each update moves the value a fifth of the way back to rest: from 0.5
	/// with rest 0 it goes 0.4, 0.32, 0.256 and so on, nearing rest without a fixed end.
	/// </summary>
	void CheckDragBack()
	{
		if (!_onDrag) {
			_curRotationY = Mathf.Lerp(
				_curRotationY, 
				_startRotationY,
				0.2f);
			if(gameObject.activeSelf && MonsterModel!=null)
				MonsterModel.transform.localRotation = new Quaternion(0, _curRotationY, 0, 1);
		}
	}
}
