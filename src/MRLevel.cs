using System;



using UnityEngine;



/// <summary>
/// Per-level target data; the fixed array sizes match the three star thresholds.
/// </summary>
[Serializable]

public class MRNormalRaceData

{

    /// <summary>

    /// must the same with MRLevelData.assetSceneName

    /// </summary>

    public string monsterName = string.Empty;



    /// <summary>

    /// it must sort increase continuity and must be larger than 0

    /// </summary>

    public float[] timeTarget = new float[3];

}





[Serializable]

public class MRCoinCollectData

{

    //length is 30

    public float preTime = 15;

    public int[] preCoinAmount = new int[3];

    public string monsterName = string.Empty;

}



[Serializable]

public class MRTimeAttackData

{

    //length is 20

    public float preTime = 10;

    public float[] timeLeftObject = new float[3];

}



[Serializable]

public class MRTournamentData

{

    /// <summary>
    /// Two slots, pairing each gameplay name with the asset scene at the same index.
    /// </summary>
    public string[] gameplay4Tournament = new string[2];

    public string[] assetScene4Tournament = new string[2];

}



[Serializable]

public class MRSoloRaceData

{

    public float[] soloTimes = new float[3];

}
