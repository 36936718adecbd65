using UnityEngine;

/// <summary>
/// Pause menu button: slides the pause menu out; the game resumes once it has left.
/// </summary>
public class ContinueButton : HudElement
{
    protected override void Awake()
    {
        text = "Continue";
        base.Awake();
    }

    public override void MouseReleased()
    {
        base.MouseReleased();

        HudManager.CloseMenu(-1);
    }
}
