// The levels and the plane prefab, built in code as Unity would load them from the build's scenes.
// Object names matter: the scripts find them. Art is blank: models are empty objects with a
// MeshRenderer, sounds are named clips.
using UnityEngine;

public static class Scenes {
	public static void Register() {
		// The index is the level number that --level and LoadLevel use, so the default of 0 builds
		// Boot.
		PlayerLoop.levels[0] = Boot;
		PlayerLoop.levels[1] = World;
		PlayerLoop.levels[2] = Menu;
		PlayerLoop.levels[3] = Lobby;
		// This is the prefab name that PhotonServer.PeerSpawn loads.
		PlayerLoop.RegisterPrefab("Airplane1", Airplane);
	}

	static GameObject Make(string name, Vector3 position, GameObject parent = null, bool active = true) {
		GameObject g = new GameObject(name);
		// The position is set after the parent, and the parent setter keeps the world pose, so
		// `position` is in world space. Airplane builds at the origin, where world and local
		// offsets coincide: NameLabel's (0, 2, 0) is both.
		if (parent != null) g.transform.parent = parent.transform;
		g.transform.position = position;
		g.SetActive(active);
		return g;
	}

	static BoxCollider Box(GameObject g, Vector3 size, bool trigger) {
		BoxCollider box = g.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		return box;
	}

	static void Boot() {
		LoadScene load = Make("LoadScene", Vector3.zero).AddComponent<LoadScene>();
		load.GASysTracker = Make("GASysTracker", Vector3.zero, null, false);
		load.ChartBoostManager = Make("ChartBoostManager", Vector3.zero, null, false);
		load.ChartBoostManager.AddComponent<ChartBoostOBRAZO>();
		load.AdmobManager = Make("AdmobManager", Vector3.zero, null, false);
		load.AdmobManager.AddComponent<GoogleAdsOBRAZO>();
		load.GameCenterManager = Make("GameCenterManager", Vector3.zero, null, false);
	}

	static void World() {
		Make("StarManager", Vector3.zero).AddComponent<StarManager>();
		for (int i = 0; i < 3; i++) {
			GameObject star = Make("YellowStar" + (i + 1), new Vector3(i * 10, 20, 30));
			star.AddComponent<StarSetup>();
			star.AddComponent<RotateStar>();
			// The star box is a trigger, so flying through it reaches
			// CollisionSystem.OnTriggerEnter, which needs StarSetup. With no PurpleStar, the star
			// counts as yellow and is destroyed.
			Box(star, new Vector3(2, 2, 2), true);
		}
		GameObject purple = Make("PurpleStar", new Vector3(0, 20, 60));
		PurpleStar purpleStar = purple.AddComponent<PurpleStar>();
		purpleStar.uniqueStarID = "purple1";
		// SubStar starts inactive, at the purple star's position.
		purpleStar.SubStar = Make("SubStar", purple.transform.position, purple, false);
		purple.AddComponent<StarSetup>();
		purple.AddComponent<MeshRenderer>();
		Box(purple, new Vector3(2, 2, 2), true);
		string[] switchers = { "WhitePlaneSwitcher", "BluePlaneSwitcher", "OrangePlaneSwitcher", "P38PlaneSwitcher", "MartinPlaneSwitcher" };
		for (int i = 0; i < switchers.Length; i++) {
			GameObject switcher = Make(switchers[i], new Vector3(40 + i * 10, 20, 0));
			// The switchers use PowerUp, not the Player tag that Host's `move` looks for.
			switcher.tag = "PowerUp";
			Box(switcher, new Vector3(4, 4, 4), true);
		}
		GameObject wall = Make("SpawnWall", new Vector3(0, 10, -20));
		SpawnWall spawnWall = wall.AddComponent<SpawnWall>();
		spawnWall.passable = Make("Passable", wall.transform.position, wall);
		spawnWall.impassable = Make("Impassable", wall.transform.position, wall);
		// Only the Impassable child has a solid box, while the wall itself has a trigger of the
		// same size. Host.Screen reads the child's active flag as closed or open.
		Box(spawnWall.impassable, new Vector3(20, 20, 2), false);
		Box(wall, new Vector3(20, 20, 2), true);
		Make("Exploder2", Vector3.zero).AddComponent<ExploderObject>();
		// The ground box is centred at y = -5 and is 10 high, so it spans -10 to 0 and its top is
		// at y = 0.
		Box(Make("Ground", new Vector3(0, -5, 0)), new Vector3(2000, 10, 2000), false);
		Make("MenuProp", new Vector3(0, 30, 0)).AddComponent<MenuPropRotate>();
		Make("LoadMenu", Vector3.zero).AddComponent<LoadMenu>();
	}

	static void Menu() {
		GameObject menu = Make("MainMenuManager", Vector3.zero);
		UIToolkit toolkit = menu.AddComponent<UIToolkit>();
		// This source holds the click clip. The music plays from a separate source on the camera.
		menu.AddComponent<AudioSource>().clip = new AudioClip("click");
		MainMenuManager manager = menu.AddComponent<MainMenuManager>();
		manager.menuToolkit = toolkit;
		manager.moire = new Font();
		// The six spawn areas are 20 apart, from x = -50 to x = 50, all at y = 30 and z = -30.
		manager.spawnArea1 = Make("SpawnArea1", new Vector3(-50, 30, -30)).transform;
		manager.spawnArea2 = Make("SpawnArea2", new Vector3(-30, 30, -30)).transform;
		manager.spawnArea3 = Make("SpawnArea3", new Vector3(-10, 30, -30)).transform;
		manager.spawnArea4 = Make("SpawnArea4", new Vector3(10, 30, -30)).transform;
		manager.spawnArea5 = Make("SpawnArea5", new Vector3(30, 30, -30)).transform;
		manager.spawnArea6 = Make("SpawnArea6", new Vector3(50, 30, -30)).transform;
		GameObject camera = Make("MainCamera", new Vector3(0, 40, -60));
		camera.tag = "MainCamera";
		AudioSource music = camera.AddComponent<AudioSource>();
		music.clip = new AudioClip("music");
		// CameraAudio.Start plays the camera's audio, and this looping source is the only one on
		// the camera. It is muted while the saved Music flag is true.
		music.loop = true;
		camera.AddComponent<CameraAudio>();
	}

