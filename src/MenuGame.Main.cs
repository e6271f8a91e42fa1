/*
 * Draws and drives the in-match menu each frame. Update handles per-frame services and keyboard
 * shortcuts that flip boolean popup flags. OnGUI reads those flags and draws the main menu or the
 * disconnected screen, depending on menuState. MenuMain lays out a modal centred on the screen and
 * sized to it. It draws the title, player lists, admin and action buttons, a bottom button row and
 * chat, then draws popups, the tooltip, and the mods, options and shop windows last so they sit on
 * top. Styles, textures and layout option arrays are kept in fields, built on first use and reused
 * on later frames.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class MenuGame : MonoBehaviour
{
    public GUISkin skin;
    [NonSerialized]
    public MenuGameState menuState;
    [NonSerialized]
    public int prevLanguageIndex;
    private float baseMenuWidth = 900f;
    private float baseMenuHeight = 540f;
    /// <summary>
    /// A value of -1 means no drag is in progress. OnEnable resets it so a drag cannot carry over
    /// into a reopened menu.
    /// </summary>
    private int dragIndex = -1;
    private Vector2 redListScroll;
    private Vector2 blueListScroll;
    private Vector2 specListScroll;
    private Vector2 stadiumsScroll;
    private Vector2 ballsScroll;
    private string tooltip;
    private string chatInput = "";
    private string chatTextArea = "";
    [NonSerialized]
    public Vector2 chatScroll;
    private float sensitivity;
    private bool isInvertMouseY;
    private bool isSoundOn = true;
    private bool isAmbientOn = true;
    private bool isPlayerNamesOn = true;
    private string teamShirtsCode = "";
    private bool is30FPSOn;
    private int aaLevelOption;
    private int curveModeOption;
    private int scoreLimit;
    private int timeLimit;
    [NonSerialized]
    public int pickedStadium;
    private int pickedStadiumMenu;
    [NonSerialized]
    public int pickedBall;
    private int pickedBallMenu;
    [NonSerialized]
    public int chatScrollMax;
    private string roomLink = "";
    /// <summary>
    /// Starts at 1 and is set back to 1 by OnEnable. It is read by the focus handling that OnGUI
    /// runs before input.
    /// </summary>
    private int setMessageFieldFocus = 1;
    private int messageFieldPos;
    private int messageFieldSelectPos;
    private bool leaveConfirmation;
    private bool linkCopy;
    private bool options;
    private bool playerOptions;
    /// <summary>
    /// A value of -1 means no player is picked for the player options popup.
    /// </summary>
    private int playerOptionsIndex = -1;
    [NonSerialized]
    public bool help;
    private bool changeStadium;
    private bool changeBall;
    [NonSerialized]
    public bool saveReplayConfirmation;
    [NonSerialized]
    public bool saveReplayDialog;
    private bool isReplayRecording;
    private string randomStadiumResult;
    private string randomBallResult;
    private string randomFifaTeamResult;
    private bool showRandomizerWindow;
    private bool showMatchSettingsWindow;
    private bool showWorldCupRandomizerWindow;
    private float playSessionTime;
    private int matchTimeSetting;
    private string matchTimeGeneratedAt;
    private int maxGoalSetting;
    private string maxGoalGeneratedAt;
    private MatchSettingType lastGeneratedSetting;
    public bool ultraQualityMode;
    public int windowScale;
    public bool betterGameplay;
    public bool isMarked;
    public bool antiLagWindow;
    private Vector2 optionScroll;
    public bool lowQualityMode;
    public bool isFullscreen;
    public bool turboBallSet;
    public bool turboBallInitialized;
    private static readonly ExternalLink[] externalLinks;
    private int helpTab;
    private Vector2 helpScroll;
    private GUIStyle headerStyle;
    private GUIStyle sectionStyle;
    private GUIStyle buttonStyle;
    private GUIStyle toggleStyle;
    private string copyInfo = "";
    private string stadiumNameInput = "";
    private string stadiumChangeMessage = "";
    private string currentStadiumName = "Classic";
    public float volume;
    /// <summary>
    /// Option arrays shared by layout calls. The heights actually set are 28 px, 28 by 28 px and
    /// 180 px, whatever the numbers in the field names say.
    /// </summary>
    private readonly GUILayoutOption[] _emptyOptions = new GUILayoutOption[0];
    private readonly GUILayoutOption[] _expandHeightOption = new GUILayoutOption[] { GUILayout.ExpandHeight(true) };
    private readonly GUILayoutOption[] _height25Option = new GUILayoutOption[] { GUILayout.Height(28f) };
    private readonly GUILayoutOption[] _height25Width24Option = new GUILayoutOption[] { GUILayout.Height(28f), GUILayout.Width(28f) };
    private readonly GUILayoutOption[] _height160Option = new GUILayoutOption[] { GUILayout.Height(180f) };
    private GUIStyle _whiteLabelStyle;
    private GUIStyle _redLabelStyle;
    private GUIStyle _specLabelStyle;
    private GUIStyle _blueLabelStyle;
    private GUIStyle _clockStyle;
    private GUI.WindowFunction _drawRandomizerWindowFunc;
    private GUI.WindowFunction _drawWorldCupRandomizerWindowFunc;
    private GUI.WindowFunction _drawMatchSettingsWindowFunc;
    private GUIContent _closeIconContent;
    private GUIContent _redListContent;
    private GUIContent _specListContent;
    private GUIContent _blueListContent;
    private float _lastTimeUpdate;
    private string _cachedGameTimeText;
    private string _cachedSystemTimeText;
    [NonSerialized]
    public bool showHGJokesWindow;
    private string currentHGJoke = "Kliknij poniżej, aby wylosować żart!";
    private GUIContent _shirtCodeTooltip;
    private GUIContent _aaTooltip;
    private GUIContent _lowQualityTooltip;
    private GUIContent _ultraQualityTooltip;
    private GUIContent _gameplayTooltip;
    private GUIContent _fullscreenTooltip;
    private GUIContent _volumeLabel;
    private GUILayoutOption[] _shirtCodeFieldOptions;
    private GUILayoutOption[] _wwwButtonOptions;
    private GUILayoutOption[] _selectionGridOptions;
    private GUILayoutOption[] _toggleOptions;
    private GUILayoutOption[] _volumeLabelOptions;
    private GUILayoutOption[] _volumeSliderOptions;
    private GUILayoutOption[] _volumePercentOptions;
    private GUILayoutOption[] _actionButtonOptions;
    private GUIStyle _tooltipStyle;
    private GUIContent _tooltipContent;
    private GUILayoutOption[] _jokesButtonOptions;
    private GUILayoutOption[] _chatScrollViewOptions;
    private GUILayoutOption[] _copyButtonOptions;
    private GUILayoutOption[] _clearButtonOptions;
    private GUIStyle _placeholderStyle;
    private GUIStyle _charCounterStyle;
    public float gameSpeed;
    private GUIContent _playerNamesTooltip;
    private bool optionsLoaded;
    private Dictionary<string, List<string>> teamsByContinent;
    private List<string> allTeamNamesMasterList;
    private string selectedContinentKey;
    private GUILayoutOption[] continentButtonOptions;
    private GUILayoutOption[] actionButtonOptions;
    private bool worldCupDataInitialized;
    private MessageFocusState _messageFocusState;
    private Rect topBarRect;
    private Rect bottomBarRect;
    private int cachedScreenWidth;
    private int cachedScreenHeight;
    public bool modsEnabled;
    private bool showModsWindow;
    /// <summary>
    /// The initial 500 by 540 size is smaller than the mods window target. MenuMain therefore
    /// replaces it with a centred, screen-clamped rect the first time the window opens.
    /// </summary>
    private Rect modsWindowRect = new Rect(260f, 50f, 500f, 540f);
    private int selectedMenuIndex;
    private bool isInitialized;
    private string turboBallSpeedString;
    private static readonly string[] CachedBallDescriptions;
    private static readonly string[] CachedHGJokes;
    private GUIStyle cachedChangeBallBgStyle;
    private GUIStyle cachedChangeBallTitleStyle;
    private GUIStyle cachedChangeBallSubStyle;
    private GUIStyle cachedChangeBallSelectedBoxStyle;
    private GUIStyle cachedChangeBallNameLeftStyle;
    private GUIStyle cachedChangeBallDescStyle;
    private Texture2D cachedChangeBallBgTex;
    private Texture2D cachedChangeBallSelectedTex;
    private static Texture2D cachedStadBgTex;
    private static Texture2D cachedStadSelectTex;
    private static GUIStyle cachedStadBoxStyle;
    private static GUIStyle cachedStadTitleStyle;
    private static GUIStyle cachedStadSubStyle;
    private static GUIStyle cachedStadSelectBoxStyle;
    private static GUIStyle cachedStadNameStyle;
    private static GUIStyle cachedStadDescStyle;
    private static GUIStyle cachedStadSpecStyle;
    private static readonly int[] stadiumOrder;
    private static readonly string[] stadiumDescs;
    private static readonly string[] stadiumSpecs;
    private static Texture2D cachedMainBgTex;
    [NonSerialized]
    public float modWindStrength;
    [NonSerialized]
    public float modWindDirection;
    [NonSerialized]
    private GUIStyle _modsBtnPlus;
    [NonSerialized]
    private GUIStyle _modsBtnMinus;
    [NonSerialized]
    private bool _modsStylesReady;
    private static bool pgStylesInit;
    private static GUIStyle pgStyleModal;
    private static GUIStyle pgStylePanel;
    private static GUIStyle pgStyleHeader;
    private static GUIStyle pgStyleOutline;
    private static GUIStyle pgBtnPrimary;
    private static GUIStyle pgBtnSecondary;
    private static GUIStyle pgBtnDanger;
    private static GUIStyle pgBtnTabActive;
    private static GUIStyle pgBtnTabInactive;
    private static GUIStyle pgToggleOn;
    private static GUIStyle pgToggleOff;
    private static Texture2D pgTexGlow;
    [NonSerialized]
    private Texture2D menuDimTex;
    [NonSerialized]
    private bool fogWasForcedOff;
    [NonSerialized]
    private bool stadiumDistanceFogOn;
    [NonSerialized]
    public Vector2 ballScroll;
    [NonSerialized]
    public Vector2 stadiumScroll;
    /// <summary>
    /// Together with the row count, this gives a list area six rows of 54 px each, 324 px tall.
    /// </summary>
    private const float SELECTOR_ROW_HEIGHT = 54f;
    private const int SELECTOR_VISIBLE_ROWS = 6;
    private static Texture2D pgTexDimmer;
    [NonSerialized]
    private bool showHeadAdminWindow;
    [NonSerialized]
    private Vector2 headAdminScroll;
    [NonSerialized]
    private Dictionary<string, Texture2D> steamAvatarTextures;
    [NonSerialized]
    private bool showPlayerProfile;
    private bool showBannerStyleWindow;
    private Texture2D shirtPreviewTexture1;
    private Texture2D shirtPreviewTexture2;
    private string shirtPreviewRequestedCode;
    private bool shirtPreviewLoading;
    private bool shirtPreviewWindowOpen;
    private bool savedShirtsWindowOpen;
    private Vector2 savedShirtsScroll;
    /// <summary>
    /// Loaded from PlayerPrefs on the first OnGUI and clamped to 0.25 to 1. The flag below keeps it
    /// from being read again.
    /// </summary>
    private float menuTransparency;
    private bool menuTransparencyLoaded;
    private bool randomShirtSearchActive;
    private string randomShirtSearchStatus = string.Empty;
    private int ballCategory;
    private Dictionary<int, Texture2D> generatedBallPreviewCache;
    private string ballPreviewStatus = "";
    private bool autoRecordReplays;
    private Team cachedLosingTeam = Team.None;
    private GUIStyle mainTitleStyle;
    private GUIStyle bottomMenuButtonStyle;
    private GUIStyle playerListHeaderStyle;
    private GUIStyle playerListCountStyle;
    private GUIStyle playerListEmptyStyle;
    private GUIStyle playerListBadgeStyle;
    private GUIStyle adminControlsButtonStyle;
    private GUIStyle mainActionButtonStyle;
    private GUIStyle topBarExitStyle;
    private GUIStyle chatHistoryStyle;
    private GUIStyle playerPingStyle;
    private GUIStyle pingInfoStyle;
    private List<int> playerListIndexBuffer = new List<int>();
    /// <summary>
    /// Holds a default only until the first MenuMain, which overwrites it every draw with the real
    /// modal width.
    /// </summary>
    private float _mainWindowWidth = 1240f;
    private Rect chatWindowRect;
    private float chatFontScale = 1f;
    private float chatBaseFontSize = 12f;
    private bool chatDragging;
    private Vector2 chatDragOffset = Vector2.zero;
    /// <summary>
    /// A value of -1 means no chat corner is being resized.
    /// </summary>
    private int chatResizeCorner = -1;
    private Rect chatRectSnapshot;
    private Vector2 chatResizeStartMouse = Vector2.zero;
    private GUIStyle _chatTitleStyle;
    private bool showShopWindow;
    private Rect shopWindowRect;
    private Rect _antiLagWindowRect;
    private Rect _matchSettingsWindowRect;
    private Rect _randomizerWindowRect;
    private Rect _hgJokesWindowRect;
    private Rect _worldCupWindowRect;
    private bool _draggingWindow;
    private Vector2 _dragOffset;
    /// <summary>
    /// A zero-sized rect is the signal to centre the window on its first draw. After that, the rect
    /// returned by GUI.Window is kept, so a dragged window stays where it was left.
    /// </summary>
    private Rect _optionsWindowRect;
    private Rect _playerOptionsWindowRect;
    private Rect _linkCopyWindowRect;
    private Rect _helpWindowRect;
    private Rect _savedShirtsWindowRect;
    private Rect _shirtPreviewWindowRect;
    private Rect _selectorWindowRect;
    private Rect _centeredModalWindowRect;

    /// <summary>
    /// Runs whenever the component is enabled. It clears drag state, requests chat field focus,
    /// resets the caret and selection to 0 and closes every popup, so the menu always opens clean.
    /// </summary>
    public virtual void OnEnable()
    {
        dragIndex = -1;
        // Unity clamps scroll positions to the content size, so an infinite y pins the chat view
        // to its newest line.
        chatScroll = new Vector2(0f, float.PositiveInfinity);
        setMessageFieldFocus = 1;
        messageFieldPos = messageFieldSelectPos = 0;
        CloseAllPopups();
    }

    public virtual void Update()
    {
        // Per-frame services run before the shortcut checks, so popup flags toggled below take
        // effect on this frame's OnGUI.
        ApplyDistanceFogOnHills();
        UpdateSessionTime();
        if (menuState == MenuGameState.Main) DragService();
        UpdateChatScroll();
        CheckPlayerOptions();
        // Mirrors the replay recorder's state once per frame so GUI code can read a plain field.
        isReplayRecording = ReplayManager.instance.isRecording;
        InitializeTurboBall();
        HandleEscapeOrTab();
        // Letter shortcuts are skipped while a message is being typed in the chat field.
        bool typingMessage = !string.IsNullOrEmpty(chatInput);

        if (!typingMessage && Input.GetKeyDown(KeyCode.O))
        {
            // Closing only clears the flag. Opening goes through OpenOptionsWindow instead of
            // setting the flag directly.
            if (options) options = false;
            else OpenOptionsWindow();
        }
        if (!typingMessage && Input.GetKeyDown(KeyCode.H))
        {
            // Each of these shortcuts closes the shop before toggling its own popup, so the shop
            // never stays open under another popup.
            showShopWindow = false;
            help = !help;
        }
        if (!typingMessage && Input.GetKeyDown(KeyCode.A))
        {
            showShopWindow = false;
            antiLagWindow = !antiLagWindow;
        }
        if (!typingMessage && Input.GetKeyDown(KeyCode.S))
        {
            showShopWindow = false;
            changeStadium = !changeStadium;
        }
        if (!typingMessage && Input.GetKeyDown(KeyCode.B))
        {
            showShopWindow = false;
            changeBall = !changeBall;
        }
        if (Input.GetKeyDown(KeyCode.F11))
        {
            // The new state comes from Screen.fullScreen, not the field, so the toggle follows the
            // real window state even if fullscreen was changed elsewhere. It is stored as 1 or 0.
            isFullscreen = !Screen.fullScreen;
            ToggleFullscreen(isFullscreen);
            PlayerPrefs.SetInt("isFullscreen", isFullscreen ? 1 : 0);
        }
        if (Input.GetKeyDown(KeyCode.M))
        {
            GameManager manager = GameManager.instance;
            // The M key is ignored while the game chat is open, so typing the letter does not
            // toggle the mods window. Without a GameManager it always toggles.
            if (manager == null || !manager.isGameChatOpened) showModsWindow = !showModsWindow;
        }
    }

    /// <summary>
    /// Saves GUI.tooltip and restores it at both exits. This keeps the value set by this menu's
    /// controls from leaking into other OnGUI callers.
    /// </summary>
    public virtual void OnGUI()
    {
        string savedTooltip = GUI.tooltip;
        GUI.skin = this.skin;

        if (!menuTransparencyLoaded)
        {
            // A missing key gives 1.0, fully opaque. A stored 0.1 becomes 0.25, so the menu can
            // never be faded out completely.
            menuTransparency = Mathf.Clamp(PlayerPrefs.GetFloat("menuTransparency", 1.0f), 0.25f, 1.0f);
            menuTransparencyLoaded = true;
        }

        GameManager gm = GameManager.instance;
        // Fog and backgrounds are handled before the first-help check, so they still apply while
        // the first help screen hides the menu.
        DisableStadiumFog3D();
        DrawBackgrounds(gm);
        
        // Nie rysuj menu gry jeśli wyświetlany jest pierwszy ekran pomocy
        if (gm != null && gm.showFirstHelp) { GUI.tooltip = savedTooltip; return; }
        
        // Focus is settled before input is handled. Input handling needs a GameManager, so it is
        // skipped without one.
        HandleFocus();
        if (gm != null) HandleInput(gm);
        
        // The dim overlay is drawn before the alpha change below, so menuTransparency never fades
        // it.
        if (menuState == MenuGameState.Main || menuState == MenuGameState.Disconnected) DrawMenuDimOverlay();
        Color savedGUIColor = GUI.color;
        // Scales only alpha. With a current alpha of 1 and menuTransparency 0.6, everything drawn
        // by MenuMain or MenuDisconnected gets alpha 0.6.
        GUI.color = new Color(savedGUIColor.r, savedGUIColor.g, savedGUIColor.b, savedGUIColor.a * menuTransparency);
        if (menuState == MenuGameState.Main) MenuMain();
        else if (menuState == MenuGameState.Disconnected) MenuDisconnected();
        // Colour is restored before returning, so later GUI code is not faded.
        GUI.color = savedGUIColor;
        GUI.tooltip = savedTooltip;
    }

    /// <summary>
    /// Builds the whole main menu for one OnGUI pass. Order matters: the base panel and lists come
    /// first, then chat, then popups and windows, so that later draws cover earlier ones.
    /// </summary>
    public virtual void MenuMain()
    {
        // InitializeOnce runs only while isInitialized is false. The style and content setup below
        // is called on every draw.
        if (!isInitialized) InitializeOnce();
        InitializeStyles();
        InitializeContent();
        // The modal is capped at 1480 by 880 and keeps a 20 px margin to the screen edge. On 1920
        // by 1080 it is 1480 by 880 at (220, 100). On 1280 by 720 it is 1240 by 680 at (20, 20).
        float modalWidth = Mathf.Min(1480f, Screen.width - 40f);
        float modalHeight = Mathf.Min(880f, Screen.height - 40f);
        float windowX = Screen.width * 0.5f - modalWidth * 0.5f;
        float windowY = Screen.height * 0.5f - modalHeight * 0.5f;
        Rect mainWindowRect = new Rect(windowX, windowY, modalWidth, modalHeight);
        _mainWindowWidth = mainWindowRect.width;

        // The chat column starts 308 px from the left edge and ends 204 px before the right edge,
        // leaving 190 px plus a 14 px gap. For a 1480 px modal, chatWidth is 1480 - 204 - 308 =
        // 968.
        float chatX = mainWindowRect.x + 308f;
        float chatWidth = mainWindowRect.xMax - 190f - 14f - chatX;

        float alpha = Mathf.Clamp(menuTransparency, 0.25f, 1f);
        // Large popups disable every control drawn after this point. Small popups leave the main
        // menu usable behind them.
        bool smallPopupOpen = antiLagWindow || showWorldCupRandomizerWindow || showHGJokesWindow || showMatchSettingsWindow || showRandomizerWindow;
        bool largePopupOpen = leaveConfirmation || linkCopy || options || playerOptions || help || changeStadium || changeBall || saveReplayConfirmation || saveReplayDialog || showPlayerProfile || showBannerStyleWindow;
        bool anyModalOpen = largePopupOpen || smallPopupOpen;
        GUI.enabled = !largePopupOpen;

        // The texture is static, so it is created once and shared by all instances.
        if (cachedMainBgTex == null) cachedMainBgTex = MakeTex(2, 2, new Color(0.08f, 0.08f, 0.10f, 0.97f));
        Color mainBg = GUI.color;
        GUI.color = new Color(0.2f, 0.6f, 1f, 0.85f * alpha);
        // A blue box 3 px larger on each side is drawn first, and the dark background covers all
        // of it but a 3 px frame.
        GUI.Box(new Rect(mainWindowRect.x - 3f, mainWindowRect.y - 3f, mainWindowRect.width + 6f, mainWindowRect.height + 6f), GUIContent.none);
        GUI.color = new Color(1f, 1f, 1f, alpha);
        GUI.DrawTexture(mainWindowRect, cachedMainBgTex, ScaleMode.StretchToFill);
        GUI.color = mainBg;

        if (mainTitleStyle == null)
        {
            mainTitleStyle = new GUIStyle(_whiteLabelStyle);
            mainTitleStyle.fontSize = 18;
            mainTitleStyle.fontStyle = FontStyle.Bold;
            mainTitleStyle.alignment = TextAnchor.MiddleLeft;
            mainTitleStyle.padding = new RectOffset(8, 8, 4, 4);
        }
        GUIStyle titleStyle = mainTitleStyle;
        Color savedGUIColor = GUI.color;
        // The title and top bar are drawn at full alpha, overriding the faded alpha set by OnGUI,
        // so they stay readable at any transparency.
        GUI.color = new Color(savedGUIColor.r, savedGUIColor.g, savedGUIColor.b, 1.0f);
        GUI.Label(new Rect(mainWindowRect.x + 15f, mainWindowRect.y + 3f, mainWindowRect.width - 300f, 32f), "🎮  " + GetSafeTranslationString(28, "Serwer") + ": " + StaticVariables.connectedServerName, titleStyle);
        DrawTopBar(mainWindowRect);
        GUI.color = savedGUIColor;

        DrawPlayerListsAndHeaders(mainWindowRect);
        DrawAdminControls(mainWindowRect);
        DrawMainActionButtons(mainWindowRect);
        DrawMiscWindows(mainWindowRect);
        DrawClockAndTimers();

        const float bottomRowHeight = 48f;
        // The bottom row is 48 px tall and sits 6 px above the modal's bottom edge. With an 880 px
        // modal, it starts at y + 826.
        float bottomRowY = mainWindowRect.y + mainWindowRect.height - bottomRowHeight - 6f;
        Rect bottomMenuRect = new Rect(mainWindowRect.x + 10f, bottomRowY, mainWindowRect.width - 20f, bottomRowHeight);
        Color bgOld = GUI.color;
        GUI.color = new Color(0.05f, 0.10f, 0.20f, 0.90f * alpha);
        GUI.DrawTexture(bottomMenuRect, Texture2D.whiteTexture, ScaleMode.StretchToFill);
        GUI.color = bgOld;

        if (bottomMenuButtonStyle == null)
        {
            bottomMenuButtonStyle = new GUIStyle(GUI.skin.button);
            bottomMenuButtonStyle.fontSize = 12;
            bottomMenuButtonStyle.fontStyle = FontStyle.Bold;
            bottomMenuButtonStyle.alignment = TextAnchor.MiddleCenter;
            bottomMenuButtonStyle.richText = true;
            bottomMenuButtonStyle.normal.textColor = Color.white;
            bottomMenuButtonStyle.hover.textColor = new Color(0.4f, 0.8f, 1f);
        }
        GUIStyle bottomMenuStyle = bottomMenuButtonStyle;
        Color savedBackgroundColor = GUI.backgroundColor;

        // Przyciski modyfikacji i opcji graficznych — lewa strona ekranu
        GUI.backgroundColor = new Color(0.65f, 0.35f, 0.15f, 1f);
        // These two buttons are placed at fixed offsets from the modal's top, not from its bottom.
        // Each one closes the shop before opening its window.
        if (GUI.Button(new Rect(mainWindowRect.x + 14f, mainWindowRect.y + 700f, 275f, 34f), "Modyfikacje rozgrywki", bottomMenuStyle))
        {
            showShopWindow = false;
            showModsWindow = true;
        }
        GUI.backgroundColor = new Color(0.18f, 0.32f, 0.48f, 1f);
        if (GUI.Button(new Rect(mainWindowRect.x + 14f, mainWindowRect.y + 740f, 275f, 34f), "Wzór banerów nicków", bottomMenuStyle))
        {
            showShopWindow = false;
            showBannerStyleWindow = true;
        }
        GUI.backgroundColor = savedBackgroundColor;

        // The area is inset 5 px left and right and 8 px from the top. The five buttons expand to
        // share the width equally.
        GUILayout.BeginArea(new Rect(bottomMenuRect.x + 5f, bottomMenuRect.y + 8f, bottomMenuRect.width - 10f, bottomMenuRect.height - 10f));
        GUILayout.BeginHorizontal();
        GUI.backgroundColor = new Color(0.15f, 0.35f, 0.65f, 1.0f);
        // Each button here closes the shop and raises one of the small popup flags, so the main
        // menu stays usable while the popup is open.
        if (GUILayout.Button("HG Jokes", bottomMenuStyle, GUILayout.Height(34), GUILayout.ExpandWidth(true)))
        {
            showShopWindow = false;
            showHGJokesWindow = true;
        }
        GUILayout.Space(6f);
        GUI.backgroundColor = new Color(0.2f, 0.5f, 0.3f, 1.0f);
        if (GUILayout.Button("World Cup", bottomMenuStyle, GUILayout.Height(34), GUILayout.ExpandWidth(true)))
        {
            showShopWindow = false;
            showWorldCupRandomizerWindow = true;
        }
        GUILayout.Space(6f);
        GUI.backgroundColor = new Color(0.4f, 0.4f, 0.6f, 1.0f);
        if (GUILayout.Button("Losuj", bottomMenuStyle, GUILayout.Height(34), GUILayout.ExpandWidth(true)))
        {
            showShopWindow = false;
            showRandomizerWindow = true;
        }
        GUILayout.Space(6f);
        GUI.backgroundColor = new Color(0.6f, 0.3f, 0.3f, 1.0f);
        if (GUILayout.Button("AntiLag", bottomMenuStyle, GUILayout.Height(34), GUILayout.ExpandWidth(true)))
        {
            showShopWindow = false;
            antiLagWindow = true;
        }
        GUILayout.Space(6f);
        GUI.backgroundColor = new Color(0.35f, 0.35f, 0.35f, 1.0f);
        if (GUILayout.Button("Losowanie Meczu", bottomMenuStyle, GUILayout.Height(34), GUILayout.ExpandWidth(true)))
        {
            showShopWindow = false;
            showMatchSettingsWindow = true;
        }
        GUI.backgroundColor = Color.white;
        GUILayout.EndHorizontal();
        GUILayout.EndArea();

        // Chat is drawn only when no large popup is open. Its height is the modal height minus
        // 432, but at least 180, so an 880 px modal gives 448 px.
        if (!largePopupOpen)
        {
            float chatHeight = Mathf.Max(180f, mainWindowRect.height - 432f);
            Chat(new Rect(chatX, mainWindowRect.y + 372f, Mathf.Max(420f, chatWidth), chatHeight), new Rect(chatX, mainWindowRect.y + 30f, chatWidth, mainWindowRect.height - 60f));
        }

        if (anyModalOpen)
        {
            // Popup controls need input, so GUI.enabled is turned back on before DrawPopups, even
            // when a large popup disabled the main menu.
            GUI.enabled = true;
            DrawPopups();
        }

        if (GUI.enabled && !largePopupOpen)
        {
            // GUI.tooltip holds a reliable value only during Repaint, so the field is updated only
            // then.
            if (Event.current.type.Equals(EventType.Repaint)) tooltip = GUI.tooltip;
            if (menuState == MenuGameState.Main) DragService();
            DragServiceGUI();
        }

        // Tooltipy rysowane po popupach, bez zależności od GUI.enabled
        if (!largePopupOpen && !string.IsNullOrEmpty(GUI.tooltip))
        {
            _tooltipContent.text = GUI.tooltip;
            // The box is 220 px wide, and its height comes from CalcHeight at that width, so long
            // tooltips wrap rather than clip. It is offset 15 px right and 10 px down from the
            // cursor.
            float tooltipHeight = _tooltipStyle.CalcHeight(_tooltipContent, 220f);
            GUI.Box(new Rect(Event.current.mousePosition.x + 15f, Event.current.mousePosition.y + 10f, 220f, tooltipHeight), _tooltipContent, _tooltipStyle);
        }

        if (showModsWindow)
        {
            // The shop is forced shut on every frame the mods window is open, so the two never
            // show together.
            showShopWindow = false;
            const float modsWindowWidth = 600f;
            const float modsWindowHeight = 740f;
            const float modsWindowMargin = 20f;
            float modsVisibleWidth = Mathf.Min(modsWindowWidth, Screen.width - modsWindowMargin);
            float modsVisibleHeight = Mathf.Min(modsWindowHeight, Screen.height - modsWindowMargin);
            // The window is re-centred only when it is smaller than the target size. On a 1280 by
            // 720 screen, the target is 600 by 700 at (340, 10). A rect already at least that size
            // keeps its position.
            if (modsWindowRect.width < modsVisibleWidth || modsWindowRect.height < modsVisibleHeight) modsWindowRect = new Rect(Screen.width * 0.5f - modsVisibleWidth * 0.5f, Screen.height * 0.5f - modsVisibleHeight * 0.5f, modsVisibleWidth, modsVisibleHeight);
            // A modal window blocks input to the other windows while it is open.
            modsWindowRect = GUI.ModalWindow(1234, modsWindowRect, ModsWindow, "");
        }

        // Okno Opcji z premium ciemnym dimem
        if (options)
        {
            InitPremiumGameStyles();
            // The shirt preview replaces the options window entirely. The saved-shirts window does
            // the same but without the dimmer.
            if (shirtPreviewWindowOpen) { DrawPremiumDimmer(); DrawShirtPreviewWindow(); }
            else if (savedShirtsWindowOpen) { DrawSavedShirtsWindow(); }
            else
            {
                DrawPremiumDimmer();
                const float optionsWindowWidth = 520f, optionsWindowHeight = 620f;
                Rect rawOptionsRect = _optionsWindowRect;
                // On first open the window is centred. On 1920 by 1080 it is 520 by 620 at (700,
                // 230).
                if (rawOptionsRect.width <= 0f || rawOptionsRect.height <= 0f) rawOptionsRect = new Rect((Screen.width - optionsWindowWidth) * 0.5f, (Screen.height - optionsWindowHeight) * 0.5f, optionsWindowWidth, optionsWindowHeight);
                _optionsWindowRect = GUI.Window(9529, rawOptionsRect, OptionsWindowContents, "");
            }
        }

        // Okno Sklep Rang z premium ciemnym dimem
        if (showShopWindow)
        {
            InitPremiumGameStyles();
            DrawPremiumDimmer();
            const float shopWindowWidth = 500f, shopWindowHeight = 350f;
            Rect rawShopRect = shopWindowRect;
            // Follows the same pattern as the options window. The first open centres a 500 by 350
            // window, and later frames keep the dragged rect returned by GUI.Window.
            if (rawShopRect.width <= 0f || rawShopRect.height <= 0f) rawShopRect = new Rect((Screen.width - shopWindowWidth) * 0.5f, (Screen.height - shopWindowHeight) * 0.5f, shopWindowWidth, shopWindowHeight);
            shopWindowRect = GUI.Window(1002, rawShopRect, ShopWindowContents, "");
        }
    }
}
