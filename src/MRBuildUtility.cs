/// <summary>
/// Build and version helpers.
/// </summary>
public static class MRBuildUtility
{
    /// <summary>
    /// True when newVersion is later than oldVersion. Versions are dot-separated numbers compared
    /// part by part ("1.10" is later than "1.9"); a missing or non-numeric part counts as 0.
    /// </summary>
    public static bool CompareVersion(string newVersion, string oldVersion)
    {
        string[] a = (newVersion ?? string.Empty).Split('.');
        string[] b = (oldVersion ?? string.Empty).Split('.');
        for (int i = 0; i < a.Length || i < b.Length; i++)
        {
            int x = 0, y = 0;
            if (i < a.Length) int.TryParse(a[i], out x);
            if (i < b.Length) int.TryParse(b[i], out y);
            if (x != y)
                return x > y;
        }
        return false;
    }
}
