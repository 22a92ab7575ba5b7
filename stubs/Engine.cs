// Stand-in for the Unity 4 engine's object model: objects, game objects, components, scripts and
// transforms, with Unity's names and meanings. The frame loop that drives them is in PlayerLoop.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Method)]
	public class RPC : Attribute {}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute {}

	public class Object {
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b) {
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }

		public static void Destroy(Object o) {
			if (o != null) PlayerLoop.doomed.Add(o);
		}

		public static void DontDestroyOnLoad(Object o) {
			GameObject g = o as GameObject ?? ((Component)o).gameObject;
			g.transform.root.gameObject.keep = true;
		}

		public static Object FindObjectOfType(Type type) {
			foreach (GameObject g in PlayerLoop.SceneObjects())
				foreach (Component c in g.components)
					if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			// Only a GameObject can be cloned here, and the cast fails for a component, unlike
			// Unity, whose Instantiate also clones components.
			return PlayerLoop.Clone((GameObject)original, position, rotation);
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, keep, inScene = true;
		public string tag = "Untagged";
		public int layer;
		public readonly Transform transform;

		public GameObject(string name) {
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			PlayerLoop.Register(this);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy {
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public void SetActive(bool value) {
			if (active == value) return;
			List<GameObject> before = Tree().Where(g => g.activeInHierarchy).ToList();
			active = value;
			List<GameObject> after = Tree().Where(g => g.activeInHierarchy).ToList();
			if (!inScene || PlayerLoop.building != null) return;
			foreach (GameObject g in before.Except(after))
				foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToArray())
					if (b.awoken && b.enabled) PlayerLoop.Call(b, "OnDisable");
			foreach (GameObject g in after.Except(before))
				foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToArray()) PlayerLoop.Wake(b);
		}

		// This object and every object below it.
		internal IEnumerable<GameObject> Tree() {
			yield return this;
			foreach (Transform child in transform.children.ToArray())
				foreach (GameObject g in child.gameObject.Tree()) yield return g;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && inScene && PlayerLoop.building == null && activeInHierarchy) PlayerLoop.Wake(b);
			return c;
		}

		public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }

		public T GetComponentInChildren<T>() where T : Component { return GetComponentsInChildren<T>().FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>() where T : Component {
			return Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
		}

		public bool CompareTag(string t) { return tag == t; }

		public void SendMessage(string method) { SendMessage(method, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options); }
		public void SendMessage(string method, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			bool received = false;
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
				received |= PlayerLoop.Call(b, method, value == null ? new object[0] : new[] { value });
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver!");
		}

		/// <summary>
		/// The name is matched whole here, while Unity reads a name containing a slash as a path
		/// down the hierarchy.
		/// </summary>
		public static GameObject Find(string name) {
			return PlayerLoop.SceneObjects().FirstOrDefault(g => g.name == name);
		}

		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) {
			return PlayerLoop.SceneObjects().FirstOrDefault(g => g.tag == tag);
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		internal bool on = true;

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public Transform transform { get { return gameObject.transform; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public AudioSource audio { get { return gameObject.audio; } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return gameObject.GetComponentsInChildren<T>(); }
		public bool CompareTag(string t) { return gameObject.CompareTag(t); }
		public void SendMessage(string method) { gameObject.SendMessage(method); }
		public void SendMessage(string method, SendMessageOptions options) { gameObject.SendMessage(method, options); }
	}

	public class Behaviour : Component {
		public bool enabled {
			get { return on; }
			set {
				if (on == value) return;
				on = value;
				MonoBehaviour b = this as MonoBehaviour;
				if (b == null || !b.awoken || !gameObject.activeInHierarchy) return;
				PlayerLoop.Call(b, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class Coroutine {}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) {
			PlayerLoop.Routine r = new PlayerLoop.Routine { owner = this, body = routine };
			if (r.Step()) PlayerLoop.routines.Add(r);
			return new Coroutine();
		}
	}

	public class Transform : Component {
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		// Re-parenting keeps the world pose, as in Unity.
		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 p = position;
				Quaternion r = rotation;
				SetParentLocal(value);
				position = p;
				rotation = r;
			}
		}

		internal void SetParentLocal(Transform value) {
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = value;
			if (value != null) value.children.Add(this);
		}

		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 lossyScale {
			get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
		}

		/// <summary>
		/// This property can only be set here, while Unity's localEulerAngles can also be read.
		/// </summary>
		public Vector3 localEulerAngles { set { localRotation = Quaternion.Euler(value.x, value.y, value.z); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 local = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
			return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
		}

		// Unity 4's RotateAroundLocal takes the angle in radians.
		public void RotateAroundLocal(Vector3 axis, float angle) {
			localRotation = localRotation * Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis);
		}
	}
}
