/*
 * Holds the UI widget references and the state for one skill entry in a power-up list, so other
 * code can fill in its name, icon, costs, levels, lock and selection from skillID and State.
 */
using UnityEngine;

public class MRPowerUpItem : MonoBehaviour
{

    public GameObject Self;
    public Transform SelfTrans;
    public UILabel Name;
    public UISprite Icon;
    public GameObject IsSelected;
    public UISprite IsLocked;
    public GameObject Button;
    public UISprite BuyCostType;
    public UILabel BuyCost;
    public GameObject Requirement;
    public GameObject Upgrade;
    public UISprite UpgradeCostType;
    public UILabel UpgradeCost;
    public UILabel SkillLevel;
    public UILabel RequiredLevel;
    public AbilityState State;
    public int skillID;
}
