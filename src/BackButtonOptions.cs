using UnityEngine;

/// <summary>
/// Back button of the options, credits and level menus: slides back to the main menu.
/// </summary>
public class BackButtonOptions : HudElement
{
    protected override void Awake()
    {
        text = "Back";
        base.Awake();
    }

    public override void MouseReleased()
    {
        base.MouseReleased();

        HudManager.SetActiveMenu(HudManager.GameMenus.MAIN_MENU, typeof(MainMenu), -1);
    }
}
