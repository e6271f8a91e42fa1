/*
 * Runs the in-match menu's IMGUI side: it builds styles lazily, draws draggable popup windows that
 * randomize match limits, stadium, ball or a national team, saves options, and handles leaving a
 * match or replay. A stadium or ball picked at random goes through ApplyStartGameAction into
 * SendStartGame. When this peer is not a client, SendStartGame starts the game locally, and on a
 * server it also broadcasts the K RPC. A client only sends a request to the server. The fields
 * scoreLimit and timeLimit are set by the match settings window and read by every start request,
 * and CloseAllPopups clears all popup flags at once.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;


public partial class MenuGame : MonoBehaviour {
    /// <summary>
    /// The single null check on _whiteLabelStyle is the guard for the whole method, so every other
    /// style here is built only once. The method reads GUI.skin, which Unity allows only during an
    /// OnGUI pass.
    /// </summary>
    private void InitializeStyles() {
        if (_whiteLabelStyle != null) return;

        _whiteLabelStyle = new GUIStyle("LabelWhite");
        _redLabelStyle = MakeTeamLabel("LabelRed");
        _specLabelStyle = MakeTeamLabel("LabelSpec");
        _blueLabelStyle = MakeTeamLabel("LabelBlue");

        // The font scales with screen height against a 720-pixel base: at 1080 pixels it is 22 ×
        // 1.5 = 33. Because of the guard above, it is never recomputed if the resolution changes
        // later.
        _clockStyle = new GUIStyle {
            alignment = TextAnchor.UpperRight,
            fontSize = (int)(22f * (Screen.height / 720f))
        };
        _clockStyle.normal.textColor = Color.white;

        _tooltipStyle = new GUIStyle(GUI.skin.box) {
            alignment = TextAnchor.MiddleLeft,
            wordWrap = true,
            padding = new RectOffset(8, 8, 6, 6)
        };
        _tooltipContent = new GUIContent();
        // The layout option arrays are built once here rather than passed inline, so each OnGUI
        // pass does not allocate new arrays.
        _jokesButtonOptions = new[] { GUILayout.Height(40f) };
        _chatScrollViewOptions = new[] { GUILayout.ExpandHeight(true) };
        _copyButtonOptions = new[] { GUILayout.Width(60f), GUILayout.Height(24f) };
        _clearButtonOptions = new[] { GUILayout.Width(24f), GUILayout.Height(24f) };
        _placeholderStyle = new GUIStyle(GUI.skin.label) {
            alignment = TextAnchor.MiddleLeft,
            fontStyle = FontStyle.Italic,
            normal = { textColor = new Color(0.6f, 0.6f, 0.6f, 0.8f) }
        };
        _charCounterStyle = new GUIStyle(GUI.skin.label) {
            alignment = TextAnchor.MiddleRight,
            fontSize = 12,
            fontStyle = FontStyle.Bold,
            normal = { textColor = new Color(0.7f, 0.7f, 0.7f, 1f) }
        };
    }

    /// <summary>
    /// Public and guarded by headerStyle, so it can be called every frame but builds the option
    /// styles and tooltip contents only on its first call from inside OnGUI.
    /// </summary>
    public void InitOptionStyles() {
        if (headerStyle != null) return;
        headerStyle = new GUIStyle(GUI.skin.label) {
            fontSize = 20,
            fontStyle = FontStyle.Bold,
            alignment = TextAnchor.MiddleCenter,
            normal = { textColor = Color.white }
        };
        sectionStyle = new GUIStyle(GUI.skin.label) {
            fontSize = 16,
            fontStyle = FontStyle.Bold,
            normal = { textColor = new Color(0.8f, 0.9f, 1f) }
        };
        buttonStyle = new GUIStyle(GUI.skin.button) { fontSize = 16, fontStyle = FontStyle.Bold, fixedHeight = 35f };
        toggleStyle = new GUIStyle(GUI.skin.toggle) { fontSize = 15 };

        // GetSafeTranslationString returns the fallback text, so these labels always show the
        // inline text.
        _shirtCodeTooltip = new GUIContent((GetSafeTranslationString(310, "Kod stroju")) + ": ", "Wpisz 4-znakowy kod stroju.");
        _aaTooltip = new GUIContent((GetSafeTranslationString(286, "Antyaliasing")) + ":", "Wygładzanie krawędzi.");
        _lowQualityTooltip = new GUIContent("Tryb niskich tekstur", "Poprawia wydajność.");
        _ultraQualityTooltip = new GUIContent("Maksymalne tekstury", "Poprawia jakość.");
        _gameplayTooltip = new GUIContent("Wspomaganie silnika", "Testowa wersja.");
        _fullscreenTooltip = new GUIContent("F11 Fullscreen", "Tryb pełnoekranowy.");
        _volumeLabel = new GUIContent("Głośność:");

        _shirtCodeFieldOptions = new[] { GUILayout.Width(100f) };
        _wwwButtonOptions = new[] { GUILayout.Width(120f) };
        _selectionGridOptions = new[] { GUILayout.Width(240f) };
        _toggleOptions = new[] { GUILayout.Height(25f) };
        _volumeLabelOptions = new[] { GUILayout.Width(90f) };
        _volumeSliderOptions = new[] { GUILayout.Width(200f) };
        _volumePercentOptions = new[] { GUILayout.Width(45f) };
        _actionButtonOptions = new[] { GUILayout.Width(160f) };
        _playerNamesTooltip = new GUIContent(" Pokaż nicki graczy");
    }

    /// <summary>
    /// Lays the continent buttons out in rows of perRow. With six keys and perRow 3, i=0 opens the
    /// first row, and i=3 closes it and opens a second row after a 5-pixel gap. The final
    /// EndHorizontal closes the last row, which keeps Begin and End calls balanced. Row order
    /// follows the enumeration order of teamsByContinent, and a click only stores the key in
    /// selectedContinentKey.
    /// </summary>
    private void DrawContinentButtons(Dictionary<string, string> shortNames, int perRow) {
        if (teamsByContinent == null) return;
        List<string> keys = new List<string>(teamsByContinent.Keys);
        for (int i = 0; i < keys.Count; i++) {
            if (i % perRow == 0) {
                if (i > 0) GUILayout.EndHorizontal();
                GUILayout.BeginHorizontal(_emptyOptions);
                if (i > 0) GUILayout.Space(5f);
            }
            if (GUILayout.Button(GetContinentDisplayName(keys[i], shortNames), continentButtonOptions)) selectedContinentKey = keys[i];
        }
        if (keys.Count > 0) GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Window callback, and its id is not used. Random.Range with int arguments excludes the upper
    /// bound, so a roll gives a time of 2–5 and a goal limit of 5–8. Each roll writes straight into
    /// timeLimit or scoreLimit. Nothing is sent here; the values take effect on the next
    /// SendStartGame.
    /// </summary>
    private void DrawMatchSettingsWindow(int id) {
        InitPremiumGameStyles();

        GUI.Box(new Rect(0, 0, 300, 180), string.Empty, pgStyleModal);
        GUI.Box(new Rect(0, 0, 300, 2), string.Empty, pgBtnPrimary);

        GUILayout.BeginArea(new Rect(12, 10, 276, 160));
        GUILayout.BeginHorizontal(_emptyOptions);
        GUILayout.Label("⚙️ USTAWIENIA MECZU", new GUIStyle(pgStyleHeader) { fontSize = 14, alignment = TextAnchor.MiddleLeft }, _emptyOptions);
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("✕", pgBtnDanger, new[] { GUILayout.Width(24), GUILayout.Height(22) })) showMatchSettingsWindow = false;
        GUILayout.EndHorizontal();

        GUILayout.Space(8);

        if (GUILayout.Button("🎲 Losuj Czas Trwania", pgBtnSecondary, new[] { GUILayout.Height(34) })) {
            matchTimeSetting = UnityEngine.Random.Range(2, 6);
            matchTimeGeneratedAt = DateTime.Now.ToString("HH:mm:ss");
            lastGeneratedSetting = MatchSettingType.Time;
            timeLimit = matchTimeSetting;
        }

        GUILayout.Space(4);

        if (GUILayout.Button("🎯 Losuj Max Goli", pgBtnSecondary, new[] { GUILayout.Height(34) })) {
            maxGoalSetting = UnityEngine.Random.Range(5, 9);
            maxGoalGeneratedAt = DateTime.Now.ToString("HH:mm:ss");
            lastGeneratedSetting = MatchSettingType.MaxGoal;
            scoreLimit = maxGoalSetting;
        }

        GUILayout.FlexibleSpace();

        GUIStyle settingsResultStyle = new GUIStyle(GUI.skin.label) { fontSize = 11, alignment = TextAnchor.MiddleCenter, normal = { textColor = new Color(0.0f, 0.9f, 0.8f) } };
        // Only the setting rolled most recently is shown, together with the wall-clock time it was
        // rolled.
        if (lastGeneratedSetting == MatchSettingType.Time) {
            GUILayout.Label($"⏱️ Czas: {matchTimeSetting} min ({matchTimeGeneratedAt})", settingsResultStyle, _emptyOptions);
        } else if (lastGeneratedSetting == MatchSettingType.MaxGoal) {
            GUILayout.Label($"🥅 Max goli: {maxGoalSetting} ({maxGoalGeneratedAt})", settingsResultStyle, _emptyOptions);
        }

        GUILayout.EndArea();
        // DragWindow with no rect makes the whole window a drag handle. Calling it last lets the
        // buttons above take mouse events first.
        GUI.DragWindow();
    }

    /// <summary>
    /// Window callback for rolling a stadium or a ball. Either roll restarts the match in warmup
    /// straight away, keeping the other item as GameManager currently has it.
    /// </summary>
    private void DrawRandomizerWindow(int id) {
        InitPremiumGameStyles();

        GUI.Box(new Rect(0, 0, 300, 180), string.Empty, pgStyleModal);
        GUI.Box(new Rect(0, 0, 300, 2), string.Empty, pgBtnPrimary);

        GUILayout.BeginArea(new Rect(12, 10, 276, 160));
        GUILayout.BeginHorizontal(_emptyOptions);
        GUILayout.Label("🎲 LOSOWANIE", new GUIStyle(pgStyleHeader) { fontSize = 14, alignment = TextAnchor.MiddleLeft }, _emptyOptions);
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("✕", pgBtnDanger, new[] { GUILayout.Width(24), GUILayout.Height(22) })) showRandomizerWindow = false;
        GUILayout.EndHorizontal();

        GUILayout.Space(8);

        // The buttons are clickable only in warmup. A missing GameManager also counts as not
        // warmup, so the GameManager.instance lookups inside the handlers run only when it exists.
        bool isWarmup = (GameManager.instance != null && GameManager.instance.gameStatus == GameStatus.Warmup);
        bool originalEnabled = GUI.enabled;
        GUI.enabled = isWarmup;

        if (GUILayout.Button("🎯 Losuj boisko", pgBtnSecondary, new[] { GUILayout.Height(34) })) {
            // The roll picks a name from this local list and then looks it up in
            // StaticVariables.stadiums. If a name is not found, the index is -1 and no restart
            // happens, but the name is still shown as the result.
            string[] stadiums = { "Classic", "Classic Beach", "Classic Snow", "Big", "Big Snow", "Big Beach", "Dark Classic XL", "Dark Big XL", "Grey Beach" };
            randomStadiumResult = stadiums[UnityEngine.Random.Range(0, stadiums.Length)];
            int index = Array.IndexOf(StaticVariables.stadiums, randomStadiumResult);
            if (index >= 0) {
                pickedStadiumMenu = pickedStadium = index;
                // Setting changeStadium (and changeBall below) to false closes the matching manual
                // picker, so the menu does not stay on a choice that was just replaced.
                changeStadium = false;
                ApplyStartGameAction(GameManager.instance.currentBallIndex, pickedStadium);
            }
        }

        GUILayout.Space(4);

        if (GUILayout.Button("⚽ Losuj piłkę", pgBtnSecondary, new[] { GUILayout.Height(34) })) {
            // The ball is picked from StaticVariables.balls itself, so IndexOf finds it, returning
            // the first match if a name appears twice.
            randomBallResult = StaticVariables.balls[UnityEngine.Random.Range(0, StaticVariables.balls.Length)];
            int index = Array.IndexOf(StaticVariables.balls, randomBallResult);
            if (index >= 0) {
                pickedBallMenu = pickedBall = index;
                changeBall = false;
                ApplyStartGameAction(pickedBall, GameManager.instance.currentStadiumIndex);
            }
        }

        // Restores the enabled state from before this window, so later GUI code is not left
        // disabled.
        GUI.enabled = originalEnabled;

        GUILayout.FlexibleSpace();

        if (!isWarmup) {
            GUIStyle warningStyle = new GUIStyle(GUI.skin.label) { richText = true, fontSize = 11, alignment = TextAnchor.MiddleCenter };
            GUILayout.Label("<color=#FFB84D>(Dostępne tylko podczas rozgrzewki)</color>", warningStyle, _emptyOptions);
        } else {
            // Builds "Boisko: X  Piłka: Y" from whichever results exist. If neither exists, the
            // string is empty and no label is drawn.
            string resultText = "" + (!string.IsNullOrEmpty(randomStadiumResult) ? "Boisko: " + randomStadiumResult + "  " : "") + (!string.IsNullOrEmpty(randomBallResult) ? "Piłka: " + randomBallResult : "");
            if (!string.IsNullOrEmpty(resultText))
                GUILayout.Label(resultText, new GUIStyle(GUI.skin.label) { fontSize = 11, alignment = TextAnchor.MiddleCenter, normal = { textColor = new Color(0.0f, 0.9f, 0.8f) } }, _emptyOptions);
        }

        GUILayout.EndArea();
        GUI.DragWindow();
    }

    /// <summary>
    /// cachedLosingTeam is cleared on both paths. During replay playback, leaving stops the replay,
    /// clears its pause (so the next live match is not held by it) and loads the server list scene.
    /// In a live match it resets timeScale to 1 in case a pause froze it, clears the pause, sets
    /// GameManager.leave, and disconnects with a 200 ms timeout if still connected.
    /// </summary>
    private void ExecuteLeaveAction() {
        cachedLosingTeam = Team.None;
        if (ReplayManager.instance != null && ReplayManager.instance.isPlaying) {
            ReplayManager.instance.isPlaying = false;
            ReplayManager.instance.isPaused = false;
            SceneManager.LoadScene("MenuServerList");
        } else {
            Time.timeScale = 1;
            if (GameManager.instance != null) { GameManager.instance.isPaused = false; GameManager.instance.leave = true; }
            if (Network.peerType != NetworkPeerType.Disconnected) Network.Disconnect(200);
        }
    }

    /// <summary>
    /// Escape and Tab act in layers: a press first closes the game chat, and only when the chat is
    /// closed does it close the menu. The menu stays open while disconnectedMessage holds text.
    /// </summary>
    private void HandleEscapeOrTab() {
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Tab)) {
            GameManager gm = GameManager.instance;
            if (gm != null && gm.isGameChatOpened) {
                gm.isGameChatOpened = false;
            } else {
                if (gm != null && gm.disconnectedMessage == "") {
                    gm.SetMenu(false, MenuGameState.Main);
                    gm.dontOpenMenuThisFrameTime = 0f;
                }
            }
        }
    }

    /// <summary>
    /// Window callback for rolling a national team, optionally limited to one continent. The
    /// continent data is built lazily on first draw through SetupWorldCupRandomizerUIData.
    /// </summary>
    private void DrawWorldCupRandomizerWindow(int id) {
        InitPremiumGameStyles();

        GUI.Box(new Rect(0, 0, 500, 400), string.Empty, pgStyleModal);
        GUI.Box(new Rect(0, 0, 500, 2), string.Empty, pgBtnPrimary);
        GUILayout.BeginArea(new Rect(16, 12, 468, 376));

        GUILayout.BeginHorizontal(_emptyOptions);
        GUILayout.Label("⚽ LOSOWANIE FIFA", new GUIStyle(pgStyleHeader) { fontSize = 14, alignment = TextAnchor.MiddleLeft }, _emptyOptions);
        GUILayout.FlexibleSpace();
        // Closing also forgets the chosen continent and the last result, so the window opens fresh
        // next time.
        if (GUILayout.Button("✕", pgBtnDanger, new[] { GUILayout.Width(26), GUILayout.Height(22) })) {
            showWorldCupRandomizerWindow = false;
            selectedContinentKey = null;
            randomFifaTeamResult = "";
            GUILayout.EndHorizontal();
            GUILayout.EndArea();
            return;
        }
        GUILayout.EndHorizontal();

        GUILayout.Space(6);

        if (!worldCupDataInitialized) SetupWorldCupRandomizerUIData();

        GUILayout.BeginVertical(_expandHeightOption);
        GUILayout.Space(5);
        GUILayout.Label("Wybierz kontynent lub losuj ze wszystkich:", new[] { GUILayout.ExpandWidth(true) });
        GUILayout.Space(10);
        // Maps full continent keys to the shorter labels used on buttons, so the long American
        // names fit three to a row.
        Dictionary<string, string> continentShortNames = new Dictionary<string, string> {
            { "Europa", "Europa" }, { "Azja", "Azja" }, { "Afryka", "Afryka" },
            { "Ameryka Północna i Środkowa", "Am. Płn." }, { "Ameryka Południowa", "Am. Płd." }, { "Oceania", "Oceania" }
        };

        DrawContinentButtons(continentShortNames, 3);

        GUILayout.Space(15);
        // The button label names the selected continent only if that key still exists in
        // teamsByContinent; otherwise it offers a roll over all teams. Either way, the same
        // PerformTeamRandomization call runs.
        if (GUILayout.Button((selectedContinentKey != null && teamsByContinent != null && teamsByContinent.ContainsKey(selectedContinentKey)) ? "LOSUJ z " + GetContinentDisplayName(selectedContinentKey, continentShortNames) : "LOSUJ ze WSZYSTKICH", actionButtonOptions))
            PerformTeamRandomization(continentShortNames);

        GUILayout.Space(8);
        if (selectedContinentKey != null) {
            if (GUILayout.Button("Resetuj wybór kontynentu", actionButtonOptions)) {
                selectedContinentKey = null;
                randomFifaTeamResult = "";
            }
            GUILayout.Space(8);
        } else {
            GUILayout.Space(38); // zajmuje miejsce tego przycisku żeby nie chrząkało
        }

        GUILayout.FlexibleSpace();
        GUIStyle centeredResultStyle = new GUIStyle(GUI.skin.label) { alignment = TextAnchor.MiddleCenter };
        // An empty result shows a dash instead of a team name.
        GUILayout.Label(string.IsNullOrEmpty(randomFifaTeamResult) ? "Wylosowano: -" : "Wylosowano: " + randomFifaTeamResult, centeredResultStyle, new[] { GUILayout.ExpandWidth(true) });
        GUILayout.Space(10);
        GUILayout.EndVertical();
        GUILayout.EndArea();
        GUI.DragWindow();
    }

    /// <summary>
    /// Closes the player options panel once the selected slot's player no longer exists. The index
    /// is range-checked against players.Length before the slot is read.
    /// </summary>
    private void CheckPlayerOptions() {
        GameManager gm = GameManager.instance;
        if (playerOptions && playerOptionsIndex >= 0 && gm != null && gm.players != null && playerOptionsIndex < gm.players.Length && !gm.players[playerOptionsIndex].exist) {
            playerOptions = false;
        }
    }

    /// <summary>
    /// Storing the window methods as delegates once means GUI.Window calls do not create a new
    /// delegate from the method group every frame. Saved frame rate and volume are applied at
    /// startup, with defaults of 60 fps and full volume.
    /// </summary>
    private void Awake() {
        _drawRandomizerWindowFunc = DrawRandomizerWindow;
        _drawWorldCupRandomizerWindowFunc = DrawWorldCupRandomizerWindow;
        _drawMatchSettingsWindowFunc = DrawMatchSettingsWindow;
        // loadSettings ==================================
        Application.targetFrameRate = PlayerPrefs.GetInt("targetFrameRate", 60);
        AudioListener.volume = PlayerPrefs.GetFloat("volume", 1f);
    }

    /// <summary>
    /// Empties the chat text.
    /// </summary>
    public void ClearChat(){ chatTextArea = ""; }

    /// <summary>
    /// Ignores id and always returns the fallback.
    /// </summary>
    private static string GetSafeTranslationString(int id, string fallback) => fallback;
    /// <summary>
    /// Always restarts into warmup, pairing GameStatus.Warmup with the wire value 1.
    /// </summary>
    private void ApplyStartGameAction(int ball, int stadium) => SendStartGame(ball, stadium, GameStatus.Warmup, 1);

    /// <summary>
    /// Clears every popup flag, including the match settings and randomizer windows, so at most the
    /// next opened window is shown.
    /// </summary>
    private void CloseAllPopups() {
        help = playerOptions = options = linkCopy = leaveConfirmation = false;
        saveReplayDialog = saveReplayConfirmation = changeBall = changeStadium = false;
        showWorldCupRandomizerWindow = showHGJokesWindow = false;
        showShopWindow = showModsWindow = antiLagWindow = false;
        showMatchSettingsWindow = false;
        showRandomizerWindow = false;
    }

    /// <summary>
    /// Value is passed by ref so the arrows can change the caller's field directly. It is clamped
    /// to 0..max: pressing left at 0 stays 0, and pressing right at max stays max. A value of 0 is
    /// shown as the "none" text. Non-admins see the warmup label instead during warmup, and only
    /// admins in warmup get the arrows.
    /// </summary>
    private void DrawLimitRow(string label, ref int value, int max, bool warmup, bool isAdmin) {
        GUILayout.BeginHorizontal(_emptyOptions);
        GUILayout.Label(label + ": ", _emptyOptions);
        GUILayout.FlexibleSpace();
        GameManager gm = GameManager.instance;
        if (gm != null && gm.isWarmup && !isAdmin)
            GUILayout.Label(GetSafeTranslationString(235, "Rozgrzewka"), _emptyOptions);
        else
            GUILayout.Label(value == 0 ? GetSafeTranslationString(177, "Brak") : value.ToString(), _emptyOptions);
        GUILayout.Space(5f);
        if (warmup && isAdmin) {
            if (GUILayout.Button(gm.arrowLeft, new[] { GUILayout.Height(22f) })) value = Mathf.Max(0, value - 1);
            if (GUILayout.Button(gm.arrowRight, new[] { GUILayout.Height(22f) })) value = Mathf.Min(max, value + 1);
        }
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// On a server or offline, the game starts locally with the current scoreLimit and timeLimit. A
    /// server then repeats the same arguments to the other peers through K. A client never starts
    /// locally and only asks the server through RequestStartNewGame. The enum is used locally and
    /// statusInt is sent over the network, so callers must keep the two matching.
    /// </summary>
    private void SendStartGame(int ball, int stadium, GameStatus status, int statusInt) {
        if (!Network.isClient) {
            GameManager.instance.StartNewGame(ball, stadium, scoreLimit, timeLimit, status, 0f);
            if (Network.isServer)
                NetworkManager.instance.GetComponent<NetworkView>().RPC("K", RPCMode.Others, ball, stadium, scoreLimit, timeLimit, statusInt, 0f);
        } else {
            NetworkManager.instance.GetComponent<NetworkView>().RPC("RequestStartNewGame", RPCMode.Server, ball, stadium, scoreLimit, timeLimit, statusInt, 0f);
        }
    }

    /// <summary>
    /// The dimmer is drawn first so the modal sits on top of it. The position is kept in
    /// _centeredModalWindowRect through ref, so a dragged modal stays where it was left between
    /// frames. The glow extends 6 pixels on each side, giving 432×192 around the 420×180 box.
    /// Cancel is on the left and confirm on the right, and each callback runs during the same GUI
    /// pass as the click.
    /// </summary>
    private void DrawCenteredModal(string title, string message, Action onConfirm, string confirmLabel, string cancelLabel, Action onCancel) {
        InitPremiumGameStyles();
        DrawPremiumDimmer();

        float modalWidth = 420f;
        float modalHeight = 180f;

        Rect modalRect = DraggableWindowRect(ref _centeredModalWindowRect, modalWidth, modalHeight, 28f, new Rect(0, 0, 0, 0));

        GUI.DrawTexture(new Rect(modalRect.x - 6, modalRect.y - 6, modalWidth + 12, modalHeight + 12), pgTexGlow);
        GUI.Box(modalRect, string.Empty, pgStyleModal);
        GUI.Box(new Rect(modalRect.x, modalRect.y, modalWidth, 2), string.Empty, pgBtnPrimary);

        GUILayout.BeginArea(new Rect(modalRect.x + 20, modalRect.y + 18, modalWidth - 40, modalHeight - 36));

        GUILayout.Label(title.ToUpper(), pgStyleHeader, _emptyOptions);
        GUILayout.Space(14);
        GUILayout.Label(message, new GUIStyle(GUI.skin.label) { alignment = TextAnchor.MiddleCenter, wordWrap = true, fontSize = 13, normal = { textColor = new Color(0.85f, 0.9f, 0.95f) } }, _emptyOptions);
        GUILayout.FlexibleSpace();

        GUILayout.BeginHorizontal(_emptyOptions);
        if (GUILayout.Button(cancelLabel, pgBtnSecondary, new[] { GUILayout.Height(36f) })) onCancel();
        GUILayout.Space(10);
        if (GUILayout.Button(confirmLabel, pgBtnDanger, new[] { GUILayout.Height(36f) })) onConfirm();
        GUILayout.EndHorizontal();

        GUILayout.EndArea();
    }

    /// <summary>
    /// The button flips the ref flag, and onChange is called only after a real click, never on
    /// redraw. A null onChange is allowed.
    /// </summary>
    private void DrawToggleRow(string label, ref bool value, GUIStyle onStyle, GUIStyle offStyle, Action onChange) {
        GUILayout.BeginHorizontal(_emptyOptions);
        GUILayout.Label(label, _emptyOptions);
        GUILayout.FlexibleSpace();
        if (GUILayout.Button(value ? "Włączone" : "Wyłączone", value ? onStyle : offStyle, new[] { GUILayout.Width(120f) })) {
            value = !value;
            if (onChange != null)
                onChange();
        }
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// The shirt code is trimmed, uppercased and cut to four characters: " ab12x " becomes "AB12".
    /// The same code goes to GameManager, PlayerPrefs and ApplyTeamShirtsCode.
    /// </summary>
    private void SaveOptions() {
        string code = (teamShirtsCode ?? "").Trim().ToUpper();
        if (code.Length > 4) code = code.Substring(0, 4);
        teamShirtsCode = code;

        GameManager gm = GameManager.instance;
        if (gm != null) {
            // aaLevelOption 1, 2 and 3 map to 2, 4 and 8 antialiasing samples. Option 0 and any
            // other value map to 0, which turns antialiasing off.
            gm.mouseSpeed = sensitivity; gm.invertMouseY = isInvertMouseY; gm.playerNamesEnabled = isPlayerNamesOn; gm.teamShirtsCode = code; gm.aaLevel = aaLevelOption == 3 ? 8 : aaLevelOption == 2 ? 4 : aaLevelOption == 1 ? 2 : 0;
            QualitySettings.antiAliasing = gm.aaLevel; gm.curveMode = (CurveMode)curveModeOption; gm.is30FPSOn = is30FPSOn; gm.SaveOptions();
        }
        // The frame rate saved is whatever Application.targetFrameRate is now, and Awake reads it
        // back on the next start. VSync is forced off and stored as 0, so the target frame rate
        // stays in effect.
        PlayerPrefs.SetInt("targetFrameRate", Application.targetFrameRate);
        QualitySettings.vSyncCount = 0;
        PlayerPrefs.SetInt("vSync", 0);
        PlayerPrefs.SetInt("windowScale", windowScale); PlayerPrefs.SetInt("isFullscreen", isFullscreen ? 1 : 0);
        PlayerPrefs.SetInt("modLowQuality", lowQualityMode ? 1 : 0); PlayerPrefs.SetInt("modUltraQuality", ultraQualityMode ? 1 : 0);
        PlayerPrefs.SetInt("playerNames", isPlayerNamesOn ? 1 : 0); PlayerPrefs.SetInt("betterGameplay", betterGameplay ? 1 : 0);
        PlayerPrefs.SetString("teamShirtsCode", code);
        PlayerPrefs.SetInt("clientKickPrediction", StaticVariables.clientKickPrediction ? 1 : 0);
        PlayerPrefs.SetInt("isSoundOn", isSoundOn ? 1 : 0); PlayerPrefs.SetInt("isAmbientOn", isAmbientOn ? 1 : 0); PlayerPrefs.SetFloat("volume", volume);
        PlayerPrefs.SetInt("aaLevelOption", aaLevelOption); PlayerPrefs.SetFloat("sensitivity", sensitivity);
        PlayerPrefs.SetInt("isInvertMouseY", isInvertMouseY ? 1 : 0); PlayerPrefs.SetInt("is30FPSOn", is30FPSOn ? 1 : 0); PlayerPrefs.SetInt("curveModeOption", curveModeOption);
        // Writes all keys set above to disk in one flush before audio and shirts are applied and
        // the options panel closes.
        PlayerPrefs.Save();
        if (AudioManager.instance != null) { AudioManager.instance.SetSoundState(isSoundOn); AudioManager.instance.SetAmbientState(isAmbientOn); AudioManager.instance.SetVolume(volume); }
        ApplyTeamShirtsCode(code);
        options = false;
    }

    /// <summary>
    /// On the server, the action runs locally by finding a public GameManager method named
    /// localMethod through reflection. If no such method exists, nothing happens, and args must
    /// match its parameters. A client sends rpcMethod to the server instead. When disconnected,
    /// neither branch runs.
    /// </summary>
    private void AdminAction(string localMethod, string rpcMethod, params object[] args) {
        if (Network.isServer) {
            var method = typeof(GameManager).GetMethod(localMethod);
            if (method != null) method.Invoke(GameManager.instance, args);
        } else if (Network.isClient) NetworkManager.instance.GetComponent<NetworkView>().RPC(rpcMethod, RPCMode.Server, args);
    }
}
