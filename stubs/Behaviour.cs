// Stand-in for UnityEngine's Behaviour (a component that can be enabled; see README).
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool enabledValue = true;

		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value) return;
				enabledValue = value;
				EnabledChanged();
			}
		}

		internal virtual void EnabledChanged()
		{
		}
	}
}
