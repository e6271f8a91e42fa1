// The Lobby scene's builder: the room list (MenuServerList) with its two backdrops, and the
// managers that the lobby makes and that live on into the game, each on its own object.
using UnityEngine;
using GameSystem;

public static partial class Scenes
{
	// The language flags in TranslationManager's order; each flag button is clicked by this name.
	static readonly string[] languages =
	{
		"English", "Polish", "Turkish", "German", "Portuguese", "SChinese", "TChinese", "Japanese", "Korean",
		"Spanish", "Italian", "French", "Russian", "Thai", "Indonesian", "Ukrainian", "Czech", "Hungarian",
		"Dutch", "Swedish", "Danish", "Finnish", "Romanian", "Norwegian", "Vietnamese", "Greek", "Bulgarian",
	};

	static void BuildLobby()
	{
		Make("TranslationSystem", typeof(TranslationSystem));
		Make("TranslationManager", typeof(TranslationManager));
		Make("AudioManager", typeof(AudioManager));
		Make("ReplayManager", typeof(ReplayManager));
		Make("UniFileBrowser", typeof(UniFileBrowser));

		GameObject shopObject = Make("ShopManager", typeof(ShopManager));
		ShopManager shop = shopObject.GetComponent<ShopManager>();
		// Shirt numbers and item icons hang under the shop's object, which outlives the lobby.
		shop.shirtNumbersParent = new GameObject("ShirtNumbers");
		shop.shirtNumbersParent.transform.parent = shopObject.transform;
		shop.itemTemplatesParent = new GameObject("ItemTemplates");
		shop.itemTemplatesParent.transform.parent = shopObject.transform;
		shop.shirtNumberPrefab = new GameObject("ShirtNumber");
		for (int i = 0; i < 2; i++)
			new GameObject("Number" + i).AddComponent<TextMesh>().transform.parent = shop.shirtNumberPrefab.transform;
		Engine.MakePrefab(shop.shirtNumberPrefab);
		shop.itemTemplatePrefab = new GameObject("ItemTemplate");
		shop.itemTemplatePrefab.AddComponent<SpriteRenderer>();
		Engine.MakePrefab(shop.itemTemplatePrefab);
		// Item 0 is the shirt number and 1 no item; the saved item defaults to 9, the last.
		shop.items = new CItem[10];
		for (int i = 0; i < shop.items.Length; i++)
			shop.items[i] = new CItem { icon = new Sprite { texture = new Texture2D(2, 2) } };
		shop.languageTextures = new Texture[languages.Length];
		for (int i = 0; i < languages.Length; i++) shop.languageTextures[i] = new Texture2D(2, 2) { name = languages[i] };

		MenuServerList list = Make("MenuServerList", typeof(MenuServerList)).GetComponent<MenuServerList>();
		// The stadium shown behind the list: one for filters 0 and 1, one for filter 2.
		list.sceneObjects = new GameObject[] { new GameObject("SceneObject1"), new GameObject("SceneObject2") };
		list.filterSmallIcons = new Texture[] { new Texture2D(2, 2) { name = "filterIcon1" }, new Texture2D(2, 2) { name = "filterIcon2" } };
	}
}
