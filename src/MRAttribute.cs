/*
 * Serializable record of speed, dash and power values, all zeroed by the constructor.
 */
using System;



using CALVINEX;

using UnityEngine;



[Serializable]

public class MRAttribute

{

    public int speed;



    public int dash;



    public int power;



    public MRAttribute()

    {

        speed = 0;

        dash = 0;

        power = 0;

    }
}
