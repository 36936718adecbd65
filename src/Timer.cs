using UnityEngine;

/// <summary>
/// Calls its callback after a random time between min and max seconds, once or repeating. Made
/// and driven by TimerManager. A timer whose callback belongs to a destroyed object stops.
/// </summary>
public class Timer
{
    public delegate void Callback();

    Callback callback;
    float minTime, maxTime;
    bool repeat;
    bool newTimeEachRepeat;

    float interval;
    float remaining;
    bool running = true;

    /// <param name="repeat">Keep calling back after the first time.</param>
    /// <param name="newTimeEachRepeat">Pick a new random time for every repeat instead of
    /// reusing the first one.</param>
    public Timer(Callback callback, float minTime, float maxTime, bool repeat, bool newTimeEachRepeat)
    {
        this.callback = callback;
        this.minTime = Mathf.Min(minTime, maxTime);
        this.maxTime = Mathf.Max(minTime, maxTime);
        this.repeat = repeat;
        this.newTimeEachRepeat = newTimeEachRepeat;

        interval = RandomTime();
        remaining = interval;
    }

    float RandomTime()
    {
        return Random.Range(minTime, maxTime);
    }

    bool TargetGone()
    {
        Object target = callback.Target as Object;
        return !ReferenceEquals(target, null) && target == null;
    }

    /// <summary>
    /// Advances the timer by dt seconds and calls back when it runs out. Returns false once the
    /// timer is done.
    /// </summary>
    internal bool Tick(float dt)
    {
        if (!running || callback == null || TargetGone())
        {
            running = false;
            return false;
        }

        remaining -= dt;
        if (remaining > 0)
            return true;

        if (!repeat)
            running = false;
        else
        {
            if (newTimeEachRepeat)
                interval = RandomTime();
            remaining += interval;
            if (remaining <= 0)
                remaining = interval;
        }

        callback();

        return running;
    }
}
