/*
 * On start, asynchronously adds build scene 2 alongside the current scene.
 */
using UnityEngine;

public class LoadMenu : MonoBehaviour {
	private void Start () {
		Application.LoadLevelAdditiveAsync(2);
	}
}
