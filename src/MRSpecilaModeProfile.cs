/*
 * Serializable pair of day and count fields, both zeroed by Reset.
 */
using System;

[Serializable]
public class MRSpecilaModeProfile
{
    public int today;
    public int num;

    public void Reset()
    {
        today = 0;
        num = 0;
    }
}
