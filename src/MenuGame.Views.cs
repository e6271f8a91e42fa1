/*
 * Draws the game's immediate-mode menu windows, redrawn on every GUI pass and closed by clearing
 * their own bool fields such as linkCopy, playerOptions, help and saveReplayDialog. Most windows
 * first set up the shared premium styles and a dimmer, then get a draggable rect whose position is
 * kept in a per-window field. The stadium and ball pickers build lists of allowed indexes and
 * lookup callbacks for DrawSelectorWindow, then hand the chosen index to ApplyStartGameAction.
 * Saving a replay runs in order: confirmation modal, OpenSaveReplayDialog, the centred
 * file-browser backdrop, then SaveReplayToDisk writing ReplayManager's bytes.
 */
using System;
using UnityEngine;
using System.IO;

public partial class MenuGame : MonoBehaviour
{
    /// <summary>
    /// Shows the room link in a field the user can select. It offers one button that copies the
    /// link to the system clipboard and one that closes the window by clearing linkCopy.
    /// </summary>
    public virtual void LinkCopy()
    {
        // The pg* styles and textures used below are only safe to read after this set-up call.
        InitPremiumGameStyles();
        DrawPremiumDimmer();

        float width = 440f;
        float height = 210f;
        // The field is passed by ref, so whatever position the helper stores there carries over to
        // the next GUI pass instead of resetting.
        Rect winRect = DraggableWindowRect(ref _linkCopyWindowRect, width, height, 30, new Rect(0,0,0,0));

        // Premium glow backdrop + accent line + modal
        GUI.DrawTexture(new Rect(winRect.x - 6f, winRect.y - 6f, width + 12f, height + 12f), pgTexGlow);
        GUI.Box(winRect, string.Empty, pgStyleModal);
        GUI.Box(new Rect(winRect.x, winRect.y, width, 2f), string.Empty, pgBtnPrimary);

        GUILayout.BeginArea(new Rect(winRect.x + 20f, winRect.y + 18f, width - 40f, height - 36f));
        GUILayout.Label("LINK DO POKOJU", pgStyleHeader, _emptyOptions);
        GUILayout.Space(8f);

        GUILayout.Label("Użyj tego linku, aby zaprosić znajomych bezpośrednio do gry.", new GUIStyle(GUI.skin.label) { alignment = TextAnchor.MiddleCenter, fontSize = 12, normal = { textColor = new Color(0.75f, 0.8f, 0.85f) } }, _emptyOptions);
        GUILayout.Space(12f);

        GUILayout.BeginHorizontal(_emptyOptions);
        GUILayout.Label("URL:", new GUILayoutOption[] { GUILayout.Width(35f) });
        GUI.SetNextControlName("roomLink");
        // The returned text is discarded, so typing does not change roomLink. The field only
        // displays the link and lets the user select it.
        GUILayout.TextField(roomLink, new GUILayoutOption[] { GUILayout.Height(28f) });
        // This runs on every GUI pass, so keyboard focus is taken back to the link field each time
        // the window is drawn.
        GUI.FocusControl("roomLink");
        GUILayout.EndHorizontal();

        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal(_emptyOptions);
        if (GUILayout.Button("Zamknij", pgBtnSecondary, new GUILayoutOption[] { GUILayout.Height(36f) })) linkCopy = false;
        GUILayout.Space(10f);
        if (GUILayout.Button("Kopiuj do schowka", pgBtnPrimary, new GUILayoutOption[] { GUILayout.Height(36f) })) GUIUtility.systemCopyBuffer = roomLink;
        GUILayout.EndHorizontal();
        GUILayout.EndArea();
    }

