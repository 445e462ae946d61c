/*
 * Marks an area that changes runner speed, holding a factor and kind and reporting the area's
 * bounds.
 */
using UnityEngine;

public enum AffectorType
{
	Weed = 0,
	Mud = 1,
	River = 2,
	Vines = 3,
	Hurdle = 4,
	Obstacle = 5,
	Barrel = 6,
	SpeedPad = 7,

}

public class MRSpeedAffector : MonoBehaviour
{
	private MeshRenderer _render;
	private BoxCollider _box;

	private Bounds _tempBounds
		= default(Bounds);
	private Vector3 _size = new Vector3(1f, 1, 2f);
	public float affectFactor = 0.5f;
	public AffectorType affectType = AffectorType.Mud;

	void Start()
	{
		_render = this.GetComponent<MeshRenderer>();
		// Looks for the collider among the parent's children, so the affector needs a parent.
		_box = this.transform.parent.GetComponentInChildren<BoxCollider>();
	}

	public Bounds SpeedAffectorBounds
	{
		get
		{
			// Bounds come from the renderer if present, else the collider, else a 1×1×2 box
			// centred on this object.
			if (_render != null)
				return _render.bounds;
			else if (_box != null)
				return _box.bounds;
			else
			{
				_tempBounds.center = transform.position;
				_tempBounds.size = _size;
				return _tempBounds;
			}
		}
	}
}
