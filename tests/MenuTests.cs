/*
 * Plays the menu scene from boot with taps and drags, then checks the open menus (Player.Menus),
 * the shown texts (Player.Texts), the loaded scene and whether music sounds. The options test
 * hands Start a temporary preferences file, so a second Start reads back what the first saved. Its
 * finally clears Engine.PrefsFile before deleting the file, so later tests do not point at a
 * missing file.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;
using Object = UnityEngine.Object;

/// <summary>The main menu, options, credits and level select, played from the boot.</summary>
public class MenuTests
{
    static bool MusicPlaying()
    {
        // Playing is not enough: a source playing at volume 0 counts as silent.
        AudioSource music = GameObject.Find("Music").audio;
        return music.isPlaying && music.volume > 0;
    }

    [Fact]
    public void BootShowsTitleThenTapOpensMainMenuWithMusic()
    {
        Scenes.Boot();
        Engine.Run(1.5f);
        Material glyph = GameObject.Find("TapToStart").GetComponentInChildren<FontRect>().renderer.material;
        // Alpha is read 0.4 seconds apart and must differ, so the prompt's glyphs change over
        // time.
        float a = glyph.color.a;
        Engine.Run(0.4f);
        Assert.NotEqual(a, glyph.color.a);
        Assert.Equal(new[] { "TITLE" }, Player.Menus());
        Assert.Equal(new[] { "tap to start" }, Player.Texts());
        Assert.True(MusicPlaying());

        new Player().Run("tap 480 320");
        Engine.Run(1.5f);

        Assert.Equal(new[] { "MAIN_MENU" }, Player.Menus());
        Assert.Equal(new[] { "Start", "Options", "Credits" }, Player.Texts());
        Assert.True(MusicPlaying());
    }

    [Fact]
    public void OptionsTogglesAreKeptAcrossRuns()
    {
        string prefs = Path.GetTempFileName();
        try
        {
            Start(prefsFile: prefs);
            Tap(Object.FindObjectOfType<OptionsButton>());
            Tap(Object.FindObjectOfType<MusicButton>());
            Tap(Object.FindObjectOfType<SFXButton>());
            Assert.False(MusicPlaying());
            // Both toggles are stored as 0 in the preferences.
            Assert.Equal(0, PlayerPrefs.GetInt("Music"));
            Assert.Equal(0, PlayerPrefs.GetInt("SFX"));
            Assert.Equal(new[] { "Music off", "Sound off", "Back" }, Player.Texts());
            // With sound effects off, playing a pickup sound must add no engine event at all.
            Engine.Events.Clear();
            AudioManager.Play(AudioManager.SFX.STAR_PICKUP);
            Assert.Empty(Engine.Events);

            Tap(Object.FindObjectOfType<BackButtonOptions>());
            Assert.Equal(new[] { "MAIN_MENU" }, Player.Menus());

            // The next run reads both settings back.
            Start(prefsFile: prefs);
            Assert.False(MusicPlaying());
            Tap(Object.FindObjectOfType<OptionsButton>());
            Assert.Equal(new[] { "Music off", "Sound off", "Back" }, Player.Texts());
            Tap(Object.FindObjectOfType<MusicButton>());
            // In the second run the music button turns music back on from the saved off state.
            Assert.True(MusicPlaying());
        }
        finally
        {
            Engine.PrefsFile = null;
            File.Delete(prefs);
        }
    }

    [Fact]
    public void CreditsOpensAndBackReturns()
    {
        Start();
        Tap(Object.FindObjectOfType<CreditsButton>());
        Assert.Equal(new[] { "CREDITS_MENU" }, Player.Menus());
        Assert.Contains("Thanks for playing!", Player.Texts());

        Tap(Object.FindObjectOfType<BackButtonOptions>());
        Assert.Equal(new[] { "MAIN_MENU" }, Player.Menus());
        Assert.Equal(new[] { "Start", "Options", "Credits" }, Player.Texts());
    }

    static LevelButton Level(int theme, int level)
    {
        // Single throws unless exactly one button has that theme and level.
        return Object.FindObjectsOfType(typeof(LevelButton)).Cast<LevelButton>().Single(b => b.theme == theme && b.level == level);
    }

    [Fact]
    public void LevelSelectSwipesToThemeAndLoadsLevel()
    {
        Start();
        Tap(Object.FindObjectOfType<StartButton>());
        Assert.Equal("Terrarium", Player.Texts()[0]);
        Assert.Equal("1", Player.Texts().Last());

        // A right-to-left drag moves to the next theme page, whose last text is its number.
        new Player().Run("drag 800 320 200 320");
        Engine.Run(1);
        Assert.Equal("Mystic", Player.Texts()[0]);
        Assert.Equal("2", Player.Texts().Last());

        // Theme 1, level 2 loads as "2-3": the level name counts both from one.
        Tap(Level(1, 2));
        Engine.Run(2);
        Assert.Equal("game", Application.loadedLevelName);
        Assert.Contains("2-3", Player.Texts());
        Assert.False(MenuTransition.Covering);
    }

    [Fact]
    public void LevelMenuOpensOnNextThemeAfterLastLevel()
    {
        // Index 20 of theme 0 is played, then skipped from the pause menu; the level menu opens on
        // the next theme's page.
        Scenes.BootLevel(0, 20);
        Engine.Run(3);
        Tap(Object.FindObjectOfType<MenuButton>());
        Tap(Object.FindObjectOfType<SkipButton>());
        Engine.Run(1.5f);

        Assert.Equal("mainmenu", Application.loadedLevelName);
        Assert.Contains("LEVEL_MENU", Player.Menus());
        Assert.Equal("Mystic", Player.Texts()[0]);
    }

    [Theory]
    [InlineData(0, "drag 200 320 800 320", "Terrarium")]
    [InlineData(3, "drag 800 320 200 320", "Jungle")]
    public void SwipePastTheEndStaysOnPage(int theme, string swipe, string title)
    {
        Start();
        // Pages lie 1200 apart, so theme 3 starts at -3600. A drag towards the missing page,
        // left-to-right on the first or right-to-left on the last, must leave the page as it was.
        LevelMenu.startingOffset = -1200 * theme;
        Tap(Object.FindObjectOfType<StartButton>());
        new Player().Run(swipe);
        Engine.Run(1);

        Assert.Equal(title, Player.Texts()[0]);
        Assert.Equal("" + (theme + 1), Player.Texts().Last());
    }

    [Fact]
    public void DragOverLevelButtonDoesNotPressIt()
    {
        Start();
        Tap(Object.FindObjectOfType<StartButton>());
        Vector3 p = Level(0, 3).transform.position;
        Player player = new Player();
        // Press on the button, move 40 right and back onto it, then release: this must not load
        // the level.
        player.Run(At("press", p));
        player.Run(At("move", p + Vector3.right * 40));
        player.Run(At("move", p));
        player.Run("release");
        Engine.Run(1.5f);

        Assert.Equal("mainmenu", Application.loadedLevelName);
        Assert.Equal(new[] { "LEVEL_MENU" }, Player.Menus());
    }
}
