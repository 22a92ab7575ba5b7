/*
 * Picks a scene index and loads it asynchronously on start. The static firstLaunch flag persists
 * across scene loads, so setup runs once per process; later runs destroy the manager objects
 * instead.
 */
using UnityEngine;

public class LoadScene : MonoBehaviour {
	public static bool firstLaunch = true;
	public GameObject ChartBoostManager;
	public GameObject AdmobManager;
	public GameObject GameCenterManager;
	public GameObject GASysTracker;
	private string photonVersion = "1.0.0";
	private int levelToLoad = 1;
	private void Start () {
		if(firstLaunch) {
			PhotonNetwork.ConnectUsingSettings(photonVersion);
			PhotonNetwork.autoJoinLobby = true;
			Debug.Log("Connecting: "+photonVersion);

			ImmersiveMode.AddCurrentActivity();
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			GASysTracker.SetActive(true);
			ChartBoostManager.SetActive(true);
			AdmobManager.SetActive(true);
			firstLaunch = false;
			// Defaults to scene 1 when no LastLevel key is stored.
			levelToLoad = PreviewLabs.PlayerPrefs.GetInt("LastLevel", 1);

			// Records a time 20 seconds past now, e.g. Time.time 3 stores 23.
			PreviewLabs.PlayerPrefs.SetFloat("PopUpShowAt", Time.time + 20);
			PreviewLabs.PlayerPrefs.Flush();
			GA.API.Design.NewEvent("BootUp:Android");
		} else {
			Destroy(GASysTracker);
			Destroy(ChartBoostManager);
			Destroy(AdmobManager);
			levelToLoad = PreviewLabs.PlayerPrefs.GetInt("LoadLevel");
		}


		Application.LoadLevelAsync(levelToLoad);
	}
}
