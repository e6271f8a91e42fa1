// Stand-in for UnityEngine's Rigidbody (plain physics data, moved by Physics.Step; see README).
namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezePosition = 14,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public enum CollisionDetectionMode
	{
		Discrete = 0,
		Continuous = 1,
		ContinuousDynamic = 2
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; } = Vector3.zero;
		public Vector3 angularVelocity { get; set; } = Vector3.zero;
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool isKinematic { get; set; }
		public RigidbodyConstraints constraints { get; set; }
		public Vector3 centerOfMass { get; set; } = Vector3.zero;
		public CollisionDetectionMode collisionDetectionMode { get; set; }

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Vector3 worldCenterOfMass
		{
			get { return transform.position + transform.rotation * centerOfMass; }
		}

		public void MovePosition(Vector3 position)
		{
			transform.position = position;
		}

		// Applied at once, as one fixed step's worth for Force and Acceleration.
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (!isKinematic) velocity = velocity + Change(force, mode);
		}

		// Torque acts like a force on the angular velocity (no inertia tensor here).
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			if (!isKinematic) angularVelocity = angularVelocity + Change(torque, mode);
		}

		Vector3 Change(Vector3 f, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: return f * (Time.fixedDeltaTime / mass);
				case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
				case ForceMode.Impulse: return f / mass;
				default: return f;
			}
		}

		// No collision queries here yet.
		public bool SweepTest(Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}
}
