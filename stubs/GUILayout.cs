// Stand-in for UnityEngine's GUILayout (IMGUI draws nothing; controls write to GuiScreen; options ignored; see README).
namespace UnityEngine
{
    public static class GUILayout
    {
        /// <summary>
        /// Every option maker returns this one shared object and drops its argument, whereas
        /// Unity's create a new option that holds the width, height or flag.
        /// </summary>
        static readonly GUILayoutOption option = new GUILayoutOption();

        public static GUILayoutOption Width(float width) { return option; }
        public static GUILayoutOption Height(float height) { return option; }
        public static GUILayoutOption MinWidth(float minWidth) { return option; }
        public static GUILayoutOption ExpandWidth(bool expand) { return option; }
        public static GUILayoutOption ExpandHeight(bool expand) { return option; }

        public static void Space(float pixels) { }
        public static void FlexibleSpace() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginArea(Rect screenRect) { GuiScreen.BeginArea(screenRect); }
        public static void EndArea() { GuiScreen.EndArea(); }
        /// <summary>
        /// Hands back the scroll position unchanged, whereas Unity returns the position the user
        /// has scrolled to.
        /// </summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { GuiScreen.BeginScrollView(scrollPosition); return scrollPosition; }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) { GuiScreen.BeginScrollView(scrollPosition); return scrollPosition; }
        public static void EndScrollView() { GuiScreen.EndArea(); }

        public static void Label(string text, params GUILayoutOption[] options) { GuiScreen.Label("Label", GuiScreen.Plain(text)); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GuiScreen.Label("Label", GuiScreen.Plain(text)); }
        public static void Label(GUIContent content, params GUILayoutOption[] options) { GuiScreen.Label("Label", content == null ? "" : GuiScreen.Plain(content.text)); }
        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GuiScreen.Label("Label", content == null ? "" : GuiScreen.Plain(content.text)); }
        public static void Label(Texture image, params GUILayoutOption[] options) { }
        public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options) { }

        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { GuiScreen.Label("Box", GuiScreen.Plain(text)); }
        public static void Box(GUIContent content, params GUILayoutOption[] options) { GuiScreen.Hover(null, content); GuiScreen.Label("Box", content == null ? "" : GuiScreen.Plain(content.text)); }

        public static bool Button(string text, params GUILayoutOption[] options) { return GuiScreen.Button(GuiScreen.Plain(text)); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GuiScreen.Button(GuiScreen.Plain(text)); }
        public static bool Button(GUIContent content, params GUILayoutOption[] options) { return GuiScreen.Button(GuiScreen.Caption(content)); }
        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GuiScreen.Button(GuiScreen.Caption(content)); }
        public static bool Button(Texture image, params GUILayoutOption[] options) { return GuiScreen.Button(GuiScreen.Caption(image)); }

        public static string TextField(string text, params GUILayoutOption[] options) { return GuiScreen.TextField("TextField", text, -1); }
        public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return GuiScreen.TextField("TextField", text, maxLength); }
        public static string TextField(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options) { return GuiScreen.TextField("TextField", text, maxLength); }
        public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options) { return GuiScreen.TextField("TextArea", text, -1); }

        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return GuiScreen.Slider(value, leftValue, rightValue); }

        /// <summary>
        /// xCount, the number of columns in Unity, is dropped; only the selection and the contents
        /// reach GuiScreen.
        /// </summary>
        public static int SelectionGrid(int selected, GUIContent[] contents, int xCount, params GUILayoutOption[] options) { return GuiScreen.SelectionGrid(selected, contents); }
    }
}
