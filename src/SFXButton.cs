using UnityEngine;

/// <summary>
/// Options button that turns the sound effects on or off through AudioManager.Active, which keeps
/// the choice in the "SFX" preference.
/// </summary>
public class SFXButton : HudElement
{
    static string Label(bool on)
    {
        return on ? "Sound on" : "Sound off";
    }

    protected override void Awake()
    {
        text = Label(AudioManager.Active);
        base.Awake();
    }

    public override void MouseReleased()
    {
        base.MouseReleased();

        AudioManager.Active = !AudioManager.Active;

        SetText(Label(AudioManager.Active));
    }
}
