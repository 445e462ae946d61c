/*
 * Holds a GameObject with an index, an availability flag and a recycle counter; it has no
 * behavior.
 */
using UnityEngine;

public class MRExtraPiece{
	public GameObject piece;
	public int index;
	public bool available;
	public int recycleCount;
}
