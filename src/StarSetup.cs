/*
 * Registers one star by sending AddStarToTotal to the object named StarManager at Start.
 */
using UnityEngine;

public class StarSetup : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GameObject.Find("StarManager").SendMessage("AddStarToTotal", SendMessageOptions.DontRequireReceiver);

	}
	

}
