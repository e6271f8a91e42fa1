// The scene builders: what the editor's scenes and prefabs hold, made as blank placeholders
// with the game's own components and the inspector fields the code reads.
using System;
using System.Reflection;
using GameSystem;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class Scenes
{
	// Build indexes as the game expects them (it checks level 2 for GamePlay).
	public static void Register()
	{
		Engine.RegisterScene("MenuServerList", 0, BuildLobby);
		Engine.RegisterScene("Preview", 1, BuildPreview);
		Engine.RegisterScene("GamePlay", 2, BuildGamePlay);
		Engine.RegisterScene("Pirated", 3, BuildPirated);
	}

	// The language flags in TranslationManager's order; each flag button is clicked by this name.
	static readonly string[] languages =
	{
		"English", "Polish", "Turkish", "German", "Portuguese", "SChinese", "TChinese", "Japanese", "Korean",
		"Spanish", "Italian", "French", "Russian", "Thai", "Indonesian", "Ukrainian", "Czech", "Hungarian",
		"Dutch", "Swedish", "Danish", "Finnish", "Romanian", "Norwegian", "Vietnamese", "Greek", "Bulgarian",
	};

	// The managers the lobby makes and that live on into the game, each on its own object; made
	// only where missing, so a scene started directly has them and a return to the lobby keeps them.
	static void KeptManagers()
	{
		if (Object.FindObjectOfType(typeof(TranslationSystem)) == null) Make("TranslationSystem", typeof(TranslationSystem));
		if (Object.FindObjectOfType(typeof(TranslationManager)) == null) Make("TranslationManager", typeof(TranslationManager));
		if (Object.FindObjectOfType(typeof(AudioManager)) == null) Make("AudioManager", typeof(AudioManager));
		if (Object.FindObjectOfType(typeof(ReplayManager)) == null) Make("ReplayManager", typeof(ReplayManager));
		if (Object.FindObjectOfType(typeof(UniFileBrowser)) == null) Make("UniFileBrowser", typeof(UniFileBrowser));
		if (Object.FindObjectOfType(typeof(ShopManager)) != null) return;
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
	}

	// A new object holding the given components, each with blank art in its inspector fields.
	static GameObject Make(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		foreach (Type t in components) Fill(go.AddComponent(t));
		return go;
	}

	// Gives every empty public field of an art type a blank placeholder named after the field.
	static Component Fill(Component c)
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.GetValue(c) != null && !(f.GetValue(c) is Object o && o == null)) continue;
			object blank = Blank(f.FieldType, f.Name);
			if (blank != null) f.SetValue(c, blank);
		}
		return c;
	}

	static object Blank(Type type, string name)
	{
		if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(2, 2) { name = name };
		if (type == typeof(GUISkin)) return new GUISkin { name = name };
		if (type == typeof(GUIStyle)) return new GUIStyle();
		if (type == typeof(Material)) return new Material(Shader.Find("Diffuse")) { name = name };
		if (type == typeof(AudioClip)) return new AudioClip { name = name };
		return null;
	}
}
