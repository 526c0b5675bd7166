// Stand-in for the engine's immediate-mode GUI API (GUI, GUIContent, GUIStyle, GUISkin),
// written from the game's callers for a headless .NET build: nothing is drawn, buttons are never pressed.

namespace UnityEngine
{
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class GUIContent
    {
        public string text;
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyleState
    {
        public Color textColor;
        public Texture2D background;
    }

    public class GUIStyle
    {
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
        public void CalcMinMaxWidth(GUIContent content, out float minWidth, out float maxWidth)
        {
            int longest = 0;
            foreach (var line in (content?.text ?? "").Split('\n')) if (line.Length > longest) longest = line.Length;
            minWidth = 8f; maxWidth = longest * 8f;
        }
        public float CalcHeight(GUIContent content, float width) => ((content?.text ?? "").Split('\n').Length) * 16f;
    }

    public class GUISkin
    {
        public GUIStyle textArea = new GUIStyle();
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);
        public static GUISkin skin = new GUISkin();
        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void Box(Rect position, string text) { }
        public static bool Button(Rect position, string text) => false;
        public static bool RepeatButton(Rect position, string text) => false;
        public static string TextField(Rect position, string text) => text;
        public static string TextArea(Rect position, string text) => text;
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) => value;
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) => clientRect;
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) => clientRect;
        public static void DragWindow(Rect position) { }
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) => scrollPosition;
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical) => scrollPosition;
        public static void EndScrollView() { }
    }
}
