using UnityEngine;

public class AlignToStart : MonoBehaviour {

	private Vector3 startPosition;
	private Quaternion startRotation;
	private float launchTime;

	void Start () {
		startPosition = transform.position;
		startRotation = transform.rotation;
		launchTime = Time.time + 1f;
	}

	// Holds the spawn pose for a second, then launches the plane once.
	void Update () {
		if (Time.time < launchTime) {
			transform.position = startPosition;
			transform.rotation = startRotation;
			rigidbody.velocity = Vector3.zero;
			return;
		}
		GetComponent<PhotonAirplane>().ResumeAircraftAircraftCollisions();
		Destroy(this);
	}
}
