// Stand-in for Photon Unity Networking (PUN 1.x): the client API the scripts call, over a plain
// in-process server (PhotonServer) with rooms, player ids and other pilots for the host's peer
// commands. Callbacks go by name to every script in the scene, a frame after the call that caused
// them, from a hidden object's Update.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered }

public enum DisconnectCause { ExceptionOnConnect, DisconnectByServer }

public enum PeerState { PeerCreated, Connecting, ConnectedToMaster, JoinedLobby, Joined, Disconnected, ConnectedToNameServer }

public class TypedLobby {
	public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomOptions {
	public int maxPlayers;
}

public class PhotonPlayer {
	public int ID;
	public string name = "";
}

public class RoomInfo {
	public string name;
	public int maxPlayers;
	public Hashtable customProperties = new Hashtable();
	internal List<PhotonPlayer> players = new List<PhotonPlayer>();
	public int playerCount { get { return players.Count; } }
}

public class Room : RoomInfo {
	internal List<object[]> buffered = new List<object[]>();
}

public class PhotonMessageInfo {
	public PhotonPlayer sender;
}

public class PhotonStream {
	public readonly bool isWriting;
	internal List<object> data = new List<object>();
	int read;

	public PhotonStream(bool writing) { isWriting = writing; }
	public void SendNext(object value) { data.Add(value); }
	public object ReceiveNext() { return data[read++]; }
}

public class PhotonView : MonoBehaviour {
	public int viewID;
	public Component observed;
	internal PhotonPlayer owner;

	/// <summary>
	/// A view with no owner, such as one not made through Spawn, is never mine here, while PUN
	/// counts scene views as the master client's.
	/// </summary>
	public bool isMine { get { return owner == PhotonNetwork.player; } }
}

// Runs the callbacks that are due, and sends owned views' state ten times a second.
class PhotonHandler : MonoBehaviour {
	void Update () {
		List<KeyValuePair<int, Action>> due = PhotonNetwork.queue.Where(q => q.Key <= PlayerLoop.frame).ToList();
		PhotonNetwork.queue.RemoveAll(due.Contains);
		foreach (KeyValuePair<int, Action> q in due) q.Value();
		if (PlayerLoop.frame % 5 != 0 || !PhotonNetwork.inRoom || PhotonNetwork.room.playerCount < 2) return;
		foreach (PhotonView view in PhotonNetwork.views.Where(v => v != null && v.isMine && v.observed != null)) {
			PhotonStream stream = new PhotonStream(true);
			PhotonNetwork.Serialize(view, stream);
			PhotonServer.received[view.viewID] = stream.data.ToArray();
		}
	}
}

public static class PhotonNetwork {
	public static bool autoJoinLobby, offlineMode;
	public static PhotonPlayer player = new PhotonPlayer { ID = -1 };
	public static Room room;
	/// <summary>
	/// This is fixed text here, while PUN reports the address of the server it is connected to.
	/// </summary>
	public static string ServerAddress { get { return "in-process"; } }
	internal static PeerState state = PeerState.PeerCreated;
	internal static List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();
	internal static List<PhotonView> views = new List<PhotonView>();
	static GameObject handler;
	static int lastViewID;

	public static string playerName { get { return player.name; } set { player.name = value; } }
	public static PeerState connectionStateDetailed { get { return state; } }
	public static bool connected { get { return offlineMode || state == PeerState.ConnectedToMaster || state == PeerState.JoinedLobby || state == PeerState.Joined; } }
	public static bool connecting { get { return state == PeerState.Connecting; } }
	public static bool insideLobby { get { return state == PeerState.JoinedLobby; } }
	public static bool inRoom { get { return room != null; } }
	public static PhotonPlayer[] playerList { get { return inRoom ? room.players.ToArray() : new[] { player }; } }
	public static int countOfPlayersInRooms { get { return PhotonServer.rooms.Sum(r => r.playerCount); } }
	/// <summary>
	/// Only the local client is counted here, as 1 when connected outside a room, so peers never
	/// appear in it. PUN reports the server's count of every player not in a room.
	/// </summary>
	public static int countOfPlayersOnMaster { get { return connected && !offlineMode && !inRoom ? 1 : 0; } }

	internal static void Reset() {
		autoJoinLobby = offlineMode = false;
		player = new PhotonPlayer { ID = -1 };
		room = null;
		state = PeerState.PeerCreated;
		queue.Clear();
		views.Clear();
		handler = null;
	}

	// Runs the action a frame later, from the hidden object's Update.
	internal static void Later(Action action) {
		if (handler == null) {
			handler = new GameObject("PhotonMono");
			handler.AddComponent<PhotonHandler>();
			UnityEngine.Object.DontDestroyOnLoad(handler);
		}
		queue.Add(new KeyValuePair<int, Action>(PlayerLoop.frame + 1, action));
	}

