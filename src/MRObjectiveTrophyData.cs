/*
 * Plain per-race counters and flags, such as coins, score, speed-ups and hurt state, with no
 * behavior.
 */
using UnityEngine;



public class MRObjectiveTrophyData

{

    public int trackID;

    public int coin;

    public int score;

    public int speedupTimesLocal;

    public int speedupTimesGlobal;

    public int finishRaceTimes;

    public int unlockMonsters;



    public bool hurted;

    public int unhurtRaceTimes;

}
