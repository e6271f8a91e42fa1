// Stand-in for UnityEngine's Event and EventType (IMGUI event of the frame, from the scripted input; see README).
namespace UnityEngine
{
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
        Layout = 8,
        Used = 12,
    }

    public class Event
    {
        public static Event current { get; set; } = new Event();

        public EventType type { get; set; } = EventType.Repaint;
        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public Vector2 mousePosition { get; set; }
        public Vector2 delta { get; set; }
        public int button { get; set; }
        public int clickCount { get; set; }
        public bool control { get; set; }
        public bool command { get; set; }
        public bool alt { get; set; }
        public bool shift { get; set; }

        public void Use() { type = EventType.Used; }

        // A new current event: KeyDown when a key went down this frame, else Repaint. True for a key event.
        internal static bool BeginFrame()
        {
            Event e = new Event();
            Vector3 mouse = Input.mousePosition;
            e.mousePosition = new Vector2(mouse.x, Screen.height - mouse.y);
            e.shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
            e.control = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
            e.alt = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
            e.command = Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand);
            foreach (KeyCode k in Input.keysDownThisFrame)
            {
                e.type = EventType.KeyDown;
                e.keyCode = k;
                e.character = Character(k, e.shift);
                break;
            }
            // Else KeyUp when a key went up this frame.
            foreach (KeyCode k in Input.keysUpThisFrame)
            {
                if (e.type != EventType.Repaint) break;
                e.type = EventType.KeyUp;
                e.keyCode = k;
            }
            current = e;
            return e.type == EventType.KeyDown;
        }

        // Letter, digit and space keys have their character's code.
        static char Character(KeyCode k, bool shift)
        {
            if (k >= KeyCode.A && k <= KeyCode.Z) return shift ? char.ToUpperInvariant((char)k) : (char)k;
            if ((k >= KeyCode.Alpha0 && k <= KeyCode.Alpha9) || k == KeyCode.Space) return (char)k;
            return '\0';
        }
    }
}
