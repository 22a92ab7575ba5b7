using UnityEngine;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class CameraAudio : MonoBehaviour {

	void Start () {
		Apply();
		audio.Play();
	}

	void toggleMusic () {
		Toggle("Music");
	}

	void toggleSound () {
		Toggle("Sound");
	}

	void Toggle (string flag) {
		PlayerPrefs.SetBool(flag, !PlayerPrefs.GetBool(flag));
		PlayerPrefs.Flush();
		Apply();
	}

	// The saved flags are true when off, as the settings buttons read them.
	void Apply () {
		audio.mute = PlayerPrefs.GetBool("Music");
		AudioListener.volume = PlayerPrefs.GetBool("Sound") ? 0f : 1f;
	}
}
