using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;
using Object = UnityEngine.Object;

/// <summary>
/// Goal and score, stars, sounds and achievements, played from the start: a level is booted, the
/// overview is tapped away, and the lizard is steered by taps at the screen positions of the
/// level's own pieces.
/// </summary>
public class GoalTests
{
    Player player;
    string log = "";

    static Swing Lizard { get { return (Swing)Object.FindObjectOfType(typeof(Swing)); } }

    static ScoreScreen Score { get { return (ScoreScreen)Object.FindObjectOfType(typeof(ScoreScreen)); } }

    static T Find<T>(Func<T, bool> match) where T : Object
    {
        return Object.FindObjectsOfType(typeof(T)).Cast<T>().First(match);
    }

    void Run(string command)
    {
        log += player.Run(command) + "\n";
    }

    /// <summary>Shoots at the flower of that colour and lets go once the swing has passed x.</summary>
    void SwingFrom(GroundRect.GroundColor colour, float letGoAt)
    {
        Run(At("tap", Find<AnchorPoint>(a => a.color == colour).transform.position));
        Assert.True(StepUntil(() => Lizard.GetState == Swing.State.SWING && Lizard.transform.position.x > letGoAt, 5));
        Run("tap 480 320");
        Assert.True(StepUntil(() => Lizard.GetState == Swing.State.STATIONARY, 4));
        Engine.Run(1);
    }

    void LickPaint()
    {
        Run(At("tap", Find<Paint>(p => true).transform.position));
        Assert.True(StepUntil(() => Player.Colour(Lizard) == "Blue", 3));
        Engine.Run(1);
    }

    /// <summary>Taps the ground just before the bug; the lizard walks up and eats it.</summary>
    void EatBug()
    {
        Run(At("tap", Find<BugSpawn>(b => true).transform.position + new Vector3(-100, -45, 0)));
        Assert.True(StepUntil(() => HudManager.CurrentMenu == HudManager.GameMenus.SCORE_SCREEN, 6));
    }

    /// <summary>Runs the score screen, noting each bonus label and the score shown under it.</summary>
    static List<string> WatchScore(float seconds)
    {
        List<string> seen = new List<string>();
        for (int i = 0; i < seconds * 60; i++)
        {
            Engine.Step();
            ScoreScreen s = Score;
            GameObject label = new[] { s.starbonus, s.flowerbonus, s.timebonus, s.totalscore }.FirstOrDefault(g => g.active);
            if (label == null)
                continue;
            string entry = label.GetComponent<TextSprite>().Text + " " + s.score.GetComponent<TextSprite>().Text;
            if (seen.Count == 0 || seen[seen.Count - 1] != entry)
                seen.Add(entry);
        }
        return seen;
    }

    static string Last(List<string> seen, string label)
    {
        return seen.Last(e => e.StartsWith(label)).Substring(label.Length + 1);
    }

    [Fact]
    public void EatingTheBugShowsTheScoreAndNextGoesOn()
    {
        player = Start(0, 2);
        SwingFrom(GroundRect.GroundColor.Green, 340);
        EatBug();
        List<string> seen = WatchScore(2);
        Assert.False(Score.newHighscore.renderer.enabled);   // the mark waits for the total
        seen.AddRange(WatchScore(4));

        Assert.Equal(3, Objective.GetCurrentStars());
        Assert.True(Score.star1.active && Score.star2.active && Score.star3.active);
        Assert.Equal("Excellent!", Score.title.GetComponent<TextSprite>().Text);
        // The only flower was used, so there is no flower bonus; the score counts up.
        Assert.Equal(new[] { "Star bonus", "Time bonus", "Total" }, seen.Select(e => e.Substring(0, e.LastIndexOf(' '))).Distinct());
        Assert.True(seen.Count(e => e.StartsWith("Star bonus")) > 3);
        Assert.Equal("3000", Last(seen, "Star bonus"));
        int total = (int)(3000 + Mathf.Clamp01(1f - Objective.GetCurrentTime() / 60f) * 2000);
        Assert.Equal(total.ToString(), Last(seen, "Total"));
        Assert.Equal(total, PlayerPrefs.GetInt("Highscoreterrarium_level_3"));
        Assert.True(Score.newHighscore.renderer.enabled);

        Run(At("tap", Find<NextLevelButton>(b => true).transform.position));
        Assert.True(StepUntil(() => GameObject.Find("LevelName").GetComponent<TextSprite>().Text == "1-4", 3));
        Assert.Equal(HudManager.GameMenus.NONE, HudManager.CurrentMenu);
    }

    /// <summary>Level 1-2: lick the paint, swing over, walk to the bug.</summary>
    void PlayLevelTwo(string prefsFile = null)
    {
        player = Start(0, 1, prefsFile);
        LickPaint();
        SwingFrom(GroundRect.GroundColor.Blue, 340);
        EatBug();
        Engine.Run(1.5f);
        log += string.Join(", ", Engine.Events);
    }

