using UnityEngine;

public class CollisionSystem : MonoBehaviour {

	/// <summary>
	/// The plane crashes: the menu learns of it, every copy explodes and the plane is removed.
	/// </summary>
	public void HardCollision () {
		MainMenuManager.planeHasCrashed = true;
		OnEveryCopy("DeathRemote");
		if (Networked()) {
			PhotonNetwork.Destroy(gameObject);
		} else {
			Destroy(gameObject);
		}
	}

	// Flying through a star counts it and shows its effect; a yellow star counts once.
	void OnTriggerEnter (Collider other) {
		if (other.GetComponent<StarSetup>() == null) return;
		bool purple = other.GetComponent<PurpleStar>() != null;
		GameObject.Find("StarManager").SendMessage(purple ? "StarPurpleCollected" : "StarYellowCollected");
		OnEveryCopy(purple ? "StarPurpleCollide" : "StarYellowCollide", other.transform.position);
		if (!purple) Destroy(other.gameObject);
	}

	void OnCollisionEnter (Collision collision) {
		if (collision.gameObject.CompareTag("Enemy")) OnEveryCopy("MedDamageEffect");
	}

	// A plane spawned outside a room is named "LocalPlayer" and has no copies elsewhere.
	bool Networked () {
		return PhotonNetwork.inRoom && gameObject.name != "LocalPlayer";
	}

	void OnEveryCopy (string method, params object[] args) {
		if (Networked()) {
			PhotonNetwork.RPC(GetComponent<PhotonView>(), method, PhotonTargets.All, args);
		} else {
			gameObject.SendMessage(method, args.Length > 0 ? args[0] : null);
		}
	}
}
