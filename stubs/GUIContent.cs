// Stand-in for UnityEngine's GUIContent (plain data).
namespace UnityEngine
{
    /// <summary>
    /// Label data: text, image and tooltip, with text and tooltip starting as empty strings.
    /// </summary>
    public class GUIContent
    {
        public static readonly GUIContent none = new GUIContent("");

        public string text { get; set; } = "";
        public Texture image { get; set; }
        public string tooltip { get; set; } = "";

        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
        public GUIContent(Texture image) { this.image = image; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
        public GUIContent(Texture image, string tooltip) { this.image = image; this.tooltip = tooltip; }
    }
}
