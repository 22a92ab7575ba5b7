/*
 * Marks a purple star as collected and remembers it across sessions through a saved bool keyed by
 * uniqueStarID. A collected star hides its mesh, drops its box collider and shows SubStar, both at
 * Start for stars already saved and on the first trigger contact.
 */
using UnityEngine;

public class PurpleStar : MonoBehaviour {

	public string uniqueStarID;

	public GameObject SubStar;

	private bool onlyPerformOnce = true;

	// Use this for initialization
	void Start () {

		//Find if this ID has already been collected
		if(PreviewLabs.PlayerPrefs.GetBool(uniqueStarID) == true)
		{
			onlyPerformOnce = false;
			Destroy (GetComponent<BoxCollider>());
			GetComponent<MeshRenderer>().enabled = false;
			SubStar.SetActive(true);
		}
		
	}
	
	void OnTriggerEnter(Collider collider) {
		if(onlyPerformOnce == true)
		{
			onlyPerformOnce = false;
			//Save PowerUp
			//-----------------------------
			PreviewLabs.PlayerPrefs.SetBool(uniqueStarID, true);
			PreviewLabs.PlayerPrefs.Flush();
			Destroy (GetComponent<BoxCollider>());
			GetComponent<MeshRenderer>().enabled = false;
			SubStar.SetActive(true);
		}
	}
}
