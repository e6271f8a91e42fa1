/*
 * Sets up one scene-wide statistics component. Awake makes the first instance the shared
 * StatsManager.instance and builds every collection and starting value the rest of the class
 * reads. It then loads stored career, personal and history data into those collections in a fixed
 * order. Start, which Unity runs only after every Awake in the scene, pulls the red and blue team
 * textures from GameManager and caches them. Nearly every field is kept out of Unity
 * serialization, so state comes from field initializers and Awake rather than a saved scene; skin
 * is the only field the Inspector can set.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public partial class StatsManager : MonoBehaviour {
	/// <summary>
	/// The only field here without a NonSerialized mark or a static, const or private modifier, so
	/// it is the only value that can be assigned in the Inspector and saved with the scene.
	/// </summary>
	public GUISkin skin;
	[System.NonSerialized]
	public static StatsManager instance;
	[System.NonSerialized]
	public UnityScript.Lang.Array statPlayers;
	[System.NonSerialized]
	public int[] ballKickPlayerIndexes;
	[System.NonSerialized]
	public int[] ballTouchPlayerIndexes;
	[System.NonSerialized]
	public int showStats;
	[System.NonSerialized]
	public int showPlayer = -2;
	[System.NonSerialized]
	public int status;
	[System.NonSerialized]
	public Texture redTexture;
	[System.NonSerialized]
	public Texture blueTexture;
	[System.NonSerialized]
	public Texture redTextureCached;
	[System.NonSerialized]
	public Texture blueTextureCached;
	[System.NonSerialized]
	public byte day;
	[System.NonSerialized]
	public byte month;
	/// <summary>
	/// A byte holds only 0 to 255, so year cannot hold a full four-digit calendar year and must be
	/// kept in some smaller form.
	/// </summary>
	[System.NonSerialized]
	public byte year;
	[System.NonSerialized]
	public byte hour;
	[System.NonSerialized]
	public byte minutes;
	[System.NonSerialized]
	public byte scoreLimit;
	[System.NonSerialized]
	public byte timeLimit;
	[System.NonSerialized]
	public byte stadiumIndex;
	[System.NonSerialized]
	public byte ballIndex;
	[System.NonSerialized]
	public float time;
	[System.NonSerialized]
	public double possessionTimeRed;
	[System.NonSerialized]
	public double possessionTimeBlue;
	[System.NonSerialized]
	public double distanceRed;
	[System.NonSerialized]
	public double distanceBlue;
	[System.NonSerialized]
	public ushort kicksRed;
	[System.NonSerialized]
	public ushort kicksBlue;
	[System.NonSerialized]
	public ushort accurateKicksRed;
	[System.NonSerialized]
	public ushort accurateKicksBlue;
	[System.NonSerialized]
	public int possessionTimeRedPercentage = 50;
	[System.NonSerialized]
	public int accurateKicksRedPercentage;
	[System.NonSerialized]
	public int accurateKicksBluePercentage;
	[System.NonSerialized]
	public float possessionTimeRedZone;
	[System.NonSerialized]
	public float possessionTimeBlueZone;
	[System.NonSerialized]
	public float possessionTimeMiddleZone;
	[System.NonSerialized]
	public int possessionTimeRedZonePercentage = 33;
	[System.NonSerialized]
	public int possessionTimeBlueZonePercentage = 33;
	[System.NonSerialized]
	public ushort redScore;
	[System.NonSerialized]
	public ushort blueScore;
	[System.NonSerialized]
	public float countStatsTimer;
	[System.NonSerialized]
	public float statSyncTimer;
	[System.NonSerialized]
	public bool statSyncing;
	[System.NonSerialized]
	public bool rankingsDone;
	[System.NonSerialized]
	public int[] goalRanking;
	[System.NonSerialized]
	public int[] bestRanking;
	[System.NonSerialized]
	public UnityScript.Lang.Array goalTimes;
	[System.NonSerialized]
	public Vector2 bestPlayersScrollPosition;
	[System.NonSerialized]
	public Vector2 goalsScrollPosition;
	[System.NonSerialized]
	public Vector2 goalTimesScrollPosition;
	[System.NonSerialized]
	private static bool stStylesReady;
	[System.NonSerialized]
	private static Texture2D stTexBg;
	[System.NonSerialized]
	private static Texture2D stTexPanel;
	[System.NonSerialized]
	private static Texture2D stTexGlow;
	[System.NonSerialized]
	private static Texture2D stTexPrimary;
	[System.NonSerialized]
	private static Texture2D stTexSecondary;
	[System.NonSerialized]
	private static GUIStyle stStyleModal;
	[System.NonSerialized]
	private static GUIStyle stStyleHeader;
	[System.NonSerialized]
	private static GUIStyle stStylePanel;
	[System.NonSerialized]
	private static GUIStyle stBtnPrimary;
	[System.NonSerialized]
	private static GUIStyle stBtnSecondary;
	[System.NonSerialized]
	public Vector2 statsTeamScrollR;
	[System.NonSerialized]
	public Vector2 statsTeamScrollB;
	[System.NonSerialized]
	public Dictionary<string, RoomPlayerStats> roomStatsMap;
	[System.NonSerialized]
	public List<RoomPlayerStats> roomStatsList;
	[System.NonSerialized]
	public int roomMatchesPlayed;
	[System.NonSerialized]
	private bool matchRecordedInSession;
	[System.NonSerialized]
	private Vector2 roomStatsScroll;
	[System.NonSerialized]
	private int roomSortColumn;
	[System.NonSerialized]
	private bool roomSortDesc;
	[System.NonSerialized]
	private static Texture2D rmRowOddTex;
	[System.NonSerialized]
	private static Texture2D rmRowEvenTex;
	[System.NonSerialized]
	private static Texture2D rmHeaderTex;
	[System.NonSerialized]
	private static GUIStyle rmHdrBoxStyle;
	[System.NonSerialized]
	private static GUIStyle rmHdrBtnStyle;
	[System.NonSerialized]
	private static GUIStyle rmCellLeftStyle;
	[System.NonSerialized]
	private static GUIStyle rmCellCenterStyle;
	[System.NonSerialized]
	private static GUIStyle rmRowOddStyle;
	[System.NonSerialized]
	private static GUIStyle rmRowEvenStyle;
	[System.NonSerialized]
	private int roomSubView;
	[System.NonSerialized]
	private string roomSelectedPlayerKey;
	[System.NonSerialized]
	private string roomCompareKeyA;
	[System.NonSerialized]
	private string roomCompareKeyB;
	[System.NonSerialized]
	private Vector2 roomCompareScroll;
	[System.NonSerialized]
	private string statsToastText;
	[System.NonSerialized]
	private float statsToastUntil;
	[System.NonSerialized]
	private float lastChatBroadcastTime;
	[System.NonSerialized]
	private static Texture2D rmNickHoverTex;
	[System.NonSerialized]
	private static Texture2D rmCardBoxTex;
	[System.NonSerialized]
	private static Texture2D rmKpiBoxTex;
	[System.NonSerialized]
	private static Texture2D rmToastTex;
	[System.NonSerialized]
	private static Texture2D rmBarBgTex;
	[System.NonSerialized]
	private static Texture2D rmBarLeftTex;
	[System.NonSerialized]
	private static Texture2D rmBarRightTex;
	[System.NonSerialized]
	private static Texture2D rmBarWinTex;
	[System.NonSerialized]
	private static GUIStyle rmCellRightStyle;
	[System.NonSerialized]
	private static GUIStyle rmNickBtnStyle;
	[System.NonSerialized]
	private static GUIStyle rmCardBoxStyle;
	[System.NonSerialized]
	private static GUIStyle rmKpiBoxStyle;
	[System.NonSerialized]
	private static GUIStyle rmToastStyle;
	[System.NonSerialized]
	public Dictionary<string, RoomPlayerStats> careerStatsMap;
	[System.NonSerialized]
	public List<RoomPlayerStats> careerStatsList;
	[System.NonSerialized]
	public int careerMatchesPlayed;
	[System.NonSerialized]
	private bool roomCardFromCareer;
	[System.NonSerialized]
	private Vector2 roomCardScroll;
	[System.NonSerialized]
	private Vector2 roomBalanceScroll;
	[System.NonSerialized]
	private string roomSearchFilter;
	[System.NonSerialized]
	private bool roomOnlyPresent;
	[System.NonSerialized]
	private bool hostAutoAnnounce;
	[System.NonSerialized]
	private bool balanceIncludeSpec;
	[System.NonSerialized]
	private float careerResetConfirmUntil;
	[System.NonSerialized]
	private static Texture2D rmChartGoldTex;
	[System.NonSerialized]
	private static Texture2D rmChartGridTex;
	[System.NonSerialized]
	private static Texture2D rmBadgeBgTex;
	[System.NonSerialized]
	private static GUIStyle rmSmallCenterStyle;
	[System.NonSerialized]
	private static GUIStyle rmBadgeStyle;
	[System.NonSerialized]
	private bool chatCommandsEnabled;
	[System.NonSerialized]
	private Dictionary<int, float> cmdLastUseTime;
	[System.NonSerialized]
	private bool voteActive;
	[System.NonSerialized]
	private int voteTargetIndex;
	[System.NonSerialized]
	private string voteTargetNick;
	[System.NonSerialized]
	private string voteTargetDisplay;
	[System.NonSerialized]
	private float voteExpiresAt;
	[System.NonSerialized]
	private float lastVoteEndedTime;
	[System.NonSerialized]
	private List<int> voteYesVoters;
	[System.NonSerialized]
	private List<int> voteNoVoters;
	[System.NonSerialized]
	private List<int> readyPlayers;
	[System.NonSerialized]
	private List<int> ffRedVoters;
	[System.NonSerialized]
	private List<int> ffBlueVoters;
	[System.NonSerialized]
	private Vector3[] afkLastPos;
	[System.NonSerialized]
	private float[] afkLastMoveTime;
	[System.NonSerialized]
	private bool[] afkTracked;
	[System.NonSerialized]
	private Dictionary<string, Texture> flagTextureCache;
	[System.NonSerialized]
	private List<NetworkPlayer> moddedClientPlayers;
	[System.NonSerialized]
	private bool sentModTyperHello;
	[System.NonSerialized]
	private bool typerSyncReceived;
	[System.NonSerialized]
	private float modTyperHelloRetryAt;
	[System.NonSerialized]
	private int modTyperHelloRetryCount;
	[System.NonSerialized]
	private bool showTyperWindow;
	[System.NonSerialized]
	private int typerWindowTab;
	[System.NonSerialized]
	private bool typerBettingLocked;
	[System.NonSerialized]
	private int typerMatchesSettled;
	[System.NonSerialized]
	private string typerLastResultText;
	[System.NonSerialized]
	private List<TyperBet> currentMatchBets;
	[System.NonSerialized]
	private List<TyperLeaderboardEntry> typerLeaderboard;
	[System.NonSerialized]
	private string typerInputRedStr;
	[System.NonSerialized]
	private string typerInputBlueStr;
	[System.NonSerialized]
	private string typerSelectedMvpKey;
	[System.NonSerialized]
	private string typerSelectedMvpNick;
	[System.NonSerialized]
	private int typerSelectedMvpPlayerIdx;
	[System.NonSerialized]
	private float typerResetConfirmUntil;
	[System.NonSerialized]
	private Vector2 typerBetsScroll;
	[System.NonSerialized]
	private Vector2 typerTableScroll;
	[System.NonSerialized]
	private Vector2 typerRedPlayersScroll;
	[System.NonSerialized]
	private Vector2 typerBluePlayersScroll;
	[System.NonSerialized]
	private int tourneyState;
	[System.NonSerialized]
	private int tourneyTeamSize;
	[System.NonSerialized]
	private bool tourneyBalanceTeams;
	[System.NonSerialized]
	private int tourneyTotalRounds;
	[System.NonSerialized]
	private int tourneyActiveMatchIdx;
	[System.NonSerialized]
	private string tourneyChampionName;
	[System.NonSerialized]
	private List<TourneySignup> tourneySignups;
	[System.NonSerialized]
	private List<TourneyTeam> tourneyTeams;
	[System.NonSerialized]
	private List<TourneyMatch> tourneyMatches;
	[System.NonSerialized]
	private Vector2 tourneySignupsScroll;
	[System.NonSerialized]
	private Vector2 tourneyOnlineScroll;
	[System.NonSerialized]
	private Vector2 tourneyBracketScroll;
	[System.NonSerialized]
	private static bool tyStylesReady;
	[System.NonSerialized]
	private static Texture2D tyGoldTex;
	[System.NonSerialized]
	private static Texture2D tyGoldSoftTex;
	[System.NonSerialized]
	private static Texture2D tyRedTex;
	[System.NonSerialized]
	private static Texture2D tyBlueTex;
	[System.NonSerialized]
	private static Texture2D tyGreenTex;
	[System.NonSerialized]
	private static Texture2D tyDangerTex;
	[System.NonSerialized]
	private static Texture2D tyInputTex;
	[System.NonSerialized]
	private static Texture2D tyMatchCardTex;
	[System.NonSerialized]
	private static Texture2D tyMatchActiveTex;
	[System.NonSerialized]
	private static Texture2D tyChampTex;
	[System.NonSerialized]
	private static GUIStyle tyBtnGold;
	[System.NonSerialized]
	private static GUIStyle tyBtnGreen;
	[System.NonSerialized]
	private static GUIStyle tyBtnDanger;
	[System.NonSerialized]
	private static GUIStyle tyBtnRedPick;
	[System.NonSerialized]
	private static GUIStyle tyBtnBluePick;
	[System.NonSerialized]
	private static GUIStyle tyBtnMvpSelected;
	[System.NonSerialized]
	private static GUIStyle tyInputStyle;
	[System.NonSerialized]
	private static GUIStyle tyMatchCardStyle;
	[System.NonSerialized]
	private static GUIStyle tyMatchActiveStyle;
	[System.NonSerialized]
	private static GUIStyle tyChampBoxStyle;
	/// <summary>
	/// A compile-time constant of 60 seconds; being private, it is used only inside this class.
	/// </summary>
	private const float TourneyWalkoverGrace = 60f;
	[System.NonSerialized]
	private bool lastEndWasFF;
	[System.NonSerialized]
	private int tourneyPendingAutoStageIdx;
	[System.NonSerialized]
	private float tourneyAutoStageAt;
	[System.NonSerialized]
	private int lastSyncedClientMenuScore;
	[System.NonSerialized]
	private int lastSyncedClientMenuTime;
	[System.NonSerialized]
	private MenuGame cachedMenuGame;
	[System.NonSerialized]
	private int tourneyLimitSyncSeq;
	[System.NonSerialized]
	private int tourneyDefaultScoreLim;
	[System.NonSerialized]
	private int tourneyDefaultTimeLim;
	[System.NonSerialized]
	private int lastAppliedTourneyLimitSeq;
	[System.NonSerialized]
	private bool pendingMenuLimitOnOpen;
	[System.NonSerialized]
	private int pendingMenuLimitFrames;
	[System.NonSerialized]
	private int pendingMenuScoreLim;
	[System.NonSerialized]
	private int pendingMenuTimeLim;
	[System.NonSerialized]
	private bool careerTamperDetected;
	[System.NonSerialized]
	private bool lastAutoAdminInit;
	[System.NonSerialized]
	private bool lastAutoAdminState;
	[System.NonSerialized]
	private static GUIStyle stBtnGoldCal;
	[System.NonSerialized]
	private static Texture2D stTexGold;
	/// <summary>
	/// Created empty in Awake before the load calls, so those loads have a list to append stored
	/// records to.
	/// </summary>
	[System.NonSerialized]
	public List<MatchRecord> matchHistory;
	[System.NonSerialized]
	private Dictionary<string, List<MatchRecord>> matchHistoryByDay;
	[System.NonSerialized]
	private PlayerProfile localProfile;
	[System.NonSerialized]
	private string localPlayerKey;
	[System.NonSerialized]
	private float localProfileBestPoints;
	[System.NonSerialized]
	private bool calendarOpen;
	[System.NonSerialized]
	private int calendarYear;
	[System.NonSerialized]
	private int calendarMonth;
	[System.NonSerialized]
	private int historySelectedDay;
	[System.NonSerialized]
	private Vector2 historyDayScroll;
	[System.NonSerialized]
	private Vector2 historyMatchScroll;
	[System.NonSerialized]
	private int historySelectedMatchIdx;
	[System.NonSerialized]
	private bool historyDayMatchView;
	[System.NonSerialized]
	private Vector2 historyDayTableScroll;
	/// <summary>
	/// Day-history sorting starts on column index 2 in descending order; the room table instead
	/// gets column 7, also descending, from Awake.
	/// </summary>
	[System.NonSerialized]
	private int historyDaySortColumn = 2;
	[System.NonSerialized]
	private bool historyDaySortDesc = true;

	/// <summary>
	/// The fields from here on are set only by their initializers or by Awake; those with no value
	/// in either start at the C# default of false, zero or null.
	/// </summary>
	[System.NonSerialized]
	private bool forceHistorySave;

	[System.NonSerialized]
	private int lastSavedRecordCount;

	[System.NonSerialized]
	private bool localPlayerKeyMatched;

	[System.NonSerialized]
	private float lastPersonalDataResolveTime;

	[System.NonSerialized]
	private int deferredLoadAttempts;

	[System.NonSerialized]
	private bool deferredLoadGiveUp;

	/// <summary>
	/// The value -1 for a time and for an index is not a valid list position, and no Count can ever
	/// equal it.
	/// </summary>
	[System.NonSerialized]
	private float tourneyAssignAt = -1f;

	[System.NonSerialized]
	private int tourneyAssignMatchIdx = -1;

	[System.NonSerialized]
	private bool tourneyQuietChanges;

	[System.NonSerialized]
	private bool[] tourneyAssignPendingTeamA;

	[System.NonSerialized]
	private bool[] tourneyAssignPendingTeamB;

	[System.NonSerialized]
	private int[] tourneyAssignStage;

	[System.NonSerialized]
	private int tourneyHistorySelected = -1;

	[System.NonSerialized]
	private int matchRecordSerial;

	[System.NonSerialized]
	private List<TourneyHistoryEntry> tourneyHistory;

	[System.NonSerialized]
	private Vector2 tourneyHistoryScroll;

	[System.NonSerialized]
	private int tourneyHistoryCounter;

	// Calendario histórico del REPLAY tourney (día/mes/año).
	[System.NonSerialized]
	private bool tourneyHistCalendarOpen;

	[System.NonSerialized]
	private int tourneyHistSelDay;

	[System.NonSerialized]
	private int tourneyHistSelMonth;

	[System.NonSerialized]
	private int tourneyHistSelYear;

	[System.NonSerialized]
	private int tourneyHistCalMonth;

	[System.NonSerialized]
	private int tourneyHistCalYear;

	/// <summary>
	/// The private fields from here on have no NonSerialized mark, but Unity does not serialize
	/// private fields without SerializeField, and statics and consts are never serialized, so they
	/// behave like the marked ones.
	/// </summary>
	private float tourneyWalkoverArmedAt = -1f;
	private int tourneyWalkoverArmedIdx = -1;

	private bool careerRestoredFromBackup;

	// === SEASONS: ELO + RANKING ===
	public const int SeasonBaseElo = 1000;
	/// <summary>
	/// The season rating constants are fixed at compile time; SeasonBaseElo, being public, can also
	/// be read from other classes.
	/// </summary>
	private const float SeasonEloKBase = 40f;
	private const float SeasonEloKMin = 12f;
	private const int SeasonEloKMatches = 30;

	private Vector2 rankTableScroll;
	private Vector2 rankArchiveScroll;
	private Vector2 rankPreviewScroll;
	private int rankPreviewSeasonIdx = -1;
	private int rankMode = 1;
	/// <summary>
	/// These caches start at -1, a value no collection's Count can equal, so the first comparison
	/// against a real count always differs.
	/// </summary>
	private int rankCacheHistoryCount = -1;
	private int rankArchCacheMode = -1;
	private int rankArchCacheCount = -1;
	private int achCacheHistoryCount = -1;
	private int achCacheFfCount = -1;
	private const int SeasonArchiveVisibleRows = 4;
	private float tourneyResetConfirmUntil;
	private float rankResetConfirmUntil;
	/// <summary>
	/// Like the other confirm and last-use times set to -10, -100 or -1000, it starts below zero; a
	/// clock such as Time.time, which starts at zero, would treat such a moment as long past.
	/// </summary>
	private float achResetConfirmUntil = -10f;
	private static GUIStyle stBtnNarrow;
	private Dictionary<int, List<SeasonPlayerStats>> rankTableCache;
	private Dictionary<int, int[]> rankMatchCountCache;
	private List<SeasonArchiveEntry> rankArchCache;
	private List<int> rankSeasonIdxCache;
	private static readonly string[] AchCats;
	private List<Achievement> achCache;
	private Vector2 achScroll;
	private int achFilterCat;
	private bool achOnlyUnlocked;
	private int ffCommandCount;
	private Vector2 careerSumScroll;
	private float lastPodajTime = -10f;
	private float pauseVoteDeadline = -10f;
	private bool pauseVoteActive;
	private List<int> pauseVoteYes, pauseVoteNo;
	private float lastPauseGivenAt = -100f;
	private float tourneyPullAt = -10f;
	/// <summary>
	/// Unlike most collections here, these have field initializers, which run for every instance
	/// before Awake, even one that skips Awake's setup.
	/// </summary>
	private List<string> tourneyPlayedNicks = new List<string>();
	private bool randomModeActive;
	private float randomArmedUntil;
	private bool randomPendingMatch;
	private int randomLastRed, randomLastBlue;
	private int[] randomAssignStage;
	private bool[] randomAssignRed, randomAssignBlue;
	/// <summary>
	/// Random-mode team size starts at 1, matching the tourneyTeamSize of 1 that Awake sets.
	/// </summary>
	private int randomTeamSize = 1;
	private float randomRollAt = -1f;
	private float randomModeSince;
	private int randomMenuScoreLimit;
	private int randomMenuTimeLimit;
	private bool randomMenuLimitsInit;
	private float randomRebroadcastAt;
	/// <summary>
	/// String.Empty, so code that reads this payload before any patch is stored never sees null.
	/// </summary>
	private string randomPatchPayload = String.Empty;
	private float randomPatchAt;
	private bool randomPriority = true;
	private int randomHistoryFilter = -1;
	private int randomHistoryMode;
	private bool showHistoryWindow;
	private int historyWindowMode;
	private int historyWindowTab;
	private Vector2 randomHistoryScroll;
	private Dictionary<string, int> achFloor;
	private long achZeroSerial;
	private bool achFloorDirty;

	private int rndRxCount;
	private string rndRxLast = string.Empty;

	private float clientPatchUntil;
	private int clientPatchA;
	private int clientPatchB;

	/// <summary>
	/// Unity calls Awake once per component, before any Start in the scene, so everything built
	/// here is ready by the time Start reads GameManager.
	/// </summary>
	public virtual void Awake () {
		// Unity's implicit bool conversion on a UnityEngine.Object treats both null and a
		// destroyed object as false. The first instance, or one created after the earlier instance
		// was destroyed, claims the singleton. Any later instance skips this whole block and keeps
		// its collections null.
		if(!instance){
			instance = this;
			// Both UnityScript arrays start empty, so readers never see null on the instance that
			// passed the check above.
			statPlayers = new UnityScript.Lang.Array();
			goalTimes = new UnityScript.Lang.Array();
			ballKickPlayerIndexes = new int[10];
			ballTouchPlayerIndexes = new int[10];
			// Two loops fill the kick and touch arrays with -1, since a new int array would
			// otherwise start all zeros and 0 is a real index.
			for(var i = 0; i < ballKickPlayerIndexes.Length; i++){
				ballKickPlayerIndexes[i] = -1;
			}
			for(var j = 0; j < ballTouchPlayerIndexes.Length; j++){
				ballTouchPlayerIndexes[j] = -1;
			}
			// Inicializar stats de room.
			roomStatsMap = new Dictionary<string, RoomPlayerStats>();
			roomStatsList = new List<RoomPlayerStats>();
			roomMatchesPlayed = 0;
			// Inicializar stats de carrera local acumulada.
			careerStatsMap = new Dictionary<string, RoomPlayerStats>();
			careerStatsList = new List<RoomPlayerStats>();
			careerMatchesPlayed = 0;
			matchRecordedInSession = false;
			randomModeActive = false;
			randomPendingMatch = false;
			// The room table opens sorted on column 7, highest first, with the main view (sub-view
			// 0) and no player selected or compared.
			roomSortColumn = 7;
			roomSortDesc = true;
			roomSubView = 0;
			roomCardFromCareer = false;
			roomSelectedPlayerKey = string.Empty;
			roomCompareKeyA = string.Empty;
			roomCompareKeyB = string.Empty;
			roomSearchFilter = string.Empty;
			roomOnlyPresent = false;
			hostAutoAnnounce = false;
			balanceIncludeSpec = false;
			// All confirm windows start in the past, so no reset confirmation counts as pending
			// when the component starts.
			careerResetConfirmUntil = -10f;
			tourneyResetConfirmUntil = -10f;
			rankResetConfirmUntil = -10f;
			statsToastText = string.Empty;
			statsToastUntil = -10f;
			lastChatBroadcastTime = -10f;
			chatCommandsEnabled = true;
			cmdLastUseTime = new Dictionary<int, float>();
			voteActive = false;
			voteTargetIndex = -1;
			voteTargetNick = string.Empty;
			voteTargetDisplay = string.Empty;
			voteExpiresAt = -10f;
			// The last vote is placed 1000 seconds back, far earlier than the -10 used for the
			// other timers, and the vote lists start empty with no target index (-1).
			lastVoteEndedTime = -1000f;
			voteYesVoters = new List<int>();
			voteNoVoters = new List<int>();
			careerTamperDetected = false;
			lastAutoAdminInit = false;
			lastAutoAdminState = false;
			readyPlayers = new List<int>();
			ffRedVoters = new List<int>();
			ffBlueVoters = new List<int>();
			// Sized by StaticVariables.maxPlayersMax at startup, so these arrays do not grow if
			// that value changes later.
			afkLastPos = new Vector3[StaticVariables.maxPlayersMax];
			afkLastMoveTime = new float[StaticVariables.maxPlayersMax];
			afkTracked = new bool[StaticVariables.maxPlayersMax];
			flagTextureCache = new Dictionary<string, Texture>();
			moddedClientPlayers = new List<NetworkPlayer>();
			sentModTyperHello = false;
			typerSyncReceived = false;
			modTyperHelloRetryAt = -10f;
			modTyperHelloRetryCount = 0;
			showTyperWindow = false;
			typerWindowTab = 0;
			typerBettingLocked = false;
			typerMatchesSettled = 0;
			typerLastResultText = string.Empty;
			currentMatchBets = new List<TyperBet>();
			typerLeaderboard = new List<TyperLeaderboardEntry>();
			// Score inputs start as the text "0", so the entry fields show a zero instead of an
			// empty box.
			typerInputRedStr = "0";
			typerInputBlueStr = "0";
			typerSelectedMvpKey = string.Empty;
			typerSelectedMvpNick = string.Empty;
			typerSelectedMvpPlayerIdx = -1;
			typerResetConfirmUntil = -10f;
			typerBetsScroll = Vector2.zero;
			typerTableScroll = Vector2.zero;
			typerRedPlayersScroll = Vector2.zero;
			typerBluePlayersScroll = Vector2.zero;
			tourneyState = 0;
			// Tournament state resets to 0 with one-player teams, no rounds and no active match
			// (-1); the three tournament lists start empty.
			tourneyTeamSize = 1;
			tourneyBalanceTeams = false;
			tourneyTotalRounds = 0;
			tourneyActiveMatchIdx = -1;
			tourneyPendingAutoStageIdx = -1;
			tourneyAutoStageAt = -1f;
			lastSyncedClientMenuScore = -1;
			lastSyncedClientMenuTime = -1;
			tourneyLimitSyncSeq = 0;
			tourneyDefaultScoreLim = 0;
			tourneyDefaultTimeLim = 0;
			lastAppliedTourneyLimitSeq = 0;
			pendingMenuLimitOnOpen = false;
			pendingMenuLimitFrames = 0;
			pendingMenuScoreLim = 0;
			pendingMenuTimeLim = 0;
			tourneyChampionName = string.Empty;
			tourneySignups = new List<TourneySignup>();
			tourneyTeams = new List<TourneyTeam>();
			tourneyMatches = new List<TourneyMatch>();
			tourneySignupsScroll = Vector2.zero;
			tourneyOnlineScroll = Vector2.zero;
			tourneyBracketScroll = Vector2.zero;
			matchHistory = new List<MatchRecord>();
			tourneyHistory = new List<TourneyHistoryEntry>();
			matchHistoryByDay = new Dictionary<string, List<MatchRecord>>();
			localProfile = new PlayerProfile();
			localPlayerKeyMatched = false;
			lastPersonalDataResolveTime = -100f;
			localProfileBestPoints = 0f;
			calendarOpen = false;
			// The history calendar opens on the month and year of the local system clock at the
			// moment Awake runs.
			calendarYear = DateTime.Now.Year;
			calendarMonth = DateTime.Now.Month;
			historySelectedDay = 0;
			historyDayScroll = Vector2.zero;
			historyMatchScroll = Vector2.zero;
			historySelectedMatchIdx = -1;
			// This order depends on the collections already being created above. Career stats load
			// first, then personal data. FilterCareerToLocalPlayer and SyncProfileIntoCareerList
			// come last, after both loads have filled the career list and localProfile.
			LoadCareerStats();
			LoadPersonalData();
			LoadLocalStatsFiles(GetStatsDirectory());
			FilterCareerToLocalPlayer();
			SyncProfileIntoCareerList();
			// Taken after the loads, so it counts whatever records they added to matchHistory; the
			// null guard gives 0 if matchHistory ends up null.
			lastSavedRecordCount = (matchHistory != null) ? matchHistory.Count : 0;
		}
	}

	/// <summary>
	/// Runs after every Awake has finished, so GameManager.instance and this class's collections
	/// are already set. Start runs on each enabled instance, including one that skipped setup in
	/// Awake.
	/// </summary>
	public virtual void Start () {
		// Both team textures come from the mainTexture of GameManager's top-down hero materials,
		// so GameManager.instance and both materials must exist when Start runs.
		redTexture = GameManager.instance.heroTopDownRedMaterial.mainTexture;
		blueTexture = GameManager.instance.heroTopDownBlueMaterial.mainTexture;
		// Called only after redTexture and blueTexture are assigned, so the caching step works
		// from the textures just read.
		CacheTextures(false);
	}
}
