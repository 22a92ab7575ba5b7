using UnityEngine;

public class CollisionSystem : MonoBehaviour {

	/// <summary>
	/// The plane crashes: the menu learns of it, every copy explodes and the plane is removed.
	/// </summary>
	public void HardCollision () {
		MainMenuManager.planeHasCrashed = true;

		// A plane spawned outside a room is named "LocalPlayer" and has no copies elsewhere.
		if (PhotonNetwork.inRoom && gameObject.name != "LocalPlayer") {
			PhotonNetwork.RPC(GetComponent<PhotonView>(), "DeathRemote", PhotonTargets.All);
			PhotonNetwork.Destroy(gameObject);
		} else {
			SendMessage("DeathRemote");
			Destroy(gameObject);
		}
	}
}
