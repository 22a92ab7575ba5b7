// Stand-in for the rest of the Unity 4 engine API the scripts call: time, screen, input, the
// on-screen keyboard, application, resources, logging, immediate-mode GUI, audio and renderers.
// Nothing is drawn or heard: text and sounds become lines of output.
using System;
using System.IO;

namespace UnityEngine {
	public static class Time {
		public static float time { get { return PlayerLoop.frame * 0.02f; } }
		/// <summary>
		/// Every frame lasts exactly 0.02 s of game time, unlike Unity, where deltaTime follows the
		/// real frame time.
		/// </summary>
		public static float deltaTime { get { return 0.02f; } }
		public static float fixedDeltaTime { get { return 0.02f; } }
	}

	public static class Screen {
		public static int width = 1136, height = 640;
		public static int sleepTimeout;
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1;
	}

	public enum KeyCode { None, Escape, Space }

	public static class Input {
		public static bool GetKeyDown(KeyCode key) { return PlayerLoop.keys.Contains(key); }
	}

	public enum TouchScreenKeyboardType { Default, URL }

	public class TouchScreenKeyboard {
		public string text;
		public bool done;

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder) {
			Console.WriteLine("[keyboard] opens for " + textPlaceholder + ": " + text);
			return PlayerLoop.keyboard = new TouchScreenKeyboard { text = text };
		}
	}

	public static class Application {
		public static string persistentDataPath = Directory.GetCurrentDirectory();

		public static void OpenURL(string url) { Console.WriteLine("[url] " + url); }

		public static void Quit() {
			Console.WriteLine("[app] quit");
			PlayerLoop.quit = true;
		}

		public static void LoadLevelAsync(int index) { PlayerLoop.loads.Add(new System.Collections.Generic.KeyValuePair<int, bool>(index, false)); }
		public static void LoadLevelAdditiveAsync(int index) { PlayerLoop.loads.Add(new System.Collections.Generic.KeyValuePair<int, bool>(index, true)); }
	}

	public static class Resources {
		public static Object Load(string path) {
			GameObject prefab;
			return PlayerLoop.prefabs.TryGetValue(path, out prefab) ? prefab : null;
		}
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine("[" + Time.time.ToString("0.00") + "] " + message); }
		public static void LogError(object message) { Log("ERROR " + message); }
	}

	public class WaitForSeconds {
		internal float until;
		public WaitForSeconds(float seconds) { until = Time.time + seconds; }
	}

	public enum TextAnchor { UpperLeft, MiddleLeft, MiddleCenter }

	public class Font : Object {}

	public class GUIStyleState {
		public Color textColor = Color.white;
	}

	public class GUIStyle {
		public TextAnchor alignment;
		public int fontSize;
		public Font font;
		public GUIStyleState normal = new GUIStyleState();

		public GUIStyle() {}
		public GUIStyle(GUIStyle other) {
			alignment = other.alignment;
			fontSize = other.fontSize;
			font = other.font;
			normal.textColor = other.normal.textColor;
		}
	}

	public class GUISkin {
		public GUIStyle label = new GUIStyle();
	}

	// Text drawn with a colour whose alpha is above 0 is what the screen shows.
	public static class GUI {
		public static GUISkin skin = new GUISkin();

		// Text in a colour other than opaque white is shown with that colour.
		internal static void Draw(string text, GUIStyle style) {
			Color c = style.normal.textColor;
			if (c.a <= 0) return;
			PlayerLoop.shown.Add(text + (c.r < 1 || c.g < 1 || c.b < 1 || c.a < 1 ? " " + c : ""));
		}

		public static void Label(Rect position, string text, GUIStyle style) { Draw(text, style); }

		public static bool Button(Rect position, string text, GUIStyle style) {
			Draw("[button] " + text, style);
			PlayerLoop.buttons.Add(text);
			return PlayerLoop.tappedButton == text;
		}
	}

	public static class GUILayout {
		public static void BeginArea(Rect area) {}
		public static void EndArea() {}
		public static void Space(float pixels) {}
		public static void Label(string text) { GUI.Draw(text, GUI.skin.label); }
		public static void Label(string text, GUIStyle style) { GUI.Draw(text, style); }
	}

	public class AudioClip : Object {
		public AudioClip(string name) { this.name = name; }
	}

	public static class AudioListener {
		public static float volume = 1;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop, mute;
		public float pitch = 1, volume = 1;

		public void Play() { PlayOneShot(clip); }

		public void PlayOneShot(AudioClip sound) {
			if (!mute && AudioListener.volume > 0)
				Console.WriteLine("[audio] " + gameObject.name + " plays " + (sound == null ? "nothing" : sound.name) + (loop && sound == clip ? " on loop" : ""));
		}
	}

	public class Renderer : Component {
		public bool enabled { get { return on; } set { on = value; } }
	}

	public class MeshRenderer : Renderer {}

	public class TextMesh : Component {
		public string text = "";
	}

	public class GUITexture : Behaviour {
		public Rect pixelInset;
	}
}
