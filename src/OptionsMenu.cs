/*
 * Builds the options menu: one page of music, sound-effects and back buttons, made in Start from
 * the green button prefab. Menu handles sliding, display and input. Each button is placed at HUD
 * depth -50 and starts hidden until the base class activates it on a slide-in.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Object = UnityEngine.Object;

public class OptionsMenu : Menu
{
    private Object menuButtonPrefab;
    GameObject backButton;
    List<Type[]> menu = new List<Type[]>();
    Type[] page1 = new Type[]
    {
        typeof(MusicButton),
        typeof(SFXButton),
        typeof(BackButtonOptions),
    };

    public Object backButtonPrefab;

    Vector3 backButtonPosition = new Vector3(-399, -325, -50);


    // Use this for initialization
    void Start()
    {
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

    /// <summary>
    /// y is -h/2 + 0.5 × count × spacing - spacing × j + 50. With 3 buttons and spacing 140 that is
    /// 260 - h/2, 120 - h/2 and -20 - h/2. x adds ScreenWidth per page.
    /// </summary>
    protected override void SpawnMenuPages()
    {
        for (int i = 0; i < menu.Count; i++)
        {
            GameObject[] temp = new GameObject[menu[i].Length];
            for (int j = 0; j < menu[i].Length; j++)
            {
                GameObject menuButton = Instantiate(menuButtonPrefab, transform.position, Quaternion.identity) as GameObject;

                menuButton.transform.parent = transform;

                menuButton.AddComponent(menu[i][j]);

                Sprite menuButtonSprite = menuButton.GetComponent<Sprite>();

                menuButton.transform.localPosition = new Vector3(ScreenWidth * i, -menuButtonSprite.height * 0.5f + 0.5f * menu[i].Length * spacing - spacing * j + 50, 0);

                menuButton.GetComponent<HudElement>().depth = -50;
                menuButton.SetActiveRecursively(false);

                temp[j] = menuButton;
            }

            menuButtons.Add(temp);
        }
    }
}
