using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Plays the phone's part: runs one input command as frames of game time (60 a second) and tells
/// in one line what a player would see and hear. Screen coordinates are pixels, (0,0) bottom-left.
/// Commands: press X Y, move X Y, release, tap X Y, drag X1 Y1 X2 Y2, wait SECONDS, key NAME,
/// scroll AMOUNT, pinch FROM TO (finger spacing in pixels about the screen centre), print.
/// </summary>
public class Player
{
    /// <summary>Frames a finger stays down (and then up) in a tap.</summary>
    public const int TapFrames = 3;

    /// <summary>Frames the finger takes to move in a drag or a pinch.</summary>
    public const int MoveFrames = 12;

    Vector3 mouse = new Vector3(480, 320, 0);

    /// <summary>Set once a status line reports that the game quit.</summary>
    public bool Quit { get; private set; }

    /// <summary>Runs one command and returns "command -> status" (print returns where things are).</summary>
    public string Run(string command)
    {
        string[] a = command.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0)
            return "";
        try
        {
            switch (a[0].ToLowerInvariant())
            {
                case "press":
                case "move":
                    Finger(At(a, 1), true, 1);
                    break;
                case "release":
                    Finger(mouse, false, 1);
                    break;
                case "tap":
                    Finger(At(a, 1), true, TapFrames);
                    Finger(mouse, false, TapFrames);
                    break;
                case "drag":
                    Vector3 from = At(a, 1), to = At(a, 3);
                    Finger(from, true, 1);
                    for (int i = 1; i <= MoveFrames; i++)
                        Finger(Vector3.Lerp(from, to, (float)i / MoveFrames), true, 1);
                    Finger(to, false, TapFrames);
                    break;
                case "wait":
                    Engine.Run(Num(a[1]));
                    break;
                case "key":
                    KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), a[1], true);
                    Engine.SetKey(key, true);
                    Engine.Step();
                    Engine.SetKey(key, false);
                    Engine.Step();
                    break;
                case "scroll":
                    Engine.SetScroll(Num(a[1]));
                    Engine.Step();
                    break;
                case "pinch":
                    Vector2 c = new Vector2(Screen.width / 2f, Screen.height / 2f);
                    for (int i = 0; i <= MoveFrames; i++)
                    {
                        float half = Mathf.Lerp(Num(a[1]), Num(a[2]), (float)i / MoveFrames) / 2;
                        Engine.SetTouches(c - Vector2.right * half, c + Vector2.right * half);
                        Engine.Step();
                    }
                    Engine.SetTouches();
                    Engine.Step();
                    break;
                case "print":
                    return command + " -> " + Where();
                default:
                    return command + " -> unknown command";
            }
        }
        catch (Exception e)
        {
            return command + " -> error " + e.GetType().Name + ": " + e.Message + " | " + Status();
        }
        return command + " -> " + Status();
    }

    void Finger(Vector3 pos, bool down, int frames)
    {
        mouse = pos;
        Engine.SetMouse(pos, down);
        for (int i = 0; i < frames; i++)
            Engine.Step();
    }

    static float Num(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    static Vector3 At(string[] a, int i)
    {
        return new Vector3(Num(a[i]), Num(a[i + 1]), 0);
    }

    /// <summary>
    /// One line: scene | menu on screen | visible texts | lizard state, position and colour |
    /// music on or off | camera position and size | sounds, URLs and other events since the last
    /// status (then cleared) | script errors since the last status.
    /// </summary>
    public string Status()
    {
        List<string> parts = new List<string>();
        parts.Add(Application.loadedLevelName);
        List<string> menus = Menus(), texts = Texts();
        parts.Add("menu " + (menus.Count > 0 ? string.Join(",", menus) : "-"));
        parts.Add("texts " + (texts.Count > 0 ? string.Join("|", texts) : "-"));
        Swing lizard = Object.FindObjectOfType(typeof(Swing)) as Swing;
        if (lizard)
            parts.Add("lizard " + lizard.GetState + " " + Pos(lizard.transform.position) + " " + Colour(lizard));
        GameObject music = GameObject.Find("Music");
        parts.Add("music " + (music && music.audio && music.audio.isPlaying && music.audio.volume > 0 ? "on" : "off"));
        Camera cam = Camera.main;
        if (cam)
            parts.Add("camera " + Pos(cam.transform.position) + " size " + Mathf.RoundToInt(cam.orthographicSize));
        if (Engine.Events.Count > 0)
            parts.Add(string.Join(", ", Engine.Events));
        if (Engine.Events.Contains("quit"))
            Quit = true;
        Engine.Events.Clear();
        if (errorsSeen > Engine.Errors.Count)
            errorsSeen = 0;
        if (Engine.Errors.Count > errorsSeen)
            parts.Add("errors " + (Engine.Errors.Count - errorsSeen) + ": " + Engine.Errors[errorsSeen].Split('\n')[0]);
        errorsSeen = Engine.Errors.Count;
        return string.Join(" | ", parts);
    }

    int errorsSeen;

    /// <summary>
    /// What covers the screen: the title, the menu that the HUD has on screen, the rate screen and
    /// the transition cover.
    /// </summary>
    public static List<string> Menus()
    {
        List<string> menus = new List<string>();
        MainMenu main = Object.FindObjectOfType(typeof(MainMenu)) as MainMenu;
        if (main && main.Title && main.Title.active)
            menus.Add("TITLE");
        if (HudManager.CurrentMenu != HudManager.GameMenus.NONE)
            menus.Add(HudManager.CurrentMenu.ToString());
        if (RateOurGame.ShowingRateScreen)
            menus.Add("RATE_SCREEN");
        if (MenuTransition.Covering)
            menus.Add("TRANSITION");
        return menus;
    }

    /// <summary>
    /// Text of every visible TextSprite on screen, top to bottom, then left to right; each on one
    /// line (line breaks read as spaces).
    /// </summary>
    public static List<string> Texts()
    {
        return Object.FindObjectsOfType(typeof(TextSprite)).Cast<TextSprite>()
            .Where(t => t.Visible && OnScreen(t.transform.position))
            .OrderBy(t => -Mathf.Round(t.transform.position.y)).ThenBy(t => t.transform.position.x)
            .Select(t => t.Text.Replace('\n', ' ')).ToList();
    }

    /// <summary>The lizard's colour.</summary>
    public static string Colour(Swing lizard)
    {
        Chameleon cham = lizard.GetComponent<Chameleon>();
        return cham ? cham.currentColor.ToString() : "-";
    }

    /// <summary>Screen position in pixels of a world point, through the main camera.</summary>
    public static Vector3 ToScreen(Vector3 world)
    {
        Camera cam = Camera.main;
        if (!cam)
            return world;
        float unitsPerPixel = cam.orthographicSize / (Screen.height / 2f);
        Vector3 d = (world - cam.transform.position) / unitsPerPixel;
        return new Vector3(d.x + Screen.width / 2f, d.y + Screen.height / 2f, 0);
    }

    static bool OnScreen(Vector3 world)
    {
        Vector3 s = ToScreen(world);
        return s.x >= 0 && s.x <= Screen.width && s.y >= 0 && s.y <= Screen.height;
    }

    /// <summary>
    /// Where things are on screen, in pixels: buttons, the lizard, the cursors that show, flowers
    /// (where drawn, open or closed), paint, stars, the bug and the tops of the ground blocks; the
    /// score screen's stars and new-highscore mark; the sky's material; then the debug overlay's
    /// labels.
    /// </summary>
    public string Where()
    {
        List<string> seen = new List<string>();
        foreach (HudElement e in Object.FindObjectsOfType(typeof(HudElement)))
            Add(seen, e.GetType().Name + (string.IsNullOrEmpty(e.text) ? "" : " '" + e.text + "'"), e.transform.position);
        foreach (Swing s in Object.FindObjectsOfType(typeof(Swing)))
            Add(seen, "lizard", s.transform.position);
        foreach (ChamCursor c in Object.FindObjectsOfType(typeof(ChamCursor)))
        {
            Cursor(seen, "tongue", c.TongueObject);
            Cursor(seen, "can't shoot", c.NoAction);
            Cursor(seen, "walk", c.Walk);
            Cursor(seen, "launch", c.Launch);
        }
        foreach (Swing s in Object.FindObjectsOfType(typeof(Swing)))
            Cursor(seen, "walk", s.WalkCursor);
        foreach (AnchorPoint p in Object.FindObjectsOfType(typeof(AnchorPoint)))
            Add(seen, "flower " + p.type + " " + p.color + (p.open ? " open" : " closed"), p.FlowerPos);
        foreach (Paint p in Object.FindObjectsOfType(typeof(Paint)))
            Add(seen, "paint " + p.PaintColor, p.transform.position);
        foreach (Star s in Object.FindObjectsOfType(typeof(Star)))
            Add(seen, "star", s.transform.position);
        foreach (BugSpawn b in Object.FindObjectsOfType(typeof(BugSpawn)))
            Add(seen, "bug", b.transform.position);
        foreach (ScoreScreen s in Object.FindObjectsOfType(typeof(ScoreScreen)))
        {
            foreach (GameObject star in new[] { s.star1, s.star2, s.star3 })
                if (star.active)
                    Add(seen, "score star", star.transform.position);
            if (s.newHighscore.active && s.newHighscore.renderer.enabled)
                Add(seen, "new highscore", s.newHighscore.transform.position);
        }
        foreach (GroundRect g in Object.FindObjectsOfType(typeof(GroundRect)))
            Add(seen, "ground " + g.color + " top", g.transform.position + Vector3.up * g.transform.localScale.y * 50);
        foreach (LoadSkyMaterial sky in Object.FindObjectsOfType(typeof(LoadSkyMaterial)))
            if (sky.renderer && sky.renderer.sharedMaterial)
                seen.Add("sky " + sky.renderer.sharedMaterial.name);
        if (Engine.Labels.Count > 0)
            seen.Add("overlay " + string.Join("; ", Engine.Labels));
        return seen.Count > 0 ? string.Join(", ", seen) : "nothing on screen";
    }

    static void Add(List<string> seen, string what, Vector3 world)
    {
        if (OnScreen(world))
            seen.Add(what + " " + Pos(ToScreen(world)));
    }

    /// <summary>A cursor that can be seen: active, its renderer on and not fully transparent.</summary>
    static void Cursor(List<string> seen, string kind, GameObject cursor)
    {
        if (cursor && cursor.active && cursor.renderer && cursor.renderer.enabled
            && (!cursor.renderer.sharedMaterial || cursor.renderer.sharedMaterial.color.a > 0))
            Add(seen, "cursor " + kind, cursor.transform.position);
    }

    static string Pos(Vector3 v)
    {
        return "(" + Mathf.RoundToInt(v.x) + "," + Mathf.RoundToInt(v.y) + ")";
    }
}