    /// <summary>
    /// Admin panel for the player at playerOptionsIndex. Each action button sends one AdminAction
    /// call and then closes the window.
    /// </summary>
    public virtual void PlayerOptions()
    {
        InitPremiumGameStyles();
        DrawPremiumDimmer();

        float width = 340f;
        float height = 280f;
        Rect winRect = DraggableWindowRect(ref _playerOptionsWindowRect, width, height, 30, new Rect(0,0,0,0));

        // Premium modal plate
        GUI.Box(winRect, string.Empty, pgStyleModal);
        GUI.Box(new Rect(winRect.x, winRect.y, width, 2f), string.Empty, pgBtnPrimary);

        GUILayout.BeginArea(new Rect(winRect.x + 20f, winRect.y + 20f, width - 40f, height - 40f));
        GameManager players = GameManager.instance;
        string defaultName = "Nieznany Gracz";
        // Guards every later read of players[playerOptionsIndex]. If the index is out of range,
        // the array is missing, or the slot's exist flag is false, the header falls back to
        // defaultName and both role flags read as false.
        bool validPlayer = playerOptionsIndex >= 0 && players != null && players.players != null && 
                           playerOptionsIndex < players.players.Length && players.players[playerOptionsIndex].exist;
        
        if (validPlayer) defaultName = players.players[playerOptionsIndex].nick;

        GUILayout.Label("<color=#00E5FF>" + StaticVariables.ColorsToHTML(defaultName, false) + "</color>", pgStyleHeader);
        GUILayout.Space(20f);

        bool isAdmin = validPlayer && players.players[playerOptionsIndex].isAdmin;
        // The label and the value sent both come from isAdmin. An admin gets a revoke request with
        // false, and anyone else gets a grant request with true.
        if (GUILayout.Button(isAdmin ? "Odbierz uprawnienia Admina" : "Nadaj uprawnienia Admina", pgBtnSecondary, new GUILayoutOption[] { GUILayout.Height(36f) })) 
        { 
            AdminAction("ChangeAdminRightsAt", "RequestChangeAdminRightsAt", playerOptionsIndex, !isAdmin); 
            playerOptions = false; 
        }
        GUILayout.Space(8f);

        bool isHeadadmin = validPlayer && players.players[playerOptionsIndex].headadmin;
        // Only the server sees the headadmin toggle, and only when the slot is valid.
        if (validPlayer && Network.isServer)
        {
            if (GUILayout.Button(isHeadadmin ? "Odbierz Headadmina" : "Nadaj Headadmina", pgBtnSecondary, new GUILayoutOption[] { GUILayout.Height(36f) }))
            {
                // The local headadmin flag is flipped first. The same admin-rights request then
                // carries the new value, so removing headadmin also sends an admin-rights change
                // with false.
                if (isHeadadmin)
                {
                    players.players[playerOptionsIndex].headadmin = false;
                    AdminAction("ChangeAdminRightsAt", "RequestChangeAdminRightsAt", playerOptionsIndex, false);
                }
                else
                {
                    players.players[playerOptionsIndex].headadmin = true;
                    AdminAction("ChangeAdminRightsAt", "RequestChangeAdminRightsAt", playerOptionsIndex, true);
                }
                playerOptions = false;
            }
            GUILayout.Space(8f);
        }

        if (GUILayout.Button("Wyrzuć (Kick)", pgBtnDanger, new GUILayoutOption[] { GUILayout.Height(36f) }))
        {
            AdminAction("KickAt", "RequestKickAt", playerOptionsIndex);
            playerOptions = false;
        }
        GUILayout.Space(8f);

        if (GUILayout.Button("Zbanuj (Ban)", pgBtnDanger, new GUILayoutOption[] { GUILayout.Height(36f) })) 
        { 
            AdminAction("BanAt", "RequestBanAt", playerOptionsIndex); 
            playerOptions = false; 
        }

        GUILayout.FlexibleSpace();
        if (GUILayout.Button("ZAMKNIJ", pgBtnSecondary, new GUILayoutOption[] { GUILayout.Height(40f) })) playerOptions = false;
        GUILayout.EndArea();
    }

