using UnityEngine;

/// <summary>
/// Score screen button that goes on to the next level (after a theme's last level, to the level
/// menu on the next theme).
/// </summary>
public class NextLevelButton : HudElement
{
    protected override void Awake()
    {
        text = "Next";
        base.Awake();
    }

    public override void MouseReleased()
    {
        base.MouseReleased();

        LevelLoader.NextLevel();
    }
}
