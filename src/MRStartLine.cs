/*
 * For collect-mode levels of chapter 1, finds a start-line object by name, activates it, marks its
 * descendants non-static and places it at the main runner controller's position and rotation with
 * unit scale. Other levels, or a missing object, leave the scene unchanged.
 */
using UnityEngine;

public class MRStartLine : MonoBehaviour {

    public static void Init(LevelInfo level)
    {
        if( level.Mode == MRMode.Collect && level.ParentChapter.Id == 1)
        {
            GameObject obj = GameObject.Find("Trk05_BonusLevel_StartLine");

            if (obj != null)
            {
                obj.SetActive(true);
                SetStatic(obj,false);
                obj.transform.position = MRScene.Instance.GetMainRunnerController().transform.position;
                obj.transform.rotation = MRScene.Instance.GetMainRunnerController().transform.rotation;
                obj.transform.localScale = Vector3.one;
                Debug.Log("===========start line pos: " + obj.transform.position.ToString());
            }
        }      

    }

    /// <summary>
    /// Recurses through every descendant depth-first, but leaves the flag on obj itself untouched.
    /// </summary>
    private static void SetStatic(GameObject obj, bool isstatic)
    {
        for(int i=0;i< obj.transform.childCount;i++)
        {
            GameObject a = obj.transform.GetChild(i).gameObject;
            a.isStatic = isstatic;
            SetStatic(a, isstatic);
        }
    }
}
