/*
 * Stand-in for the Unity engine's math types, written for this project (not Unity's code).
 * Left-handed coordinates as in Unity: x right, y up, z forward. Angles in degrees.
 */
using System;
using System.Globalization;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public static float Distance (Vector2 a, Vector2 b) => Mathf.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
		public override string ToString () => Mathf.S("({0}, {1})", "F1", x, y);
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 down => new Vector3(0, -1, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public static Vector3 right => new Vector3(1, 0, 0);
		public float sqrMagnitude => x * x + y * y + z * z;
		public float magnitude => Mathf.Sqrt(sqrMagnitude);
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator - (Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator * (Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator * (float d, Vector3 a) => a * d;
		public static Vector3 operator / (Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
		public static float Dot (Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static Vector3 Cross (Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		public static float Distance (Vector3 a, Vector3 b) => (a - b).magnitude;
		public static float Angle (Vector3 from, Vector3 to) {
			double den = Math.Sqrt((double)from.sqrMagnitude * to.sqrMagnitude);
			return den < 1e-15 ? 0 : (float)(Math.Acos(Math.Clamp(Dot(from, to) / den, -1, 1)) * 180 / Math.PI);
		}
		public static Vector3 Scale (Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		public static Vector3 Max (Vector3 a, Vector3 b) => new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z));
		public static Vector3 Min (Vector3 a, Vector3 b) => new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z));
		public override string ToString () => Mathf.S("({0}, {1}, {2})", "F1", x, y, z);
	}

	public struct Quaternion {
		public float x, y, z, w;
		public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion(0, 0, 0, 1);
		public static Quaternion operator * (Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		public static Vector3 operator * (Quaternion q, Vector3 v) {
			Vector3 u = new Vector3(q.x, q.y, q.z), t = Vector3.Cross(u, v) * 2;
			return v + t * q.w + Vector3.Cross(u, t);
		}
		public static Quaternion AngleAxis (float angle, Vector3 axis) {
			Vector3 n = axis.normalized;
			if (n.sqrMagnitude == 0) return identity;
			double h = angle * Math.PI / 360;
			float s = (float)Math.Sin(h);
			return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(h));
		}
		// About Z first, then X, then Y.
		public static Quaternion Euler (float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		public static Quaternion Euler (Vector3 e) => Euler(e.x, e.y, e.z);

		// From the matrix R = Ry(b) Rx(a) Rz(c): m12 = -sin a, (m02, m22) give b, (m10, m11) give c.
		public Vector3 eulerAngles {
			get {
				double qx = x, qy = y, qz = z, qw = w, n = qx * qx + qy * qy + qz * qz + qw * qw;
				if (n < 1e-20) return Vector3.zero;
				double s = 2 / n, sa = Math.Clamp(s * (qw * qx - qy * qz), -1, 1), b, c = 0;
				if (Math.Abs(sa) < 0.999999) {
					b = Math.Atan2(s * (qx * qz + qw * qy), 1 - s * (qx * qx + qy * qy));
					c = Math.Atan2(s * (qx * qy + qw * qz), 1 - s * (qx * qx + qz * qz));
				} else {
					b = Math.Atan2(s * (qw * qy - qx * qz), 1 - s * (qy * qy + qz * qz)); // gimbal lock: roll folded into yaw
				}
				return new Vector3(Wrap(Math.Asin(sa)), Wrap(b), Wrap(c));
			}
			set { this = Euler(value); }
		}
		static float Wrap (double r) {
			float f = (float)(((r * 180 / Math.PI) % 360 + 360) % 360);
			return f >= 360 ? 0 : f;
		}

		public static Quaternion LookRotation (Vector3 forward) => LookRotation(forward, Vector3.up);
		// Yaw and pitch from forward, then roll about forward to bring +Y nearest to up.
		public static Quaternion LookRotation (Vector3 forward, Vector3 up) {
			Vector3 f = forward.normalized, r = Vector3.Cross(up, f);
			if (f.sqrMagnitude == 0) return identity;
			Quaternion q = Euler(-(float)Math.Asin(Math.Clamp(f.y, -1, 1)) * Mathf.Rad2Deg, Mathf.Atan2(f.x, f.z) * Mathf.Rad2Deg, 0);
			if (r.sqrMagnitude < 1e-10f) return q; // up parallel to forward
			Vector3 u0 = q * Vector3.up, u = Vector3.Cross(f, r.normalized);
			return AngleAxis(Mathf.Atan2(Vector3.Dot(Vector3.Cross(u0, u), f), Vector3.Dot(u0, u)) * Mathf.Rad2Deg, f) * q;
		}
		public static Quaternion Inverse (Quaternion q) {
			float n = Dot(q, q);
			return n < 1e-20f ? identity : new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}
		public static float Dot (Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		public static float Angle (Quaternion a, Quaternion b) => (float)(Math.Acos(Math.Min(Math.Abs((double)Dot(a, b)), 1)) * 360 / Math.PI);
		public override string ToString () => Mathf.S("({0}, {1}, {2}, {3})", "F1", x, y, z, w);
	}

	public static class Mathf {
		public const float PI = (float)Math.PI, Deg2Rad = PI / 180, Rad2Deg = 180 / PI;
		internal static string S (string pattern, string fmt, params float[] v) =>
			string.Format(pattern, Array.ConvertAll(v, f => (object)f.ToString(fmt, CultureInfo.InvariantCulture)));
		public static float Abs (float f) => Math.Abs(f);
		public static float Sqrt (float f) => MathF.Sqrt(f);
		public static float Tan (float f) => MathF.Tan(f);
		public static float Atan2 (float y, float x) => MathF.Atan2(y, x);
		public static float Pow (float f, float p) => MathF.Pow(f, p);
		public static float Min (float a, float b) => a < b ? a : b;
		public static float Max (float a, float b) => a > b ? a : b;
		public static float Sign (float f) => f >= 0 ? 1 : -1;
		public static float Clamp (float value, float min, float max) => value < min ? min : value > max ? max : value;
		public static float Clamp01 (float value) => Clamp(value, 0, 1);
		public static float Lerp (float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static float Repeat (float t, float length) => Clamp(t - MathF.Floor(t / length) * length, 0, length);
		public static float DeltaAngle (float current, float target) {
			float d = Repeat(target - current, 360);
			return d > 180 ? d - 360 : d;
		}
		public static float LerpAngle (float a, float b, float t) => a + DeltaAngle(a, b) * Clamp01(t);
		public static int FloorToInt (float f) => (int)Math.Floor(f);

		// Critically damped spring, exp(-k) approximated by 1 / (1 + k + 0.48k^2 + 0.235k^3); no speed limit.
		public static float SmoothDamp (float current, float target, ref float currentVelocity, float smoothTime) {
			float dt = Time.deltaTime, omega = 2 / Max(0.0001f, smoothTime), k = omega * dt;
			float e = 1 / (1 + k + 0.48f * k * k + 0.235f * k * k * k), change = current - target;
			float temp = (currentVelocity + omega * change) * dt, output = target + (change + temp) * e;
			currentVelocity = (currentVelocity - omega * temp) * e;
			if (dt > 0 && (target > current) == (output > target)) { output = target; currentVelocity = 0; }
			return output;
		}
		public static float SmoothDampAngle (float current, float target, ref float currentVelocity, float smoothTime) =>
			SmoothDamp(current, current + DeltaAngle(current, target), ref currentVelocity, smoothTime);
	}

	public struct Color {
		public float r, g, b, a;
		public Color (float r, float g, float b) : this(r, g, b, 1) { }
		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color red => new Color(1, 0, 0);
		public static Color green => new Color(0, 1, 0);
		public static Color white => new Color(1, 1, 1);
		public static Color yellow => new Color(1, 0.92f, 0.016f);
		public static Color operator + (Color p, Color q) => new Color(p.r + q.r, p.g + q.g, p.b + q.b, p.a + q.a);
		public override string ToString () => Mathf.S("RGBA({0}, {1}, {2}, {3})", "F3", r, g, b, a);
	}

	public struct Rect {
		public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public float x { get; set; }
		public float y { get; set; }
		public float width { get; set; }
		public float height { get; set; }
		public static bool operator == (Rect a, Rect b) => a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height;
		public static bool operator != (Rect a, Rect b) => !(a == b);
		public override bool Equals (object o) => o is Rect && this == (Rect)o;
		public override int GetHashCode () => HashCode.Combine(x, y, width, height);
		public override string ToString () => Mathf.S("(x:{0}, y:{1}, width:{2}, height:{3})", "F2", x, y, width, height);
	}

	public struct Ray {
		Vector3 d;
		public Ray (Vector3 origin, Vector3 direction) { this.origin = origin; d = direction.normalized; }
		public Vector3 origin { get; set; }
		public Vector3 direction { get { return d; } set { d = value.normalized; } }
	}

	public struct Bounds {
		public Bounds (Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
		public Vector3 center { get; set; }
		public Vector3 extents { get; set; }
		public Vector3 size { get { return extents * 2; } set { extents = value * 0.5f; } }
		public Vector3 min { get { return center - extents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return center + extents; } set { SetMinMax(min, value); } }
		void SetMinMax (Vector3 lo, Vector3 hi) { extents = (hi - lo) * 0.5f; center = lo + extents; }
		public void Encapsulate (Vector3 point) => SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
		public bool Contains (Vector3 p) => Overlap(p, p);
		public bool Intersects (Bounds b) => Overlap(b.min, b.max);
		bool Overlap (Vector3 lo, Vector3 hi) {
			Vector3 a = min, b = max;
			return a.x <= hi.x && b.x >= lo.x && a.y <= hi.y && b.y >= lo.y && a.z <= hi.z && b.z >= lo.z;
		}
		// Slab method; distance along the ray to the entry point, 0 when the ray starts inside.
		public bool IntersectRay (Ray ray, out float distance) {
			Vector3 o = ray.origin, d = ray.direction, lo = min, hi = max;
			float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity;
			distance = 0;
			for (int i = 0; i < 3; i++) {
				float oi = C(o, i), di = C(d, i), l = C(lo, i), h = C(hi, i);
				if (Math.Abs(di) < 1e-12f) {
					if (oi < l || oi > h) return false;
					continue;
				}
				float a = (l - oi) / di, b = (h - oi) / di;
				t0 = Math.Max(t0, Math.Min(a, b));
				t1 = Math.Min(t1, Math.Max(a, b));
				if (t0 > t1) return false;
			}
			if (t1 < 0) return false;
			distance = Math.Max(t0, 0);
			return true;
		}
		static float C (Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
		public override string ToString () => "Center: " + center + ", Extents: " + extents;
	}

	public struct Plane {
		public Plane (Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public float GetDistanceToPoint (Vector3 p) => Vector3.Dot(normal, p) + distance;
	}

	public static class GeometryUtility {
		public static bool TestPlanesAABB (Plane[] planes, Bounds bounds) {
			Vector3 e = bounds.extents;
			foreach (Plane p in planes) {
				Vector3 n = p.normal;
				if (p.GetDistanceToPoint(bounds.center) + Math.Abs(n.x) * e.x + Math.Abs(n.y) * e.y + Math.Abs(n.z) * e.z < 0) return false;
			}
			return true;
		}
		// Inward-facing: left, right, bottom, top, near, far.
		public static Plane[] CalculateFrustumPlanes (Camera camera) {
			Vector3 p = camera.transform.position;
			Quaternion q = camera.transform.rotation;
			Vector3 f = q * Vector3.forward, u = q * Vector3.up, r = q * Vector3.right;
			// perspective: side planes pass through the eye; orthographic: parallel sides of a box
			bool o = camera.orthographic;
			float tv = o ? 0 : Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad), th = tv * camera.aspect;
			float h = o ? camera.orthographicSize : 0, w = h * camera.aspect;
			return new Plane[] {
				new Plane(r + f * th, p - r * w), new Plane(f * th - r, p + r * w),
				new Plane(u + f * tv, p - u * h), new Plane(f * tv - u, p + u * h),
				new Plane(f, p + f * camera.nearClipPlane), new Plane(-f, p + f * camera.farClipPlane) };
		}
	}

	public static class Random {
		static System.Random rng = new System.Random();
		public static float value => (float)(rng.Next(16777217) / 16777216.0); // [0, 1] inclusive
		public static float Range (float min, float max) => min + (max - min) * value;
		public static int Range (int min, int max) => max <= min ? min : rng.Next(min, max);
	}

	public struct LayerMask {
		public int value { get; set; }
		public static implicit operator LayerMask (int v) => new LayerMask { value = v };
		public static implicit operator int (LayerMask m) => m.value;
	}
}
