// Stand-in for UnityEngine's Object (fake null, Destroy at end of frame, Instantiate, Find; see README).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSaveInEditor = 4,
		NotEditable = 8,
		DontSaveInBuild = 16,
		DontUnloadUnusedAsset = 32,
		DontSave = 52,
		HideAndDontSave = 61
	}

	public class Object
	{
		string objectName = "";
		internal bool destroyed;
		internal bool destroyQueued;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public HideFlags hideFlags { get; set; }

		// A destroyed Object equals null, like Unity's.
		public static bool operator ==(Object x, Object y)
		{
			bool xNull = (object)x == null || x.destroyed;
			bool yNull = (object)y == null || y.destroyed;
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return (object)exists != null && !exists.destroyed;
		}

		public static void Destroy(Object obj)
		{
			if ((object)obj == null || obj.destroyed || obj.destroyQueued) return;
			obj.destroyQueued = true;
			Engine.destroyQueue.Add(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.kept = true;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Clone(original, true, position, rotation);
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in FindObjects(type, false)) return o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in FindObjects(typeof(T), false)) list.Add((T)o);
			return list.ToArray();
		}

		// GameObjects and components of the given type; inactive and prefab ones only when all is set.
		internal static IEnumerable<Object> FindObjects(Type type, bool all)
		{
			foreach (GameObject go in GameObject.all.ToArray())
			{
				if (go.destroyed || (!all && !go.activeCached)) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.components.ToArray())
					if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			GameObject go = original as GameObject ?? (original as Component)?.gameObject;
			if (go == null)
			{
				// An Object that is neither a GameObject nor a Component is copied field by field,
				// so its arrays and other referenced objects stay shared with the original. Unity
				// instead gives the copy its own serialized data.
				Object copy = (Object)original.MemberwiseClone();
				copy.destroyed = false;
				copy.destroyQueued = false;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CloneTree(go, null, map);
			root.name = go.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields((Component)pair.Key, (Component)pair.Value, map);
			if (place)
			{
				root.transform.localPosition = position;
				root.transform.localRotation = rotation;
			}
			if (!Engine.building) root.SyncTree();
			return map[original];
		}

		// Copies the GameObjects and makes each component, without Awake; fields come after.
		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name, false);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.hideFlags = source.hideFlags;
			copy.activeSelf = source.activeSelf;
			Transform t = copy.transform;
			t.localPosition = source.transform.localPosition;
			t.localRotation = source.transform.localRotation;
			t.localScale = source.transform.localScale;
			if (parent != null) t.AttachTo(parent);
			map[source] = copy;
			map[source.transform] = t;
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = copy;
				copy.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in source.transform.children)
				CloneTree(child.gameObject, t, map);
			return copy;
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		// Shallow copy of every field below the engine's own base classes; references into the
		// cloned hierarchy (also inside arrays) point to the clones.
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour b) ((Behaviour)to).enabledValue = b.enabledValue;
			// Unity copies only serialized fields and leaves private non-serialized ones at their
			// defaults; this stub copies every instance field. Arrays whose elements are not
			// Objects, and lists, stay shared with the original here rather than being duplicated.
			foreach (FieldInfo f in Fields(from.GetType()))
			{
				object v = f.GetValue(from);
				if (v is Object o && map.TryGetValue(o, out Object mapped)) v = mapped;
				else if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
				{
					Array copy = (Array)a.Clone();
					for (int i = 0; i < copy.Length; i++)
						if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object m)) copy.SetValue(m, i);
					v = copy;
				}
				f.SetValue(to, v);
			}
		}

		static FieldInfo[] Fields(Type type)
		{
			if (fieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
			return fieldCache[type] = list.ToArray();
		}
	}
}
