// Stand-in for the Unity engine's Input, Touch, KeyCode, Time, Random and Debug classes, written
// for this game's scripts. Input state is set by the host through Engine.SetMouse and friends.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps host-set mouse, key, scroll and touch state and copies it into per-frame snapshots in
    /// BeginFrame, which the public queries read; it also holds the time, random and error-logging
    /// classes.
    /// </summary>
    public struct Touch
    {
        public Vector2 position;
    }

    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        static Vector3 s_mouse;
        static bool s_mouseState, s_mouseFrame, s_mousePrev;
        static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_keysFrame = new HashSet<KeyCode>();
        static float s_scroll, s_scrollFrame;
        static Vector2[] s_touchPositions;          // set by the host for multi-touch; null = driven by the mouse
        static Touch[] s_touches = new Touch[0];
        static Vector3 s_acceleration;

        internal static void ResetAll()
        {
            s_mouse = Vector3.zero;
            s_mouseState = s_mouseFrame = s_mousePrev = false;
            s_keys.Clear(); s_keysFrame = new HashSet<KeyCode>();
            s_scroll = s_scrollFrame = 0f;
            s_touchPositions = null; s_touches = new Touch[0];
            s_acceleration = Vector3.zero;
        }

        // host setters (through Engine)
        internal static void SetMouse(Vector3 pos, bool down) { s_mouse = pos; s_mouseState = down; }
        internal static void SetScroll(float v) { s_scroll = v; }
        internal static void SetKey(KeyCode k, bool down) { if (down) s_keys.Add(k); else s_keys.Remove(k); }
        internal static void SetTouches(Vector2[] positions) { s_touchPositions = positions == null || positions.Length == 0 ? null : (Vector2[])positions.Clone(); }

        // The frame's input is fixed when it starts; queries between frames see the last frame's.
        internal static void BeginFrame()
        {
            s_mousePrev = s_mouseFrame; s_mouseFrame = s_mouseState;
            s_keysFrame = new HashSet<KeyCode>(s_keys);
            s_scrollFrame = s_scroll; s_scroll = 0f;
            Vector2[] pos = s_touchPositions ?? (s_mouseState ? new Vector2[] { s_mouse } : new Vector2[0]);
            var t = new Touch[pos.Length];
            for (int i = 0; i < pos.Length; i++) t[i].position = pos[i];
            s_touches = t;
        }

        public static Vector3 mousePosition => s_mouse;
        public static Vector3 acceleration => s_acceleration;
        public static int touchCount => s_touches.Length;
        public static Touch[] touches => (Touch[])s_touches.Clone();

        public static bool GetKey(KeyCode k) => s_keysFrame.Contains(k);

        // "Fire1" is the mouse button (the finger); there is no second button, so "Fire2" is never down.
        static bool Button(bool mouseDown, string name) => name == "Fire1" && mouseDown;
        /// <summary>
        /// Any name but "Fire1" gives false here, unlike Unity, which throws an ArgumentException
        /// for a button that is not set up.
        /// </summary>
        public static bool GetButtonDown(string name) => Button(s_mouseFrame, name) && !Button(s_mousePrev, name);

        /// <summary>
        /// Names other than "Mouse ScrollWheel" and "Fire1" read as 0 here, unlike Unity, which
        /// throws an ArgumentException for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string name) => name == "Mouse ScrollWheel" ? s_scrollFrame : Button(s_mouseFrame, name) ? 1f : 0f;
    }

    public static class Time
    {
        internal static float s_time, s_deltaTime, s_fixedTime, s_realtime;
        internal static int s_frameCount;
        internal static bool s_inFixed;

        public static float time => s_inFixed ? s_fixedTime : s_time;
        public static float deltaTime => s_inFixed ? fixedDeltaTime : s_deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float realtimeSinceStartup => s_realtime;
        public static int frameCount => s_frameCount;

        internal static void ResetAll()
        {
            s_time = s_deltaTime = s_fixedTime = s_realtime = 0f;
            s_frameCount = 0; s_inFixed = false;
            fixedDeltaTime = 0.02f;
        }
    }

    public static class Random
    {
        /// <summary>
        /// The fixed seed of 1 gives the same sequence on every run, unlike Unity, which seeds its
        /// generator differently on each start.
        /// </summary>
        internal static System.Random s_rng = new System.Random(1);
        /// <summary>Inclusive range.</summary>
        public static float Range(float min, float max) => min + (float)s_rng.NextDouble() * (max - min);
        /// <summary>Max is exclusive.</summary>
        public static int Range(int min, int max) => max <= min ? min : s_rng.Next(min, max);
        public static float value => (float)s_rng.NextDouble();
    }

    public static class Debug
    {
        public static void LogError(object message)
        {
            string s = "error: " + (message == null ? "Null" : message.ToString());
            Engine.Errors.Add(s);
            Console.Error.WriteLine(s);
        }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void Break() { }
    }
}
