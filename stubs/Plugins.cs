// Stand-ins for the smaller plugins the scripts call. Each does only what its callers need:
// PreviewLabs.PlayerPrefs (a file-backed store), GameAnalytics (GA), Chartboost's binding,
// ImmersiveMode, the ad wrappers GoogleAdsOBRAZO and ChartBoostOBRAZO, Exploder, the CFX effect
// spawner, the standard-asset Joystick, and the flight-model and camera scripts, which the game only
// removes. No ad is ever on screen and nothing is sent anywhere: each prints a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace PreviewLabs {
	// Typed values by key, kept in memory, written to PlayerPrefs.txt by Flush and read at first use.
	public static class PlayerPrefs {
		internal static bool loaded;
		static Dictionary<string, object> values = new Dictionary<string, object>();

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static object Get(string key) {
			if (!loaded) {
				loaded = true;
				values.Clear();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath)) {
						string[] part = line.Split(new[] { ':' }, 3);
						string key2 = Uri.UnescapeDataString(part[0]), text = Uri.UnescapeDataString(part[2]);
						if (part[1] == "int") values[key2] = int.Parse(text, CultureInfo.InvariantCulture);
						else if (part[1] == "float") values[key2] = float.Parse(text, CultureInfo.InvariantCulture);
						else if (part[1] == "bool") values[key2] = text == "True";
						else values[key2] = text;
					}
			}
			object v;
			return values.TryGetValue(key, out v) ? v : null;
		}

		static void Set(string key, object value) { Get(key); values[key] = value; }

		public static int GetInt(string key, int defaultValue = 0) { object v = Get(key); return v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { object v = Get(key); return v is float ? (float)v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { object v = Get(key); return v is string ? (string)v : defaultValue; }
		public static bool GetBool(string key, bool defaultValue = false) { object v = Get(key); return v is bool ? (bool)v : defaultValue; }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static void SetBool(string key, bool value) { Set(key, value); }

		public static void Flush() {
			Get("");
			File.WriteAllLines(FilePath, values.Select(p => Uri.EscapeDataString(p.Key) + ":" + Kind(p.Value)
				+ ":" + Uri.EscapeDataString(Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
		}

		static string Kind(object value) {
			return value is int ? "int" : value is float ? "float" : value is bool ? "bool" : "string";
		}
	}
}

public static class GA {
	public static class API {
		public static class Design {
			public static void NewEvent(string eventName) { Console.WriteLine("[GA] " + eventName); }
		}
	}
}

namespace Chartboost {
	public static class CBBinding {
		public static bool isImpressionVisible() { return false; }
	}
}

public static class ImmersiveMode {
	public static void AddCurrentActivity() { Console.WriteLine("[android] immersive mode on"); }
}

public class GoogleAdsOBRAZO : MonoBehaviour {
	void Awake () { DontDestroyOnLoad(gameObject); }
	public void ShowPopUp() { Console.WriteLine("[ads] popup ad"); }
	public void ShowAd() { Console.WriteLine("[ads] banner shown"); }
	public void HideAd() { Console.WriteLine("[ads] banner hidden"); }
}

public class ChartBoostOBRAZO : MonoBehaviour {
	void Awake () { DontDestroyOnLoad(gameObject); }
	void ShowMoreAps () { Console.WriteLine("[ads] more apps shown"); }
	void CacheMoreApps () { Console.WriteLine("[ads] more apps cached"); }
}

public class ExploderObject : MonoBehaviour {
	public void Explode() { Console.WriteLine("[exploder] explodes at " + transform.position); }
}

public static class CFX_SpawnSystem {
	public static GameObject GetNextObject(GameObject sourceObj, bool activateObject = true) {
		// Each call instantiates a fresh copy at the origin, where the Cartoon FX spawn system
		// hands out pooled copies.
		GameObject effect = (GameObject)UnityEngine.Object.Instantiate(sourceObj, Vector3.zero, Quaternion.identity);
		effect.SetActive(activateObject);
		Console.WriteLine("[effect] " + sourceObj.name);
		return effect;
	}
}

public class Joystick : MonoBehaviour {
	public Vector2 deadZone;
}

public class Aircraft : MonoBehaviour {}
public class Wing : MonoBehaviour {}
public class MirrorWing : MonoBehaviour {}
public class ControlSurface : MonoBehaviour {}
public class CenterOfGravity : MonoBehaviour {}
public class Engine : MonoBehaviour {}
public class SteerableNosewheel : MonoBehaviour {}
public class OrbitCamDMT : MonoBehaviour {}
