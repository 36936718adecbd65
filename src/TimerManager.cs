using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Makes timers and runs them from the Update of a hidden "TimerManager" object, which is made
/// again whenever a timer is created after it was destroyed.
/// </summary>
public class TimerManager : MonoBehaviour
{
    static TimerManager instance = null;

    static List<Timer> timers = new List<Timer>();

    /// <summary>
    /// A timer that calls back after a random time between min and max seconds.
    /// </summary>
    /// <param name="repeat">Keep calling back after the first time.</param>
    /// <param name="newTimeEachRepeat">Pick a new random time for every repeat.</param>
    public static Timer Create(Timer.Callback callback, float min, float max, bool repeat, bool newTimeEachRepeat)
    {
        Timer timer = new Timer(callback, min, max, repeat, newTimeEachRepeat);
        timers.Add(timer);

        if (instance == null)
        {
            GameObject go = new GameObject("TimerManager");
            instance = go.AddComponent<TimerManager>();
            DontDestroyOnLoad(go);
        }

        return timer;
    }

    void Update()
    {
        float dt = Time.deltaTime;

        foreach (Timer timer in timers.ToArray())
        {
            if (!timer.Tick(dt))
                timers.Remove(timer);
        }
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }
}
