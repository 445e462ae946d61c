/*
 * Declares a subclass of MRNPCController whose constructor adds nothing.
 */
using UnityEngine;

public class MRNPCControllerCross : MRNPCController
{
	public MRNPCControllerCross ()
	{

	}
}
