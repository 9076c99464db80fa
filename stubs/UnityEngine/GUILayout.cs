// Stand-in for UnityEngine (Unity 4.6): GUILayout and GUILayoutOption.
namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal GUILayoutOption()
        {
        }
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options)
        {
            // Reports a press only when Host.PressedButtons holds this text; no method in this
            // class draws anything.
            return Host.PressedButtons.Contains(text);
        }

        public static GUILayoutOption Height(float height)
        {
            return new GUILayoutOption();
        }

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            return Host.TypedText ?? text;
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
        }

        public static void Space(float pixels)
        {
        }

        public static void BeginArea(Rect screenRect)
        {
        }

        public static void BeginArea(Rect screenRect, string text)
        {
        }

        public static void EndArea()
        {
        }
    }
}
