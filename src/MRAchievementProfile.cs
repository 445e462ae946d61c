/*
 * Plain data holder pairing an achievement id with a progress value and a character id.
 */
using UnityEngine;

public class MRAchievementProfile
{
    public int achievementId;
    public float progress;
    public int characterId;

    public MRAchievementProfile()
    {
    }
}
