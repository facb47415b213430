// Stand-in for the Unity engine's immediate-mode GUI, not Unity itself: Window runs its window function,
// Label and Button record what they draw, and Button returns true once for the button the input pressed.
namespace UnityEngine
{
    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static GUISkin skin { get; } = new GUISkin();

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            func(id);
            return clientRect;
        }

        public static void Label(Rect position, string text) => Engine.drawn.Add(text);

        public static bool Button(Rect position, string text)
        {
            Engine.drawn.Add("[" + text + "]");
            if (Engine.pressed != text) return false;
            Engine.pressed = null;
            return true;
        }

        public static void DragWindow(Rect position)
        {
        }
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle();
        public GUIStyle button = new GUIStyle();
        public GUIStyle window = new GUIStyle();
    }

    public class GUIStyle
    {
        public Font font;
        public int fontSize;
        public float fixedHeight;
    }

    public class Font : Object
    {
    }
}
