/*
 * Builds the rally stage selection UI in Awake: it clones a template child named Rally once per
 * rally in RallyStageInfoMgr, names the clones Rally01, Rally02 and so on, and then hides the
 * template. For each clone, InitStageWindows loads one stage-window prefab per stage, places it
 * under the clone's Grid child, and applies that stage's optional atlas, sprite and localized
 * title. The helpers at the end set label text through an MRUILanguageSetting component and add
 * one when the label lacks it.
 */
using UnityEngine;
using CALVINEX;

public class MRUIInitStage : MonoBehaviour
{

    // Use this for initialization
    void Awake()
    {
        InitRallyScrollView();
    }

    void Start()
    {

    }

    public void InitRallyScrollView()
    {
        GameObject rallyContainer = MRHelper.FindInChildren(gameObject, "Rally", false);

        string rallyString = "Rally";

        for (int i = 1; i <= RallyStageInfoMgr.Instance.StageCount; i++)
        {
            GameObject rally = null;
            rally = GameObject.Instantiate(rallyContainer) as GameObject;
            rally.transform.SetParent(rallyContainer.transform.parent, false);
            // Two-digit naming: i=7 gives Rally07 and i=12 gives Rally12.
            if (i < 10)
            {
                rally.name = rallyString + "0" + i.ToString();
            }
            else
            {
                rally.name = rallyString + i.ToString();
            }
            InitStageWindows(rally, i);
        }
        // Hidden only after cloning, so every clone is made from an active template and stays
        // active.
        rallyContainer.SetActive(false);
    }

    private void InitStageWindows(GameObject rally, int stageIndex)
    {
        GameObject stageContainer = MRHelper.FindInChildren(rally, "Grid", false);

        string stageWindoString = "StageWindow_";

        // Stage info is looked up by 1-based level (i + 1), while window names use 0-based i, so
        // level 1 goes into StageWindow_00.
        for (int i = 0; i < RallyStageInfoMgr.Instance.GetStageCount(stageIndex); i++)
        {
            RallyStageInfoMgr.RallyStageInfo stageInfo = RallyStageInfoMgr.Instance.GetStageInfoByLevel(stageIndex, i + 1);

            // stageInfo.Type names the prefab asset loaded for this window.
            GameObject stageWindowObj = MRAssetManager.Instance.Load(stageInfo.Type) as GameObject;

            GameObject stageWindow = null;
            stageWindow = GameObject.Instantiate(stageWindowObj) as GameObject;
            stageWindow.transform.SetParent(stageContainer.transform, false);
            if (i < 10)
            {
                stageWindow.name = stageWindoString + "0" + i.ToString();
            }
            else
            {
                stageWindow.name = stageWindoString + i.ToString();
            }

            // Each visual field is applied only when it is non-null, so the prefab's own value
            // stays otherwise.
            if (stageInfo.LevelWindowAtlas != null)
            {
                GameObject levelWindowAltas = MRAssetManager.Instance.Load(stageInfo.LevelWindowAtlas) as GameObject;
                MRHelper.FindInChildren(stageWindow, "LevelWindow", false).GetComponent<UISprite>().atlas = levelWindowAltas.GetComponent<UIAtlas>();
            }

            if (stageInfo.LevelWindowSprite != null)
            {
                MRHelper.FindInChildren(stageWindow, "LevelWindow", false).GetComponent<UISprite>().spriteName = (stageInfo.LevelWindowSprite);
            }

            if (stageInfo.LabelTitle != null)
            {
                UILabel label = MRHelper.FindInChildren(stageWindow, "Label_Title", false).GetComponent<UILabel>();
                if (label != null)
                {
                    // The title is set through MRUILanguageSetting with the stage info's title
                    // value, not by writing label.text directly.
                    MRUILanguageSetting languageSetting = label.GetComponent<MRUILanguageSetting>();

                    if (languageSetting == null)
                    {
                        languageSetting = label.gameObject.AddComponent<MRUILanguageSetting>();
                    }

                    languageSetting.SetText(stageInfo.LabelTitle);
                }
            }

            // Windows with a button tween are spaced 204 units apart on x: i=3 puts both tween
            // endpoints at 612, and SetPositionOld records that start position.
            if (stageWindow.GetComponent<MRButtonTween>() != null)
            {
                MRButtonTween buttonTween = stageWindow.GetComponent<MRButtonTween>();
                buttonTween.positionfrom.x = 204 * i;
                buttonTween.positionto.x = 204 * i;
                buttonTween.SetPositionOld(buttonTween.positionfrom);
            }
        }
    }

    private void SetModeLabelText(GameObject btn, int id)
    {
        // Sets text on the first UILabel under btn; a null button or a missing label leaves
        // everything unchanged.
        if (btn != null)
        {
            UILabel label = btn.GetComponentInChildren<UILabel>();
            if (label != null)
            {
                SetLanguageText(label, id);
            }
        }
    }

    private void SetLanguageText(UILabel label, int id)
    {
        MRUILanguageSetting languageSetting = label.GetComponent<MRUILanguageSetting>();

        if (languageSetting == null)
        {
            languageSetting = label.gameObject.AddComponent<MRUILanguageSetting>();
        }
        languageSetting.SetText(id);
    }
}
