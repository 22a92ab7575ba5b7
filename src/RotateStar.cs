/*
 * Spins the star about its local up axis by a fixed 0.08 each frame, so spin speed follows the
 * frame rate.
 */
using UnityEngine;

public class RotateStar : MonoBehaviour {

	void Update () {
		transform.RotateAroundLocal (Vector3.up, 0.08f);
	}
}
