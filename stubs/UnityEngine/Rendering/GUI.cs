// Stand-in for UnityEngine's immediate-mode GUI, Gizmos and Graphics (Unity engine): drawing is a no-op; controls return their input.
namespace UnityEngine
{
    public class GUIStyle
    {
    }

    public class GUISkin : ScriptableObject
    {
        public GUIStyle box { get; set; } = new GUIStyle();
        public GUIStyle button { get; set; } = new GUIStyle();
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption(float value) { this.value = value; }

        internal readonly float value;
    }

    public static class GUI
    {
        /// <summary>
        /// This is null until set, while Unity hands OnGUI its built-in skin.
        /// </summary>
        public static GUISkin skin { get; set; }
        public static int depth { get; set; }
        public static bool enabled { get; set; } = true;

        public static void DrawTexture(Rect position, Texture image) { }
        public static void Label(Rect position, string text) { }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(width); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(height); }

        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(string style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(string style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(string text, string style, params GUILayoutOption[] options) { }
        public static void Box(string text, params GUILayoutOption[] options) { }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
    }

    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        MouseMove = 2,
        MouseDrag = 3,
        KeyDown = 4,
        KeyUp = 5,
        ScrollWheel = 6,
        Repaint = 7,
        Layout = 8
    }

    // The event being processed by OnGUI: a repaint at the mouse's position.
    public class Event
    {
        private static readonly Event sCurrent = new Event();

        public static Event current
        {
            get { return sCurrent; }
        }

        public EventType type
        {
            // The type is never Layout or an input event, so OnGUI code waiting for MouseDown or
            // KeyDown never runs; Unity sends Layout before each event.
            get { return EventType.Repaint; }
        }

        public Vector2 mousePosition
        {
            get { return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y); }
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
}
