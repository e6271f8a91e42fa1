// The Lobby scene's builder: the room list (MenuServerList) with its two backdrops, and the
// managers that live on into the game (Scenes.KeptManagers).
using UnityEngine;

public static partial class Scenes
{
	static void BuildLobby()
	{
		KeptManagers();

		MenuServerList list = Make("MenuServerList", typeof(MenuServerList)).GetComponent<MenuServerList>();
		// The stadium shown behind the list: one for filters 0 and 1, one for filter 2.
		list.sceneObjects = new GameObject[] { new GameObject("SceneObject1"), new GameObject("SceneObject2") };
		list.filterSmallIcons = new Texture[] { new Texture2D(2, 2) { name = "filterIcon1" }, new Texture2D(2, 2) { name = "filterIcon2" } };
	}
}
