/*
 * Drives one networked plane in a Photon room, with different behaviour for the owning or offline
 * copy and for remote copies. Start picks the role. The owner keeps its flight scripts, caps its
 * speed, runs boosts and calls a hard collision when it is stuck. Remote copies lose their flight
 * components, become kinematic and ease toward the pose received in OnPhotonSerializeView.
 * Owner-side events such as launching, boosting and touching plane switchers run locally and are
 * repeated on other clients through RPCs, while collisions between aircraft on layer 12 stay off
 * from spawn until five seconds after launch.
 */
using UnityEngine;
using System.Collections;

public class PhotonAirplane : MonoBehaviour
{
	public PhotonView photonView;
	[HideInInspector]
	public GameObject exploder;
	public AudioSource starAudio;
	private Vector3 deathPosForEffects = Vector3.zero;

	//Non-Photon Variables
	//-----------------------------------------------

	private Vector3 correctPlayerPos;
	/// <summary>
	/// Pose received from the owner; remote copies lerp toward it each Update, with
	/// correctPlayerPos above holding the position part.
	/// </summary>
	private Quaternion correctPlayerRot;

	public GameObject hardHitEffect;
	public GameObject mediumHitEffect;
	public GameObject boostEffect;
	public GameObject starHitYellowEffect;
	public GameObject starHitPurpleEffect;
	public GameObject switchEffect;
	private float starCollideLastTime;
	public AudioClip starSound;

	//WingCollisionSystem nerfing variables
	public float maxSpeed = 8f;
	private Vector3 lastPosition = Vector3.zero;

	public GameObject nameObject;

	public AudioClip hardHitSound;

	public AudioSource collisionAudio;

	public GameObject propFast;

	private bool afterLaunch = false;
	/// <summary>
	/// Time when the next stuck check may run; it starts at zero, so the first check runs on the
	/// first Update after launch.
	/// </summary>
	private float timeToCheckIfStuck;

	//For remote only
	private bool disabledRemotePlayer;

	public GameObject JoystickGO;

	/// <summary>
	/// Seconds between the last two received packets, used to push the received position ahead.
	/// </summary>
	private float syncDelay = 0.0f;
	private float lastSynchronizationTime = 0.0f;

	public Transform modelToEnlarge;

	/// <summary>
	/// overspeedWaitTime spaces out velocity clamps, maxSpeedModifiyer is added to maxSpeed during
	/// a boost, and boostEndTime is when that bonus expires.
	/// </summary>
	private float overspeedWaitTime = 0f;
	private float maxSpeedModifiyer = 0f;
	private float boostEndTime = 0f;

	/// <summary>
	/// True when spawned outside a room or named LocalPlayer; such a plane takes the owner path
	/// everywhere, and its name, resume and boost RPCs are skipped.
	/// </summary>
	private bool OfflineWhenSpawned;
	public bool overSpeedOrder2 = false;

	//Non-Photon Variables end
	// ---------------------------------------------

	public GameObject PlaneModel1;
	public GameObject PlaneModel2;
	public GameObject PlaneModel3;

	public GameObject PlaneModel4;
	public GameObject PlaneModel5;
	public GameObject PlaneModel6;

	/// <summary>
	/// SwitchPlane ignores any call made before this time.
	/// </summary>
	private float planeSwitchTimeBuffer = 0f;

