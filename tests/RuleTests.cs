// The rules, branches and error paths the jobs rest on, grouped by part.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The tests are grouped into three fixtures: network rules (RPC matching, buffered RPCs, pose
/// sync, matchmaking, reconnect), menu rules and plane rules. They use the same commands and checks
/// as the job tests, but each one pins down a single branch or error path.
/// </summary>
public class NetworkRules : GameTest {
	[Fact]
	public void AnRpcRunsOnlyOnAnRpcMethodWhoseParametersMatch() {
		Menu();
		Run("peer Bob", "peer Bob spawn 0 30 0");
		PhotonAirplane bob = Remote.GetComponent<PhotonAirplane>();
		// Two ints are rejected because no RPC method has those parameter types, and a method
		// without the RPC mark is refused, so the model stays the first; the single-argument call
		// with index 2 runs and shows model 3.
		Assert.Contains("has no method \"SwitchPlane\" that takes 2 argument(s): Int32, Int32", Run("peer Bob rpc SwitchPlane 2 2"));
		Assert.Contains("has no method \"Boost\" marked with the [RPC]", Run("peer Bob rpc Boost"));
		Assert.True(bob.PlaneModel1.activeSelf);
		Run("peer Bob rpc SwitchPlane 2");
		Assert.True(bob.PlaneModel3.activeSelf);
	}

	[Fact]
	public void BufferedRpcsReachLaterPilotsUntilThePlaneIsDestroyed() {
		Fly();
		Assert.Contains("Bob gets buffered RPC PlayerNameSetup(Ace)", Run("peer Bob"));
		Run("tap pauseUp.fw.png", "wait 0.1");
		Assert.DoesNotContain("buffered", Run("peer Carl"));
	}

	[Fact]
	public void TheOwnedPlaneSendsItsPoseWhileOthersAreInTheRoom() {
		Fly();
		int view = Plane.GetComponent<PhotonView>().viewID;
		Run("wait 0.2");
		Assert.False(PhotonServer.received.ContainsKey(view));
		Run("peer Bob", "wait 0.2");
		Assert.Equal(Plane.transform.position, (Vector3)PhotonServer.received[view][0]);
	}

	[Fact]
	public void MatchmakingJoinsAnOpenRoomBeforeOpeningOne() {
		Start();
		string printed = Run("peer Bob", "wait 0.2");
		Assert.DoesNotContain("OnCreatedRoom", printed);
		Assert.Equal(2, PhotonNetwork.room.playerCount);
	}

	[Fact]
	public void ALostServerIsRetriedUntilItIsBack() {
		Menu();
		Assert.Contains("OnDisconnectedFromPhoton", Run("server down", "wait 0.1"));
		Assert.False(PhotonNetwork.inRoom);
		Assert.Contains("OnFailedToConnectToPhoton", Run("wait 10"));
		Assert.True(PhotonNetwork.offlineMode);
		Run("server up", "wait 10");
		Assert.True(PhotonNetwork.inRoom);
		Assert.False(PhotonNetwork.offlineMode);
	}
}

public class MenuRules : GameTest {
	[Fact]
	public void SavedFlagsFlipTheSettingsArtAndAreAppliedAtStart() {
		Menu();
		Run("tap settings.fw.png", "wait 0.7", "tap musicOn.fw.png");
		Start();
		Run("wait 0.1", "tap settings.fw.png", "wait 0.7");
		Assert.Contains("[sprite] musicOff.fw.png", Screen());
		Assert.Contains("[sprite] soundOn.fw.png", Screen());
		Assert.True(Find("MainCamera").audio.mute);
		Assert.Equal(1, AudioListener.volume);
		Run("tap musicOff.fw.png");
		Assert.False(Find("MainCamera").audio.mute);
		Assert.Contains("Music:bool:False", Prefs());
	}

	[Fact]
	public void FlightTimeIsShownAsHoursMinutesAndSeconds() {
		Fly();
		// 3725.9 s is 1 h, 2 min and 5.9 s, and the display shows 01:02:05, so part seconds are
		// dropped.
		MainMenuManager.timeInFlight = 3725.9f;
		Run("wait 0.02");
		Assert.Contains("01:02:05", Screen());
	}

	[Fact]
	public void TheNameButtonOpensTheKeyboardAgain() {
		Menu();
		Assert.Contains("[keyboard] opens for Pilot Name: Ace", Run("tap Ace"));
		Run("type Zed", "wait 0.1");
		Assert.Contains("PlayerName:string:Zed", Prefs());
	}

	[Fact]
	public void ThePauseButtonIsOffInTheMenu() {
		Menu();
		Assert.Contains("[tap] nothing on screen shows pauseUp.fw.png", Run("tap pauseUp.fw.png"));
	}
}

public class PlaneRules : GameTest {
	[Fact]
	public void BoostNeedsALaunchAndComesOncePerSevenSeconds() {
		Fly();
		Assert.DoesNotContain("plays star", Run("tap boostWhite.fw.png"));
		Run("wait 1");
		Assert.Contains("plays star", Run("tap boostWhite.fw.png"));
		Assert.DoesNotContain("plays star", Run("move 0 100 0", "wait 6.4", "tap boostWhite.fw.png"));
		Assert.Contains("plays star", Run("wait 0.6", "tap boostWhite.fw.png"));
	}

	[Fact]
	public void TheSwitcherOfTheActiveModelGoesBackToTheBaseModel() {
		Fly();
		Run("wait 1", "move 40 20 0", "wait 2", "move 40 20 0", "wait 0.1");
		PhotonAirplane plane = Plane.GetComponent<PhotonAirplane>();
		Assert.True(plane.PlaneModel1.activeSelf);
		Assert.False(plane.PlaneModel2.activeSelf);
	}

	[Fact]
	public void ARemotePlaneIsHiddenWhileStuckAndShownWhenItMoves() {
		Menu();
		Run("peer Bob", "peer Bob spawn 0 30 0", "wait 0.1");
		Run("wait 1.2");
		Assert.DoesNotContain(Screen(), l => l.EndsWith("hidden"));
		Run("peer Bob rpc ResumeCollisionsAfterStartRemote", "wait 1.2");
		Assert.Contains(Screen(), l => l.EndsWith("hidden"));
		Run("peer Bob at 0 30 20", "wait 0.6");
		Assert.DoesNotContain(Screen(), l => l.EndsWith("hidden"));
	}

	[Fact]
	public void AnOfflinePlaneExplodesWithoutTellingAnyone() {
		Start();
		Run("server down", "wait 0.1", "type Ace", "tap playButton.fw.png", "wait 0.7");
		string printed = Run("tap pauseUp.fw.png", "wait 0.1");
		Assert.Contains("[exploder] explodes at", printed);
		Assert.DoesNotContain("[photon]", printed);
		Assert.Null(Plane);
		Assert.True(MainMenuManager.IsGameOnHold());
	}
}
