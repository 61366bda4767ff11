/*
 * Stand-in for the Unity 4 engine's physics (not Unity's code), kept plain: box colliders tested
 * by their world bounds, raycasts against those boxes, rigidbodies integrated each fixed step,
 * and the trigger and collision messages. A collision stops the bodies along the contact normal
 * (a plain inelastic stop), and its impactForceSum is the impulse of that stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum ForceMode { Force, Acceleration }

	public class Collider : Component {
		public bool isTrigger;

		public Rigidbody attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parent)
					if (t.rigidbody) return t.rigidbody;
				return null;
			}
		}

		public virtual Bounds bounds {
			get { return new Bounds(transform.position, Vector3.zero); }
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds {
			get { return Physics.WorldBox(transform, center, size); }
		}
	}

	public class Rigidbody : Component {
		Vector3 linearAcc, angularAcc;

		public float mass = 1;
		public float drag;
		public bool isKinematic;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public Vector3 centerOfMass;

		Vector3 worldCenterOfMass {
			get { return transform.TransformPoint(centerOfMass); }
		}

		public Vector3 GetPointVelocity(Vector3 worldPoint) {
			return velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass);
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) {
			Vector3 acc = mode == ForceMode.Acceleration ? force : force / mass;
			linearAcc += acc;
			// The angular part divides the torque by the box's inertia, which is taken per unit
			// mass from the size of the colliders the body carries.
			Vector3 torque = transform.InverseTransformDirection(Vector3.Cross(position - worldCenterOfMass, acc));
			Vector3 s = size;
			angularAcc += transform.TransformDirection(new Vector3(
				torque.x * 12 / Mathf.Max(s.y * s.y + s.z * s.z, 1),
				torque.y * 12 / Mathf.Max(s.x * s.x + s.z * s.z, 1),
				torque.z * 12 / Mathf.Max(s.x * s.x + s.y * s.y, 1)));
		}

		Vector3? boxSize;

		/// <summary>The size of the body's solid boxes, worked out once a step (the wheels ask for it
		/// with every force they add).</summary>
		Vector3 size {
			get {
				if (boxSize == null) {
					Vector3 s = Vector3.zero;
					foreach (BoxCollider c in GetComponentsInChildren(typeof(BoxCollider)))
						if (!c.isTrigger) s = Vector3.Max(s, Vector3.Scale(c.size, c.transform.lossyScale));
					boxSize = s;
				}
				return boxSize.Value;
			}
		}

		internal void Integrate(float dt) {
			if (!isKinematic) {
				velocity += (linearAcc + Physics.gravity) * dt;
				angularVelocity += angularAcc * dt;
				velocity = velocity * Mathf.Max(0, 1 - drag * dt);
				angularVelocity = angularVelocity * Mathf.Max(0, 1 - 0.05f * dt);
				if (angularVelocity.magnitude > 7) angularVelocity = angularVelocity.normalized * 7;
				Vector3 com = worldCenterOfMass;
				Quaternion turn = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity);
				transform.rotation = turn * transform.rotation;
				transform.position = com + velocity * dt + turn * (transform.position - com);
			}
			linearAcc = angularAcc = Vector3.zero;
			boxSize = null;
		}

		public override string ToString() {
			return "Rigidbody { velocity=" + velocity + ", angularVelocity=" + angularVelocity + " }";
		}
	}

	public struct RaycastHit {
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public float distance { get; internal set; }
		public Collider collider { get; internal set; }

		public Rigidbody rigidbody {
			get { return collider != null ? collider.attachedRigidbody : null; }
		}
	}

	public struct ContactPoint {
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
	}

	public class Collision {
		public Rigidbody rigidbody { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }
		public Vector3 impactForceSum { get; internal set; }
	}

	public static class Physics {
		public const int DefaultRaycastLayers = ~(1 << 2);
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		static HashSet<string> touching = new HashSet<string>(), triggered = new HashSet<string>();

		internal static void Reset() {
			touching.Clear();
			triggered.Clear();
		}

		/// <summary>The world box around a local box of this transform.</summary>
		internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size) {
			// Unity tests a rotated box collider against the rotated box itself. This stub uses
			// the axis-aligned box around its eight corners, so a turned box reaches further than
			// it would in Unity.
			Bounds b = new Bounds(t.TransformPoint(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
				b.Encapsulate(t.TransformPoint(center + Vector3.Scale(size / 2, new Vector3(i % 2 * 2 - 1, i / 2 % 2 * 2 - 1, i / 4 * 2 - 1))));
			return b;
		}

		static List<KeyValuePair<Collider, Bounds>> boxes;
		static int boxesFrame = -1, boxesStep = -1, step;

		/// <summary>The active colliders with their world boxes, worked out once a physics step.</summary>
		static List<KeyValuePair<Collider, Bounds>> Colliders() {
			if (boxesFrame != Host.frameCount || boxesStep != step) {
				boxesFrame = Host.frameCount;
				boxesStep = step;
				boxes = Host.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider>())
					.Select(c => new KeyValuePair<Collider, Bounds>(c, c.bounds)).ToList();
			}
			return boxes;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) {
			return Raycast(origin, direction, out hitInfo, distance, DefaultRaycastLayers);
		}

		/// <summary>The nearest box on the mask's layers that the ray enters within distance; a box
		/// holding the ray's origin is skipped.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) {
			hitInfo = new RaycastHit();
			Ray ray = new Ray(origin, direction);
			float best = distance;
			foreach (KeyValuePair<Collider, Bounds> box in Colliders()) {
				Collider c = box.Key;
				Bounds b = box.Value;
				float d;
				if ((layerMask & 1 << c.gameObject.layer) == 0 || b.Contains(origin) || !b.IntersectRay(ray, out d) || d > best) continue;
				best = d;
				Vector3 p = ray.origin + ray.direction * d;
				Vector3 local = p - b.center;
				Vector3 n = Vector3.zero;
				float[] gaps = { b.extents.x - Mathf.Abs(local.x), b.extents.y - Mathf.Abs(local.y), b.extents.z - Mathf.Abs(local.z) };
				int axis = Array.IndexOf(gaps, gaps.Min());
				if (axis == 0) n.x = Mathf.Sign(local.x);
				else if (axis == 1) n.y = Mathf.Sign(local.y);
				else n.z = Mathf.Sign(local.z);
				hitInfo = new RaycastHit { point = p, normal = n, distance = d, collider = c };
			}
			return hitInfo.collider != null;
		}

		/// <summary>One fixed step: moves the bodies, then sends trigger and collision messages.</summary>
		internal static void Step(float dt) {
			List<Rigidbody> bodies = Host.objects.Where(o => o.activeInHierarchy)
				.Select(o => o.GetComponent<Rigidbody>()).Where(r => r != null).ToList();
			foreach (Rigidbody rb in bodies) rb.Integrate(dt);
			step++;
			List<KeyValuePair<Collider, Bounds>> all = Colliders();
			List<Rigidbody> owners = all.Select(c => c.Key.attachedRigidbody).ToList();
			HashSet<string> nowTouching = new HashSet<string>(), nowTriggered = new HashSet<string>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++) {
					Collider a = all[i].Key, b = all[j].Key;
					Rigidbody ra = owners[i], rb = owners[j];
					if (ra == rb || (ra == null && rb == null) || !all[i].Value.Intersects(all[j].Value)) continue;
					if (ra == null) {
						Collider t = a; a = b; b = t;
						ra = rb; rb = null;
					}
					string key = a.GetHashCode() + ":" + b.GetHashCode();
					// Unity also sends OnTriggerStay and OnTriggerExit, and OnCollisionExit when
					// bodies part. This stub sends only OnTriggerEnter for triggers, and only
					// Enter and Stay for collisions.
					if (a.isTrigger || b.isTrigger) {
						nowTriggered.Add(key);
						if (!triggered.Contains(key)) {
							Message(ra.gameObject, "OnTriggerEnter", b);
							Message(b.attachedRigidbody ? b.attachedRigidbody.gameObject : b.gameObject, "OnTriggerEnter", a);
						}
					} else if (Collide(a, ra, b, rb, touching.Contains(key))) {
						nowTouching.Add(key);
					}
				}
			touching = nowTouching;
			triggered = nowTriggered;
		}

		static bool Collide(Collider a, Rigidbody ra, Collider b, Rigidbody rb, bool wasTouching) {
			Bounds ba = a.bounds, bb = b.bounds;
			Vector3 overlapMin = Vector3.Max(ba.min, bb.min), overlapMax = Vector3.Min(ba.max, bb.max);
			Vector3 depth = overlapMax - overlapMin;
			const float skin = 0.01f;
			if (depth.x < -skin || depth.y < -skin || depth.z < -skin) return false;
			// The normal is the axis of least overlap, pointing from b toward a.
			Vector3 d = ba.center - bb.center, n;
			float pen;
			if (depth.x <= depth.y && depth.x <= depth.z) { n = new Vector3(Mathf.Sign(d.x), 0, 0); pen = depth.x; }
			else if (depth.y <= depth.z) { n = new Vector3(0, Mathf.Sign(d.y), 0); pen = depth.y; }
			else { n = new Vector3(0, 0, Mathf.Sign(d.z)); pen = depth.z; }
			// Here a kinematic body uses its mass and is pushed and slowed like any other body,
			// whereas Unity never moves a kinematic body in response to a collision.
			float ima = 1 / ra.mass, imb = rb ? 1 / rb.mass : 0;
			Vector3 vb = rb ? rb.velocity : Vector3.zero;
			float vn = Vector3.Dot(ra.velocity - vb, n);
			float impulse = vn < 0 ? -vn / (ima + imb) : 0;
			ra.velocity += n * impulse * ima;
			if (rb) rb.velocity -= n * impulse * imb;
			if (pen > 0) {
				ra.transform.position += n * pen * ima / (ima + imb);
				if (rb) rb.transform.position -= n * pen * imb / (ima + imb);
			}
			Vector3 point = (overlapMin + overlapMax) / 2;
			string message = wasTouching ? "OnCollisionStay" : "OnCollisionEnter";
			Message(ra.gameObject, message, new Collision { rigidbody = rb, impactForceSum = n * impulse,
				contacts = new[] { new ContactPoint { point = point, normal = n } } });
			Message(rb ? rb.gameObject : b.gameObject, message, new Collision { rigidbody = ra, impactForceSum = -n * impulse,
				contacts = new[] { new ContactPoint { point = point, normal = -n } } });
			return true;
		}

		static void Message(GameObject target, string message, object arg) {
			// Only enabled behaviours get the message here, while Unity sends trigger and
			// collision events to disabled MonoBehaviours as well.
			foreach (MonoBehaviour mb in target.Behaviours(false))
				if (mb.enabled) Host.Send(mb, message, arg);
		}
	}
}