	void Start()
	{
		if (!PhotonNetwork.inRoom || gameObject.name == "LocalPlayer") {
			Debug.Log ("Not In Room - PhotonAirplane");
			OfflineWhenSpawned = true;
		}

		// Exploder2 is looked up by name once here; DeathRemote tries another name if this finds
		// nothing.
		exploder = GameObject.Find ("Exploder2");

		lastSynchronizationTime = Time.time;

		// Owner or offline plane: gravity stays off until ResumeAircraftAircraftCollisions runs,
		// so the plane does not drop before launch.
		if(photonView.isMine || OfflineWhenSpawned)
		{
			//Wait until they launch to have collisions on
			gameObject.rigidbody.useGravity = false;

			if(!OfflineWhenSpawned)
			{
				// OthersBuffered keeps the name call on the server, so players who join later
				// still receive it.
				PhotonNetwork.RPC(photonView, "PlayerNameSetup", PhotonTargets.OthersBuffered, PhotonNetwork.playerName);
			}

			if(MainMenuManager.joystickControls == true)
			{
				JoystickGO.SetActive (true);
			}

		}
		else
		{
			// Enable engine sounds on remote planes
			gameObject.GetComponent<RemoteEngineSounds>().enabled = true;
			// On a remote copy the flight scripts are removed and the body is made kinematic, so
			// only the lerp in Update moves it.
			DeactivateAircraft();

			// Remote models are drawn 1.3 times larger, e.g. a scale of 1 becomes 1.3.
			modelToEnlarge.localScale *= 1.3f;

		}

		// Ignoring layer 12 against itself is a global physics setting. Each plane that starts
		// therefore turns plane-to-plane collisions off for every object on that layer, until some
		// DelayCollisionResume coroutine turns them back on.
		Physics.IgnoreLayerCollision(12, 12, true);
		
		correctPlayerPos = transform.position; // We lerp towards this
		correctPlayerRot = transform.rotation; // We lerp towards this

	}

	/// <summary>
	/// Called at launch: turns gravity on, marks the plane as launched so stuck checks begin, and
	/// tells other copies to do the same; collisions return five seconds later.
	/// </summary>
	public void ResumeAircraftAircraftCollisions()
	{
		gameObject.rigidbody.useGravity = true;
		afterLaunch = true; //We are now past that initial crash tester after spawn in the air.
		if(!OfflineWhenSpawned)
			PhotonNetwork.RPC(photonView, "ResumeCollisionsAfterStartRemote", PhotonTargets.Others);
		StartCoroutine(DelayCollisionResume());
	}

	/// <summary>
	/// Waits five seconds, then turns layer 12 self-collisions back on for the whole scene.
	/// </summary>
	IEnumerator DelayCollisionResume ()
	{
		yield return new WaitForSeconds(5.0f); 
		Physics.IgnoreLayerCollision(12, 12, false);	
	}

