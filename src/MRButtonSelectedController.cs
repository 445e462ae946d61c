using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One tab of a group: selecting it deselects the tabs listed in OtherButtonControllers. The
/// selected tab is drawn at SelectedScale.
/// </summary>
public class MRButtonSelectedController : MonoBehaviour
{
    public List<MRButtonSelectedController> OtherButtonControllers = new List<MRButtonSelectedController>();
    public float SelectedScale = 1.1f;

    private bool _selected;

    public bool IsSelected { get { return _selected; } }

    public void SetSelectedButtonEffect(bool selected)
    {
        _selected = selected;
        transform.localScale = Vector3.one * (selected ? SelectedScale : 1f);
        if (selected)
        {
            foreach (MRButtonSelectedController other in OtherButtonControllers)
            {
                other.SetSelectedButtonEffect(false);
            }
        }
    }
}
