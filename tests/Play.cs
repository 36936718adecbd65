using System;
using System.Globalization;
using UnityEngine;
using Xunit;

/// <summary>What several test classes do the way a player would: start, let frames pass, tap things.</summary>
static class Play
{
    /// <summary>
    /// Boots the main menu (theme below 0) or a level (theme and level from 0), lets it start, taps
    /// the middle of the screen (past the title, or the level's overview) and lets it settle.
    /// </summary>
    public static Player Start(int theme = -1, int level = 0, string prefsFile = null)
    {
        if (theme < 0)
            Scenes.Boot("mainmenu", prefsFile);
        else
            Scenes.BootLevel(theme, level, prefsFile);
        Player player = new Player();
        Engine.Run(1.5f);
        player.Run("tap 480 320");
        Engine.Run(2);
        return player;
    }

    /// <summary>Steps frames until done holds or the seconds run out; tells whether it holds.</summary>
    public static bool StepUntil(Func<bool> done, float seconds)
    {
        for (int i = 0; i < seconds * 60 && !done(); i++)
            Engine.Step();
        return done();
    }

    /// <summary>The command at the screen position of a world point, e.g. "tap 480 320".</summary>
    public static string At(string command, Vector3 world)
    {
        Vector3 s = Player.ToScreen(world);
        return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", command, s.x, s.y);
    }

    /// <summary>Whether a world point is on the screen.</summary>
    public static bool OnScreen(Vector3 world)
    {
        Vector3 s = Player.ToScreen(world);
        return s.x >= 0 && s.x <= Screen.width && s.y >= 0 && s.y <= Screen.height;
    }

    /// <summary>Taps the middle of something at its place on screen, which it must be on, then lets time pass.</summary>
    public static void Tap(Component c, float wait = 1.5f)
    {
        Assert.True(OnScreen(c.transform.position));
        new Player().Run(At("tap", c.transform.position));
        Engine.Run(wait);
    }
}
