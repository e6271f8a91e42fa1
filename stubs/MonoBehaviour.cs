// Stand-in for UnityEngine's MonoBehaviour (messages found by name, coroutines; see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Runs a behaviour's lifecycle and named messages through reflection. Refresh calls Awake
	/// once, on first activation, then OnEnable or OnDisable on each change of enabled state, and
	/// calls Coroutine.StopAll when inactive. CallMessage takes the overload whose parameter count
	/// matches the arguments, else the first found, and fills missing value-type parameters with
	/// zero values. Method lookups are cached per type and name.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		// Whether the last message about the enabled state was OnEnable.
		internal bool enableSent;

		static readonly Dictionary<(Type, string), MethodInfo[]> messageCache = new Dictionary<(Type, string), MethodInfo[]>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) return null;
			if (!gameObject.activeCached)
			{
				Engine.Log("[Error] Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine);
			Coroutine.running.Add(c);
			c.Step();
			return c;
		}

		// Awake on first activation, then OnEnable/OnDisable when the enabled state changes.
		internal void Refresh(bool active)
		{
			if (destroyed) return;
			if (active && !awoken)
			{
				awoken = true;
				CallMessage("Awake");
			}
			bool enable = active && awoken && enabledValue && gameObject.activeCached;
			if (enable && !enableSent)
			{
				enableSent = true;
				CallMessage("OnEnable");
			}
			else if (!enable && enableSent)
			{
				enableSent = false;
				CallMessage("OnDisable");
			}
			if (!active) Coroutine.StopAll(this);
		}

		internal override void EnabledChanged()
		{
			if (awoken && !Engine.building) Refresh(gameObject.activeCached);
		}

		internal bool HasMessage(string name)
		{
			return Methods(GetType(), name).Length > 0;
		}

		// Calls the method of that name (an IEnumerator result runs as a coroutine); false if there is none.
		internal bool CallMessage(string name, params object[] args)
		{
			MethodInfo[] methods = Methods(GetType(), name);
			if (methods.Length == 0) return false;
			MethodInfo m = methods[0];
			foreach (MethodInfo candidate in methods)
				if (candidate.GetParameters().Length == args.Length)
				{
					m = candidate;
					break;
				}
			ParameterInfo[] ps = m.GetParameters();
			object[] values = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++)
			{
				if (i < args.Length) values[i] = args[i];
				else if (ps[i].ParameterType.IsValueType) values[i] = Activator.CreateInstance(ps[i].ParameterType);
			}
			try
			{
				object result = m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, values, null);
				if (result is IEnumerator routine) StartCoroutine(routine);
			}
			catch (Exception e)
			{
				Engine.LogException(e);
			}
			return true;
		}

		// Instance methods of that name, public or private, most derived first.
		static MethodInfo[] Methods(Type type, string name)
		{
			lock (messageCache)
			{
				if (messageCache.TryGetValue((type, name), out MethodInfo[] cached)) return cached;
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && !m.IsAbstract && !list.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition() && x.GetParameters().Length == m.GetParameters().Length))
							list.Add(m);
				return messageCache[(type, name)] = list.ToArray();
			}
		}
	}
}
