// Stand-in for the Unity engine's Input, Touch, KeyCode, Time, Random and Debug classes, written
// for this game's scripts. Input state is set by the host through Engine.SetMouse and friends.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2 }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public float deltaTime;
        public int tapCount;
        public TouchPhase phase;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }

    public static class Input
    {
        static Vector3 s_mouse, s_prevMouse, s_mouseFramePos;
        static readonly bool[] s_mouseState = new bool[3];
        static readonly bool[] s_mouseFrame = new bool[3], s_mousePrev = new bool[3];
        static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_keysFrame = new HashSet<KeyCode>(), s_keysPrev = new HashSet<KeyCode>();
        static readonly Dictionary<string, bool> s_buttons = new Dictionary<string, bool>();
        static Dictionary<string, bool> s_buttonsFrame = new Dictionary<string, bool>(), s_buttonsPrev = new Dictionary<string, bool>();
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        static float s_scroll, s_scrollFrame;
        static Vector2[] s_touchPositions;          // set by the host for multi-touch; null = driven by the mouse
        static Touch[] s_touches = new Touch[0];
        static Vector3 s_acceleration;

        internal static void ResetAll()
        {
            s_mouse = s_prevMouse = s_mouseFramePos = Vector3.zero;
            for (int i = 0; i < 3; i++) s_mouseState[i] = s_mouseFrame[i] = s_mousePrev[i] = false;
            s_keys.Clear(); s_keysFrame = new HashSet<KeyCode>(); s_keysPrev = new HashSet<KeyCode>();
            s_buttons.Clear(); s_buttonsFrame = new Dictionary<string, bool>(); s_buttonsPrev = new Dictionary<string, bool>();
            s_axes.Clear(); s_scroll = s_scrollFrame = 0f;
            s_touchPositions = null; s_touches = new Touch[0];
            s_acceleration = Vector3.zero;
        }

        // host setters (through Engine)
        internal static void SetMouse(Vector3 pos, bool down) { s_mouse = pos; s_mouseState[0] = down; }
        internal static void SetScroll(float v) { s_scroll = v; }
        internal static void SetKey(KeyCode k, bool down) { if (down) s_keys.Add(k); else s_keys.Remove(k); }
        internal static void SetTouches(Vector2[] positions) { s_touchPositions = positions == null || positions.Length == 0 ? null : (Vector2[])positions.Clone(); }

        // The frame's input is fixed when it starts; queries between frames see the last frame's.
        internal static void BeginFrame()
        {
            for (int i = 0; i < 3; i++) { s_mousePrev[i] = s_mouseFrame[i]; s_mouseFrame[i] = s_mouseState[i]; }
            s_keysPrev = s_keysFrame; s_keysFrame = new HashSet<KeyCode>(s_keys);
            s_buttonsPrev = s_buttonsFrame; s_buttonsFrame = new Dictionary<string, bool>(s_buttons);
            s_scrollFrame = s_scroll; s_scroll = 0f;
            s_prevMouse = s_mouseFramePos; s_mouseFramePos = s_mouse;
            var prev = s_touches;
            Vector2[] pos = s_touchPositions ?? (s_mouseState[0] ? new Vector2[] { s_mouse } : new Vector2[0]);
            var t = new Touch[pos.Length];
            for (int i = 0; i < pos.Length; i++)
            {
                t[i].fingerId = i;
                t[i].position = pos[i];
                t[i].tapCount = 1;
                t[i].deltaTime = Time.unscaledDeltaTime;
                if (i < prev.Length) { t[i].deltaPosition = pos[i] - prev[i].position; t[i].phase = t[i].deltaPosition.sqrMagnitude > 0f ? TouchPhase.Moved : TouchPhase.Stationary; }
                else t[i].phase = TouchPhase.Began;
            }
            s_touches = t;
        }
        internal static void EndFrame() { }

        public static Vector3 mousePosition => s_mouse;
        public static Vector3 acceleration => s_acceleration;
        public static int touchCount => s_touches.Length;
        public static Touch[] touches => (Touch[])s_touches.Clone();

        public static bool GetMouseButton(int b) => b >= 0 && b < 3 && s_mouseFrame[b];

        public static bool GetKey(KeyCode k) => s_keysFrame.Contains(k) || (k >= KeyCode.Mouse0 && k <= KeyCode.Mouse2 && GetMouseButton(k - KeyCode.Mouse0));

        static bool Button(Dictionary<string, bool> set, bool[] mouse, string name)
        {
            if (set.TryGetValue(name, out var b) && b) return true;
            if (name == "Fire1") return mouse[0];
            if (name == "Fire2") return mouse[1];
            if (name == "Fire3") return mouse[2];
            return false;
        }
        public static bool GetButton(string name) => Button(s_buttonsFrame, s_mouseFrame, name);
        public static bool GetButtonDown(string name) => Button(s_buttonsFrame, s_mouseFrame, name) && !Button(s_buttonsPrev, s_mousePrev, name);

        public static float GetAxis(string name)
        {
            if (s_axes.TryGetValue(name, out var v)) return v;
            switch (name)
            {
                case "Fire1": case "Fire2": case "Fire3": return GetButton(name) ? 1f : 0f;
                case "Mouse ScrollWheel": return s_scrollFrame;
                case "Mouse X": return (s_mouseFramePos.x - s_prevMouse.x) * 0.1f;
                case "Mouse Y": return (s_mouseFramePos.y - s_prevMouse.y) * 0.1f;
                case "Horizontal": return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
                case "Vertical": return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
            }
            return 0f;
        }
    }

    public static class Time
    {
        internal static float s_time, s_deltaTime, s_unscaledDeltaTime, s_fixedTime, s_realtime, s_levelLoadTime;
        internal static int s_frameCount;
        internal static bool s_inFixed;

        public static float time => s_inFixed ? s_fixedTime : s_time;
        public static float deltaTime => s_inFixed ? fixedDeltaTime : s_deltaTime;
        public static float unscaledDeltaTime => s_unscaledDeltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float realtimeSinceStartup => s_realtime;
        public static int frameCount => s_frameCount;
        public static float timeScale { get; set; } = 1f;

        internal static void ResetAll()
        {
            s_time = s_deltaTime = s_unscaledDeltaTime = s_fixedTime = s_realtime = s_levelLoadTime = 0f;
            s_frameCount = 0; s_inFixed = false;
            fixedDeltaTime = 0.02f; timeScale = 1f;
        }
    }

    public static class Random
    {
        internal static System.Random s_rng = new System.Random(1);
        /// <summary>Inclusive range.</summary>
        public static float Range(float min, float max) => min + (float)s_rng.NextDouble() * (max - min);
        /// <summary>Max is exclusive.</summary>
        public static int Range(int min, int max) => max <= min ? min : s_rng.Next(min, max);
        public static float value => (float)s_rng.NextDouble();
    }

    public static class Debug
    {
        public static void Log(object message) => Write("", message);
        public static void LogWarning(object message) => Write("warning: ", message);
        public static void LogError(object message) { Write("error: ", message); }
        static void Write(string prefix, object message)
        {
            string s = prefix + (message == null ? "Null" : message.ToString());
            Engine.Logs.Add(s);
            if (prefix == "error: ")
            {
                Engine.Errors.Add(s);
                Console.Error.WriteLine(s);
            }
            else if (Engine.PrintLogs) Console.WriteLine(s);
        }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void Break() { }
    }
}
