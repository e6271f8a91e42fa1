// Stand-in for UnityEngine's GameObject (registry, components, activation, Find, SendMessage; see README).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		// Every live GameObject, prefabs included, in creation order.
		internal static readonly List<GameObject> all = new List<GameObject>();

		internal readonly List<Component> components = new List<Component>();
		// Active state the behaviours were last told about (OnEnable/OnDisable).
		internal bool activeCached;
		internal bool kept;
		internal bool prefab;

		public GameObject(string name) : this(name, !Engine.building)
		{
		}

		internal GameObject(string name, bool active)
		{
			this.name = name;
			Transform t = new Transform();
			t.go = this;
			components.Add(t);
			transform = t;
			activeCached = active;
			all.Add(this);
		}

		public Transform transform { get; }

		public GameObject gameObject
		{
			get { return this; }
		}

		public string tag { get; set; } = "Untagged";

		public int layer { get; set; }

		public bool activeSelf { get; internal set; } = true;

		public bool activeInHierarchy
		{
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		// Legacy property: reads activeInHierarchy, writes SetActive.
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		// Part of a prefab made by Engine.MakePrefab: no messages, not found by FindObjectsOfType.
		internal bool IsPrefab
		{
			get { return transform.root.gameObject.prefab; }
		}

		public void SetActive(bool value)
		{
			activeSelf = value;
			if (!Engine.building) SyncTree();
		}

		public void SetActiveRecursively(bool state)
		{
			SetActiveFlags(transform, state);
			if (!Engine.building) SyncTree();
		}

		static void SetActiveFlags(Transform t, bool state)
		{
			t.gameObject.activeSelf = state;
			foreach (Transform child in t.children) SetActiveFlags(child, state);
		}

		// Tells the behaviours of this object and its children about a change of active state.
		// The whole tree's state is set first, so an Awake finds its neighbours.
		internal void SyncTree()
		{
			List<GameObject> tree = new List<GameObject>();
			CollectTree(transform, tree);
			SyncAll(tree);
		}

		static void CollectTree(Transform t, List<GameObject> tree)
		{
			tree.Add(t.gameObject);
			foreach (Transform child in t.children) CollectTree(child, tree);
		}

		internal static void SyncAll(List<GameObject> objects)
		{
			foreach (GameObject go in objects)
				if (!go.destroyed) go.activeCached = go.activeInHierarchy && !go.IsPrefab;
			foreach (GameObject go in objects) go.SyncActive();
		}

		// Awake for behaviours that have not woken, OnEnable/OnDisable for a change of state.
		internal void SyncActive()
		{
			if (destroyed) return;
			activeCached = activeInHierarchy && !IsPrefab;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour mb) mb.Refresh(activeCached);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour mb && activeCached && !Engine.building) mb.Refresh(true);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T found) return found;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in components)
				if (c.GetType().Name == type || c.GetType().FullName == type) return c;
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			T[] found = GetComponentsInChildren<T>(false);
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			CollectInChildren(transform, includeInactive, list);
			return list.ToArray();
		}

		static void CollectInChildren<T>(Transform t, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy) return;
			foreach (Component c in t.gameObject.components)
				if (c is T found) list.Add(found);
			foreach (Transform child in t.children) CollectInChildren(child, includeInactive, list);
		}

		// Finds an active object by name, or by a path such as "a/b" (b a child of a).
		public static GameObject Find(string name)
		{
			string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (GameObject go in all)
			{
				if (go.destroyed || !go.activeCached || go.name != parts[0]) continue;
				if (parts.Length == 1) return go;
				Transform t = go.transform.Find(parts[1]);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		// Calls the method on every MonoBehaviour of this object (private ones too).
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour mb && mb.CallMessage(methodName, value)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Engine.Log("[Error] SendMessage " + methodName + " has no receiver!");
		}
	}
}
