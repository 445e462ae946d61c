// Stand-in for the Unbiased Time asset (class UnbiasedTime): the device clock, without any correction for clock changes.
using System;

public class UnbiasedTime
{
    private static readonly UnbiasedTime instance = new UnbiasedTime();

    public static UnbiasedTime Instance { get { return instance; } }

    public DateTime Now() { return DateTime.Now; }
}
