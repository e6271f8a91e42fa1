// Stand-in for UnityEngine's GUILayoutUtility (no layout: plain rects).
namespace UnityEngine
{
    public static class GUILayoutUtility
    {
        static Rect last;

        /// <summary>
        /// The rect always sits at the origin; Unity places it by layout.
        /// </summary>
        public static Rect GetRect(float width, float height)
        {
            last = new Rect(0f, 0f, width, height);
            return last;
        }

        public static Rect GetRect(float width, float height, params GUILayoutOption[] options) { return GetRect(width, height); }

        public static Rect GetLastRect() { return last; }
    }
}
