using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One tab of a group: selecting it deselects the tabs listed in OtherButtonControllers.
/// </summary>
public class MRButtonSelectedController : MonoBehaviour
{
    public List<MRButtonSelectedController> OtherButtonControllers = new List<MRButtonSelectedController>();

    public void SetSelectedButtonEffect(bool selected)
    {
        if (selected)
        {
            foreach (MRButtonSelectedController other in OtherButtonControllers)
            {
                other.SetSelectedButtonEffect(false);
            }
        }
    }
}
