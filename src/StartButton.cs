using UnityEngine;

/// <summary>
/// Main menu button that opens the level menu.
/// </summary>
public class StartButton : HudElement
{
    protected override void Awake()
    {
        text = "Start";
        base.Awake();
    }

    public override void MouseReleased()
    {
        base.MouseReleased();

        HudManager.SetActiveMenu(HudManager.GameMenus.LEVEL_MENU, typeof(LevelMenu), 1);
    }
}
