/*
 * Game-wide settings and helpers: limits, durations, heights, send rates, the stadium and ball
 * lists, the player's profile, the nick colour codes, the master server registration and the
 * float packing the network streams and replays use. Values marked "plain" are not shown by the
 * code that reads them and were picked here.
 */
using System;
using System.Text;
using UnityEngine;

public static class StaticVariables
{
    // ---- Player profile and connection ----
    public static string nick = string.Empty;
    public static string countryCode = string.Empty;
    public static string steamID = string.Empty;
    public static string connectedServerName = string.Empty;
    public static string connectedServerGUID = string.Empty;
    public static bool isConnectedServerUsingPassword;
    public static bool alreadyFromLink;
    public static string replayLink = string.Empty;
    public static bool roomShowOnList = true;
    /// <summary>
    /// 0 shows every room; 1 and 2 are the soccer and volleyball filters of the lobby.
    /// </summary>
    public static int filterNumber;
    /// <summary>
    /// Empty until a file dialog stores a folder; callers fall back to the browser's default path.
    /// </summary>
    public static string defFilePath = string.Empty;

    // ---- Site and master server (plain: the code names no address) ----
    public static string domain = "https://www.gamesite.example";
    public static string domain3D = "https://www.gamesite.example";
    public static string gameTypeName = "BallGame";
    public static int networkPort = 25000;

    // ---- Versions: rooms compare versionString (five characters) in their comment ----
    public static string versionString = "1.0.0";
    public static string versionName = "1.0.0";
    /// <summary>
    /// Nothing fetches a global version, so it stays unknown.
    /// </summary>
    public static string currentGlobalVersionString = string.Empty;
    /// <summary>
    /// The writer stores the version 3 layout (stat records with ballReceptions).
    /// </summary>
    public static int replayVersion = 3;

    // ---- Limits (plain) ----
    public static int maxPlayersMax = 12;
    public static int defMaxPlayers = 8;
    public static int scoreLimitMax = 20;
    public static int timeLimitMax = 20;
    public static int maxLengthNick = 25;
    public static int maxLengthPassword = 20;
    public static int maxLengthRoomName = 30;
    public static int chatLengthMax = 100;
    public static int chatCharsMax = 5000;
    /// <summary>
    /// Index of the shirt-number item in ShopManager.items.
    /// </summary>
    public static int shirtNumberID = 0;

    // ---- Durations in seconds (plain; pauseCountdownDuration is read into an int) ----
    public static float countdownDuration = 3f;
    public static float goDuration = 1f;
    public static int pauseCountdownDuration = 3;
    public static float afterGoalDuration = 3f;
    public static float afterGameDuration = 5f;
    public static float kickBarShowTime = 1f;
    public static float gameChatVisibleTime = 10f;
    public static float outWaitingTime = 2f;
    public static float cornerWaitingTime = 2f;
    public static float goalKickWaitingTime = 2f;
    public static float volleyballTouchInterval = 0.5f;
    public static float retryAuthTime = 10f;

    // ---- Rates (plain) ----
    public static int clientSendRate = 30;
    public static int serverSendRate = 30;
    public static float timeSyncRate = 1f;
    public static float shirtsSyncRate = 5f;

    // ---- Anti-lag and interpolation (plain; the menu slides the distances over 0..20) ----
    public static bool clientKickPrediction = true;
    public static float interpolationResetDistance = 5f;
    public static float antiLagResetDistanceBall = 2f;
    public static float antiLagResetDistanceHero = 1f;
    public static float antiLagResetDistanceEnemy = 2f;
    public static float minInterpolationTime = 0.05f;
    public static float maxInterpolationTime = 0.3f;

    // ---- Play (kickPowerMax and the two speed limits are the values the callers' examples use) ----
    /// <summary>
    /// Pulls along +x, the pitch's downward axis (Stadium sets Physics.gravity.x to it).
    /// </summary>
    public static float gravity = 9.81f;
    public static float heroGravityFactor = 2f;
    public static float kickPowerMax = 10f;
    public static float kickCurvePowerMax = 10f;
    public static float kickWaitTime = 0.3f;
    public static float playerSpeedWithKick = 4f;
    public static float playerSpeedWithBall = 4f;
    public static float ballShieldRadius = 3f;
    public static float defaultMouseSpeed = 1f;
    public static float minSensitivity = 0.1f;
    public static float maxSensitivity = 10f;

    // ---- Heights on the y axis above the floor (plain) ----
    public static float heroHeight = 1f;
    public static float ballHeight = 0.5f;
    public static float hockeyPuckHeight = 0.25f;
    /// <summary>
    /// The camera's y; GameManager raises it to 13.5 for the enlarged arenas.
    /// </summary>
    public static float cameraHight = 12f;

