/*
 * Hurts any bird NPC that collides with the balloon, found by its clone collider's name and its
 * parent's controller.
 */
using UnityEngine;

public class MRNPC_AirBalloon : MonoBehaviour 
{

	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	void OnCollisionEnter(Collision collision)
	{
		if(collision.collider.name == "A_Npc_Bird(Clone)")
		{
			collision.collider.transform.parent.gameObject.GetComponent<MRNPCController_FlyBird>().Hurt();
		}
	}
}
