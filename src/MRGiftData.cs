/*
 * Serializable record pairing an mrid with a date stored as a long.
 */
using System;

[Serializable]
public class MRGiftData
{
    public int mrid;
    public long date;
}
