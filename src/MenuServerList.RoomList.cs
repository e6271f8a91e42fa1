/*
 * Draws the whole server-list menu in one IMGUI pass. There is a header bar with filter buttons,
 * room and player counts, and replay and quit buttons. Below it, a scrollable room list is built
 * from the parallel hostDataVisible arrays. A sidebar holds join, create and refresh, nick and
 * flag editing, brightness, and buttons that set flags for the side windows. Selection and scroll
 * state live in fields that persist between passes, and a double click found in the row loop
 * reaches the join check later in the same pass through a local flag. The replay button configures
 * UniFileBrowser and uses reflection to bind its open and close callbacks to methods of this
 * class.
 */
using System;
using UnityEngine;
using GameSystem;

public partial class MenuServerList : MonoBehaviour
{
    /// <summary>
    /// Every Begin call below needs its End in the same order on every pass, because GUILayout
    /// throws when layout and repaint passes disagree.
    /// </summary>
    public virtual void DrawMenuServerList() {
// Resets all three tints so a colour set by a previous draw does not leak into this frame.
GUI.color = Color.white;
GUI.backgroundColor = Color.white;
GUI.contentColor = Color.white;
		
// Styles and cached layout options such as _logoBrandStyle and _headerLogoOptions must exist
// before the first GUILayout call that uses them.
InitPremiumStyles();
EnsureMenuServerListStyles();

float sw = Screen.width;
float sh = Screen.height;

// Ambient mist overlay (sci-fi cinematic touch)
DrawFogBackground(sw, sh);

// Sleek HUD Header Background -> semi-transparent smooth bar
GUI.color = new Color(0.04f, 0.06f, 0.09f, 0.72f);
// The header bar is 54 px tall, and the 2 px highlight at y = 53 overlaps its last pixel row so no
// gap shows between them.
GUI.DrawTexture(new Rect(0f, 0f, sw, 54f), Texture2D.whiteTexture);
GUI.color = new Color(0f, 0.9f, 0.8f, 0.9f); // Cyan highlight line
GUI.DrawTexture(new Rect(0f, 53f, sw, 2f), Texture2D.whiteTexture);

GUI.color = Color.white;
GUILayout.BeginArea(new Rect(20f, 7f, sw - 40f, 40f));
GUILayout.BeginHorizontal();

// Brand moderno
GUILayout.Label("<color=#FFFFFF>HEAD</color><color=#00E5FF>GOAL</color> <color=#64748B><size=11>" + StaticVariables.versionName + "</size></color>", _logoBrandStyle, _headerLogoOptions);

// Filter buttons inside header
DrawFilterButton(0, Tr(23).ToUpper(), null, 120);
GUILayout.Space(6f);
// Icons are optional: filter 1 takes icon 0 and filter 2 takes icon 1, and a missing or too-short
// array gives null, so the button is drawn without an icon.
DrawFilterButton(1, Tr(367).ToUpper(), (filterSmallIcons != null && filterSmallIcons.Length > 0) ? filterSmallIcons[0] : null, 120);
GUILayout.Space(6f);
DrawFilterButton(2, Tr(377).ToUpper(), (filterSmallIcons != null && filterSmallIcons.Length > 1) ? filterSmallIcons[1] : null, 120);

GUI.backgroundColor = Color.white;
GUILayout.FlexibleSpace();

// Glow server and players count stats
GUILayout.Label(string.Format("<color=#00E5FF><b>{0}</b></color> <color=#94A3B8>SERWERÓW</color>  •  <color=#00E5FF><b>{1}</b></color> <color=#94A3B8>GRACZY</color>   ",
    roomsCount,
    playersCount), _logoCountStyle, _headerCountOptions);

// Tr(126) is also used as the file browser title in OpenReplayWindowWithFallback, so both show the
// same text.
if (GUILayout.Button("► " + Tr(126).ToUpper(), styleBtnSecondary, _headerButtonOptions)) {
    OpenReplayWindowWithFallback();
}
GUILayout.Space(6f);
if (GUILayout.Button("✕ " + Tr(147).ToUpper(), styleBtnDanger, _quitButtonOptions)) {
    Application.Quit();
}

GUILayout.EndHorizontal();
GUILayout.EndArea();

// ===| DYNAMIC SCALING CENTERED SERVER LIST |===
float listTotalWidth = Mathf.Min(1560f, sw - 48f);
// The list fills the screen minus header and margins but never drops below 340 px; for example, sh
// = 720 gives 720 - 170 = 550.
float listTotalHeight = Mathf.Max(340f, sh - 170f);

// Rows that fit below the 40 px reserved for the header; with a 550 px list and a positionHeight
// of 30, (550 - 40) / 30 = 17, which lies inside the clamp range of 8 to 44.
visibleCount = Mathf.Clamp(Mathf.FloorToInt((listTotalHeight - 40f) / positionHeight), 8, 44);

// Centres the list-plus-sidebar block horizontally; the width is capped at 1560 px, with at least
// 24 px kept on each side.
float cardMarginX = (sw - listTotalWidth) * 0.5f;
float cardMarginY = 74f;

// 264 = the 250 px sidebar plus the 14 px gap it is placed at, after mapListArea.xMax.
float listWidth = listTotalWidth - 264f; // leaving room on right for Sidebar controls
Rect mapListArea = new Rect(cardMarginX, cardMarginY, listWidth, listTotalHeight);

// Card background with smooth translucent style
GUI.color = new Color(0.05f, 0.07f, 0.11f, 0.62f);
GUI.DrawTexture(mapListArea, Texture2D.whiteTexture);
GUI.color = Color.white;
GUI.Box(mapListArea, "", styleOutline);

// Header row
int headerHeight = 32;
if (hostDataVisible != null && hostDataVisible.Length > visibleCount) {
    // The value is the index of the first visible row; with a thumb size of visibleCount, the
    // largest reachable value is Length - visibleCount, so the last page stays full. The cast to
    // int drops fractions while dragging.
    serverListScrollPosition = (int)GUI.VerticalScrollbar(new Rect(mapListArea.xMax - 14f, mapListArea.y + headerHeight, 10f, visibleCount * positionHeight), (float)serverListScrollPosition, (float)visibleCount, 0f, (float)hostDataVisible.Length);
} else {
    // Resets the offset when everything fits, so a list that shrank does not start past its end.
    serverListScrollPosition = 0;
}

// Inset 10 px on the left and 24 px in total width, which keeps rows clear of the 10 px scrollbar
// drawn at xMax - 14.
GUILayout.BeginArea(new Rect(mapListArea.x + 10f, mapListArea.y, mapListArea.width - 24f, mapListArea.height));

// Header Row
GUILayout.BeginHorizontal(_headerHeaderRowOptions);
GUILayout.Space(10f);
GUILayout.Label("<b>" + Tr(28).ToUpper() + "</b>", _headerLabelStyle, new GUILayoutOption[2]{
    GUILayout.Width(listWidth - 230f),
    GUILayout.Height(headerHeight)
});
GUILayout.Label("<b>" + Tr(29).ToUpper() + "</b>", _headerLabelCenterStyle, _headerTr29Options);
GUILayout.Label("<b>HASŁO</b>", _headerLabelCenterStyle, _headerHasloOptions);
GUILayout.Label("<b>" + Tr(30).ToUpper() + "</b>", _headerLabelCenterStyle, _headerTr30Options);
GUILayout.EndHorizontal();
GUI.color = new Color(1f, 1f, 1f, 0.1f);
// Coordinates inside the area are relative to it, so this divider sits at y = 31, just under the
// 32 px header row.
GUI.DrawTexture(new Rect(0f, (float)(headerHeight - 1), mapListArea.width - 24f, 1f), Texture2D.whiteTexture);
GUI.color = Color.white;

// Actual server rows display
bool doubleClicked = false;
if (hostDataVisible != null && hostDataVisible.Length != 0) {
    for (int i = serverListScrollPosition; i < serverListScrollPosition + visibleCount; i++) {
        // Stops when the window runs past the end of a short list, or if the offset were negative.
        if (i >= hostDataVisible.Length || i < 0) {
            break;
        }
        // Row rect in area-local coordinates; for example, with scroll 5 and i = 7, y = 32 + 2 *
        // positionHeight.
        Rect rowRect = new Rect(0f, (float)(headerHeight + (i - serverListScrollPosition) * positionHeight), mapListArea.width - 24f, (float)positionHeight);
        bool hovered = rowRect.Contains(Event.current.mousePosition);
        // Only a left-button press inside this row counts. A press on the already selected row
        // while selectedTime is at most 0.4, or one the OS reports as a double click, sets
        // doubleClicked. selectedTime = 99 then keeps a third click from repeating the join, and
        // any other press just moves the selection and restarts the timer.
        if ((Event.current.type == EventType.MouseDown && Event.current.button == 0) && hovered) {
            if (selectedServer == i && (selectedTime <= 0.4f || Event.current.clickCount >= 2)) {
                doubleClicked = true;
                selectedTime = 99f;
            } else {
                selectedServer = i;
                selectedTime = 0f;
            }
            mouseDown = false;
        }
        bool isSelected = i == selectedServer;

        // Premium Row Highlight Effects (Selected / Hover glow style)
        if (isSelected) {
            GUI.color = new Color(0f, 0.9f, 0.8f, 0.20f);
            GUI.DrawTexture(rowRect, Texture2D.whiteTexture);
            GUI.color = new Color(0f, 0.9f, 0.8f, 1.0f);
            GUI.DrawTexture(new Rect(rowRect.x, rowRect.y, 3f, rowRect.height), Texture2D.whiteTexture);
            GUI.color = Color.white;
        } else if (hovered) {
            GUI.color = new Color(1f, 1f, 1f, 0.08f);
            GUI.DrawTexture(rowRect, Texture2D.whiteTexture);
            GUI.color = Color.white;
        }

        // The toggle only draws the "ListPosition" row look; its return value is ignored, because
        // selection is handled by the mouse check above.
        GUI.Toggle(rowRect, isSelected, "", "ListPosition");
        if (hostDataVisibleShowDarker[i]) {
            GUI.enabled = false;
        }

        GUILayout.BeginArea(new Rect(rowRect.x + 10f, rowRect.y, rowRect.width - 10f, rowRect.height));
        GUILayout.BeginHorizontal();

        // A null room name is drawn as empty rather than passed on.
        string colorizedName = StaticVariables.ColorsToHTML(hostDataVisible[i].gameName ?? "", true);
        GUILayout.Label("<color=" + (isSelected ? "#00E5FF" : "#F8FAFC") + ">" + colorizedName + "</color>", _rowLabelStyle, new GUILayoutOption[2] {
            GUILayout.Width(listWidth - 230f),
            GUILayout.Height(rowRect.height)
        });

        // Players capacity with color coding
        int conn = hostDataVisible[i].connectedPlayers;
        int lim = hostDataVisible[i].playerLimit;
        // Full rooms are red, empty ones grey and others green; for example, 10/10 is red, 0/10
        // grey and 3/10 green.
        string playersHtml = conn >= lim ? "#F43F5E" : (conn == 0 ? "#64748B" : "#10B981");
        GUILayout.Label($"<color={playersHtml}>{conn}</color><color=#64748B>/{lim}</color>", _rowLabelCenterStyle, new GUILayoutOption[2] {
            GUILayout.Width(65f),
            GUILayout.Height(rowRect.height)
        });

        // Password Lock
        GUILayout.Label(hostDataVisible[i].passwordProtected ? "<color=#FBBF24>🔒</color>" : "<color=#475569>-</color>", _rowLabelCenterStyle, new GUILayoutOption[2] {
            GUILayout.Width(35f),
            GUILayout.Height(rowRect.height)
        });

        // Flag image centering
        if (i < hostDataVisibleFlagsTextures.Length && hostDataVisibleFlagsTextures[i] != null) {
            // The flexible spaces above and below centre the 24x16 flag vertically in the row
            // height.
            GUILayout.BeginVertical(new GUILayoutOption[]{ GUILayout.Width(28f), GUILayout.Height(rowRect.height) });
            GUILayout.FlexibleSpace();
            GUILayout.Label(hostDataVisibleFlagsTextures[i], new GUILayoutOption[2] {
                GUILayout.Width(24f),
                GUILayout.Height(16f)
            });
            GUILayout.FlexibleSpace();
            GUILayout.EndVertical();
        } else {
            // An empty 28 px slot keeps the ping column aligned when a room has no flag texture.
            GUILayout.Space(28f);
        }

        // Ping column
        if (i < hostDataVisiblePing.Length && hostDataVisiblePingIsDone[i] && (object)(hostDataVisiblePing[i]) != null && hostDataVisiblePing[i].isDone) {
            // A ping is shown only when both the hostDataVisiblePingIsDone flag and the ping
            // object report done; otherwise the row shows "...".
            int timeMs = hostDataVisiblePing[i].time;
            // Under 60 ms is green, 60 to 119 amber and 120 or more red; for example, 59 is green
            // and 120 red.
            string pingHtml = timeMs < 60 ? "#10B981" : (timeMs < 120 ? "#FBBF24" : "#F43F5E");
            GUILayout.Label($"<color={pingHtml}>{timeMs}</color><color=#64748B>ms</color>", _rowLabelCenterStyle, new GUILayoutOption[2] {
                GUILayout.Width(60f),
                GUILayout.Height(rowRect.height)
            });
        } else {
            GUILayout.Label("<color=#475569>...</color>", _rowLabelCenterStyle, new GUILayoutOption[2] {
                GUILayout.Width(60f),
                GUILayout.Height(rowRect.height)
            });
        }
        GUILayout.EndHorizontal();
        GUILayout.EndArea();
        if (hostDataVisibleShowDarker[i]) {
            GUI.enabled = true;
        }
    }
} else {
    // Premium Empty State for no servers found
    GUI.Label(new Rect(0f, (float)headerHeight, mapListArea.width - 24f, mapListArea.height - headerHeight), "<color=#94A3B8>Brak aktywnych serwerów — stwórz własny pokój!</color>", _emptyStateStyle);
}

GUILayout.EndArea();


		
// ===| PREMIUM RIGHT COLUMN (SIDEBAR) |===
Rect sidebarArea = new Rect(mapListArea.xMax + 14f, cardMarginY, 250f, listTotalHeight);

// Sidebar Background
GUI.color = new Color(0.05f, 0.07f, 0.11f, 0.62f);
GUI.DrawTexture(sidebarArea, Texture2D.whiteTexture);
GUI.color = Color.white;
GUI.Box(sidebarArea, "", styleOutline);

GUILayout.BeginArea(new Rect(sidebarArea.x + 14f, sidebarArea.y + 14f, sidebarArea.width - 28f, sidebarArea.height - 28f));

// ========== PRIMARY ACTION buttons ==========
bool validServerSelected = selectedServer >= 0 && hostDataVisible != null && selectedServer < hostDataVisible.Length;

GUIStyle btnJoinStyle = validServerSelected ? styleBtnPrimary : styleBtnSecondary;

string joinLabel = validServerSelected
    ? "<b>" + Tr(32).ToUpper() + "</b>\n<color=#041014><size=10>ROZPOCZNIJ GRĘ</size></color>"
    : "<color=#64748B><b>" + Tr(32).ToUpper() + "</b>\n<size=10>WYBIERZ SERWER</size></color>";

// The join path runs on a button click or on a double click found in the row loop during this
// pass.
if (GUI.Button(GUILayoutUtility.GetRect(222f, 52f), joinLabel, btnJoinStyle) || doubleClicked) {
    if (validServerSelected) {
        mouseDown = false;
        selectedTime = 99f;

        // Password-protected rooms switch to the password state with an empty entry and request
        // focus for the field. Application.ExternalCall calls a JavaScript function of the hosting
        // web page.
        if (hostDataVisible[selectedServer].passwordProtected) {
            setPasswordFieldFocus = true;
            enteredPassword = "";
            menuState = MenuState.EnterPassword;
            Application.ExternalCall("ShowDiv", new object[2] { "divLoad", 0 });
        } else {
            JoinRoom();
        }
    }
}

GUILayout.Space(8f);
if (GUILayout.Button("+ " + Tr(34).ToUpper(), styleBtnSecondary, new GUILayoutOption[]{ GUILayout.Height(36f) })) {
    menuState = MenuState.CreateRoom;
    Application.ExternalCall("ShowDiv", new object[2] { "divLoad", 0 });
    Application.ExternalCall("ShowDiv", new object[2] { "divSaveSpecial", 1 });
    // A default room name is derived from the nick only when none is set yet, so a name the player
    // typed before is kept.
    if (string.IsNullOrEmpty(roomName)) {
        roomName = StaticVariables.ColorsToHTML(StaticVariables.nick, true) + "'s room";
    }
}

GUILayout.Space(6f);
if (GUILayout.Button("⟳ " + Tr(33).ToUpper(), styleBtnSecondary, _refreshButtonOptions)) {
    ListRefresh();
}

GUILayout.Space(18f);

// ========== PLAYER PROFILE ==========
DrawPremiumHeader("<color=#94A3B8>TWÓJ PROFIL</color>", 222f);
GUILayout.Space(8f);

GUILayout.Label("<b>NICKNAME</b>", _subtitleStyle, _emptyLabelOptions);
string currentNick = StaticVariables.nick;
// The field limits input to maxLengthNick characters. Validation and the prefs save run only when
// the text changed this pass, not every frame.
StaticVariables.nick = GUILayout.TextField(StaticVariables.nick, StaticVariables.maxLengthNick, styleInputPremium, _nickTextFieldOptions);
if (currentNick != StaticVariables.nick)
{
    StaticVariables.nick = StaticVariables.ValidateNick(StaticVariables.nick, false);
    SavePlayerPrefs();
}

GUILayout.Space(2f);
GUILayout.Label("podgląd: " + ColorizeNick(StaticVariables.nick), _nickPreviewStyle, _nickPreviewOptions);

GUILayout.Space(4f);
DrawNickPresetsButtons();

GUILayout.Space(10f);

GUILayout.Label("<b>KOD FLAGI</b>", _subtitleStyle, _emptyLabelOptions);
string currentFlag = StaticVariables.countryCode;
GUILayout.BeginHorizontal();
// The code is cut to 2 characters and upper-cased on each pass, and SetFlagCode runs only when the
// result differs from the previous value.
StaticVariables.countryCode = GUILayout.TextField(StaticVariables.countryCode, 2, styleInputPremium, _flagButtonOptions).ToUpper();
GUILayout.Space(6f);
DrawFlagPreviewBox(80f, 44f);
GUILayout.EndHorizontal();
if (currentFlag != StaticVariables.countryCode) SetFlagCode(StaticVariables.countryCode);

GUILayout.Space(8f);

// ========== CONTROLS ==========
if (gameBrightness < 0f)
{
    // A negative brightness means it has not been loaded yet; the first pass reads the saved
    // value, defaulting to 1. Ambient light is brightness times 0.5, so 1 gives 0.5 grey and the
    // slider maximum of 2 gives full white.
    gameBrightness = PlayerPrefs.GetFloat("gameBrightness", 1f);
    RenderSettings.ambientLight = new Color(gameBrightness * 0.5f, gameBrightness * 0.5f, gameBrightness * 0.5f, 1f);
}

GUILayout.Label("<b>JASNOŚĆ: " + Mathf.RoundToInt(gameBrightness * 100f).ToString() + "%</b>", _subtitleStyle, _emptyLabelOptions);
float newGameBrightness = GUILayout.HorizontalSlider(gameBrightness, 0.2f, 2f);
// The 0.001 threshold skips float noise, so prefs are written only when the slider really moved;
// each real move writes and saves at once.
if (Mathf.Abs(newGameBrightness - gameBrightness) > 0.001f)
{
    gameBrightness = newGameBrightness;
    RenderSettings.ambientLight = new Color(gameBrightness * 0.5f, gameBrightness * 0.5f, gameBrightness * 0.5f, 1f);
    PlayerPrefs.SetFloat("gameBrightness", gameBrightness);
    PlayerPrefs.Save();
}
GUILayout.Space(12f);

if (GUILayout.Button("<b>⚙  OPCJE</b>", styleBtnPrimary, _brightnessButtonOptions2))
{
    showOptions = true;
}

GUILayout.Space(6f);
if (GUILayout.Button(hasChangelogNews ? "<b>📋  CO NOWEGO</b> <color=#FBBF24>●</color>" : "📋  CO NOWEGO", styleBtnSecondary, _headerLabelOptions))
{
    showChangelog = true;
    MarkChangelogSeen();
}

GUILayout.Space(6f);
if (GUILayout.Button("📜  HISTORIA (pokoje / turnieje)", styleBtnSecondary, _headerLabelOptions))
{
    // Each of History, Typer and Commands clears the other two flags.
    showHistory = true;
    showTyper = false;
    showCommands = false;
}

GUILayout.Space(6f);
if (GUILayout.Button("🎯  TYPER", styleBtnSecondary, _headerLabelOptions))
{
    showTyper = true;
    showHistory = false;
    showCommands = false;
}

GUILayout.Space(6f);
if (GUILayout.Button("⌨  KOMENDY", styleBtnSecondary, _headerLabelOptions))
{
    showCommands = true;
    showHistory = false;
    showTyper = false;
}

GUILayout.FlexibleSpace();

if (ShopManager.instance != null && ShopManager.instance.RoomListTranslationList(6, 222, 70))
{
    // Prefs are saved only when the shop drawing call returns true.
    SavePlayerPrefs();
}

GUILayout.EndArea();
// The side windows are drawn after the sidebar area ends, so they use screen coordinates and are
// drawn over the list and sidebar.
DrawNickPresetsWindow();
DrawFontWindow();
DrawOptionsWindow();
DrawChangelogWindow();
DrawHistoryWindow();
DrawTyperWindow();
DrawCommandsWindow();
    }



