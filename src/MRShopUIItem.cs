/*
 * Binds one shop entry's prefab to its child widgets, drives its visual states, and builds
 * equipment previews for a monster. Init must run before the other instance methods: it caches the
 * label, selection, wear, star and circle objects, records the shop category and the monster IDs
 * allowed to use the item, and picks the preview anchor. Refresh, ShowSelect, ShowState and
 * ShowWear then only set text on, toggle or recolor those cached objects. The static
 * RefreshMosnter does not touch any instance: it clears one equipment slot on the given
 * MRRunnerEquipment and returns the new equipment objects it attaches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MRShopUIItem : MonoBehaviour {
	public int id;
	public int ItemID;
	public string Prefab;
	UILabel _name;
	UILabel _attribute;
	public GameObject _itemPos;
	GameObject _select;
	UISprite _wear;
	GameObject _tick;
	public ShopEnum _itemEnum;
	public bool _isSelect;
	GameObject _star;
	UISprite _circle;
	/// <summary>
	/// Monster IDs taken from the shop record in Init; they stay null when the record is missing,
	/// and AcceptMonsterCheck then treats the item as usable by any monster.
	/// </summary>
	int[] _monsters;

	public void Init (int Id, int item, ShopEnum shopenum, string prefab = null) {
		// Outfit entries have no Bonus_01 label and preview under the Scale node, while the others
		// use Rotator. _attribute stays unset for outfits, and Refresh skips them for that reason.
		if(shopenum != ShopEnum.OUTFIT) {
			_attribute = MRHelper.FindInChildren(gameObject, "Bonus_01", false).GetComponent<UILabel>();
			_itemPos = MRHelper.FindInChildren(MRHelper.FindInChildren(gameObject, "ItemContainer", true), "Rotator", true);
		}else {
			_itemPos = MRHelper.FindInChildren(MRHelper.FindInChildren(gameObject, "ItemContainer", true), "Scale", true);
		}
		
		GameObject sel = MRHelper.FindInChildren(gameObject, "Select", true);
		// Select is activated so its children can be found and shown later; the highlight and the
		// tick start hidden until ShowSelect or ShowWear turns them on.
		sel.SetActive(true);
		_tick = MRHelper.FindInChildren(sel, "Select1", true);
		_select = MRHelper.FindInChildren(sel, "BG_Selected", true);
		_select.SetActive(false);
		_wear = sel.GetComponent<UISprite>();
		_tick.SetActive(false);
		_star = MRHelper.FindInChildren(MRHelper.FindInChildren(gameObject, "back", true), "Sprite", true);
       _circle=MRHelper.FindInChildren(gameObject, "back", true).GetComponent<UISprite>();

		_name = MRHelper.FindInChildren(gameObject, "Name", true).GetComponent<UILabel>(); 
		
		if (Global.language == LanguageENUM.CHINESE)
		{
			// The bitmap font is cleared so the Chinese TrueType font is the only font assigned to
			// the name label.
			_name.bitmapFont = null;
			_name.trueTypeFont = Singleton<MRLanguage>.Instance.chineseTTF;
		}
		_itemEnum = shopenum;
		if ( ShopInfoMgr.GetInstance().getInfoById(item) != null)
		{
			_monsters = ShopInfoMgr.GetInstance().getInfoById(item).MonsterID;
		}
		id = Id;
		ItemID = item;
		Prefab = prefab;
	}

  
	public void Refresh(string name, string attribute) {
		if(_itemEnum != ShopEnum.OUTFIT) {
			_name.text = name;
			// Turns literal backslash-n pairs from the data into real line breaks, so "ATK\n+5"
			// shows on two lines; a null attribute sets the label text to null.
			_attribute.text= attribute == null?null:attribute.Replace("\\n", "\n");
		}
	}

	public void ShowSelect(bool show) {
		if (show) {
			_select.SetActive(true);
			// ShowSelect and ShowState both set the name color, so the later call decides it:
			// ShowState(true) followed by ShowSelect(false) leaves the name grey.
			_name.color= Color.white;
		} else {
			_select.SetActive(false);
			_name.color = Color.grey;
		}
	}

	public void ShowState(bool buy) {
		if(buy){
			_star.SetActive(true);
            _circle.color = Color.white;
            _name.color = Color.white;
		}else{
			_star.SetActive(false);
            _circle.color = Color.grey;
            _name.color = Color.grey;
		}
	}

	public void ShowWear(bool wear) {
		if(wear){
			_tick.SetActive(true);
			_wear.enabled = true;
		}else{
			_tick.SetActive(false);
			_wear.enabled = false;
		}
	}

  
	/// <summary>
	/// Returns true when the monster appears in the list or when there is no list; an empty list
	/// accepts no monster.
	/// </summary>
	public bool AcceptMonsterCheck(int monster) {
		if(_monsters != null) {
			for(int i = 0; i < _monsters.Length; i++) {
				if(monster == _monsters[i]) {
					return true;
				}
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Looks up the shop record by index and uses its first monster ID. The model prefix is the
	/// monster's first model, unless the user profile has an entry for that monster, in which case
	/// its MonsterModel index picks the model. Equipment names join model and prefab with an
	/// underscore: model M with prefab P gives M_P, and the paired hand and foot anchors add _L or
	/// _R.
	/// </summary>
	public static GameObject[] RefreshMosnter(MRRunnerEquipment equip, int index, ShopEnum _shopEnum)
	{
		ShopInfo info = ShopInfoMgr.GetInstance().getInfoById(index);
		
		int monsterId = info.MonsterID[0];
		MonsterInfo monsterInfo = MonsterInfoMgr.GetInstance().getInfoById(monsterId);
		MRMonsterProfile monster = Singleton<MRData>.Instance.UserProfile.CharacterProfile.GetMRMonsterProfile(monsterId);
		
		string modelName = string.Empty;
		string equipName = string.Empty;

		if(monster == null)
		{
			modelName = monsterInfo.ModelList[0];
		}
		else
		{
			modelName = monsterInfo.ModelList[monster.MonsterModel];
		}

		List<GameObject> equips = new List<GameObject>();
		GameObject tmp;
		switch(_shopEnum)
		{
			case ShopEnum.HEAD:
			// Each slot is cleared before equipping, so the returned array holds only the new
			// pieces. equipType 0 attaches to the slot's anchors; any other type is passed a null
			// anchor.
			equip.clearHead();
			if(info.equipType == 0)
			{
				equipName = modelName+"_"+info.prefab;
				tmp = equip.Equip(equipName, info.equipType, equip._head, ShopEnum.HEAD, info);
				if(tmp != null) equips.Add( tmp);
			}else
			{
				equipName = modelName+"_"+info.prefab;
				tmp =  equip.Equip(equipName, info.equipType, null, ShopEnum.HEAD, info);
				if(tmp != null) equips.Add( tmp);
			}
			break;
			
			case ShopEnum.HAND:
			equip.clearHand();
			if(info.equipType == 0)
			{
				// Each side is equipped only when its anchor exists, so a model with a single hand
				// anchor yields one object.
				if(equip._handL != null)
				{
					equipName = modelName+"_"+info.prefab+"_L";
					tmp =  equip.Equip(equipName, info.equipType, equip._handL, ShopEnum.HAND,info);
					if(tmp != null) equips.Add( tmp);
				}
				if(equip._handR != null)
				{
					equipName = modelName+"_"+info.prefab+"_R";
					tmp =  equip.Equip(equipName, info.equipType, equip._handR, ShopEnum.HAND,info);
					if(tmp != null) equips.Add( tmp);
				}
			}else
			{
				equipName = modelName+"_"+info.prefab;
				
				tmp =  equip.Equip(equipName, info.equipType, null, ShopEnum.HAND,info);
				if(tmp != null) equips.Add( tmp);
			}
			break;
			
			case ShopEnum.FEET:
			equip.clearFeet();
			if(info.equipType == 0)
			{
				if(equip._footL != null)
				{
					equipName = modelName+"_"+info.prefab+"_L";
					tmp =  equip.Equip(equipName, info.equipType, equip._footL, ShopEnum.FEET, info);
					if(tmp != null) equips.Add( tmp);
				}
				if(equip._footR != null)
				{
					equipName = modelName+"_"+info.prefab+"_R";
					tmp = equip.Equip(equipName, info.equipType, equip._footR, ShopEnum.FEET, info);
					if(tmp != null) equips.Add( tmp);
				}
				// _footN receives the name without a suffix, so feet can yield up to three
				// objects.
				if(equip._footN != null)
				{
					equipName = modelName+"_"+info.prefab;
					tmp = equip.Equip(equipName, info.equipType, equip._footN, ShopEnum.FEET, info);
					if(tmp != null) equips.Add( tmp);
				}
			}else
			{
				equipName = modelName+"_"+info.prefab;
				
				tmp =  equip.Equip(equipName, info.equipType, null, ShopEnum.FEET,info);
				if(tmp != null) equips.Add( tmp);
			}
			break;
			// MAIN, and any category that has no case here, changes nothing and returns an empty
			// array.
			case ShopEnum.MAIN:
			break;

		}
		return equips.ToArray();
	}
}
