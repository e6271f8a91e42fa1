// Stand-in for UnityEngine's Collision, ContactPoint and RaycastHit (contact data the physics step fills).
namespace UnityEngine
{
	public class Collision
	{
		public GameObject gameObject { get; internal set; }
		public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
		public Vector3 relativeVelocity { get; internal set; }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
	}

	public struct RaycastHit
	{
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
		public Rigidbody rigidbody { get; internal set; }
		public Transform transform { get; internal set; }
	}
}
