// Stand-in for Unity's Input and KeyCode (Unity itself cannot be had here): the keys the host
// presses with Host.Press and Host.Release, as seen from the next frame on.
using System.Collections.Generic;

namespace UnityEngine
{
    // Unity's values, for the keys the scripts use.
    public enum KeyCode
    {
        Return = 13,
        Space = 32,
        A = 97,
        C = 99,
        D = 100,
        F = 102,
        G = 103,
        H = 104,
        S = 115,
        V = 118,
        Mouse0 = 323
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_Pressed = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_Now = new HashSet<KeyCode>(), s_Before = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key)
        {
            return s_Now.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_Now.Contains(key) && !s_Before.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return !s_Now.Contains(key) && s_Before.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        // A new frame sees the keys pressed now.
        internal static void Step()
        {
            s_Before = s_Now;
            s_Now = new HashSet<KeyCode>(s_Pressed);
        }
    }
}
