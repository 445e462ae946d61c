using UnityEngine;

/// <summary>
/// The main runner's HP display in the race HUD, as MRCounter builds it.
/// </summary>
public class MRMonsterInfo
{
	public GameObject runnerObj;
	public GameObject runnerHPBar;
	public GameObject runnerHealth;
	public GameObject runnerHPColor;
	public GameObject runnerDamage;
	public GameObject runnerHeal;
	public GameObject runnerPoints;
	public UISlider runnerHPBarSlider;
	public MRUISliderEffect sliderEffect;
	public int runnerHP;
}

/// <summary>
/// One NPC's HP display in the race HUD; isUsed marks a slot taken by an NPC.
/// </summary>
public class MRNpcInfo
{
	public GameObject npcObj;
	public GameObject npcHPBar;
	public GameObject npcHealth;
	public GameObject npcHPColor;
	public GameObject npcDamage;
	public GameObject npcCombo;
	public UISlider npcHPBarSlider;
	public MRUISliderEffect sliderEffect;
	public int npcHP;
	public bool isUsed;
	public bool isPlayReverse;
}

/// <summary>
/// An effect object flown from where a coin was won to the HUD counter; finished once it arrives.
/// </summary>
public class MRFlyEffect
{
	private const float FLYTIME = 0.5f;
	public bool finished;
	protected GameObject _object;
	private Vector3 _from;
	private Vector3 _to;
	private float _time;

	public MRFlyEffect(Vector3 from, Vector3 to, GameObject obj)
	{
		_from = from;
		_to = to;
		_object = obj;
		obj.transform.position = from;
	}

	public void Update(float deltaTime)
	{
		_time += deltaTime;
		_object.transform.position = Vector3.Lerp(_from, _to, _time / FLYTIME);
		finished = _time >= FLYTIME;
	}
}

public class MRFlyCoinEffect : MRFlyEffect
{
	public MRFlyCoinEffect(Vector3 from, Vector3 to, GameObject obj) : base(from, to, obj) { }
	public GameObject coinObject { get { return _object; } }
}

public class MRFlyCrystalsEffect : MRFlyEffect
{
	public MRFlyCrystalsEffect(Vector3 from, Vector3 to, GameObject obj) : base(from, to, obj) { }
	public GameObject crystalsObject { get { return _object; } }
}
