// Stand-in for UnityEngine's GUI (IMGUI draws nothing; controls write to GuiScreen; see README).
namespace UnityEngine
{
    public enum ScaleMode
    {
        StretchToFill = 0,
        ScaleAndCrop = 1,
        ScaleToFit = 2,
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        static GUISkin defaultSkin;
        static GUISkin currentSkin;
        static string nextControlName;
        static string focusedControl = "";

        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static bool enabled { get; set; } = true;
        public static bool changed { get; set; }
        public static int depth { get; set; }
        public static string tooltip { get; set; } = "";
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static GUISkin skin
        {
            get
            {
                if (currentSkin == null) currentSkin = DefaultSkin;
                return currentSkin;
            }
            set { currentSkin = value ?? DefaultSkin; }
        }

        static GUISkin DefaultSkin
        {
            get
            {
                if (defaultSkin == null) defaultSkin = new GUISkin();
                return defaultSkin;
            }
        }

        // Unity resets these at the start of each GUI pass.
        internal static void BeginFrame()
        {
            currentSkin = DefaultSkin;
            color = Color.white;
            backgroundColor = Color.white;
            contentColor = Color.white;
            enabled = true;
            changed = false;
            matrix = Matrix4x4.identity;
            nextControlName = null;
            tooltip = "";
        }

        internal static string TakeNextControlName()
        {
            string n = nextControlName;
            nextControlName = null;
            return n;
        }

        public static void SetNextControlName(string name) { nextControlName = name; }
        public static void FocusControl(string name) { focusedControl = name ?? ""; }
        public static string GetNameOfFocusedControl() { return focusedControl; }

        public static void Label(Rect position, string text) { GuiScreen.Label("Label", GuiScreen.Plain(text)); }
        public static void Label(Rect position, string text, GUIStyle style) { GuiScreen.Label("Label", GuiScreen.Plain(text)); }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { GuiScreen.Hover(position, content); GuiScreen.Label("Label", content == null ? "" : GuiScreen.Plain(content.text)); }

        public static void Box(Rect position, string text) { GuiScreen.Label("Box", GuiScreen.Plain(text)); }
        public static void Box(Rect position, string text, GUIStyle style) { GuiScreen.Label("Box", GuiScreen.Plain(text)); }
        public static void Box(Rect position, GUIContent content) { GuiScreen.Label("Box", content == null ? "" : GuiScreen.Plain(content.text)); }
        public static void Box(Rect position, GUIContent content, GUIStyle style) { GuiScreen.Label("Box", content == null ? "" : GuiScreen.Plain(content.text)); }

        public static bool Button(Rect position, string text) { return GuiScreen.Button(GuiScreen.Plain(text)); }
        public static bool Button(Rect position, string text, GUIStyle style) { return GuiScreen.Button(GuiScreen.Plain(text)); }
        public static bool Button(Rect position, Texture image) { return GuiScreen.Button(GuiScreen.Caption(image)); }
        public static bool Button(Rect position, GUIContent content) { return GuiScreen.Button(GuiScreen.Caption(content)); }
        public static bool Button(Rect position, GUIContent content, GUIStyle style) { return GuiScreen.Button(GuiScreen.Caption(content)); }

        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return GuiScreen.Toggle(value, GuiScreen.Plain(text), position); }

        public static string TextField(Rect position, string text) { return GuiScreen.TextField("TextField", text, -1); }

        /// <summary>
        /// Returns the value it was given, so the bar never moves; in Unity, dragging or clicking
        /// the bar changes the value.
        /// </summary>
        public static float VerticalScrollbar(Rect position, float value, float size, float topValue, float bottomValue) { return value; }

        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
        {
            GuiScreen.BeginArea(new Rect(position.x - scrollPosition.x, position.y - scrollPosition.y, viewRect.width, viewRect.height));
            // Hands back the scroll position unchanged and drops both alwaysShow flags, whereas
            // Unity returns the position the user has scrolled to.
            return scrollPosition;
        }

        public static void EndScrollView() { GuiScreen.EndArea(); }

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            GuiScreen.Window(id, func, text, clientRect);
            return clientRect;
        }

        public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, string text)
        {
            // Handled exactly like Window here; Unity's ModalWindow also blocks interaction with
            // other windows while it shows.
            GuiScreen.Window(id, func, text, clientRect);
            return clientRect;
        }

        /// <summary>
        /// Does nothing, so windows never move; in Unity this makes the window draggable by the
        /// given area, or by the whole window in the form with no argument.
        /// </summary>
        public static void DragWindow() { }
        public static void DragWindow(Rect position) { }
    }
}
