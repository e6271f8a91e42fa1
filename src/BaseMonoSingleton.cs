/*
 * A component with one shared instance: inst finds the scene's instance or makes one, and the
 * instance lives on across scene loads (the lobby sets the language the game then uses).
 */
using UnityEngine;

namespace GameSystem
{
	public class BaseMonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		static T _inst;

		public static T inst
		{
			get
			{
				if (_inst == null)
				{
					_inst = (T)Object.FindObjectOfType(typeof(T));
					if (_inst == null)
						_inst = new GameObject(typeof(T).Name).AddComponent<T>();
				}
				return _inst;
			}
		}

		protected virtual void Awake()
		{
			if (_inst == null)
				_inst = this as T;
			// A second copy removes itself and leaves its object alone.
			if (_inst != this)
			{
				Destroy(this);
				return;
			}
			DontDestroyOnLoad(gameObject);
		}
	}
}
