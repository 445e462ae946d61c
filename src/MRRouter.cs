/*
 * Picks the first scene at startup from a saved intro flag in PlayerPrefs. On a first run it sets
 * the flag and loads the intro scene; otherwise it loads the Loading scene aimed at the title
 * screen. StartRouter resets time scale, routes the scene, then for test runs creates a persistent
 * EnterGamePlay object carrying the scene settings.
 */
using UnityEngine;
using System.Collections.Generic;

public class MRRouter : MonoBehaviour
{
    //FIELDS VAR -----------
    private const string INTRO_KEY = "intro";
    //-------------
    private GameObject uiSprite, loadinglabel;
    private UILabel uiLoadingLabel;

    public bool istestGamePlay;
    public string sceneName, gameplayName;

    private string result;
    private AsyncOperation async;
    private Mesh spriteMesh;
    private Vector3[] spriteVertices;
    private Color[] spriteColors;

    public void StartRouter()
    {
        // On the non-intro path this value is replaced by the title screen name.
        Global.loadName = MRHelper.getStageScene();
		// Set time scale to default in case scene load while ing zoom time scale.
		Time.timeScale = 1.0f;
        this.loadScene();
        this.EnterGamePlay();
    }

    private void loadScene()
    {
        this.loadIntro();
        // Zero means the key was never written, since saveIntro only stores 1.
        if (Global.IntroCount == 0)
        {
            this.saveIntro();
            Application.LoadLevel(MRRouter.INTRO_KEY);
        }
        else
        {
            Global.loadName = "TitleScreen_00";
            Application.LoadLevel("Loading");
            GL.Clear(false, true, Color.black);
        }
    }
    
    private void EnterGamePlay()
    {
        if (istestGamePlay)
        {
            GameObject go = new GameObject("EnterGamePlay");
            EnterGamePlay enter = go.AddComponent<EnterGamePlay>();
            enter.istestGameplay = this.istestGamePlay;
            enter.sceneName = this.sceneName;
            enter.gameplayName = this.gameplayName;
            // Keeps the object alive through the scene load just requested, so its copied settings
            // reach the next scene.
            DontDestroyOnLoad(go);
            MRTrigger2.UnloadXML();
        }
    }
    
    private void loadIntro()
    {
        Global.IntroCount = PlayerPrefs.GetInt(MRRouter.INTRO_KEY, 0);
    }

    public void saveIntro()
    {
        PlayerPrefs.SetInt(MRRouter.INTRO_KEY, 1);
    }
    
    private void SkipScene()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // Loads whatever scene name Global.loadName currently holds.
            Application.LoadLevelAsync(Global.loadName);
        }
    }

    private void WarmUpLevelShader()
    {
        //Find LevelInfo of Gameplay
        ChapterInfo chapterInfo = new ChapterInfo();
        LevelInfo levelInfo = new LevelInfo(chapterInfo);
        // The break leaves only the inner loop, so a match in a later chapter overwrites an
        // earlier one. With no match, the empty LevelInfo built above is selected.
        foreach (KeyValuePair<int, ChapterInfo> chapter in CampaignInfoMgr.GetInstance().Chapters)
        {
            foreach (KeyValuePair<int, LevelInfo> level in chapter.Value.Levels)
            {
                if (level.Value.Gameplay == this.gameplayName)
                {
                    levelInfo = level.Value;
                    break;
                }
            }
        }

        Global.selectedLevel = levelInfo;
        MRHelper.warmUpLevelShader(Global.selectedLevel);
    }
}
