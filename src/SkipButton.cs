using UnityEngine;

/// <summary>
/// Pause menu button that skips to the next level. The music object stays for the next level, so
/// the pause menu stops fading it and its volume is set back to what it was when the level
/// started.
/// </summary>
public class SkipButton : HudElement
{
    float musicVolume = -1;

    protected override void Awake()
    {
        text = "Skip";
        base.Awake();

        // The pause menu makes its buttons at the start of the level, before any fade.
        GameObject music = GameObject.Find("Music");
        if (music != null && music.audio != null)
            musicVolume = music.audio.volume;
    }

    public override void MouseReleased()
    {
        base.MouseReleased();

        // The pause menu leaves the music alone from now on; the next level's menu clears this.
        OptionsMenuInGame.audioOverride = true;

        GameObject music = GameObject.Find("Music");
        if (music != null && music.audio != null && musicVolume >= 0)
            music.audio.volume = musicVolume;

        LevelLoader.NextLevel();
    }
}
