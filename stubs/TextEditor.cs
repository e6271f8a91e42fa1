// Stand-in for UnityEngine's TextEditor (text field state as data).
namespace UnityEngine
{
    /// <summary>
    /// Unity's editing, copying and pasting methods are absent.
    /// </summary>
    public class TextEditor
    {
        public GUIContent content = new GUIContent("");
        public int cursorIndex { get; set; }
        public int selectIndex { get; set; }

        public string text
        {
            get { return content.text; }
            set { content.text = value ?? ""; }
        }

        public void SelectAll()
        {
            selectIndex = 0;
            cursorIndex = text.Length;
        }
    }
}
