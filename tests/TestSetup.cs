using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each boot in a test starts as a launch of the game: the engine's reset also puts back the
/// game's statics that a launch starts with (the example boots once and needs none of this).
/// </summary>
static class TestSetup
{
    [ModuleInitializer]
    internal static void Init()
    {
        Engine.OnReset += Launch;
    }

    static void Launch()
    {
        MainMenu.firstBoot = true;
        MainMenu.introShowing = true;
        MainMenu.ShowRatingAfterGame = false;
        typeof(MainMenu).GetField("authenticatedPlayed", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        RateOurGame.ShowingRateScreen = false;
        HudManager.firstMenu = typeof(MainMenu);
        LevelMenu.startingOffset = 0;
        AudioManager.sfxActive = -1;
        typeof(AudioManager).GetField("totalTime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0f);
    }
}
