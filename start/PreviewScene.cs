// The Preview scene's builder: four team models (a Hero whose model child has a renderer with the
// shirt and crest materials), their goal posts, four cameras, and the preview's GameManager with
// the managers it reads (shop, stats, replays) and its menu.
using UnityEngine;

public static partial class Scenes
{
	static void BuildPreview()
	{
		KeptManagers();
		Make("StatsManager", typeof(StatsManager));
		Make("ReplayManager", typeof(ReplayManager));
		GameObject menu = Make("Menu", typeof(MenuGame));
		menu.SetActive(false);
		GameManager gm = (GameManager)Make("GameManager", typeof(GameManager)).GetComponent(typeof(GameManager));
		gm.shirtsPreview = true;
		gm.menuObject = menu;
		PreviewManager pm = (PreviewManager)Make("PreviewManager", typeof(PreviewManager)).GetComponent(typeof(PreviewManager));
		pm.cameras = new Camera[4];
		pm.models = new GameObject[4];
		pm.goalPostsLeft = new GameObject[4];
		pm.goalPostsRight = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			pm.cameras[i] = new GameObject("Camera" + i).AddComponent<Camera>();
			pm.models[i] = Make("Model" + i, typeof(Hero));
			GameObject model = Rendered("heroModel", 2);
			model.transform.parent = pm.models[i].transform;
			pm.models[i].GetComponent<Hero>().heroModelObject = model;
			pm.goalPostsLeft[i] = Rendered("GoalPostsLeft" + i, 1);
			pm.goalPostsRight[i] = Rendered("GoalPostsRight" + i, 1);
		}
	}

	// An object with a renderer holding the given number of blank materials.
	static GameObject Rendered(string name, int materials)
	{
		GameObject go = new GameObject(name);
		Material[] list = new Material[materials];
		for (int i = 0; i < materials; i++) list[i] = new Material(Shader.Find("Diffuse"));
		go.AddComponent<Renderer>().sharedMaterials = list;
		return go;
	}
}
