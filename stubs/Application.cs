// Stand-in for UnityEngine's Application (data folder, scene loads, page calls printed; see README).
namespace UnityEngine
{
	public static class Application
	{
		// As in a built game, <install>/<Name>_Data: its parent (the stats and CustomShirts folders) is the run's data folder.
		public static string dataPath
		{
			get { return System.IO.Path.Combine(Engine.DataFolder, "Game_Data"); }
		}

		public static string persistentDataPath
		{
			get { return Engine.DataFolder; }
		}

		public static bool isWebPlayer
		{
			get { return false; }
		}

		public static int targetFrameRate { get; set; } = -1;

		public static void LoadLevel(string name)
		{
			Engine.RequestLoad(name);
		}

		public static bool CanStreamedLevelBeLoaded(int levelIndex)
		{
			return true;
		}

		public static float GetStreamProgressForLevel(int levelIndex)
		{
			return 1f;
		}

		// There is no browser page here: the calls are printed.
		public static void OpenURL(string url)
		{
			Engine.Log("[OpenURL] " + url);
		}

		public static void ExternalCall(string functionName, params object[] args)
		{
			Engine.Log("[ExternalCall] " + functionName + "(" + string.Join(", ", args) + ")");
		}

		public static void ExternalEval(string script)
		{
			Engine.Log("[ExternalEval] " + script);
		}

		public static void Quit()
		{
			Engine.QuitRequested = true;
			Engine.SendToAll("OnApplicationQuit");
		}
	}
}
