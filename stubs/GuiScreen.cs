// Stand-in for the screen that IMGUI draws on: each control writes one line of text; scripted clicks and typing reach the controls (see README).
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public static class GuiScreen
    {
        class Action
        {
            public bool click;
            public string target;
            public string text;
            public bool done;
            public bool sawDisabled;
            public int skip;
        }

        static List<Action> queued = new List<Action>();
        static List<Action> active = new List<Action>();
        static readonly StringBuilder frame = new StringBuilder();
        static HashSet<string> fieldNames = new HashSet<string>();
        static HashSet<string> lastFieldNames = new HashSet<string>();
        static int indent;
        static bool keyFrame;
        static readonly Regex richTags = new Regex("</?(color|b|i|size|material|quad)(=[^>]*)?>", RegexOptions.IgnoreCase);

        // The screen text of the last finished frame (frames with a key event are not shown).
        public static string Text { get; private set; } = "";

        // False when an action of the last frame that had actions found no control.
        public static bool LastActionMatched { get; private set; } = true;

        // What those actions were, e.g. "no control with caption X".
        public static readonly List<string> Unmatched = new List<string>();

        // Actions waiting for the next frame.
        public static int Pending { get { return queued.Count; } }

        // The next frame, the first enabled Button/Toggle/SelectionGrid cell with this caption is clicked;
        // a caption ending in #N picks the Nth control with that caption.
        public static void Click(string caption)
        {
            queued.Add(Nth(new Action { click = true, target = Plain(caption) }));
        }

        // The next frame, the text field named nameOrValue (or holding that value) returns text, or the
        // slider showing that value takes it; "" stands for an empty value, * for any, #N as for Click.
        public static void Type(string nameOrValue, string text)
        {
            queued.Add(Nth(new Action { target = nameOrValue, text = text }));
        }

        static Action Nth(Action a)
        {
            Match m = Regex.Match(a.target, "^(.*)#([0-9]+)$");
            if (m.Success) { a.target = m.Groups[1].Value; a.skip = int.Parse(m.Groups[2].Value) - 1; }
            if (a.target == "\"\"") a.target = "";
            return a;
        }

        public static void BeginFrame()
        {
            // Actions queued while this frame runs wait for the next one, because the list is
            // swapped out before any control is drawn.
            active = queued;
            queued = new List<Action>();
            frame.Clear();
            indent = 0;
            fieldNames = new HashSet<string>();
            keyFrame = Event.BeginFrame();
            // A clicked rect toggle was also a left press on its rect (rows that select on MouseDown).
            if (pressAt != null) Event.current = new Event { type = EventType.MouseDown, button = 0, clickCount = 1, mousePosition = pressAt.Value };
            pressAt = null;
            areas.Clear();
            GUI.BeginFrame();
        }

        public static void EndFrame()
        {
            if (active.Count > 0)
            {
                Unmatched.Clear();
                foreach (Action a in active)
                {
                    if (a.done) continue;
                    if (a.click) Unmatched.Add(a.sawDisabled ? "control with caption " + a.target + " is disabled" : "no control with caption " + a.target);
                    else Unmatched.Add("no text field named or holding " + a.target);
                }
                LastActionMatched = Unmatched.Count == 0;
                active.Clear();
            }
            lastFieldNames = fieldNames;
            if (!keyFrame) Text = frame.ToString();
        }

        // Caption as shown and matched: rich-text tags stripped, trimmed.
        internal static string Plain(string s)
        {
            if (string.IsNullOrEmpty(s)) return "";
            return richTags.Replace(s, "").Trim();
        }

        internal static string Caption(GUIContent content)
        {
            if (content == null) return "";
            if (!string.IsNullOrEmpty(content.text)) return Plain(content.text);
            if (content.image != null) return string.IsNullOrEmpty(content.image.name) ? "(image)" : content.image.name;
            return "";
        }

        internal static string Caption(Texture image)
        {
            if (image == null) return "";
            return string.IsNullOrEmpty(image.name) ? "(image)" : image.name;
        }

        internal static void Write(string kind, string caption)
        {
            string pad = new string(' ', indent * 2);
            frame.Append(pad).Append('[').Append(kind).Append(']');
            if (!string.IsNullOrEmpty(caption))
                frame.Append(' ').Append(caption.Replace("\r", "").Replace("\n", "\n" + pad + "  "));
            frame.Append('\n');
        }

        internal static void Label(string kind, string caption)
        {
            if (caption.Length > 0) Write(kind, caption);
        }

        static bool TakeClick(string caption)
        {
            foreach (Action a in active)
            {
                // skip counts down over the matching captions, so "OK#2" passes the first OK and
                // takes the second; a disabled match only notes this and leaves the action open.
                if (a.done || !a.click || a.target != caption || a.skip-- > 0) continue;
                if (!GUI.enabled)
                {
                    a.sawDisabled = true;
                    return false;
                }
                a.done = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only for a queued Click on this caption, never for mouse input as Unity's
        /// button does.
        /// </summary>
        internal static bool Button(string caption)
        {
            GUI.TakeNextControlName();
            Write(GUI.enabled ? "Button" : "Button disabled", caption);
            if (!TakeClick(caption)) return false;
            GUI.changed = true;
            return true;
        }

        internal static bool Toggle(bool value, string caption)
        {
            GUI.TakeNextControlName();
            if (TakeClick(caption))
            {
                value = !value;
                GUI.changed = true;
            }
            Write((value ? "Toggle x" : "Toggle -") + (GUI.enabled ? "" : " disabled"), caption);
            return value;
        }

        static Vector2? pressAt;

        // Open areas, scroll views and windows, in screen coordinates (y from the top); their
        // positions are the origins of the rects drawn inside.
        static readonly Stack<Rect> areas = new Stack<Rect>();

        static Vector2 Origin { get { return areas.Count > 0 ? areas.Peek().position : Vector2.zero; } }

        internal static void BeginArea(Rect r) { areas.Push(new Rect(Origin.x + r.x, Origin.y + r.y, r.width, r.height)); }

        // A GUILayout scroll view fills its area; its content moves up and left by the scroll.
        internal static void BeginScrollView(Vector2 scroll)
        {
            Rect a = areas.Count > 0 ? areas.Peek() : new Rect(0f, 0f, Screen.width, Screen.height);
            areas.Push(new Rect(a.x - scroll.x, a.y - scroll.y, a.width, a.height));
        }

        internal static void EndArea() { if (areas.Count > 0) areas.Pop(); }

        // A control under the mouse gives GUI.tooltip its tooltip; null rect: the open area's.
        internal static void Hover(Rect? r, GUIContent content)
        {
            if (content == null || string.IsNullOrEmpty(content.tooltip)) return;
            Rect a = r.HasValue ? new Rect(Origin.x + r.Value.x, Origin.y + r.Value.y, r.Value.width, r.Value.height) : areas.Count > 0 ? areas.Peek() : new Rect(0f, 0f, Screen.width, Screen.height);
            if (a.Contains(Event.current.mousePosition)) GUI.tooltip = content.tooltip;
        }

        internal static bool Toggle(bool value, string caption, Rect position)
        {
            bool toggled = Toggle(value, caption);
            if (toggled != value) pressAt = position.center;
            return toggled;
        }

        internal static int SelectionGrid(int selected, GUIContent[] contents)
        {
            GUI.TakeNextControlName();
            string[] captions = new string[contents.Length];
            for (int i = 0; i < contents.Length; i++) captions[i] = Caption(contents[i]);
            for (int i = 0; i < captions.Length; i++)
            {
                if (TakeClick(captions[i]))
                {
                    if (selected != i) GUI.changed = true;
                    selected = i;
                    break;
                }
            }
            StringBuilder line = new StringBuilder();
            for (int i = 0; i < captions.Length; i++)
            {
                if (i > 0) line.Append(" | ");
                line.Append(i == selected ? "[" + captions[i] + "]" : captions[i]);
            }
            Write("SelectionGrid", line.ToString());
            return selected;
        }

        internal static string TextField(string kind, string value, int maxLength)
        {
            string name = GUI.TakeNextControlName();
            if (value == null) value = "";
            foreach (Action a in active)
            {
                if (a.done || a.click) continue;
                bool byName = name != null && name == a.target;
                bool nameKnown = lastFieldNames.Contains(a.target);
                // A field whose name is the target takes the action; a target that was not a field
                // name last frame can also match "*", the current value or the trimmed value.
                if ((byName || (!nameKnown && (a.target == "*" || value == a.target || value.Trim() == a.target.Trim()))) && a.skip-- <= 0)
                {
                    a.done = true;
                    value = a.text ?? "";
                    // Typed text is cut to maxLength, so 12 characters into a limit of 8 keep the
                    // first 8.
                    if (maxLength > 0 && value.Length > maxLength) value = value.Substring(0, maxLength);
                    GUI.changed = true;
                    if (name != null) GUI.FocusControl(name);
                    break;
                }
            }
            if (name != null)
            {
                fieldNames.Add(name);
                if (name == GUI.GetNameOfFocusedControl()) GUIUtility.FocusField(name, value);
            }
            Write(name == null ? kind : kind + " " + name, value);
            return value;
        }

        internal static float Slider(float value, float left, float right)
        {
            GUI.TakeNextControlName();
            // The slider is matched by its value shown with at most three decimals, so 1/3 shows
            // as "0.333"; a text that is not a number leaves the action for other sliders.
            string shown = value.ToString("0.###", CultureInfo.InvariantCulture);
            foreach (Action a in active)
            {
                if (a.done || a.click || (a.target != "*" && a.target != shown) || a.skip-- > 0) continue;
                if (!float.TryParse(a.text, NumberStyles.Float, CultureInfo.InvariantCulture, out float typed)) continue;
                a.done = true;
                value = Mathf.Clamp(typed, Mathf.Min(left, right), Mathf.Max(left, right));
                GUI.changed = true;
                shown = value.ToString("0.###", CultureInfo.InvariantCulture);
                break;
            }
            Write("Slider", shown);
            return value;
        }

        internal static void Window(int id, GUI.WindowFunction func, string title, Rect rect)
        {
            Write("Window", Plain(title));
            indent++;
            BeginArea(rect);
            try
            {
                if (func != null) func(id);
            }
            finally
            {
                EndArea();
                indent--;
            }
        }
    }
}
