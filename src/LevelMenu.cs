using System;
using System.Collections.Generic;

using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Level select: one page per theme (four), each with the theme's name, 21 level buttons in three
/// rows of seven and a back button. It opens on the page that startingOffset (with pageOffset)
/// gives: 0 for the first theme, -1200 for the second, and so on.
/// </summary>
public class LevelMenu : Menu
{
    /// <summary>
    /// Horizontal offset of the first page shown: -1200 per theme (one ScreenWidth a page).
    /// </summary>
    public static int startingOffset = 0;

    const int THEMES = 4;
    const int LEVELS = 21;
    const int COLUMNS = 7;

    static readonly string[] themeNames = { "Terrarium", "Mystic", "Desert", "Jungle" };

    public float columnSpacing = 150;
    public float rowSpacing = 150;

    Vector3 backButtonPosition = new Vector3(-460, -300, -50);

    private Object menuButtonPrefab;

    bool built = false;

    void Start()
    {
        Build();
    }

    public override void MoveIn(int dir)
    {
        // HudManager may move a new menu in before its Start, so the pages are made here first.
        Build();

        base.MoveIn(dir);
    }

    void Build()
    {
        if (built)
            return;
        built = true;

        // startingOffset and pageOffset are set together; the page comes from the offset, kept
        // within the four themes (after the very last level the loader's theme runs past them).
        PAGE_COUNT = THEMES;
        page = Mathf.Clamp(Mathf.RoundToInt(-startingOffset / 1200f), 0, THEMES - 1);
        pageOffset = page;
        pageCenter = transform.position - Vector3.right * ScreenWidth * page;

        menuButtonPrefab = Resources.Load("Prefabs/HUD/GreenButton");
        SpawnMenuPages();
    }

    protected override void SpawnMenuPages()
    {
        // Page dots and the page number.
        base.SpawnMenuPages();

        for (int t = 0; t < THEMES; t++)
        {
            List<GameObject> pageObjects = new List<GameObject>();

            pageObjects.Add(MakeTitle(t));

            for (int l = 0; l < LEVELS; l++)
            {
                GameObject levelButton = MakeButton(typeof(LevelButton));

                int column = l % COLUMNS;
                int row = l / COLUMNS;

                levelButton.GetComponent<LevelButton>().SetLevel(t, l);
                levelButton.transform.localPosition = new Vector3(ScreenWidth * t + (column - (COLUMNS - 1) * 0.5f) * columnSpacing, 170 - row * rowSpacing, 0);
                FitButton(levelButton, columnSpacing - 20, rowSpacing - 40);

                levelButton.GetComponent<HudElement>().depth = -50;
                levelButton.SetActiveRecursively(false);
                pageObjects.Add(levelButton);
            }

            GameObject backButton = MakeButton(typeof(BackButtonOptions));
            backButton.transform.localPosition = backButtonPosition + Vector3.right * ScreenWidth * t;
            FitButton(backButton, 240, 100);
            backButton.GetComponent<HudElement>().depth = backButtonPosition.z;
            backButton.SetActiveRecursively(false);
            pageObjects.Add(backButton);

            menuButtons.Add(pageObjects.ToArray());
        }
    }

    GameObject MakeButton(Type type)
    {
        GameObject button = Instantiate(menuButtonPrefab, transform.position, Quaternion.identity) as GameObject;
        button.layer = gameObject.layer;
        button.transform.parent = transform;
        button.AddComponent(type);
        return button;
    }

    /// <summary>
    /// Scales a button down so its sprite fits in width by height.
    /// </summary>
    void FitButton(GameObject button, float width, float height)
    {
        Sprite sprite = button.GetComponent<Sprite>();
        float scale = 1;
        if (sprite != null && sprite.width > width)
            scale = width / sprite.width;
        if (sprite != null && sprite.height * scale > height)
            scale = height / sprite.height;
        button.transform.localScale = Vector3.one * scale;
    }

    GameObject MakeTitle(int theme)
    {
        TextSprite title = TextSprite.Make(transform, new Vector3(ScreenWidth * theme, 300, -50));
        title.Text = themeNames[theme];
        title.Init();

        title.gameObject.SetActiveRecursively(false);
        return title.gameObject;
    }
}
