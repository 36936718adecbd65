using UnityEngine;

/// <summary>
/// The level's objective and result: stars picked up, time taken, the best score per level kept in
/// PlayerPrefs, and the achievement counters stored and reported at the end of a level. All static;
/// the counts start over whenever a level (re)starts.
/// </summary>
public static class Objective
{
    /// <summary>
    /// Most stars a level result counts.
    /// </summary>
    const int MAX_STARS = 3;

    /// <summary>
    /// Seconds in wind funnels that complete the funnel achievement.
    /// </summary>
    const float FUNNEL_SECONDS = 60f;

    /// <summary>
    /// Count that completes a counting achievement (colour changes, lotus, fling, flesh eater).
    /// </summary>
    const float COUNT_GOAL = 100f;

    static bool hdVersion = false;

    static int stars = 0;
    static bool stored = false;
    static float storedTime = 0;
    static bool newHighscore = false;

    /// <summary>
    /// The counts start over each time a level, or the same level again, has finished loading.
    /// </summary>
    static Objective()
    {
        LevelLoader.loadFinished += StartLevel;
    }

    static void StartLevel()
    {
        stars = 0;
        stored = false;
        storedTime = 0;
        newHighscore = false;
    }

    /// <summary>
    /// The HD edition has its own achievement ids. This build is the standard edition.
    /// </summary>
    public static bool IsHDVersion
    {
        get { return hdVersion; }
    }

    /// <summary>
    /// True when the stored result beat the level's best score.
    /// </summary>
    public static bool NewHighscore
    {
        get
        {
            return newHighscore;
        }
    }

    /// <summary>
    /// Called by a star when the lizard picks it up.
    /// </summary>
    public static void StarPickedUp()
    {
        if (!stored)
            stars++;
    }

    public static int GetCurrentStars()
    {
        return Mathf.Min(stars, MAX_STARS);
    }

    /// <summary>
    /// Seconds since the level finished loading; frozen once the result is stored.
    /// </summary>
    public static float GetCurrentTime()
    {
        if (stored)
            return storedTime;
        return Mathf.Max(0, Time.time - LevelLoader.startTime);
    }

    /// <summary>
    /// Freezes the time and keeps the level's best score (the total that the score screen counts
    /// up to) in PlayerPrefs. Only the first call of a level counts.
    /// </summary>
    public static void StoreLevelResult()
    {
        if (stored)
            return;

        storedTime = GetCurrentTime();
        stored = true;

        int score = Score(GetCurrentStars(), UnclaimedFlowers(), storedTime);

        string key = "Highscore" + LevelName();
        newHighscore = !PlayerPrefs.HasKey(key) || score > PlayerPrefs.GetInt(key);
        if (newHighscore)
            PlayerPrefs.SetInt(key, score);
    }

    /// <summary>
    /// The score screen's total: 1000 a star, 100 a flower that is not a lotus, and a time bonus of
    /// up to 2000 that reaches zero at 60 seconds, added up in the same order.
    /// </summary>
    static int Score(int starCount, int flowerCount, float time)
    {
        float total = 0;
        total += starCount * 1000;
        total += flowerCount * 100;
        total += Mathf.Clamp01(1f - time / 60f) * 2000;
        return (int)total;
    }

    /// <summary>
    /// Stores the changed achievement counters under the keys that Swing and Chameleon read back,
    /// and reports their progress to the game service.
    /// </summary>
    public static void CheckAchievements()
    {
        string alias = GameCenterBinding.playerAlias();

        if (Chameleon.colorAchievementChanged && Chameleon.colorChanges >= 0)
        {
            P31Prefs.setInt("ColorChanges" + alias, Chameleon.colorChanges);
            Report("ColorChanges", Chameleon.colorChanges / COUNT_GOAL);
            Chameleon.colorAchievementChanged = false;
        }

        if (Swing.blossomAchievementChanged && Swing.blossom >= 0)
        {
            P31Prefs.setInt("Blossom" + alias, Swing.blossom);
            Report("Blossom", Swing.blossom / COUNT_GOAL);
            Swing.blossomAchievementChanged = false;
        }

        if (Swing.flingAchievementChanged && Swing.fling >= 0)
        {
            P31Prefs.setInt("Fling" + alias, Swing.fling);
            Report("Fling", Swing.fling / COUNT_GOAL);
            Swing.flingAchievementChanged = false;
        }

        if (Swing.tasteAchievementChanged && Swing.taste >= 0)
        {
            P31Prefs.setInt("Taste" + alias, Swing.taste);
            Report("Taste", Swing.taste / COUNT_GOAL);
            Swing.tasteAchievementChanged = false;
        }

        if (Swing.funnelAchievementChanged)
        {
            P31Prefs.setFloat("Funnel" + alias, Swing.funnelTimer);
            Report("Funnel", Swing.funnelTimer / FUNNEL_SECONDS);
            Swing.funnelAchievementChanged = false;
        }
    }

    /// <summary>
    /// Reports an achievement by name with the edition's id prefix (the same prefixes Swing uses),
    /// progress given as a fraction and capped at 100 percent.
    /// </summary>
    static void Report(string achievement, float fraction)
    {
        string edition = IsHDVersion ? "YOUR_HD_ACHIEVEMENT_PREFIX" : "YOUR_ACHIEVEMENT_PREFIX";
        float percent = Mathf.Clamp(fraction * 100f, 0, 100f);
        GameCenterBinding.reportAchievement(edition + "." + achievement, percent, true);
    }

    /// <summary>
    /// Flowers the score screen pays for: every anchor point in the scene except lotus flowers.
    /// </summary>
    static int UnclaimedFlowers()
    {
        int count = 0;
        foreach (AnchorPoint ap in Object.FindObjectsOfType(typeof(AnchorPoint)))
        {
            if (ap.type != AnchorPoint.AnchorType.LOTUS)
                count++;
        }
        return count;
    }

    static string LevelName()
    {
        string[] theme;
        switch (LevelLoader.currentTheme)
        {
            case 1: theme = LevelLoader.MYSTIC; break;
            case 2: theme = LevelLoader.DESERT; break;
            case 3: theme = LevelLoader.JUNGLE; break;
            default: theme = LevelLoader.TERRARIUM; break;
        }
        int level = Mathf.Clamp(LevelLoader.currentLevel, 0, theme.Length - 1);
        return theme[level];
    }
}
