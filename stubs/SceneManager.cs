// Stand-in for UnityEngine.SceneManagement's SceneManager (loads through Engine; see README).
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName)
		{
			Engine.RequestLoad(sceneName);
		}
	}
}
