// One short test a job of the game, through the host's scenes and commands.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts the game through Start, Menu or Fly and drives it only with host commands such
/// as wait, tap, type, move, peer and server. It then checks the printed output, the screen list,
/// the saved prefs file and live objects. The waits are the clock: each timing asserted below is a
/// sum of waits since a known step, so changing a delay in the game shifts these sums.
/// </summary>
public class JobTests : GameTest {
	/// <summary>
	/// One 0.1 s step after start is enough for the boot scene to do its work and hand over, which
	/// is why LoadScene can no longer be found while the star and menu managers can.
	/// </summary>
	[Fact]
	public void BootConnectsTurnsOnTheManagersAndLoadsTheWorldThenTheMenu() {
		Start();
		string printed = Run("wait 0.1");
		Assert.Contains("[GA] BootUp:Android", printed);
		Assert.True(PhotonNetwork.connected);
		Assert.Equal(SleepTimeout.NeverSleep, UnityEngine.Screen.sleepTimeout);
		Assert.True(Find("AdmobManager").activeSelf);
		Assert.True(Find("ChartBoostManager").activeSelf);
		Assert.Contains("PopUpShowAt:float:20", Prefs());
		Assert.NotNull(Find("StarManager"));
		Assert.NotNull(Find("MainMenuManager"));
		Assert.Null(Find("LoadScene"));
	}

	[Fact]
	public void MatchmakingOpensARoomOfTenWhenNoneHasAFreeSeat() {
		Start();
		Run("server down", "wait 0.1", "type Ace");
		Run(Enumerable.Range(1, 10).Select(i => "peer P" + i).ToArray());
		string printed = Run("server up", "wait 10");
		Assert.Contains("OnPhotonRandomJoinFailed", printed);
		Assert.Contains("OnCreatedRoom", printed);
		Assert.Equal("room2", PhotonNetwork.room.name);
		Assert.Equal(10, PhotonNetwork.room.maxPlayers);
	}

	[Fact]
	public void UnreachableServerGivesSinglePlayerAndARetryEveryTenSeconds() {
		Start();
		Run("server down", "wait 0.1", "type Ace", "tap playButton.fw.png", "wait 0.5");
		Assert.True(PhotonNetwork.offlineMode);
		Assert.Equal("LocalPlayer", Plane.name);
		Assert.DoesNotContain(Screen(), l => l.StartsWith("PILOTS") || l.EndsWith(" Online"));
		Assert.Contains("OnFailedToConnectToPhoton", Run("wait 10"));
		// Bringing the server back does not join at once: inRoom stays false until the next 10 s
		// retry has run.
		Run("server up");
		Assert.False(PhotonNetwork.inRoom);
		Run("wait 10");
		Assert.True(PhotonNetwork.inRoom);
	}

	[Fact]
	public void PilotNameIsAskedForSavedAndRestoredAtTheNextStart() {
		Start();
		Assert.Contains("[keyboard] opens for Pilot Name", Run("wait 0.1"));
		Run("type Ace", "wait 0.1");
		Assert.Contains("PlayerName:string:Ace", Prefs());
		Assert.Equal("Ace", PhotonNetwork.playerName);
		Start();
		Assert.DoesNotContain("[keyboard]", Run("wait 0.1"));
		Assert.Equal("Ace", PhotonNetwork.playerName);
		Assert.Contains("[button] Ace", Screen());
	}

	[Fact]
	public void MenuListsThePilotsAndTheOnlineCount() {
		Menu();
		// 1.1 s after Bob joins, the online line is still fading in at alpha 0.x; one second later
		// it is solid and the list shows Ace in yellow first.
		Run("peer Bob", "wait 1.1");
		Assert.Contains(Screen(), l => l.StartsWith("2 Online RGBA(1.000, 1.000, 1.000, 0."));
		Run("wait 1");
		var screen = Screen();
		int at = screen.IndexOf("PILOTS: 2/10");
		Assert.Equal(new[] { "Ace RGBA(1.000, 0.920, 0.016, 1.000)", "Bob" }, screen.Skip(at + 1).Take(2));
		// Ten seats minus two pilots leaves 8 empty rows shown as dashes.
		Assert.Equal(8, screen.Count(l => l == "--"));
		Assert.Contains("2 Online", screen);
	}

