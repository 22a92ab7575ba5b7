using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class CameraAudio : MonoBehaviour {

	// The saved flags are true when off, as the settings buttons read them.
	void Start () {
		audio.mute = PlayerPrefs.GetBool("Music");
		AudioListener.volume = PlayerPrefs.GetBool("Sound") ? 0f : 1f;
		audio.Play();
	}

	void toggleMusic () {
		PlayerPrefs.SetBool("Music", !PlayerPrefs.GetBool("Music"));
		PlayerPrefs.Flush();
		audio.mute = PlayerPrefs.GetBool("Music");
	}

	void toggleSound () {
		PlayerPrefs.SetBool("Sound", !PlayerPrefs.GetBool("Sound"));
		PlayerPrefs.Flush();
		AudioListener.volume = PlayerPrefs.GetBool("Sound") ? 0f : 1f;
	}
}
