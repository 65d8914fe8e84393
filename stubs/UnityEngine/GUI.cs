// Stand-in for the engine's immediate-mode GUI (UnityEngine.GUI): nothing is drawn; the texts of
// boxes and buttons are collected for the player's `screen:` line, and a typed click presses the
// first button whose rect holds it.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        internal static readonly List<string> texts = new List<string>();
        internal static bool clicked;

        public static Color color = new Color(1, 1, 1, 1);
        public static Matrix4x4 matrix;

        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }

        public static void Box(Rect position, string text, GUIStyle style) { Show(text); }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            Show(text);
            return Pressed(position);
        }

        public static bool Button(Rect position, Texture image, GUIStyle style) { return Pressed(position); }

        static void Show(string text)
        {
            if (text != "") { texts.Add(text.Replace('\n', ' ')); }
        }

        static bool Pressed(Rect r)
        {
            if (!Input.click || clicked) { return false; }
            clicked = Input.mouseX >= r.x && Input.mouseX < r.x + r.width && Input.mouseY >= r.y && Input.mouseY < r.y + r.height;
            return clicked;
        }
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState hover = new GUIStyleState();
        public int fontSize;
        public TextAnchor alignment;

        /// <summary>The engine looks the name up in its skin; the stand-in has no skin.</summary>
        public static implicit operator GUIStyle(string str) { return new GUIStyle(); }
    }

    public class GUIStyleState
    {
        public Texture2D background;
    }
}