	[Fact]
	public void SettingsAreSavedAndApplied() {
		Menu();
		Assert.Contains("[GA] Settings:Open", Run("tap settings.fw.png", "wait 0.7"));
		Run("tap sliderTop.fw.png 0.3", "tap touchOff.fw.png", "tap musicOn.fw.png", "tap soundOn.fw.png");
		Assert.Equal(0.3f, InputMobile.tiltSensitivity);
		Assert.Contains("Controls:bool:True", Prefs());
		Assert.Contains("Music:bool:True", Prefs());
		Assert.Contains("Sound:bool:True", Prefs());
		Assert.True(Find("MainCamera").audio.mute);
		Assert.Equal(0, AudioListener.volume);
		Assert.Contains("[GA] Settings:Close", Run("tap settings.fw.png", "wait 0.7"));
		Assert.DoesNotContain(Screen(), l => l.Contains("slider"));
		Assert.Contains("[sprite] playButton.fw.png", Screen());
		// The tilt value is checked only after the app is paused, and the second time after the
		// back key has closed the settings.
		Run("pause");
		Assert.Contains("TiltSensitivity:float:0.3", Prefs());
		Run("resume", "tap settings.fw.png", "wait 0.7", "tap sliderTop.fw.png 0.4", "key escape");
		Assert.Contains("TiltSensitivity:float:0.4", Prefs());
	}

	[Fact]
	public void SocialAndMoreGamesButtonsOpenTheirPages() {
		Menu();
		string printed = Run("tap facebookUp.fw.png", "tap twitterUp.fw.png", "tap gplusUp.fw.png", "tap moreGames.fw.png");
		Assert.Contains("[url] https://www.facebook.com/ExampleDev", printed);
		Assert.Contains("[GA] Social:Twitter\n[url] https://twitter.com/ExampleDev", printed);
		Assert.Contains("[GA] Social:Google\n[url] https://plus.google.com/", printed);
		Assert.Contains("[ads] more apps shown\n[ads] more apps cached", printed);
	}

	[Fact]
	public void FlyingSpawnsThePlaneAtASpawnAreaWithTheControls() {
		Fly();
		Assert.Equal(PhotonNetwork.player.ID.ToString(), Plane.name);
		Assert.Contains(new[] { -50, -30, -10, 10, 30, 50 }, x => Vector3.Distance(new Vector3(x, 30, -30), Plane.transform.position) <= 3);
		Assert.Contains("[sprite] pauseUp.fw.png", Screen());
		Assert.Contains("[sprite] boostWhite.fw.png", Screen());
		Assert.Equal(1f, InputMobile.throttle);
		Run("wait 1");
		Assert.Contains("00:00:01", Screen());
	}

	[Fact]
	public void LocalPlaneIsHeldUntilLaunchFallsUnderTheSpeedCapAndMeetsOtherPlanesFiveSecondsLater() {
		Fly();
		Vector3 spawn = Plane.transform.position;
		Assert.False(Plane.rigidbody.useGravity);
		Run("peer Bob", "peer Bob spawn 0 60 0", "wait 0.46");
		Assert.Equal(spawn, Plane.transform.position);
		Run("wait 0.2");
		Assert.True(Plane.rigidbody.useGravity);
		Assert.DoesNotContain("[effect]", Run("wait 2", "move 0 60 0", "wait 0.1"));
		Run("wait 0.9");
		Assert.InRange(Plane.rigidbody.velocity.magnitude, 7.8f, 8.4f);
		string printed = Run("wait 2.4", "move 0 60 0");
		Assert.Contains("[effect] MediumHitEffect", printed);
		Assert.Contains("[photon] RPC MedDamageEffect() to others", printed);
	}

	[Fact]
	public void BoostPushesThePlaneAndRaisesTheCap() {
		Fly();
		Run("wait 1");
		string printed = Run("tap boostWhite.fw.png");
		Assert.Contains("[photon] RPC BoostEffectRemote() to others", printed);
		Assert.InRange(Plane.rigidbody.velocity.z, 7, 8);
		Run("wait 1");
		Assert.InRange(Plane.rigidbody.velocity.magnitude, 8.5f, 9.5f);
	}

