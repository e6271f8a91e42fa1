// Stand-in for UnityEngine's Physics (gravity and the plain fixed step: bodies, contacts, triggers; see README).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

		// Unity's defaults: slower approaches do not bounce; closer shapes touch.
		const float bounceThreshold = 2f;
		const float contactOffset = 0.01f;
		// A body moves at most half its thinnest shape per sub-step, up to this many sub-steps.
		const int maxSubsteps = 32;

		// Two colliders touching in one step: the first contact seen.
		class Contact
		{
			public Shape a, b;
			public Vector3 point;
			// From b to a.
			public Vector3 normal;
			// Velocity of a minus that of b before the contact.
			public Vector3 relativeVelocity;
		}

		struct Hit
		{
			public Vector3 point, normal;
			public float depth;
		}

		// A collider pair in either order.
		struct Pair : IEquatable<Pair>
		{
			readonly Collider a, b;

			public Pair(Collider a, Collider b)
			{
				this.a = a;
				this.b = b;
			}

			public bool Equals(Pair o)
			{
				return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b) || ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a);
			}

			public override bool Equals(object o)
			{
				return o is Pair p && Equals(p);
			}

			public override int GetHashCode()
			{
				return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
			}
		}

		static Dictionary<Pair, Contact> touching = new Dictionary<Pair, Contact>();
		static Dictionary<Pair, Contact> triggering = new Dictionary<Pair, Contact>();

		// One fixed step: moves every non-kinematic body of the scene, resolves contacts, then sends
		// the trigger and collision messages.
		internal static void Step(float dt)
		{
			List<Rigidbody> moving = new List<Rigidbody>();
			foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
				if (!rb.isKinematic) moving.Add(rb);
			List<Shape> shapes = Shapes(out int bodied);
			int steps = Substeps(shapes, dt);
			Dictionary<Pair, Contact> contacts = new Dictionary<Pair, Contact>();
			Dictionary<Pair, Contact> overlaps = new Dictionary<Pair, Contact>();
			for (int step = 0; step < steps; step++)
			{
				foreach (Rigidbody rb in moving) Integrate(rb, dt / steps);
				for (int i = 0; i < bodied; i++)
					if (Moving(shapes[i].body) != null) shapes[i] = Remake(shapes[i]);
				for (int i = 0; i < bodied; i++)
					for (int j = i + 1; j < shapes.Count; j++)
						Check(shapes[i], shapes[j], shapes, contacts, overlaps);
			}
			Send(overlaps, ref triggering, "OnTriggerEnter", "OnTriggerStay", "OnTriggerExit", false);
			Send(contacts, ref touching, "OnCollisionEnter", "OnCollisionStay", "OnCollisionExit", true);
		}

		static void Integrate(Rigidbody rb, float dt)
		{
			Vector3 v = Free(rb, (rb.velocity + gravity * dt) * Math.Max(0f, 1f - rb.drag * dt));
			rb.velocity = v;
			rb.transform.position = rb.transform.position + v * dt;

			Vector3 w = FreeTurn(rb, rb.angularVelocity * Math.Max(0f, 1f - rb.angularDrag * dt));
			rb.angularVelocity = w;
			float speed = w.magnitude;
			if (speed > 0) rb.transform.rotation = Quaternion.AngleAxis(speed * dt * 57.29578f, w / speed) * rb.transform.rotation;
		}

		// Zeroes the frozen position axes.
		static Vector3 Free(Rigidbody rb, Vector3 v)
		{
			RigidbodyConstraints c = rb.constraints;
			if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
			if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
			if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
			return v;
		}

		// Zeroes the frozen rotation axes.
		static Vector3 FreeTurn(Rigidbody rb, Vector3 w)
		{
			RigidbodyConstraints c = rb.constraints;
			if ((c & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0;
			if ((c & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0;
			if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0;
			return w;
		}

		// Shapes of the enabled colliders of active objects, each with its body; those with a body first.
		static List<Shape> Shapes(out int bodied)
		{
			List<Shape> list = new List<Shape>(), still = new List<Shape>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled) continue;
				Shape s = c.MakeShape();
				if (s == null) continue;
				s.body = BodyOf(c);
				(s.body != null ? list : still).Add(s);
			}
			bodied = list.Count;
			list.AddRange(still);
			return list;
		}

		// The shape again where the body has moved it.
		static Shape Remake(Shape s)
		{
			Shape moved = s.collider.MakeShape();
			moved.body = s.body;
			return moved;
		}

		// The Rigidbody on the collider's object or its nearest parent.
		static Rigidbody BodyOf(Collider c)
		{
			for (Transform t = c.transform; t != null; t = t.parent)
			{
				Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
				if (rb != null) return rb;
			}
			return null;
		}

		static Rigidbody Moving(Rigidbody rb)
		{
			return rb != null && !rb.isKinematic ? rb : null;
		}

		static int Substeps(List<Shape> shapes, float dt)
		{
			double n = 1;
			foreach (Shape s in shapes)
			{
				Rigidbody rb = Moving(s.body);
				if (rb != null) n = Math.Max(n, rb.velocity.magnitude * dt / (0.5f * Math.Max(s.Thickness, 0.01f)));
			}
			return (int)Math.Min(Math.Ceiling(n), maxSubsteps);
		}

		// Triggers need a body on one side; solid contacts a moving body. Colliders of one body never meet.
		static void Check(Shape a, Shape b, List<Shape> shapes, Dictionary<Pair, Contact> contacts, Dictionary<Pair, Contact> overlaps)
		{
			if (a.body == null && b.body == null || a.body != null && ReferenceEquals(a.body, b.body)) return;
			bool trigger = a.collider.isTrigger || b.collider.isTrigger;
			if (!trigger && Moving(a.body) == null && Moving(b.body) == null) return;
			if (a.min.x > b.max.x + contactOffset || b.min.x > a.max.x + contactOffset ||
				a.min.y > b.max.y + contactOffset || b.min.y > a.max.y + contactOffset ||
				a.min.z > b.max.z + contactOffset || b.min.z > a.max.z + contactOffset) return;
			if (!Touch(a, b, out Hit hit)) return;
			Pair key = new Pair(a.collider, b.collider);
			if (trigger)
			{
				if (hit.depth > 0 && !overlaps.ContainsKey(key)) overlaps[key] = new Contact { a = a, b = b, point = hit.point, normal = hit.normal };
				return;
			}
			Resolve(a, b, hit, key, shapes, contacts);
		}

		// Pushes the bodies apart by their masses, then bounces and rubs the approach at the contact.
		static void Resolve(Shape a, Shape b, Hit hit, Pair key, List<Shape> shapes, Dictionary<Pair, Contact> contacts)
		{
			Rigidbody ra = Moving(a.body), rb = Moving(b.body);
			float ia = ra != null ? 1f / ra.mass : 0f, ib = rb != null ? 1f / rb.mass : 0f;
			Vector3 n = hit.normal;
			Vector3 va = ra != null ? ra.velocity : Vector3.zero, vb = rb != null ? rb.velocity : Vector3.zero;
			if (!contacts.ContainsKey(key)) contacts[key] = new Contact { a = a, b = b, point = hit.point, normal = n, relativeVelocity = va - vb };
			if (hit.depth > 0)
			{
				float share = hit.depth / (ia + ib);
				if (ra != null) Shift(ra, n * (share * ia), shapes);
				if (rb != null) Shift(rb, n * (-share * ib), shapes);
			}

			// A sphere turns with the tangent push, so a ball rolls instead of sliding to a stop.
			Vector3 armA = Arm(a, ra, hit.point), armB = Arm(b, rb, hit.point);
			Vector3 wa = ra != null ? ra.angularVelocity : Vector3.zero, wb = rb != null ? rb.angularVelocity : Vector3.zero;
			Vector3 rel = va + Cross(wa, armA) - vb - Cross(wb, armB);
			float vn = Vector3.Dot(rel, n);
			if (vn >= 0) return;
			float e = Combine(Bounciness(a), Bounciness(b), BounceMode(a), BounceMode(b));
			if (-vn < bounceThreshold) e = 0;
			float jn = -(1 + e) * vn / (ia + ib);
			Vector3 impulse = n * jn;
			Vector3 slip = rel - n * vn;
			float slipSpeed = slip.magnitude;
			if (slipSpeed > 1e-6f)
			{
				float mu = Combine(Friction(a), Friction(b), FrictionMode(a), FrictionMode(b));
				float k = ia + ib + (armA != Vector3.zero ? 2.5f * ia : 0f) + (armB != Vector3.zero ? 2.5f * ib : 0f);
				Vector3 rub = slip * (-Math.Min(slipSpeed / k, mu * jn) / slipSpeed);
				impulse = impulse + rub;
				if (armA != Vector3.zero) ra.angularVelocity = FreeTurn(ra, wa + Cross(armA, rub) * (ia / (0.4f * a.radius * a.radius)));
				if (armB != Vector3.zero) rb.angularVelocity = FreeTurn(rb, wb - Cross(armB, rub) * (ib / (0.4f * b.radius * b.radius)));
			}
			if (ra != null) ra.velocity = Free(ra, va + impulse * ia);
			if (rb != null) rb.velocity = Free(rb, vb - impulse * ib);
		}

		// From a moving sphere's centre to the contact point; zero for other shapes.
		static Vector3 Arm(Shape s, Rigidbody rb, Vector3 point)
		{
			if (rb == null || s.box || s.a != s.b || s.radius <= 0) return Vector3.zero;
			return point - s.a;
		}

		// Moves the body (and its shapes) by d, less the frozen axes.
		static void Shift(Rigidbody rb, Vector3 d, List<Shape> shapes)
		{
			d = Free(rb, d);
			rb.transform.position = rb.transform.position + d;
			foreach (Shape s in shapes)
				if (ReferenceEquals(s.body, rb)) s.Move(d);
		}

		// Unity's defaults for a collider without a material.
		static float Bounciness(Shape s)
		{
			return s.collider.material != null ? s.collider.material.bounciness : 0f;
		}

		static float Friction(Shape s)
		{
			return s.collider.material != null ? s.collider.material.dynamicFriction : 0.6f;
		}

		static PhysicMaterialCombine BounceMode(Shape s)
		{
			return s.collider.material != null ? s.collider.material.bounceCombine : PhysicMaterialCombine.Average;
		}

		static PhysicMaterialCombine FrictionMode(Shape s)
		{
			return s.collider.material != null ? s.collider.material.frictionCombine : PhysicMaterialCombine.Average;
		}

		// Two different modes: the later of Average, Minimum, Multiply, Maximum wins (as in PhysX).
		static float Combine(float x, float y, PhysicMaterialCombine mx, PhysicMaterialCombine my)
		{
			switch (Rank(mx) >= Rank(my) ? mx : my)
			{
				case PhysicMaterialCombine.Minimum: return Math.Min(x, y);
				case PhysicMaterialCombine.Maximum: return Math.Max(x, y);
				case PhysicMaterialCombine.Multiply: return x * y;
				default: return (x + y) * 0.5f;
			}
		}

		static int Rank(PhysicMaterialCombine m)
		{
			return m == PhysicMaterialCombine.Average ? 0 : m == PhysicMaterialCombine.Minimum ? 1 : m == PhysicMaterialCombine.Multiply ? 2 : 3;
		}

		// Enter for new pairs, Stay for lasting ones, Exit for pairs apart whose colliders still take part.
		static void Send(Dictionary<Pair, Contact> now, ref Dictionary<Pair, Contact> before, string enter, string stay, string exit, bool collision)
		{
			Dictionary<Pair, Contact> last = before;
			before = now;
			foreach (KeyValuePair<Pair, Contact> kv in now)
				Notify(kv.Value, last.ContainsKey(kv.Key) ? stay : enter, collision, true);
			foreach (KeyValuePair<Pair, Contact> kv in last)
				if (!now.ContainsKey(kv.Key) && Live(kv.Value.a.collider) && Live(kv.Value.b.collider))
					Notify(kv.Value, exit, collision, false);
		}

		static bool Live(Collider c)
		{
			return c != null && c.enabled && c.gameObject.activeCached;
		}

		// Collisions go to each side's body object (or the collider's if it has none), triggers to
		// each collider's object and its body's object.
		static void Notify(Contact c, string message, bool collision, bool touch)
		{
			if (collision)
			{
				Deliver(Owner(c.a), message, Report(c.b, c.point, c.normal, -c.relativeVelocity, touch));
				Deliver(Owner(c.b), message, Report(c.a, c.point, -c.normal, c.relativeVelocity, touch));
				return;
			}
			Deliver(c.a.collider.gameObject, message, c.b.collider);
			if (c.a.body != null && c.a.body.gameObject != c.a.collider.gameObject) Deliver(c.a.body.gameObject, message, c.b.collider);
			Deliver(c.b.collider.gameObject, message, c.a.collider);
			if (c.b.body != null && c.b.body.gameObject != c.b.collider.gameObject) Deliver(c.b.body.gameObject, message, c.a.collider);
		}

		static GameObject Owner(Shape s)
		{
			return s.body != null ? s.body.gameObject : s.collider.gameObject;
		}

		// The Collision one side receives about the other: the normal points at the receiver.
		static Collision Report(Shape other, Vector3 point, Vector3 normal, Vector3 relativeVelocity, bool touch)
		{
			Collision c = new Collision();
			c.gameObject = Owner(other);
			c.relativeVelocity = relativeVelocity;
			if (touch) c.contacts = new[] { new ContactPoint { point = point, normal = normal } };
			return c;
		}

		static void Deliver(GameObject go, string message, object arg)
		{
			if (go != null && go.activeCached) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		// Contact of a with b: the normal points from b to a, depth > 0 when they overlap.
		static bool Touch(Shape a, Shape b, out Hit hit)
		{
			if (a.box && b.box) return Boxes(a, b, out hit);
			if (b.box) return RoundBox(a, b, out hit);
			if (!a.box) return Rounds(a, b, out hit);
			bool touch = RoundBox(b, a, out hit);
			hit.normal = -hit.normal;
			return touch;
		}

		static bool Rounds(Shape a, Shape b, out Hit hit)
		{
			ClosestPoints(a.a, a.b, b.a, b.b, out Vector3 p, out Vector3 q);
			Vector3 d = p - q;
			float dist = d.magnitude;
			hit = new Hit();
			hit.depth = a.radius + b.radius - dist;
			if (hit.depth < -contactOffset) return false;
			hit.normal = dist > 1e-6f ? d / dist : Vector3.up;
			hit.point = q + hit.normal * (b.radius - hit.depth * 0.5f);
			return true;
		}

		// A sphere or capsule against a box: the segment point nearest the box, as a sphere.
		static bool RoundBox(Shape a, Shape b, out Hit hit)
		{
			Vector3 s = Closest(a.a, a.b, b.center);
			if (a.a != a.b)
				for (int i = 0; i < 4; i++) s = Closest(a.a, a.b, ClampToBox(b, s));
			hit = new Hit();
			Vector3 d = s - b.center;
			float[] local = new float[3];
			float[] half = { b.half.x, b.half.y, b.half.z };
			for (int i = 0; i < 3; i++) local[i] = Vector3.Dot(d, b.axes[i]);
			Vector3 q = ClampToBox(b, s);
			Vector3 off = s - q;
			float dist = off.magnitude;
			if (dist > 1e-6f)
			{
				hit.depth = a.radius - dist;
				if (hit.depth < -contactOffset) return false;
				hit.normal = off / dist;
				hit.point = q;
				return true;
			}
			// The centre is inside: out through the nearest face.
			int k = 0;
			for (int i = 1; i < 3; i++)
				if (half[i] - Math.Abs(local[i]) < half[k] - Math.Abs(local[k])) k = i;
			float gap = half[k] - Math.Abs(local[k]);
			hit.normal = local[k] < 0 ? -b.axes[k] : b.axes[k];
			hit.depth = a.radius + gap;
			hit.point = s + hit.normal * gap;
			return true;
		}

		// Two boxes: the face axis of least overlap (edge pairs are not tested).
		static bool Boxes(Shape a, Shape b, out Hit hit)
		{
			hit = new Hit();
			hit.depth = float.MaxValue;
			Vector3 d = a.center - b.center;
			for (int i = 0; i < 6; i++)
			{
				Vector3 axis = i < 3 ? a.axes[i] : b.axes[i - 3];
				float dist = Vector3.Dot(d, axis);
				float depth = Reach(a, axis) + Reach(b, axis) - Math.Abs(dist);
				if (depth < -contactOffset) return false;
				if (depth < hit.depth)
				{
					hit.depth = depth;
					hit.normal = dist < 0 ? -axis : axis;
				}
			}
			// The middle of the overlap of the two world boxes.
			hit.point = new Vector3(
				(Math.Max(a.min.x, b.min.x) + Math.Min(a.max.x, b.max.x)) * 0.5f,
				(Math.Max(a.min.y, b.min.y) + Math.Min(a.max.y, b.max.y)) * 0.5f,
				(Math.Max(a.min.z, b.min.z) + Math.Min(a.max.z, b.max.z)) * 0.5f);
			return true;
		}

		// Half the length of the box's shadow on the axis.
		static float Reach(Shape s, Vector3 axis)
		{
			return Math.Abs(Vector3.Dot(s.axes[0], axis)) * s.half.x + Math.Abs(Vector3.Dot(s.axes[1], axis)) * s.half.y + Math.Abs(Vector3.Dot(s.axes[2], axis)) * s.half.z;
		}

		static Vector3 ClampToBox(Shape b, Vector3 p)
		{
			Vector3 d = p - b.center;
			return b.center
				+ b.axes[0] * Mathf.Clamp(Vector3.Dot(d, b.axes[0]), -b.half.x, b.half.x)
				+ b.axes[1] * Mathf.Clamp(Vector3.Dot(d, b.axes[1]), -b.half.y, b.half.y)
				+ b.axes[2] * Mathf.Clamp(Vector3.Dot(d, b.axes[2]), -b.half.z, b.half.z);
		}

		// The point of segment ab nearest p.
		static Vector3 Closest(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 ab = b - a;
			float length = ab.sqrMagnitude;
			if (length < 1e-12f) return a;
			return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / length);
		}

		// The nearest points of segments p1q1 and p2q2.
		static void ClosestPoints(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
		{
			const float eps = 1e-12f;
			Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
			float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
			float s = 0, t = 0;
			if (a < eps && e >= eps) t = Mathf.Clamp01(f / e);
			else if (a >= eps)
			{
				float c = Vector3.Dot(d1, r);
				if (e < eps) s = Mathf.Clamp01(-c / a);
				else
				{
					float b = Vector3.Dot(d1, d2), denom = a * e - b * b;
					s = denom > eps ? Mathf.Clamp01((b * f - c * e) / denom) : 0f;
					t = (b * s + f) / e;
					if (t < 0)
					{
						t = 0;
						s = Mathf.Clamp01(-c / a);
					}
					else if (t > 1)
					{
						t = 1;
						s = Mathf.Clamp01((b - c) / a);
					}
				}
			}
			c1 = p1 + d1 * s;
			c2 = p2 + d2 * t;
		}

		static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}
	}

	// A collider's shape in the world for one sub-step: an oriented box, or a segment with a
	// radius around it (a sphere when both ends meet).
	internal sealed class Shape
	{
		internal Collider collider;
		internal Rigidbody body;
		internal bool box;
		internal Vector3 center, half;
		internal Vector3[] axes;
		internal Vector3 a, b;
		internal float radius;
		// The world box around the shape.
		internal Vector3 min, max;

		internal static Shape Box(Collider collider, Vector3 center, Quaternion rotation, Vector3 half)
		{
			Shape s = new Shape { collider = collider, box = true, center = center, half = half };
			s.axes = new[] { rotation * Vector3.right, rotation * Vector3.up, rotation * Vector3.forward };
			Vector3 x = s.axes[0] * half.x, y = s.axes[1] * half.y, z = s.axes[2] * half.z;
			Vector3 extents = new Vector3(
				Math.Abs(x.x) + Math.Abs(y.x) + Math.Abs(z.x),
				Math.Abs(x.y) + Math.Abs(y.y) + Math.Abs(z.y),
				Math.Abs(x.z) + Math.Abs(y.z) + Math.Abs(z.z));
			s.min = center - extents;
			s.max = center + extents;
			s.a = s.b = center;
			return s;
		}

		internal static Shape Round(Collider collider, Vector3 a, Vector3 b, float radius)
		{
			Shape s = new Shape { collider = collider, a = a, b = b, radius = radius, center = (a + b) * 0.5f };
			Vector3 r = new Vector3(radius, radius, radius);
			s.min = new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)) - r;
			s.max = new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)) + r;
			return s;
		}

		// Its thinnest half size (a sub-step moves a body half of it at most).
		internal float Thickness
		{
			get { return box ? Math.Min(half.x, Math.Min(half.y, half.z)) : radius; }
		}

		internal void Move(Vector3 d)
		{
			center = center + d;
			a = a + d;
			b = b + d;
			min = min + d;
			max = max + d;
		}
	}
}
