using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The game's two scenes, built in code in place of the engine's scene files: "mainmenu" and the
/// level scene "game". Each holds only the objects that the scripts find by name or through a
/// field; everything else the scripts make themselves (the level loader reads the level file,
/// whose first line brings the camera).
/// </summary>
public static class Scenes
{
    static int pendingTheme = -1, pendingLevel;

    /// <summary>Registers the scene builders with the engine.</summary>
    public static void Register()
    {
        Engine.RegisterScene("mainmenu", MainMenuScene);
        Engine.RegisterScene("game", GameScene);
    }

    /// <summary>
    /// Starts as the game does at launch: resets the engine, registers the scenes, uses the
    /// preferences file (null: preferences in memory only) and loads the scene.
    /// </summary>
    public static void Boot(string scene = "mainmenu", string prefsFile = null)
    {
        Engine.Reset();
        Engine.PrefsFile = prefsFile;
        Register();
        Engine.LoadScene(scene);
    }

    /// <summary>
    /// Boots straight into a level (theme and level counted from 0), as if the player had come
    /// past the title: a return to the main menu skips it.
    /// </summary>
    public static void BootLevel(int theme, int level, string prefsFile = null)
    {
        pendingTheme = theme;
        pendingLevel = level;
        Boot("game", prefsFile);
        MainMenu.firstBoot = false;
        MainMenu.introShowing = false;
    }

    static void MainMenuScene()
    {
        GameObject cam = new GameObject("Main Camera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>().orthographicSize = 384;

        Shared();
        // The menu's music waits for the intro (or for MainMenu on a later visit) to start it.
        AudioSource music = new GameObject("Music").AddComponent<AudioSource>();
        music.clip = Resources.Load("music/GameMusic") as AudioClip;
        music.loop = true;

        GameObject tapToStart = Text("TapToStart", "tap to start", new Vector3(0, -250, 0));
        tapToStart.AddComponent<AlphaPulse>();

        GameObject menuObject = new GameObject("MainMenu");
        MainMenu menu = menuObject.AddComponent<MainMenu>();
        menu.Title = Art("Title", new Vector3(0, 120, 10), 700, 300, true);
        menu.TitleHD = Art("TitleHD", new Vector3(0, 120, 10), 700, 300, false);
        menu.TitleSmall = Art("TitleSmall", new Vector3(0, 300, 10), 350, 130, false);
        menu.GCButton = Art("GCButton", new Vector3(420, -280, 10), 90, 90, false);
        menu.FBButton = Art("FBButton", new Vector3(-520, -290, 10), 80, 80, false);
        menu.TWButton = Art("TWButton", new Vector3(-430, -290, 10), 80, 80, false);
        menu.FollowUs = Art("FollowUs", new Vector3(-475, -220, 10), 200, 50, false);
        menu.Privolix = Art("Logo", new Vector3(500, -300, 10), 160, 60, false);
        GameObject giftiz = Spawn("Prefabs/HUD/GiftizButton", "GiftizButton");
        giftiz.transform.position = new Vector3(520, 300, 10);
        giftiz.SetActiveRecursively(false);
        menu.giftizButton = giftiz;
    }

    static void GameScene()
    {
        Shared();

        GameObject load = new GameObject("Load");

        // The loader follows the camera, so the texts below it stay on screen; they also survive
        // the loader's clearing of the level between tries.
        GameObject tapToStart = Text("TapToStart", "tap to start", new Vector3(0, -150, 50));
        tapToStart.transform.parent = load.transform;
        tapToStart.AddComponent<AlphaPulse>();
        Text("LevelName", "", new Vector3(0, 160, 50)).transform.parent = load.transform;

        LevelLoader loader = load.AddComponent<LevelLoader>();
        loader.menuButton = Button("MenuButton", typeof(MenuButton));
        loader.resetButton = Button("ResetButton", typeof(ResetButton));

        if (pendingTheme >= 0)
        {
            loader.SetLevels(pendingTheme, pendingLevel);
            pendingTheme = -1;
        }
    }

    /// <summary>The objects that outlive scene loads, made by whichever scene comes first.</summary>
    static void Shared()
    {
        if (!RateOurGame.Singleton)
            new GameObject("RateOurGame").AddComponent<RateOurGame>();
        if (!Object.FindObjectOfType(typeof(Performance)))
            new GameObject("Performance").AddComponent<Performance>();
    }

    /// <summary>An instance of the prefab, renamed.</summary>
    static GameObject Spawn(string prefab, string name)
    {
        GameObject go = (GameObject)Object.Instantiate(Resources.Load(prefab));
        go.name = name;
        return go;
    }

    static GameObject Text(string name, string text, Vector3 position)
    {
        TextSprite sprite = TextSprite.Make(null, position);
        sprite.name = name;
        sprite.Text = text;
        sprite.Init();
        return sprite.gameObject;
    }

    static GameObject Button(string name, Type type)
    {
        GameObject go = Spawn("Prefabs/HUD/GreenButton", name);
        go.AddComponent(type);
        return go;
    }

    /// <summary>A still picture (placeholder art): a sprite of that size.</summary>
    static GameObject Art(string name, Vector3 position, float width, float height, bool active, params Type[] components)
    {
        GameObject go = new GameObject(name, components.Length > 0 ? components : new[] { typeof(Sprite) });
        go.transform.position = position;
        go.GetComponent<SpriteRoot>().SetSize(width, height);
        go.SetActiveRecursively(active);
        return go;
    }
}
