/*
 * Builds the lobby's room browser and host form on the legacy Unity networking and master-server
 * API. Awake sets up NAT discovery, a Steam session ticket, master-server addresses and saved
 * preferences. Update then maps router ports once, refreshes the host list on a timer and follows
 * replay state. A received host list is read one second later by PrepareMasterServerList, which
 * sorts it and filters it into parallel arrays that the list screen draws. OnGUI draws whichever
 * screen menuState selects, and the join, link and create paths end in StartGame once the network
 * callbacks fire.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using NATTraversal;
using Open.Nat;
using Steamworks;
using UnityEngine;

[Serializable]
public partial class MenuServerList : MonoBehaviour
{
	private int serverListScrollPosition = 0;

	/// <summary>
	/// Row index of the chosen room: -1 means none, and -2 means a room link was given but its GUID
	/// was not in the last host list. It indexes hostData while roomLinkGUID is set and
	/// hostDataVisible otherwise.
	/// </summary>
	private int selectedServer = -1;

	private int positionHeight = 24;

	private int visibleCount = 11;

	private HostData[] hostData;

	/// <summary>
	/// hostDataVisible and the five arrays after it are parallel, rebuilt together with the same
	/// length, so index i in each describes the same listed room.
	/// </summary>
	private HostData[] hostDataVisible;

	private Ping[] hostDataVisiblePing;

	private bool[] hostDataVisiblePingIsDone;

	private Texture[] hostDataVisibleFlagsTextures;

	private bool[] hostDataVisibleShowDarker;

	private int[] hostDataVisibleFilterNumber;

	[NonSerialized]
	public MenuState menuState;

	private string roomName = string.Empty;

	private string roomPassword = string.Empty;

	private int roomMaxPlayers = StaticVariables.defMaxPlayers;

	private bool roomShowOnList = true;

	private string enteredPassword = string.Empty;

	private bool setPasswordFieldFocus = true;

	[NonSerialized]
	public string errorMessage = string.Empty;

	private bool roomLinkHasPassword;

	/// <summary>
	/// While non-empty, host-list processing looks up this GUID in hostData instead of rebuilding
	/// the visible list, and JoinRoom indexes hostData with selectedServer.
	/// </summary>
	[NonSerialized]
	public string roomLinkGUID = string.Empty;

	private int playersCount;

	private int roomsCount;

	/// <summary>
	/// -1 means idle; from zero it counts up each frame, and on reaching masterServerWaitTime the
	/// polled host list is processed.
	/// </summary>
	private float masterServerTimer = -1f;

	private float masterServerWaitTime = 1f;

	private float selectedTime = 99f;

	public GUISkin skin;

	public Texture arrowLeft;

	public Texture arrowRight;

	public Texture kickBarFrameTexture;

	public Texture replayBar;

	public Texture replayBarBlack;

	public GameObject[] sceneObjects;

	public Texture[] filterSmallIcons;

	public Texture[] otherGamesBanners;

	public Texture frameSelection;

	public Texture fbIcon;

	private bool mouseDown;

	private bool isJoin = true;

	private bool portForwardingDone;

	[NonSerialized]
	public NATHelper natHelper;

	[NonSerialized]
	public Callback<GetAuthSessionTicketResponse_t> getAuthSessionTicketResponse;

	[NonSerialized]
	public string steamTicketString = string.Empty;

	[NonSerialized]
	public static MenuServerList instance;

	private bool connectNow;

	[NonSerialized]
	public bool showOptionsWindow;

	private static bool rlStylesInit;
	private static GUIStyle rlStyleBg;
	private static GUIStyle rlStyleHeader;
	private static GUIStyle rlStyleHeaderAccent;
	private static GUIStyle rlStyleTitle;
	private static GUIStyle rlStyleLabel;
	private static GUIStyle rlStyleInput;
	private static GUIStyle rlStyleInputBg;
	private static GUIStyle rlStyleBtnPrimary;
	private static GUIStyle rlStyleBtnSecondary;
	private static GUIStyle rlStyleBtnArrow;
	private static GUIStyle rlStyleValueBox;
	private static GUIStyle rlStyleValueText;
	private static GUIStyle rlStyleAccentBar;
	private static GUIStyle rlStyleFooterBg;
	private static Texture2D rlTexGlow;

	private static bool premiumStylesInit;
	private static GUIStyle styleBgPanel;
	private static GUIStyle styleBgHeader;
	private static GUIStyle styleOutline;
	private static GUIStyle styleInputPremium;
	private static GUIStyle styleBtnPrimary;
	private static GUIStyle styleBtnSecondary;
	private static GUIStyle styleBtnDanger;
	private static Texture2D texGlowCyan;

	private float gameBrightness = -1f;

	private float autoRefreshTimer;

	private bool showNickPresets;
	private bool nickPresetsLoaded;
	private List<string> nickPresets = new List<string>();
	private string newNickPreset = string.Empty;
	private Vector2 nickPresetsScroll = Vector2.zero;
	private Vector2 changelogScroll = Vector2.zero;

	private static Texture2D fogTex;

	private const string NICK_PREFS_KEY = "modNickPresets";

	private bool showOptions;

	private Vector2 optionsScroll = Vector2.zero;

	private string teamShirtsCode = string.Empty;

	private bool lowQualityMode;

	private bool ultraQualityMode;

	private int windowScale = 90;

	private bool isFullscreen;

	private bool betterGameplay = true;

	private bool isPlayerNamesOn = true;

	private float volume = 1f;

	private bool isSoundOn = true;

	private static readonly char[] FancyLetters;

	private static readonly char[] FancyDigits;

	private bool showFontWindow;

	private string fontInput = string.Empty;

	private Vector2 fontScroll = Vector2.zero;

	private static readonly Dictionary<char, string> NickColors;

	private bool showChangelog;

	private bool hasChangelogNews;

	private const string ModVersion = "6.6";

	private static readonly string[] ChangelogLines;

	private float pingTimer;

	private const string RoomHistoryKey = "modRoomHistory";

	private const int RoomHistoryMax = 10;

	private bool showHistory;

	private int historyTab;

	private Vector2 historyScroll = Vector2.zero;

	private List<string> roomHistory = new List<string>();

	private bool roomHistoryLoaded;

	private bool historyClearConfirm;

	private bool showTyper;

	private Vector2 typerScroll = Vector2.zero;

	private bool historyJoinFailed;

	private float historyJoinFailedAt;

	private float historyClearConfirmAt;

	private bool showCommands;

	private Vector2 commandsScroll = Vector2.zero;

	private static readonly string[][] CommandsList;

	private GUIStyle _logoBrandStyle;
	private GUIStyle _logoCountStyle;
	private GUIStyle _headerLabelStyle;
	private GUIStyle _headerLabelCenterStyle;
	private GUIStyle _rowLabelStyle;
	private GUIStyle _rowLabelCenterStyle;
	private GUIStyle _emptyStateStyle;
	private GUIStyle _subtitleStyle;
	private GUIStyle _nickPreviewStyle;
	private GUILayoutOption[] _headerLogoOptions;
	private GUILayoutOption[] _headerCountOptions;
	private GUILayoutOption[] _headerButtonOptions;
	private GUILayoutOption[] _headerHeaderRowOptions;
	private GUILayoutOption[] _headerLabelOptions;
	private GUILayoutOption[] _emptyLabelOptions;
	private GUILayoutOption[] _nickTextFieldOptions;
	private GUILayoutOption[] _nickPreviewOptions;
	private GUILayoutOption[] _flagButtonOptions;
	private GUILayoutOption[] _brightnessButtonOptions2;
	private GUILayoutOption[] _refreshButtonOptions;
	private GUILayoutOption[] _quitButtonOptions;
	private GUILayoutOption[] _headerTr29Options;
	private GUILayoutOption[] _headerHasloOptions;
	private GUILayoutOption[] _headerTr30Options;

	public virtual void Awake()
	{
		// The Steam ticket is requested only when the Steam manager is up; otherwise
		// steamTicketString stays empty.
		Application.targetFrameRate = 60;
		natHelper = new NATHelper();
		natHelper.findNatDevice();
		if (instance == null)
		{
			instance = this;
		}
		StaticVariables.replayLink = string.Empty;
		Time.timeScale = 1f;
		if (SteamManager.Initialized)
		{
			getAuthSessionTicketResponse = Callback<GetAuthSessionTicketResponse_t>.Create(OnGetAuthSessionTicketResponse);
			// The ticket is written into a 1024-byte buffer, and only the first ticketLength bytes
			// become upper-case hex with the dashes removed, e.g. bytes 1A 2B give "1A2B".
			byte[] ticketBuffer = new byte[1024];
			uint ticketLength = default(uint);
			SteamUser.GetAuthSessionTicket(ticketBuffer, 1024, out ticketLength);
			steamTicketString = BitConverter.ToString(ticketBuffer, 0, (int)ticketLength).Replace("-", "");
		}
		MasterServer.ipAddress = "203.0.113.10";
		MasterServer.port = 23466;
		Network.natFacilitatorIP = "203.0.113.10";
		Network.natFacilitatorPort = 50005;
		// These browser calls go through Unity's web-player bridge to the hosting page.
		Application.ExternalCall("GetWebLink");
		Application.ExternalCall("SetShowLeaveMessage", 0);
		Application.ExternalCall("GetReplayStatus");
		Application.ExternalCall("ShowDiv", "divSaveSpecial", 1);
		Application.ExternalCall("ShowDiv", "divLoad", 1);
		StaticVariables.filterNumber = 0;
		// Nick presets and option prefs are loaded before the first OnGUI, so the first frame
		// already draws the saved values.
		EnsureNickPresets();
		LoadOptionsPrefs();
		InitChangelogState();
		ChangeSceneObject();
	}

	public virtual void Update()
	{
		if (SteamManager.Initialized)
		{
			SteamAPI.RunCallbacks();
		}
		// The window is never allowed below 960x600; a smaller size is reset to that while keeping
		// the current fullscreen flag.
		if (Screen.width < 960 || Screen.height < 600)
		{
			Screen.SetResolution(960, 600, Screen.fullScreen);
		}
		// portForwardingDone makes this run once: after the NAT device search finishes, both the
		// game port and the next port are mapped for TCP and UDP.
		if (natHelper.isDoneFindingNATDevice && !portForwardingDone)
		{
			portForwardingDone = true;
			natHelper.mapPort(StaticVariables.networkPort, StaticVariables.networkPort, 0, NATTraversal.Protocol.Both, "Ball 3D map port", OnPortMappingDone);
			natHelper.mapPort(StaticVariables.networkPort + 1, StaticVariables.networkPort + 1, 0, NATTraversal.Protocol.Both, "Ball 3D map port", OnPortMappingDone);
		}
		if (Input.GetAxis("Mouse ScrollWheel") < 0f || Input.GetKeyUp(KeyCode.DownArrow))
		{
			serverListScrollPosition++;
		}
		else if (Input.GetAxis("Mouse ScrollWheel") > 0f || Input.GetKeyUp(KeyCode.UpArrow))
		{
			serverListScrollPosition--;
		}
		if (!isFullscreen)
		{
			Screen.fullScreen = false;
		}
		Screen.lockCursor = false;
		selectedTime += Time.deltaTime;
		// A negative timer is idle; OnMasterServerEvent restarts it at zero, so the list is
		// processed one masterServerWaitTime after it arrives.
		if (masterServerTimer >= 0f)
		{
			masterServerTimer += Time.deltaTime;
		}
		if (masterServerTimer >= masterServerWaitTime)
		{
			masterServerTimer = -1f;
			PrepareMasterServerList();
		}
		// A recording still running on return to the menu is stopped here, and the menu moves to
		// the save-replay prompt.
		if (ReplayManager.instance.isRecording)
		{
			ReplayManager.instance.StopRecording();
			Application.ExternalCall("ShowDiv", "divSave", 1);
			Application.ExternalCall("ShowDiv", "divLoad", 0);
			menuState = MenuState.SaveReplayConfirmation;
		}
		if (menuState == MenuState.ServerList)
		{
			// While the list is shown a new host list is requested every 2.5 seconds, and each
			// reply restarts the processing delay above.
			autoRefreshTimer += Time.deltaTime;
			if (autoRefreshTimer >= 2.5f)
			{
				autoRefreshTimer = 0f;
				MasterServer.RequestHostList(StaticVariables.gameTypeName);
			}
			UpdateServerPings();
		}
		if (ReplayManager.instance.isWwwLoading)
		{
			ShowReplayLoadingScreen();
		}
	}

	public virtual void OnGUI()
	{
		GUI.skin = skin;
		// The focus request repeats until the first Repaint event, since a control that has not
		// been drawn yet cannot take focus.
		if (setPasswordFieldFocus)
		{
			GUI.FocusControl("passwordField");
			if (Event.current.type == EventType.Repaint)
			{
				setPasswordFieldFocus = false;
			}
		}
		// The shared static styles are built before any screen is drawn, because every screen
		// method reads them.
		InitRocketLeagueStyles();
		InitPremiumStyles();
		switch (menuState)
		{
		case MenuState.ServerList:
			DrawMenuServerList();
			break;
		case MenuState.CreateRoom:
			MenuCreateRoom();
			break;
		case MenuState.EnterPassword:
			MenuEnterPassword();
			break;
		case MenuState.Connecting:
			MenuConnecting();
			break;
		case MenuState.Error:
			MenuError();
			break;
		case MenuState.PlayerName:
			MenuPlayerName();
			break;
		case MenuState.LinkConnecting:
			MenuLinkConnecting();
			break;
		case MenuState.SaveReplayConfirmation:
			MenuSaveReplayConfirmation();
			break;
		case MenuState.ReplayLoading:
			MenuReplayLoading();
			break;
		case MenuState.GameLoading:
			MenuGameLoading();
			break;
		case MenuState.OpenReplayDialog:
			OpenReplayDialog();
			break;
		case MenuState.SaveReplayDialog:
			SaveReplayDialog();
			break;
		}
	}

	public virtual void OnServerInitialized()
	{
		StartGame();
	}

	public virtual void OnConnectedToServer()
	{
		StartGame();
	}

	/// <summary>
	/// errorMessage ends up non-empty for every error except NoError, and the player is then sent
	/// to the error screen.
	/// </summary>
	public virtual void OnFailedToConnect(NetworkConnectionError error)
	{
		errorMessage = string.Empty;
		if (error == NetworkConnectionError.InvalidPassword)
		{
			// An invalid password keeps roomLinkGUID, so a linked room can be tried again with
			// another password; the other errors clear the link.
			errorMessage = Tr(49);
		}
		else if (error == NetworkConnectionError.TooManyConnectedPlayers)
		{
			errorMessage = Tr(50);
			roomLinkGUID = string.Empty;
		}
		else if (error != NetworkConnectionError.NoError)
		{
			errorMessage = Tr(51);
			roomLinkGUID = string.Empty;
		}
		if (errorMessage != string.Empty)
		{
			menuState = MenuState.Error;
			Application.ExternalCall("ShowDiv", "divLoad", 0);
		}
		// The connection is always dropped, including after NoError.
		Network.Disconnect();
	}

	public virtual void OnMasterServerEvent(MasterServerEvent msEvent)
	{
		if (msEvent == MasterServerEvent.HostListReceived)
		{
			// Only the timer restarts here; the list itself is read later in
			// PrepareMasterServerList.
			masterServerTimer = 0f;
		}
	}

	public virtual void PrepareMasterServerList()
	{
		hostData = MasterServer.PollHostList();
		// An empty or missing list restarts the timer, so the poll is tried again one wait period
		// later and the old arrays are kept.
		if (hostData == null || hostData.Length <= 0)
		{
			masterServerTimer = 0f;
		}
		else
		{
			// The list is reordered in place before counting, so both hostData and the visible
			// arrays follow that order.
			LocalFlagsFirst(hostData, StaticVariables.countryCode);
			ShellsortHostDataByCountryExcept(hostData, 0, hostData.Length - 1, StaticVariables.countryCode);
			roomsCount = hostData.Length;
			playersCount = 0;
			for (int i = 0; i < hostData.Length; i++)
			{
				playersCount += hostData[i].connectedPlayers;
			}
			// For a room link, selectedServer becomes the GUID's index in hostData, or -2 if no
			// host has that GUID.
			if (roomLinkGUID != string.Empty)
			{
				selectedServer = -2;
				for (int j = 0; j < hostData.Length; j++)
				{
					if (hostData[j].guid == roomLinkGUID)
					{
						selectedServer = j;
						break;
					}
				}
			}
			else
			{
				// The first pass only counts rooms whose comment starts with 'Y' and whose filter
				// matches, where filter 0 accepts all. The arrays are then sized exactly and
				// filled by a second pass with the same test.
				int matchingRooms = 0;
				for (int k = 0; k < hostData.Length; k++)
				{
					if (!string.IsNullOrEmpty(hostData[k].comment) && hostData[k].comment[0] == 'Y')
					{
						int roomFilterNumber = TheRoomFilterNumberFromMaster(hostData[k].comment);
						if (roomFilterNumber == StaticVariables.filterNumber || StaticVariables.filterNumber == 0)
						{
							matchingRooms++;
						}
					}
				}
				string selectedGuid = (selectedServer >= 0 && hostDataVisible != null && selectedServer < hostDataVisible.Length) ? hostDataVisible[selectedServer].guid : null;
				selectedServer = -1;
				hostDataVisible = new HostData[matchingRooms];
				hostDataVisiblePing = new Ping[matchingRooms];
				hostDataVisiblePingIsDone = new bool[matchingRooms];
				hostDataVisibleFlagsTextures = new Texture[matchingRooms];
				hostDataVisibleShowDarker = new bool[matchingRooms];
				hostDataVisibleFilterNumber = new int[matchingRooms];
				int visibleIndex = 0;
				for (int l = 0; l < hostData.Length; l++)
				{
					string text = hostData[l].comment;
					if (!string.IsNullOrEmpty(text) && text[0] == 'Y')
					{
						int roomFilterNumber = TheRoomFilterNumberFromMaster(text);
						if (roomFilterNumber == StaticVariables.filterNumber || StaticVariables.filterNumber == 0)
						{
							hostDataVisible[visibleIndex] = hostData[l];
							hostDataVisiblePing[visibleIndex] = null;
							hostDataVisiblePingIsDone[visibleIndex] = false;
							string flagCode = string.Empty;
							// Comment characters 1 and 2 hold the flag code; "Flags/" plus the
							// upper-case code is tried first, then the lower-case code, and a
							// missing texture stays null.
							if (text.Length >= 3)
							{
								flagCode = text.Substring(1, 2).Trim().ToUpper();
							}
							if (string.IsNullOrEmpty(flagCode) || flagCode == "  ")
							{
								hostDataVisibleFlagsTextures[visibleIndex] = null;
							}
							else
							{
								Texture texture = ((object)Resources.Load(new StringBuilder("Flags/", 500).Append(flagCode).ToString(), typeof(Texture))) as Texture;
								if (texture == null)
								{
									texture = (((object)Resources.Load(new StringBuilder("Flags/", 500).Append(flagCode.ToLower()).ToString(), typeof(Texture))) as Texture);
								}
								hostDataVisibleFlagsTextures[visibleIndex] = texture;
							}
							// A room whose version differs from this client's, or whose comment is
							// too short to hold one, is marked to be drawn darker.
							if (CheckTheRoomVersionFromMaster(text) != 0)
							{
								hostDataVisibleShowDarker[visibleIndex] = true;
							}
							else
							{
								hostDataVisibleShowDarker[visibleIndex] = false;
							}
							hostDataVisibleFilterNumber[visibleIndex] = roomFilterNumber;
							if (selectedGuid != null && hostData[l].guid == selectedGuid)
							{
								selectedServer = visibleIndex;
							}
							visibleIndex++;
						}
					}
				}
			}
		}
	}

	public virtual int CheckTheCurrentGlobalVersion()
	{
		// Returns 0 when the global version is unknown, not five characters long, or equal to
		// ours. Otherwise it returns 1 when the global version sorts at or after ours and -1 when
		// it sorts before, e.g. "1.2.4" against "1.2.3" gives 1.
		if (string.IsNullOrEmpty(StaticVariables.currentGlobalVersionString) || StaticVariables.currentGlobalVersionString.Length != 5)
		{
			return 0;
		}
		if (StaticVariables.currentGlobalVersionString == StaticVariables.versionString)
		{
			return 0;
		}
		return (string.Compare(StaticVariables.currentGlobalVersionString, StaticVariables.versionString, ignoreCase: true) >= 0) ? 1 : (-1);
	}

	public virtual int CheckTheRoomVersionFromMaster(string comment)
	{
		// Comments shorter than eight characters give -1, the same as an older room. Otherwise
		// characters 3 to 7 are compared with versionString: 0 when equal, 1 when the room's sorts
		// later, -1 when earlier.
		if (comment.Length <= 3)
		{
			return -1;
		}
		if (comment.Length < 8)
		{
			return -1;
		}
		string text = comment.Substring(3, 5);
		if (text == StaticVariables.versionString)
		{
			return 0;
		}
		return (string.Compare(text, StaticVariables.versionString, ignoreCase: true) >= 0) ? 1 : (-1);
	}

	public virtual int TheRoomFilterNumberFromMaster(string comment)
	{
		// Comments too short to carry a filter character count as filter 1.
		if (comment.Length < 10)
		{
			return 1;
		}
		int filterCode = Convert.ToInt32(comment[8]) - 1;
		return (filterCode != 2 && filterCode != 7) ? 1 : 2;
	}

	public virtual void LinkConnection(string link)
	{
		// Only the first link of a session is used; later calls just clear the pending GUID.
		if (StaticVariables.alreadyFromLink)
		{
			roomLinkGUID = string.Empty;
		}
		else
		{
			StaticVariables.alreadyFromLink = true;
			// The first character marks a password ('1' means yes) and the rest is the room GUID,
			// e.g. "1abc" gives a password room with GUID "abc". A link of one character or less
			// is ignored.
			if (!string.IsNullOrEmpty(link) && link.Length > 1)
			{
				menuState = MenuState.PlayerName;
				Application.ExternalCall("ShowDiv", "divLoad", 0);
				roomLinkHasPassword = (link[0] == '1');
				roomLinkGUID = link.Substring(1);
			}
		}
	}

	public virtual void StartGame()
	{
		// If level 2 is not yet streamed in, the loading screen is shown instead of the game
		// scene.
		if (Application.CanStreamedLevelBeLoaded(2))
		{
			StaticVariables.nick = StaticVariables.ValidateNick(StaticVariables.nick, addOnRandom: true);
			// Network messages are held while the scene loads, so none are handled before the
			// gameplay scene exists.
			Network.isMessageQueueRunning = false;
			Application.LoadLevel("GamePlay");
		}
		else
		{
			ShowGameLoadingScreen(message: false);
		}
	}

	public virtual void ListRefresh()
	{
		MasterServer.RequestHostList(StaticVariables.gameTypeName);
		// The selection and scroll are reset at once, but the new rows only appear after the list
		// arrives and the wait period passes.
		selectedServer = -1;
		serverListScrollPosition = 0;
	}

	public virtual void JoinRoom()
	{
		if (!Application.CanStreamedLevelBeLoaded(2))
		{
			ShowGameLoadingScreen(message: true);
			return;
		}
		SavePlayerPrefs();
		errorMessage = string.Empty;
		menuState = MenuState.Connecting;
		Application.ExternalCall("ShowDiv", "divLoad", 0);
		Application.ExternalCall("ShowDiv", "divSaveSpecial", 1);
		if (selectedServer >= 0)
		{
			// A linked room is read from hostData and a picked room from hostDataVisible, matching
			// how selectedServer was set.
			int roomVersionCheck = (roomLinkGUID != string.Empty) ? CheckTheRoomVersionFromMaster(hostData[selectedServer].comment) : CheckTheRoomVersionFromMaster(hostDataVisible[selectedServer].comment);
			if (roomVersionCheck == 0)
			{
				HostData selectedHost = (roomLinkGUID != string.Empty) ? hostData[selectedServer] : hostDataVisible[selectedServer];
				StaticVariables.connectedServerName = selectedHost.gameName;
				StaticVariables.isConnectedServerUsingPassword = selectedHost.passwordProtected;
				StaticVariables.connectedServerGUID = selectedHost.guid;
				// The visit is recorded before connecting, so it is kept even if the connection
				// then fails.
				RecordRoomVisit(selectedHost);
				// The result arrives later through OnConnectedToServer or OnFailedToConnect.
				Network.Connect(selectedHost, enteredPassword);
			}
			else
			{
				roomLinkGUID = string.Empty;
				// A room version at or after ours gets Tr(42), and an older or unreadable one gets
				// Tr(41).
				errorMessage = ((roomVersionCheck >= 0) ? Tr(42) : Tr(41));
				menuState = MenuState.Error;
				Application.ExternalCall("ShowDiv", "divLoad", 0);
			}
		}
	}

	public virtual void CreateRoom()
	{
		if (!Application.CanStreamedLevelBeLoaded(2))
		{
			ShowGameLoadingScreen(message: false);
			return;
		}
		SavePlayerPrefs();
		StaticVariables.connectedServerName = roomName;
		StaticVariables.isConnectedServerUsingPassword = !string.IsNullOrEmpty(roomPassword);
		Network.incomingPassword = roomPassword;
		// roomMaxPlayers is held to at most maxPlayersMax before the server starts.
		if (roomMaxPlayers > StaticVariables.maxPlayersMax)
		{
			roomMaxPlayers = StaticVariables.maxPlayersMax;
		}
		if (roomMaxPlayers < 0)
		{
			roomMaxPlayers = 0;
		}
		int retries = 0;
		// The connection count passed is roomMaxPlayers - 1, and NAT is used when there is no
		// public address. When the socket cannot be made, the port is moved up by one and tried
		// again, at most three extra times.
		while (Network.InitializeServer(roomMaxPlayers - 1, StaticVariables.networkPort, !Network.HavePublicAddress()) == NetworkConnectionError.CreateSocketOrThreadFailure)
		{
			StaticVariables.networkPort++;
			retries++;
			if (retries >= 3)
			{
				break;
			}
		}
		StaticVariables.roomShowOnList = roomShowOnList;
		// The list flag is copied into StaticVariables first, because registration reads it from
		// there.
		StaticVariables.RegisterServerAtMasterServer();
	}

	public virtual void MenuCreateRoom()
	{
		InitRocketLeagueStyles();
		// The 480x340 panel is centred on the screen; the fog, dimming layer, glow and outline are
		// drawn behind it before the form.
		float panelWidth = 480f;
		float panelHeight = 340f;
		float x = (float)Screen.width * 0.5f - panelWidth * 0.5f;
		float y = (float)Screen.height * 0.5f - panelHeight * 0.5f;
		DrawFogBackground(Screen.width, Screen.height);
		GUIStyle dimStyle = new GUIStyle();
		dimStyle.normal.background = CreateSolidTex(4, 4, new Color(0.02f, 0.02f, 0.03f, 0.55f));
		GUI.Box(new Rect(0f, 0f, (float)Screen.width, (float)Screen.height), string.Empty, dimStyle);
		Rect panelRect = new Rect(x, y, panelWidth, panelHeight);
		GUI.DrawTexture(new Rect(x - 10f, y - 10f, panelWidth + 20f, panelHeight + 20f), texGlowCyan);
		GUIStyle panelStyle = new GUIStyle();
		panelStyle.normal.background = CreateSolidTex(4, 4, new Color(0.06f, 0.06f, 0.08f, 0.96f));
		GUI.Box(panelRect, string.Empty, panelStyle);
		GUI.Box(panelRect, string.Empty, styleOutline);
		GUIStyle topBarStyle = new GUIStyle();
		topBarStyle.normal.background = CreateSolidTex(4, 4, new Color(0f, 0.9f, 0.8f, 1f));
		GUI.Box(new Rect(x, y, panelWidth, 3f), string.Empty, topBarStyle);
		GUIStyle titleStyle = new GUIStyle(rlStyleTitle);
		titleStyle.normal.textColor = Color.white;
		titleStyle.alignment = TextAnchor.MiddleCenter;
		GUI.Label(new Rect(x, y, panelWidth, 55f), "<color=#00E5FF><b>" + Tr(34).ToUpper() + "</b></color>", titleStyle);
		GUI.Box(new Rect(x + 20f, y + 55f, panelWidth - 40f, 1f), string.Empty, styleOutline);
		GUILayout.BeginArea(new Rect(x + 35f, y + 75f, panelWidth - 70f, panelHeight - 145f));
		GUILayout.Label("<b>" + Tr(45).ToUpper() + "</b>", _rowLabelStyle, new GUILayoutOption[1]
		{
			GUILayout.Height(20f)
		});
		GUILayout.Space(3f);
		RLDrawInputWithBorder(delegate
		{
			roomName = GUILayout.TextField(roomName, StaticVariables.maxLengthRoomName, styleInputPremium, new GUILayoutOption[1]
			{
				GUILayout.Height(34f)
			});
		});
		GUILayout.Space(12f);
		GUILayout.Label("<b>" + Tr(46).ToUpper() + "</b>", _rowLabelStyle, new GUILayoutOption[1]
		{
			GUILayout.Height(20f)
		});
		GUILayout.Space(3f);
		RLDrawInputWithBorder(delegate
		{
			roomPassword = GUILayout.TextField(roomPassword, StaticVariables.maxLengthPassword, styleInputPremium, new GUILayoutOption[1]
			{
				GUILayout.Height(34f)
			});
		});
		GUILayout.Space(12f);
		// The room is always listed; this screen offers no choice for it.
		roomShowOnList = true;
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		GUILayout.Label("<b>" + Tr(48).ToUpper() + "</b>", _rowLabelStyle, new GUILayoutOption[1]
		{
			GUILayout.Height(34f)
		});
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal(new GUILayoutOption[1]
		{
			GUILayout.Width(180f)
		});
		if (GUILayout.Button("◄", styleBtnSecondary, new GUILayoutOption[2]
		{
			GUILayout.Width(40f),
			GUILayout.Height(34f)
		}))
		{
			// The ◄ and ► buttons change the size by two at a time, held between 2 and
			// maxPlayersMax.
			roomMaxPlayers -= 2;
			if (roomMaxPlayers < 2)
			{
				roomMaxPlayers = 2;
			}
		}
		GUILayout.Space(4f);
		GUILayout.BeginVertical(new GUILayoutOption[2]
		{
			GUILayout.Width(90f),
			GUILayout.Height(34f)
		});
		Rect countRect = GUILayoutUtility.GetRect(90f, 34f);
		GUI.Box(countRect, string.Empty, styleInputPremium);
		GUIStyle countStyle = new GUIStyle(rlStyleValueText);
		countStyle.normal.textColor = new Color(0f, 0.9f, 0.8f, 1f);
		GUI.Label(countRect, "<b>" + roomMaxPlayers + "</b>", countStyle);
		GUILayout.EndVertical();
		GUILayout.Space(4f);
		if (GUILayout.Button("►", styleBtnSecondary, new GUILayoutOption[2]
		{
			GUILayout.Width(40f),
			GUILayout.Height(34f)
		}))
		{
			roomMaxPlayers += 2;
			if (roomMaxPlayers > StaticVariables.maxPlayersMax)
			{
				roomMaxPlayers = StaticVariables.maxPlayersMax;
			}
		}
		GUILayout.EndHorizontal();
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
		GUI.Box(new Rect(x, y + panelHeight - 65f, panelWidth, 1f), string.Empty, styleOutline);
		GUILayout.BeginArea(new Rect(x + 35f, y + panelHeight - 55f, panelWidth - 70f, 45f));
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		if (GUILayout.Button(Tr(111).ToUpper(), styleBtnSecondary, new GUILayoutOption[2]
		{
			GUILayout.Width(150f),
			GUILayout.Height(40f)
		}))
		{
			menuState = MenuState.ServerList;
			Application.ExternalCall("ShowDiv", "divLoad", 1);
			SavePlayerPrefs();
		}
		GUILayout.FlexibleSpace();
		// With an empty room name the button is drawn at 35% opacity and a click does nothing.
		bool hasRoomName = !string.IsNullOrEmpty(roomName);
		if (!hasRoomName)
		{
			GUI.color = new Color(1f, 1f, 1f, 0.35f);
		}
		if (GUILayout.Button("<color=#00E5FF>" + Tr(114).ToUpper() + " ▶</color>", styleBtnPrimary, new GUILayoutOption[2]
		{
			GUILayout.Width(180f),
			GUILayout.Height(40f)
		}) && hasRoomName)
		{
			CreateRoom();
			SavePlayerPrefs();
		}
		// GUI.color is reset here so the dimming does not carry over to the controls drawn after
		// this form.
		GUI.color = Color.white;
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}
}