	void Update()
	{
		// Remote Players ////////////////////////////////////////////////////////
		if (!photonView.isMine && !OfflineWhenSpawned) { //Lerping for remote clients.
			// With a factor of Time.deltaTime*5, at 60 fps each frame closes about 8% of the
			// remaining gap (0.0167*5 ≈ 0.083), so the copy trails its target rather than snapping
			// to it.
			transform.position = Vector3.Lerp(transform.position, 
			                                  correctPlayerPos,
			                                  Time.deltaTime * 5);
			
			transform.rotation = Quaternion.Lerp(transform.rotation, 
			                                     correctPlayerRot, 
			                                     Time.deltaTime * 5);

			//Stuck Check
			if(afterLaunch == true)
			{
				// Remote stuck check every 0.5 s. If the copy moved less than 0.1 units since the
				// last sample, all child colliders and renderers are turned off. They come back on
				// at the first sample that shows movement, and the flag makes each toggle happen
				// once per change.
				if(timeToCheckIfStuck < Time.time)
				{

					if(Vector3.Distance(lastPosition, transform.position) < 0.1f)
					{
						if(disabledRemotePlayer == false)
						{
							disabledRemotePlayer = true;
							
							Collider[] collidersInThisUnitsChildren = gameObject.GetComponentsInChildren<Collider>();
							
							foreach (Collider collider in collidersInThisUnitsChildren)
							{
								collider.enabled = false;
							}

							Renderer[] renderersInThisUnitsChildren = gameObject.GetComponentsInChildren<Renderer>();
							
							foreach (Renderer renderer in renderersInThisUnitsChildren)
							{
								renderer.enabled = false;	
							}
						}
					}
					else
					{
						if(disabledRemotePlayer == true)
						{
							disabledRemotePlayer = false;
							
							Collider[] collidersInThisUnitsChildren = gameObject.GetComponentsInChildren<Collider>();
							
							foreach (Collider collider in collidersInThisUnitsChildren)
							{
								collider.enabled = true;		
							}
							
							Renderer[] renderersInThisUnitsChildren = gameObject.GetComponentsInChildren<Renderer>();
							
							foreach (Renderer renderer in renderersInThisUnitsChildren)
							{
								renderer.enabled = true;	
							}
						}
					}

					// lastPosition starts at the origin, so the first sample after launch is
					// measured from there.
					lastPosition = transform.position;

					timeToCheckIfStuck = Time.time + 0.5f;

				}

			}
		} else {

			//Overspeed  ////////////////
			if (rigidbody.velocity.magnitude > maxSpeed + maxSpeedModifiyer && overspeedWaitTime < Time.time) {
				// Velocity is clamped just below the cap, not to it. With maxSpeed 8 and no boost,
				// 8 becomes 7.84, or 7.2 when overSpeedOrder2 is set; during a boost the cap is
				// 9.5.
				if(overSpeedOrder2 == true)
				{
					rigidbody.velocity = rigidbody.velocity.normalized * (maxSpeed + maxSpeedModifiyer) * 0.9f;
				}
				else
				{
					rigidbody.velocity = rigidbody.velocity.normalized * (maxSpeed + maxSpeedModifiyer) * 0.98f;
				}
				// The next clamp can run no sooner than two fixed steps later, e.g. 0.04 s with a
				// 0.02 s fixed step.
				overspeedWaitTime = Time.time + Time.fixedDeltaTime * 2f;
			}
			//Boost time is up
			if(boostEndTime <= Time.time)
			{
				// When the boost expires, the bonus drops and boostEndTime is pinned to now, which
				// keeps Boost's expiry check true so a new boost can start.
				maxSpeedModifiyer = 0f;
				boostEndTime = Time.time;
			}

						//Stuck Check
			if(afterLaunch == true)
			{
				// Owner stuck check every 1.5 s: moving less than 0.1 units in that span counts as
				// stuck and triggers CollisionSystem.HardCollision.
				if(timeToCheckIfStuck < Time.time)
				{
					
					if(Vector3.Distance(lastPosition, transform.position) < 0.1f)
					{
						Debug.Log ("Killed Stuck Aircraft");
						gameObject.GetComponent<CollisionSystem>().HardCollision();
					}
					
					lastPosition = transform.position;
					
					timeToCheckIfStuck = Time.time + 1.5f;
					
				}
			}
		}
	}


