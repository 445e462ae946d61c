/*
 * After the scene with build index 2 first loads, waits one second and finds the level whose
 * Gameplay equals gameplayName. It then stores that level and sceneName globally and loads that
 * scene asynchronously.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnterGamePlay : MonoBehaviour {


	public bool istestGameplay;
	public string sceneName;
	public string gameplayName;

	private bool isStart;
	// Use this for initialization
	void Start () {


	
	}


	public void enterGame()
	{
		MRTimerEvent.SetTimer(this,1f, delegate{

			ChapterInfo chapter = new ChapterInfo();
			// With no match, a new level around an empty chapter is used.
			LevelInfo level = new LevelInfo(chapter);
			foreach(KeyValuePair<int, ChapterInfo> c in CampaignInfoMgr.GetInstance().Chapters)
			{
				foreach(KeyValuePair<int, LevelInfo> l in c.Value.Levels)
				{
					if(l.Value.Gameplay == gameplayName)
					{
						level = l.Value;
						// break ends only the inner loop, so a match in a later chapter replaces
						// an earlier one.
						break;
					}
				}
			}

			Global.selectedLevel = level;
			Global.loadName = sceneName;
			Application.LoadLevelAsync(sceneName);
		});
	}



	
	// Update is called once per frame
	void Update () {
	
	}

	void OnLevelWasLoaded(int level) {
        if (!isStart && level == 2)
        {
			
            isStart = true;
			enterGame();
		}
	}
}
