// Stand-in for UnityEngine's Resources (Engine.Resources table; see README).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (Engine.Resources.TryGetValue(path, out Object o) && o && systemTypeInstance.IsInstanceOfType(o)) return o;
			return null;
		}

		// Inactive objects and prefabs too.
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return new List<Object>(Object.FindObjects(type, true)).ToArray();
		}
	}
}
