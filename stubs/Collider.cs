// Stand-in for UnityEngine's Collider, BoxCollider, SphereCollider and CapsuleCollider (shapes give bounds and contact shapes; see README).
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool isTrigger { get; set; }
		public PhysicMaterial material { get; set; }
		public bool enabled { get; set; } = true;

		public Bounds bounds
		{
			// Bounds are worked out even when enabled is false or the object is inactive, whereas
			// Unity gives an empty Bounds at the origin in those cases.
			get { return WorldBounds(); }
		}

		internal virtual Bounds WorldBounds()
		{
			return new Bounds(transform.position, Vector3.zero);
		}

		// The shape in the world for the physics step; none for a plain Collider.
		internal virtual Shape MakeShape()
		{
			return null;
		}

		// World box around a local box, turned and scaled with the transform.
		internal Bounds BoxBounds(Vector3 center, Vector3 size)
		{
			Vector3 half = Transform.Scale(size, transform.lossyScale) * 0.5f;
			Quaternion r = transform.rotation;
			Vector3 ax = r * new Vector3(half.x, 0, 0);
			Vector3 ay = r * new Vector3(0, half.y, 0);
			Vector3 az = r * new Vector3(0, 0, half.z);
			Vector3 extents = new Vector3(
				Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
				Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
				Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
			return new Bounds(transform.TransformPoint(center), extents * 2f);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;

		internal override Bounds WorldBounds()
		{
			return BoxBounds(center, size);
		}

		internal override Shape MakeShape()
		{
			Vector3 half = Transform.Scale(size, transform.lossyScale) * 0.5f;
			half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
			return Shape.Box(this, transform.TransformPoint(center), transform.rotation, half);
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;

		internal override Bounds WorldBounds()
		{
			Vector3 s = transform.lossyScale;
			float scale = Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			float d = radius * scale * 2f;
			return new Bounds(transform.TransformPoint(center), new Vector3(d, d, d));
		}

		internal override Shape MakeShape()
		{
			Vector3 s = transform.lossyScale;
			float scale = Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			Vector3 c = transform.TransformPoint(center);
			return Shape.Round(this, c, c, radius * scale);
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		// The axis of the capsule: 0 x, 1 y, 2 z.
		public int direction { get; set; } = 1;

		internal override Bounds WorldBounds()
		{
			float d = radius * 2f;
			float h = Math.Max(height, d);
			Vector3 size = direction == 0 ? new Vector3(h, d, d) : direction == 1 ? new Vector3(d, h, d) : new Vector3(d, d, h);
			// This box is scaled by each axis of lossyScale, so under uneven scale it can differ
			// from Unity, whose capsule radius takes the larger of the two cross-axis scales, as
			// MakeShape below does.
			return BoxBounds(center, size);
		}

		// A segment along the axis with the radius around it (a sphere when too short).
		internal override Shape MakeShape()
		{
			Vector3 s = transform.lossyScale;
			float[] scale = { Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z) };
			int axis = Math.Min(Math.Max(direction, 0), 2);
			float r = radius * Math.Max(scale[(axis + 1) % 3], scale[(axis + 2) % 3]);
			float half = Math.Max(0f, height * scale[axis] * 0.5f - r);
			Vector3 along = axis == 0 ? Vector3.right : axis == 1 ? Vector3.up : Vector3.forward;
			Vector3 c = transform.TransformPoint(center);
			Vector3 d = transform.rotation * along * half;
			return Shape.Round(this, c - d, c + d, r);
		}
	}
}
