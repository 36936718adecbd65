using UnityEngine;

/// <summary>
/// Main menu button that opens the credits page.
/// </summary>
public class CreditsButton : HudElement
{
    protected override void Awake()
    {
        text = "Credits";
        base.Awake();
    }

    public override void MouseReleased()
    {
        base.MouseReleased();

        HudManager.SetActiveMenu(HudManager.GameMenus.CREDITS_MENU, typeof(CreditsMenu), 1);
    }
}
