// Stand-in for UnityEngine (Unity 4.6): the host's settable inputs (part of the stand-in-only Host class).
// TypedText, while set, is the text the player has typed into GUILayout.TextField.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Host
    {
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        public static readonly HashSet<string> PressedButtons = new HashSet<string>();
        public static bool KeyboardVisible;
        public static string TypedText;
        public static readonly List<string> AndroidCalls = new List<string>();

        static partial void ResetInputs()
        {
            KeysDown.Clear();
            PressedButtons.Clear();
            KeyboardVisible = false;
            TypedText = null;
            AndroidCalls.Clear();
            Random.seed = 0;
            Physics.ClearIgnoredCollisions();
        }
    }
}
