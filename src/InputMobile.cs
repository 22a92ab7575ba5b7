using UnityEngine;

public class InputMobile : MonoBehaviour {

	// Static, so the menu can set them before the plane exists.
	public static float throttle;
	public static float tiltSensitivity = 0.7f;

	public static void UpdateSensitivity (float value) {
		tiltSensitivity = value;
	}
}
