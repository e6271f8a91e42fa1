// Stand-in for UnityEngine's Input (keys and mouse set by the start program through Engine; see README).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> keysDownThisFrame = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> keysUpThisFrame = new HashSet<KeyCode>();
		// Keys pressed with Engine.KeyDown: released at the end of the frame.
		internal static readonly HashSet<KeyCode> tapped = new HashSet<KeyCode>();
		internal static readonly HashSet<int> mouseHeld = new HashSet<int>();
		internal static readonly HashSet<int> mouseDownThisFrame = new HashSet<int>();
		internal static readonly HashSet<int> mouseUpThisFrame = new HashSet<int>();
		internal static readonly HashSet<int> mouseTapped = new HashSet<int>();

		// Unity's default input axes and buttons, for the names the game uses.
		static readonly Dictionary<string, KeyCode[]> negativeKeys = new Dictionary<string, KeyCode[]>
		{
			{ "Horizontal", new[] { KeyCode.LeftArrow, KeyCode.A } }
		};
		/// <summary>
		/// Unity's default Vertical axis (up and down arrows, W and S) has no entry here, so
		/// GetAxis("Vertical") gives 0.
		/// </summary>
		static readonly Dictionary<string, KeyCode[]> positiveKeys = new Dictionary<string, KeyCode[]>
		{
			{ "Horizontal", new[] { KeyCode.RightArrow, KeyCode.D } },
			{ "Jump", new[] { KeyCode.Space } },
			{ "Fire1", new[] { KeyCode.LeftControl } },
			{ "Fire2", new[] { KeyCode.LeftAlt } }
		};
		static readonly Dictionary<string, int> mouseButtons = new Dictionary<string, int>
		{
			{ "Fire1", 0 },
			{ "Fire2", 1 }
		};

		public static Vector3 mousePosition { get; internal set; }

		public static bool GetKey(KeyCode key)
		{
			// KeyCode.Mouse0 to Mouse6 are looked up only among keys here, not in the mouse sets,
			// unlike Unity, where they follow the mouse buttons.
			return keysHeld.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return keysDownThisFrame.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return keysUpThisFrame.Contains(key);
		}

		public static bool GetMouseButton(int button)
		{
			return mouseHeld.Contains(button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return mouseDownThisFrame.Contains(button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return mouseUpThisFrame.Contains(button);
		}

		public static bool GetButton(string buttonName)
		{
			return Button(buttonName, keysHeld, mouseHeld);
		}

		public static bool GetButtonDown(string buttonName)
		{
			return Button(buttonName, keysDownThisFrame, mouseDownThisFrame);
		}

		public static bool GetButtonUp(string buttonName)
		{
			return Button(buttonName, keysUpThisFrame, mouseUpThisFrame);
		}

		// Keyboard axes only, without smoothing; the scroll wheel stays at 0.
		public static float GetAxis(string axisName)
		{
			return GetAxisRaw(axisName);
		}

		public static float GetAxisRaw(string axisName)
		{
			return (Any(positiveKeys, axisName, keysHeld) ? 1f : 0f) - (Any(negativeKeys, axisName, keysHeld) ? 1f : 0f);
		}

		/// <summary>
		/// A name missing from these tables gives false here, and GetAxis gives 0, whereas Unity
		/// throws an ArgumentException for a button or axis that is not set up.
		/// </summary>
		static bool Button(string name, HashSet<KeyCode> keys, HashSet<int> mouse)
		{
			return Any(positiveKeys, name, keys) || Any(negativeKeys, name, keys)
				|| (mouseButtons.TryGetValue(name, out int button) && mouse.Contains(button));
		}

		static bool Any(Dictionary<string, KeyCode[]> map, string name, HashSet<KeyCode> keys)
		{
			if (!map.TryGetValue(name, out KeyCode[] list)) return false;
			foreach (KeyCode k in list)
				if (keys.Contains(k)) return true;
			return false;
		}

		// End of frame: this frame's downs and ups are over, tapped keys and buttons go up.
		internal static void EndFrame()
		{
			keysDownThisFrame.Clear();
			keysUpThisFrame.Clear();
			foreach (KeyCode k in tapped)
				if (keysHeld.Remove(k)) keysUpThisFrame.Add(k);
			tapped.Clear();
			mouseDownThisFrame.Clear();
			mouseUpThisFrame.Clear();
			foreach (int b in mouseTapped)
				if (mouseHeld.Remove(b)) mouseUpThisFrame.Add(b);
			mouseTapped.Clear();
		}
	}
}
