using UnityEngine;

public class RemoteEngineSounds : MonoBehaviour {

	public AudioSource engineAudio;

	// Disabled on the prefab; PhotonAirplane enables it on remote planes only.
	void OnEnable () {
		engineAudio.loop = true;
		engineAudio.Play();
	}
}
