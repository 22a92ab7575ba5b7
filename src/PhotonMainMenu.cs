using UnityEngine;

public class PhotonMainMenu : MonoBehaviour
{
	
	public void Awake()
	{
		// Connects only when not already connected, so coming back to this menu keeps the existing
		// session.
		if (!PhotonNetwork.connected)
		{
			// Auto-joining the lobby fills the room list drawn in OnGUI. Only clients with the
			// same version string see each other's rooms.
			PhotonNetwork.autoJoinLobby = true;
			PhotonNetwork.ConnectUsingSettings("1.0.0");
			Debug.Log ("Connected to 1.0.0");
		}
	}


	// below, we implement some callbacks of PUN
	// you can find PUN's callbacks in the class PunBehaviour or in enum PhotonNetworkingMessage

	public void OnConnectedToMaster()
	{
		Debug.Log("OnConnectedToMaster().");
	}

	public virtual void OnJoinedLobby()
	{
		Debug.Log("OnJoinedLobby().");
	}
	
	public virtual void OnFailedToConnectToPhoton(DisconnectCause cause)
	{
		Debug.LogError("Cause: " + cause);
	}


	/// --------------------------------------------------------------------------------------GUI
	void OnGUI()
	{
		GUILayout.Label(PhotonNetwork.connectionStateDetailed.ToString());

		foreach (RoomInfo roomInfo in PhotonNetwork.GetRoomList())
		{
			GUILayout.Label(roomInfo.name + " " + roomInfo.playerCount + "/" + roomInfo.maxPlayers);
		}
	}

}
