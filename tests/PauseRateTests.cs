/*
 * Pauses a running level and leaves it through the pause menu, then drives the rating prompt
 * through its preference keys across boots that share one temporary preferences file. Every key
 * name ends in V, so a key set or read here must carry it as the prompt's code does. Launch
 * reboots the main menu and waits out the intro. A test that keeps preferences across boots clears
 * Engine.PrefsFile and deletes the file in finally.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;
using Object = UnityEngine.Object;

/// <summary>The in-game pause menu and the rating prompt, played from the start.</summary>
public class PauseRateTests
{
    const string V = "1.23";

    static AudioSource Music()
    {
        return GameObject.Find("Music").audio;
    }

    [Fact]
    public void PauseFreezesLizardAndMusicAndContinueGivesThemBack()
    {
        Start(0, 0);
        Tap(Object.FindObjectOfType<AnchorPoint>(), 1.2f);
        Swing lizard = Object.FindObjectOfType<Swing>();
        Assert.Equal(Swing.State.SWING, lizard.GetState);

        Tap(Object.FindObjectOfType<MenuButton>());
        // While paused the velocity is zero, the position holds over half a second, and the music
        // is at volume 0 or below.
        Assert.True(OptionsMenuInGame.Paused);
        Assert.Equal(Vector3.zero, lizard.rigidbody.velocity);
        Vector3 held = lizard.transform.position;
        Engine.Run(0.5f);
        Assert.Equal(held, lizard.transform.position);
        Assert.True(Music().volume <= 0);

        Tap(Object.FindObjectOfType<ContinueButton>());
        Assert.False(OptionsMenuInGame.Paused);
        // Continue brings the music back to full volume and resumes the swing from where it was
        // held.
        Assert.Equal(1f, Music().volume);
        Assert.Equal(Swing.State.SWING, lizard.GetState);
        Assert.NotEqual(Vector3.zero, lizard.rigidbody.velocity);
        Assert.NotEqual(held, lizard.transform.position);
    }

    [Theory]
    [InlineData(typeof(SkipButton), "game", "1-2", "")]
    [InlineData(typeof(LevelSelectButton), "mainmenu", "Terrarium", "LEVEL_MENU")]
    [InlineData(typeof(QuitButton), "mainmenu", "Start", "MAIN_MENU")]
    public void PauseMenuButtonsLeaveTheLevel(System.Type button, string scene, string text, string menu)
    {
        Start(0, 0);
        // In play the camera is zoomed below orthographic size 250, yet all four pause buttons
        // must still be on screen.
        Assert.True(Camera.main.orthographicSize < 250);
        Tap(Object.FindObjectOfType<MenuButton>());
        HudElement[] buttons = Object.FindObjectOfType<OptionsMenuInGame>().GetComponentsInChildren<HudElement>();
        Assert.Equal(4, buttons.Length);
        Assert.All(buttons, e => Assert.True(OnScreen(e.transform.position)));

        Tap((Component)Object.FindObjectOfType(button));
        Engine.Run(2);

        Assert.Equal(scene, Application.loadedLevelName);
        Assert.Contains(text, Player.Texts());
        Assert.DoesNotContain("TITLE", Player.Menus());
        // An empty menu name skips the menu check, as the Skip case stays in the game scene. Music
        // is back at full volume in every case.
        if (menu.Length > 0)
            Assert.Contains(menu, Player.Menus());
        Assert.Equal(1f, Music().volume);
    }

    static RateButton Answer(string answer)
    {
        return Object.FindObjectsOfType(typeof(RateButton)).Cast<RateButton>().Single(b => b.answer == answer);
    }

    /// <summary>A launch: boots the main menu with the preferences file and lets the intro end.</summary>
    static void Launch(string prefs)
    {
        Scenes.Boot("mainmenu", prefs);
        Engine.Run(1.5f);
    }

    [Fact]
    public void RatePromptAfterGameThenNotNowThenYes()
    {
        string prefs = Path.GetTempFileName();
        try
        {
            Scenes.BootLevel(0, 0, prefs);
            Engine.Run(3);
            Tap(Object.FindObjectOfType<MenuButton>());
            Tap(Object.FindObjectOfType<QuitButton>());
            Engine.Run(1);
            // Quitting a played level leads to the rate screen on the main menu.
            Assert.Contains("RATE_SCREEN", Player.Menus());

            Tap(Answer("Not Now"));
            Assert.DoesNotContain("RATE_SCREEN", Player.Menus());
            // "Not Now" stores 2 in runsUntilAsk: the next launch shows nothing, the one after
            // shows the prompt.
            Assert.Equal(2, PlayerPrefs.GetInt("runsUntilAsk" + V));

            Launch(prefs);
            Assert.DoesNotContain("RATE_SCREEN", Player.Menus());
            Launch(prefs);
            Assert.Contains("RATE_SCREEN", Player.Menus());

            Engine.Events.Clear();
            Tap(Answer("Yes"));
            // "Yes" opens a store link, seen as a "url" event. After that even a forced Ask shows
            // no screen, and Escape quits.
            Assert.Contains(Engine.Events, e => e.StartsWith("url market://"));
            Launch(prefs);
            RateOurGame.Singleton.Ask(true);
            Assert.False(RateOurGame.ShowingRateScreen);

            Player player = new Player();
            player.Run("key Escape");
            Assert.True(player.Quit);
        }
        finally
        {
            Engine.PrefsFile = null;
            File.Delete(prefs);
        }
    }

    /// <summary>
    /// "No Thanks" asked last year on a later day of the year than today: the days are counted
    /// across New Year (365 - that day + today).
    /// </summary>
    [Theory]
    [InlineData(14, true)]
    [InlineData(13, false)]
    public void NoThanksAsksAgainAfterFourteenDaysAcrossNewYear(int daysAgo, bool asks)
    {
        Scenes.Boot();
        PlayerPrefs.SetInt("asked" + V, 1);
        PlayerPrefs.SetInt("noThanks" + V, 1);
        // Example: on day 10, daysAgo 14 stores 361, and 365 - 361 + 10 = 14 days, so it asks; 13
        // stores 362, giving 13 days and no prompt.
        PlayerPrefs.SetInt("lastTimeAsked" + V, System.DateTime.Now.DayOfYear + 365 - daysAgo);
        Engine.Run(1.5f);

        Assert.Equal(asks, RateOurGame.ShowingRateScreen);
        // When the prompt shows, the noThanks key has been deleted; otherwise it is kept.
        Assert.Equal(asks, !PlayerPrefs.HasKey("noThanks" + V));
    }

    [Theory]
    [InlineData("asked", false, false)]
    [InlineData("asked", true, true)]
    [InlineData("rated", true, false)]
    public void OnceAskedOnlyAForcedAskShows(string key, bool force, bool shows)
    {
        Scenes.Boot();
        PlayerPrefs.SetInt("asked" + V, 1);
        PlayerPrefs.SetInt(key + V, 1);
        Engine.Run(1.5f);
        // Once asked, boot never shows the prompt. A forced Ask then shows it only when "rated" is
        // not set.
        Assert.False(RateOurGame.ShowingRateScreen);

        RateOurGame.Singleton.Ask(force);
        Engine.Step();

        Assert.Equal(shows, RateOurGame.ShowingRateScreen);
        Assert.Equal(shows, Object.FindObjectOfType<RateButton>() != null);
    }
}
