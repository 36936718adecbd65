using UnityEngine;

/// <summary>
/// Main menu button that opens the options menu.
/// </summary>
public class OptionsButton : HudElement
{
    protected override void Awake()
    {
        text = "Options";
        base.Awake();
    }

    public override void MouseReleased()
    {
        base.MouseReleased();

        HudManager.SetActiveMenu(HudManager.GameMenus.OPTIONS_MENU, typeof(OptionsMenu), 1);
    }
}
