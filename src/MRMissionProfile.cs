/*
 * Serializable mission record; Reset returns the id to -1, the counts to zero and the state to
 * NOCOMPLETE.
 */
using System;

[Serializable]
public class MRMissionProfile
{
    public int id = -1;
    public int starNum;
    public int completeNum;
    public MissionState state = MissionState.NOCOMPLETE;

    public void Reset()
    {
        id = -1;
        starNum = 0;
        completeNum = 0;
        state = MissionState.NOCOMPLETE;
    }
}