	internal static void Callback(string name, params object[] args) {
		foreach (MonoBehaviour b in PlayerLoop.Behaviours()) PlayerLoop.Call(b, name, args);
	}

	public static void ConnectUsingSettings(string gameVersion) {
		if (connected && !offlineMode) {
			Debug.LogError("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'.");
			return;
		}
		offlineMode = false;
		state = PeerState.Connecting;
		Later(() => {
			if (state != PeerState.Connecting) return;
			if (!PhotonServer.up) {
				state = PeerState.Disconnected;
				Callback("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
				return;
			}
			player.ID = PhotonServer.nextPlayerID++;
			state = PeerState.ConnectedToMaster;
			Callback("OnConnectedToMaster");
			if (autoJoinLobby) {
				state = PeerState.JoinedLobby;
				Callback("OnJoinedLobby");
			}
		});
	}

	public static void Disconnect() {
		if (offlineMode) { offlineMode = false; state = PeerState.Disconnected; return; }
		if (!connected && !connecting) return;
		Drop();
	}

	// The connection ends: the room is left, and OnDisconnectedFromPhoton follows.
	internal static void Drop() {
		LeaveRoomNow();
		state = PeerState.Disconnected;
		Later(() => Callback("OnDisconnectedFromPhoton"));
	}

	public static void JoinLobby() {
		Later(() => {
			if (!connected || inRoom) return;
			state = PeerState.JoinedLobby;
			Callback("OnJoinedLobby");
		});
	}

	public static void JoinRandomRoom() {
		Later(() => {
			if (!connected || offlineMode || inRoom) return;
			Room open = PhotonServer.rooms.FirstOrDefault(r => r.playerCount < r.maxPlayers);
			if (open == null) Callback("OnPhotonRandomJoinFailed");
			else Join(open);
		});
	}

	public static void CreateRoom(string roomName, RoomOptions options, TypedLobby lobby) {
		Later(() => {
			if (!connected || offlineMode || inRoom) return;
			// A room name already in use makes a second room here, where PUN fails with
			// OnPhotonCreateRoomFailed. A null name gives roomN, where PUN lets the server pick
			// the name.
			Room created = PhotonServer.Open(roomName, options.maxPlayers);
			Callback("OnCreatedRoom");
			Join(created);
		});
	}

	static void Join(Room r) {
		r.players.Add(player);
		room = r;
		state = PeerState.Joined;
		Callback("OnJoinedRoom");
	}

	public static void LeaveRoom() {
		if (!inRoom) return;
		LeaveRoomNow();
		state = autoJoinLobby ? PeerState.JoinedLobby : PeerState.ConnectedToMaster;
		Later(() => Callback("OnLeftRoom"));
	}

	// Leaving a room removes the local player's seat and the other pilots' planes on this side.
	static void LeaveRoomNow() {
		if (!inRoom) return;
		room.players.Remove(player);
		if (room.playerCount == 0) PhotonServer.rooms.Remove(room);
		room = null;
		foreach (PhotonView view in views.ToArray())
			if (view != null && !view.isMine) UnityEngine.Object.Destroy(view.gameObject);
	}

	public static RoomInfo[] GetRoomList() {
		// Rooms are listed whenever connected online here, while PUN fills the list only while in
		// the lobby.
		return connected && !offlineMode ? PhotonServer.rooms.ToArray() : new RoomInfo[0];
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group) {
		if (!inRoom) {
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room.");
			return null;
		}
		return Spawn(prefabName, position, rotation, player);
	}

	internal static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, PhotonPlayer owner) {
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(prefabName), position, rotation);
		PhotonView view = go.GetComponent<PhotonView>();
		view.owner = owner;
		view.viewID = owner.ID * 1000 + ++lastViewID;
		views.Add(view);
		return go;
	}

	/// <summary>
	/// There is no owner check here, while PUN refuses to remove a networked object that this
	/// client neither owns nor controls as master client.
	/// </summary>
	public static void Destroy(GameObject go) {
		PhotonView view = go.GetComponent<PhotonView>();
		if (inRoom) room.buffered.RemoveAll(b => b[0] == view);
		UnityEngine.Object.Destroy(go);
	}

	public static void RPC(PhotonView view, string methodName, PhotonTargets target, params object[] parameters) {
		// Targets other than All and AllBuffered only print a line here. PUN also runs a
		// MasterClient RPC locally when this client is the master.
		if (target == PhotonTargets.All || target == PhotonTargets.AllBuffered) ExecuteRPC(view, methodName, parameters);
		if (!inRoom) return;
		if (target == PhotonTargets.AllBuffered || target == PhotonTargets.OthersBuffered) room.buffered.Add(new object[] { view, methodName, parameters });
		Console.WriteLine("[photon] RPC " + methodName + "(" + string.Join(", ", parameters) + ") to others");
	}