	[Fact]
	public void PlaneSwitcherSwitchesTheModelAndTellsTheOthers() {
		Fly();
		Run("wait 1");
		string printed = Run("move 40 20 0", "wait 0.1");
		PhotonAirplane plane = Plane.GetComponent<PhotonAirplane>();
		Assert.True(plane.PlaneModel2.activeSelf);
		Assert.False(plane.PlaneModel1.activeSelf);
		Assert.Contains("[photon] RPC SwitchPlane((40.0, 20.0, 0.0), 1) to others", printed);
		Run("move 50 20 0", "wait 0.1");
		Assert.True(plane.PlaneModel2.activeSelf);
		Run("wait 1.5", "move 50 20 0", "wait 0.1");
		Assert.True(plane.PlaneModel3.activeSelf);
	}

	[Fact]
	public void CrashEndsTheGameAndTheMenuComesBackLater() {
		Fly();
		string printed = "";
		while (Plane != null) printed += Run("wait 0.02");
		printed += Run("wait 0.02");
		Assert.Contains("Killed Stuck Aircraft", printed);
		Assert.Contains("[exploder] explodes at", printed);
		Assert.Contains("[ads] banner shown", printed);
		Assert.Contains("crashes:int:1", Prefs());
		Assert.Contains("flightTime:float:7.4", Prefs());
		// 0.7 is the tilt sensitivity set by Start, so the crash saved the value in use.
		Assert.Contains("TiltSensitivity:float:0.7", Prefs());
		// The play button is still hidden 1.4 s after the crash and back by 1.6 s, with the name
		// button starting at alpha 0.0 and fully shown 3.4 s later.
		Run("wait 1.4");
		Assert.DoesNotContain("[sprite] playButton.fw.png", Screen());
		Run("wait 0.2");
		Assert.Contains("[sprite] playButton.fw.png", Screen());
		Assert.Contains(Screen(), l => l.StartsWith("[button] Ace RGBA(1.000, 1.000, 1.000, 0.0"));
		Run("wait 3.4");
		Assert.Contains("[button] Ace", Screen());
	}

	[Fact]
	public void PauseButtonAndBackKeyEndTheFlightAndTheBackKeyQuitsTheMenu() {
		Fly();
		Assert.Contains("[exploder]", Run("tap pauseUp.fw.png", "wait 0.1"));
		Assert.Null(Plane);
		Run("wait 2", "tap playButton.fw.png", "wait 0.7");
		Assert.NotNull(Plane);
		Run("key escape", "wait 0.1");
		Assert.Null(Plane);
		Assert.False(PlayerLoop.quit);
		Run("wait 2");
		Assert.Contains("[app] quit", Run("key escape"));
		Assert.True(PlayerLoop.quit);
	}

	[Fact]
	public void GoingToTheBackgroundEndsTheFlightLeavesAndReconnects() {
		Fly();
		string printed = Run("pause", "wait 0.1");
		Assert.Null(Plane);
		Assert.False(PhotonNetwork.inRoom);
		Assert.False(PhotonNetwork.connected);
		Assert.Contains("OnDisconnectedFromPhoton", printed);
		Run("resume", "wait 10.1");
		Assert.True(PhotonNetwork.inRoom);
		// A pause right after the play tap, before the 0.7 s wait has run, still leaves the
		// joystick on screen after resuming.
		Run("tap playButton.fw.png", "pause", "wait 0.7", "resume");
		Assert.Contains(Screen(), l => l.StartsWith("[texture] JoystickTop"));
	}

	[Fact]
	public void PopupAdShowsWhenDueThenEvery180Seconds() {
		Menu();
		Assert.DoesNotContain("popup", Run("wait 19.5"));
		Assert.Contains("[ads] popup ad", Run("wait 0.5"));
		Assert.DoesNotContain("popup", Run("wait 179.5"));
		Assert.Contains("[ads] popup ad", Run("wait 0.5"));
	}