    private string Tr(int id) {
        return BaseMonoSingleton<TranslationSystem>.inst.GetString(id);
    }
    /// <summary>
    /// targetField is passed by ref, so typing writes straight back into the caller's string.
    /// onSave runs only on a click of the save button, and the background tint is reset to white on
    /// every path.
    /// </summary>
    private void DrawInputFieldSection(string label, ref string targetField, int maxLength, Action onSave)
    {
        GUI.backgroundColor = new Color(0f, 0f, 0f, 0.5f);
        GUILayout.Label("<color=#A0B0C0><size=11><b>" + label + "</b></size></color>", "Box", new GUILayoutOption[0]);
        GUI.backgroundColor = Color.white;

        GUILayout.BeginHorizontal();
        GUI.backgroundColor = new Color(0.1f, 0.1f, 0.1f, 1f);
        targetField = GUILayout.TextField(targetField, maxLength, new GUILayoutOption[]
        {
            GUILayout.Height(28f),
            GUILayout.Width(95f)
        });
        GUI.backgroundColor = new Color(0.2f, 0.8f, 0.3f, 1f);
        if (GUILayout.Button("<b>ZAPISZ</b>", new GUILayoutOption[] { GUILayout.Height(28f) }))
        {
            onSave();
        }
        GUI.backgroundColor = Color.white;
        GUILayout.EndHorizontal();
    }
    private void OpenReplayWindowWithFallback() {
                menuState = MenuState.OpenReplayDialog;

        // Aktywuj UniFileBrowser
        if ((UnityEngine.Object)UniFileBrowser.use == (UnityEngine.Object)null)
            UniFileBrowser.use = (UniFileBrowser)UnityEngine.Object.FindObjectOfType(typeof(UniFileBrowser));
        
        // UniFileBrowser.use caches the instance; the scene is searched only when it is empty, and
        // the method stops with an error log if no component exists.
        if ((UnityEngine.Object)UniFileBrowser.use == (UnityEngine.Object)null)
        {
            UnityEngine.Debug.LogError("Nie znaleziono komponentu UniFileBrowser w grze!");
            return;
        }
        
        // Both the GameObject and the component are switched on, so a browser that was disabled
        // can still draw.
        UniFileBrowser.use.gameObject.SetActive(true);
        UniFileBrowser.use.enabled = true;

        try
        {
            // Skonfiguruj ścieżkę domyślną
            if (string.IsNullOrEmpty(StaticVariables.defFilePath) || !System.IO.Directory.Exists(StaticVariables.defFilePath))
            {
                UniFileBrowser.use.SetDefaultPath();
                StaticVariables.defFilePath = UniFileBrowser.use.filePath;
            }
            UniFileBrowser.use.filePath = StaticVariables.defFilePath;
            UniFileBrowser.use.defaultFileName = string.Empty;
            UniFileBrowser.use.SetFileWindowSize(new Vector2(500f, 500f));
        }
        catch (System.Exception)
        {
        }

        // Wywołaj dialog OpenFileWindow za pomocą refleksji, z delegatem ładującym replay
        try
        {
            // Finds the one-parameter, delegate-typed OpenFileWindow overload and binds it to
            // OpenReplayFromDisk. A null method or a signature that does not match the delegate
            // type makes CreateDelegate throw, which is logged below.
            System.Reflection.MethodInfo targetMethod = this.GetType().GetMethod("OpenReplayFromDisk", 
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            
            foreach (System.Reflection.MethodInfo m in typeof(UniFileBrowser).GetMethods(
                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
            {
                if (m.Name == "OpenFileWindow")
                {
                    System.Reflection.ParameterInfo[] pars = m.GetParameters();
                    if (pars.Length == 1 && typeof(System.Delegate).IsAssignableFrom(pars[0].ParameterType))
                    {
                        System.Delegate del = System.Delegate.CreateDelegate(pars[0].ParameterType, this, targetMethod);
                        m.Invoke(UniFileBrowser.use, new object[] { del });
                        break;
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            UnityEngine.Debug.LogError("Błąd OpenFileWindow: " + ex.Message);
        }

        // Wywołaj SendWindowCloseMessage z delegatem usuwającym okno
        try
        {
            // A parameterless OpenReplayCancel is preferred; if there is none, any overload by
            // that name is taken.
            System.Reflection.MethodInfo closeMethod = this.GetType().GetMethod("OpenReplayCancel",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance,
                null, System.Type.EmptyTypes, null);
                
            if (closeMethod == null)
                closeMethod = this.GetType().GetMethod("OpenReplayCancel",
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);

            foreach (System.Reflection.MethodInfo m in typeof(UniFileBrowser).GetMethods(
                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
            {
                if (m.Name == "SendWindowCloseMessage")
                {
                    System.Reflection.ParameterInfo[] pars = m.GetParameters();
                    if (pars.Length == 1 && typeof(System.Delegate).IsAssignableFrom(pars[0].ParameterType))
                    {
                        // Sprawdź dynamicznie sygnaturę Action lub Action<string>
                        try
                        {
                            // If the browser's delegate type does not fit OpenReplayCancel, for
                            // example because it passes a string, binding throws and
                            // OpenReplayCancelStr is tried instead.
                            System.Delegate delCancel = System.Delegate.CreateDelegate(pars[0].ParameterType, this, closeMethod);
                            m.Invoke(UniFileBrowser.use, new object[] { delCancel });
                            break;
                        }
                        catch
                        {
                            // Spróbuj innej metody z wildcard stringiem (Action<string>)
                            System.Reflection.MethodInfo altMethod = this.GetType().GetMethod("OpenReplayCancelStr",
                                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                            if (altMethod != null)
                            {
                                System.Delegate del = System.Delegate.CreateDelegate(pars[0].ParameterType, this, altMethod);
                                m.Invoke(UniFileBrowser.use, new object[] { del });
                                break;
                            }
                        }
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            UnityEngine.Debug.LogWarning("Błąd SendWindowCloseMessage: " + ex.Message);
        }

        // Ustaw tłumaczony tytuł okna
        try
        {
            // The title is set last, after the callbacks; a failure here is ignored and leaves the
            // dialog open.
            UniFileBrowser.use.SetWindowTitle(Tr(126));
        }
        catch (System.Exception) { }
    }
}
