// Stand-in for UnityEngine's GUIStyleState (plain data).
namespace UnityEngine
{
    /// <summary>
    /// A style state's text colour and background texture.
    /// </summary>
    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
        public Texture2D background { get; set; }

        internal GUIStyleState Copy() { return new GUIStyleState { textColor = textColor, background = background }; }
    }
}
