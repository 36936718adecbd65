/*
 * Implements the in-game pause menu with four buttons. MoveIn pauses the game through
 * PauseManager, and the game resumes only after the slide-out finishes. While the menu is open the
 * music fades down at one volume unit per second, and while it slides out it fades back up, unless
 * audioOverride is set. The static Paused property reports the open or closing state of the most
 * recently constructed instance.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Object = UnityEngine.Object;

public class OptionsMenuInGame : Menu
{
    private Object menuButtonPrefab;
    List<Type[]> menu = new List<Type[]>();
    Type[] page1 = new Type[]
    {
        typeof(ContinueButton),
        typeof(SkipButton),
        typeof(LevelSelectButton),
        typeof(QuitButton),
    };

    static OptionsMenuInGame instance = null;
    /// <summary>
    /// Each new instance replaces the static reference that Paused reads.
    /// </summary>
    public OptionsMenuInGame()
    {
        instance = this;
    }

    public static bool Paused
    {
        get
        {
            // A missing or destroyed instance tests false, so Paused is false.
            if (instance)
                return instance.menuActive || instance.movingOut;
            return false;
        }
    }

    public static bool audioOverride;

    // Use this for initialization
    void Start()
    {
        // Reset on every scene start, so the fade is active by default.
        audioOverride = false;

        // The pages are left-to-right
        menu.Add(page1);

        pageCenter = transform.position;

        PAGE_COUNT = menu.Count;

        menuButtonPrefab = Resources.Load("Prefabs/HUD/GreenButton");
        SpawnMenuPages();
    }

    void OnDestroy()
    {
        menuButtonPrefab = new Object();
        menuButtonPrefab = null;
    }

    protected override void SpawnMenuPages()
    {
        for (int i = 0; i < menu.Count; i++)
        {
            GameObject[] temp = new GameObject[menu[i].Length];
            for (int j = 0; j < menu[i].Length; j++)
            {
                GameObject menuButton = Instantiate(menuButtonPrefab, transform.position, Quaternion.identity) as GameObject;

                // Buttons take this menu's layer.
                menuButton.layer = gameObject.layer;

                menuButton.transform.parent = transform;

                menuButton.AddComponent(menu[i][j]);

                Sprite menuButtonSprite = menuButton.GetComponent<Sprite>();

                menuButton.transform.localPosition = new Vector3(ScreenWidth * i, -menuButtonSprite.height * 0.5f + 0.5f * menu[i].Length * spacing - spacing * j, 0);

                menuButton.GetComponent<HudElement>().depth = -50;

                // Text is initialised only for buttons that have text set.
                if (menuButton.GetComponent<HudElement>().text != string.Empty)
                    menuButton.GetComponent<HudElement>().InitializeText();

                menuButton.SetActiveRecursively(false);

                temp[j] = menuButton;
            }

            menuButtons.Add(temp);
        }
    }
    
    public override void MoveIn(int dir)
    {
        PauseManager.Pause();

        base.MoveIn(dir);
    }

    
    protected override void DoneMoving()
    {
        // Still true here because the base class clears movingOut only after DoneMoving. Volume is
        // restored exactly, in case the fade fell short.
        if (movingOut)
        {
            movingOut = false;

            if (music)
                music.volume = startVol;

            PauseManager.Resume();
        }

        base.DoneMoving();
    }


    AudioSource music;

    Object[] everything;

    float vol, startVol;
    protected override void LateUpdateFunction()
    {

        if (!audioOverride)
        {
            if (menuActive)
            {
                // The music source and its starting volume are captured the first time the menu is
                // active. startVol is the level later restored.
                if (music == null && GameObject.Find("Music"))
                {
                    music = GameObject.Find("Music").audio;
                    vol = music.audio.volume;
                    startVol = music.audio.volume;
                }

                // Lowers the volume by 1 per second. Starting at 0.8, it reaches 0 in about 0.8 s.
                if (vol > 0)
                    vol -= Time.deltaTime;

                if (music)
                    music.volume = vol;
            }
            else if (movingOut)
            {
                if (vol < startVol)
                    vol += Time.deltaTime;

                if (music != null)
                    music.volume = vol;
            }
        }

        // Scales with the camera and follows it, as the other menus do.
        base.LateUpdateFunction();
    }
}