	[Fact]
	public void RemotePlaneIsAShellThatFollowsItsPilot() {
		Menu();
		string printed = Run("peer Bob", "peer Bob spawn 0 30 0", "peer Bob rpc PlayerNameSetup Bob");
		GameObject bob = Remote;
		PhotonAirplane plane = bob.GetComponent<PhotonAirplane>();
		Assert.True(bob.rigidbody.isKinematic);
		Assert.Null(bob.GetComponent<CollisionSystem>());
		Assert.Null(bob.GetComponent<Aircraft>());
		Assert.Equal(1.3f, plane.modelToEnlarge.localScale.x, 3);
		Assert.Contains("plays engine on loop", printed);
		Run("peer Bob at 10 30 0", "wait 0.5");
		Assert.InRange(bob.transform.position.x, 9, 10);
		Run("peer Bob rpc SwitchPlane 40,20,0 2");
		Assert.True(plane.PlaneModel3.activeSelf);
		Run("peer Bob rpc ResumeCollisionsAfterStartRemote", "wait 1.2");
		Assert.Contains(Screen(), l => l.StartsWith("[plane]") && l.Contains("label Bob") && l.EndsWith("hidden"));
		Assert.Contains("[exploder] explodes at", Run("peer Bob rpc DeathRemote"));
	}

	[Fact]
	public void PurpleStarIsCollectedOnceAndStaysCollected() {
		Fly();
		Run("wait 1", "move 0 20 60", "wait 0.1");
		Assert.Contains("purple1:bool:True", Prefs());
		Assert.NotNull(Find("SubStar"));
		Assert.False(Find("PurpleStar").GetComponent<MeshRenderer>().enabled);
		Start();
		Run("wait 0.1");
		Assert.NotNull(Find("SubStar"));
		Assert.Null(Find("PurpleStar").GetComponent<BoxCollider>());
	}

	[Fact]
	public void StarsAreCountedAndCollectedWithTheirEffects() {
		Fly();
		StarManager stars = Find("StarManager").GetComponent<StarManager>();
		Assert.Equal(4, stars.totalStars);
		string printed = Run("wait 1", "move 0 20 30", "move 10 20 30", "move 20 20 30", "move 0 20 60");
		Assert.Contains("[effect] StarHitYellowEffect\n[photon] RPC StarYellowCollide((20.0, 20.0, 30.0)) to others", printed);
		Assert.Contains("[effect] StarHitPurpleEffect\n[photon] RPC StarPurpleCollide((0.0, 20.0, 60.0)) to others", printed);
		Assert.Equal(3, stars.collectedYellowStars);
		Assert.Equal(1, stars.collectedPurpleStars);
		// Returning to the first yellow star gives no effect and no second count.
		Assert.DoesNotContain("[effect]", Run("move 0 20 30", "wait 0.1"));
		Assert.Equal(3, stars.collectedYellowStars);
	}

	[Fact]
	public void SpawnWallClosesAfterACrossingAndOpensOnHold() {
		Menu();
		Run("peer Bob", "peer Bob spawn 0 10 -20", "wait 1.1");
		Assert.Contains("[wall] SpawnWall open", Screen());
		Run("tap playButton.fw.png", "wait 1.7", "move 0 10 -20", "wait 0.9");
		Assert.Contains("[wall] SpawnWall open", Screen());
		Run("wait 0.2");
		Assert.Contains("[wall] SpawnWall closed", Screen());
		Assert.Equal(Vector3.zero, Plane.rigidbody.velocity);
		Run("tap pauseUp.fw.png", "wait 0.1");
		Assert.Contains("[wall] SpawnWall open", Screen());
	}

	[Fact]
	public void JoystickFollowsTheScreenWidthAndPropAndStarsSpin() {
		Start(0, 1000);
		Run("wait 0.1", "type Ace", "wait 0.1", "tap playButton.fw.png", "wait 0.7");
		Assert.Contains("[texture] JoystickTop (x:100.0, y:100.0, width:100.0, height:100.0)", Screen());
		Assert.Contains("[texture] JoystickBase (x:60.0, y:60.0, width:180.0, height:180.0)", Screen());
		Assert.Equal(0.05f, Find("JoystickTop").GetComponent<Joystick>().deadZone.x);
		Quaternion star = Find("YellowStar1").transform.rotation, prop = Find("MenuProp").transform.rotation;
		Run("wait 0.1");
		Assert.NotEqual(star, Find("YellowStar1").transform.rotation);
		Assert.NotEqual(prop, Find("MenuProp").transform.rotation);
	}

	[Fact]
	public void RoomListShowsTheStateAndEachRoom() {
		Start(3);
		Run("peer A", "peer B", "peer C", "wait 0.1");
		Assert.Contains("JoinedLobby", Screen());
		Assert.Contains("room1 3/10", Screen());
	}
}