    [Fact]
    public void GameEventsPlayTheirSoundsAtTheirVolumes()
    {
        PlayLevelTwo();

        Assert.Contains("sound Flower_Dud vol=1 pitch=1", log);       // the tongue shoots
        Assert.Contains("sound Tong_schiet2 vol=0.5 ", log);
        Assert.Contains("sound opgelikt vol=0.5 pitch=1", log);       // it catches the paint
        Assert.Contains("sound normal flower_3 vol=1 pitch=1", log);  // and takes its colour
        Assert.Contains("sound Grondplof vol=", log);                 // landing
        Assert.Contains("sound Voice_alert_long vol=0.25 pitch=1", log);
        Assert.Contains("sound wormvreet vol=0.5 pitch=0.9", log);    // eating, then munching
        Assert.Contains("sound wormvreet vol=0.25 pitch=1.5", log);
    }

    [Theory]
    [InlineData(AudioManager.SFX.STAR_PICKUP, 1)]
    [InlineData(AudioManager.SFX.BUTTON_CLICK, 2)]
    public void AMarkedSoundDoesNotRestartWhileItPlays(AudioManager.SFX sfx, int played)
    {
        Scenes.Boot();
        string clip = AudioManager.GetClip(sfx).name;

        AudioManager.Play(sfx);
        AudioManager.Play(sfx);

        Assert.Equal(played, Engine.Events.Count(e => e.StartsWith("sound " + clip + " ")));
    }

    [Fact]
    public void AchievementsAreStoredPerPlayerReportedAndReadBack()
    {
        string prefs = Path.Combine(Path.GetTempPath(), "goal-tests-" + Guid.NewGuid() + ".prefs");
        Chameleon.colorChanges = 0;
        try
        {
            PlayLevelTwo(prefs);
            // The green ground taken at the start and the blue paint.
            Assert.Equal(2, Chameleon.colorChanges);
            Assert.Equal(2, P31Prefs.getInt("ColorChanges" + GameCenterBinding.playerAlias()));
            Assert.Contains("achievement YOUR_ACHIEVEMENT_PREFIX.ColorChanges 2", log);

            // The next start, on blue ground, goes on from the stored count.
            Chameleon.colorChanges = 0;
            Scenes.BootLevel(1, 0, prefs);
            Engine.Run(1);
            Assert.Equal(2, Chameleon.colorChanges);
        }
        finally
        {
            File.Delete(prefs);
        }
    }

    [Fact]
    public void AchievementCountsStopAtAHundred()
    {
        Scenes.BootLevel(0, 0);
        Engine.Run(3);
        Chameleon cham = Find<Chameleon>(c => true);
        Engine.Events.Clear();
        Chameleon.colorChanges = 99;
        Swing.funnelTimer = 90;
        Swing.funnelAchievementChanged = true;

        cham.SetColor(GroundRect.GroundColor.Red);
        Objective.CheckAchievements();
        cham.SetColor(GroundRect.GroundColor.Yellow);

        Assert.Equal(100, Chameleon.colorChanges);
        Assert.False(Chameleon.colorAchievementChanged);
        Assert.Equal(100, P31Prefs.getInt("ColorChanges"));
        Assert.Equal(90f, P31Prefs.getFloat("Funnel"));
        Assert.Equal(new[] { "achievement YOUR_ACHIEVEMENT_PREFIX.ColorChanges 100", "achievement YOUR_ACHIEVEMENT_PREFIX.Funnel 100" },
            Engine.Events.Where(e => e.StartsWith("achievement ")));
    }

    [Fact]
    public void ALevelWithoutStarsSkipsTheStarBonus()
    {
        Scenes.BootLevel(0, 0);
        Engine.Run(3);

        Objective.StoreLevelResult();
        HudManager.SetActiveMenu(HudManager.GameMenus.SCORE_SCREEN, typeof(ScoreScreen));
        List<string> seen = WatchScore(6);

        Assert.Equal("Passable", Score.title.GetComponent<TextSprite>().Text);
        Assert.DoesNotContain(seen, e => e.StartsWith("Star bonus"));
        Assert.StartsWith("Flower bonus", seen[0]);
        Assert.Equal("100", Last(seen, "Flower bonus"));   // the one flower left
        Assert.StartsWith("Total", seen.Last());
    }

    [Theory]
    [InlineData(1, true)]
    [InlineData(99999, false)]
    public void TheHighscoreIsKeptOnlyWhenBeaten(int best, bool beaten)
    {
        Scenes.BootLevel(0, 0);
        Engine.Run(3);
        PlayerPrefs.SetInt("Highscoreterrarium_level_1", best);

        Objective.StoreLevelResult();

        Assert.Equal(beaten, Objective.NewHighscore);
        // No star, one flower left (100) and the time bonus.
        int score = (int)(100 + Mathf.Clamp01(1f - Objective.GetCurrentTime() / 60f) * 2000);
        Assert.Equal(beaten ? score : best, PlayerPrefs.GetInt("Highscoreterrarium_level_1"));
    }
}
