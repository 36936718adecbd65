using System;
using System.Collections.Generic;

using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Static front of the HUD. It knows every registered menu, slides the menu on screen out and the
/// requested one in, and tells the game whether a menu is up. Its state lives on a "HudManager"
/// object that is created on first use and survives level loads.
/// </summary>
public class HudManager : MonoBehaviour
{
    /// <summary>
    /// One value per menu of the game. NONE means no menu is on screen.
    /// </summary>
    public enum GameMenus
    {
        NONE,
        MAIN_MENU,
        OPTIONS_MENU,
        CREDITS_MENU,
        LEVEL_MENU,
        OPTIONS_MENU_IN_GAME,
        SCORE_SCREEN
    }

    /// <summary>
    /// The menu that OpenFirstMenu brings in. The level loader sets it to LevelMenu after the last
    /// level of a theme, the pause menu's buttons pick LevelMenu or MainMenu.
    /// </summary>
    public static Type firstMenu = typeof(MainMenu);

    static HudManager instance = null;

    static List<Menu> menus = new List<Menu>();

    static Menu activeMenu = null;

    static GameMenus activeMenuType = GameMenus.NONE;

    static HudManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("HudManager");
                instance = go.AddComponent<HudManager>();
                DontDestroyOnLoad(go);
            }
            return instance;
        }
    }

    /// <summary>
    /// True while a menu that was moved in here is on screen (from its MoveIn until it is moved
    /// out or destroyed). The game ignores taps meanwhile.
    /// </summary>
    public static bool MenuActive
    {
        get { return activeMenu != null; }
    }

    /// <summary>
    /// The menu on screen, NONE when there is none.
    /// </summary>
    public static GameMenus CurrentMenu
    {
        get { return activeMenu != null ? activeMenuType : GameMenus.NONE; }
    }

    /// <summary>
    /// Frame time for HUD motion. The game never changes the time scale, so this is the frame's
    /// delta time.
    /// </summary>
    public static float DeltaTime
    {
        get { return Time.deltaTime; }
    }

    public static void RegisterMenu(Menu menu)
    {
        if (Instance && !menus.Contains(menu))
            menus.Add(menu);
    }

    public static void UnregisterMenu(Menu menu)
    {
        menus.Remove(menu);

        if ((object)activeMenu == (object)menu)
        {
            activeMenu = null;
            activeMenuType = GameMenus.NONE;
        }
    }

    /// <summary>
    /// Brings in firstMenu (MainMenu unless set otherwise), sliding in direction dir.
    /// </summary>
    public static void OpenFirstMenu(int dir)
    {
        Type type = firstMenu != null ? firstMenu : typeof(MainMenu);

        SetActiveMenu(MenuOfType(type), type, dir);
    }

    /// <summary>
    /// Moves the menu on screen out and the menu of the given type in, sliding forwards.
    /// </summary>
    public static void SetActiveMenu(GameMenus menu, Type type)
    {
        SetActiveMenu(menu, type, 1);
    }

    /// <summary>
    /// Moves the menu on screen out and the menu of the given type in. A registered menu of that
    /// type is reused; otherwise one is made on a new object named after the type. dir 1 slides
    /// left to right, -1 back the other way.
    /// </summary>
    public static void SetActiveMenu(GameMenus menu, Type type, int dir)
    {
        Menu next = FindMenu(type);

        if (next == null)
        {
            GameObject go = new GameObject(type.Name, type);
            next = go.GetComponent(type) as Menu;
        }

        if (activeMenu != null && activeMenu != next)
            activeMenu.MoveOut(dir);

        activeMenu = next;
        activeMenuType = menu;

        next.MoveIn(dir);
    }

    /// <summary>
    /// Moves the menu on screen out and leaves none in its place.
    /// </summary>
    public static void CloseMenu(int dir)
    {
        if (activeMenu != null)
            activeMenu.MoveOut(dir);

        activeMenu = null;
        activeMenuType = GameMenus.NONE;
    }

    /// <summary>
    /// The registered, living menu of exactly this type, or null.
    /// </summary>
    static Menu FindMenu(Type type)
    {
        Prune();

        foreach (Menu m in menus)
        {
            if (m.GetType() == type)
                return m;
        }
        return null;
    }

    static GameMenus MenuOfType(Type type)
    {
        if (type == typeof(MainMenu)) return GameMenus.MAIN_MENU;
        if (type == typeof(OptionsMenu)) return GameMenus.OPTIONS_MENU;
        if (type == typeof(CreditsMenu)) return GameMenus.CREDITS_MENU;
        if (type == typeof(LevelMenu)) return GameMenus.LEVEL_MENU;
        if (type == typeof(OptionsMenuInGame)) return GameMenus.OPTIONS_MENU_IN_GAME;
        if (type == typeof(ScoreScreen)) return GameMenus.SCORE_SCREEN;
        return GameMenus.NONE;
    }

    /// <summary>
    /// Drops menus that were destroyed without unregistering.
    /// </summary>
    static void Prune()
    {
        menus.RemoveAll(m => m == null);
    }
}
