// The Preview scene's builder: four team models (a Hero whose model child has a renderer with the
// shirt and crest materials), their goal posts, four cameras, and the preview's GameManager with
// the managers it reads (shop, stats, replays) and its menu.
using UnityEngine;

public static partial class Scenes
{
	static void BuildPreview()
	{
		PreviewShop();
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

	// The shop the players' slots are sized from (kept, as the lobby makes it), with its prefabs.
	static void PreviewShop()
	{
		GameObject shopObject = Make("ShopManager", typeof(ShopManager));
		ShopManager shop = shopObject.GetComponent<ShopManager>();
		shop.shirtNumbersParent = new GameObject("ShirtNumbers");
		shop.shirtNumbersParent.transform.parent = shopObject.transform;
		shop.itemTemplatesParent = new GameObject("ItemTemplates");
		shop.itemTemplatesParent.transform.parent = shopObject.transform;
		shop.shirtNumberPrefab = new GameObject("ShirtNumber");
		new GameObject("Number").AddComponent<TextMesh>().transform.parent = shop.shirtNumberPrefab.transform;
		Engine.MakePrefab(shop.shirtNumberPrefab);
		shop.itemTemplatePrefab = new GameObject("ItemTemplate");
		shop.itemTemplatePrefab.AddComponent<SpriteRenderer>();
		Engine.MakePrefab(shop.itemTemplatePrefab);
		// As many items as the lobby's shop (the saved item defaults to 9, the last).
		shop.items = new CItem[10];
		for (int i = 0; i < shop.items.Length; i++) shop.items[i] = new CItem { icon = new Sprite() };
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
