/// <summary>
/// Kind of ad that finished (MRAdFyber.adFinish): the network's video or interstitial, or the
/// game's own video.
/// </summary>
public enum MRAdFormat
{
    VIDEO,
    INTERSTITIAL,
    MRVideo
}
