using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Pauses and resumes everything that registered itself as IPausable (the lizard registers in
/// Start and unregisters when destroyed). The in-game options menu pauses when it slides in and
/// resumes once it has slid out.
/// </summary>
public static class PauseManager
{
    static List<IPausable> pausables = new List<IPausable>();

    public static void Register(IPausable pausable)
    {
        if (pausable != null && !pausables.Contains(pausable))
            pausables.Add(pausable);
    }

    public static void Unregister(IPausable pausable)
    {
        pausables.Remove(pausable);
    }

    public static void Pause()
    {
        foreach (IPausable p in Living())
            p.OnPause();
    }

    public static void Resume()
    {
        foreach (IPausable p in Living())
            p.OnResume();
    }

    /// <summary>
    /// A copy of the list without destroyed objects, so callbacks may register or unregister.
    /// </summary>
    static List<IPausable> Living()
    {
        pausables.RemoveAll(p => p is Object && (Object)p == null);
        return new List<IPausable>(pausables);
    }
}
