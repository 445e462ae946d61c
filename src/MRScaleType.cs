/// <summary>
/// MRScaler: scale back and forth for ever, or once.
/// </summary>
public enum MRScaleType
{
    loop,
    once
}
