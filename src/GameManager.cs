/*
 * Runs one match from a single MonoBehaviour that the rest of the code reaches through the static
 * instance. Start fills the player and chat slot arrays. When this peer is not a network client
 * and no replay is playing, it also starts a warmup game and puts the local player in slot 0.
 * Update runs each frame on unscaled real time (delta). It advances the timers, handles the menu,
 * chat and pause keys, runs the countdown and play states and the wind, and on the server
 * broadcasts extra balls. FixedUpdate adds per-step ball handling for particular modes. OnGUI
 * draws the mode banners, HUD bars, chat, replay buttons and FPS label.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public partial class GameManager : MonoBehaviour
{
    public GUISkin skin;

    public Texture arrowLeft;

    public Texture arrowRight;

    public Texture recIconOn;

    public Texture recIconOff;

    public Texture replayBar;

    public Texture replayBarBlack;

    public Texture replayPlay;

    public Texture replayPause;

    public Texture helpControl;

    public Texture statsField;

    public Texture starGold;

    public Texture starSilver;

    public Texture starBronze;

    public Texture downBG;

    public Texture upBG;

    public Texture iconMenu;

    public Texture frameSelection;

    public Texture closeIcon;

    public GameObject heroInputClientPrefab;

    public GameObject heroInputServerPrefab;

    public GameObject heroModelClientPrefab;

    public GameObject heroModelServerPrefab;

    public GameObject heroSpecPrefab;

    public GameObject heroServerSpecPrefab;

    public GameObject[] stadiumPrefabs;

    public Texture[] stadiumScreens;

    public GameObject[] ballPrefabs;

    public Texture[] ballScreens;

    public Material heroSideRedMaterial;

    public Material heroSideBlueMaterial;

    public Material heroTopDownRedMaterial;

    public Material heroTopDownBlueMaterial;

    public Material goalMetalMaterial;

    public Material goalMetalTransparentMaterial;

    public Material goalMiniMetalMaterial;

    public Material goalMiniMetalTransparentMaterial;

    public GameObject menuObject;

    public Texture kickBarTexture;

    public Texture kickBarFrameTexture;

    public Texture kickCurveBarTexture;

    public Texture kickCurveBarLineTexture;

    public bool shirtsPreview;

    /// <summary>
    /// Match phase; Update calls UpdateCountdown and UpdatePlay only for the Countdown and Play
    /// values.
    /// </summary>
    [NonSerialized]
    public GameStatus gameStatus;

    [NonSerialized]
    public float countdownTimer;

    [NonSerialized]
    public float goTimer;

    [NonSerialized]
    public CPlayer[] players;

    [NonSerialized]
    public CPlayer localPlayer;

    /// <summary>
    /// Index of this machine's slot in players; it starts at -1, which cannot index the array, so
    /// readers must check it first.
    /// </summary>
    [NonSerialized]
    public int localPlayerIndex;

    [NonSerialized]
    public float mouseSpeed;

    [NonSerialized]
    public bool invertMouseY;

    [NonSerialized]
    public bool playerNamesEnabled;

    [NonSerialized]
    public string teamShirtsCode;

    [NonSerialized]
    public bool is30FPSOn;

    [NonSerialized]
    public int aaLevel;

    [NonSerialized]
    public CurveMode curveMode;

    [NonSerialized]
    public int scoreLimit;

    [NonSerialized]
    public int timeLimit;

    [NonSerialized]
    public int currentStadiumIndex;

    [NonSerialized]
    public int currentBallIndex;

    [NonSerialized]
    public int scoreRed;

    [NonSerialized]
    public int scoreBlue;

    [NonSerialized]
    public float time;

    [NonSerialized]
    public bool isWarmup;

    [NonSerialized]
    public GameObject ballObject;

    [NonSerialized]
    public GameObject currentStadiumObject;

    [NonSerialized]
    public GameObject goalRed;

    [NonSerialized]
    public GameObject goalBlue;

    [NonSerialized]
    public GameObject columnRedLeft;

    [NonSerialized]
    public GameObject columnRedRight;

    [NonSerialized]
    public GameObject columnBlueLeft;

    [NonSerialized]
    public GameObject columnBlueRight;

    [NonSerialized]
    public GameObject goalMetalRed;

    [NonSerialized]
    public GameObject goalMetalBlue;

    [NonSerialized]
    public bool isGoalMini;

    [NonSerialized]
    public GameObject blocker;

    [NonSerialized]
    public bool isMenuOpened;

    [NonSerialized]
    public bool isGameChatOpened;

    [NonSerialized]
    public bool isAfterGoal;

    [NonSerialized]
    public float afterGoalTimer;

    [NonSerialized]
    public bool isAfterGame;

    [NonSerialized]
    public float afterGameTimer;

    [NonSerialized]
    public bool isAtCenter;

    [NonSerialized]
    public float timeSyncTimer;

    [NonSerialized]
    public float shirtsSyncTimer;

    [NonSerialized]
    public bool lastGoalRed;

    [NonSerialized]
    public bool isOvertime;

    [NonSerialized]
    public bool isPaused;

    /// <summary>
    /// Counts the resume countdown; the pause key treats a negative value, or one at or above
    /// pauseCountdownDuration, as not running.
    /// </summary>
    [NonSerialized]
    public float pauseCountdownTimer;

    [NonSerialized]
    public RealStadiumState realStadiumState;

    [NonSerialized]
    public bool realStadiumStateRed;

    [NonSerialized]
    public Vector3 realStadiumStateBallPosition;

    [NonSerialized]
    public bool lastTouchRed;

    [NonSerialized]
    public float realStatetimer;

    [NonSerialized]
    public bool showKickBar;

    [NonSerialized]
    public float kickBarTimer;

    [NonSerialized]
    public float kickPower;

    [NonSerialized]
    public float kickCurvePower;

    [NonSerialized]
    public string disconnectedMessage;

    [NonSerialized]
    public bool leave;

    [NonSerialized]
    public string gameChatInput;

    [NonSerialized]
    public CGameChatLine[] gameChatLines;

    /// <summary>
    /// Real seconds between the last two Update calls, taken from Time.realtimeSinceStartup so it
    /// keeps advancing while Time.timeScale is nearly zero during pause; negative intervals are
    /// clamped to zero.
    /// </summary>
    [NonSerialized]
    public float delta;

    /// <summary>
    /// Timestamp of the previous Update; Awake and Start reset it so the first delta after loading
    /// does not include the load itself.
    /// </summary>
    [NonSerialized]
    public float lastRealtimeSinceStartup;

    [NonSerialized]
    public string lastTouchPlayerRedName;

    [NonSerialized]
    public string lastTouchPlayerBlueName;

    [NonSerialized]
    public string scorerName;

    [NonSerialized]
    public bool followPlayer;

    [NonSerialized]
    public bool isAutoLook;

    [NonSerialized]
    public int followNumber;

    [NonSerialized]
    public Texture teamRedShirtTexture1;

    [NonSerialized]
    public Texture teamRedShirtTexture2;

    [NonSerialized]
    public Color teamRedShirtColor1;

    [NonSerialized]
    public Color teamRedShirtColor2;

    [NonSerialized]
    public bool teamRedShirtColorsDone;

    [NonSerialized]
    public string teamRedShirtCode;

    [NonSerialized]
    public bool teamRedShirtFirstSet;

    [NonSerialized]
    public Texture teamBlueShirtTexture1;

    [NonSerialized]
    public Texture teamBlueShirtTexture2;

    [NonSerialized]
    public Texture teamBlueShirtTextureCurrent;

    [NonSerialized]
    public Color teamBlueShirtColor1;

    [NonSerialized]
    public Color teamBlueShirtColor2;

    [NonSerialized]
    public bool teamBlueShirtColorsDone;

    [NonSerialized]
    public string teamBlueShirtCode;

    [NonSerialized]
    public bool teamBlueShirtFirstSet;

    private Color _urgentOffColor = new Color(1f, 0.5f, 0.5f, 1f);

    [NonSerialized]
    public int dartsScore;

    [NonSerialized]
    public bool isRealFootball;

    [NonSerialized]
    public int volleyballTouchRedCounter;

    [NonSerialized]
    public int volleyballTouchBlueCounter;

    [NonSerialized]
    public float volleyballTouchRedTimer;

    [NonSerialized]
    public float volleyballTouchBlueTimer;

    [NonSerialized]
    public float hideNamesTimer;

    [NonSerialized]
    public bool showFirstHelp;

    [NonSerialized]
    public UnityScript.Lang.Array banList;

    /// <summary>
    /// One entry per player slot, allocated in Start with the same length as players.
    /// </summary>
    [NonSerialized]
    public double[] serverPhysicsTimer;

    [NonSerialized]
    public bool[] validIncrease;

    /// <summary>
    /// Grows in Update while Escape is not held and Tab is not being released; an Escape or Tab
    /// release opens the menu only once this has reached 0.1 seconds.
    /// </summary>
    [NonSerialized]
    public float dontOpenMenuThisFrameTime;

    private bool setMessageFieldFocus;

    [NonSerialized]
    public bool gameHasFocus;

    /// <summary>
    /// Claimed by the first GameManager whose Awake runs; later instances leave it unchanged.
    /// </summary>
    [NonSerialized]
    public static GameManager instance;

    private float blinkingGoalTimer;

    private Color blinkingColor;

    [NonSerialized]
    public bool giantMode;

    [NonSerialized]
    public bool turboMode;

    [NonSerialized]
    public bool miniMapEnabled;

    [NonSerialized]
    public bool screenShakeEnabled;

    [NonSerialized]
    public float screenShakeDuration;

    [NonSerialized]
    public float screenShakeIntensity;

    public bool slipperyGrass;

    public int bananaPeelsCount;

    public bool showModsWindow;

    public bool windEnabled;

    private Vector3 currentWindForce = Vector3.zero;

    private Vector3 targetWindForce = Vector3.zero;

    private float windTimer = 0f;

    private float windAngle = 0f;

    private float windSpeedKmH = 0f;

    public int maxActiveBalls;

    /// <summary>
    /// Additional balls; the server broadcasts only the first two entries, and a missing or null
    /// entry is sent as zero vectors with identity rotation.
    /// </summary>
    public List<GameObject> extraBalls;

    public GameObject originalBall;

    public float stadiumScaleMultiplier;

    public float stadiumBrightness;

    public int currentGameMode;

    public float modeTimer;

    public bool isGoldRushActive;

    public int lastReportedSec;

    public float goldRushNoticeTimer;

    /// <summary>
    /// Frame counter over a window of at least 0.25 real seconds; for example, 15 frames in 0.26 s
    /// gives round(57.7) = 58 FPS, which is drawn green.
    /// </summary>
    private float fpsTimer = 0f;

    private int fpsFrames = 0;

    private int currentFPS = 0;

    [NonSerialized]
    public bool autoAdmin;

    private Dictionary<GameObject, Material[]> defaultHeroShirtMaterials;

    private string replayGoalNumberInput;

    private string sharedTeamShirtsCode;

    private GUISkin goldRushGuiSkin;

    private GUIStyle goldRushActiveStyle;

    private GUIStyle goldRushActiveShadowStyle;

    private GUIStyle goldRushEndStyle;

    private GUIStyle goldRushEndShadowStyle;

    private GUIStyle fpsLabelStyle;

    private GUIStyle gameChatOutputBlackStyle;

    private GUIStyle gameChatOutputWhiteStyle;

    private string[] chatLineSourceCache;

    private string[] chatLineColoredCache;

    private string[] chatLinePlainCache;

    private GUIContent chatHeightContent;

    private GUIStyle _nickWhiteStyle;

    private GUIStyle _nickBlackStyle;

    private GUIContent _nickContent;

    private GUIStyle _scoreStyle;

    private GUIStyle _scoreWhiteStyle;

    private GUIStyle _scoreBlueStyle;

    private GUIStyle _scoreBlackStyle;

    private Color _originalWhiteTextColor;

    private GUIContent _scoreContent;

    private GUIStyle _ballSpeedStyle;

    private Color _ballSpeedOriginalColor;

    private GUIContent _ballSpeedContent;

    private Rigidbody _cachedBallRigidbody;

    private GameObject _cachedBallObject;

    private GUIStyle _windInfoStyle;

    private GUIStyle _windArrowStyle;

    private GUIStyle _bigLabelBlackStyle;

    /// <summary>
    /// Defaults are assigned here rather than in field initializers; Start later resets extraBalls
    /// and maxActiveBalls again for each scene.
    /// </summary>
    public GameManager()
    {
        sharedTeamShirtsCode = string.Empty;
        replayGoalNumberInput = "1";
        stadiumBrightness = 1f;
        lastReportedSec = -1;
        UpdateGameModes();
        maxActiveBalls = 1;
        extraBalls = new List<GameObject>();
        stadiumScaleMultiplier = 1f;
        gameStatus = GameStatus.None;
        goTimer = StaticVariables.goDuration + 10f;
        localPlayerIndex = -1;
        mouseSpeed = StaticVariables.defaultMouseSpeed;
        playerNamesEnabled = true;
        teamShirtsCode = string.Empty;
        aaLevel = 4;
        curveMode = CurveMode.QE;
        currentStadiumIndex = -1;
        currentBallIndex = -1;
        isWarmup = true;
        // Starting at the full duration puts the timer in the range the pause key in Update reads
        // as finished.
        pauseCountdownTimer = StaticVariables.pauseCountdownDuration;
        disconnectedMessage = string.Empty;
        gameChatInput = string.Empty;
        lastTouchPlayerRedName = string.Empty;
        lastTouchPlayerBlueName = string.Empty;
        scorerName = string.Empty;
        followNumber = -1;
        teamRedShirtColor1 = Color.red;
        teamRedShirtColor2 = Color.red;
        teamRedShirtCode = string.Empty;
        teamRedShirtFirstSet = true;
        teamBlueShirtColor1 = Color.blue;
        teamBlueShirtColor2 = Color.blue;
        teamBlueShirtCode = string.Empty;
        teamBlueShirtFirstSet = true;
        // Starts above the 0.1 second threshold, so the very first Escape or Tab release can open
        // the menu.
        dontOpenMenuThisFrameTime = 1f;
        setMessageFieldFocus = true;
        gameHasFocus = true;
    }

    public virtual void Awake()
    {
        // Only the first GameManager becomes the singleton; a second one keeps running but is not
        // reachable through instance.
        if ((instance == null)) instance = this;
        if (extraBalls == null) extraBalls = new List<GameObject>();
        lastRealtimeSinceStartup = Time.realtimeSinceStartup;
        banList = new UnityScript.Lang.Array();
        // Vertical sync is switched off and the off setting is written to PlayerPrefs so it
        // persists.
        QualitySettings.vSyncCount = 0;
        PlayerPrefs.SetInt("vSync", 0);
    }

    public virtual void Start()
    {
        // Replaces any list set in the inspector or in Awake, so each scene starts with no extra
        // balls and one active ball.
        extraBalls = new List<GameObject>();
        maxActiveBalls = 1;
        autoAdmin = false;
        lastRealtimeSinceStartup = Time.realtimeSinceStartup;
        // Application.ExternalCall invokes a function in the hosting web page; the shirts preview
        // skips the leave message but still hides the load element.
        if (!shirtsPreview) Application.ExternalCall("SetShowLeaveMessage", 1);
        Application.ExternalCall("ShowDiv", "divLoad", 0);
        isAutoLook = false;
        if (!shirtsPreview) LoadOptions();
        // Every slot gets an empty CPlayer in advance, so any index below maxPlayersMax can be
        // read without a null check.
        players = new CPlayer[StaticVariables.maxPlayersMax];
        for (int i = 0; i < players.Length; i++)
        {
            players[i] = new CPlayer();
        }

        // Ten fixed chat line slots, each built in advance like the player slots.
        gameChatLines = new CGameChatLine[10];
        for (int j = 0; j < gameChatLines.Length; j++)
        {
            gameChatLines[j] = new CGameChatLine();
        }

        // Runs on the host or offline, never on a client, in a replay or in the preview. It starts
        // a warmup with zero scores and the default ball and stadium for the current filter, then
        // adds the local player to the red team.
        if (!Network.isClient && !ReplayManager.instance.isPlaying && !shirtsPreview)
        {
            StartNewGame(StaticVariables.defBallsForFilter[StaticVariables.filterNumber], StaticVariables.defStadiumsForFilter[StaticVariables.filterNumber], 0, 0, GameStatus.Warmup, 0f);
            if (!ReplayManager.instance.isPlaying)
            {
                AddPlayerToList(Team.Red, StaticVariables.nick, StaticVariables.countryCode, true, Network.player);
                // The host's shirts, Steam ID, shop item and shirt number are written straight
                // into slot 0, and the shop authorisation coroutine is started for that slot.
                ChangeTeamShirtsCodeAt(0, StaticVariables.CipherCode(instance.teamShirtsCode));
                instance.players[0].steamID = StaticVariables.steamID;
                instance.players[0].currentItem = ShopManager.instance.currentItem;
                instance.players[0].currentShirtNumber = ShopManager.instance.currentShirtNumber;
                StartCoroutine(ShopManager.instance.ServerAuthPlayer(0));
            }
        }

        // Clients run this too, so every peer loads the default ball, places it at the start and
        // zeroes its rotation.
        if (!shirtsPreview)
        {
            ChangeBall(StaticVariables.defBallsForFilter[StaticVariables.filterNumber]);
            PlaceBallAtStart();
            ballObject.transform.rotation = Quaternion.identity;
            // The buffered network states are set to the pose just placed, after the rotation is
            // zeroed, so all of them match the ball at rest.
            NetworkManager.instance.SetAllBufferedStatesForBall(ballObject.transform.position, ballObject.transform.rotation);
            if (!ReplayManager.instance.isPlaying)
            {
                // Velocities are cleared only outside replays, where the replay drives the ball
                // instead.
                Rigidbody rb = ballObject.GetComponent<Rigidbody>();
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
            }
        }

        // The menu starts closed; the first-run branch below can open it again.
        SetMenu(false, MenuGameState.Main);
        if (!ReplayManager.instance.isPlaying && !shirtsPreview) StartCoroutine(ShowWelcomeMessage());
        // Announces in chat that slot 0's nick joined; GetTranslationEnglish gets a text id and a
        // fallback string.
        if (Network.isServer) AddCommandToChatAtServer(players[0].nick + "^0 " + GetTranslationEnglish(226, "dolaczyl do gry"));
        // firstRun reads as 1 when the key is absent and is cleared at once, so the open menu and
        // the first help appear only when no earlier run has stored the key.
        bool isFirst = PlayerPrefs.GetInt("firstRun", 1) != 0;
        PlayerPrefs.SetInt("firstRun", 0);
        if (isFirst)
        {
            Screen.lockCursor = false;
            SetMenu(true, MenuGameState.Main);
            showFirstHelp = true;
            QualitySettings.vSyncCount = 0;
            PlayerPrefs.SetInt("vSync", 0);
        }

        serverPhysicsTimer = new double[StaticVariables.maxPlayersMax];
        validIncrease = new bool[StaticVariables.maxPlayersMax];
        // Ambient light is half the stored brightness; for example, gameBrightness 1.2 gives a
        // grey of 0.6 on each channel.
        float bright = PlayerPrefs.GetFloat("gameBrightness", 1f);
        RenderSettings.ambientLight = new Color(bright * 0.5f, bright * 0.5f, bright * 0.5f, 1f);
    }


    public virtual void Update()
    {
        // The shirts preview skips all per-frame game logic.
        if (shirtsPreview) return;
        // Pause uses a timeScale of 0.0001 rather than 0. Otherwise the scale follows
        // PredictionManager and is multiplied by 1.5 in turbo, so a predicted 1.0 becomes 1.5.
        // During a replay timeScale is not set here.
        if (!ReplayManager.instance.isPlaying) 
            Time.timeScale = isPaused ? 0.0001f : (PredictionManager.instance.predictedTimeScale * (turboMode ? 1.5f : 1f));

        // Uses delta before it is recomputed below, so this timer advances by the previous frame's
        // interval.
        hideNamesTimer += instance.delta;
        // Anti-aliasing is forced off on every frame, whatever LoadOptions or the menu set.
        aaLevel = 0;
        if (QualitySettings.antiAliasing != 0) QualitySettings.antiAliasing = 0;
        delta = Time.realtimeSinceStartup - lastRealtimeSinceStartup;
        lastRealtimeSinceStartup = Time.realtimeSinceStartup;
        if (delta < 0f) delta = 0f;
        // While stats are shown the cursor is unlocked so the stats screen can be clicked.
        if (StatsManager.instance.showStats == 1) Screen.lockCursor = false;
        if (Network.isServer && !ReplayManager.instance.isPlaying)
        {
            // The server restarts the SyncShirts coroutine every shirtsSyncRate real seconds, so
            // the sync continues while the game is paused.
            shirtsSyncTimer += instance.delta;
            if (shirtsSyncTimer >= StaticVariables.shirtsSyncRate)
            {
                shirtsSyncTimer = 0f;
                StartCoroutine(SyncShirts());
            }
        }

        GameChatOutputService();
        // The menu and chat are exclusive, and an open menu always closes the chat.
        if (isMenuOpened) isGameChatOpened = false;
        if (!Input.GetKey(KeyCode.Escape) && !Input.GetKeyUp(KeyCode.Tab)) dontOpenMenuThisFrameTime += instance.delta;
        // An Escape or Tab release closes the chat first. Only when the chat was already closed
        // does it open the menu, and only after the 0.1 second guard and while no disconnect
        // message is showing.
        if (Input.GetKeyUp(KeyCode.Escape) || Input.GetKeyUp(KeyCode.Tab))
        {
            if (isGameChatOpened) isGameChatOpened = false;
            else if (!isMenuOpened && dontOpenMenuThisFrameTime >= 0.1f && instance.disconnectedMessage == string.Empty)
            {
                Screen.lockCursor = false;
                SetMenu(true, MenuGameState.Main);
            }
        }

        if (!isMenuOpened && !isGameChatOpened)
        {
            // Chat opens only while neither the chat nor the menu is open; Backspace opens it with
            // "/t " already typed, and Return or Enter opens it empty.
            if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter) || Input.GetKeyUp(KeyCode.Backspace))
            {
                isGameChatOpened = true;
                setMessageFieldFocus = true;
                gameChatInput = Input.GetKeyUp(KeyCode.Backspace) ? "/t " : string.Empty;
            }
        }

        if (!ReplayManager.instance.isPlaying)
        {
            if (Input.GetKeyUp(KeyCode.P) || Input.GetKeyUp(KeyCode.Pause))
            {
                // When the game is paused and the countdown is not running, the value is 0; in
                // every other case it is -1. For example, paused with the timer still at the full
                // duration gives 0. Clients send their request to the server by RPC, so only the
                // host path uses this value.
                float pauseCountdownTime = (isPaused && (pauseCountdownTimer < 0f || pauseCountdownTimer >= StaticVariables.pauseCountdownDuration)) ? 0f : (-1f);
                if (Network.isClient) NetworkManager.instance.GetComponent<NetworkView>().RPC("RequestSetPause", RPCMode.Server, !isPaused);
                else SetPause(true, pauseCountdownTime);
            }
        }

        if (showKickBar)
        {
            // The kick bar hides itself after kickBarShowTime real seconds, and its timer is
            // reset.
            kickBarTimer += instance.delta;
            if (kickBarTimer >= StaticVariables.kickBarShowTime)
            {
                showKickBar = false;
                kickBarTimer = 0f;
            }
        }

        // Both states are checked in the same frame, so if UpdateCountdown switches the status to
        // Play, UpdatePlay runs in that frame as well.
        if (gameStatus == GameStatus.Countdown) UpdateCountdown();
        if (gameStatus == GameStatus.Play) UpdatePlay();
        // For stadium index 9 the skybox, the dark ambient light, the dark goals and the
        // brightened players are applied again on every frame outside pause and replay.
        if (!isPaused && !ReplayManager.instance.isPlaying && currentStadiumIndex == 9)
        {
            RenderSettings.skybox = null;
            RenderSettings.ambientLight = new Color(0.02f, 0.02f, 0.04f, 1f);
            MakeGoalsPureDark();
            BrightenPlayers();
        }

        UpdateWind();
        
        // The server broadcasts extra balls at most once every 0.025 real seconds, about 40 times
        // per second, using the static lastSyncTime.
        if (Network.isServer && extraBalls != null && extraBalls.Count > 0 && NetworkManager.instance != null)
        {
            if (Time.realtimeSinceStartup - ExtraBallGoalDetector.lastSyncTime >= 0.025f)
            {
                ExtraBallGoalDetector.lastSyncTime = Time.realtimeSinceStartup;
                
                // A puck is recognised by the name of the current ball; an index of -1 counts as a
                // ball.
                bool isPuck = (currentBallIndex >= 0 && (StaticVariables.balls[currentBallIndex] == "Puck" || StaticVariables.balls[currentBallIndex] == "Fire Puck"));
                float requiredHeight = isPuck ? StaticVariables.hockeyPuckHeight : StaticVariables.ballHeight;
                
                Vector3 posA = Vector3.zero;
                Quaternion rotA = Quaternion.identity;
                Vector3 velA = Vector3.zero;
                Vector3 angA = Vector3.zero;
                if (extraBalls.Count >= 1 && extraBalls[0] != null)
                {
                    posA = extraBalls[0].transform.position;
                    // Height is pinned to the puck or ball height and vertical velocity is
                    // dropped, so receivers only get flat motion; pucks also send identity
                    // rotation and zero spin.
                    posA.y = requiredHeight;
                    if (!isPuck) rotA = extraBalls[0].transform.rotation;
                    Rigidbody rb = extraBalls[0].GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        velA = new Vector3(rb.velocity.x, 0, rb.velocity.z);
                        if (!isPuck) angA = rb.angularVelocity;
                    }
                }
                
                Vector3 posB = Vector3.zero;
                Quaternion rotB = Quaternion.identity;
                Vector3 velB = Vector3.zero;
                Vector3 angB = Vector3.zero;
                if (extraBalls.Count >= 2 && extraBalls[1] != null)
                {
                    posB = extraBalls[1].transform.position;
                    posB.y = requiredHeight;
                    if (!isPuck) rotB = extraBalls[1].transform.rotation;
                    Rigidbody rb = extraBalls[1].GetComponent<Rigidbody>();
                    if (rb != null)
                    {
                        velB = new Vector3(rb.velocity.x, 0, rb.velocity.z);
                        if (!isPuck) angB = rb.angularVelocity;
                    }
                }
                
                // Always sends eight values, two full poses, whatever the number of extra balls,
                // so receivers get a fixed RPC signature.
                NetworkManager.instance.GetComponent<NetworkView>().RPC("SyncExtraBallsRPC", RPCMode.Others, posA, rotA, velA, angA, posB, rotB, velB, angB);
            }
        }
        
        fpsFrames++;
        fpsTimer += delta;
        if (fpsTimer >= 0.25f)
        {
            // The average is taken over the real time of the window rather than a fixed 0.25, so a
            // long frame lowers the result correctly.
            currentFPS = Mathf.RoundToInt(fpsFrames / fpsTimer);
            fpsFrames = 0;
            fpsTimer = 0f;
        }

        // Mode updates run last, after this frame's timers and HUD counters.
        UpdateGameModes();
    }


    public virtual void FixedUpdate()
    {
        // Runs at the physics rate, so the ball handling below works on every physics step rather
        // than every frame.
        if (isRealFootball) RealStadiumFixedUpdate();
        // In mode 11, outside warmup and the after-goal and after-game phases, a low ball within
        // 0.5 units of a goal's z is bounced back when it moves toward that goal. Its z velocity
        // is reversed at 80%, so -10 becomes 8.
        if (currentGameMode == 11 && !isWarmup && !isAfterGoal && !isAfterGame && ballObject != null)
        {
            Rigidbody rb = ballObject.GetComponent<Rigidbody>();
            if (rb != null && ballObject.transform.position.y < 0.8f)
            {
                float ballZ = ballObject.transform.position.z;
                if (goalRed != null && ballZ < goalRed.transform.position.z + 0.5f && ballZ > goalRed.transform.position.z - 0.5f && rb.velocity.z < 0f)
                {
                    rb.velocity = new Vector3(rb.velocity.x, rb.velocity.y, -rb.velocity.z * 0.8f);
                    // Returns after the first bounce, so at most one goal can reflect the ball per
                    // step.
                    return;
                }

                if (goalBlue != null && ballZ > goalBlue.transform.position.z - 0.5f && ballZ < goalBlue.transform.position.z + 0.5f && rb.velocity.z > 0f)
                {
                    rb.velocity = new Vector3(rb.velocity.x, rb.velocity.y, -rb.velocity.z * 0.8f);
                    return;
                }
            }
        }
    }

    public virtual void OnGUI()
    {
        // The gold-rush styles are built lazily, and only in mode 2 when a banner is actually
        // about to be drawn.
        if (currentGameMode == 2 && (isGoldRushActive || goldRushNoticeTimer > 0f)) EnsureGoldRushGuiStyles();
        if (currentGameMode == 2)
        {
            if (isGoldRushActive)
            {
                GUIStyle heatStyle = goldRushActiveStyle;
                GUIStyle shadowStyle = goldRushActiveShadowStyle;
                string msg = ">>> GORĄCZKA ZŁOTA! GOLE x2! <<<";
                float boxW = 700f;
                float boxH = 60f;
                // Centred horizontally; at a width of 1920 a 700 wide box starts at x = 610. The
                // shadow is drawn 2 pixels lower and to the right first, so the text lies over it.
                float x = (((float)Screen.width) - boxW) / 2f;
                float y = (float)Screen.height * 0.2f;
                GUI.Label(new Rect(x + 2f, y + 2f, boxW, boxH), msg, shadowStyle);
                GUI.Label(new Rect(x, y, boxW, boxH), msg, heatStyle);
            }
            else if (goldRushNoticeTimer > 0f)
            {
                GUIStyle endStyle = goldRushEndStyle;
                GUIStyle shadowStyle = goldRushEndShadowStyle;
                string msg = "KONIEC GORĄCZKI ZŁOTA!";
                float boxW = 600f;
                float boxH = 50f;
                float x = (((float)Screen.width) - boxW) / 2f;
                // The end notice sits lower, at 38% of the height, and stays while
                // goldRushNoticeTimer is positive.
                float y = (float)Screen.height * 0.38f;
                GUI.Label(new Rect(x + 2f, y + 2f, boxW, boxH), msg, shadowStyle);
                GUI.Label(new Rect(x, y, boxW, boxH), msg, endStyle);
            }
        }

        // The skin is applied after the banners, which use their own styles.
        GUI.skin = skin;
        float w = (float)Screen.width;
        float h = (float)Screen.height;
        // Names are drawn first, so the HUD bars drawn afterwards cover them.
        DrawPlayerNames(h);
        if (!isMenuOpened)
        {
            // Top bar covers 10% of the height and the bottom bar 20%.
            GUI.DrawTexture(new Rect(0f, 0f, w, h * 0.1f), instance.upBG);
            GUI.DrawTexture(new Rect(0f, h - h * 0.2f, w, h * 0.2f), instance.downBG);
            // Drawn as a button only for its look; the click result is ignored, so it acts as a
            // label while the window has no focus.
            if (!gameHasFocus && StatsManager.instance.showStats == 0) GUI.Button(new Rect(w * 0.5f - 150f, h - h * 0.2f - 10f, 300f, 30f), GetTranslation(512, "PAUSED"));
            // Sized against a 960x600 reference; at 1920x1200 the menu icon is 100x100 at x =
            // 1820.
            if (StatsManager.instance.showStats == 0 && GUI.Button(new Rect(w - 50f * (w / 960f), h - h * 0.2f, 50f * (w / 960f), 50f * (h / 600f)), iconMenu))
            {
                isGameChatOpened = false;
                Screen.lockCursor = false;
                SetMenu(true, MenuGameState.Main);
            }
        }

        // The first help replaces the rest of the HUD, including chat and FPS, until it is closed.
        if (showFirstHelp)
        {
            FirstHelpWindow();
            return;
        }

        // Scale is clamped to the range 0.55 to 1. At 640x360 it is min(0.667, 0.6) = 0.6, giving
        // a chat height of min(153, 300) = 153 and an input height of max(30, 27) = 30.
        float chatScale = Mathf.Clamp(Mathf.Min(w / 960f, h / 600f), 0.55f, 1f);
        float chatWidth = w - 55f * (w / 960f);
        float maxChatHeight = Mathf.Min(255f * chatScale, h - 60f);
        float chatBottom = h - 24f;
        float chatTop = chatBottom - maxChatHeight;
        float inputH = Mathf.Max(30f, 45f * chatScale);
        // When the input is open the output area ends inputH higher, so the input field sits
        // directly under it.
        float chatContentBottom = isGameChatOpened ? chatBottom - inputH : chatBottom;
        GameChatOutputGUI(new Rect(10f, chatTop, chatWidth, chatContentBottom - chatTop));

        if (isGameChatOpened)
        {
            GameChatInput(new Rect(10f, chatBottom - inputH, chatWidth, inputH));
        }

        ReplayBarButtons();
        if (StatsManager.instance.showStats == 0) DrawGameStateHUD(w, h);
        DrawMiniMap(w, h);
        DrawBallSpeedHUD(w, h);
        DrawWindHUD();

        // The style is built once inside OnGUI, because GUI.skin can only be used during a GUI
        // pass.
        if (fpsLabelStyle == null)
        {
            fpsLabelStyle = new GUIStyle(GUI.skin.label);
            fpsLabelStyle.fontSize = 14;
            fpsLabelStyle.fontStyle = FontStyle.Bold;
        }
        // Green at 55 FPS and above, yellow from 30 to 54, red below 30.
        fpsLabelStyle.normal.textColor = (currentFPS >= 55) ? Color.green : (currentFPS >= 30) ? Color.yellow : Color.red;
        GUI.Label(new Rect(12f, 85f, 120f, 25f), "FPS: " + currentFPS, fpsLabelStyle);
    }

    public virtual void OnApplicationFocus(bool focus)
    {
        // gameHasFocus controls the PAUSED label drawn in OnGUI.
        gameHasFocus = focus;
    }

    public virtual void OnLevelWasLoaded()
    {
        // Turns network message processing back on once the new level has loaded.
        Network.isMessageQueueRunning = true;
    }

}
