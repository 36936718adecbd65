using UnityEngine;

/// <summary>
/// In-game button (top left) that opens the pause menu. Ignored while a menu is up.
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
        if (HudManager.MenuActive || OptionsMenuInGame.Paused)
            return;

        base.MouseReleased();

        HudManager.SetActiveMenu(HudManager.GameMenus.OPTIONS_MENU_IN_GAME, typeof(OptionsMenuInGame), 1);
    }
}
