/*
 * Spins the object about axis at rotateSpeed degrees per second, in world space, by premultiplying
 * its rotation each frame. Start attaches one MRRenderCheck to the first child renderer it finds,
 * trying MeshRenderer, then SkinnedMeshRenderer, then ParticleSystemRenderer. That check turns
 * this component on and off as visibility changes.
 */
using UnityEngine;

public class MRRotate : MonoBehaviour {
	
	public float rotateSpeed = 0.0f;
	    
	private MeshRenderer    rotateMeshRenderer;
	private MRRenderCheck   rmrCheck;
	
	private SkinnedMeshRenderer rotateSkinnedMeshRenderer;
	private MRRenderCheck    rsmrCheck;
	
	private ParticleSystemRenderer rotateParticleRenderer;
	private MRRenderCheck    rprCheck;

	public Vector3 boundSize = new Vector3(2.0f, 2.0f, 2.0f);
	public Vector3 axis = Vector3.down;
	
	/// <summary>
	/// Stays true until a render check has been attached, so the later searches in Start add no
	/// second one.
	/// </summary>
	private bool isRender = true;

	void Start () {
		
		rotateMeshRenderer = this.gameObject.GetComponentInChildren<MeshRenderer>();
		if(isRender && rotateMeshRenderer != null){
			rmrCheck = rotateMeshRenderer.gameObject.AddComponent<MRRenderCheck>();
			rmrCheck.mrRotate = this;
			isRender = false;
		}
		
		rotateSkinnedMeshRenderer = this.gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
		if(isRender && rotateSkinnedMeshRenderer != null){
			rsmrCheck = rotateSkinnedMeshRenderer.gameObject.AddComponent<MRRenderCheck>();
			rsmrCheck.mrRotate = this;
			isRender = false;
		}
		
		rotateParticleRenderer = this.gameObject.GetComponentInChildren<ParticleSystemRenderer>();
		if(isRender && rotateParticleRenderer != null){
			rprCheck = rotateParticleRenderer.gameObject.AddComponent<MRRenderCheck>();
			rprCheck.mrRotate = this;
			isRender = false;
		}
	}
	
	void Update () {
	 	// Example: rotateSpeed 90 with a 0.02 s frame turns the object 1.8 degrees that frame.
	 	Quaternion rotate =  Quaternion.AngleAxis(rotateSpeed * Time.deltaTime, axis);
		this.transform.rotation = rotate * this.transform.rotation;
	}
}
