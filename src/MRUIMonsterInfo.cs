using UnityEngine;

/// <summary>
/// Popup over the monster selection with the name and story of the monster selected there.
/// </summary>
public class MRUIMonsterInfo : MRUIPopBase
{
    public GameObject CloseBtn;
    public UILabel NameLabel;
    public UILabel InfoLabel;

    public override void MRStart()
    {
        base.MRStart();
        UIEventListener.Get(CloseBtn).onPress = OnCloseBtnPress;
    }

    public override void MREnter()
    {
        base.MREnter();
        MRUIMonsterBuy monsterBuy = _uiManager.getUIByType(MRUIType.UIMonsterBuy) as MRUIMonsterBuy;
        int index = monsterBuy != null ? monsterBuy.SelectMonsterIndex : Singleton<MRData>.Instance.UserProfile.SelectedCharacterId;
        MonsterInfo info = MonsterInfoMgr.GetInstance().getInfoById(index + Global.MONSTER_INDEX_START);
        if (info == null)
        {
            return;
        }
        NameLabel.text = info.Name;
        InfoLabel.text = info.Info;
    }

    private void OnCloseBtnPress(GameObject obj, bool pressed)
    {
        if (pressCheck(obj, pressed))
        {
            _uiManager.hidePopUI(MRUIType.UIMonsterInfo, 0);
            MRAudioManager.Instance.playSound(SoundType.Sound_UI_Title, _uiManager.bgCamera);
        }
    }
}
