using System;
using System.Globalization;
using UnityEngine;
using Xunit;

/// <summary>What several test classes do the way a player would: let frames pass, tap things.</summary>
static class Play
{
    /// <summary>Steps frames until done holds or the seconds run out; tells whether it holds.</summary>
    public static bool StepUntil(Func<bool> done, float seconds)
    {
        for (int i = 0; i < seconds * 60 && !done(); i++)
            Engine.Step();
        return done();
    }

    /// <summary>Where something is on the screen, which it must be on.</summary>
    public static Vector3 OnScreen(Component c)
    {
        Vector3 p = Player.ToScreen(c.transform.position);
        Assert.InRange(p.x, 0, Screen.width);
        Assert.InRange(p.y, 0, Screen.height);
        return p;
    }

    /// <summary>Taps the middle of something at its place on screen, then lets time pass.</summary>
    public static void Tap(Component c, float wait = 1.5f)
    {
        Vector3 p = OnScreen(c);
        new Player().Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", p.x, p.y));
        Engine.Run(wait);
    }
}
