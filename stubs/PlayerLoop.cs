// Stand-in for the Unity 4 player loop (not Unity API; for the host and the tests): levels by build
// index, the prefab registry, frames of 0.02 s with Awake/OnEnable/Start/Update/coroutines/OnGUI,
// end-of-frame destroys and level loads, input, and the lines the screen shows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class PlayerLoop {
		public static readonly Dictionary<int, Action> levels = new Dictionary<int, Action>();
		public static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		public static bool quit;

		internal static int frame;
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> doomed = new List<Object>();
		internal static List<Routine> routines = new List<Routine>();
		internal static List<GameObject> building;
		internal static List<KeyValuePair<int, bool>> loads = new List<KeyValuePair<int, bool>>();
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		internal static string tappedButton;
		internal static List<string> shown = new List<string>(), buttons = new List<string>(), lastButtons = new List<string>();
		internal static TouchScreenKeyboard keyboard;

		public static void Reset() {
			foreach (GameObject g in objects.ToArray()) Remove(g);
			objects.Clear(); doomed.Clear(); routines.Clear(); loads.Clear(); keys.Clear();
			shown.Clear(); buttons.Clear(); lastButtons.Clear(); prefabs.Clear();
			frame = 0; quit = false; keyboard = null; tappedButton = null; building = null;
			Random.rng = new System.Random(1);
			Screen.width = 1136; Screen.height = 640;
			AudioListener.volume = 1;
			Physics.ignored.Clear(); Physics.touching.Clear(); Physics.contacts.Clear();
			PreviewLabs.PlayerPrefs.loaded = false;
			PhotonServer.Reset();
		}

		internal static void Register(GameObject g) {
			objects.Add(g);
			if (building != null) building.Add(g);
		}

		public static IEnumerable<GameObject> SceneObjects() {
			return objects.ToArray().Where(g => g.inScene && !g.destroyed && g.activeInHierarchy);
		}

		internal static MonoBehaviour[] Behaviours() {
			return SceneObjects().SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToArray();
		}

		static bool Live(MonoBehaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

		// Objects made inside Build are woken (Awake, OnEnable) only once all of them exist.
		static List<GameObject> Build(Action make) {
			List<GameObject> outer = building, made = new List<GameObject>();
			building = made;
			try { make(); } finally { building = outer; }
			if (outer != null) { outer.AddRange(made); return made; }
			foreach (GameObject g in made.ToArray())
				if (g.inScene && !g.destroyed && g.activeInHierarchy)
					foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToArray()) Wake(b);
			return made;
		}

		internal static void Wake(MonoBehaviour b) {
			if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
			if (b.enabled && !b.destroyed) Call(b, "OnEnable");
		}

		public static void RegisterPrefab(string name, Func<GameObject> make) {
			GameObject prefab = null;
			List<GameObject> made = Build(() => prefab = make());
			foreach (GameObject g in made) { g.inScene = false; objects.Remove(g); }
			prefabs[name] = prefab;
		}

		// Calls a script's method of that name (private or public) whose parameters fit the
		// arguments, or that takes none; an exception is printed, as Unity does, and play goes on.
		internal static bool Call(MonoBehaviour b, string method, params object[] args) {
			for (Type t = b.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name != method) continue;
					int n = m.GetParameters().Length;
					if (n != args.Length && n != 0) continue;
					Invoke(b, m, n == 0 ? new object[0] : args);
					return true;
				}
			return false;
		}

		internal static object Invoke(object target, MethodInfo m, object[] args) {
			try {
				return m.Invoke(target, args);
			} catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + "\n" + e.InnerException.StackTrace);
				return null;
			}
		}

		public static void LoadLevel(int index, bool additive = false) {
			if (!additive)
				foreach (GameObject g in objects.ToArray())
					if (g.transform.parent == null && !g.keep && g.inScene) Remove(g);
			Build(levels[index]);
		}

		// Clones a hierarchy; references inside it are pointed at the clones.
		internal static GameObject Clone(GameObject original, Vector3 position, Quaternion rotation) {
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = null;
			Build(() => {
				root = CloneTree(original, null, map);
				root.name = original.name + "(Clone)";
				root.transform.position = position;
				root.transform.rotation = rotation;
				foreach (KeyValuePair<Object, Object> pair in map.ToArray())
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields((Component)pair.Key, (Component)pair.Value, map);
			});
			return root;
		}

		static GameObject CloneTree(GameObject g, Transform parent, Dictionary<Object, Object> map) {
			GameObject c = new GameObject(g.name) { tag = g.tag, layer = g.layer, active = g.active };
			map[g] = c;
			map[g.transform] = c.transform;
			c.transform.SetParentLocal(parent);
			c.transform.localPosition = g.transform.localPosition;
			c.transform.localRotation = g.transform.localRotation;
			c.transform.localScale = g.transform.localScale;
			foreach (Component comp in g.components)
				if (!(comp is Transform)) map[comp] = c.AddComponent(comp.GetType());
			foreach (Transform child in g.transform.children) CloneTree(child.gameObject, c.transform, map);
			return c;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
			to.on = from.on;
			// Every instance field is copied, private ones included, unlike Unity's Instantiate,
			// which copies only serialized fields.
			for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					object v = f.GetValue(from);
					Object o = v as Object;
					if ((object)o != null && map.ContainsKey(o)) v = map[o];
					f.SetValue(to, v);
				}
		}

		// Destroys now: OnDisable to the scripts that were live, then the objects are gone.
		static void Remove(Object o) {
			if (o.destroyed) return;
			GameObject g = o as GameObject;
			if (g != null) {
				foreach (GameObject part in g.Tree().ToArray()) {
					bool live = part.inScene && part.activeInHierarchy;
					foreach (Component c in part.components.ToArray()) Remove(c, live);
					part.destroyed = true;
					objects.Remove(part);
				}
				g.transform.SetParentLocal(null);
			} else {
				Component c = (Component)o;
				Remove(c, c.gameObject.inScene && c.gameObject.activeInHierarchy);
				c.gameObject.components.Remove(c);
			}
		}

		static void Remove(Component c, bool live) {
			MonoBehaviour b = c as MonoBehaviour;
			// OnDestroy is never sent here, unlike Unity, which also calls it on destroyed
			// scripts.
			if (b != null && live && b.awoken && b.enabled && !b.destroyed) Call(b, "OnDisable");
			c.destroyed = true;
		}

		public static void Frame() {
			MonoBehaviour[] live = Behaviours();
			foreach (MonoBehaviour b in live)
				if (!b.started && Live(b)) { b.started = true; Call(b, "Start"); }
			// Physics.Step runs once per 0.02 s frame, and no script gets FixedUpdate or
			// LateUpdate, unlike Unity, which calls both.
			Physics.Step();
			foreach (MonoBehaviour b in live)
				if (b.started && Live(b)) Call(b, "Update");
			foreach (Routine r in routines.ToArray()) {
				if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy) { routines.Remove(r); continue; }
				if (r.stepped == frame || (r.wait != null && Time.time < r.wait.until - 0.0001f)) continue;
				if (!r.Step()) routines.Remove(r);
			}
			shown.Clear();
			buttons = new List<string>();
			// OnGUI runs once per frame here, while Unity can call it several times per frame,
			// once for each GUI event.
			foreach (MonoBehaviour b in Behaviours()) Call(b, "OnGUI");
			lastButtons = buttons;
			tappedButton = null;
			keys.Clear();
			while (doomed.Count > 0) {
				Object o = doomed[0];
				doomed.RemoveAt(0);
				Remove(o);
			}
			List<KeyValuePair<int, bool>> due = loads;
			loads = new List<KeyValuePair<int, bool>>();
			foreach (KeyValuePair<int, bool> load in due) LoadLevel(load.Key, load.Value);
			// Quitting destroys every object at the end of that frame, so OnDisable runs.
			if (quit)
				foreach (GameObject g in objects.ToArray())
					if (g.transform.parent == null) Remove(g);
			frame++;
		}

		public static void Run(float seconds) {
			for (int i = 0; i < Math.Round(seconds / Time.deltaTime) && !quit; i++) Frame();
		}

		public static void PressKey(KeyCode key) { keys.Add(key); }

		public static void Pause(bool paused) {
			foreach (MonoBehaviour b in Behaviours()) Call(b, "OnApplicationPause", paused);
		}

		// A tap reaches the UI sprite showing that image, else the OnGUI button with that text.
		public static void Tap(string name, float? value = null) {
			if (UIToolkit.Tap(name, value)) return;
			if (lastButtons.Contains(name)) tappedButton = name;
			else Console.WriteLine("[tap] nothing on screen shows " + name);
		}

		public static void Type(string text) {
			if (keyboard == null || keyboard.done) { Console.WriteLine("[keyboard] no keyboard is open"); return; }
			keyboard.text = text;
			keyboard.done = true;
		}

		// What the screen shows: GUI text drawn in the last frame, visible sprites and GUITextures.
		public static List<string> ScreenLines() {
			List<string> lines = new List<string>(shown);
			lines.AddRange(UIToolkit.Visible().Select(s => "[sprite] " + s));
			foreach (GameObject g in SceneObjects())
				foreach (GUITexture t in g.components.OfType<GUITexture>())
					if (t.enabled) lines.Add("[texture] " + g.name + " " + t.pixelInset);
			return lines;
		}

		internal class Routine {
			public MonoBehaviour owner;
			public IEnumerator body;
			public WaitForSeconds wait;
			public int stepped;

			public bool Step() {
				stepped = frame;
				wait = null;
				bool more;
				try {
					more = body.MoveNext();
				} catch (Exception e) {
					Debug.LogError(e.GetType().Name + ": " + e.Message);
					return false;
				}
				// Only WaitForSeconds holds a routine back; any other yielded value, such as a
				// nested coroutine, resumes it next frame, where Unity would wait for that
				// coroutine to finish.
				if (more) wait = body.Current as WaitForSeconds;
				return more;
			}
		}
	}
}