    // ---- Stadiums: index 8, 9 and 10 reuse prefabs 0, 1 and 5 (GameManager.ChangeStadium) ----
    public static string[] stadiums = new string[]
    {
        "Classic", "Big", "Volleyball", "Classic Beach", "Classic Snow", "Big Beach", "Big Snow",
        "Volleyball Small", "Dark Classic XL", "Dark Big XL", "Grey Beach"
    };
    /// <summary>
    /// Slot in GameManager.stadiumScreens for each stadium (plain: one each).
    /// </summary>
    public static int[] stadiumScreens = new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };

    /// <summary>
    /// Names 0 to 64 follow MenuGame's ball descriptions; 42 to 84 are the generated balls, and
    /// 65 to 84 have no name in the code, so they are named by index.
    /// </summary>
    public static string[] balls = BuildBalls();
    /// <summary>
    /// Slot in GameManager.ballScreens for each ball; the generated balls are clones of ball 0.
    /// </summary>
    public static int[] ballScreens = BuildBallScreens();

    /// <summary>
    /// Ball and stadium a new room starts with, per lobby filter (all, soccer, volleyball).
    /// </summary>
    public static int[] defBallsForFilter = new int[] { 0, 0, 0 };
    public static int[] defStadiumsForFilter = new int[] { 0, 0, 2 };

    static string[] BuildBalls()
    {
        string[] named = new string[]
        {
            "Ball 01", "Puck", "Fire Ball", "Fire Puck", "Ball 02", "Ball 03", "Ball 04", "Ball 05",
            "Ball 06", "Ball 07", "Ball 08", "Ball 09", "Ball 10", "Ball 11", "Ball 12", "Ball 13",
            "Ball 14", "Ball 15 Blink", "Ball 16 Disco", "Tennis Ball", "Ball 17", "Ball 18", "Ball 19", "Ball 20",
            "Argentina", "Brazil", "Italy", "Poland", "Turkey", "Portugal", "Bosnia", "Czech Republic",
            "Germany", "Hong Kong", "Netherlands", "Russia", "Serbia", "South Korea", "Spain", "United Kingdom",
            "Ukraine", "United States", "Kauczykowa", "Opadająca", "Arcade", "Tenisowa", "Krykiet", "Śliska",
            "Ciężka", "Duch", "Lodowa", "Żar", "Czarna Dziura", "Super Ball", "Medyczna", "Balon",
            "Rtęć", "Gumowa", "Aqua", "Plazma", "Cegła", "Ping Pong", "Fiolet Nocy", "Kometa", "Tytan"
        };
        string[] all = new string[85];
        for (int i = 0; i < all.Length; i++)
            all[i] = i < named.Length ? named[i] : "Procedural " + i;
        return all;
    }

    static int[] BuildBallScreens()
    {
        int[] screens = new int[85];
        for (int i = 0; i < 42; i++)
            screens[i] = i;
        return screens;
    }

    /// <summary>
    /// The nick colour codes: '^' and one of these characters. MenuServerList keeps the same
    /// palette for its fallback converter.
    /// </summary>
    static readonly string codeChars = "0123456789qwertyuiopasdfghjklzxcvbnm";
    static readonly string[] codeColors = new string[]
    {
        "#FFFFFF", "#FF0000", "#00FF00", "#0000FF", "#FFFF00", "#FF00FF", "#00FFFF", "#FFA500", "#C0C0C0", "#ADD8E6",
        "#000000", "#BDB76B", "#556B2F", "#8B4513", "#A6D608", "#00A86B", "#FA8072", "#FFC0CB", "#E0115F", "#800080",
        "#4B0082", "#1E90FF", "#FDD7E4", "#FF7F50", "#9966CC", "#96C8A2", "#7C9ED9", "#BFFF00", "#FFB6C1",
        "#FFD700", "#DC143C", "#20B2AA", "#DA70D6", "#708090", "#2E8B57", "#CD5C5C"
    };

    /// <summary>
    /// Turns each known ^n code into a rich-text colour tag that runs until the next code or the
    /// end, or drops the codes when clearColors is true. Unknown codes stay as text.
    /// </summary>
    public static string ColorsToHTML(string text, bool clearColors)
    {
        if (string.IsNullOrEmpty(text)) return string.Empty;
        StringBuilder sb = new StringBuilder(text.Length + 16);
        bool open = false;
        for (int i = 0; i < text.Length; i++)
        {
            int code = (text[i] == '^' && i + 1 < text.Length) ? codeChars.IndexOf(text[i + 1]) : -1;
            if (code < 0)
            {
                sb.Append(text[i]);
                continue;
            }
            i++;
            if (clearColors) continue;
            if (open) sb.Append("</color>");
            sb.Append("<color=").Append(codeColors[code]).Append('>');
            open = true;
        }
        if (open) sb.Append("</color>");
        return sb.ToString();
    }

    /// <summary>
    /// Gives the form a team shirt code takes in the shirt file names. The site's own naming is
    /// not in the code, so this plain form keeps letters and digits in upper case. Applying it to
    /// its own result changes nothing, as the replay path (which ciphers a stored code) needs, and
    /// an empty code stays empty (default shirts).
    /// </summary>
    public static string CipherCode(string code)
    {
        if (string.IsNullOrEmpty(code)) return string.Empty;
        StringBuilder sb = new StringBuilder(code.Length);
        foreach (char c in code)
            if (char.IsLetterOrDigit(c)) sb.Append(char.ToUpperInvariant(c));
        return sb.ToString();
    }

    /// <summary>
    /// SHA-1 of the UTF-8 text as lower-case hex.
    /// </summary>
    public static string Sha1Sum(string text)
    {
        byte[] hash = System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty));
        return Convert.ToHexString(hash).ToLowerInvariant();
    }

    /// <summary>
    /// Drops line breaks and cuts the nick to maxLengthNick. With addOnRandom, a nick with no
    /// visible text becomes a random "Player" nick like the lobby's default.
    /// </summary>
    public static string ValidateNick(string nick, bool addOnRandom)
    {
        nick = (nick ?? string.Empty).Replace("\r", string.Empty).Replace("\n", string.Empty);
        if (nick.Length > maxLengthNick) nick = nick.Substring(0, maxLengthNick);
        if (addOnRandom && ColorsToHTML(nick, true).Trim().Length == 0)
            nick = "Player^" + UnityEngine.Random.Range(1, 10).ToString() + UnityEngine.Random.Range(1, 100).ToString();
        return nick;
    }

    public static void OpenURLTop(string url)
    {
        Application.OpenURL(url);
    }

    /// <summary>
    /// Registers this room under gameTypeName. The comment is what MenuServerList reads back:
    /// [0] 'Y' when listed, [1..2] country code, [3..7] versionString, [8] the filter as the
    /// character whose code is filter + 1 (TheRoomFilterNumberFromMaster takes the code minus 1),
    /// [9] a pad, since the filter is read only from comments of ten characters or more.
    /// </summary>
    public static void RegisterServerAtMasterServer()
    {
        int filter = filterNumber;
        // In a match the sport follows the current stadium.
        GameManager gm = GameManager.instance;
        if (gm != null && gm.currentStadiumIndex >= 0 && gm.currentStadiumIndex < stadiums.Length)
            filter = (stadiums[gm.currentStadiumIndex] == "Volleyball" || stadiums[gm.currentStadiumIndex] == "Volleyball Small") ? 2 : 1;
        if (filter < 1) filter = 1;
        string comment = (roomShowOnList ? "Y" : "N")
            + ((countryCode ?? string.Empty) + "  ").Substring(0, 2)
            + (versionString + "     ").Substring(0, 5)
            + (char)(filter + 1)
            + " ";
        MasterServer.RegisterHost(gameTypeName, connectedServerName, comment);
    }

    // ---- Float packing: each char carries 8 bits, since replays keep only the low byte ----

    /// <summary>
    /// Part 0 and 1 are the high and low byte of value * 100 as a 16-bit integer, so values from
    /// -327.68 to 327.67 pass in steps of 0.01; larger ones are clamped.
    /// </summary>
    public static char FloatTo2Chars(float value, int part)
    {
        int v = (int)Math.Round(Math.Clamp(value * 100f, short.MinValue, short.MaxValue)) & 0xFFFF;
        return (char)(part == 0 ? v >> 8 : v & 0xFF);
    }

    public static float Char2ToFloat(char high, char low)
    {
        return (short)(((high & 0xFF) << 8) | (low & 0xFF)) / 100f;
    }

    /// <summary>
    /// A value from -1 to 1 (a rotation component) as 0..254, with 0 at 127.
    /// </summary>
    public static char FloatTo1Char(float value)
    {
        return (char)((int)Math.Round(Math.Clamp(value, -1f, 1f) * 127f) + 127);
    }

    public static float Char1ToFloat(char c)
    {
        return ((c & 0xFF) - 127) / 127f;
    }
}
