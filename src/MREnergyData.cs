/*
 * Serializable energy settings: capacity 8 and a generating time of 60.
 */
using System;



using UnityEngine;



[Serializable]

public class MREnergyData

{

    public int maxEnergy = 8;



    public double energyGeneratingTime = 60;

}
