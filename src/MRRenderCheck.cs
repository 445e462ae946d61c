/*
 * Records whether this object's renderer is visible to any camera, and enables the linked MRRotate
 * only while it is.
 */
using UnityEngine;

public class MRRenderCheck : MonoBehaviour {
	public MRRotate mrRotate;
	private bool    isRender = false;
	
	public bool IsRender {
		
		get {
			return isRender;
		}
	}
	
	void OnBecameVisible() {
		isRender = true;
		
		if(mrRotate != null) {
			mrRotate.enabled = true;
		}	
	}
	
	void OnBecameInvisible() {
		isRender = false;	
		
		if(mrRotate != null) {
			mrRotate.enabled = false;
		}
	}
}
