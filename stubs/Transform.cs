// Stand-in for UnityEngine's Transform (hierarchy, local and world position/rotation/scale; see README).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World = 0,
		Self = 1
	}

	public class Transform : Component
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; } = Vector3.zero;
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		internal Transform()
		{
		}

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				// Keeps the world position, rotation and (roughly) scale, like Unity.
				Vector3 p = position;
				Quaternion r = rotation;
				Vector3 s = lossyScale;
				AttachTo(value);
				position = p;
				rotation = r;
				Vector3 ps = value != null ? value.lossyScale : Vector3.one;
				localScale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
				if (!Engine.building) gameObject.SyncTree();
			}
		}

		// Sets the parent without changing the local values.
		internal void AttachTo(Transform newParent)
		{
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = newParent;
			if (newParent != null) newParent.children.Add(this);
		}

		internal Transform root
		{
			get { return parentTransform == null ? this : parentTransform.root; }
		}

		public int childCount
		{
			get { return children.Count; }
		}

		/// <summary>
		/// An index out of range throws the list's ArgumentOutOfRangeException in this stub, where
		/// Unity throws a UnityException saying the child is out of bounds.
		/// </summary>
		public Transform GetChild(int index)
		{
			return children[index];
		}

		// A child by name, or a path of names such as "a/b".
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in t.children)
					if (child.name == part)
					{
						next = child;
						break;
					}
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.parentTransform)
				if (t == parent) return true;
			return false;
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
		}

		/// <summary>
		/// This stub gives localEulerAngles a getter only, unlike Unity, where it can also be set.
		/// </summary>
		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
		}

		// Product of the scales up the hierarchy (rotation ignored).
		internal Vector3 lossyScale
		{
			get
			{
				Vector3 s = localScale;
				return parentTransform == null ? s : Scale(s, parentTransform.lossyScale);
			}
		}

		/// <summary>
		/// TransformPoint and InverseTransformPoint are internal in this stub, while Unity's are
		/// public.
		/// </summary>
		internal Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = localPosition + localRotation * Scale(p, localScale);
			return parentTransform == null ? local : parentTransform.TransformPoint(local);
		}

		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentTransform != null) p = parentTransform.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRotation) * (p - localPosition);
			Vector3 s = localScale;
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}

		public void Rotate(Vector3 eulers)
		{
			Rotate(eulers, Space.Self);
		}

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers.x, eulers.y, eulers.z);
			if (relativeTo == Space.Self) localRotation = localRotation * q;
			else rotation = q * rotation;
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		// Turns the forward (z) axis to the point, with the world up as up.
		public void LookAt(Vector3 worldPosition)
		{
			Vector3 f = worldPosition - position;
			if (f.sqrMagnitude < 1e-12f) return;
			f = f.normalized;
			Vector3 r = Cross(new Vector3(0, 1, 0), f);
			r = r.sqrMagnitude < 1e-12f ? new Vector3(1, 0, 0) : r.normalized;
			Vector3 u = Cross(f, r);
			rotation = FromAxes(r, u, f);
		}

		// Rotation whose matrix has the columns r, u, f.
		static Quaternion FromAxes(Vector3 r, Vector3 u, Vector3 f)
		{
			Quaternion q = new Quaternion();
			float trace = r.x + u.y + f.z;
			if (trace > 0)
			{
				float s = (float)Math.Sqrt(trace + 1) * 2;
				q.w = 0.25f * s;
				q.x = (u.z - f.y) / s;
				q.y = (f.x - r.z) / s;
				q.z = (r.y - u.x) / s;
			}
			else if (r.x > u.y && r.x > f.z)
			{
				float s = (float)Math.Sqrt(1 + r.x - u.y - f.z) * 2;
				q.w = (u.z - f.y) / s;
				q.x = 0.25f * s;
				q.y = (u.x + r.y) / s;
				q.z = (f.x + r.z) / s;
			}
			else if (u.y > f.z)
			{
				float s = (float)Math.Sqrt(1 + u.y - r.x - f.z) * 2;
				q.w = (f.x - r.z) / s;
				q.x = (u.x + r.y) / s;
				q.y = 0.25f * s;
				q.z = (f.y + u.z) / s;
			}
			else
			{
				float s = (float)Math.Sqrt(1 + f.z - r.x - u.y) * 2;
				q.w = (r.y - u.x) / s;
				q.x = (f.x + r.z) / s;
				q.y = (f.y + u.z) / s;
				q.z = 0.25f * s;
			}
			return q;
		}

		static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		internal static Vector3 Scale(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		static float Div(float a, float b)
		{
			return b == 0 ? 0 : a / b;
		}
	}
}
