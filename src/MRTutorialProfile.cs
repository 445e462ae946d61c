/*
 * Serializable user, game and tutorial records. The tutorial progress setter logs analytics for
 * every change before storing the new value.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class MRBasicUserDatas
{
    public int mrid;
    public string profile;
    public string nickname;
    public string userid;
    public MRBasicGameDatas gamedata;
}
[Serializable]
public class MRBasicGameDatas
{
    public int userlevel;
    public int bestscore;
    public long logindate;
    public int monsterid;
    public int monsterlevel;
}
[Serializable]
public class MRTutorialProfile
{

    [SerializeField]
    private MRTutorialProgress mProgress;

    public bool completeSkillTutorial = true;

    public MRTutorialProgress progress
    {
        get
        {
            return mProgress;
        }

        // Assigning the current value does nothing. On a change, it logs a progress event carrying
        // the previous stage. It also logs completion of the old stage unless either value is
        // NotStarted, and the start of the new stage unless it is Finished.
        set
        {
            if (mProgress != value)
            {
                Dictionary<string, string> data = new Dictionary<string, string>() {
                    {"previous", mProgress.ToString()}
                };

                Singleton<MRAnalytics>.Instance.LogEvent("tutorial_progress_" + value, data);
                if (value != MRTutorialProgress.NotStarted && mProgress != MRTutorialProgress.NotStarted)
                {
                    Singleton<MRAnalytics>.Instance.LogMissionComplete(EventName.tutorial + mProgress);
                }
                if (value != MRTutorialProgress.Finished)
                {
                    Singleton<MRAnalytics>.Instance.LogMissionBegin(EventName.tutorial + value);
                    Singleton<MRAnalytics>.Instance.LogEvent(EventName.tutorial + ":" + value);
                }

                mProgress = value;

            }
        }
    }

    public void init()
    {
        // Goes through the setter, so the reset is logged when progress was not already
        // NotStarted.
        progress = MRTutorialProgress.NotStarted;
    }
}
