// Stand-in for UnityEngine's GUISkin (plain styles; holds the custom styles the game looks up by name).
using System;

namespace UnityEngine
{
    public class GUISkin : Object
    {
        // The custom style names the scripts look up.
        static readonly string[] customNames =
        {
            "ButtonGreen", "ChatArea", "GameChatInput", "GameChatOutputBlack", "GameChatOutputWhite",
            "LabelArialBigBlack", "LabelArialBigWhite", "LabelBigBlack", "LabelBigBlue", "LabelBigRed",
            "LabelBigWhite", "LabelBigWhiteSmaller", "LabelBlue", "LabelCenter", "LabelPlayer",
            "LabelPlayerNickBlack", "LabelPlayerNickWhite", "LabelRed", "LabelShirtPreview",
            "LabelShirtPreviewBlack", "LabelSpec", "LabelTitle", "LabelWhite", "ListPosition",
            "listScrollview", "popupBox", "popupButton", "popupList",
        };

        public GUIStyle box { get; set; } = new GUIStyle { name = "box" };
        public GUIStyle label { get; set; } = new GUIStyle { name = "label" };
        public GUIStyle button { get; set; } = new GUIStyle { name = "button" };
        public GUIStyle toggle { get; set; } = new GUIStyle { name = "toggle" };
        public GUIStyle textField { get; set; } = new GUIStyle { name = "textfield" };
        public GUIStyle textArea { get; set; } = new GUIStyle { name = "textarea" };
        public GUIStyle window { get; set; } = new GUIStyle { name = "window" };
        public GUIStyle horizontalScrollbar { get; set; } = new GUIStyle { name = "horizontalscrollbar" };
        public GUIStyle horizontalScrollbarThumb { get; set; } = new GUIStyle { name = "horizontalscrollbarthumb" };
        public GUIStyle verticalScrollbar { get; set; } = new GUIStyle { name = "verticalscrollbar" };
        public GUIStyle verticalScrollbarThumb { get; set; } = new GUIStyle { name = "verticalscrollbarthumb" };
        public GUIStyle[] customStyles { get; set; }

        public GUISkin()
        {
            customStyles = new GUIStyle[customNames.Length];
            for (int i = 0; i < customNames.Length; i++) customStyles[i] = new GUIStyle { name = customNames[i] };
        }

        // Null when the skin lacks the style (names compare ignoring case, as in Unity).
        public GUIStyle FindStyle(string styleName)
        {
            GUIStyle[] builtIn = { box, label, button, toggle, textField, textArea, window, horizontalScrollbar, horizontalScrollbarThumb, verticalScrollbar, verticalScrollbarThumb };
            foreach (GUIStyle s in builtIn)
                if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
            if (customStyles != null)
                foreach (GUIStyle s in customStyles)
                    if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
            return null;
        }

        // Unity logs an error and gives an empty style for a missing name; here it is added as a custom style.
        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle s = FindStyle(styleName);
            if (s != null) return s;
            // Unlike Unity, which returns an empty error style and leaves the skin as it is, the
            // new style is stored here, so a later FindStyle of this name finds it.
            s = new GUIStyle { name = styleName };
            GUIStyle[] grown = new GUIStyle[(customStyles == null ? 0 : customStyles.Length) + 1];
            if (customStyles != null) customStyles.CopyTo(grown, 0);
            grown[grown.Length - 1] = s;
            customStyles = grown;
            return s;
        }
    }
}
