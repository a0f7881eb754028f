/*
 * Keeps achievement flags in SaveManager under "achievement" plus the enum name, e.g.
 * "achievementWinWith1Left"; checking sets and logs a flag only once, and resetting clears every
 * flag.
 */
using System;

public static class AchievementManager
{
    /// <summary>
    /// Records the achievement once.
    /// </summary>
    public static void CheckAchivement(Achievement achievement)
    {
        if (!SaveManager.GetBool("achievement" + achievement))
        {
            SaveManager.SetBool("achievement" + achievement, true);
            Debug.Log("Achievement unlocked: {0}", achievement);
        }
    }

    public static void ResetAchievements()
    {
        foreach (Achievement achievement in Enum.GetValues(typeof(Achievement)))
        {
            SaveManager.SetBool("achievement" + achievement, false);
        }
    }
}
