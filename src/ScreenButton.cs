using UnityEngine;

/// <summary>
/// A HUD button that stays at a fixed point of the screen in front of the main camera and keeps
/// its screen size while the camera zooms (scale 1 at orthographic size 384, like the menus).
/// It is ignored while a menu is up or the game is paused.
/// </summary>
public class ScreenButton : HudElement
{
    /// <summary>
    /// Where the button sits, as a fraction of the screen's width and height from the bottom left.
    /// </summary>
    public Vector2 screenAnchor = new Vector2(0.08f, 0.92f);

    /// <summary>
    /// Distance in front of the camera.
    /// </summary>
    public float distance = 40;

    /// <summary>
    /// Size of the button relative to its prefab.
    /// </summary>
    public float size = 0.5f;

    Vector3 baseScale;

    protected override void Awake()
    {
        base.Awake();
        baseScale = transform.localScale;
    }

    protected override bool Usable()
    {
        return base.Usable() && !HudManager.MenuActive && !OptionsMenuInGame.Paused;
    }

    protected override void LateUpdate()
    {
        Camera cam = Camera.main;
        if (cam != null)
        {
            Vector3 screenPoint = new Vector3(screenAnchor.x * Screen.width, screenAnchor.y * Screen.height, distance);
            transform.position = cam.ScreenToWorldPoint(screenPoint);
            transform.localScale = baseScale * size * (cam.orthographicSize / 384f);
        }

        base.LateUpdate();
    }
}
