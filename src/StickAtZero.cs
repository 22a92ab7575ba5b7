/*
 * Detaches this object and places it at the world origin with no rotation, then sizes two joystick
 * textures from the screen width. On a 1000-pixel-wide screen the top texture sits at (100,100)
 * and is 100 by 100, and the bottom one sits at (60,60) and is 180 by 180.
 */
using UnityEngine;

public class StickAtZero : MonoBehaviour {

	public GameObject top;
	public GameObject bottom;
	
	// Use this for initialization
	void Start () {

		transform.parent = null;
		transform.position = Vector3.zero;
		transform.rotation = Quaternion.identity;

		top.GetComponent<GUITexture>().pixelInset = new Rect(
			Screen.width * 0.10f, 
			Screen.width * 0.10f, 
			Screen.width * 0.10f, 
			Screen.width * 0.10f);

		bottom.GetComponent<GUITexture>().pixelInset = new Rect(
			Screen.width * 0.06f, 
			Screen.width * 0.06f, 
			Screen.width * 0.18f, 
			Screen.width * 0.18f);

		top.GetComponent<Joystick>().deadZone = new Vector2(0.05f, 0.05f);
	}
	

}
