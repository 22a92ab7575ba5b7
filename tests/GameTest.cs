// Runs the game as the host does: its scenes and prefab, its commands, a fresh engine, Photon
// server, game statics and PlayerPrefs folder for each test. The engine and the game keep static
// state, so tests run one at a time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable {
	readonly StringWriter output = new StringWriter();
	readonly TextWriter console = Console.Out;
	readonly string folder = Directory.CreateTempSubdirectory().FullName;

	protected GameTest() { Console.SetOut(output); }

	// A start of the app, as `dotnet run --project host -- --level N --screen Wx640` does.
	protected void Start(int level = 0, int width = 1136) {
		PlayerLoop.Reset();
		LoadScene.firstLaunch = true;
		MainMenuManager.spawnMode = true;
		MainMenuManager.pausedMode = MainMenuManager.planeHasCrashed = MainMenuManager.flyMode = false;
		MainMenuManager.joystickControls = true;
		MainMenuManager.timeInFlight = 0;
		InputMobile.throttle = 0;
		InputMobile.tiltSensitivity = 0.7f;
		Application.persistentDataPath = folder;
		UnityEngine.Screen.width = width;
		Host.Start(level);
	}

	// The menu, online, with the pilot named Ace.
	protected void Menu() {
		Start();
		Run("wait 0.1", "type Ace", "wait 0.1");
	}

	// In flight: the plane exists and the controls are up; it launches 1 s after spawning.
	protected void Fly() {
		Menu();
		Run("tap playButton.fw.png", "wait 0.7");
	}

	// Runs host commands; returns what they printed.
	protected string Run(params string[] commands) {
		int from = output.ToString().Length;
		foreach (string command in commands) Host.Command(command);
		return output.ToString().Substring(from);
	}

	protected List<string> Screen() { return Host.Screen(); }
	protected string Prefs() { return File.ReadAllText(Path.Combine(folder, "PlayerPrefs.txt")); }
	protected GameObject Plane { get { return GameObject.FindGameObjectWithTag("Player"); } }
	protected static GameObject Find(string name) { return GameObject.Find(name); }

	protected GameObject Remote {
		get { return PlayerLoop.SceneObjects().FirstOrDefault(g => g.CompareTag("Enemy") && g.GetComponent<PhotonAirplane>() != null); }
	}

	public void Dispose() {
		PlayerLoop.Reset();
		Console.SetOut(console);
		Directory.Delete(folder, true);
	}
}
