// The example host: plays Unity's part for the game's scripts. It builds level N (default 0), then
// reads commands from standard input, one a line, and runs one frame after each (or S seconds of
// frames for `wait S`), until the input ends or the game quits.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Host {
	public static void Main(string[] args) {
		int level = 0;
		// Each flag reads the word after it, so a flag given last with no value is ignored. For
		// example, `--level 2 --screen 800x600` loads level 2 on an 800 by 600 screen.
		for (int i = 0; i + 1 < args.Length; i++) {
			if (args[i] == "--level") level = int.Parse(args[i + 1]);
			if (args[i] == "--screen") {
				// `800x600` splits into 800 wide and 600 high. A value without an `x` has no
				// second part and throws.
				string[] size = args[i + 1].Split('x');
				UnityEngine.Screen.width = int.Parse(size[0]);
				UnityEngine.Screen.height = int.Parse(size[1]);
			}
		}
		Start(level);
		// The quit flag is checked before each read, so the host stops as soon as a frame sets it
		// rather than waiting for another line. The end of input, where ReadLine gives null, also
		// ends the loop.
		string line;
		while (!PlayerLoop.quit && (line = Console.ReadLine()) != null) Command(line);
	}

	public static void Start(int level) {
		// The level table must be filled before LoadLevel looks up the level number.
		Scenes.Register();
		PlayerLoop.LoadLevel(level);
	}

	public static void Command(string line) {
		// Runs of spaces give no empty words, so `tap   Start` still has the label as w[1].
		string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return;
		switch (w[0]) {
		case "wait":
			// `wait` runs its own frames, so it returns before the single frame at the end. The
			// number is parsed in the invariant culture, so `wait 0.5` means half a second in any
			// locale. With no number, w[1] throws.
			PlayerLoop.Run(Number(w[1]));
			return;
		case "screen":
			foreach (string shown in Screen()) Console.WriteLine(shown);
			return;
		case "tap":
			float value = 0;
			// A trailing number counts as a value only when there are at least three words. `tap
			// Volume 0.5` gives label Volume and value 0.5, but `tap 5` gives the label "5" and no
			// value.
			bool hasValue = w.Length > 2 && float.TryParse(w[w.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out value);
			// The label is every word between `tap` and the value. For [tap, Music, Volume, 0.5]
			// it takes 4 - 2 = 2 words, giving "Music Volume".
			PlayerLoop.Tap(string.Join(" ", w.Skip(1).Take(w.Length - (hasValue ? 2 : 1))), hasValue ? value : (float?)null);
			break;
		case "type":
			// The text is cut from the raw line rather than rebuilt from w, so inner spacing stays
			// as typed. `type  a  b` gives "a  b". Trimming first makes the four letters of "type"
			// the first four characters.
			PlayerLoop.Type(line.Trim().Substring(4).Trim());
			break;
		case "key":
			// Any `key` command presses Escape, whatever words follow it.
			PlayerLoop.PressKey(KeyCode.Escape);
			break;
		case "pause":
		case "resume":
			PlayerLoop.Pause(w[0] == "pause");
			break;
		case "move":
			GameObject plane = GameObject.FindGameObjectWithTag("Player");
			if (plane == null) Console.WriteLine("[host] no local plane to move");
			else plane.transform.position = Vector(w[1], w[2], w[3]);
			break;
		case "server":
			// Any word other than `down` brings the server back up.
			if (w[1] == "down") PhotonServer.Down();
			else PhotonServer.up = true;
			break;
		case "peer":
			// The forms are `peer bob` to join, `peer bob spawn x y z`, `peer bob at x y z`, and
			// otherwise an RPC. In `peer bob call Boost 1,2,3 7`, the word at w[2] is not read,
			// the method is Boost, and the arguments are a Vector3 and the int 7.
			if (w.Length == 2) PhotonServer.Peer(w[1]);
			else if (w[2] == "spawn") PhotonServer.PeerSpawn(w[1], Vector(w[3], w[4], w[5]));
			else if (w[2] == "at") PhotonServer.PeerAt(w[1], Vector(w[3], w[4], w[5]));
			else PhotonServer.PeerRPC(w[1], w[3], w.Skip(4).Select(Argument).ToArray());
			break;
		default:
			Console.WriteLine("[host] unknown command: " + line);
			return;
		}
		// Every handled command except `wait` and `screen` gets exactly one frame. An unknown
		// command gets none.
		PlayerLoop.Frame();
	}

	static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

	static Vector3 Vector(string x, string y, string z) { return new Vector3(Number(x), Number(y), Number(z)); }

	// `1,2,3` is a Vector3, `7` an int, `0.5` a float, other text a string.
	static object Argument(string text) {
		int i;
		float f;
		string[] parts = text.Split(',');
		// The Vector3 test comes first, so `1,2,3` is not taken as text. `1,2` has two parts and
		// parses as neither int nor float, so it stays a string.
		if (parts.Length == 3 && parts.All(p => float.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out f))) return Vector(parts[0], parts[1], parts[2]);
		// The int test comes before the float test, so `7` is boxed as an int and matches an int
		// parameter in ExecuteRPC's type check.
		if (int.TryParse(text, out i)) return i;
		if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return f;
		return text;
	}

	// What the screen shows, with a line for the spawn wall and each plane.
	public static List<string> Screen() {
		List<string> lines = PlayerLoop.ScreenLines();
		GameObject wall = GameObject.Find("SpawnWall");
		// The wall counts as closed while its solid Impassable child is active.
		if (wall != null) lines.Add("[wall] SpawnWall " + (wall.GetComponent<SpawnWall>().impassable.activeSelf ? "closed" : "open"));
		foreach (GameObject g in PlayerLoop.SceneObjects().ToArray()) {
			PhotonAirplane plane = g.GetComponent<PhotonAirplane>();
			if (plane == null) continue;
			GameObject[] models = { plane.PlaneModel1, plane.PlaneModel2, plane.PlaneModel3, plane.PlaneModel4, plane.PlaneModel5, plane.PlaneModel6 };
			// Models are tried in order PlaneModel1 to PlaneModel6, and the first active one is
			// reported.
			GameObject model = models.FirstOrDefault(m => m.activeSelf);
			Renderer[] renderers = g.GetComponentsInChildren<Renderer>();
			// A label is added only while the name object is active. `hidden` is added only when
			// the active subtree has renderers and every one of them is disabled, so a plane with
			// no renderers is not marked hidden.
			lines.Add("[plane] " + g.name + " " + g.tag + " at " + g.transform.position + " velocity " + g.rigidbody.velocity
				+ " model " + (model == null ? "none" : model.name)
				+ (plane.nameObject.activeSelf ? " label " + plane.nameObject.GetComponent<TextMesh>().text : "")
				+ (renderers.Length > 0 && renderers.All(r => !r.enabled) ? " hidden" : ""));
		}
		return lines;
	}
}
