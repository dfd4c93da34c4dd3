// Stand-in for the Unity engine (not on this machine): keyboard and mouse input, fed by the host
// between frames. Down is true on the first frame a key is held, Up on the first frame after release.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Menu = 319, Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), next = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        public static Vector3 mousePosition;

        /// <summary>Host: holds a key from the next frame on.</summary>
        public static void Press(KeyCode key) { next.Add(key); }
        /// <summary>Host: releases a key from the next frame on.</summary>
        public static void Release(KeyCode key) { next.Remove(key); }
        internal static void NextFrame()
        {
            down.Clear(); up.Clear();
            foreach (KeyCode k in next) if (!held.Contains(k)) down.Add(k);
            foreach (KeyCode k in held) if (!next.Contains(k)) up.Add(k);
            held = new HashSet<KeyCode>(next);
        }
        internal static void ResetAll() { held.Clear(); next.Clear(); down.Clear(); up.Clear(); mousePosition = Vector3.zero; }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
    }
}
