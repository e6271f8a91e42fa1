// Stand-in for UnityEngine's Debug (prints to stdout through Engine.Log).
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Engine.Log("[Debug] " + message);
		}

		public static void LogWarning(object message)
		{
			Engine.Log("[Warning] " + message);
		}

		public static void LogError(object message)
		{
			Engine.Log("[Error] " + message);
		}
	}
}
