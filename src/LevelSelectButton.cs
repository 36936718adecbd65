using UnityEngine;

/// <summary>
/// Pause menu button that goes back to the level menu, on the page of the theme being played.
/// </summary>
public class LevelSelectButton : HudElement
{
    protected override void Awake()
    {
        text = "Level select";
        base.Awake();
    }

    public override void MouseReleased()
    {
        base.MouseReleased();

        LevelMenu.startingOffset = -1200 * LevelLoader.currentTheme;
        Menu.pageOffset = LevelLoader.currentTheme;
        HudManager.firstMenu = typeof(LevelMenu);

        MenuTransition.Instance.CloseAndLoad("mainmenu");
    }
}
