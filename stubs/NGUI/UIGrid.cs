// Stand-in for NGUI's UIGrid: puts its active children in a row, cellWidth apart (the only arrangement and setting the callers read).
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellWidth;
	/// <summary>Set to have the row laid out on the next frame.</summary>
	public bool repositionNow;

	protected void Update()
	{
		if (repositionNow) Reposition();
	}

	public void Reposition()
	{
		Lay(null);
	}

	/// <summary>Takes the item under the grid and lays the row out again.</summary>
	public void AddChild(Transform item)
	{
		item.parent = transform;
		Lay(null);
	}

	/// <summary>Lays the row out without the item; the callers destroy it right after.</summary>
	public void RemoveChild(Transform item)
	{
		Lay(item);
	}

	void Lay(Transform left)
	{
		repositionNow = false;
		int slot = 0;
		foreach (Transform item in transform)
		{
			if (item == left || !item.gameObject.activeSelf) continue;
			item.localPosition = new Vector3(slot++ * cellWidth, 0f, item.localPosition.z);
		}
	}
}
