// Stand-in for Unity 4's physics, kept plain: rigidbodies fall and move by their velocity, static
// colliders (the ground) and kinematic bodies stop them with OnCollisionEnter, axis-aligned box
// colliders raise OnTriggerEnter.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public class Rigidbody : Component {
		public Vector3 velocity = Vector3.zero;
		public bool useGravity = true, isKinematic;
		public float mass = 1;

		public void AddForce(Vector3 force) {
			velocity = velocity + force / mass * Time.fixedDeltaTime;
		}
	}

	public class Collider : Component {
		public bool isTrigger;
		public bool enabled { get { return on; } set { on = value; } }

		internal bool Live { get { return on && !destroyed && gameObject.inScene && gameObject.activeInHierarchy; } }
		internal virtual bool Overlaps(Collider other, Vector3 shift) { return false; }
	}

	public class BoxCollider : Collider {
		public Vector3 center = Vector3.zero, size = Vector3.one;

		void Bounds(Vector3 shift, out Vector3 min, out Vector3 max) {
			Vector3 scale = transform.lossyScale;
			Vector3 mid = transform.position + Vector3.Scale(center, scale) + shift;
			Vector3 half = Vector3.Scale(size, scale) / 2;
			half = new Vector3(Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z));
			min = mid - half;
			max = mid + half;
		}

		/// <summary>
		/// Only box-against-box overlaps are found here, and the boxes ignore rotation, unlike
		/// Unity, which tests every collider shape in its orientation.
		/// </summary>
		internal override bool Overlaps(Collider other, Vector3 shift) {
			BoxCollider box = other as BoxCollider;
			if (box == null) return false;
			Vector3 aMin, aMax, bMin, bMax;
			Bounds(shift, out aMin, out aMax);
			box.Bounds(Vector3.zero, out bMin, out bMax);
			return aMin.x < bMax.x && bMin.x < aMax.x && aMin.y < bMax.y && bMin.y < aMax.y && aMin.z < bMax.z && bMin.z < aMax.z;
		}
	}

	public class Collision {
		public GameObject gameObject;
	}

	public static class Physics {
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		internal static HashSet<int> ignored = new HashSet<int>();
		internal static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
		internal static HashSet<KeyValuePair<Collider, Collider>> contacts = new HashSet<KeyValuePair<Collider, Collider>>();

		static int LayerPair(int layer1, int layer2) {
			return System.Math.Min(layer1, layer2) * 32 + System.Math.Max(layer1, layer2);
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore) {
			if (ignore) ignored.Add(LayerPair(layer1, layer2)); else ignored.Remove(LayerPair(layer1, layer2));
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2) {
			return ignored.Contains(LayerPair(layer1, layer2));
		}

		static Rigidbody Body(GameObject g) {
			Rigidbody body = null;
			for (Transform t = g.transform; t != null && body == null; t = t.parent) body = t.GetComponent<Rigidbody>();
			return body;
		}

		// Solid to a moving collider: a non-trigger collider of another object with no body or a
		// kinematic one, unless their layers ignore each other.
		static bool Solid(Collider s, Collider c) {
			Rigidbody body = Body(s.gameObject);
			return !s.isTrigger && s.transform.root != c.transform.root && (body == null || body.isKinematic)
				&& !GetIgnoreLayerCollision(s.gameObject.layer, c.gameObject.layer);
		}

		internal static void Step() {
			List<Collider> colliders = PlayerLoop.SceneObjects().SelectMany(g => g.components.OfType<Collider>()).Where(c => c.Live).ToList();
			List<Rigidbody> bodies = PlayerLoop.SceneObjects().SelectMany(g => g.components.OfType<Rigidbody>()).ToList();
			HashSet<KeyValuePair<Collider, Collider>> stops = new HashSet<KeyValuePair<Collider, Collider>>();
			foreach (Rigidbody body in bodies) {
				if (body.isKinematic) continue;
				if (body.useGravity) body.velocity = body.velocity + gravity * Time.fixedDeltaTime;
				Vector3 move = body.velocity * Time.fixedDeltaTime;
				List<KeyValuePair<Collider, Collider>> hits = body.GetComponentsInChildren<Collider>().Where(c => c.Live && !c.isTrigger)
					.SelectMany(c => colliders.Where(s => Solid(s, c) && c.Overlaps(s, move)).Select(s => new KeyValuePair<Collider, Collider>(c, s))).ToList();
				if (hits.Count == 0) { body.transform.position = body.transform.position + move; continue; }
				// A blocked body stops dead and stays where it was, and only the moving body gets
				// OnCollisionEnter; Unity resolves the contact, also messages the other object,
				// and lets two dynamic bodies collide, which Solid never allows.
				body.velocity = Vector3.zero;
				foreach (KeyValuePair<Collider, Collider> hit in hits)
					if (stops.Add(hit) && !contacts.Contains(hit))
						body.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = hit.Value.gameObject }, SendMessageOptions.DontRequireReceiver);
			}
			contacts = stops;
			// No OnTriggerExit, OnTriggerStay or OnCollisionExit is ever sent here, unlike Unity.
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			foreach (Rigidbody body in bodies)
				foreach (Collider c in body.GetComponentsInChildren<Collider>().Where(c => c.Live))
					foreach (Collider trigger in colliders.Where(t => t.isTrigger && t.Live && t.transform.root != body.transform.root))
						if (c.Live && trigger.Live && c.Overlaps(trigger, Vector3.zero)) {
							KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(c, trigger);
							now.Add(pair);
							if (touching.Contains(pair)) continue;
							c.gameObject.SendMessage("OnTriggerEnter", trigger, SendMessageOptions.DontRequireReceiver);
							trigger.gameObject.SendMessage("OnTriggerEnter", c, SendMessageOptions.DontRequireReceiver);
						}
			touching = now;
		}
	}
}
