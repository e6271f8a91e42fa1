/*
 * Holds the helpers behind the in-match menu: the team lists for the random national-team draw,
 * the top bar with recording, exit and close, the admin button row, and the draggable anti-lag
 * window with its ball-speed editor. The Draw methods are immediate-mode GUI code, so they run on
 * every GUI pass, rebuild their controls each time, and keep lasting state only in fields of this
 * class. Styles are created lazily on first draw and then reused. SetupWorldCupRandomizerUIData
 * has to run before PerformTeamRandomization, because the draw reads teamsByContinent and
 * allTeamNamesMasterList. Admin actions run locally on the server, while a client sends a
 * NetworkView RPC to the server instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Open.Nat;
using UnityEngine;

public partial class MenuGame : MonoBehaviour {

    // Initialize the dictionary and master list
    private void InitializeTeamsData() {
        // The master list is the pool used when no valid continent is selected. Each continent
        // list is a separate literal, so a continent draw picks only from the names written in
        // that continent's list, not from this list.
        allTeamNamesMasterList = new List<string> {
                        "Albania", "Algieria", "Andora", "Angola", "Arabia Saudyjska", "Argentyna", "Armenia",
                        "Aruba", "Australia", "Austria", "Bahamy", "Bahrajn", "Bangladesz", "Barbados", "Belgia",
                        "Belize", "Benin", "Bermudy", "Bhutan", "Boliwia", "Bośnia i Hercegowina", "Botswana",
                        "Brazylia", "Brunei", "Brytyjskie Wyspy Dziewicze", "Bułgaria", "Burkina Faso", "Burundi",
                        "Chile", "Chorwacja", "Curaçao", "Cypr", "Czarnogóra", "Czechy", "Dania", "Dominika", "Dominikana",
                        "Egipt", "Ekwador", "Estonia", "Eswatini", "Fidżi", "Filipiny", "Finlandia", "Francja",
                        "Gabon", "Gambia", "Ghana", "Gibraltar", "Grecja", "Grenada", "Gruzja", "Guam", "Gujana",
                        "Gwinea", "Gwinea Równikowa", "Gwinea-Bissau", "Haiti", "Hiszpania", "Holandia", "Honduras",
                        "Hongkong", "Indie", "Indonezja", "Irlandia", "Irlandia Północna", "Islandia", "Jamajka",
                        "Japonia", "Jordania", "Kajmany", "Kambodża", "Kamerun", "Kanada", "Katar", "Kazachstan",
                        "Kenia", "Kirgistan", "Kolumbia", "Komory", "Kongo", "Kosowo", "Kostaryka", "Kuba", "Laos",
                        "Lesotho", "Liechtenstein", "Litwa", "Luksemburg", "Łotwa", "Macedonia Północna", "Madagaskar",
                        "Makau", "Malawi", "Malediwy", "Malezja", "Mali", "Malta", "Maroko", "Mauretania", "Mauritius",
                        "Meksyk", "Mołdawia", "Mongolia", "Montserrat", "Mozambik", "Namibia", "Nepal", "Niemcy",
                        "Niger", "Nigeria", "Nikaragua", "Norwegia", "Nowa Kaledonia", "Nowa Zelandia", "Oman", "Pakistan",
                        "Panama", "Papua-Nowa Gwinea", "Paragwaj", "Peru", "Polska", "Portoryko", "Portugalia",
                        "Republika Południowej Afryki", "Republika Zielonego Przylądka", "Republika Środkowoafrykańska",
                        "Rumunia", "Rwanda", "Saint Kitts i Nevis", "Saint Lucia", "Salwador", "Samoa", "Samoa Amerykańskie",
                        "San Marino", "Senegal", "Serbia", "Seszele", "Sierra Leone", "Singapur", "Słowacja", "Słowenia",
                        "Stany Zjednoczone", "Szkocja", "Szwajcaria", "Szwecja", "Tadżykistan", "Tahiti", "Tajlandia",
                        "Tajwan", "Tanzania", "Timor Wschodni", "Togo", "Tonga", "Trynidad i Tobago", "Tunezja", "Turcja",
                        "Turkmenistan", "Turks i Caicos", "Uganda", "Urugwaj", "Uzbekistan", "Vanuatu", "Walia", "Wenezuela",
                        "Węgry", "Wietnam", "Włochy", "Wybrzeże Kości Słoniowej", "Wyspy Cooka", "Wyspy Dziewicze Stanów Zjednoczonych",
                        "Wyspy Owcze", "Wyspy Salomona", "Wyspy Świętego Tomasza i Książęca", "Zambia", "Zimbabwe"
                    };
        // Keys are the continent identifiers held in selectedContinentKey. They are also looked up
        // in the shortNames map passed to PerformTeamRandomization to get a display label.
        teamsByContinent = new Dictionary<string, List<string>> {
                    { "Europa", new List<string> { "Albania", "Andora", "Armenia", "Austria", "Belgia", "Bośnia i Hercegowina", "Bułgaria", "Chorwacja", "Cypr", "Czarnogóra", "Czechy", "Dania", "Estonia", "Finlandia", "Francja", "Gibraltar", "Grecja", "Gruzja", "Hiszpania", "Holandia", "Irlandia", "Irlandia Północna", "Islandia", "Kazachstan", "Kosowo", "Liechtenstein", "Litwa", "Luksemburg", "Łotwa", "Macedonia Północna", "Malta", "Mołdawia", "Niemcy", "Norwegia", "Polska", "Portugalia", "Rumunia", "San Marino", "Serbia", "Słowacja", "Słowenia", "Szkocja", "Szwajcaria", "Szwecja", "Turcja", "Ukraina", "Walia", "Węgry", "Włochy", "Wyspy Owcze" } },
                    { "Azja", new List<string> { "Arabia Saudyjska", "Australia", "Bahrajn", "Bangladesz", "Bhutan", "Brunei", "Filipiny", "Hongkong", "Indie", "Indonezja", "Japonia", "Jordania", "Kambodża", "Katar", "Kirgistan", "Laos", "Makau", "Malediwy", "Malezja", "Mongolia", "Nepal", "Oman", "Pakistan", "Singapur", "Tadżykistan", "Tajlandia", "Tajwan", "Timor Wschodni", "Turkmenistan", "Uzbekistan", "Wietnam" } },
                    { "Afryka", new List<string> { "Algieria", "Angola", "Benin", "Botswana", "Burkina Faso", "Burundi", "Egipt", "Eswatini", "Gabon", "Gambia", "Ghana", "Gwinea", "Gwinea Równikowa", "Gwinea-Bissau", "Kamerun", "Kenia", "Komory", "Kongo", "Lesotho", "Madagaskar", "Malawi", "Mali", "Maroko", "Mauretania", "Mauritius", "Mozambik", "Namibia", "Niger", "Nigeria", "Republika Południowej Afryki", "Republika Zielonego Przylądka", "Republika Środkowoafrykańska", "Rwanda", "Senegal", "Seszele", "Sierra Leone", "Tanzania", "Togo", "Tunezja", "Uganda", "Wybrzeże Kości Słoniowej", "Wyspy Świętego Tomasza i Książęca", "Zambia", "Zimbabwe" } },
                    { "Ameryka Północna i Środkowa", new List<string> { "Aruba", "Bahamy", "Barbados", "Belize", "Bermudy", "Brytyjskie Wyspy Dziewicze", "Curaçao", "Dominika", "Dominikana", "Grenada", "Gujana", "Haiti", "Honduras", "Jamajka", "Kajmany", "Kanada", "Kostaryka", "Kuba", "Meksyk", "Montserrat", "Nikaragua", "Panama", "Portoryko", "Saint Kitts i Nevis", "Saint Lucia", "Salwador", "Stany Zjednoczone", "Trynidad i Tobago", "Turks i Caicos", "Wyspy Dziewicze Stanów Zjednoczonych" } },
                    { "Ameryka Południowa", new List<string> { "Argentyna", "Boliwia", "Brazylia", "Chile", "Ekwador", "Kolumbia", "Paragwaj", "Peru", "Urugwaj", "Wenezuela" } },
                    { "Oceania", new List<string> { "Fidżi", "Guam", "Nowa Kaledonia", "Nowa Zelandia", "Papua-Nowa Gwinea", "Samoa", "Samoa Amerykańskie", "Tahiti", "Tonga", "Vanuatu", "Wyspy Cooka", "Wyspy Salomona" } }
                };
    }

    private void UpdateChatScroll() {
        // Keeps chatScrollMax as the largest vertical scroll offset seen so far, truncated to int.
        // For example, offsets 120.7 then 80 leave it at 120.
        if (chatScroll.y > chatScrollMax) chatScrollMax = (int)chatScroll.y;
    }

    public void SetupWorldCupRandomizerUIData() {
        // Rebuilds both team collections on every call, so any earlier edits to them are replaced.
        InitializeTeamsData();
        // Define GUILayout options once to reuse
        continentButtonOptions = new GUILayoutOption[]
            { GUILayout.ExpandWidth(true), GUILayout.Height(35), GUILayout.MinWidth(80) };
        actionButtonOptions = new GUILayoutOption[]
            { GUILayout.Height(35), GUILayout.MinWidth(100) };
        // Other code can check this flag to know the lists and option arrays exist.
        worldCupDataInitialized = true;
    }

    public static string RemoveColorTags(string input) {
        // Null and empty input both return an empty string, so callers never get null back.
        if (string.IsNullOrEmpty(input))
            return "";

        // The pattern removes three things: an opening color tag with an optional # and hex
        // digits, a closing color tag, and a caret with the single character after it. For
        // example, "^1Ann<color=#FF0000>x</color>" becomes "Annx".
        string pattern = @"<color=#?[A-Fa-f0-9]+>|</color>|\^.";
        return Regex.Replace(input, pattern, "");
    }

    Texture2D MakeTex(int w, int h, Color c) {
        // Fills a w*h array with the one color. Each call creates a new Texture2D that the caller
        // then owns.
        Color[] pix = new Color[w * h];
        for (int i = 0; i < pix.Length; i++) {
            pix[i] = c;
        }
        Texture2D tex = new Texture2D(w, h);
        tex.SetPixels(pix);
        // Apply uploads the pixels set above; SetPixels alone does not update the texture the GPU
        // uses.
        tex.Apply();
        return tex;
    }

    void DrawSliderSetting(string label, ref float value, float min, float max) {
        GUILayout.Label($"{label}: {value:F2}", new GUILayoutOption[] { GUILayout.Width(250) });
        // Because value is passed by ref, the slider result is written straight back to the
        // caller's field, such as a StaticVariables setting, within the same frame.
        value = GUILayout.HorizontalSlider(value, min, max, _emptyOptions);
        GUILayout.Space(5);
    }

    void DrawTopBar(Rect r) {
        // The bar is 320 px wide, sits against the right edge of r and starts 5 px below its top.
        GUILayout.BeginArea(new Rect(r.xMax - 320f, r.y + 5f, 320f, 32f));
        GUILayout.BeginHorizontal(_emptyOptions);

        // The record toggle is hidden while a replay is playing back, so a recording cannot start
        // or stop during playback.
        if (ReplayManager.instance != null && !ReplayManager.instance.isPlaying) {
            // GUI.skin is shared by every later control, so the image position changed here is set
            // back to ImageLeft once the button is drawn.
            GUI.skin.button.imagePosition = ImagePosition.TextOnly;
            bool isRecording = ReplayManager.instance.isRecording;
            Texture icon = isRecording ? GameManager.instance?.recIconOn : GameManager.instance?.recIconOff;

            if (GUILayout.Button(new GUIContent(isRecording ? "Nagrywanie włączone" : GetSafeTranslationString(136, "Nagraj"), icon), _height25Option))
                if (isRecording) {
                    Application.ExternalCall("ShowDiv", "divSave", 1);
                    ReplayManager.instance.StopRecording();
                    showShopWindow = false;
                    saveReplayConfirmation = true;
                } else
                    ReplayManager.instance.StartRecording();

            GUI.skin.button.imagePosition = ImagePosition.ImageLeft;
        }

        // The style is copied from GUI.skin on first use, since the skin is only reachable during
        // a GUI pass, and is then cached.
        if (topBarExitStyle == null) {
            topBarExitStyle = new GUIStyle(GUI.skin.button);
            topBarExitStyle.normal.textColor = new Color(0.9f, 0.4f, 0.4f);
            topBarExitStyle.fontStyle = FontStyle.Bold;
        }
        // Exit only sets leaveConfirmation, so leaving happens through the confirmation step.
        if (GUILayout.Button(GetSafeTranslationString(147, "Wyjdź"), topBarExitStyle, _height25Option)) {
            showShopWindow = false;
            leaveConfirmation = true;
        }

        // The button is drawn first and the GameManager null check comes after it, so the button
        // stays visible even when there is no GameManager.
        if (GUILayout.Button(_closeIconContent, _height25Width24Option) && GameManager.instance != null)
            GameManager.instance.SetMenu(false, MenuGameState.Main);

        GUILayout.Space(8f);
        GUILayout.EndHorizontal();
        GUILayout.EndArea();
    }

    private string GetContinentDisplayName(string c, Dictionary<string, string> shortNames) {
        // Returns the key itself when there is no map or the map has no entry for it.
        if (shortNames == null || !shortNames.ContainsKey(c)) return c;
        return shortNames[c];
    }

    private void PerformTeamRandomization(Dictionary<string, string> shortNames) {
        List<string> chosenTeamSourceList;
        string displayName;
        // A continent is used only if the key is set, exists in the map and its list is not empty.
        // Any other case falls through to the master list.
        if (selectedContinentKey != null && teamsByContinent != null && teamsByContinent.ContainsKey(selectedContinentKey) && teamsByContinent[selectedContinentKey].Count > 0) {
            chosenTeamSourceList = teamsByContinent[selectedContinentKey];
            displayName = GetContinentDisplayName(selectedContinentKey, shortNames);
        } else {
            chosenTeamSourceList = allTeamNamesMasterList;
            displayName = "wszystkich";
            // Clears a key that failed the check above, so later draws go straight to the full
            // list.
            selectedContinentKey = null;
        }

        if (chosenTeamSourceList != null && chosenTeamSourceList.Count > 0) {
            // The integer overload of Random.Range excludes its upper bound. With the 12-name
            // Oceania list, the index falls between 0 and 11.
            int randomIndex = UnityEngine.Random.Range(0, chosenTeamSourceList.Count);
            randomFifaTeamResult = chosenTeamSourceList[randomIndex];
            // The result is stored in randomFifaTeamResult and also posted to chat with the pool
            // label.
            AddToChat("Wylosowałeś (" + displayName + "): " + "\"" + randomFifaTeamResult + "\"", "", false, false, true);
        } else {
            // This branch runs only when the chosen pool is null or empty, for example when the
            // draw runs before the lists are built.
            randomFifaTeamResult = "Brak drużyn w tej kategorii.";
        }
    }


    private void InitializeOnce() {
        gameSpeed = 1f;
        volume = PlayerPrefs.GetFloat("volume", 1f);
        stadiumNameInput = "";
        stadiumChangeMessage = "";
        currentStadiumName = "Classic";

        copyInfo = "";

        _redListContent = new GUIContent("", "RedList");
        _specListContent = new GUIContent("", "SpecList");
        _blueListContent = new GUIContent("", "BlueList");

        // A missing key defaults to 1 here, so player names start on, and the setting is pushed to
        // GameManager when one exists.
        isPlayerNamesOn = PlayerPrefs.GetInt("playerNames", 1) != 0;
        autoRecordReplays = PlayerPrefs.GetInt("autoRecordReplays", 0) != 0;
        // This check needs exactly 1, while the two lines above treat any non-zero value as true.
        // A stored 2 would turn names on but leave fullscreen off.
        isFullscreen = PlayerPrefs.GetInt("isFullscreen", 0) == 1;
        lowQualityMode = PlayerPrefs.GetInt("modLowQuality", 0) == 1;
        ultraQualityMode = PlayerPrefs.GetInt("modUltraQuality", 0) == 1;
        windowScale = PlayerPrefs.GetInt("windowScale", 90);
        if (GameManager.instance != null)
            GameManager.instance.playerNamesEnabled = isPlayerNamesOn;

        isInitialized = true;
    }

    private void InitializeTurboBall() {
        // The flag is set only once a TurboBall component is found, so calls before the ball
        // exists return early and the next call tries again.
        if (turboBallInitialized || GameManager.instance == null || GameManager.instance.ballObject == null)
            return;

        TurboBall turboBall = GameManager.instance.ballObject.GetComponent<TurboBall>();
        if (turboBall != null) {
            // Sets the starting speed of 10, which lies inside the 0 to 25 range the settings
            // window enforces.
            turboBall.ballSpeed = 10f;
            turboBallInitialized = true;
        }
    }

    #region Admin Controls in Menu
    void DrawAdminControls(Rect r) {
        // The row is not drawn during replay playback or for players who are not admins.
        if (ReplayManager.instance != null && ReplayManager.instance.isPlaying) {
            return;
        }

        GameManager gm = GameManager.instance;
        if (gm == null || gm.localPlayer == null || !gm.localPlayer.isAdmin) {
            return;
        }

        // The losing team is recalculated only while isAfterGame is true, so the stored result
        // still holds after that flag clears. A draw stores None, and Red scoring less than Blue
        // stores Red.
        if (gm.isAfterGame)
        {
            if (gm.scoreRed == gm.scoreBlue) {
                cachedLosingTeam = Team.None;
            } else {
                cachedLosingTeam = gm.scoreRed < gm.scoreBlue ? Team.Red : Team.Blue;
            }
        }
        Team losingTeam = cachedLosingTeam;

        // Five 50 px buttons plus four 3 px gaps take 262 of the 280 px area. The two flexible
        // spaces center the row.
        GUILayout.BeginArea(new Rect(r.x + 14f, r.y + 372f, 280f, 34f));
        GUILayout.BeginHorizontal(_emptyOptions);

        if (adminControlsButtonStyle == null) {
            adminControlsButtonStyle = new GUIStyle(GUI.skin.button);
            adminControlsButtonStyle.fontSize = 10;
            adminControlsButtonStyle.fontStyle = FontStyle.Bold;
            adminControlsButtonStyle.wordWrap = true;
            adminControlsButtonStyle.padding = new RectOffset(2, 2, 1, 1);
        }
        GUIStyle adminButtonStyle = adminControlsButtonStyle;

        GUILayout.FlexibleSpace();

        float buttonWidth = 50;

        if (GUILayout.Button("Reset", adminButtonStyle, GUILayout.Width(buttonWidth), GUILayout.Height(30f))) {
            AdminAction("ResetPlayers", "RequestResetPlayers");
        }

        GUILayout.Space(3f);

        if (GUILayout.Button("Random", adminButtonStyle, GUILayout.Width(buttonWidth), GUILayout.Height(30f))) {
            // The server resets and randomizes players directly, a client sends an RPC to the
            // server, and when there is no network nothing happens.
            if (Network.isServer) {
                gm.ResetPlayers();
                gm.RandomPlayer();
            } else if (Network.isClient) {
                NetworkManager.instance.GetComponent<NetworkView>().RPC("RequestRandomPlayer", RPCMode.Server);
            }
        }

        GUILayout.Space(3f);

        if (GUILayout.Button(new GUIContent("Pauza", "Włącz lub wyłącz pauzę meczu."), adminButtonStyle, GUILayout.Width(buttonWidth), GUILayout.Height(30f))) {
            float pauseCountdownTime = -1f;

            // While paused, pauseCountdownTime is -1 if a pause countdown is running, meaning the
            // timer is at least 0 and below pauseCountdownDuration, and 0 otherwise. When not
            // paused it stays -1.
            if (gm.isPaused) {
                bool hasPauseCountdown = gm.pauseCountdownTimer >= 0f
                    && gm.pauseCountdownTimer < StaticVariables.pauseCountdownDuration;
                pauseCountdownTime = hasPauseCountdown ? -1f : 0f;
            }

            // A client asks the server for the opposite of its current pause state. The server
            // calls SetPause locally with the countdown value chosen above.
            if (Network.isClient) {
                NetworkManager.instance.GetComponent<NetworkView>().RPC("RequestSetPause", RPCMode.Server, !gm.isPaused);
            } else {
                gm.SetPause(true, pauseCountdownTime);
            }
        }

        GUILayout.Space(3f);

        if (GUILayout.Button(new GUIContent("Zamień\ndrużyny", "Zamienia zawodników drużyny czerwonej i niebieskiej; obserwatorzy pozostają bez zmian."), adminButtonStyle, GUILayout.Width(buttonWidth), GUILayout.Height(30f))) {
            AdminSwapTeams(gm);
        }

        GUILayout.Space(3f);

        bool losingTeamButtonRelevant = (losingTeam == Team.Red || losingTeam == Team.Blue);
        bool losingTeamAvailable = losingTeamButtonRelevant && AdminRosterHasTeam(gm, losingTeam);
        // Moving the losers is blocked during the countdown and during play, except when play is
        // still in progress after the game has ended.
        bool losingTeamMovableAfterMatch = gm.gameStatus != GameStatus.Countdown
            && !(gm.gameStatus == GameStatus.Play && !gm.isAfterGame);
        bool losingTeamButtonEnabled = losingTeamButtonRelevant && losingTeamAvailable && losingTeamMovableAfterMatch;
        // GUI.enabled is saved here and restored after the button, so later controls are not left
        // disabled.
        bool previousEnabled = GUI.enabled;

        GUI.enabled = previousEnabled && losingTeamButtonEnabled;
        // The tooltip shows the first unmet condition, in order: no losing team stored, match
        // state not allowed, then team already empty.
        string losingTeamButtonTooltip = !losingTeamButtonRelevant
            ? "Nieaktywny do wykrycia zakończonego meczu."
            : !losingTeamMovableAfterMatch
                ? "Dostępna po zakończeniu meczu; wyłączona podczas gry i odliczania."
                : !losingTeamAvailable
                    ? "Przegrana drużyna została już przeniesiona do obserwatorów."
                    : "Przenosi zapamiętaną przegraną drużynę do obserwatorów.";
        if (GUILayout.Button(new GUIContent("Przegrani\nschodzą", losingTeamButtonTooltip), adminButtonStyle, GUILayout.Width(buttonWidth), GUILayout.Height(30f))) {
            // A disabled button returns false, so this block runs only when the stored team is Red
            // or Blue. That is why the label only needs those two cases.
            Team rememberedLosingTeam = cachedLosingTeam;
            int movedCount = AdminMoveLosingTeamToSpecs(gm, rememberedLosingTeam);
            // The chat report is sent only on the server, and it uses the moved count to choose
            // between its two messages.
            if (Network.isServer) {
                if (movedCount > 0) {
                    string teamLabel = rememberedLosingTeam == Team.Red
                        ? "czerwonej"
                        : "niebieskiej";
                    gm.AddCommandToChatAtServer("^0Przeniesiono " + movedCount + " graczy z przegranej drużyny " + teamLabel + " do obserwatorów.");
                } else {
                    gm.AddCommandToChatAtServer("^0Nie znaleziono zawodników przegranej drużyny do przeniesienia.");
                }
            }
        }
        GUI.enabled = previousEnabled;

        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.EndArea();
    }
    #endregion Admin Controls in Menu




    private void DrawTurboBallSettings() {
        GameManager gm = GameManager.instance;
        TurboBall turboBall = null;
        if (gm != null && gm.ballObject != null) {
            turboBall = gm.ballObject.GetComponent<TurboBall>();
        }
        // Without a TurboBall on the current ball, the window shows a hint instead of the editor.
        if (turboBall == null) {
            GUILayout.Label("Wybierz Tennis Ball do edycji jej szybkości.", _emptyOptions);
            return;
        }

        // Speed can be changed only during warmup. At other times the slider and text box are
        // still drawn, but disabled.
        bool canEditSpeed = gm.gameStatus == GameStatus.Warmup;

        float currentSpeed = turboBall.ballSpeed;
        // The text buffer is filled from the live speed only when it is empty, so clearing the box
        // refills it with the current value on the next pass.
        if (string.IsNullOrEmpty(turboBallSpeedString))
            turboBallSpeedString = currentSpeed.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);

        GUILayout.Label("Tennis Ball Speed:"
            + (canEditSpeed ? "" : " (tylko podczas rozgrzewki)"), _emptyOptions);

        bool previousEnabled = GUI.enabled;
        GUI.enabled = canEditSpeed;

        GUILayout.BeginHorizontal(_emptyOptions);
        float sliderVal = GUILayout.HorizontalSlider(currentSpeed, 0f, 25f, _emptyOptions);
        string textVal = GUILayout.TextField(turboBallSpeedString, new GUILayoutOption[] { GUILayout.Width(50) });

        // A slider move takes priority over typed text in the same pass and rewrites the buffer to
        // two decimals. Mathf.Approximately keeps tiny float differences from counting as a move.
        if (!Mathf.Approximately(sliderVal, currentSpeed)) {
            turboBall.ballSpeed = Mathf.Clamp(sliderVal, 0f, 25f);
            turboBallSpeedString = turboBall.ballSpeed.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
        } else if (textVal != turboBallSpeedString) {
            // The raw text is kept even when it does not parse, so partial input such as "1."
            // survives while the user types. Only a successful parse changes the speed.
            turboBallSpeedString = textVal;
            float parsedVal;
            if (float.TryParse(textVal, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out parsedVal)) {
                // Parsed values are clamped to the same 0 to 25 range as the slider, so typing 40
                // sets the speed to 25.
                turboBall.ballSpeed = Mathf.Clamp(parsedVal, 0f, 25f);
            }
        }

        GUILayout.EndHorizontal();
        GUI.enabled = previousEnabled;
    }

    #region Anti-Lag Settings Window
    void AntiLagWindow_Content(int id) {
        InitPremiumGameStyles();
        // The backdrop matches the 470x360 window size set when the window is placed, and a 2 px
        // strip in the primary button style runs across its top edge.
        GUI.Box(new Rect(0f, 0f, 470f, 360f), string.Empty, pgStyleModal);
        GUI.Box(new Rect(0f, 0f, 470f, 2f), string.Empty, pgBtnPrimary);
        GUILayout.BeginArea(new Rect(16f, 12f, 438f, 336f));
        GUILayout.BeginHorizontal(_emptyOptions);
        GUIStyle headerLeft = new GUIStyle(pgStyleHeader);
        headerLeft.fontSize = 14;
        headerLeft.alignment = TextAnchor.MiddleLeft;
        GUILayout.Label("⚙️ USTAWIENIA ANTI-LAG", headerLeft, _emptyOptions);
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("✕", pgBtnDanger, GUILayout.Width(26f), GUILayout.Height(22f))) {
            antiLagWindow = false;
        }
        GUILayout.EndHorizontal();
        GUILayout.Space(6f);

        GUILayout.BeginVertical(_emptyOptions);
        // Each slider writes directly into a static StaticVariables field, so a change takes
        // effect on the same frame. The interpolation distance cannot go below 1, while the other
        // three can reach 0.
        DrawSliderSetting("Interpolation Reset Distance", ref StaticVariables.interpolationResetDistance, 1f, 20f);
        DrawSliderSetting("Ball Reset Distance", ref StaticVariables.antiLagResetDistanceBall, 0f, 20f);
        DrawSliderSetting("Hero Reset Distance", ref StaticVariables.antiLagResetDistanceHero, 0f, 20f);
        DrawSliderSetting("Enemy Reset Distance", ref StaticVariables.antiLagResetDistanceEnemy, 0f, 20f);

        GUILayout.Space(10);

        DrawTurboBallSettings();

        GUILayout.Space(10f);
        if (GUILayout.Button("✕ ZAMKNIJ", pgBtnSecondary, GUILayout.Height(30f))) {
            antiLagWindow = false;
        }
        GUILayout.EndVertical();
        GUILayout.EndArea();
        // DragWindow is called after every control, so those controls get their mouse events first
        // and the rest of the window acts as the drag handle.
        GUI.DragWindow();
    }

    void DrawAntiLagWindow_Refactored() {
        Rect rect = _antiLagWindowRect;
        // A zero-sized stored rect means the window has not been placed yet, so it is centered on
        // screen at 470x360.
        if (rect.width <= 0 || rect.height <= 0)
            rect = new Rect((Screen.width - 470f) * 0.5f, (Screen.height - 360f) * 0.5f, 470f, 360f);
        // GUI.Window returns the rect after any drag, and storing it keeps the window where the
        // user moved it. The id 2001 identifies this window among the others.
        _antiLagWindowRect = GUI.Window(2001, rect, AntiLagWindow_Content, "⚙️ Ustawienia Anti-Lag");
    }
    #endregion Anti-Lag Settings Window

}
