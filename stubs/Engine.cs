// The engine's own part, driven by the start program: scenes, frames, input, log (no Unity counterpart; see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
	public static class Engine
	{
		class Scene
		{
			public string name;
			public int index;
			public Action builder;
		}

		static readonly List<Scene> scenes = new List<Scene>();
		static string dataFolder;
		static string pendingLoad;
		static readonly object logLock = new object();

		// True while a scene builder runs: Awake/OnEnable wait until it returns.
		internal static bool building;
		internal static readonly List<Object> destroyQueue = new List<Object>();

		// What Resources.Load finds, by path.
		public static readonly Dictionary<string, Object> Resources = new Dictionary<string, Object>();

		// Script execution order (lower first, default 0), as the project settings would give it.
		public static readonly Dictionary<Type, int> ExecutionOrder = new Dictionary<Type, int>();

		public static bool QuitRequested { get; internal set; }

		public static string SceneName { get; private set; }

		// HTTP downloads (WWW) still running: they end in real time, not in frames.
		public static int DownloadsRunning
		{
			get { return Volatile.Read(ref WWW.running); }
		}

		// The run's data folder (PlayerPrefs, Application.dataPath); a fresh temp folder by default.
		public static string DataFolder
		{
			get
			{
				if (dataFolder == null) DataFolder = Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N"));
				return dataFolder;
			}
			set
			{
				dataFolder = Path.GetFullPath(value);
				Directory.CreateDirectory(dataFolder);
				PlayerPrefs.values = null;
			}
		}

		public static void Log(string line)
		{
			lock (logLock) Console.WriteLine(line);
		}

		internal static void LogException(Exception e)
		{
			Log("[Exception] " + e);
		}

		public static void RegisterScene(string name, int buildIndex, Action builder)
		{
			scenes.Add(new Scene { name = name, index = buildIndex, builder = builder });
		}

		public static void LoadScene(string name)
		{
			Load(scenes.Find(s => s.name == name), name);
		}

		public static void LoadScene(int index)
		{
			Load(scenes.Find(s => s.index == index), index.ToString());
		}

		// A load asked for by the game happens at the end of the frame.
		internal static void RequestLoad(string name)
		{
			pendingLoad = name;
		}

		// Destroys what is not kept, builds the scene, wakes it, then sends OnLevelWasLoaded.
		static void Load(Scene scene, string asked)
		{
			if (scene == null)
			{
				Log("[Error] Scene '" + asked + "' is not registered.");
				return;
			}
			foreach (GameObject go in GameObject.all.ToArray())
				if (!go.destroyed && go.transform.parent == null && !go.kept && !go.prefab) DestroyNow(go);
			FlushDestroys();
			SceneName = scene.name;
			building = true;
			try
			{
				scene.builder();
			}
			finally
			{
				building = false;
			}
			GameObject.SyncAll(new List<GameObject>(GameObject.all));
			SendToAll("OnLevelWasLoaded", scene.index);
		}

		// Takes the object and its children out of the scene: a prefab to Instantiate.
		public static void MakePrefab(GameObject go)
		{
			go.transform.root.gameObject.prefab = true;
			if (!building) go.SyncTree();
		}

		// One frame of 1/60 s virtual time.
		public static void Frame()
		{
			Time.BeginFrame();
			StartPass();
			while (Time.BeginFixedStep())
			{
				Call("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				Time.EndFixedStep();
			}
			StartPass();
			Call("Update");
			Coroutine.RunAll();
			Call("LateUpdate");
			GuiScreen.BeginFrame();
			Call("OnGUI");
			GuiScreen.EndFrame();
			Network.Poll();
			FlushDestroys();
			PlayerPrefs.WriteIfChanged();
			Input.EndFrame();
			if (pendingLoad != null)
			{
				string name = pendingLoad;
				pendingLoad = null;
				LoadScene(name);
			}
		}

		// Sends a message to every behaviour of the active objects (network and scene messages).
		internal static void SendToAll(string message, params object[] args)
		{
			foreach (MonoBehaviour mb in Behaviours(message, false))
				if (mb.gameObject.activeCached && !mb.destroyed) mb.CallMessage(message, args);
		}

		// Behaviours of active objects that have the message, in execution order.
		static List<MonoBehaviour> Behaviours(string message, bool enabledOnly)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in GameObject.all.ToArray())
			{
				if (go.destroyed || !go.activeCached) continue;
				foreach (Component c in go.components)
					if (c is MonoBehaviour mb && (!enabledOnly || mb.enabledValue) && mb.HasMessage(message)) list.Add(mb);
			}
			if (ExecutionOrder.Count == 0) return list;
			return list.OrderBy(mb => ExecutionOrder.TryGetValue(mb.GetType(), out int order) ? order : 0).ToList();
		}

		// Start, once, for enabled behaviours before their first update.
		static void StartPass()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in GameObject.all.ToArray())
			{
				if (go.destroyed || !go.activeCached) continue;
				foreach (Component c in go.components)
					if (c is MonoBehaviour mb && mb.awoken && !mb.started && mb.enabledValue) list.Add(mb);
			}
			if (ExecutionOrder.Count > 0)
				list = list.OrderBy(mb => ExecutionOrder.TryGetValue(mb.GetType(), out int order) ? order : 0).ToList();
			foreach (MonoBehaviour mb in list)
			{
				if (mb.started || !mb.enabledValue || !mb.gameObject.activeCached || mb.destroyed) continue;
				mb.started = true;
				mb.CallMessage("Start");
			}
		}

		static void Call(string message)
		{
			foreach (MonoBehaviour mb in Behaviours(message, true))
				if (mb.started && mb.enabledValue && mb.gameObject.activeCached && !mb.destroyed) mb.CallMessage(message);
		}

		static void FlushDestroys()
		{
			while (destroyQueue.Count > 0)
			{
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
		}

		static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject go)
			{
				go.transform.AttachTo(null);
				DestroyTree(go);
			}
			else if (o is Transform) Log("[Error] Destroying the transform component is not permitted.");
			else if (o is Component c)
			{
				if (c is MonoBehaviour mb) Retire(mb);
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
			else o.destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb) Retire(mb);
			foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
			foreach (Component c in go.components) c.destroyed = true;
			go.destroyed = true;
			go.activeCached = false;
			GameObject.all.Remove(go);
		}

		// OnDisable and OnDestroy for a behaviour that goes away; its coroutines stop.
		static void Retire(MonoBehaviour mb)
		{
			if (mb.enableSent)
			{
				mb.enableSent = false;
				mb.CallMessage("OnDisable");
			}
			if (mb.awoken) mb.CallMessage("OnDestroy");
			Coroutine.StopAll(mb);
		}

		public static void KeyDown(KeyCode key)
		{
			Hold(key);
			Input.tapped.Add(key);
		}

		public static void Hold(KeyCode key)
		{
			if (Input.keysHeld.Add(key)) Input.keysDownThisFrame.Add(key);
		}

		public static void Release(KeyCode key)
		{
			if (Input.keysHeld.Remove(key)) Input.keysUpThisFrame.Add(key);
		}

		// Mouse position in screen pixels, from the bottom left like Unity's.
		public static void MouseMove(float x, float y)
		{
			Input.mousePosition = new Vector3(x, y, 0);
		}

		public static void MouseClick(int button)
		{
			MouseHold(button);
			Input.mouseTapped.Add(button);
		}

		public static void MouseHold(int button)
		{
			if (Input.mouseHeld.Add(button)) Input.mouseDownThisFrame.Add(button);
		}

		public static void MouseRelease(int button)
		{
			if (Input.mouseHeld.Remove(button)) Input.mouseUpThisFrame.Add(button);
		}
	}
}
