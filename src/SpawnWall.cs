using UnityEngine;
using System.Collections;

/// <summary>
/// Opens the spawn entrance while the game is on hold. It closes one second after the first Player
/// crosses.
/// </summary>
public class SpawnWall : MonoBehaviour {

	public GameObject passable;
	public GameObject impassable;
	private bool hasCrossed = false;
	private bool hasReset = false;

	// Use this for initialization
	void Start () {
		impassable.SetActive (false);
	}

	void Update () {
		// hasReset limits this to once per hold. It is cleared only when the wall closes.
		if(MainMenuManager.IsGameOnHold() == true && hasReset == false)
		{
			hasCrossed = false;
			hasReset = true;
			StartCoroutine (switchBlockadeToEntrance ());
		}
	}

	void OnTriggerEnter (Collider other)
	{
		// Only the first crossing after a reset starts the timer.
		if(hasCrossed == true)
		{
			return;
		}

		if (other.CompareTag ("Player")) {
			hasCrossed = true;
			//This block is to prevent players that join while someone is going over the wall from passing through it.
			StartCoroutine (switchEntranceToBlockade ());

		}
	}

	IEnumerator switchEntranceToBlockade ()
	{
		yield return new WaitForSeconds(1.0f); 
		hasReset = false;
		passable.SetActive (false);
		impassable.SetActive (true);

		yield return null;
		
	}

	IEnumerator switchBlockadeToEntrance ()
	{
		passable.SetActive (true);
		impassable.SetActive (false);

		yield return null;
		
	}
}
