using UnityEngine;

/// <summary>
/// Pause menu button that leaves the level for the main menu.
/// </summary>
public class QuitButton : HudElement
{
    protected override void Awake()
    {
        text = "Quit";
        base.Awake();
    }

    public override void MouseReleased()
    {
        base.MouseReleased();

        HudManager.firstMenu = typeof(MainMenu);

        MenuTransition.Instance.CloseAndLoad("mainmenu");
    }
}
