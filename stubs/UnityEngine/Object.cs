/*
 * Stand-in for the Unity 4 engine's object model, written for this project (not Unity's code):
 * Object with Unity's null rules, GameObject, Component, MonoBehaviour with coroutines, Transform
 * with its hierarchy and math, and the attributes the scripts carry. Messages are sent by
 * reflection from Host, which runs the frame loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;

		public string name { get; set; }

		public static implicit operator bool(Object o) {
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		public static bool operator ==(Object a, Object b) {
			bool aNull = !a, bNull = !b;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) {
			return !(a == b);
		}

		public override bool Equals(object o) {
			return o is Object && this == (Object)o;
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		public override string ToString() {
			return name + " (" + GetType().Name + ")";
		}

		protected virtual Object CloneObject() {
			Object copy = (Object)MemberwiseClone();
			copy.name = name + "(Clone)";
			return copy;
		}

		public static Object Instantiate(Object original) {
			if (original is GameObject) return ((GameObject)original).CloneTree(null);
			return original.CloneObject();
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			Object copy = Instantiate(original);
			Transform t = copy is GameObject ? ((GameObject)copy).transform : copy is Component ? ((Component)copy).transform : null;
			if (t != null) {
				t.position = position;
				t.rotation = rotation;
			}
			return copy;
		}

		/// <summary>
		/// Unlike Unity, which holds off destruction until after the current Update loop, this stub
		/// destroys at once. The object leaves its parent and Host.objects, and OnDisable runs,
		/// before the call returns.
		/// </summary>
		public static void Destroy(Object obj) {
			if (!obj) return;
			if (obj is GameObject) {
				GameObject go = (GameObject)obj;
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				go.DestroyTree();
			} else if (obj is Component) {
				// Unity refuses to destroy a Transform component and logs an error instead; this
				// stub marks the Transform destroyed and removes it like any other component.
				Component c = (Component)obj;
				if (c is MonoBehaviour) ((MonoBehaviour)c).Disable();
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			} else {
				obj.destroyed = true;
			}
		}

		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target is Component ? ((Component)target).gameObject : target as GameObject;
			if (go != null) go.transform.root.gameObject.persistent = true;
		}
	}

	public class ScriptableObject : Object {
	}

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool persistent;
		bool active = true;
		Transform _transform;

		public string tag = "Untagged";
		public int layer;

		public GameObject(string name) {
			this.name = name;
			_transform = new Transform();
			_transform.go = this;
			components.Add(_transform);
			Host.objects.Add(this);
		}

		public Transform transform {
			get { return _transform; }
		}

		public bool activeSelf {
			get { return active; }
		}

		public bool activeInHierarchy {
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public Animation animation {
			get { return GetComponent<Animation>(); }
		}

		public ParticleSystem particleSystem {
			get { return GetComponent<ParticleSystem>(); }
		}

		public Renderer renderer {
			get { return GetComponent<Renderer>(); }
		}

		public void SetActive(bool value) {
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (was && !activeInHierarchy) {
				foreach (MonoBehaviour mb in Behaviours(true)) mb.Disable();
			} else if (!was && activeInHierarchy && !Host.loading) {
				foreach (MonoBehaviour mb in Behaviours(true)) mb.Enable();
			}
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type) {
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(req.m_Type) == null) AddComponent(req.m_Type);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			if (c is MonoBehaviour && activeInHierarchy && !Host.loading) ((MonoBehaviour)c).Enable();
			return c;
		}

		public T GetComponent<T>() where T : Component {
			return (T)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type) {
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}

		public T[] GetComponents<T>() where T : Component {
			return components.OfType<T>().Where(c => !c.destroyed).ToArray();
		}

		public void SendMessage(string methodName) {
			foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToList())
				Host.Send(mb, methodName);
		}

		public static GameObject Find(string name) {
			if (name.Contains("/")) {
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject root in Host.objects.ToList()) {
					if (root.transform.parent != null || root.name != parts[0]) continue;
					Transform t = root.transform.Find(parts[1]);
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return Host.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}

		public static GameObject FindGameObjectWithTag(string tag) {
			return Host.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
		}

		internal IEnumerable<MonoBehaviour> Behaviours(bool deep) {
			foreach (MonoBehaviour mb in components.OfType<MonoBehaviour>().ToList()) yield return mb;
			if (deep)
				foreach (Transform child in transform.children.ToList())
					foreach (MonoBehaviour mb in child.gameObject.Behaviours(true)) yield return mb;
		}

		internal void DestroyTree() {
			foreach (Transform child in transform.children.ToList()) child.gameObject.DestroyTree();
			if (activeInHierarchy)
				foreach (MonoBehaviour mb in Behaviours(false)) mb.Disable();
			foreach (Component c in components) c.destroyed = true;
			destroyed = true;
			Host.objects.Remove(this);
		}

		internal GameObject CloneTree(Transform parent) {
			GameObject copy = new GameObject(parent == null ? name + "(Clone)" : name);
			copy.tag = tag;
			copy.layer = layer;
			copy.active = active;
			copy.transform.SetParent(parent);
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localRotation = transform.localRotation;
			copy.transform.localScale = transform.localScale;
			foreach (Component c in components.Skip(1)) {
				Component cc = (Component)c.Clone();
				cc.go = copy;
				copy.components.Add(cc);
			}
			foreach (Transform child in transform.children) child.gameObject.CloneTree(copy.transform);
			if (parent == null && copy.activeInHierarchy && !Host.loading)
				foreach (MonoBehaviour mb in copy.Behaviours(true)) mb.Enable();
			return copy;
		}
	}

	public class Component : Object {
		internal GameObject go;

		public GameObject gameObject {
			get { return go; }
		}

		public Transform transform {
			get { return go.transform; }
		}

		public Renderer renderer {
			get { return GetComponent<Renderer>(); }
		}

		public Rigidbody rigidbody {
			get { return GetComponent<Rigidbody>(); }
		}

		public Camera camera {
			get { return GetComponent<Camera>(); }
		}

		public T GetComponent<T>() where T : Component {
			return go.GetComponent<T>();
		}

		public Component GetComponent(Type type) {
			return go.GetComponent(type);
		}

		public Component[] GetComponentsInChildren(Type type) {
			List<Component> found = new List<Component>();
			Collect(transform, type, found);
			return found.ToArray();
		}

		static void Collect(Transform t, Type type, List<Component> found) {
			if (!t.gameObject.activeInHierarchy) return;
			found.AddRange(t.gameObject.components.Where(c => type.IsInstanceOfType(c)));
			foreach (Transform child in t.children) Collect(child, type, found);
		}

		internal object Clone() {
			return MemberwiseClone();
		}

		public override string ToString() {
			return GetType().Name;
		}
	}

	public class MonoBehaviour : Component {
		/// <summary>
		/// In Unity, enabled is a public property, and scripts set it to trigger OnEnable or
		/// OnDisable. Here enabled is an internal flag, changed only by Enable and Disable.
		/// </summary>
		internal bool awake, enabled, started;

		internal void Enable() {
			if (destroyed || enabled) return;
			if (!awake) {
				awake = true;
				Host.Send(this, "Awake");
			}
			if (destroyed || !gameObject.activeInHierarchy) return;
			enabled = true;
			Host.Send(this, "OnEnable");
		}

		internal void Disable() {
			if (!enabled) return;
			enabled = false;
			Host.coroutines.RemoveAll(c => c.owner == this);
			Host.Send(this, "OnDisable");
		}

		/// <summary>
		/// Unity's StartCoroutine returns a Coroutine that another coroutine can yield on; this one
		/// returns nothing.
		/// </summary>
		public void StartCoroutine(IEnumerator routine) {
			Host.Coroutine c = new Host.Coroutine { owner = this, routine = routine };
			if (c.Step()) Host.coroutines.Add(c);
		}

		public void StartCoroutine(string methodName) {
			MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			StartCoroutine((IEnumerator)m.Invoke(this, null));
		}

		public override string ToString() {
			IEnumerable<string> fields = GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)
				.Select(f => f.Name + "=" + Host.Describe(f.GetValue(this)));
			for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (PropertyInfo p in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
					try {
						fields = fields.Append(p.Name + "=" + Host.Describe(p.GetValue(this)));
					} catch (TargetInvocationException) {
					}
			return GetType().Name + " { " + string.Join(", ", fields) + " }";
		}
	}

	public class Transform : Component {
		internal Transform _parent;
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get { return _parent; }
		}

		public Transform root {
			get { return _parent == null ? this : _parent.root; }
		}

		/// <summary>Puts this transform under parent, keeping its local values (a host's call).</summary>
		public void SetParent(Transform parent) {
			// Unity's SetParent(parent) keeps the world pose by default and adjusts the local
			// values to match. Here the local values stay as they are, so the world position,
			// rotation and scale move with the new parent.
			if (_parent != null) _parent.children.Remove(this);
			_parent = parent;
			if (parent != null) parent.children.Add(this);
		}

		public Vector3 position {
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		public Vector3 eulerAngles {
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles {
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale {
			get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
		}

		public Vector3 forward {
			get { return rotation * Vector3.forward; }
		}

		public Vector3 right {
			get { return rotation * Vector3.right; }
		}

		public Vector3 up {
			get { return rotation * Vector3.up; }
		}

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
			return _parent == null ? local : _parent.TransformPoint(local);
		}

		public Vector3 TransformPoint(float x, float y, float z) {
			return TransformPoint(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 local = _parent == null ? p : _parent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRotation) * (local - localPosition);
			return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
		}

		public Vector3 TransformDirection(Vector3 d) {
			return rotation * d;
		}

		public Vector3 InverseTransformDirection(Vector3 d) {
			return Quaternion.Inverse(rotation) * d;
		}

		public Transform Find(string path) {
			Transform t = this;
			foreach (string part in path.Split('/')) {
				t = t.children.FirstOrDefault(c => c.gameObject.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public Transform FindChild(string path) {
			return Find(path);
		}

		public void Rotate(float x, float y, float z) {
			localRotation = localRotation * Quaternion.Euler(x, y, z);
		}

		public void RotateAround(Vector3 axis, float angle) {
			rotation = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis) * rotation;
		}

		public void Translate(Vector3 translation) {
			position += TransformDirection(translation);
		}

		public void Translate(float x, float y, float z) {
			Translate(new Vector3(x, y, z));
		}

		public void LookAt(Vector3 worldPosition) {
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 0) rotation = Quaternion.LookRotation(dir, Vector3.up);
		}

		public void LookAt(Transform target) {
			LookAt(target.position);
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute {
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		internal Type m_Type;

		public RequireComponent(Type requiredComponent) {
			m_Type = requiredComponent;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute {
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute {
		internal string menu;

		public AddComponentMenu(string menuName) {
			menu = menuName;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute {
		internal float min, max;

		public RangeAttribute(float min, float max) {
			this.min = min;
			this.max = max;
		}
	}
}
