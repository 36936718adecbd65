using UnityEngine;

/// <summary>
/// Options button that turns the music on or off. The choice is kept in the "Music" preference
/// (0 = off, a missing key means on) and applied to the "Music" object's audio at once.
/// </summary>
public class MusicButton : HudElement
{
    static bool MusicOn
    {
        get { return !(PlayerPrefs.HasKey("Music") && PlayerPrefs.GetInt("Music") == 0); }
    }

    static string Label(bool on)
    {
        return on ? "Music on" : "Music off";
    }

    protected override void Awake()
    {
        text = Label(MusicOn);
        base.Awake();
    }

    public override void MouseReleased()
    {
        base.MouseReleased();

        bool on = !MusicOn;
        PlayerPrefs.SetInt("Music", on ? 1 : 0);

        GameObject music = GameObject.Find("Music");
        if (music != null && music.audio != null)
        {
            if (on)
                music.audio.Play();
            else
                music.audio.Stop();
        }

        SetText(Label(on));
    }
}