	// Finds the [RPC] method of that name whose parameters match the arguments, as PUN does.
	internal static void ExecuteRPC(PhotonView view, string methodName, object[] args) {
		string types = string.Join(", ", args.Select(a => a == null ? "null" : a.GetType().Name));
		bool named = false;
		foreach (MonoBehaviour b in view.gameObject.components.OfType<MonoBehaviour>().ToArray())
			foreach (MethodInfo m in b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
				if (m.Name != methodName || !m.IsDefined(typeof(RPC), true)) continue;
				named = true;
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length != args.Length) continue;
				if (ps.Where((p, i) => args[i] != null && !p.ParameterType.IsInstanceOfType(args[i])).Any()) continue;
				PlayerLoop.Invoke(b, m, args);
				return;
			}
		if (named) Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName + "\" that takes " + args.Length + " argument(s): " + types);
		else Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName + "\" marked with the [RPC](C#) or @RPC(JS) property! Args: " + types);
	}

	internal static void Serialize(PhotonView view, PhotonStream stream) {
		PlayerLoop.Call((MonoBehaviour)view.observed, "OnPhotonSerializeView", stream, new PhotonMessageInfo { sender = view.owner });
	}
}

// The in-process server, and the other pilots that the host's peer commands play.
public static class PhotonServer {
	public static bool up = true;
	public static readonly Dictionary<int, object[]> received = new Dictionary<int, object[]>();
	internal static List<Room> rooms = new List<Room>();
	internal static int nextPlayerID = 1, nextRoom = 1;
	static Dictionary<string, PhotonPlayer> peers = new Dictionary<string, PhotonPlayer>();
	static Dictionary<string, GameObject> planes = new Dictionary<string, GameObject>();

	public static void Reset() {
		up = true;
		received.Clear(); rooms.Clear(); peers.Clear(); planes.Clear();
		nextPlayerID = 1; nextRoom = 1;
		PhotonNetwork.Reset();
	}

	// Refuses new connections and drops the current one.
	public static void Down() {
		up = false;
		if (!PhotonNetwork.connected || PhotonNetwork.offlineMode) return;
		PhotonNetwork.Drop();
	}

	// A pilot joins the local pilot's room; outside one, the newest room with a free seat, else a new one.
	public static void Peer(string name) {
		PhotonPlayer p = new PhotonPlayer { ID = nextPlayerID++, name = name };
		peers[name] = p;
		Room r = PhotonNetwork.room ?? rooms.LastOrDefault(o => o.playerCount < o.maxPlayers);
		if (r == null || r.playerCount >= r.maxPlayers) r = Open(null, 10);
		r.players.Add(p);
		Console.WriteLine("[photon] " + name + " joins " + r.name);
		if (r == PhotonNetwork.room)
			foreach (object[] b in r.buffered)
				Console.WriteLine("[photon] " + name + " gets buffered RPC " + b[1] + "(" + string.Join(", ", (object[])b[2]) + ")");
	}

	// A new room on the server, named roomN when no name is given.
	internal static Room Open(string name, int maxPlayers) {
		Room r = new Room { name = name ?? "room" + nextRoom++, maxPlayers = maxPlayers };
		rooms.Add(r);
		return r;
	}

	static PhotonPlayer InMyRoom(string name) {
		PhotonPlayer p;
		if (peers.TryGetValue(name, out p) && PhotonNetwork.inRoom && PhotonNetwork.room.players.Contains(p)) return p;
		Console.WriteLine("[photon] " + name + " is not in your room");
		return null;
	}

	static GameObject Plane(string name) {
		GameObject plane;
		if (InMyRoom(name) == null) return null;
		if (planes.TryGetValue(name, out plane) && plane != null) return plane;
		Console.WriteLine("[photon] " + name + " has no plane here");
		return null;
	}

	public static void PeerSpawn(string name, Vector3 position) {
		PhotonPlayer p = InMyRoom(name);
		if (p != null) planes[name] = PhotonNetwork.Spawn("Airplane1", position, Quaternion.identity, p);
	}

	// The pilot's pose arrives as a reading stream, position then rotation.
	public static void PeerAt(string name, Vector3 position) {
		GameObject plane = Plane(name);
		if (plane == null) return;
		PhotonStream stream = new PhotonStream(false);
		stream.SendNext(position);
		stream.SendNext(plane.transform.rotation);
		PhotonNetwork.Serialize(plane.GetComponent<PhotonView>(), stream);
	}

	public static void PeerRPC(string name, string method, object[] args) {
		GameObject plane = Plane(name);
		if (plane != null) PhotonNetwork.ExecuteRPC(plane.GetComponent<PhotonView>(), method, args);
	}
}
