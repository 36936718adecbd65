using UnityEngine;

/// <summary>
/// In-game button (top right) that restarts the level.
/// </summary>
public class ResetButton : ScreenButton
{
    public ResetButton()
    {
        screenAnchor = new Vector2(0.92f, 0.92f);
    }

    protected override void Awake()
    {
        text = "Restart";
        base.Awake();
    }

    public override void MouseReleased()
    {
        base.MouseReleased();

        LevelLoader.Reset();
    }
}