	static void Lobby() {
		Make("PhotonMainMenu", Vector3.zero).AddComponent<PhotonMainMenu>();
	}

	static GameObject Effect(string name) {
		return Make(name, Vector3.zero);
	}

	static GameObject Airplane() {
		GameObject plane = Make("Airplane1", Vector3.zero);
		// The Player tag is what Host's `move` command finds, and the first tagged object is the
		// one it moves.
		plane.tag = "Player";
		plane.layer = 12;
		plane.AddComponent<Rigidbody>();
		Box(plane, new Vector3(2, 1, 2), false);
		PhotonView view = plane.AddComponent<PhotonView>();
		PhotonAirplane airplane = plane.AddComponent<PhotonAirplane>();
		// PhotonHandler serializes the observed component, so PhotonAirplane's
		// OnPhotonSerializeView carries the plane's state.
		view.observed = airplane;
		airplane.photonView = view;
		// starAudio is the plane's first AudioSource, so the `audio` property, which returns the
		// first one added, gives it rather than collisionAudio or the engine's source.
		airplane.starAudio = plane.AddComponent<AudioSource>();
		airplane.collisionAudio = plane.AddComponent<AudioSource>();
		airplane.starSound = new AudioClip("star");
		airplane.hardHitSound = new AudioClip("hardHit");
		// The effect objects are made at the top level, not under the plane.
		airplane.hardHitEffect = Effect("HardHitEffect");
		airplane.mediumHitEffect = Effect("MediumHitEffect");
		airplane.boostEffect = Effect("BoostEffect");
		airplane.starHitYellowEffect = Effect("StarHitYellowEffect");
		airplane.starHitPurpleEffect = Effect("StarHitPurpleEffect");
		airplane.switchEffect = Effect("SwitchEffect");
		// NameLabel starts inactive, and Host.Screen prints a label only once it is active.
		airplane.nameObject = Make("NameLabel", new Vector3(0, 2, 0), plane, false);
		airplane.nameObject.AddComponent<TextMesh>();
		airplane.propFast = Make("PropFast", new Vector3(0, 0, 1), plane);
		GameObject joystick = Make("Joystick", Vector3.zero, plane, false);
		StickAtZero stick = joystick.AddComponent<StickAtZero>();
		stick.bottom = Make("JoystickBase", Vector3.zero, joystick);
		stick.bottom.AddComponent<GUITexture>();
		stick.top = Make("JoystickTop", Vector3.zero, joystick);
		stick.top.AddComponent<GUITexture>();
		stick.top.AddComponent<Joystick>();
		airplane.JoystickGO = joystick;
		GameObject model = Make("Model", Vector3.zero, plane);
		airplane.modelToEnlarge = model.transform;
		string[] models = { "BaseModel", "WhitePlane", "BluePlane", "OrangePlane", "P38", "Martin" };
		GameObject[] made = new GameObject[models.Length];
		for (int i = 0; i < models.Length; i++) {
			// Only BaseModel starts active, so a fresh plane reports `model BaseModel`. Each model
			// gets a MeshRenderer so the hidden check has something to count, and inactive models
			// drop out of GetComponentsInChildren.
			made[i] = Make(models[i], Vector3.zero, model, i == 0);
			made[i].AddComponent<MeshRenderer>();
		}
		// PlaneModel1 to PlaneModel6 follow the order of the names array, which is the order
		// Host.Screen searches.
		airplane.PlaneModel1 = made[0];
		airplane.PlaneModel2 = made[1];
		airplane.PlaneModel3 = made[2];
		airplane.PlaneModel4 = made[3];
		airplane.PlaneModel5 = made[4];
		airplane.PlaneModel6 = made[5];
		plane.AddComponent<CollisionSystem>();
		plane.AddComponent<InputMobile>();
		// AlignToStart pins the spawn pose for one second, then calls
		// ResumeAircraftAircraftCollisions and removes itself.
		plane.AddComponent<AlignToStart>();
		RemoteEngineSounds engine = plane.AddComponent<RemoteEngineSounds>();
		engine.engineAudio = plane.AddComponent<AudioSource>();
		engine.engineAudio.clip = new AudioClip("engine");
		// The component is disabled here so OnEnable, which loops and plays the engine clip, runs
		// only when the component is switched on later.
		engine.enabled = false;
		plane.AddComponent<Aircraft>();
		plane.AddComponent<Engine>();
		plane.AddComponent<CenterOfGravity>();
		plane.AddComponent<SteerableNosewheel>();
		GameObject wings = Make("Wings", Vector3.zero, plane);
		wings.AddComponent<Wing>();
		wings.AddComponent<MirrorWing>();
		wings.AddComponent<ControlSurface>();
		// The camera sits 3 above and 10 behind the plane's origin.
		Make("Camera", new Vector3(0, 3, -10), plane).AddComponent<OrbitCamDMT>();
		return plane;
	}
}
