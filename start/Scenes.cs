// The scene builders: what the editor's scenes and prefabs hold, made as blank placeholders
// with the game's own components and the inspector fields the code reads.
using System;
using System.Reflection;
using UnityEngine;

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
			if (f.GetValue(c) != null && !(f.GetValue(c) is UnityEngine.Object o && o == null)) continue;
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
