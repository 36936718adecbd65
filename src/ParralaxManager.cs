using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Keeps the level's parallax layers in step with the main camera. The camera calls UpdateParralax
/// each time it has moved.
/// </summary>
public static class ParralaxManager
{
    static List<Parralax> layers = new List<Parralax>();

    public static void Register(Parralax layer)
    {
        if (!layers.Contains(layer))
            layers.Add(layer);
    }

    public static void Unregister(Parralax layer)
    {
        layers.Remove(layer);
    }

    public static void UpdateParralax()
    {
        Camera cam = Camera.main;
        if (cam == null)
            return;

        layers.RemoveAll(l => l == null);

        Vector3 camPos = cam.transform.position;

        foreach (Parralax layer in layers)
        {
            if (layer.gameObject.active)
                layer.Follow(camPos);
        }
    }
}
