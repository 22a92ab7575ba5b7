/*
 * Runs the main menu and in-flight HUD of a multiplayer flying game. It connects to Photon and
 * keeps the client in a random room, creating one when a join fails. It draws the pilot list,
 * online count and flight timer with immediate-mode GUI, and builds the touch buttons through
 * UIToolkit. Control moves between two modes held in the static spawnMode flag: a menu where the
 * pilot sets a name, opens settings or taps play, and a flight mode where a plane is spawned and a
 * timer runs. A crash, a pause tap or the app going to background returns to the menu after
 * statistics are saved and an ad is shown. Start must run before OnGUI and Update use the colours,
 * styles and buttons it creates, and the static flags are shared with other scripts through
 * planeHasCrashed and IsGameOnHold.
 */
using UnityEngine;
using System.Collections;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class MainMenuManager : MonoBehaviour
{
    /// <summary>
    /// Passed to every ConnectUsingSettings call as the Photon game version, so only clients using
    /// the same string meet in the same rooms.
    /// </summary>
    private string photonVersion = "1.0.0";

    public UIToolkit menuToolkit;
    public Font moire;

    /// <summary>
    /// These styles are created on the first OnGUI call, and their text colours are reassigned on
    /// every call from the static colours below.
    /// </summary>
    private GUIStyle styleError;
    private GUIStyle styleInfo;
    private GUIStyle styleName; 
    private GUIStyle serverInfo;
    private GUIStyle timeStyle;

    private GUIStyle nameListStyle;
    private GUIStyle pilotLocalStyle;

    /// <summary>
    /// Vertical gap between pilot-list rows, set once in OnGUI to a negative fraction of screen
    /// height so that rows sit closer together; a height of 640 gives -8 pixels.
    /// </summary>
    float vSpace1 = 0f;

    private UIButton title;
	private UIButton connecting;
	private UIButton level1Button;
	private UIButton level2Button;
	private UIButton level3Button;
	private UIButton facebookButton;
	private UIButton twitterButton;
	private UIButton googleButton;
	private UIButton gameCenterButton;
	private UIButton moreGamesButton;
	private UIButton settingsButton;
	private UIButton retryServerButton;
	private UIButton yellowStar;
	private UIButton purpleStar;

	/// <summary>
	/// Uniform scale given to every UIToolkit element, derived in Start from the screen width.
	/// </summary>
	private Vector3 scaleVector;

	/// <summary>
	/// Cleared by the first OnGUI call, which is the only place the GUIStyles are built.
	/// </summary>
	private bool doOnceOnStartGUI = true;

	/// <summary>
	/// Built in Start from maxPlayersPerRoom and reused for every CreateRoom call made after a
	/// failed join.
	/// </summary>
	private RoomOptions roomOptions;
	private int maxPlayersPerRoom = 10;

	private int selectedLevelToLoad = 1;

	/// <summary>
	/// Per-level player totals, reset and refilled by ServerInfo from the room list.
	/// </summary>
	private int level1PlayerCount = 0;
	private int level2PlayerCount = 0;
	private int level3PlayerCount = 0;

	/// <summary>
	/// Players in rooms plus players on the master server, refreshed by updateServerInfo and shown
	/// by OnGUI as the online count.
	/// </summary>
	private int totalOnlinePlayers = 0;

	/// <summary>
	/// Seconds between refreshes of the online count and the connection-state check in Update;
	/// updateOnlineInfoTime holds the time the next one is due.
	/// </summary>
	private float updateInfoIntv = 8f;
	private float updateOnlineInfoTime = 0f;

    /// <summary>
    /// Session time after which Update shows the next popup ad; set 180 s ahead each time one is
    /// shown, or loaded from PlayerPrefs in Start.
    /// </summary>
    private float popUpShownAtTime;

    private bool autoAttemptReConnect = true;

	/// <summary>
	/// Static so the fade coroutines and OnGUI share one value; only the alpha channel is animated,
	/// and Start resets each colour to full opacity.
	/// </summary>
	private static Color whiteTxt;
	private static Color whiteTxt2;
	private static Color blackTxt;
	private static Color redTxt;
    private static Color infoTxt;
    private static Color yellowTxt;

    private UISprite animatedSprite;

	private float screenRatio;

    /// <summary>
    /// Keyboard opened to edit the pilot name; OnGUI polls it on every call until it reports done.
    /// </summary>
    private TouchScreenKeyboard keyboard;

    /// <summary>
    /// Set when the keyboard opens and cleared when its text is committed, so a keyboard that stays
    /// in the done state commits the name only once.
    /// </summary>
    private bool setItemOneTime = false;

    private UIButton sliderTitle;
    private UIButton pauseButton;
    private UIButton settingsPlayButton;
    private UIButton boostButton;
    private UISlider sensSlider;
    private UIStateButton controlsButton;
    private UIStateButton musicButton;
    private UIStateButton soundButton;

    /// <summary>
    /// True while the menu is shown and no plane is flying; onFlyButton clears it, and the end of a
    /// game or an app pause sets it again.
    /// </summary>
    public static bool spawnMode = true;
    public static bool pausedMode = false;

    public static float unPausedTime = 0f;

    /// <summary>
    /// Set outside this class when the plane crashes; Update then runs triggerGameEnd once, guarded
    /// by doOnceOnGameOver.
    /// </summary>
    public static bool planeHasCrashed = false;

    public static bool joystickControls = true;

    public static bool flyMode = false;

    private static bool gameOver = false;

    /// <summary>
    /// False while a game end is in progress; Update sets it back to true once the return to the
    /// menu has happened.
    /// </summary>
    private static bool doOnceOnGameOver = true;

    /// <summary>
    /// Time after which Update may bring the menu back, set 1.5 s after triggerGameEnd.
    /// </summary>
    private static float checkGameOverTime = 0f;

    private bool settingsMode = false;

    private bool leavingBecausePeerCreated = false;

    /// <summary>
    /// Six candidate spawn points; DelayFadeInPlay picks one at random for each flight.
    /// </summary>
    public Transform spawnArea1, spawnArea2, spawnArea3, spawnArea4, spawnArea5, spawnArea6;

    private Transform selectedSpawnPoint;

    private int planeCrashCount = 0;

    /// <summary>
    /// Earliest time the Escape or back key is handled again, so a single press is not acted on
    /// twice: 3 s in the menu, 1 s in flight.
    /// </summary>
    private float timeBetweenBackButton = 0f;

    /// <summary>
    /// Seconds of the current flight, accumulated in Update while spawnMode is false and drawn by
    /// OnGUI as hh:mm:ss.
    /// </summary>
    public static float timeInFlight = 0f;

    /// <summary>
    /// Default tilt sensitivity; Start replaces it with the saved value.
    /// </summary>
    private float sliderSensitivity = 0.7f;

    /// <summary>
    /// Copied to InputMobile.throttle each time a plane spawns.
    /// </summary>
    public float startSpeedFrac = 1.0f; // [0.0, 1.0]

    /// <summary>
    /// Plane spawned for the current flight; null before the first flight and after
    /// OnApplicationPause ends a flight.
    /// </summary>
    private GameObject currentPlane;

    private string pilotName = "PILOT NAME";

    /// <summary>
    /// Picks the connection step when the scene loads. A client that is neither connected nor
    /// connecting connects and joins the lobby automatically. A client in offline mode disconnects
    /// and then connects again. An online client already in the lobby asks for a random room
    /// straight away; an online client outside the lobby joins the lobby first, and OnJoinedLobby
    /// then continues the chain.
    /// </summary>
    public void Awake()
    {
        if (!PhotonNetwork.connected && !PhotonNetwork.connecting)
        {
            PhotonNetwork.autoJoinLobby = true;
            PhotonNetwork.ConnectUsingSettings(photonVersion);

            Debug.Log("Connecting : " + photonVersion);
        }
        else
        {
            if (PhotonNetwork.offlineMode)
            {
                Debug.Log("Offline Mode, retry connection");
                PhotonNetwork.Disconnect();
                PhotonNetwork.autoJoinLobby = true;
                PhotonNetwork.ConnectUsingSettings(photonVersion);
            }
            else
            {
                Debug.Log("Already Online - MainMenu");
                if (PhotonNetwork.insideLobby)
                {
                    this.autoAttemptReConnect = true;
                    PhotonNetwork.JoinRandomRoom();
                }
                else
                {
                    PhotonNetwork.JoinLobby();
                }
            }
        }
    }

    /// <summary>
    /// Photon callback after entering the lobby; leaves offline mode and asks for a random room,
    /// and if that fails OnPhotonRandomJoinFailed creates one.
    /// </summary>
    public void OnJoinedLobby()
    {
        Debug.Log("OnJoinedLobby()");
        autoAttemptReConnect = true;
        PhotonNetwork.offlineMode = false;
        PhotonNetwork.JoinRandomRoom();
    }

    /// <summary>
    /// Runs a second after a room is joined: refreshes the online count, moves the next periodic
    /// refresh 8 s ahead, and fades the server info text in.
    /// </summary>
    IEnumerator delayToShowJoined()
    {
        yield return new WaitForSeconds(1.0f);

        GA.API.Design.NewEvent("Server Address:" + PhotonNetwork.ServerAddress);
        updateServerInfo();
        updateOnlineInfoTime = Time.time + updateInfoIntv;
        StartCoroutine(FadeInInfoColors());

        yield return null;
    }

    /// <summary>
    /// Any disconnect, including the one OnApplicationPause makes, schedules another connection
    /// attempt 10 s later.
    /// </summary>
    public void OnDisconnectedFromPhoton()
    {
        Debug.Log("OnDisconnectedFromPhoton - MainMenuManager");
        GA.API.Design.NewEvent("Photon:Disconnected:Lobby");

        StartCoroutine(RetryConnection());
    }

    /// <summary>
    /// Switches Photon to offline mode, which makes the 16:9 layout in OnGUI show the single-player
    /// label, and schedules a reconnect.
    /// </summary>
    public void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        Debug.Log("OnFailedToConnectToPhoton Cause: " + cause);

        PhotonNetwork.offlineMode = true;

        StartCoroutine(RetryConnection());
    }

    /// <summary>
    /// Connects again after a 10 s wait; if that attempt fails as well, the failure callback starts
    /// another wait, so the attempts repeat every 10 s.
    /// </summary>
    IEnumerator RetryConnection()
    {
        yield return new WaitForSeconds(10.0f);

        PhotonNetwork.ConnectUsingSettings(photonVersion);
    }

    /// <summary>
    /// A null room name lets the server choose one, and roomOptions caps the room at
    /// maxPlayersPerRoom.
    /// </summary>
    public void OnPhotonJoinRoomFailed()
    {
        Debug.Log("OnPhotonJoinRoomFailed");
        // This probably means the room is full. Open another one...
        PhotonNetwork.CreateRoom(null, roomOptions, TypedLobby.Default);
    }

    public void OnPhotonRandomJoinFailed()
    {
        Debug.Log("OnPhotonRandomJoinFailed");
        // This probably means there are no rooms. Open another one...
        PhotonNetwork.CreateRoom(null, roomOptions, TypedLobby.Default);
    }

    public void OnCreatedRoom()
    {
        Debug.Log("OnCreatedRoom");
        GA.API.Design.NewEvent("Photon:Created Room");
    }

    /// <summary>
    /// A failed create goes back to a random join, so joining and creating alternate until one of
    /// them succeeds.
    /// </summary>
    public void OnPhotonCreateRoomFailed()
    {
        Debug.Log("OnCreatedRoomFailed");
        PhotonNetwork.JoinRandomRoom();
    }

    public void OnJoinedRoom()
    {
        Debug.Log("OnJoinedRoom");
        GA.API.Design.NewEvent("Photon:Joined Room");
        StartCoroutine(delayToShowJoined());
    }

    /// <summary>
    /// Brings the white and black text alpha down to zero and clamps it there.
    /// </summary>
    IEnumerator FadeOutGUIColors()
    {
        while (whiteTxt.a > 0.0f)
        {
            whiteTxt.a -= Time.deltaTime * 0.3f;
            blackTxt.a -= Time.deltaTime * 0.3f;
        }
        whiteTxt.a = 0.0f;
        blackTxt.a = 0.0f;

        yield return null;
    }

    /// <summary>
    /// Raises the white and black alpha by 0.3 per second, yielding once per frame, so a fade from
    /// 0 to 1 takes about 3.3 s; the final assignment removes any overshoot above 1.
    /// </summary>
    IEnumerator FadeInGUIColors()
    {
        while (whiteTxt.a < 1.0f)
        {
            whiteTxt.a += Time.deltaTime * 0.3f;
            blackTxt.a += Time.deltaTime * 0.3f;
            yield return null;
        }
        whiteTxt.a = 1.0f;
        blackTxt.a = 1.0f;

        yield return null;
    }

    /// <summary>
    /// Brings the red error text alpha down to zero and clamps it there.
    /// </summary>
    IEnumerator FadeOutErrorColors()
    {
        while (redTxt.a > 0.0f)
        {
            redTxt.a -= Time.deltaTime * 0.3f;
        }
        redTxt.a = 0.0f;

        yield return null;
    }

    /// <summary>
    /// The same 0.3-per-second fade as FadeInGUIColors, applied to the red error colour.
    /// </summary>
    IEnumerator FadeInErrorColors()
    {
        while (redTxt.a < 1.0f)
        {
            redTxt.a += Time.deltaTime * 0.3f;
            yield return null;
        }
        redTxt.a = 1.0f;

        yield return null;
    }

    /// <summary>
    /// Brings the server info text alpha down to zero and clamps it there.
    /// </summary>
    IEnumerator FadeOutInfoColors()
    {
        while (infoTxt.a > 0.0f)
        {
            infoTxt.a -= Time.deltaTime * 0.3f;
        }
        infoTxt.a = 0.0f;

        yield return null;
    }

    /// <summary>
    /// Fades the server info colour in at 0.3 per second and clamps it at exactly 1;
    /// delayToShowJoined starts it after a room is joined.
    /// </summary>
    IEnumerator FadeInInfoColors()
    {
        while (infoTxt.a < 1.0f)
        {
            infoTxt.a += Time.deltaTime * 0.3f;
            yield return null;
        }
        infoTxt.a = 1.0f;

        yield return null;
    }

    /// <summary>
    /// Runs on every GUI event. In spawn mode it draws the pilot list, the name editor and the
    /// online count; in flight it draws only the timer.
    /// </summary>
    void OnGUI()
    {
        // GUI.skin can only be read inside OnGUI, so the styles are built here on the first call
        // instead of in Start. Font sizes scale with width using integer division; a width of 2048
        // gives 2048/75 = 27 for errors and list names.
        if (doOnceOnStartGUI) {
            // Setup fonts etc.
            
            doOnceOnStartGUI = false;
            styleError = new GUIStyle(GUI.skin.label);
			styleError.alignment = TextAnchor.MiddleLeft;
            styleError.fontSize = Screen.width / 75;
             styleError.font = moire;

            styleInfo = new GUIStyle(GUI.skin.label);
            styleInfo.alignment = TextAnchor.MiddleLeft;
            styleInfo.fontSize = Screen.width / 45;
            styleInfo.font = moire;

            styleName = new GUIStyle(GUI.skin.label);
            styleName.alignment = TextAnchor.MiddleLeft;
            styleName.fontSize = Screen.width / 28;
            styleName.font = moire;

            serverInfo = new GUIStyle(GUI.skin.label);
            serverInfo.alignment = TextAnchor.MiddleCenter;
            serverInfo.fontSize = Screen.width / 85;
            serverInfo.font = moire;

            timeStyle = new GUIStyle(GUI.skin.label);
            timeStyle.alignment = TextAnchor.MiddleCenter;
            timeStyle.fontSize = Screen.width / 30;
            timeStyle.font = moire;

            nameListStyle = new GUIStyle(GUI.skin.label);
            nameListStyle.alignment = TextAnchor.MiddleLeft;
            nameListStyle.font = moire;
            nameListStyle.fontSize = Screen.width / 75;

            pilotLocalStyle = new GUIStyle(GUI.skin.label);
            pilotLocalStyle.alignment = TextAnchor.MiddleLeft;
            pilotLocalStyle.font = moire;
            pilotLocalStyle.fontSize = Screen.width / 75;
            pilotLocalStyle.normal.textColor = yellowTxt;


            // Only widths 1024 and 2048 get their own overlap; every other width, whether listed
            // or not, uses 1.25% of the screen height.
            vSpace1 = 0f;
            if (Screen.width == 2048)
            {
                vSpace1 = -Screen.height * 0.005f;
            }
            else if (Screen.width == 1024)
            {
                vSpace1 = -Screen.height * 0.010f;
            }
            else if (Screen.width == 1136 ||
                Screen.width == 1334 ||
                Screen.width == 2208 ||
                Screen.width == 1440)
            {
                vSpace1 = -Screen.height * 0.0125f;
            }
            else
            {
                vSpace1 = -Screen.height * 0.0125f;
            }
        }

        // Color is a value type, so a style holds its own copy of the colour; reassigning on every
        // call is what makes the coroutines' changes to the static colours visible.
        styleError.normal.textColor = redTxt;
        styleInfo.normal.textColor = whiteTxt;
        styleName.normal.textColor = whiteTxt;
        serverInfo.normal.textColor = infoTxt;
        timeStyle.normal.textColor = whiteTxt2;
        nameListStyle.normal.textColor = whiteTxt2;
        pilotLocalStyle.normal.textColor = yellowTxt;

        // The layout is picked by aspect ratio. A ratio within 0.15 of 1.775 (1136x640 gives
        // 1.775) uses the first layout, one within 0.15 of 1.5 uses the second, and any other
        // ratio uses the third.
        if(spawnMode)
        {
            // Online Players List

            if (Mathf.Abs(screenRatio - 1.775f) <= 0.15f) // apple iphone 16:9
			{
                // In this layout, a client that is online but not yet in a room draws nothing
                // here; the single-player label appears only in offline mode.
                if (!PhotonNetwork.offlineMode)
                {
                    if (PhotonNetwork.room != null)
                    {
                        if (spawnMode)
                        {
                            GUILayout.BeginArea(new Rect(Screen.width * 0.01f, Screen.height * (0.05f + 0.033f + 0.033f), Screen.width * 0.3f, Screen.width * 0.4f));
                        }
                        else
                        {
                            GUILayout.BeginArea(new Rect(Screen.width * 0.01f, Screen.height * 0.01f, Screen.width * 0.3f, Screen.width * 0.4f));
                        }
                        // The header shows the current and maximum player counts, for example
                        // PILOTS: 3/10.
                        GUILayout.Label("PILOTS: " + PhotonNetwork.room.playerCount + "/" + PhotonNetwork.room.maxPlayers, nameListStyle);
                        
                        GUILayout.Space(vSpace1);

                        // The negative gap goes before every name except the first, which already
                        // follows the gap placed after the header.
                        bool firstSpace = false;
                        foreach (PhotonPlayer player in PhotonNetwork.playerList)
                        {
                            if (firstSpace)
                            {
                                GUILayout.Space(vSpace1);
                            }
                            else
                            {
                                firstSpace = true;
                            }
                            
                            // The local player is recognised by actor ID and drawn in the yellow
                            // style.
                            if (player.ID == PhotonNetwork.player.ID)
                            {
                                GUILayout.Label(player.name, pilotLocalStyle);
                            }
                            else
                            {
                                GUILayout.Label(player.name, nameListStyle);
                            }
                        }

                        // Pads the list with one dash row per free slot; 3 players in a room of 10
                        // leaves 7 rows.
                        for (int i = PhotonNetwork.room.playerCount; i < PhotonNetwork.room.maxPlayers; i++)
                        {
                           GUILayout.Space(vSpace1);
                           GUILayout.Label("--", nameListStyle);
                        }

                        GUILayout.EndArea();
                    }
                }
                else
                {
                    GUI.Label(new Rect(Screen.width * 0.001f, Screen.height * 0.115f, Screen.width * 0.42f, Screen.width * 0.03f), "SinglePlayer Mode", styleError);
                }
			}
			else
			{
				// In the other aspect ratios the list is drawn whenever a room exists, whether
				// online or offline, and the single-player label is drawn otherwise.
				if( PhotonNetwork.room != null )
				{
                    if (spawnMode)
                    {
                        GUILayout.BeginArea(new Rect(Screen.width * 0.01f, Screen.height * 0.118f, Screen.width * 0.3f, Screen.width * 0.4f));
                    }
                    else
                    {
                        GUILayout.BeginArea(new Rect(Screen.width * 0.01f, Screen.height * 0.02f, Screen.width * 0.3f, Screen.width * 0.4f));
                    }
                    GUILayout.Label("PILOTS: " + PhotonNetwork.room.playerCount + "/" + PhotonNetwork.room.maxPlayers, nameListStyle);
                    
                    GUILayout.Space(vSpace1);

                    bool firstSpace = false;
                    foreach (PhotonPlayer player in PhotonNetwork.playerList)
                    {
                        if (firstSpace)
                        {
                            GUILayout.Space(vSpace1);
                        }
                        else
                        {
                            firstSpace = true;
                        }
                        
                        if (player.ID == PhotonNetwork.player.ID)
                        {
                            GUILayout.Label(player.name, pilotLocalStyle);
                        }
                        else
                        {
                            GUILayout.Label(player.name, nameListStyle);
                        }
                    }

                    for (int i = PhotonNetwork.room.playerCount; i < PhotonNetwork.room.maxPlayers; i++)
                    {
                        GUILayout.Space(vSpace1);
                        GUILayout.Label("--", nameListStyle);
                    }

                    GUILayout.EndArea();
				}
				else
				{
					GUI.Label(new Rect(Screen.width * 0.001f, Screen.height * 0.115f, Screen.width * 0.42f, Screen.width * 0.03f), "SinglePlayer Mode", styleError);
				}
			}

            // SINGLE PLAYER MODE
            if (Mathf.Abs(screenRatio - 1.775f) <= 0.15f) // apple iphone 16:9
			{
                // This error text is drawn on every spawn-mode call; whether it can be seen
                // depends only on the alpha of redTxt, which Start fades to zero.
                GUI.Label(new Rect(Screen.width * 0.001f, Screen.height * 0.115f, Screen.width * 0.44f, Screen.width * 0.05f), "ERROR: COULD NOT REACH SERVER. SINGLEPLAYER MODE.", styleError);
				
                GUI.Label(new Rect(Screen.width * 0.001f, Screen.height * 0.9f, Screen.width * 0.135f, Screen.width * 0.02f), "tap to set name", serverInfo);
                // Tapping the name opens the on-screen keyboard, pre-filled with the current name.
                if (GUI.Button(new Rect(Screen.width * 0.0215f, Screen.height * 0.91f, Screen.width * 0.28f, Screen.width * 0.05f), pilotName, styleName))
                {
                    setItemOneTime = true;
                    keyboard = TouchScreenKeyboard.Open(pilotName, TouchScreenKeyboardType.URL, false, false, false, false, "Pilot Name");
                }
                if (keyboard != null)
                {
                    // Once the keyboard reports done, its text becomes the pilot name, is saved to
                    // PlayerPrefs and flushed, and is sent to Photon as this player's name.
                    if (keyboard.done && setItemOneTime)
                    {
                        setItemOneTime = false;
                        pilotName = keyboard.text;
                        PlayerPrefs.SetString("PlayerName", pilotName);
                        PlayerPrefs.Flush();
                        PhotonNetwork.playerName = pilotName;
                    }
                }

                if (!PhotonNetwork.offlineMode)
				{
                    // The n0 format adds group separators and no decimals, so 12345 becomes 12,345
                    // under an English culture.
                    GUI.Label(new Rect(Screen.width * 0.8f, Screen.height * 0.116f, Screen.width * 0.26f, Screen.width * 0.02f), totalOnlinePlayers.ToString("n0") + " Online", serverInfo);
                }
			}
			else if (Mathf.Abs(screenRatio - 1.5f) <= 0.15f) // ipad aspect 4:3
			{
                // Same name editor and online count as the 16:9 layout, but the error box is
                // shorter and the online count sits slightly lower.
                GUI.Label(new Rect(Screen.width * 0.001f, Screen.height * 0.115f, Screen.width * 0.44f, Screen.width * 0.03f), "ERROR: COULD NOT REACH SERVER. SINGLEPLAYER MODE.", styleError);

                GUI.Label(new Rect(Screen.width * 0.001f, Screen.height * 0.9f, Screen.width * 0.135f, Screen.width * 0.02f), "tap to set name", serverInfo);
                if (GUI.Button(new Rect(Screen.width * 0.0215f, Screen.height * 0.91f, Screen.width * 0.28f, Screen.width * 0.05f), pilotName, styleName))
                {
                    setItemOneTime = true;
                    keyboard = TouchScreenKeyboard.Open(pilotName, TouchScreenKeyboardType.URL, false, false, false, false, "Pilot Name");
                }
                if (keyboard != null)
                {
                    if (keyboard.done && setItemOneTime)
                    {
                        setItemOneTime = false;
                        pilotName = keyboard.text;
                        PlayerPrefs.SetString("PlayerName", pilotName);
                        PlayerPrefs.Flush();
                        PhotonNetwork.playerName = pilotName;
                    }
                }

                if (!PhotonNetwork.offlineMode)
				{
                    GUI.Label(new Rect(Screen.width * 0.8f, Screen.height * 0.118f, Screen.width * 0.26f, Screen.width * 0.02f), totalOnlinePlayers.ToString("n0") + " Online", serverInfo);
                }
			}
			else // other 16:10
			{
                // Same as the other layouts, except that the name label and name button sit
                // slightly higher on the screen.
                GUI.Label(new Rect(Screen.width * 0.001f, Screen.height * 0.115f, Screen.width * 0.44f, Screen.width * 0.03f), "ERROR: COULD NOT REACH SERVER. SINGLEPLAYER MODE.", styleError);

                GUI.Label(new Rect(Screen.width * 0.001f, Screen.height * 0.895f, Screen.width * 0.135f, Screen.width * 0.02f), "tap to set name", serverInfo);
                if (GUI.Button(new Rect(Screen.width * 0.0215f, Screen.height * 0.905f, Screen.width * 0.28f, Screen.width * 0.05f), pilotName, styleName))
                {
                    setItemOneTime = true;
                    keyboard = TouchScreenKeyboard.Open(pilotName, TouchScreenKeyboardType.URL, false, false, false, false, "Pilot Name");
                }
                if (keyboard != null)
                {
                    if (keyboard.done && setItemOneTime)
                    {
                        setItemOneTime = false;
                        pilotName = keyboard.text;
                        PlayerPrefs.SetString("PlayerName", pilotName);
                        PlayerPrefs.Flush();
                        PhotonNetwork.playerName = pilotName;
                    }
                }

                if (!PhotonNetwork.offlineMode)
				{
                    GUI.Label(new Rect(Screen.width * 0.8f, Screen.height * 0.116f, Screen.width * 0.26f, Screen.width * 0.02f), totalOnlinePlayers.ToString("n0") + " Online", serverInfo);
                }
			}
        }
        else
        {
            // In flight only the elapsed flight time is drawn, placed according to the aspect
            // ratio.
            if (Mathf.Abs(screenRatio - 1.775f) <= 0.15f) // apple iphone 16:9
            {
                GUI.Label(new Rect(Screen.width * 0.82f, Screen.height * 0.91f, Screen.width * 0.18f, Screen.width * 0.05f), FormatTime(timeInFlight), timeStyle);
            }
            else if (Mathf.Abs(screenRatio - 1.5f) <= 0.15f) // ipad aspect 4:3
            {
                GUI.Label(new Rect(Screen.width * 0.815f, Screen.height * 0.915f, Screen.width * 0.18f, Screen.width * 0.05f), FormatTime(timeInFlight), timeStyle);
            }
            else // all other 16:10
            {
                GUI.Label(new Rect(Screen.width * 0.82f, Screen.height * 0.935f, Screen.width * 0.18f, Screen.width * 0.05f), FormatTime(timeInFlight), timeStyle);
            }
        }
    }

    /// <summary>
    /// Truncates to whole seconds and splits the value into hours, minutes and seconds, each padded
    /// to two digits; 3725.9 gives 01:02:05. Hours do not wrap, so 100 hours shows as 100.
    /// </summary>
    string FormatTime(float time)
    {
        int intTime = (int)time;

        return (intTime / 3600).ToString("00") + ":" + ((intTime / 60) % 60).ToString("00") + ":" + (intTime % 60).ToString("00");
    }

    // Private Methods
    void updateServerInfo()
	{
        // Uses the player counts Photon last reported, so the value is only as fresh as its most
        // recent server statistics.
        totalOnlinePlayers = PhotonNetwork.countOfPlayersInRooms + PhotonNetwork.countOfPlayersOnMaster;
	}

	/// <summary>
	/// Totals players per level by reading each listed room's custom property "l"; rooms whose
	/// value is not 1, 2 or 3 are left out. The counts are zeroed first, so every run starts again
	/// from nothing.
	/// </summary>
	IEnumerator ServerInfo()
	{
		level1PlayerCount = 0;
		level2PlayerCount = 0;
		level3PlayerCount = 0;

		foreach( RoomInfo game in PhotonNetwork.GetRoomList() )
		{
			switch( (int)game.customProperties["l"])
			{
				case 1:
					level1PlayerCount += game.playerCount;
				break;
				case 2:
					level2PlayerCount += game.playerCount;
				break;
				case 3:
					level3PlayerCount += game.playerCount;
				break;
			}
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Builds all the state the rest of the class relies on: room options, screen ratio, colours,
	/// UIToolkit buttons and saved settings. OnGUI and Update assume this has already run.
	/// </summary>
	void Start ()
	{
		roomOptions = new RoomOptions() { maxPlayers=maxPlayersPerRoom };

		// Width over height; 1334/750 gives 1.779, which the layout checks in OnGUI, Start and
		// setupStateButtons compare against.
		screenRatio = (float)Screen.width / Screen.height;

		whiteTxt = Color.white;
		whiteTxt.a = 1f;

		whiteTxt2 = Color.white;
		whiteTxt2.a = 1f;

		blackTxt = Color.black;
		blackTxt.a = 1f;
		
		redTxt = Color.red;
		redTxt.a = 1f;

        infoTxt = Color.white;
        infoTxt.a = 1f;

        yellowTxt = Color.yellow;
        yellowTxt.a = 1f;

        // Error and info text start hidden; the info text fades in again after a room is joined.
        StartCoroutine(FadeOutErrorColors());
        StartCoroutine(FadeOutInfoColors());

        // These flags are static and outlive the scene, so they are reset here to start a fresh
        // menu.
        doOnceOnGameOver = true;
        gameOver = false;
        pausedMode = false;
        planeHasCrashed = false;

        scaleVector = new Vector3(1f, 1f, 1f);
        // Scale is relative to a 1024-wide layout below 2048 and to a 2048-wide layout from there
        // up; 1334 gives 1334/1024 = 1.30, and 2208 gives 2208/2048 = 1.08.
        if (Screen.width < 2048)
        {
            scaleVector = new Vector3(Screen.width / 1024f, Screen.width / 1024f, 1f);
        }
        else
        {
            scaleVector = new Vector3(Screen.width / 2048f, Screen.width / 2048f, 1f);
        }

		// Initialise buttons
		title = UIButton.create(this.menuToolkit, "menuTitle.fw.png", "menuTitle.fw.png",0,0);
		title.scale = scaleVector;
		title.disabled = true;
		
		level1Button = UIButton.create(this.menuToolkit, "playButton.fw.png", "playButtonDown.fw.png",0,0);
		level1Button.scale = scaleVector;
		level1Button.positionFromCenter( 0.16f, 0f );
		level1Button.highlightedTouchOffsets = new UIEdgeOffsets(30);
		level1Button.onTouchUpInside += onFlyButton1Touched;
		level1Button.disabled = true;
		// A 0.001 s fade to alpha 0 hides the button at once; fadeInLevelTrigger at the end of
		// Start makes it visible and enabled again.
		level1Button.alphaFromTo( 0.001f, 0f, 0f, Easing.Linear.easeOut );
		
		facebookButton = UIButton.create(this.menuToolkit, "facebookUp.fw.png", "facebookDown.fw.png",0,0);
		facebookButton.scale = scaleVector;
		facebookButton.highlightedTouchOffsets = new UIEdgeOffsets(30);
		facebookButton.onTouchUpInside += onFacebookTouched;

		twitterButton = UIButton.create(this.menuToolkit, "twitterUp.fw.png", "twitterDown.fw.png",0,0);
		twitterButton.scale = scaleVector;
		twitterButton.highlightedTouchOffsets = new UIEdgeOffsets(30);
		twitterButton.onTouchUpInside += onTwitterTouched;

		googleButton = UIButton.create(this.menuToolkit, "gplusUp.fw.png", "gplusDown.fw.png",0,0);
		googleButton.scale = scaleVector;
		googleButton.highlightedTouchOffsets = new UIEdgeOffsets(30);
		googleButton.onTouchUpInside += onGooglePlusTouched;

		gameCenterButton = UIButton.create(this.menuToolkit, "leaderboards.fw.png", "leaderboards.fw.png",0,0);
		gameCenterButton.scale = scaleVector;
		gameCenterButton.highlightedTouchOffsets = new UIEdgeOffsets(30);
		gameCenterButton.alphaFromTo( 0.001f, 0f, 0f, Easing.Linear.easeOut );

		moreGamesButton = UIButton.create(this.menuToolkit, "moreGames.fw.png", "moreGames.fw.png",0,0);
		moreGamesButton.scale = scaleVector;
		moreGamesButton.highlightedTouchOffsets = new UIEdgeOffsets(30);
        moreGamesButton.onTouchUpInside += onMoreAppsTouched;

        settingsButton = UIButton.create(this.menuToolkit, "settings.fw.png", "settings.fw.png", 0, 0);
        settingsButton.scale = scaleVector;
        settingsButton.highlightedTouchOffsets = new UIEdgeOffsets(30);
        settingsButton.onTouchUpInside += onSettingsTouched;

		retryServerButton = UIButton.create(this.menuToolkit, "retryConnect.fw.png", "retryConnect.fw.png",0,0);
		retryServerButton.scale = scaleVector;
		retryServerButton.highlightedTouchOffsets = new UIEdgeOffsets(30);
		retryServerButton.onTouchUpInside += onRetryTouched;
		
		retryServerButton.alphaFromTo( 0.001f, 0f, 0f, Easing.Linear.easeOut );
		retryServerButton.disabled = true;

        sliderTitle = UIButton.create(this.menuToolkit, "sliderTitle.fw.png", "sliderTitle.fw.png", 0, 0);
        sliderTitle.scale = scaleVector;
        sliderTitle.alphaFromTo(0.001f, 0f, 0f, Easing.Linear.easeOut); 
        sliderTitle.disabled = true;

        // The saved sensitivity, 0.7 by default, is given to both the slider and InputMobile, so
        // input matches the slider before the player touches it.
        sliderSensitivity = PlayerPrefs.GetFloat("TiltSensitivity", 0.7f);

        sensSlider = UISlider.create(this.menuToolkit, "sliderTop.fw.png", "sliderBg.fw.png", 0, 0, UISliderLayout.Horizontal, 0, true);
        sensSlider.highlightedTouchOffsets = new UIEdgeOffsets(200, 200, 200, 200);
        // Each slider change goes straight to InputMobile; saveSensitivity later stores it by
        // reading InputMobile.tiltSensitivity.
        sensSlider.onChange += delegate(UISlider sender, float val) {
           InputMobile.UpdateSensitivity(val);
        };

        sensSlider.scale = scaleVector;
        sensSlider.value = sliderSensitivity;
        InputMobile.UpdateSensitivity(sliderSensitivity);
        sensSlider.alphaFromTo(0.001f, 0f, 0f, Easing.Linear.easeOut);
        sensSlider.disabled = true;

        // Needs scaleVector and screenRatio, both of which are set above.
        setupStateButtons();

        joystickControls = PlayerPrefs.GetBool("Controls", true);

        settingsPlayButton = UIButton.create(this.menuToolkit, "playButtonSettings.fw.png", "playButtonSettings.fw.png", 0, 0);
        settingsPlayButton.scale = scaleVector;
        settingsPlayButton.highlightedTouchOffsets = new UIEdgeOffsets(30);
        settingsPlayButton.onTouchUpInside += onFlyButtonSettings;
        settingsPlayButton.alphaFromTo(0.001f, 0f, 0f, Easing.Linear.easeOut);
        settingsPlayButton.disabled = true;

        pauseButton = UIButton.create(this.menuToolkit, "pauseUp.fw.png", "pauseDown.fw.png", 0, 0);
        pauseButton.scale = scaleVector;
        pauseButton.highlightedTouchOffsets = new UIEdgeOffsets(30);
        pauseButton.onTouchUpInside += onPauseButtonTouched;
        pauseButton.disabled = true;
        pauseButton.alphaFromTo(0.001f, 0f, 0f, Easing.Linear.easeOut);
        pauseButton.alphaFromTo(0.001f, 0f, 0f, Easing.Linear.easeOut).chain();

        boostButton = UIButton.create(this.menuToolkit, "boostWhite.fw.png", "boostWhiteDown.fw.png", 0, 0);
        boostButton.scale = scaleVector;
        boostButton.highlightedTouchOffsets = new UIEdgeOffsets(30);
        boostButton.onTouchUpInside += onBoostButtonTouched;

        boostButton.disabled = true;
        // The boost button is placed bottom right in every layout, so it stays out of the
        // aspect-specific branches below.
        boostButton.positionFromBottomRight(0.1f, 0.1f);
        boostButton.alphaFromTo(0.001f, 0f, 0f, Easing.Linear.easeOut).chain();
        

        // These are the same three aspect ranges OnGUI uses, which keeps the drawn labels lined up
        // with the buttons.
        if (Mathf.Abs(screenRatio - 1.775f) <= 0.15f) // apple iphone 16:9
		{
            Debug.Log("1");
			title.positionFromTop( 0.11f, 0f);
			facebookButton.positionFromBottom( 0.005f, -0.13f);
			twitterButton.positionFromBottom( 0.005f, 0f);
			googleButton.positionFromBottom( 0.005f, 0.13f);
			moreGamesButton.positionFromBottomRight( 0f, 0.12f );
            settingsButton.positionFromBottomRight(0f, 0.01f);
            retryServerButton.positionFromTopLeft(0.15f, 0f);

            sliderTitle.positionFromBottom(0.445f, -0.2f);
            sensSlider.positionFromBottom(0.36f, -0.2f);
            settingsPlayButton.positionFromBottom(0.3f, 0.2f);

            pauseButton.positionFromTopRight(0.010f, 0.008f);
        }
		else if (Mathf.Abs(screenRatio - 1.5f) <= 0.15f) // ipad aspect 4:3
		{
            Debug.Log("2");
			title.positionFromTop( 0.12f, 0f);
			facebookButton.positionFromBottom( 0.01f, -0.13f);
			twitterButton.positionFromBottom( 0.01f, 0f);
			googleButton.positionFromBottom( 0.01f, 0.13f);
			moreGamesButton.positionFromBottomRight( 0.01f, 0.13f );
            settingsButton.positionFromBottomRight(0.01f, 0.01f);
            retryServerButton.positionFromTopLeft(0.15f, 0f);

            sliderTitle.positionFromBottom(0.445f, -0.2f);
            sensSlider.positionFromBottom(0.36f, -0.2f);
            settingsPlayButton.positionFromBottom(0.3f, 0.2f);

            pauseButton.positionFromTopRight(0.010f, 0.008f);
        }
		else // other 16:10
		{
            Debug.Log("3");
			title.positionFromTop( 0.16f, 0f);
			facebookButton.positionFromBottom( 0.03f, -0.13f);
			twitterButton.positionFromBottom( 0.03f, 0f);
			googleButton.positionFromBottom( 0.03f, 0.13f);
			retryServerButton.positionFromTopLeft(0.15f, 0f);
			moreGamesButton.positionFromBottomRight( 0.03f, 0.13f );
			settingsButton.positionFromBottomRight(0.03f, 0.02f);

            sliderTitle.positionFromBottom(0.435f, -0.2f);
            sensSlider.positionFromBottom(0.36f, -0.2f);
            settingsPlayButton.positionFromBottom(0.3f, 0.2f);

            pauseButton.positionFromTopRight(0.010f, 0.008f);
        }

        // The default "Pilot Name" is one of the names that make fadeInMainTrigger open the
        // keyboard, so a first launch asks the player for a name.
        pilotName = PlayerPrefs.GetString("PlayerName", "Pilot Name");
        PhotonNetwork.playerName = pilotName;

        // Shows the play button and the main menu, both of which were hidden above.
        fadeInLevelTrigger();
        fadeInMainTrigger();

        // PopUpShowAt stores a Time.time value, and Time.time counts from this launch. If the
        // stored time is not later than now, the popup shows at once and the next one is due 180 s
        // later. A stored 200 with Time.time at 5 defers the popup until Update sees Time.time
        // pass 200 in spawn mode.
        if (PlayerPrefs.GetFloat("PopUpShowAt") <= Time.time)
        {
            GoogleAdsOBRAZO googleAd = (GoogleAdsOBRAZO)FindObjectOfType(typeof(GoogleAdsOBRAZO));
            googleAd.ShowPopUp();
            PlayerPrefs.SetFloat("PopUpShowAt", Time.time + 180f);
            PlayerPrefs.Flush();
            popUpShownAtTime = Time.time + 180f;
        }
        else
        {
            popUpShownAtTime = PlayerPrefs.GetFloat("PopUpShowAt");
        }
    }

    /// <summary>
    /// Creates the controls, music and sound toggle buttons hidden and disabled, with their image
    /// order taken from the saved prefs, and positions them for the aspect ratio. fadeInSettings
    /// calls it again, building a new set of buttons each time.
    /// </summary>
    private void setupStateButtons()
    {
        string[] onsControls = { "touchOff.fw.png", "touchOn.fw.png" };
        string[] offsControls = { "touchOff.fw.png", "touchOn.fw.png" };
        setupStateStringArrays("Controls", onsControls, offsControls);

        controlsButton = UIStateButton.create(this.menuToolkit, onsControls, offsControls, 0, 0);
        controlsButton.scale = scaleVector;
        controlsButton.highlightedTouchOffsets = new UIEdgeOffsets(30);
        controlsButton.onTouchUpInside += onControlsSwitch;
        controlsButton.alphaTo(0f, 0f, Easing.Linear.easeOut);
        controlsButton.disabled = true;

        string[] onsMusic = { "musicOn.fw.png", "musicOff.fw.png" };
        string[] offsMusic = { "musicOn.fw.png", "musicOff.fw.png" };
        setupStateStringArrays("Music", onsMusic, offsMusic);

        musicButton = UIStateButton.create(this.menuToolkit, onsMusic, offsMusic, 0, 0);
        musicButton.scale = scaleVector;
        musicButton.highlightedTouchOffsets = new UIEdgeOffsets(30);
        musicButton.onTouchUpInside += onMuteMusic;
        musicButton.alphaTo(0f, 0f, Easing.Linear.easeOut);
        musicButton.disabled = true;

        string[] onsSound = { "soundOn.fw.png", "soundOff.fw.png" };
        string[] offsSound = { "soundOn.fw.png", "soundOff.fw.png" };
        setupStateStringArrays("Sound", onsSound, offsSound);

        soundButton = UIStateButton.create(this.menuToolkit, onsSound, offsSound, 0, 0);
        soundButton.scale = scaleVector;
        soundButton.highlightedTouchOffsets = new UIEdgeOffsets(30);
        soundButton.onTouchUpInside += onMuteSound;
        soundButton.alphaTo(0f, 0f, Easing.Linear.easeOut);
        soundButton.disabled = true;

        if (Mathf.Abs(screenRatio - 1.775f) <= 0.15f) // apple iphone 16:9
        {
            controlsButton.positionFromBottom(0.15f, -0.32f);
            musicButton.positionFromBottom(0.15f, 0f);
            soundButton.positionFromBottom(0.15f, 0.32f);
        }
        else if (Mathf.Abs(screenRatio - 1.5f) <= 0.15f) // ipad aspect 4:3
        {
            controlsButton.positionFromBottom(0.16f, -0.32f);
            musicButton.positionFromBottom(0.16f, 0f);
            soundButton.positionFromBottom(0.16f, 0.32f);
        }
        else // all other 16:10
        {
            controlsButton.positionFromBottom(0.16f, -0.32f);
            musicButton.positionFromBottom(0.16f, 0f);
            soundButton.positionFromBottom(0.16f, 0.32f);
        }
    }

    /// <summary>
    /// When the saved bool for key is true, both image arrays are reversed in place, so the
    /// button's first state shows the saved setting.
    /// </summary>
    private void setupStateStringArrays(string key, string[] Ups, string[] Downs)
    {
        if (PlayerPrefs.GetBool(key))
        {
            flipStringArray(Ups);
            flipStringArray(Downs);
        }
    }

    /// <summary>
    /// Reverses A in place through a copy, so {"musicOn", "musicOff"} becomes {"musicOff",
    /// "musicOn"}; an empty array is left as it is.
    /// </summary>
    private void flipStringArray(string[] A)
    {
        string[] temp = new string[A.Length];
        A.CopyTo(temp, 0); 
        for (int i = 0; i < A.Length; i++)
        {
            A[i] = temp[(temp.Length - 1) - i];
        }
    }

    /// <summary>
    /// Per-frame driver for the periodic server refresh, the popup timing, back-key handling,
    /// flight timing and the sequence that returns from a crash to the menu.
    /// </summary>
    void Update()
    {
        if (updateOnlineInfoTime < Time.time)
        {
            updateOnlineInfoTime = Time.time + updateInfoIntv;
            updateServerInfo();

            // if we're stuck in a create loop, then lets reset
            if (PhotonNetwork.connectionStateDetailed == PeerState.PeerCreated || PhotonNetwork.connectionStateDetailed == PeerState.ConnectedToNameServer)
            {
                PhotonNetwork.Disconnect();
                PhotonNetwork.ConnectUsingSettings(photonVersion);
            }
        }

        if (spawnMode) {
            // standard dogfight scene

            // ad for popup
            if (popUpShownAtTime < Time.time)
            {
                // Uses the same 180 s schedule as Start and writes it to PlayerPrefs, so a later
                // Start in this session does not show the popup early.
                GoogleAdsOBRAZO googleAd = (GoogleAdsOBRAZO)FindObjectOfType(typeof(GoogleAdsOBRAZO));
                googleAd.ShowPopUp();
                PlayerPrefs.SetFloat("PopUpShowAt", Time.time + 180f);
                PlayerPrefs.Flush();
                popUpShownAtTime = Time.time + 180f;
            }

            if (Input.GetKeyDown(KeyCode.Escape) && Time.time > timeBetweenBackButton)
            { 
                // back on Android should quit the game
                timeBetweenBackButton = Time.time + 3f;
                Application.Quit();
            }
            
        }
        else {
            // flying
            timeInFlight += Time.deltaTime;

            // Also requires a spawned plane, because the pause handler sends its message to
            // currentPlane.
            if (Input.GetKeyDown(KeyCode.Escape) && Time.time > timeBetweenBackButton && currentPlane != null)
            {
                // pause the game
                timeBetweenBackButton = Time.time + 1f;
                onPauseButtonTouched(pauseButton);
            }
        }

        // doOnceOnGameOver keeps triggerGameEnd from running again on later frames while
        // planeHasCrashed is still set.
        if (planeHasCrashed && doOnceOnGameOver)
        {
            triggerGameEnd();
        }

        // Runs 1.5 s after triggerGameEnd, as long as gameOver is false: it clears the timer and
        // flags and brings the menu back.
        if (!doOnceOnGameOver && (checkGameOverTime < Time.time && !gameOver))
        {
            timeInFlight = 0f;
            spawnMode = true;
            fadeInLevelTrigger();
            fadeInMainTrigger();
            doOnceOnGameOver = true;
            planeHasCrashed = false;
        }
    }

    /// <summary>
    /// Records the crash, adds this flight's time to the saved total, hides the play controls and
    /// shows an ad. The flush inside saveSensitivity also writes the crash count and flight time
    /// set just before it.
    /// </summary>
    void triggerGameEnd()
    {
        planeCrashCount++;

        PlayerPrefs.SetInt("crashes", PlayerPrefs.GetInt("crashes") + 1);
        PlayerPrefs.SetFloat("flightTime", PlayerPrefs.GetFloat("flightTime") + timeInFlight);
        saveSensitivity();

        fadeOutPlay();

        GoogleAdsOBRAZO googleAd = (GoogleAdsOBRAZO)FindObjectOfType(typeof(GoogleAdsOBRAZO));
        googleAd.ShowAd();

        checkGameOverTime = Time.time + 1.5f;
        doOnceOnGameOver = false;
        flyMode = false;
    }

    /// <summary>
    /// Disables the main menu buttons before their 0.3 s fade to zero so they cannot be tapped
    /// while fading, then fades the OnGUI text colours out.
    /// </summary>
    public void fadeOutMainTrigger()
    {
        facebookButton.disabled = true;
        twitterButton.disabled = true;
        googleButton.disabled = true;
        moreGamesButton.disabled = true;
        settingsButton.disabled = true;
        title.alphaFromTo( 0.3f, 1f, 0f, Easing.Linear.easeOut );
        facebookButton.alphaFromTo( 0.3f, 1f, 0f, Easing.Linear.easeOut );
        twitterButton.alphaFromTo( 0.3f, 1f, 0f, Easing.Linear.easeOut );
        googleButton.alphaFromTo( 0.3f, 1f, 0f, Easing.Linear.easeOut );
        moreGamesButton.alphaFromTo( 0.3f, 1f, 0f, Easing.Linear.easeOut );
        settingsButton.alphaFromTo(0.3f, 1f, 0f, Easing.Linear.easeOut);

        StartCoroutine(FadeOutGUIColors());
        StartCoroutine(FadeOutInfoColors());
        StartCoroutine(FadeOutErrorColors());
    }

    /// <summary>
    /// Re-enables the main menu buttons and fades them in, along with the white and info text.
    /// </summary>
    public void fadeInMainTrigger()
    {
        facebookButton.disabled = false;
        twitterButton.disabled = false;
        googleButton.disabled = false;
        moreGamesButton.disabled = false;
        settingsButton.disabled = false;
        title.alphaFromTo( 0.3f, 0f, 1f, Easing.Linear.easeIn );
        facebookButton.alphaFromTo( 0.3f, 0f, 1f, Easing.Linear.easeIn );
        twitterButton.alphaFromTo( 0.3f, 0f, 1f, Easing.Linear.easeIn );
        googleButton.alphaFromTo( 0.3f, 0f, 1f, Easing.Linear.easeIn );
        moreGamesButton.alphaFromTo( 0.3f, 0f, 1f, Easing.Linear.easeIn );
        settingsButton.alphaFromTo( 0.3f, 0f, 1f, Easing.Linear.easeIn );

        // Either default name opens the keyboard at once, and setItemOneTime lets OnGUI commit
        // whatever is typed.
        if (pilotName == "Pilot Name" || pilotName == "Rookie Pilot")
        {
            setItemOneTime = true;
            keyboard = TouchScreenKeyboard.Open(pilotName, TouchScreenKeyboardType.URL, false, false, false, false, "Pilot Name");
        }

        StartCoroutine(FadeInGUIColors());
        StartCoroutine(FadeInInfoColors());
	}

    /// <summary>
    /// Rebuilds the state buttons so they match the current prefs, then enables the settings
    /// controls and fades them in over 0.3 s.
    /// </summary>
    public void fadeInSettings()
    {
        setupStateButtons();
        sensSlider.disabled = false;
        settingsPlayButton.disabled = false;
        sliderTitle.alphaFromTo(0.3f, 0f, 1f, Easing.Linear.easeIn);
        sensSlider.alphaFromTo(0.3f, 0f, 1f, Easing.Linear.easeIn);
        settingsPlayButton.alphaFromTo(0.3f, 0f, 1f, Easing.Linear.easeIn);
        controlsButton.alphaFromTo(0.3f, 0f, 1f, Easing.Linear.easeIn);
        soundButton.alphaFromTo(0.3f, 0f, 1f, Easing.Linear.easeIn);
        musicButton.alphaFromTo(0.3f, 0f, 1f, Easing.Linear.easeIn);
        controlsButton.disabled = false;
        soundButton.disabled = false;
        musicButton.disabled = false;
    }

    /// <summary>
    /// The slider and the settings play button are disabled at once; the state buttons are disabled
    /// only after the fade, through DelayStateButtonDisable.
    /// </summary>
    public void fadeOutSettings()
    {
        sensSlider.disabled = true;
        settingsPlayButton.disabled = true;
        sliderTitle.alphaFromTo(0.3f, 1f, 0f, Easing.Linear.easeOut);
        sensSlider.alphaFromTo(0.3f, 1f, 0f, Easing.Linear.easeOut);
        settingsPlayButton.alphaFromTo(0.3f, 1f, 0f, Easing.Linear.easeOut);
        controlsButton.alphaFromTo(0.3f, 1f, 0f, Easing.Linear.easeOut);
        soundButton.alphaFromTo(0.3f, 1f, 0f, Easing.Linear.easeOut);
        musicButton.alphaFromTo(0.3f, 1f, 0f, Easing.Linear.easeOut);

        StartCoroutine(DelayStateButtonDisable());
    }

    /// <summary>
    /// Waits for the 0.3 s fade-out to finish before disabling the three toggle buttons.
    /// </summary>
    IEnumerator DelayStateButtonDisable()
    {
        yield return new WaitForSeconds(0.3f);
        controlsButton.disabled = true;
        soundButton.disabled = true;
        musicButton.disabled = true;
    }

    /// <summary>
    /// The boost button only reaches half opacity, and fadeOutPlay starts its fade from 0.5 to
    /// match.
    /// </summary>
    public void fadeInPlay() 
    {
        pauseButton.disabled = false;
        boostButton.disabled = false;
        pauseButton.alphaFromTo(0.3f, 0f, 1f, Easing.Linear.easeIn);
        boostButton.alphaFromTo(0.3f, 0f, 0.5f, Easing.Linear.easeIn);
    }

    public void fadeOutPlay() 
    {
        pauseButton.disabled = true;
        boostButton.disabled = true;
        pauseButton.alphaFromTo(0.3f, 1f, 0f, Easing.Linear.easeOut);
        boostButton.alphaFromTo(0.3f, 0.5f, 0f, Easing.Linear.easeOut);
    }

	/// <summary>
	/// Enables the play button and fades it in; fadeOutLevelTrigger below is its reverse.
	/// </summary>
	public void fadeInLevelTrigger()
	{
		level1Button.disabled = false;
		level1Button.alphaFromTo( 0.3f, 0f, 1f, Easing.Linear.easeIn );
	}
	
	public void fadeOutLevelTrigger()
	{
		level1Button.disabled = true;
		level1Button.alphaFromTo( 0.3f, 1f, 0f, Easing.Linear.easeOut );
	}
	
	/// <summary>
	/// Each touch handler returns early while an ad impression is visible, so taps made behind the
	/// ad do nothing.
	/// </summary>
	void onFacebookTouched( UIButton sender )
	{
        if (Chartboost.CBBinding.isImpressionVisible())
        {
            return;
        }

        // Plays this object's AudioSource as the tap sound, then opens the page outside the game.
        audio.Play();
		Application.OpenURL("https://www.facebook.com/ExampleDev");
	}
	
	void onGooglePlusTouched( UIButton sender )
	{
        if (Chartboost.CBBinding.isImpressionVisible())
        {
            return;
        }

        audio.Play();
        GA.API.Design.NewEvent("Social:Google");
        Application.OpenURL("https://plus.google.com/b/100000000000000000000/100000000000000000000");
	}
	
	void onTwitterTouched( UIButton sender )
	{
        if (Chartboost.CBBinding.isImpressionVisible())
        {
            return;
        } 
        
        audio.Play();
        GA.API.Design.NewEvent("Social:Twitter");
        Application.OpenURL("https://twitter.com/ExampleDev");
	}
	
	void onOBRAZOTouched( UIButton sender )
	{
        if (Chartboost.CBBinding.isImpressionVisible())
        {
            return;
        }

        audio.Play();
        GA.API.Design.NewEvent("Default Ad:Menu");
		Application.OpenURL("http://exampledev.example");
	}

	/// <summary>
	/// Disables and hides the retry button, leaves offline mode and connects with automatic lobby
	/// join, so OnJoinedLobby carries on to a room.
	/// </summary>
	void onRetryTouched( UIButton sender )
	{
		if (Chartboost.CBBinding.isImpressionVisible())
		{
			return;
		}

		retryServerButton.disabled = true;
        PhotonNetwork.offlineMode = false;
		PhotonNetwork.autoJoinLobby = true;
		PhotonNetwork.ConnectUsingSettings( photonVersion );
		retryServerButton.alphaFromTo( 0.3f, 1f, 0f, Easing.Linear.easeOut );
        StartCoroutine(FadeOutErrorColors());
	}

    /// <summary>
    /// Finds the ChartBoostOBRAZO object and asks it by message first to show and then to cache the
    /// more-apps screen.
    /// </summary>
    void onMoreAppsTouched(UIButton sender)
    {
        if (Chartboost.CBBinding.isImpressionVisible())
        {
            return;
        }

        audio.Play();

        ChartBoostOBRAZO cbd = (ChartBoostOBRAZO)FindObjectOfType(typeof(ChartBoostOBRAZO));
        cbd.SendMessage("ShowMoreAps");
        cbd.SendMessage("CacheMoreApps");
        
    }

    /// <summary>
    /// Toggles settingsMode. Each direction fades one panel out and waits 0.3 s, the fade length,
    /// before fading the other panel in.
    /// </summary>
    void onSettingsTouched(UIButton sender)
    {
        if (Chartboost.CBBinding.isImpressionVisible())
        {
            return;
        }

        audio.Play();
        if (settingsMode)
        {
            Debug.Log("Close Settings");
            GA.API.Design.NewEvent("Settings:Close");
            settingsMode = false;
            fadeOutSettings();
            StartCoroutine(DelayFadeInLevelTrigger());
        }
        else
        {
            Debug.Log("Open Settings");
            GA.API.Design.NewEvent("Settings:Open");
            settingsMode = true;
            fadeOutLevelTrigger();
            StartCoroutine(DelayFadeInSettings());
        }
    }

    IEnumerator DelayFadeInSettings()
    {
        yield return new WaitForSeconds(0.3f);
        fadeInSettings();
    }

    IEnumerator DelayFadeInLevelTrigger()
    {
        yield return new WaitForSeconds(0.3f);
        fadeInLevelTrigger();
    }


    /// <summary>
    /// Flips the saved Controls bool, mirrors the new value in the static joystickControls and
    /// flushes PlayerPrefs.
    /// </summary>
    void onControlsSwitch(UIButton sender)
    {
        if (Chartboost.CBBinding.isImpressionVisible())
        {
            return;
        }

        audio.Play();
        if( !PlayerPrefs.GetBool("Controls") )
        {
            joystickControls = true;
            PlayerPrefs.SetBool("Controls", true );
        }
        else
        {
            joystickControls = false;
            PlayerPrefs.SetBool("Controls", false );
        }

        PlayerPrefs.Flush();
    }

    /// <summary>
    /// The toggling itself is left to whichever component on the MainCamera-tagged object receives
    /// the message.
    /// </summary>
    void onMuteMusic(UIButton sender)
    {
        if (Chartboost.CBBinding.isImpressionVisible())
        {
            return;
        }

        audio.Play();
        GameObject cameraInScene = GameObject.FindGameObjectWithTag("MainCamera");
        cameraInScene.SendMessage("toggleMusic");
    }

    void onMuteSound(UIButton sender)
    {
        if (Chartboost.CBBinding.isImpressionVisible())
        {
            return;
        }

        audio.Play();
        GameObject cameraInScene = GameObject.FindGameObjectWithTag("MainCamera");
        cameraInScene.SendMessage("toggleSound");
    }

    /// <summary>
    /// Sends Boost to the current plane's PhotonAirplane component; DontRequireReceiver avoids an
    /// error when nothing handles it.
    /// </summary>
    void onBoostButtonTouched(UIButton sender)
    {
        audio.Play();
        currentPlane.GetComponent<PhotonAirplane>().SendMessage("Boost", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Disables the play controls, sends HardCollision to the plane's CollisionSystem and shows an
    /// ad; it does not change spawnMode itself.
    /// </summary>
    void onPauseButtonTouched(UIButton sender)
    {
        if (Chartboost.CBBinding.isImpressionVisible())
        {
            return;
        }

        audio.Play();

        pauseButton.disabled = true;
        boostButton.disabled = true;
        currentPlane.GetComponent<CollisionSystem>().SendMessage("HardCollision", SendMessageOptions.DontRequireReceiver);
        GoogleAdsOBRAZO googleAd = (GoogleAdsOBRAZO)FindObjectOfType(typeof(GoogleAdsOBRAZO));
        googleAd.ShowAd();
    }

    /// <summary>
    /// Waits out the 0.3 s fade, then returns to spawn mode and fades the menus in.
    /// </summary>
    IEnumerator PauseAnim()
    {
        yield return new WaitForSeconds(0.3f);
        spawnMode = true;
        fadeInLevelTrigger();
        fadeInMainTrigger();
    }

	/// <summary>
	/// Switches to flight mode, which stops the menu drawing in OnGUI and starts the timer in
	/// Update, hides the ad, and spawns the plane after the menus have faded.
	/// </summary>
	void onFlyButton(string plane)
	{
        if (Chartboost.CBBinding.isImpressionVisible())
        {
            return;
        }

        audio.Play();
        spawnMode = false;
        flyMode = true;

        GoogleAdsOBRAZO googleAd = (GoogleAdsOBRAZO)FindObjectOfType(typeof(GoogleAdsOBRAZO));
        googleAd.HideAd();

        StartCoroutine(DelayFadeInPlay(plane));
        
    }

    /// <summary>
    /// Picks one of the six spawn points. Random.Range with int arguments excludes the maximum, so
    /// rand runs from 1 to 6 and the default case is not reached.
    /// </summary>
    IEnumerator DelayFadeInPlay(string plane)
    {
        yield return new WaitForSeconds(0.3f);

        int rand = UnityEngine.Random.Range(1, 7);
        switch (rand)
        {
            case 1:
                selectedSpawnPoint = spawnArea1;
                break;
            case 2:
                selectedSpawnPoint = spawnArea2;
                break;
            case 3:
                selectedSpawnPoint = spawnArea3;
                break;
            case 4:
                selectedSpawnPoint = spawnArea4;
                break;
            case 5:
                selectedSpawnPoint = spawnArea5;
                break;
            case 6:
                selectedSpawnPoint = spawnArea6;
                break;
            default:
                // ERROR
                break;
        }

        // In a room the plane is networked and named after the local actor ID; otherwise it is
        // loaded from Resources, created locally and named LocalPlayer. Either way it appears
        // within 3 units of the spawn point.
        if (PhotonNetwork.inRoom)
        {
            currentPlane = PhotonNetwork.Instantiate(plane, selectedSpawnPoint.position + (UnityEngine.Random.insideUnitSphere * 3f), selectedSpawnPoint.rotation, 0);
            currentPlane.name = PhotonNetwork.player.ID.ToString();
        }
        else
        {
            currentPlane = UnityEngine.Object.Instantiate(Resources.Load(plane), selectedSpawnPoint.position + (UnityEngine.Random.insideUnitSphere * 3f), selectedSpawnPoint.rotation) as GameObject;
            currentPlane.name = "LocalPlayer";
        }

        // Starts the plane at the configured throttle fraction.
        InputMobile.throttle = startSpeedFrac;
        
        // A second 0.3 s wait comes before the pause and boost buttons appear.
        yield return new WaitForSeconds(0.3f);
        fadeInPlay();
    }

	/// <summary>
	/// Play from the main menu: fades out the play button and the menu, then starts a flight with
	/// Airplane1.
	/// </summary>
	void onFlyButton1Touched( UIButton sender )
	{
        if (Chartboost.CBBinding.isImpressionVisible())
        {
            return;
        }

        GA.API.Design.NewEvent("Spawn:1");

        settingsMode = false;
        fadeOutLevelTrigger();
		fadeOutMainTrigger();
		onFlyButton( "Airplane1" );
	}

    /// <summary>
    /// Play from the settings panel: the same as the main play button, except that it fades the
    /// settings out instead of the play button.
    /// </summary>
    void onFlyButtonSettings(UIButton sender)
    {
        if (Chartboost.CBBinding.isImpressionVisible())
        {
            return;
        }

        GA.API.Design.NewEvent("Spawn:2");

        settingsMode = false;
        fadeOutSettings();
        fadeOutMainTrigger();
        onFlyButton("Airplane1");
    }

    /// <summary>
    /// Reads the live sensitivity from InputMobile rather than from the slider, and flushes every
    /// pending PlayerPrefs write.
    /// </summary>
    void saveSensitivity()
    {
        PlayerPrefs.SetFloat("TiltSensitivity", InputMobile.tiltSensitivity);
        PlayerPrefs.Flush();
    }

    /// <summary>
    /// Saves the sensitivity when this component is disabled.
    /// </summary>
    private void OnDisable()
    {
        saveSensitivity();
    }

    /// <summary>
    /// Saves on both pause and resume. On pause, an active flight ends with HardCollision sent to
    /// the Player-tagged object, the menu comes back and an ad is shown. Then the room is left and
    /// Photon disconnects, and OnDisconnectedFromPhoton schedules a reconnect.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        saveSensitivity();

        if (paused) 
        {
            if (currentPlane != null) {
                currentPlane = null;
                GameObject playerInScene = GameObject.FindGameObjectWithTag("Player");
                playerInScene.SendMessage("HardCollision", SendMessageOptions.DontRequireReceiver);
                fadeOutPlay();

                spawnMode = true;
                fadeInLevelTrigger();
                fadeInMainTrigger();

                GoogleAdsOBRAZO googleAd = (GoogleAdsOBRAZO)FindObjectOfType(typeof(GoogleAdsOBRAZO));
                googleAd.ShowAd();
            }

            if (PhotonNetwork.inRoom)
            {
                PhotonNetwork.LeaveRoom();
            }

            PhotonNetwork.Disconnect();
        }
    }

    /// <summary>
    /// Lets other scripts hold gameplay while the game is paused or after a crash.
    /// </summary>
    public static bool IsGameOnHold()
    {
        if (pausedMode || planeHasCrashed) return true;

        return false;
    }
}
