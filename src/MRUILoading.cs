/*
 * Loading popup that adds nothing to the popup base behaviour.
 */
using UnityEngine;

public class MRUILoading : MRUIPopBase
{

}
