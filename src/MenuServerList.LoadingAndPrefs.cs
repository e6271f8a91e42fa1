/*
 * Menu code that draws the replay and match loading screens, persists the player's nick, room and
 * language settings, reorders the host list by country, applies a saved resolution, releases NAT
 * port mappings on quit, and styles and handles the replay open and save dialogs. The Show*
 * methods switch menuState, and the matching Menu* draw method reads that state and the shared
 * fields isJoin and errorMessage. A non-empty errorMessage, seen on a repaint, moves either
 * loading screen to MenuState.Error. Replay file paths pass through UniFileBrowser and are stored
 * in StaticVariables.defFilePath and PlayerPrefs, while the bytes to save come from
 * ReplayManager.saveBytes.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;
using GameSystem;
using Open.Nat;
using NATTraversal;

public partial class MenuServerList : MonoBehaviour
{
    /// <summary>
    /// Draws the replay loading screen: a dimmed backdrop, a glowing centred 400x160 panel with a
    /// cyan top strip and the translated title, then a progress bar while ReplayManager is
    /// downloading.
    /// </summary>
    public virtual void MenuReplayLoading()
    {
        InitRocketLeagueStyles();
        InitPremiumStyles();
        GUI.color = new Color(0.02f, 0.02f, 0.03f, 0.85f);
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);
        GUI.color = Color.white;

        Rect centerRect = new Rect(Screen.width * 0.5f - 200, Screen.height * 0.5f - 80, 400, 160);
        GUI.DrawTexture(new Rect(centerRect.x - 10, centerRect.y - 10, centerRect.width + 20, centerRect.height + 20), texGlowCyan);
        GUI.color = new Color(0.06f, 0.06f, 0.08f, 1f);
        GUI.DrawTexture(centerRect, Texture2D.whiteTexture);
        GUI.color = Color.white;
        GUI.Box(centerRect, string.Empty, styleOutline);
        GUI.color = new Color(0f, 0.9f, 0.8f, 1f);
        GUI.DrawTexture(new Rect(centerRect.x, centerRect.y, centerRect.width, 3), Texture2D.whiteTexture);
        GUI.color = Color.white;

        GUILayout.BeginArea(new Rect(centerRect.x + 10, centerRect.y + 10, centerRect.width - 20, centerRect.height - 20));
        GUILayout.FlexibleSpace();
        GUIStyle titleStyle = new GUIStyle(rlStyleTitle);
        titleStyle.richText = true;
        titleStyle.fontSize = 18;
        titleStyle.alignment = TextAnchor.MiddleCenter;
        GUILayout.Label("<color=#F8FAFC><b>" + Tr(173).ToUpper() + "...</b></color>", titleStyle);
        GUILayout.FlexibleSpace();
        GUILayout.EndArea();

        // The bar and percentage appear only while the download runs; wwwReplay.progress goes from
        // 0 to 1.
        if (ReplayManager.instance.isWwwLoading)
        {
            float currentProgress = ReplayManager.instance.wwwReplay.progress;
            int showPos = 240;
            // Graphics.DrawTexture is called only on Repaint because IMGUI runs this code once for
            // each GUI event, and the other event types would draw nothing useful.
            if (Event.current.type.Equals(EventType.Repaint))
            {
                Graphics.DrawTexture(new Rect(Screen.width * 0.5f - replayBarBlack.width * 0.5f, Screen.height - replayBarBlack.height - showPos + 3, replayBarBlack.width, replayBarBlack.height), replayBarBlack);
                Graphics.DrawTexture(new Rect(Screen.width * 0.5f - kickBarFrameTexture.width * 0.5f, Screen.height - kickBarFrameTexture.height - showPos + 8, kickBarFrameTexture.width, kickBarFrameTexture.height), kickBarFrameTexture);
                // Both the width and the source rect are scaled by progress, so the texture is
                // cropped rather than squeezed. For example, progress 0.37 on a 300 px bar gives a
                // 111 px bar showing the left 37% of the texture.
                Graphics.DrawTexture(new Rect(Screen.width * 0.5f - (replayBar.width) * 0.5f, Screen.height - (replayBar.height) - showPos + 3, replayBar.width * currentProgress, replayBar.height), replayBar, new Rect(0, 0, currentProgress, 1), 0, 0, 0, 0);
            }

            // The label area sits 6 px lower than the bar (+9 against +3), which puts the
            // percentage text roughly inside the bar.
            GUILayout.BeginArea(new Rect(Screen.width * 0.5f - replayBarBlack.width * 0.5f, Screen.height - (replayBarBlack.height) - showPos + 9, replayBarBlack.width, replayBarBlack.height));
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUIStyle percentStyle = new GUIStyle();
            percentStyle.normal.textColor = new Color(0f, 0.9f, 0.8f, 1f);
            percentStyle.fontStyle = FontStyle.Bold;
            // The cast to int truncates the value, so 0.379 shows as "37%" and the label reads
            // "100%" only once progress reaches exactly 1.
            GUILayout.Label(((int)(currentProgress * 100)).ToString() + "%", percentStyle);
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.EndArea();
        }

        // The error check waits for a Repaint so the state changes once the frame is drawn, and
        // the page's ShowDiv function is called through ExternalCall with "divLoad" and 0.
        if (Event.current.type.Equals(EventType.Repaint) && errorMessage != string.Empty)
        {
            menuState = MenuState.Error;
            Application.ExternalCall("ShowDiv", "divLoad", 0);
        }
    }

    /// <summary>
    /// Draws the match loading screen with the same layout as the replay one, but the backdrop and
    /// panel come from textures built by CreateSolidTex on each call, and the bar tracks level
    /// streaming instead of a download.
    /// </summary>
    public virtual void MenuGameLoading()
    {
        GUIStyle roomEntryStyle = new GUIStyle();
        roomEntryStyle.normal.background = CreateSolidTex(4, 4, new Color(0.02f, 0.02f, 0.03f, 0.85f));
        GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty, roomEntryStyle);
        Destroy(roomEntryStyle.normal.background);

        Rect centerRect = new Rect(Screen.width * 0.5f - 200, Screen.height * 0.5f - 80, 400, 160);
        GUIStyle eva = new GUIStyle();
        eva.normal.background = CreateSolidTex(4, 4, new Color(0.06f, 0.06f, 0.08f, 1f));
        GUI.DrawTexture(new Rect(centerRect.x - 10, centerRect.y - 10, centerRect.width + 20, centerRect.height + 20), texGlowCyan);
        GUI.Box(centerRect, string.Empty, eva);
        Destroy(eva.normal.background);
        GUI.Box(centerRect, string.Empty, styleOutline);

        GUIStyle accBar = new GUIStyle();
        accBar.normal.background = CreateSolidTex(4, 4, new Color(0f, 0.9f, 0.8f, 1f));
        GUI.Box(new Rect(centerRect.x, centerRect.y, centerRect.width, 3), string.Empty, accBar);
        Destroy(accBar.normal.background);

        GUILayout.BeginArea(new Rect(centerRect.x + 10, centerRect.y + 10, centerRect.width - 20, centerRect.height - 20));
        GUILayout.FlexibleSpace();
        GUIStyle titleStyle = new GUIStyle(((GUIStyle)"LabelTitle"));
        titleStyle.richText = true;
        titleStyle.alignment = TextAnchor.MiddleCenter;
        GUILayout.Label("<color=#F8FAFC><b>" + Tr(173).ToUpper() + "...</b></color>", titleStyle);
        GUILayout.FlexibleSpace();
        GUILayout.EndArea();

        // This is the streaming progress, from 0 to 1, of the level at build index 2; the bar and
        // label below scale with it the same way as the replay bar.
        var currentProgress = Application.GetStreamProgressForLevel(2);
        int showPos = 240;
        if (Event.current.type.Equals(EventType.Repaint))
        {
            Graphics.DrawTexture(new Rect(Screen.width * 0.5f - replayBarBlack.width * 0.5f, Screen.height - replayBarBlack.height - showPos + 3, replayBarBlack.width, replayBarBlack.height), replayBarBlack);
            Graphics.DrawTexture(new Rect(Screen.width * 0.5f - kickBarFrameTexture.width * 0.5f, Screen.height - kickBarFrameTexture.height - showPos + 8, kickBarFrameTexture.width, kickBarFrameTexture.height), kickBarFrameTexture);
            Graphics.DrawTexture(new Rect(Screen.width * 0.5f - (replayBar.width) * 0.5f, Screen.height - (replayBar.height) - showPos + 3, replayBar.width * currentProgress, replayBar.height), replayBar, new Rect(0, 0, currentProgress, 1), 0, 0, 0, 0);
        }

        GUILayout.BeginArea(new Rect(Screen.width * 0.5f - replayBarBlack.width * 0.5f, Screen.height - (replayBarBlack.height) - showPos + 9, replayBarBlack.width, replayBarBlack.height));
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        
        GUIStyle percentStyle = new GUIStyle();
        percentStyle.normal.textColor = new Color(0f, 0.9f, 0.8f, 1f);
        percentStyle.fontStyle = FontStyle.Bold;
        GUILayout.Label(((int)(currentProgress * 100)).ToString() + "%", percentStyle);
        
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.EndArea();
        // Same error hand-off as the replay screen: on a repaint with a non-empty errorMessage,
        // the state becomes Error.
        if (Event.current.type.Equals(EventType.Repaint) && errorMessage != string.Empty)
        {
            menuState = MenuState.Error;
            UnityEngine.Application.ExternalCall("ShowDiv", "divLoad", 0);
        }
        // isJoin is set by ShowGameLoadingScreen. The join or create call runs on every call of
        // this method after drawing, not just once.
        if (isJoin)
            JoinRoom();
        else
            CreateRoom();
    }

    public virtual void HideSaveReplayConfirmation() => HideSaveReplayConfirmation_Internal();

    /// <summary>
    /// The guard makes sure ShowDiv is called only on the transition into ReplayLoading, not again
    /// when the method is called while already in that state.
    /// </summary>
    public virtual void ShowReplayLoadingScreen()
    {
        if (menuState != MenuState.ReplayLoading)
        {
            menuState = MenuState.ReplayLoading;
            Application.ExternalCall("ShowDiv", "divLoad", 0);
        }
    }

    /// <summary>
    /// isJoin is stored even when the state is already GameLoading, so a later call can switch
    /// between join and create without calling ShowDiv again.
    /// </summary>
    public virtual void ShowGameLoadingScreen(bool message)
    {
        this.isJoin = message;
        if (menuState != MenuState.GameLoading)
        {
            menuState = MenuState.GameLoading;
            Application.ExternalCall("ShowDiv", "divLoad", 0);
        }
    }

    public virtual void LoadPlayerPrefs()
    {
        // Random.Range with int arguments excludes its upper bound, so this adds one digit from 1
        // to 9 and then a number from 1 to 99. For example, 7 and 42 give "Player^742".
        string defName = "Player^" + UnityEngine.Random.Range(1, 10).ToString() + UnityEngine.Random.Range(1, 100).ToString();
        StaticVariables.nick = PlayerPrefs.GetString("nick", defName);
        // A stored nick is validated too, not only the default one.
        StaticVariables.nick = StaticVariables.ValidateNick(StaticVariables.nick, true);
        // The ?? "" keeps roomName non-null if ColorsToHTML returns null.
        roomName = PlayerPrefs.GetString("roomName", StaticVariables.ColorsToHTML(defName, true) ?? "");
        roomMaxPlayers = PlayerPrefs.GetInt("roomMaxPlayers", StaticVariables.defMaxPlayers);
        StaticVariables.defFilePath = PlayerPrefs.GetString("defFilePath", StaticVariables.defFilePath);
        // GetString returns "" when the key is missing, so the uppercased code is at least an
        // empty string.
        StaticVariables.countryCode = PlayerPrefs.GetString("countryCode").ToUpper();
        if (string.IsNullOrEmpty(StaticVariables.countryCode)) StaticVariables.countryCode = "";
        // -1 is the "never saved" marker. It is kept in languageIndexLoadedFromPrefab, while the
        // active index falls back to 0.
        TranslationManager.instance.languageIndexLoadedFromPrefab = PlayerPrefs.GetInt("languageIndex3", -1);
        TranslationSystem.inst.languageIndex = TranslationManager.instance.languageIndexLoadedFromPrefab;
        if (TranslationSystem.inst.languageIndex == -1)
            TranslationSystem.inst.languageIndex = 0;
    }

    /// <summary>
    /// Writes back the values read by LoadPlayerPrefs, using the same keys, including the
    /// "languageIndex3" key name.
    /// </summary>
    public virtual void SavePlayerPrefs()
    {
        PlayerPrefs.SetString("nick", StaticVariables.nick);
        PlayerPrefs.SetString("roomName", roomName);
        PlayerPrefs.SetInt("roomMaxPlayers", roomMaxPlayers);
        PlayerPrefs.SetInt("languageIndex3", TranslationSystem.inst.languageIndex);
    }

    /// <summary>
    /// Shell sort over a[l..r], keyed on the two characters at comment[1] and comment[2], compared
    /// case-insensitively. The gaps run downward and end at 1, so the last pass is a plain
    /// insertion sort. Gaps larger than r - l leave their pass empty.
    /// </summary>
    public virtual void ShellsortHostDataByCountryExcept(HostData[] a, int l, int r, string cc)
    {
        int[] steps = new int[] { 1391376, 463792, 198768, 86961, 33936, 13776, 4592, 1968, 861, 336, 112, 48, 21, 7, 3, 1 };
        // 16 is the length of steps; the two must change together.
        for (int i = 0; i < 16; i++)
        {
            int d = steps[i];
            for (int j = l + d; j <= r; j++)
            {
                HostData tempHostData = a[j];
                int k = j;
                // An element shifts right only when it is greater than the one being placed and
                // its key is not cc, so a cc entry stops the scan. For example, with cc "DE" and
                // keys [DE, US, AT], AT moves past US but stops behind DE, giving [DE, AT, US].
                for (; k >= l + d && ((string.Compare(a[k - d].comment[1].ToString() + a[k - d].comment[2].ToString(), tempHostData.comment[1].ToString() + tempHostData.comment[2].ToString(), true) > 0 &&
                                   (a[k - d].comment[1].ToString() + a[k - d].comment[2].ToString() != cc))); k -= d)
                    a[k] = a[k - d];
                a[k] = tempHostData;
            }
        }
        return;
    }

    /// <summary>
    /// Moves every host whose comment[1] + comment[2] equals cc to the front. Each match found at i
    /// is swapped with the first earlier non-matching entry, so after step i all matches in 0..i
    /// come first. The entry that is swapped out moves later, so the order of the other hosts is
    /// not kept. For example, with cc "DE", [US, DE, FR, DE] becomes [DE, US, FR, DE] and then [DE,
    /// DE, FR, US]. Every comment needs at least three characters.
    /// </summary>
    public virtual void LocalFlagsFirst(HostData[] hostData, string cc)
    {
        for (int i = 0; i < hostData.Length; i++)
            if (hostData[i].comment[1].ToString() + hostData[i].comment[2].ToString() == cc)
                for (int m = 0; m < i; m++)
                    if (hostData[m].comment[1].ToString() + hostData[m].comment[2].ToString() != cc)
                    {
                        HostData tempHostData = hostData[i];
                        hostData[i] = hostData[m];
                        hostData[m] = tempHostData;
                        break;
                    }
    }

    /// <summary>
    /// Deactivates every scene object and then enables exactly one of them, chosen by
    /// StaticVariables.filterNumber.
    /// </summary>
    public virtual void ChangeSceneObject()
    {
        for (int i = 0; i < sceneObjects.Length; i++)
            sceneObjects[i].active = false;

        // Filter 0 and filter 1 both select sceneObjects[0]. Any other value n selects n - 1; for
        // example, filter 3 enables sceneObjects[2].
        if (StaticVariables.filterNumber == 0)
        {
            sceneObjects[0].active = true;
            return;
        }

        sceneObjects[StaticVariables.filterNumber - 1].active = true;
    }

    /// <summary>
    /// Callback for a router port mapping attempt. It only logs, either the failure or the public
    /// port and protocol.
    /// </summary>
    public virtual void OnPortMappingDone(Mapping mapping, bool isError)
    {
        if (isError)
        {
            Debug.Log("Port mapping failed");
            return;
        }
        Debug.Log("Port " + mapping.PublicPort + " mapped (" + mapping.Protocol + ")");
    }

    /// <summary>
    /// Mappings are removed only once NAT device discovery has finished. Any exception is swallowed
    /// so it cannot interrupt the quit.
    /// </summary>
    public virtual void OnApplicationQuit()
    {
        if (natHelper.isDoneFindingNATDevice)
        {
            try
            {
                natHelper.RemoveAllPortMappings();
            }
            catch { }
        }
    }

    /// <summary>
    /// Applies the saved resolution in fullscreen. The first pass counts modes of at least 960x600
    /// so the arrays can be sized, and the second fills filStr with "WxH" labels and filInd with
    /// each mode's index in Screen.resolutions.
    /// </summary>
    public virtual void LoadAndSetResolution()
    {
        int countMatch = 0;
        for (int i = 0; i < Screen.resolutions.Length; i++)
            if (Screen.resolutions[i].width >= 960 && Screen.resolutions[i].height >= 600) countMatch++;
        int k = 0;
        var filStr = new string[countMatch];
        var filInd = new int[countMatch];
        for (int j = 0; j < Screen.resolutions.Length; j++)
            if (Screen.resolutions[j].width >= 960 && Screen.resolutions[j].height >= 600)
            {
                filStr[k] = Screen.resolutions[j].width.ToString() + "x" + Screen.resolutions[j].height.ToString();
                filInd[k] = j;
                k++;
            }

        // The saved values default to 0, which no mode matches, so without saved values the choice
        // stays at the last filtered mode.
        int resWidth = PlayerPrefs.GetInt("resWidth", 0);
        int resHeight = PlayerPrefs.GetInt("resHeight", 0);
        int resRefreshRate = PlayerPrefs.GetInt("resRefreshRate", 0);
        int indResList = filStr.Length - 1;
        if (indResList < 0) indResList = 0;
        // A match needs width, height and refresh rate to all be equal. For example, a saved
        // 1920x1080 at 60 picks that exact mode and not 1920x1080 at 144.
        for (int i = 0; i < filStr.Length; i++)
            if (Screen.resolutions[filInd[i]].width == resWidth && Screen.resolutions[filInd[i]].height == resHeight && Screen.resolutions[filInd[i]].refreshRate == resRefreshRate)
            {
                indResList = i;
                break;
            }
        // In windowed mode nothing is changed.
        if (Screen.fullScreen && filInd.Length > 0) Screen.SetResolution(Screen.resolutions[filInd[indResList]].width, Screen.resolutions[filInd[indResList]].height, Screen.fullScreen, Screen.resolutions[filInd[indResList]].refreshRate);
    }

    /// <summary>
    /// Dims the screen, restyles the UniFileBrowser skin to the menu's dark and cyan look, then
    /// centres the file window and draws a glow around it. Both opening and saving use it.
    /// </summary>
    public virtual void OpenReplayDialog()
    {
        InitPremiumStyles();
        GUI.color = new Color(0.02f, 0.02f, 0.03f, 0.85f);
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);
        GUI.color = Color.white;

        UniFileBrowser dialog = UniFileBrowser.use;
        if (dialog != null)
        {
            // The skin is renamed to "PremiumFileBrowserSkin" at the end of this block, so the
            // textures are built and the styles replaced only the first time the dialog is drawn.
            if (dialog.guiSkin != null && dialog.guiSkin.name != "PremiumFileBrowserSkin")
            {
                Color cyan = new Color(0f, 0.9f, 0.8f, 1f);
                Color darkNav = new Color(0.06f, 0.06f, 0.08f, 1f);
                Color frameStroke = new Color(0.15f, 0.18f, 0.22f, 1f);
                Color textWhite = new Color(0.94f, 0.96f, 0.99f, 1f);
                Color textDark = new Color(0.04f, 0.05f, 0.07f, 1f);

                // This 16x16 window texture has a cyan band on rows y >= 13, which are the top
                // three rows because Texture2D rows start at the bottom. It has a frame colour on
                // the left, right and bottom edges and a dark fill inside.
                Texture2D emptyWindowTex = new Texture2D(16, 16, TextureFormat.ARGB32, false);
                Color[] pixels = new Color[16 * 16];
                for (int y = 0; y < 16; y++)
                {
                    for (int x = 0; x < 16; x++)
                    {
                        if (y >= 13) { pixels[y * 16 + x] = cyan; }
                        else if (x == 0 || x == 15 || y == 0) { pixels[y * 16 + x] = frameStroke; }
                        else { pixels[y * 16 + x] = darkNav; }
                    }
                }
                emptyWindowTex.SetPixels(pixels);
                emptyWindowTex.Apply();

                Texture2D normalBox = CreateOutlineTex(16, 16, new Color(0.04f, 0.05f, 0.07f, 1f), frameStroke);
                Texture2D normalButton = CreateOutlineTex(16, 16, new Color(0.05f, 0.07f, 0.1f, 1f), frameStroke);
                Texture2D hoverTexture = CreateOutlineTex(16, 16, new Color(0.12f, 0.16f, 0.21f, 1f), cyan);
                Texture2D activeTexture = CreateSolidTex(4, 4, cyan);
                Texture2D focusedTex = CreateOutlineTex(16, 16, new Color(0.04f, 0.05f, 0.07f, 1f), cyan);
                Texture2D hoverRowTex = CreateSolidTex(4, 4, new Color(1f, 1f, 1f, 0.08f));
                Texture2D selectedTex = CreateSolidTex(4, 4, new Color(0f, 0.9f, 0.8f, 0.26f));
                Texture2D scrollbarBg = CreateSolidTex(4, 4, new Color(0.03f, 0.04f, 0.06f, 1f));
                Texture2D scrollbarThumbTex = CreateSolidTex(4, 4, new Color(0.2f, 0.26f, 0.34f, 1f));
                Texture2D popupBoxBg = CreateOutlineTex(16, 16, new Color(0.06f, 0.07f, 0.1f, 1f), new Color(0f, 0.9f, 0.8f, 0.7f));

                GUISkin skin = dialog.guiSkin;
                skin.window.normal.background = emptyWindowTex;
                skin.window.onNormal.background = emptyWindowTex;
                skin.window.focused.background = emptyWindowTex;
                skin.window.onFocused.background = emptyWindowTex;
                skin.window.normal.textColor = cyan;
                skin.window.onNormal.textColor = cyan;
                skin.window.focused.textColor = cyan;
                skin.window.onFocused.textColor = cyan;
                skin.window.fontStyle = FontStyle.Bold;
                // A top border of 4 keeps the cyan band and one dark row from stretching when the
                // window is resized.
                skin.window.border = new RectOffset(2, 2, 4, 2);

                skin.box.normal.background = normalBox;
                skin.box.normal.textColor = textWhite;
                skin.box.border = new RectOffset(2, 2, 2, 2);

                skin.label.normal.textColor = textWhite;

                skin.button.normal.background = normalButton;
                skin.button.normal.textColor = Color.white;
                skin.button.hover.background = hoverTexture;
                skin.button.hover.textColor = cyan;
                skin.button.active.background = activeTexture;
                skin.button.active.textColor = textDark;
                skin.button.focused.background = hoverTexture;
                skin.button.focused.textColor = cyan;
                skin.button.fontStyle = FontStyle.Bold;
                skin.button.border = new RectOffset(2, 2, 2, 2);

                skin.textField.normal.background = normalBox;
                skin.textField.normal.textColor = Color.white;
                skin.textField.hover.background = normalBox;
                skin.textField.hover.textColor = Color.white;
                skin.textField.focused.background = focusedTex;
                skin.textField.focused.textColor = Color.white;
                skin.textField.active.background = focusedTex;
                skin.textField.active.textColor = Color.white;
                skin.textField.border = new RectOffset(2, 2, 2, 2);

                skin.verticalScrollbar.normal.background = scrollbarBg;
                skin.verticalScrollbarThumb.normal.background = scrollbarThumbTex;
                skin.verticalScrollbarThumb.hover.background = activeTexture;
                skin.verticalScrollbarThumb.active.background = activeTexture;
                skin.horizontalScrollbar.normal.background = scrollbarBg;
                skin.horizontalScrollbarThumb.normal.background = scrollbarThumbTex;
                skin.horizontalScrollbarThumb.hover.background = activeTexture;
                skin.horizontalScrollbarThumb.active.background = activeTexture;

                // FindStyle returns null for a style the skin lacks, so each custom style is
                // changed only if it exists.
                GUIStyle listScrollView = skin.FindStyle("listScrollview");
                if (listScrollView != null)
                {
                    listScrollView.normal.background = null;
                    listScrollView.normal.textColor = textWhite;
                    listScrollView.hover.background = hoverRowTex;
                    listScrollView.hover.textColor = Color.white;
                    listScrollView.active.background = selectedTex;
                    listScrollView.active.textColor = cyan;
                }

                GUIStyle popupBtn = skin.FindStyle("popupButton");
                if (popupBtn != null)
                {
                    popupBtn.normal.background = normalButton;
                    popupBtn.normal.textColor = Color.white;
                    popupBtn.hover.background = hoverTexture;
                    popupBtn.hover.textColor = cyan;
                    popupBtn.border = new RectOffset(2, 2, 2, 2);
                }

                GUIStyle popupBx = skin.FindStyle("popupBox");
                if (popupBx != null)
                {
                    popupBx.normal.background = popupBoxBg;
                    popupBx.normal.textColor = textWhite;
                    popupBx.border = new RectOffset(2, 2, 2, 2);
                }

                GUIStyle popupLst = skin.FindStyle("popupList");
                if (popupLst != null)
                {
                    popupLst.normal.background = null;
                    popupLst.normal.textColor = textWhite;
                    popupLst.hover.background = selectedTex;
                    popupLst.hover.textColor = cyan;
                    popupLst.onNormal.background = selectedTex;
                    popupLst.onNormal.textColor = cyan;
                }

                dialog.highlightTexture = selectedTex;
                dialog.highlightTextColor = cyan;

                // These are private UniFileBrowser fields, reached by reflection. If the field or
                // its value is missing, the null checks skip that style.
                FieldInfo folderItemStyleField = typeof(UniFileBrowser).GetField("scrollViewStyleSelected", BindingFlags.NonPublic | BindingFlags.Instance);
                if (folderItemStyleField != null)
                {
                    GUIStyle folderItemStyle = folderItemStyleField.GetValue(dialog) as GUIStyle;
                    if (folderItemStyle != null)
                    {
                        folderItemStyle.normal.background = selectedTex;
                        folderItemStyle.normal.textColor = cyan;
                        folderItemStyle.hover.background = selectedTex;
                        folderItemStyle.hover.textColor = cyan;
                        folderItemStyle.fontStyle = FontStyle.Bold;
                    }
                }

                FieldInfo messageWindowField = typeof(UniFileBrowser).GetField("messageWindowStyle", BindingFlags.NonPublic | BindingFlags.Instance);
                if (messageWindowField != null)
                {
                    GUIStyle messageWindowStyle = messageWindowField.GetValue(dialog) as GUIStyle;
                    if (messageWindowStyle != null)
                    {
                        messageWindowStyle.normal.background = emptyWindowTex;
                        messageWindowStyle.onNormal.background = emptyWindowTex;
                        messageWindowStyle.onHover.background = emptyWindowTex;
                        messageWindowStyle.normal.textColor = cyan;
                        messageWindowStyle.onNormal.textColor = cyan;
                        messageWindowStyle.fontStyle = FontStyle.Bold;
                        messageWindowStyle.border = new RectOffset(2, 2, 4, 2);
                    }
                }

                skin.name = "PremiumFileBrowserSkin";
            }

            // The window is centred on every call, and fileWindowRect is read again after the move
            // so the glow lines up with its new position.
            Rect r = dialog.fileWindowRect;
            dialog.SetFileWindowPosition(new Vector2(Screen.width * 0.5f - r.width * 0.5f, Screen.height * 0.5f - r.height * 0.5f));
            r = dialog.fileWindowRect;
            GUI.DrawTexture(new Rect(r.x - 10, r.y - 10, r.width + 20, r.height + 20), texGlowCyan);
        }
    }

    /// <summary>
    /// Stores the browser's current filePath, not the filePath argument, as the default folder, and
    /// saves PlayerPrefs right away before the replay coroutine starts.
    /// </summary>
    public virtual void OpenReplayFromDisk(string filePath)
    {
        StaticVariables.defFilePath = UniFileBrowser.use.filePath;
        UnityEngine.PlayerPrefs.SetString("defFilePath", StaticVariables.defFilePath);
        UnityEngine.PlayerPrefs.Save();
        StartCoroutine(ReplayManager.instance.LoadReplayFromDisk(filePath));
    }

    /// <summary>
    /// Returns to the server list without loading anything.
    /// </summary>
    public virtual void OpenReplayCancel() => menuState = MenuState.ServerList;

    /// <summary>
    /// The save dialog reuses the open dialog's styling and centring.
    /// </summary>
    public virtual void SaveReplayDialog() => OpenReplayDialog();

    /// <summary>
    /// FileMode.Create overwrites an existing file. If opening or writing throws, the lines after
    /// it don't run, so saveBytes, menuState and the stored path stay unchanged.
    /// </summary>
    public virtual void SaveReplayToDisk(string filePath)
    {
        using (FileStream fileStream = new FileStream(filePath, FileMode.Create))
        {
            fileStream.Write(ReplayManager.instance.saveBytes, 0, ReplayManager.instance.saveBytes.Length);
        }
        // saveBytes is cleared only after the using block has closed the stream.
        ReplayManager.instance.saveBytes = null;
        menuState = MenuState.ServerList;
        StaticVariables.defFilePath = UniFileBrowser.use.filePath;
        PlayerPrefs.SetString("defFilePath", StaticVariables.defFilePath);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns to the server list and leaves ReplayManager.saveBytes as it is.
    /// </summary>
    public virtual void SaveReplayCancel() => menuState = MenuState.ServerList;
}
