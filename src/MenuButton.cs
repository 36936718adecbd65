using UnityEngine;

/// <summary>
/// In-game button (top left) that opens the pause menu.
/// </summary>
public class MenuButton : ScreenButton
{
    protected override void Awake()
    {
        text = "Menu";
        base.Awake();
    }

    public override void MouseReleased()
    {
        base.MouseReleased();

        HudManager.SetActiveMenu(HudManager.GameMenus.OPTIONS_MENU_IN_GAME, typeof(OptionsMenuInGame), 1);
    }
}
