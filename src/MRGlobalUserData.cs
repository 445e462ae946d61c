/*
 * Serializable global counters for finished races, speedups and unhurt races, all starting at
 * zero.
 */
using System;

[Serializable]
public class MRGlobalUserData
{
    public int finishedRaceTimes;
    public int speedupTimesGlobal;
    public int unHurtRaceTimes;

    public MRGlobalUserData()
    {
        finishedRaceTimes = 0;
        speedupTimesGlobal = 0;
        unHurtRaceTimes = 0;
    }
}
