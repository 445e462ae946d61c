using UnityEngine;

/// <summary>
/// Base of the objects a skill sets loose (fire balls, fire walls, storms, tsunamis, the tail
/// hammer): the owning skill starts them with MRStart and they update themselves every frame,
/// except while the scene is paused.
/// </summary>
public abstract class MRSkillController : MonoBehaviour
{
	public abstract void MRStart();
	public abstract void MRUpdate();

	void Update()
	{
		if (MRScene.Instance != null && (MRScene.Instance.GamePause || MRScene.Instance.Paused))
		{
			return;
		}
		MRUpdate();
	}
}
