// Stand-in for UnityEngine's Screen (a fixed 1280x720 window; modes and cursor kept as data).
namespace UnityEngine
{
	public static class Screen
	{
		public static int width
		{
			get { return 1280; }
		}

		public static int height
		{
			get { return 720; }
		}

		public static Resolution[] resolutions { get; } =
		{
			new Resolution { width = 1024, height = 768, refreshRate = 60 },
			new Resolution { width = 1280, height = 720, refreshRate = 60 },
			new Resolution { width = 1920, height = 1080, refreshRate = 60 }
		};

		public static Resolution currentResolution
		{
			get { return resolutions[1]; }
		}

		public static bool fullScreen { get; set; }

		public static bool lockCursor { get; set; }

		// The window keeps its size here; only the full-screen flag is kept.
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			fullScreen = fullscreen;
		}

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			fullScreen = fullscreen;
		}
	}
}
