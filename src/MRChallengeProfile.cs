/*
 * Serializable challenge progress record. Reset clears the id, xmlId and completion count, and
 * LogChallengeEvent sends all six fields as strings to the analytics singleton under the given
 * event name.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MRChallengeProfile
{
    public int id = -1;
    public int xmlId = -1;
    public int completeNum;
    public bool isNew = true;
    public bool finish = false;
    public bool hasShow = false;
    /// <summary>
    /// Leaves isNew, finish and hasShow untouched, so those flags survive a reset.
    /// </summary>
    public void Reset()
    {
        id = -1;
        xmlId = -1;
        completeNum = 0;
    }

    public void LogChallengeEvent(string eventName)
    {
        Dictionary<string, string> param = new Dictionary<string, string>()
            {
                {"is_new",isNew.ToString()},
                {"id",id.ToString()},
                {"xml_id",xmlId.ToString()},
                {"complete_num",completeNum.ToString()},
                {"finish",finish.ToString()},
                {"has_show",hasShow.ToString()},
            };

        Singleton<MRAnalytics>.Instance.LogEvent(eventName, param);
    }
}