	/// <summary>
	/// Photon serialization: the owner writes position and then rotation, and receivers must read
	/// them back in that same order.
	/// </summary>
	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting) {
						// We own this player: send the others our data
			stream.SendNext (transform.position);
			stream.SendNext (transform.rotation);
						
		} else {
						//If data is from another client
			syncDelay = Time.time - lastSynchronizationTime;
			lastSynchronizationTime = Time.time;
			
			
			
			// The received position is pushed ahead by this object's rigidbody velocity times the
			// time since the previous packet; e.g. a velocity of (0,0,5) and a gap of 0.1 s add
			// 0.5 on z. lastSynchronizationTime is set in Start, so the first gap is measured from
			// spawn.
			correctPlayerPos = (Vector3)stream.ReceiveNext () + rigidbody.velocity * syncDelay;
			
			correctPlayerRot = (Quaternion)stream.ReceiveNext ();
		}
	}
	
	/// <summary>
	/// Removes the components that fly, steer, take input or handle collisions on this copy, and
	/// retags the root and every child collider's object as Enemy; making the body kinematic stops
	/// physics from moving it.
	/// </summary>
	private void DeactivateAircraft()
	{
		// Before deactivation, assign new tags so that the remote player doesn't die when the other player does
		// Destroy the local flight and control scripts
		
		gameObject.tag = "Enemy";

		Destroy(gameObject.GetComponent<AlignToStart>());
		Destroy(gameObject.GetComponent<CollisionSystem>());
		Destroy(gameObject.GetComponent<InputMobile>());


		
		ControlSurface[] controlsurfaceScripts = gameObject.GetComponentsInChildren<ControlSurface>();
		foreach(ControlSurface script in controlsurfaceScripts) {
			Destroy(script);
		}
		
		Wing[] wings = gameObject.GetComponentsInChildren<Wing>();
		foreach(Wing wing in wings) {
			Destroy(wing);
		}

		MirrorWing[] mirrorwings = gameObject.GetComponentsInChildren<MirrorWing>();
		foreach(MirrorWing mirrorwing in mirrorwings) {
			Destroy(mirrorwing);
		}
		
		Collider[] collidersInThisUnitsChildren = gameObject.GetComponentsInChildren<Collider>();
		
		foreach (Collider collider in collidersInThisUnitsChildren)
		{
			collider.gameObject.tag = "Enemy";
		}

		Destroy(gameObject.GetComponentInChildren<CenterOfGravity>());
		Destroy(gameObject.GetComponentInChildren<Engine>());
		Destroy(gameObject.GetComponentInChildren<OrbitCamDMT>());
		Destroy(gameObject.GetComponentInChildren<SteerableNosewheel>());
		Destroy(gameObject.GetComponent<Aircraft>());
		rigidbody.isKinematic = true;

	}

	/// <summary>
	/// Only PowerUp-tagged triggers matter, and only the owning or offline copy reacts. It relays
	/// its choice with OthersBuffered, so late joiners replay every switch in order and end on the
	/// latest model.
	/// </summary>
	void OnTriggerEnter(Collider collider)
	{
		if(collider.gameObject.CompareTag("PowerUp"))
		{
			if(!photonView.isMine && !OfflineWhenSpawned) //Client Check
			{
				return;
			}

			// Each switcher toggles: touching it while its model is inactive selects that model,
			// and touching it again returns to base model 0. The ids are White 1, Blue 2, Orange
			// 3, P38 4 and Martin 5, matching PlaneModel2 to PlaneModel6.
			if(collider.gameObject.name == "WhitePlaneSwitcher")
			{
				if(!PlaneModel2.activeSelf)
				{
					SwitchPlane(1);
					PhotonNetwork.RPC(photonView, "SwitchPlane", PhotonTargets.OthersBuffered, collider.transform.position, 1);
				}
				else
				{
					SwitchPlane(0);
					PhotonNetwork.RPC(photonView, "SwitchPlane", PhotonTargets.OthersBuffered, collider.transform.position, 0);
				}
			}
			else if (collider.gameObject.name == "BluePlaneSwitcher")
			{
				if(!PlaneModel3.activeSelf)
				{
					SwitchPlane(2);
					PhotonNetwork.RPC(photonView, "SwitchPlane", PhotonTargets.OthersBuffered, collider.transform.position, 2);
				}
				else
				{
					SwitchPlane(0);
					PhotonNetwork.RPC(photonView, "SwitchPlane", PhotonTargets.OthersBuffered, collider.transform.position, 0);
				}
			}

			else if (collider.gameObject.name == "OrangePlaneSwitcher")
			{
				if(!PlaneModel4.activeSelf)
				{
					SwitchPlane(3);
					PhotonNetwork.RPC(photonView, "SwitchPlane", PhotonTargets.OthersBuffered, collider.transform.position, 3);
				}
				else
				{
					SwitchPlane(0);
					PhotonNetwork.RPC(photonView, "SwitchPlane", PhotonTargets.OthersBuffered, collider.transform.position, 0);
				}
			}

			else if (collider.gameObject.name == "P38PlaneSwitcher")
			{
				if(!PlaneModel5.activeSelf)
				{
					SwitchPlane(4);
					PhotonNetwork.RPC(photonView, "SwitchPlane", PhotonTargets.OthersBuffered, collider.transform.position, 4);
				}
				else
				{
					SwitchPlane(0);
					PhotonNetwork.RPC(photonView, "SwitchPlane", PhotonTargets.OthersBuffered, collider.transform.position, 0);
				}
			}
			
			else if (collider.gameObject.name == "MartinPlaneSwitcher")
			{
				if(!PlaneModel6.activeSelf)
				{
					SwitchPlane(5);
					PhotonNetwork.RPC(photonView, "SwitchPlane", PhotonTargets.OthersBuffered, collider.transform.position, 5);
				}
				else
				{
					SwitchPlane(0);
					PhotonNetwork.RPC(photonView, "SwitchPlane", PhotonTargets.OthersBuffered, collider.transform.position, 0);
				}
			}
		}

	}
			
	// Other pilots' copies receive the switcher's position with the id.
	[RPC] private void SwitchPlane(Vector3 switcherPosition, int id) { SwitchPlane(id); }

	/// <summary>
	/// Calls within 1.5 s of the last accepted one are ignored. An accepted call plays the switch
	/// sound at pitch 1.15, spawns the switch effect at the plane and leaves exactly one model
	/// active; e.g. id 3 shows only PlaneModel4. An id outside 0 to 5 still plays the sound and
	/// effect but changes no model.
	/// </summary>
	[RPC] private void SwitchPlane(int id)
	{
		if(planeSwitchTimeBuffer < Time.time)
		{

			starAudio.pitch = 1.15f;
			starAudio.volume = 0.1f;
			starAudio.PlayOneShot (starSound);

			planeSwitchTimeBuffer = Time.time + 1.5f;

			GameObject ObjectInstance = CFX_SpawnSystem.GetNextObject(switchEffect, true);
			ObjectInstance.transform.position = transform.position;

			switch(id)
			{
			case 0: //Base Model
				PlaneModel1.SetActive(true);
				PlaneModel2.SetActive(false);
				PlaneModel3.SetActive(false);
				PlaneModel4.SetActive(false);
				PlaneModel5.SetActive(false);
				PlaneModel6.SetActive(false);
				break;
				
			case 1: //White Plane
				PlaneModel1.SetActive(false);
				PlaneModel2.SetActive(true);
				PlaneModel3.SetActive(false);
				PlaneModel4.SetActive(false);
				PlaneModel5.SetActive(false);
				PlaneModel6.SetActive(false);
				break;
				
			case 2: //Blue Plane
				PlaneModel1.SetActive(false);
				PlaneModel2.SetActive(false);
				PlaneModel3.SetActive(true);
				PlaneModel4.SetActive(false);
				PlaneModel5.SetActive(false);
				PlaneModel6.SetActive(false);
				break;

			case 3: //Orange Plane
				PlaneModel1.SetActive(false);
				PlaneModel2.SetActive(false);
				PlaneModel3.SetActive(false);
				PlaneModel4.SetActive(true);
				PlaneModel5.SetActive(false);
				PlaneModel6.SetActive(false);
				break;

			case 4: //P38
				PlaneModel1.SetActive(false);
				PlaneModel2.SetActive(false);
				PlaneModel3.SetActive(false);
				PlaneModel4.SetActive(false);
				PlaneModel5.SetActive(true);
				PlaneModel6.SetActive(false);
				break;
				
			case 5: //Martin
				PlaneModel1.SetActive(false);
				PlaneModel2.SetActive(false);
				PlaneModel3.SetActive(false);
				PlaneModel4.SetActive(false);
				PlaneModel5.SetActive(false);
				PlaneModel6.SetActive(true);
				break;
			}
		}
	}

	/// <summary>
	/// Starts a boost only on the owning or offline copy, only after launch and only when no boost
	/// is running, and returns true when one starts. A boost raises the speed cap by 1.5 for 7 s
	/// and applies one forward AddForce of 375.
	/// </summary>
	public bool Boost()
	{
		if(!photonView.isMine && !OfflineWhenSpawned) 
		{
			return false;
		}
		if(!afterLaunch)
			return false;

		if(boostEndTime <= Time.time)
		{
			// DontRequireReceiver means nothing fails if no component handles ZoomEffect, but
			// GetComponentInChildren must still find an OrbitCamDMT.
			gameObject.GetComponentInChildren<OrbitCamDMT>().SendMessage("ZoomEffect", SendMessageOptions.DontRequireReceiver);

			starAudio.pitch = 1f;
			starAudio.volume = 0.1f;
			starAudio.PlayOneShot (starSound);
			if(!OfflineWhenSpawned)
				PhotonNetwork.RPC(photonView, "BoostEffectRemote", PhotonTargets.Others);

			maxSpeedModifiyer = 1.5f;
			boostEndTime = Time.time + 7f;
			rigidbody.AddForce (transform.forward * 375f);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Remote side of a boost: it plays only the star sound, at pitch 1 rather than the 1.15 used
	/// for plane switches.
	/// </summary>
	[RPC] private void BoostEffectRemote()
	{
		starAudio.pitch = 1f;
		starAudio.volume = 0.1f;
		starAudio.PlayOneShot (starSound);
	}

	/// <summary>
	/// Runs on other clients from the buffered call in Start and shows the owner's name above their
	/// copy.
	/// </summary>
	[RPC] private void PlayerNameSetup(string name)
	{
		nameObject.SetActive (true);
		nameObject.GetComponent<TextMesh> ().text = name;

	}

	/// <summary>
	/// Remote side of launch: starts stuck checks and the same five-second collision delay.
	/// </summary>
	[RPC] private void ResumeCollisionsAfterStartRemote()
	{
		afterLaunch = true;
		StartCoroutine(DelayCollisionResume());
	}

	/// <summary>
	/// Spawns the yellow star-hit effect at the given world position.
	/// </summary>
	[RPC] private void StarYellowCollide(Vector3 pos)
	{
		GameObject ObjectInstance = CFX_SpawnSystem.GetNextObject(starHitYellowEffect, true);
		
		ObjectInstance.transform.position = pos;
		
	}

	[RPC] private void StarPurpleCollide(Vector3 pos)
	{
		GameObject ObjectInstance = CFX_SpawnSystem.GetNextObject(starHitPurpleEffect, true);
		
		ObjectInstance.transform.position = pos;
		
	}

	/// <summary>
	/// Medium hit: spawns the effect at the plane's current position and plays the hit sound at
	/// volume 0.02.
	/// </summary>
	[RPC] private void MedDamageEffect()
	{
		GameObject ObjectInstance = CFX_SpawnSystem.GetNextObject(mediumHitEffect, true);
		
		ObjectInstance.transform.position = gameObject.transform.position;

		collisionAudio.volume = 0.02f;
		collisionAudio.PlayOneShot (hardHitSound);
	}

	/// <summary>
	/// Remote death: the body becomes non-kinematic again, the name and fast prop are hidden, and
	/// the shared exploder is moved here and fired before Death adds its effects.
	/// </summary>
	[RPC] private void DeathRemote()
	{
		rigidbody.isKinematic = false;

		// Falls back to an object named Exploder when Exploder2 was not found in Start.
		if (exploder == null){
			Debug.Log ("Exploder Null - PhotonAirplane - Find(Exploder)");
			exploder = GameObject.Find ("Exploder");
		}

		exploder.transform.position = gameObject.transform.position;
		nameObject.SetActive (false);
		if(propFast != null) propFast.SetActive (false);
		exploder.GetComponent<ExploderObject>().Explode();
		StartCoroutine (Death ());
	}

	/// <summary>
	/// Records the death position, spawns the hard-hit effect there and plays the hit sound; the
	/// single yield only makes this a coroutine.
	/// </summary>
	IEnumerator Death ()
	{
		deathPosForEffects = gameObject.transform.position;
		GameObject ObjectInstance = CFX_SpawnSystem.GetNextObject(hardHitEffect, true);
		ObjectInstance.transform.position = deathPosForEffects;

		collisionAudio.volume = 0.02f;
		collisionAudio.PlayOneShot (hardHitSound);

		yield return null;

	}

	/// <summary>
	/// OnDisable and a pause (not a resume) both remove the on-screen joystick, but only for the
	/// local plane with joystick controls on.
	/// </summary>
	void OnDisable ()
	{
		if(MainMenuManager.joystickControls == true)
		{
			if(photonView.isMine || OfflineWhenSpawned) 
			{
				Destroy (JoystickGO);
			}
		}
	}

	void OnApplicationPause (bool paused)
	{
		if(paused && MainMenuManager.joystickControls == true)
		{
			if(photonView.isMine || OfflineWhenSpawned) 
			{
				Destroy (JoystickGO);
			}
		}
	}

}