    /// <summary>
    /// Tabbed help window. The Close button clears help.
    /// </summary>
    public virtual void HelpWindow()
    {
        InitPremiumGameStyles();
        DrawPremiumDimmer();
        float width = 840f;
        float height = 500f;
        Rect winRect = DraggableWindowRect(ref _helpWindowRect, width, height, 30, new Rect(0,0,0,0));
        GUI.Box(winRect, string.Empty, pgStyleModal);
        GUI.Box(new Rect(winRect.x, winRect.y, width, 2f), string.Empty, pgBtnPrimary);

        GUILayout.BeginArea(new Rect(winRect.x + 30f, winRect.y + 20f, width - 60f, height - 40f));
        GUILayout.Label("POMOC & INFORMACJE", pgStyleHeader);
        GUILayout.Space(20f);

        GUILayout.BeginHorizontal();
        string[] tabs = { "Sterowanie", "FAQ", "Skróty", "Kontakt", "Twórcy" };
        // Clamping keeps a stale or out-of-range helpTab inside 0..4, so the switch below always
        // matches a case. For example, a stored 7 becomes 4.
        helpTab = Mathf.Clamp(helpTab, 0, tabs.Length - 1);
        for (int i = 0; i < tabs.Length; i++)
        {
            bool isSelected = i == helpTab;
            if (GUILayout.Button(tabs[i], isSelected ? pgBtnTabActive : pgBtnTabInactive, new GUILayoutOption[] { GUILayout.Height(35f) })) helpTab = i;
            // GetLastRect returns the button just drawn. A 2px primary-coloured bar is drawn along
            // its bottom edge to underline the active tab.
            if (isSelected) { Rect last = GUILayoutUtility.GetLastRect(); GUI.Box(new Rect(last.x, last.yMax - 2f, last.width, 2f), string.Empty, pgBtnPrimary); }
        }
        GUILayout.EndHorizontal();
        // These coordinates are relative to the GUILayout area, so the divider sits 75px below the
        // area's top and spans its full inner width.
        GUI.Box(new Rect(0f, 75f, width - 60f, 1f), string.Empty, pgStyleOutline);
        GUILayout.Space(20f);

        // The styles are rebuilt on every call. richText lets the tab texts use the inline color
        // and b tags, and richHeader copies it and then overrides the size, weight and colour.
        GUIStyle richText = new GUIStyle(GUI.skin.label) { richText = true, fontSize = 14, wordWrap = true, normal = { textColor = new Color(0.8f, 0.85f, 0.9f, 1f) } };
        GUIStyle richHeader = new GUIStyle(richText) { fontSize = 16, fontStyle = FontStyle.Bold, normal = { textColor = Color.white } };

        // The fixed 300px height keeps long tabs such as the FAQ scrolling inside the window.
        // helpScroll stores the offset between passes.
        helpScroll = GUILayout.BeginScrollView(helpScroll, false, false, new GUILayoutOption[] { GUILayout.Height(300f) });
        switch (helpTab)
        {
            case 0:
                GUILayout.Label("<color=#00E5FF>■</color> STEROWANIE", richHeader);
                GUILayout.Space(10f);
                // The controls text comes from GameManager at runtime. Without an instance, the
                // tab shows only its header.
                if (GameManager.instance != null) GUILayout.Label(GameManager.instance.helpControl, richText);
                break;
            case 1:
                GUILayout.Label("<color=#00E5FF>■</color> NAJCZĘŚCIEJ ZADAWANE PYTANIA", richHeader);
                GUILayout.Space(10f);
                GUILayout.Label("<color=#00E5FF>Q: Jak dołączyć do gry?</color>\nA: Wybierz serwer z listy i kliknij [Dołącz i Graj].\n\n" + "<color=#00E5FF>Q: Jak zmienić piłkę lub boisko?</color>\nA: W menu kliknij [...], albo użyj klawiszy [S] — stadion, [B] — piłka.\n\n" +
                              "<color=#00E5FF>Q: Jak włączyć lub wyłączyć nicki graczy?</color>\nA: Otwórz Opcje klawiszem [O] i zmień przełącznik „Pokaż nicki graczy”.\n\n" + "<color=#00E5FF>Q: Nie wiem, jak dołączyć do społeczności, żeby móc pograć.</color>\nA: Wejdź w zakładkę Kontakt i kliknij „DOŁĄCZ DO DISCORDA”. Znajdziesz tam też link do strony HeadGoal.\n\n" +
                              "<color=#00E5FF>Q: Jak korzystać z turniejów?</color>\nA: Host lub Headadmin otwiera zapisy komendą <color=#00E5FF>!cup 1v</color>, <color=#00E5FF>!cup 2v</color> albo <color=#00E5FF>!cup 3v</color>. Wpisz <color=#00E5FF>!join</color>, aby dołączyć. Gdy gracze są zapisani, host uruchamia turniej komendą <color=#00E5FF>!turniej start</color>. Status sprawdzisz komendą <color=#00E5FF>!turniej</color>, a historię w <b>F7 → Turnieje</b>.\n\n" +
                              "<color=#00E5FF>Q: Jak grać na Multi-Ballu?</color>\nA: Wciśnij klawisz <color=#F43F5E>M</color> podczas rozgrzewki, aby zespawnować więcej piłek.", richText);
                break;
            case 2:
                GUILayout.Label("<color=#00E5FF>■</color> SKRÓTY KLAWISZOWE", richHeader);
                GUILayout.Space(10f);
                GUILayout.Label("<color=#00E5FF>ESC / TAB</color> - Menu\n<color=#00E5FF>O</color> - Opcje\n<color=#00E5FF>H</color> - Pomoc\n<color=#00E5FF>A</color> - AntiLag\n<color=#00E5FF>S</color> - Zmiana Stadionu\n<color=#00E5FF>B</color> - Zmiana Piłki\n<color=#00E5FF>M</color> - Panel Modów (Multi-Ball)\n<color=#00E5FF>F11</color> - Pełny ekran", richText);
                break;
            case 3:
                GUILayout.Label("<color=#00E5FF>■</color> KONTAKT", richHeader);
                GUILayout.Space(10f);
                GUILayout.Label("Masz problem lub sugestię?\nNapisz na: <color=#00E5FF><b>https://contact.example/</b></color>", richText);
                GUILayout.Space(16f);

                GUILayout.BeginHorizontal();
                GUILayout.Label("Jeśli chcesz dołączyć do społeczności HeadGoal", new GUIStyle(richText) { alignment = TextAnchor.MiddleLeft }, new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.Height(34f) });
                if (GUILayout.Button("DOŁĄCZ DO DISCORDA", pgBtnPrimary, new GUILayoutOption[] { GUILayout.Width(190f), GUILayout.Height(34f) })) Application.OpenURL("https://discord.com/invite/INVITE_CODE");
                GUILayout.EndHorizontal();

                GUILayout.Space(10f);
                GUILayout.BeginHorizontal();
                GUILayout.Label("Nieoficjalna strona rozgrywek HeadGoal [HGL]", new GUIStyle(richText) { alignment = TextAnchor.MiddleLeft }, new GUILayoutOption[] { GUILayout.ExpandWidth(true), GUILayout.Height(34f) });
                if (GUILayout.Button("OTWÓRZ LEAGUE.EXAMPLE", pgBtnSecondary, new GUILayoutOption[] { GUILayout.Width(190f), GUILayout.Height(34f) })) Application.OpenURL("https://league.example/");
                GUILayout.EndHorizontal();
                break;
            case 4:
                GUILayout.Label("<color=#00E5FF>■</color> TWÓRCY HEADGOAL", richHeader);
                GUILayout.Space(10f);
                GUILayout.Label("<color=#64748B>Deweloper:</color> Jan Nowak [Zaldatra]", richText);
                break;
        }
        GUILayout.EndScrollView();

        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("✕ ZAMKNIJ", pgBtnSecondary, new GUILayoutOption[] { GUILayout.Width(200f), GUILayout.Height(40f) })) help = false;
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.EndArea();
    }

    /// <summary>
    /// Stadium picker. The allowed stadiums are listed in a fixed display order, and each lookup
    /// callback checks its bounds and returns a fallback instead of throwing.
    /// </summary>
    public virtual void ChangeStadium()
    {
        GUI.color = Color.white; GUI.backgroundColor = Color.white; GUI.contentColor = Color.white;
        // A missing stadium list gives a count of zero instead of a null dereference.
        int stadiumCount = StaticVariables.stadiums != null ? StaticVariables.stadiums.Length : 0;
        int[] allowedIndexes = { 0, 1, 8, 9, 3, 5, 10, 4, 6, 2, 7 };
        
        this.DrawSelectorWindow(true, ref this.pickedStadiumMenu, ref this.pickedStadium, ref this.changeStadium, "🏟\uFE0F Zmiana Stadionu", stadiumCount, (int index, bool selected) => {
            // Previews take two steps: the stadium index selects an entry in
            // StaticVariables.stadiumScreens, and that entry selects a texture in
            // GameManager.stadiumScreens. Either index being out of range returns null.
            if (GameManager.instance != null && GameManager.instance.stadiumScreens != null && StaticVariables.stadiumScreens != null && index >= 0 && index < StaticVariables.stadiumScreens.Length) {
                int screenArrayIndex = StaticVariables.stadiumScreens[index];
                if (screenArrayIndex >= 0 && screenArrayIndex < GameManager.instance.stadiumScreens.Length) return GameManager.instance.stadiumScreens[screenArrayIndex] as Texture2D;
            }
            return null;
        }, (int index) => (StaticVariables.stadiums != null && index >= 0 && index < StaticVariables.stadiums.Length) ? StaticVariables.stadiums[index] : string.Empty, (int index) => (stadiumDescs != null && index >= 0 && index < stadiumDescs.Length) ? stadiumDescs[index] : "Brak opisu.", (int index) => (stadiumSpecs != null && index >= 0 && index < stadiumSpecs.Length) ? stadiumSpecs[index] : string.Empty, delegate() { 
            // Applying keeps the ball that is currently in play and changes only the stadium, to
            // pickedStadium.
            if (GameManager.instance != null) ApplyStartGameAction(GameManager.instance.currentBallIndex, pickedStadium); 
        }, allowedIndexes, true);
    }

    /// <summary>
    /// Ball picker that shows only the category containing the current highlight. The category is
    /// worked out again from pickedBallMenu on every call.
    /// </summary>
    public virtual void ChangeBall()
    {
        GUI.color = Color.white; GUI.backgroundColor = Color.white; GUI.contentColor = Color.white;
        int ballCount = StaticVariables.balls != null ? StaticVariables.balls.Length : 0;

        // The ranges are tested in this order. An index of 42 or more counts as category 3 only
        // when it is below ballCount. Otherwise it falls through to category 0, because it matches
        // neither 24..41 nor 19, 1 or 3.
        if (pickedBallMenu >= 42 && pickedBallMenu < ballCount) ballCategory = 3; 
        else if (pickedBallMenu >= 24 && pickedBallMenu <= 41) ballCategory = 1; 
        else if (pickedBallMenu == 19 || pickedBallMenu == 1 || pickedBallMenu == 3) ballCategory = 2; 
        else ballCategory = 0;

        System.Collections.Generic.List<int> validIndexes = new System.Collections.Generic.List<int>();
        // Category 0 lists 0, then 4..18, then 20..23, then 2 last. Every entry is limited by
        // ballCount, so with ballCount 3 the list is just 0 and 2.
        if (ballCategory == 0) {
            if (ballCount > 0) validIndexes.Add(0);
            for (int i = 4; i <= 18 && i < ballCount; i++) validIndexes.Add(i);
            for (int i = 20; i <= 23 && i < ballCount; i++) validIndexes.Add(i);
            if (ballCount > 2) validIndexes.Add(2);
        } else if (ballCategory == 1) { for (int i = 24; i <= 41; i++) { if (i >= ballCount) break; validIndexes.Add(i); } } 
        else if (ballCategory == 2) { if (ballCount > 19) validIndexes.Add(19); if (ballCount > 1) validIndexes.Add(1); if (ballCount > 3) validIndexes.Add(3); } 
        else if (ballCategory == 3) { for (int i = 42; i < ballCount; i++) validIndexes.Add(i); }

        int[] allowedIndexes = validIndexes.ToArray();
        if (allowedIndexes.Length > 0) {
            // A highlight that is not in the list snaps to the list's first entry. For example,
            // with ballCount 40 and pickedBallMenu 50, the category is 0, the list starts with 0,
            // and the highlight becomes 0. An empty list sets it to -1.
            if (Array.IndexOf(allowedIndexes, pickedBallMenu) < 0) pickedBallMenu = allowedIndexes[0];
        } else pickedBallMenu = -1;

        InitPremiumGameStyles();
        this.DrawSelectorWindow(false, ref this.pickedBallMenu, ref this.pickedBall, ref this.changeBall, "⚽ " + GetSafeTranslationString(210, "Zmiana Piłki"), ballCount, (int index, bool selected) => {
            // Indexes of 42 and above first try a generated preview from the MenuGame component on
            // GameManager's menu object. When that yields nothing, they use the same two-step
            // screen lookup as stadiums.
            if (index >= 42 && GameManager.instance != null && GameManager.instance.menuObject != null) {
                MenuGame menuGame = GameManager.instance.menuObject.GetComponent("MenuGame") as MenuGame;
                if (menuGame != null) {
                    Texture2D preview = menuGame.GetGeneratedBallPreview(index);
                    if (preview != null) return preview;
                }
            }

            if (GameManager.instance != null && GameManager.instance.ballScreens != null && StaticVariables.ballScreens != null && index >= 0 && index < StaticVariables.ballScreens.Length) {
                int screenArrayIndex = StaticVariables.ballScreens[index];
                if (screenArrayIndex >= 0 && screenArrayIndex < GameManager.instance.ballScreens.Length) return GameManager.instance.ballScreens[screenArrayIndex] as Texture2D;
            }
            return null;
        }, delegate(int index) {
            if (StaticVariables.balls == null || index < 0 || index >= StaticVariables.balls.Length) return string.Empty;
            string name = StaticVariables.balls[index] ?? string.Empty;
            // Any casing of that name is shown in one fixed spelling. Every other name is shown
            // exactly as stored.
            if (string.Equals(name, "Fire Ball", StringComparison.OrdinalIgnoreCase)) return "Fire Ball";
            return name;
        }, (int index) => (CachedBallDescriptions != null && index >= 0 && index < CachedBallDescriptions.Length) ? CachedBallDescriptions[index] : "Brak opisu dla tej piłki.", (int index) => string.Empty, delegate() { 
            // Applying uses pickedBall, which the selector fills in, rather than the highlighted
            // pickedBallMenu, and it keeps the current stadium.
            if (GameManager.instance != null) ApplyStartGameAction(pickedBall, GameManager.instance.currentStadiumIndex); 
        }, allowedIndexes, true);
    }

    /// <summary>
    /// Confirming opens the save dialog through OpenSaveReplayDialog. Cancelling only clears
    /// saveReplayConfirmation.
    /// </summary>
    public virtual void SaveReplayConfirmation() => this.DrawCenteredModal(GetSafeTranslationString(125, "Zapisz Powtórkę"), GetSafeTranslationString(94, "Czy chcesz zapisać powtórkę meczu?"), new Action(this.OpenSaveReplayDialog), GetSafeTranslationString(125, "Zapisz"), GetSafeTranslationString(111, "Anuluj"), new Action(() => saveReplayConfirmation = false));

    public virtual void SaveReplayDialog()
    {
        // The box extends 20px past every screen edge so the backdrop covers the whole screen
        // behind the file browser.
        GUI.Box(new Rect(-20f, -20f, Screen.width + 40, Screen.height + 40), "");
        if (UniFileBrowser.use != null)
        {
            Rect rect = UniFileBrowser.use.fileWindowRect;
            // The file window is centred again on every pass, so it stays centred if the screen
            // size changes.
            UniFileBrowser.use.SetFileWindowPosition(new Vector2(Screen.width * 0.5f - rect.width * 0.5f, Screen.height * 0.5f - rect.height * 0.5f));
        }
        if (Input.GetKeyDown(KeyCode.Escape)) saveReplayDialog = false;
    }

    /// <summary>
    /// Writes the pending replay bytes to filePath and stores the browser's current path as the
    /// default for next time.
    /// </summary>
    public virtual void SaveReplayToDisk(string filePath)
    {
        if (ReplayManager.instance != null && ReplayManager.instance.saveBytes != null)
        {
            // FileMode.Create overwrites an existing file or creates a new one. If the write
            // throws, the exception leaves the method before the flag and path updates below.
            using (FileStream fileStream = new FileStream(filePath, FileMode.Create))
            {
                fileStream.Write(ReplayManager.instance.saveBytes, 0, ReplayManager.instance.saveBytes.Length);
            }
            // Clearing the buffer means a second save, without new bytes, writes no file but still
            // closes the dialog and saves the path.
            ReplayManager.instance.saveBytes = null;
        }
        saveReplayDialog = false;
        // The path is read from the file browser rather than from filePath. It is then saved to
        // PlayerPrefs and flushed at once so it survives a restart.
        StaticVariables.defFilePath = UniFileBrowser.use.filePath;
        PlayerPrefs.SetString("defFilePath", StaticVariables.defFilePath);
        PlayerPrefs.Save();
    }

    public virtual void SaveReplayCancel() => saveReplayDialog = false;
    public virtual void Main() { }
}
