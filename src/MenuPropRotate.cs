using UnityEngine;

public class MenuPropRotate : MonoBehaviour {

	private float angle;
	public float speed = 80f;
	private float phase;

	// Use this for initialization
	void Start () {
		// Random start phase so several props on screen don't turn in lockstep.
		phase = Random.value * 360;
		angle = phase;
	}
	
	// Update is called once per frame
	void Update () {
		angle = (angle + Time.deltaTime * speed) % 360f;
		transform.localEulerAngles = new Vector3 (0.0f, 0.0f, angle);
	}
}
