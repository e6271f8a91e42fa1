/*
 * Draws the server-browser menu's animated fog backdrop, the window of saved nicknames and the
 * settings window, and holds the helpers that load, apply and store their choices in PlayerPrefs.
 * Nickname presets are loaded lazily once, kept newest first and written back as one
 * newline-joined string after every change. Settings are read by LoadOptionsPrefs into fields,
 * edited live by DrawOptionsWindow, and then pushed to Unity's quality, screen and audio systems
 * by the Apply methods. Some settings are saved as soon as they change, and the rest only when
 * SaveOptionsAndClose runs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public partial class MenuServerList : MonoBehaviour {
  void DrawFogBackground(float w, float h) {
    // Dims the whole screen first so the fog blobs drawn after it blend over a dark base.
    GUI.color = new Color(0.02f, 0.035f, 0.06f, 0.42f);
    GUI.DrawTexture(new Rect(0f, 0f, w, h), Texture2D.whiteTexture);
    GUI.color = Color.white;
    // The fog texture is built once and cached in the field, so later frames reuse it instead of
    // rebuilding it every repaint.
    if (fogTex == null) fogTex = CreateFogTex(128);
    Texture2D fogTex2 = fogTex;
    float t = Time.realtimeSinceStartup;
    // Mathf.Repeat wraps time into a loop of width w+900, so x1 runs from -450 to w+450 and then
    // jumps back. With w=1280 one sweep takes 2180/9, about 242 seconds, and it starts and ends
    // off screen.
    float x1 = Mathf.Repeat(t * 9f, w + 900f) - 450f;
    DrawFogBlob(fogTex2, x1, h * 0.22f + Mathf.Sin(t * 0.2f) * 34f, 1000f, 0.62f, new Color(0.24f, 0.52f, 0.86f, 0.13f));
    // This blob drifts right to left: the repeat stays in [0, w+800), so x2 falls from w+400 to
    // just above -400 before it wraps.
    float x2 = w - Mathf.Repeat(t * 6f + 250f, w + 800f) + 400f;
    DrawFogBlob(fogTex2, x2, h * 0.7f + Mathf.Sin(t * 0.15f + 2f) * 40f, 1100f, 0.55f, new Color(0.1f, 0.7f, 0.66f, 0.1f));
    float x3 = Mathf.Repeat(t * 4f + 600f, w + 1400f) - 700f;
    DrawFogBlob(fogTex2, x3, h * 0.45f, 1500f, 0.4f, new Color(0.55f, 0.65f, 0.9f, 0.07f));
    // The last two blobs do not travel across the screen; they only sway by ±46 and ±52 px around
    // fixed anchors near the corners.
    DrawFogBlob(fogTex2, w * 0.18f + Mathf.Sin(t * 0.33f) * 46f, h * 0.86f, 700f, 0.5f, new Color(0.35f, 0.45f, 0.75f, 0.09f));
    DrawFogBlob(fogTex2, w * 0.82f + Mathf.Cos(t * 0.27f) * 52f, h * 0.1f, 640f, 0.5f, new Color(0.2f, 0.62f, 0.8f, 0.08f));
    // Two translucent black bands, 46 px tall, darken the top and bottom edges after all the fog
    // is drawn.
    GUI.color = new Color(0f, 0f, 0f, 0.18f);
    GUI.DrawTexture(new Rect(0f, 0f, w, 46f), Texture2D.whiteTexture);
    GUI.DrawTexture(new Rect(0f, h - 46f, w, 46f), Texture2D.whiteTexture);
    GUI.color = Color.white;
  }

  void InitInputStylesFixed() {
    var bg = new Color(0.085f, 0.105f, 0.15f, 0.96f);
    var border = new Color(0.2f, 0.26f, 0.35f, 1f);
    GUIStyle style = new GUIStyle(GUI.skin.textField);
    // All eight normal, hover, focused and active states share one outline texture, so the field
    // looks the same whether it has focus or not.
    Texture2D outline = CreateOutlineTex(16, 16, bg, border);
    style.normal.background = outline;
    style.hover.background = outline;
    style.focused.background = outline;
    style.active.background = outline;
    style.onNormal.background = outline;
    style.onHover.background = outline;
    style.onFocused.background = outline;
    style.onActive.background = outline;
    style.normal.textColor = new Color(0.94f, 0.96f, 0.99f, 1f);
    style.hover.textColor = style.normal.textColor;
    style.focused.textColor = style.normal.textColor;
    style.active.textColor = style.normal.textColor;
    style.fontSize = 13;
    style.padding = new RectOffset(10, 10, 5, 5);
    style.alignment = TextAnchor.MiddleLeft;
    style.richText = false;
    style.clipping = TextClipping.Clip;
    styleInputPremium = style;
    // Rich text is turned on for the button styles because callers pass labels with tags, such as
    // the bold "WŁ." toggle text and colorized nicknames.
    styleBtnPrimary.richText = true;
    styleBtnSecondary.richText = true;
    styleBtnDanger.richText = true;
  }

  void EnsureNickPresets() {
    // The flag makes loading run once per component instance, so edits held in nickPresets are
    // never overwritten by a reload.
    if (nickPresetsLoaded) return;
    nickPresetsLoaded = true;
    if (nickPresets == null) nickPresets = new List<string>();
    string blob = PlayerPrefs.GetString(NICK_PREFS_KEY, string.Empty);
    if (!string.IsNullOrEmpty(blob)) {
      // Entries are stored one per line. Each is trimmed, and blank or duplicate lines are
      // dropped, so "a\n\na\nb" loads as [a, b].
      string[] parts = blob.Split('\n');
      foreach (string raw in parts) {
        string n = (raw ?? string.Empty).Trim();
        if (!string.IsNullOrEmpty(n) && !nickPresets.Contains(n)) nickPresets.Add(n);
      }
    }
    // When nothing is stored, the current nickname seeds the list and is written back at once, so
    // the list starts with one entry.
    if (nickPresets.Count == 0 && !string.IsNullOrEmpty(StaticVariables.nick)) {
      nickPresets.Add(StaticVariables.nick);
      PersistNickPresets();
    }
  }

  void PersistNickPresets() {
    // The newline is the only separator, so nicknames are assumed to contain no line breaks.
    PlayerPrefs.SetString(NICK_PREFS_KEY, string.Join("\n", nickPresets.ToArray()));
    PlayerPrefs.Save();
  }

  void AddNickPreset(string n) {
    EnsureNickPresets();
    string clean = (n ?? string.Empty).Trim();
    if (string.IsNullOrEmpty(clean)) return;
    // Removing before inserting at index 0 moves an existing nickname to the front instead of
    // duplicating it. For example, re-adding the entry at index 5 makes it index 0 and shifts the
    // entries before it down by one.
    nickPresets.Remove(clean);
    nickPresets.Insert(0, clean);
    while (nickPresets.Count > 12) nickPresets.RemoveAt(nickPresets.Count - 1);
    PersistNickPresets();
  }

  void RemoveNickPreset(string n) {
    EnsureNickPresets();
    // The removal must match exactly, and prefs are rewritten only when something was actually
    // removed.
    if (nickPresets.Remove(n)) PersistNickPresets();
  }

  void UseNickPreset(string n) {
    if (string.IsNullOrEmpty(n)) return;
    // The preset passes through ValidateNick before it becomes the active nick, so the stored nick
    // can differ from the preset text. In that case the "current" check in the window will not
    // match the clicked entry.
    StaticVariables.nick = StaticVariables.ValidateNick(n, false);
    PlayerPrefs.SetString("nick", StaticVariables.nick);
    PlayerPrefs.Save();
    SavePlayerPrefs();
    // Choosing a nickname also closes the preset window.
    showNickPresets = false;
  }

  void DrawNickPresetsButtons() {
    EnsureNickPresets();
    GUILayout.BeginHorizontal();
    // The preset window and the font window exclude each other: opening either one clears the
    // other's flag.
    if (GUILayout.Button((showNickPresets ? "★ MOJE NICKI  ▲" : "★ MOJE NICKI  ▼"), styleBtnSecondary, GUILayout.Height(28f))) {
      showNickPresets = !showNickPresets;
      if (showNickPresets) showFontWindow = false;
    }
    GUILayout.Space(4f);
    if (GUILayout.Button("✦ CZCIONKA", styleBtnSecondary, GUILayout.Height(28f))) {
      showFontWindow = !showFontWindow;
      if (showFontWindow) showNickPresets = false;
    }
    GUILayout.EndHorizontal();
    if (GUILayout.Button("+ zapisz obecny nick", styleBtnSecondary, GUILayout.Height(24f))) AddNickPreset(StaticVariables.nick);
  }

  void DrawNickPresetsWindow() {
    if (!showNickPresets) return;
    EnsureNickPresets();
    float sw = Screen.width;
    float sh = Screen.height;
    float w = 400f;
    // The window is 400 px wide and at most 460 px tall, and it shrinks to leave a 40 px margin
    // above and below on short screens.
    float h = Mathf.Min(460f, sh - 80f);
    float x = (sw - w) * 0.5f;
    float y = (sh - h) * 0.5f;
    GUI.color = new Color(0f, 0f, 0f, 0.55f);
    GUI.DrawTexture(new Rect(0f, 0f, sw, sh), Texture2D.whiteTexture);
    GUI.color = Color.white;
    Rect win = new Rect(x, y, w, h);
    // Draw order matters: dim overlay, then glow, then opaque panel, then outline, then a 3 px
    // accent bar. Each layer paints over the one before it.
    GUI.DrawTexture(new Rect(x - 10f, y - 10f, w + 20f, h + 20f), texGlowCyan);
    GUI.color = new Color(0.055f, 0.07f, 0.1f, 0.99f);
    GUI.DrawTexture(win, Texture2D.whiteTexture);
    GUI.color = Color.white;
    GUI.Box(win, string.Empty, styleOutline);
    GUI.color = new Color(0f, 0.9f, 0.8f, 1f);
    GUI.DrawTexture(new Rect(x, y, w, 3f), Texture2D.whiteTexture);
    GUI.color = Color.white;
    GUIStyle titleStyle = new GUIStyle();
    titleStyle.richText = true;
    titleStyle.fontSize = 15;
    titleStyle.fontStyle = FontStyle.Bold;
    titleStyle.alignment = TextAnchor.MiddleLeft;
    titleStyle.normal.textColor = Color.white;
    GUI.Label(new Rect(x + 16f, y + 8f, w - 60f, 30f), "<color=#00E5FF>★</color> MOJE NICKI", titleStyle);
    if (GUI.Button(new Rect(x + w - 40f, y + 8f, 26f, 26f), "✕", styleBtnDanger)) showNickPresets = false;
    GUIStyle subStyle = new GUIStyle();
    subStyle.richText = true;
    subStyle.fontSize = 10;
    subStyle.wordWrap = true;
    subStyle.normal.textColor = new Color(0.62f, 0.68f, 0.76f, 1f);
    GUI.Label(new Rect(x + 16f, y + 38f, w - 32f, 30f), "Kliknij nick, aby od razu go ustawić. Nicki zapisują się między uruchomieniami gry (maks. 12).", subStyle);
    GUILayout.BeginArea(new Rect(x + 16f, y + 72f, w - 32f, h - 88f));
    GUI.backgroundColor = Color.white;
    GUILayout.BeginHorizontal();
    // Typed input is limited to StaticVariables.maxLengthNick characters, and a null buffer is
    // shown as empty.
    newNickPreset = GUILayout.TextField(newNickPreset ?? string.Empty, StaticVariables.maxLengthNick, styleInputPremium, GUILayout.Height(28f));
    GUILayout.Space(6f);
    if (GUILayout.Button("DODAJ", styleBtnPrimary, GUILayout.Width(84f), GUILayout.Height(28f))) {
      AddNickPreset(newNickPreset);
      newNickPreset = string.Empty;
    }
    GUILayout.EndHorizontal();
    GUILayout.Space(10f);
    if (nickPresets.Count == 0) {
      GUILayout.Label("<color=#94A3B8>Brak zapisanych nicków.</color>", subStyle);
    }
    nickPresetsScroll = GUILayout.BeginScrollView(nickPresetsScroll);
    for (int i = 0; i < nickPresets.Count; i++) {
      string nick = nickPresets[i];
      GUILayout.BeginHorizontal();
      bool isCurrent = nick == StaticVariables.nick;
      GUIStyle btn = isCurrent ? styleBtnPrimary : styleBtnSecondary;
      string disp = ColorizeNick(nick);
      // Clicking a row applies that nickname at once; the active one is shown with the primary
      // style and a check mark.
      if (GUILayout.Button((isCurrent ? "✓ " + disp : disp), btn, GUILayout.Height(30f), GUILayout.ExpandWidth(true))) UseNickPreset(nick);
      GUILayout.Space(4f);
      // RemoveNickPreset changes the list while this index loop is running, so the rows after the
      // removed one shift up by one position.
      if (GUILayout.Button("✕", styleBtnDanger, GUILayout.Width(30f), GUILayout.Height(30f))) RemoveNickPreset(nick);
      GUILayout.EndHorizontal();
      GUILayout.Space(3f);
    }
    GUILayout.EndScrollView();
    GUILayout.Space(6f);
    GUILayout.BeginHorizontal();
    if (GUILayout.Button("+ dodaj obecny: " + ColorizeNick(StaticVariables.nick), styleBtnSecondary, GUILayout.Height(28f), GUILayout.ExpandWidth(true))) AddNickPreset(StaticVariables.nick);
    GUILayout.EndHorizontal();
    GUILayout.Space(4f);
    if (GUILayout.Button("ZAMKNIJ", styleBtnSecondary, GUILayout.Height(30f))) showNickPresets = false;
    GUILayout.EndArea();
  }

  static string ColorizeNick(string nick) {
    if (string.IsNullOrEmpty(nick)) return string.Empty;
    string html = null;
    try {
      // Colour conversion goes to ColorsToHTML first. Any exception it throws, or an empty result,
      // falls through to the manual converter below.
      html = StaticVariables.ColorsToHTML(nick, false);
    } catch {
      html = null;
    }
    if (string.IsNullOrEmpty(html)) html = ColorizeNickManual(nick);
    return "<b>" + html + "</b>";
  }

  static string ColorizeNickManual(string nick) {
    StringBuilder sb = new StringBuilder();
    int depth = 0;
    for (int i = 0; i < nick.Length; i++) {
      char c = nick[i];
      // A '^' followed by a character is a colour code, and both characters are consumed even when
      // the code is unknown. A lone '^' at the end of the string is copied as-is.
      if (c == '^' && i + 1 < nick.Length) {
        string col;
        // Each known code opens a color tag without closing the previous one, so tags nest. depth
        // counts them so the closing loop can balance them all.
        if (NickColors.TryGetValue(nick[i + 1], out col)) {
          sb.Append("<color=");
          sb.Append(col);
          sb.Append(">");
          depth++;
        }
        i++;
      } else if (c == '<')
        sb.Append('[');
      else if (c == '>')
        sb.Append(']');
      else
        sb.Append(c);
    }
    // For example "^xA^yB" with both codes known gives two opening tags, then "AB", then two
    // closing tags.
    for (int i2 = 0; i2 < depth; i2++) sb.Append("</color>");
    return sb.ToString();
  }

  void SetFlagCode(string code) {
    // The country code is stored trimmed and upper-case, and then ListRefresh is called so the
    // list reflects the new code.
    StaticVariables.countryCode = (code ?? string.Empty).Trim().ToUpper();
    PlayerPrefs.SetString("countryCode", StaticVariables.countryCode);
    PlayerPrefs.Save();
    ListRefresh();
  }

  void LoadOptionsPrefs() {
    // When no "teamShirtsCode" key exists, the value stored under "modTeamShirts" is used, and an
    // empty string is used when neither exists.
    teamShirtsCode = PlayerPrefs.GetString("teamShirtsCode", PlayerPrefs.GetString("modTeamShirts", string.Empty));
    lowQualityMode = PlayerPrefs.GetInt("modLowQuality", 0) == 1;
    ultraQualityMode = PlayerPrefs.GetInt("modUltraQuality", 0) == 1;
    windowScale = PlayerPrefs.GetInt("windowScale", 90);
    // Only the four scales offered by the settings window are accepted; any other stored number
    // resets to 90.
    if (windowScale != 90 && windowScale != 75 && windowScale != 60 && windowScale != 50) windowScale = 90;
    isFullscreen = PlayerPrefs.GetInt("isFullscreen", 0) == 1;
    isPlayerNamesOn = PlayerPrefs.GetInt("playerNames", 1) == 1;
    volume = PlayerPrefs.GetFloat("volume", 1f);
    isSoundOn = PlayerPrefs.GetInt("soundEnabled", 1) == 1;
    AudioManager.ambientEnabled = PlayerPrefs.GetInt("ambientEnabled", 1) == 1;
    StaticVariables.clientKickPrediction = PlayerPrefs.GetInt("clientKickPrediction", 1) == 1;
    // betterGameplay is always true after loading, whatever was stored.
    betterGameplay = true;
  }

  void ApplyQualityModes() {
    // When both flags are set, ultra wins and clears low. masterTextureLimit 3 drops three mipmap
    // levels, which is one eighth of full texture resolution.
    if (ultraQualityMode) {
      lowQualityMode = false;
      QualitySettings.masterTextureLimit = 0;
    } else if (lowQualityMode) {
      ultraQualityMode = false;
      QualitySettings.masterTextureLimit = 3;
    } else
      QualitySettings.masterTextureLimit = 0;
    QualitySettings.antiAliasing = 0;
    // These SetInt calls do not call PlayerPrefs.Save themselves.
    PlayerPrefs.SetInt("modLowQuality", (lowQualityMode ? 1 : 0));
    PlayerPrefs.SetInt("modUltraQuality", (ultraQualityMode ? 1 : 0));
  }

  void ApplyWindowOptions() {
    if (isFullscreen) {
      // Fullscreen uses the display's current resolution and ignores windowScale.
      Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
      return;
    }
    // Windowed size is the display size times the scale, with a 960×600 floor. For example a
    // 1920×1080 display at 50% gives 960×540, whose height is raised to 600.
    int w = (int)(Screen.currentResolution.width * (windowScale / 100f));
    int h = (int)(Screen.currentResolution.height * (windowScale / 100f));
    if (w < 960) w = 960;
    if (h < 600) h = 600;
    Screen.SetResolution(w, h, false);
  }

  void ApplyAudioOptions() {
    if (AudioManager.instance != null) {
      AudioManager.instance.SetSoundState(isSoundOn);
      AudioManager.instance.SetVolume(volume);
      AudioManager.instance.SetAmbientState(AudioManager.ambientEnabled);
    }
  }

  void SaveOptionsAndClose() {
    // The shirt code is written under both keys, so LoadOptionsPrefs finds it whichever key it
    // reads.
    string shirtCode = (teamShirtsCode ?? string.Empty).Trim().ToUpper();
    PlayerPrefs.SetString("teamShirtsCode", shirtCode);
    PlayerPrefs.SetString("modTeamShirts", shirtCode);
    PlayerPrefs.SetInt("windowScale", windowScale);
    PlayerPrefs.SetInt("isFullscreen", (isFullscreen ? 1 : 0));
    PlayerPrefs.SetInt("playerNames", (isPlayerNamesOn ? 1 : 0));
    PlayerPrefs.SetFloat("volume", volume);
    PlayerPrefs.SetInt("soundEnabled", (isSoundOn ? 1 : 0));
    PlayerPrefs.SetInt("ambientEnabled", (AudioManager.ambientEnabled ? 1 : 0));
    PlayerPrefs.SetInt("clientKickPrediction", (StaticVariables.clientKickPrediction ? 1 : 0));
    PlayerPrefs.Save();
    // The Apply calls run after the values are stored, so every field is already in prefs before
    // the screen, quality and audio change.
    ApplyQualityModes();
    ApplyWindowOptions();
    ApplyAudioOptions();
    showOptions = false;
  }

  GUIStyle OptLabelStyle() {
    // A fresh style is built on every call from the current skin's label style.
    return new GUIStyle(GUI.skin.label) {
      normal = { textColor = Color.white },
      alignment = TextAnchor.MiddleLeft,
      fontSize = 12,
      richText = false
    };
  }

  void BeginOptionSection(string name) {
    // Each call must be matched by EndOptionSection in the same frame, because IMGUI requires
    // balanced BeginVertical and EndVertical calls.
    GUILayout.BeginVertical(styleBgPanel);
    GUIStyle hdr = new GUIStyle();
    hdr.richText = true;
    hdr.fontSize = 11;
    hdr.fontStyle = FontStyle.Bold;
    hdr.alignment = TextAnchor.MiddleLeft;
    hdr.normal.textColor = new Color(0f, 0.9f, 0.8f, 1f);
    GUILayout.Label("<b>" + name.ToUpper() + "</b>", hdr, GUILayout.Height(20f));
    GUILayout.Space(2f);
  }

  void EndOptionSection() {
    GUILayout.EndVertical();
    GUILayout.Space(10f);
  }

  void DrawOptionToggle(string label, ref bool value, Action onChange) {
    GUILayout.BeginHorizontal();
    GUILayout.Label(label, OptLabelStyle(), GUILayout.Height(30f), GUILayout.ExpandWidth(true));
    if (GUILayout.Button(value ? "<b>WŁ.</b>" : "WYŁ.", value ? styleBtnPrimary : styleBtnSecondary, GUILayout.Width(86f), GUILayout.Height(30f))) {
      // The value is flipped before onChange runs, so the callbacks read the new state through the
      // same field.
      value = !value;
      if (onChange != null) onChange();
    }
    GUILayout.EndHorizontal();
  }

  void DrawOptionsWindow() {
    if (!showOptions) return;
    float sw = Screen.width;
    float sh = Screen.height;
    // The window is at most 560×680 and keeps a 30 px margin on each side on small screens.
    float w = Mathf.Min(560f, sw - 60f);
    float h = Mathf.Min(680f, sh - 60f);
    float x = (sw - w) * 0.5f;
    float y = (sh - h) * 0.5f;
    GUI.color = new Color(0f, 0f, 0f, 0.62f);
    GUI.DrawTexture(new Rect(0f, 0f, sw, sh), Texture2D.whiteTexture);
    GUI.color = Color.white;
    Rect win = new Rect(x, y, w, h);
    GUI.DrawTexture(new Rect(x - 10f, y - 10f, w + 20f, h + 20f), texGlowCyan);
    GUI.color = new Color(0.055f, 0.07f, 0.1f, 0.99f);
    GUI.DrawTexture(win, Texture2D.whiteTexture);
    GUI.color = Color.white;
    GUI.Box(win, string.Empty, styleOutline);
    GUI.color = new Color(0f, 0.9f, 0.8f, 1f);
    GUI.DrawTexture(new Rect(x, y, w, 3f), Texture2D.whiteTexture);
    GUI.color = Color.white;
    GUIStyle titleStyle = new GUIStyle();
    titleStyle.richText = true;
    titleStyle.fontSize = 15;
    titleStyle.fontStyle = FontStyle.Bold;
    titleStyle.alignment = TextAnchor.MiddleLeft;
    titleStyle.normal.textColor = Color.white;
    GUI.Label(new Rect(x + 18f, y + 8f, w - 80f, 30f), "<color=#00E5FF>⚙</color> USTAWIENIA GRY", titleStyle);
    if (GUI.Button(new Rect(x + w - 42f, y + 10f, 26f, 26f), "✕", styleBtnDanger)) showOptions = false;
    GUI.Box(new Rect(x + 18f, y + 44f, w - 36f, 1f), string.Empty, styleOutline);
    // The scroll area ends 60 px above the window bottom, which leaves room for the 40 px footer
    // area placed at h-54.
    GUILayout.BeginArea(new Rect(x + 18f, y + 52f, w - 36f, h - 112f));
    optionsScroll = GUILayout.BeginScrollView(optionsScroll);
    BeginOptionSection("Wygląd drużyny");
    GUILayout.BeginHorizontal();
    GUILayout.Label("Kod koszulek:", OptLabelStyle(), GUILayout.Height(34f), GUILayout.Width(110f));
    string teamValue = (teamShirtsCode ?? string.Empty);
    // The code is limited to four characters and is normalised to trimmed upper case on every
    // frame. It is saved as soon as it differs from the previous frame's value.
    teamShirtsCode = GUILayout.TextField(teamValue, 4, styleInputPremium, GUILayout.Width(96f), GUILayout.Height(34f)).ToUpper().Trim();
    if (teamValue != teamShirtsCode) {
      PlayerPrefs.SetString("teamShirtsCode", teamShirtsCode);
      PlayerPrefs.SetString("modTeamShirts", teamShirtsCode);
      PlayerPrefs.Save();
    }
    GUILayout.Space(8f);
    if (GUILayout.Button("Pobierz kody", styleBtnSecondary, GUILayout.Width(150f), GUILayout.Height(34f))) StaticVariables.OpenURLTop(StaticVariables.domain3D + "/?url=teams");
    GUILayout.FlexibleSpace();
    GUILayout.EndHorizontal();
    EndOptionSection();
    BeginOptionSection("Jakość grafiki i wydajność");
    // The two texture toggles exclude each other: turning one on clears the other before the
    // quality settings are applied.
    DrawOptionToggle("Tryb niskich tekstur", ref lowQualityMode, () => {
      if (lowQualityMode) ultraQualityMode = false;
      ApplyQualityModes();
    });
    DrawOptionToggle("Maksymalne tekstury", ref ultraQualityMode, () => {
      if (ultraQualityMode) lowQualityMode = false;
      ApplyQualityModes();
    });
    EndOptionSection();
    BeginOptionSection("Ekran i skalowanie");
    GUILayout.BeginHorizontal();
    GUILayout.Label("Skala okna:", OptLabelStyle(), GUILayout.Height(32f), GUILayout.Width(110f));
    int[] scales = new int[] { 90, 75, 60, 50 };
    for (int i = 0; i < scales.Length; i++) {
      bool act = (windowScale == scales[i]);
      if (GUILayout.Button(scales[i] + "%", (act ? styleBtnPrimary : styleBtnSecondary), GUILayout.Width(58f), GUILayout.Height(32f))) {
        // Any scale button also switches to windowed mode and resizes immediately. The two prefs
        // are set here without a PlayerPrefs.Save call.
        windowScale = scales[i];
        isFullscreen = false;
        ApplyWindowOptions();
        PlayerPrefs.SetInt("windowScale", windowScale);
        PlayerPrefs.SetInt("isFullscreen", 0);
      }
      GUILayout.Space(4f);
    }
    GUILayout.FlexibleSpace();
    GUILayout.EndHorizontal();
    GUILayout.Space(4f);
    DrawOptionToggle("Pełny ekran (F11)", ref isFullscreen, () => {
      ApplyWindowOptions();
      PlayerPrefs.SetInt("isFullscreen", (isFullscreen ? 1 : 0));
      PlayerPrefs.Save();
    });
    EndOptionSection();
    BeginOptionSection("Rozgrywka i sieć");
    // The callback sets the flag back to true, so clicking this toggle leaves it on.
    DrawOptionToggle("Wspomaganie silnika", ref betterGameplay, () => betterGameplay = true);
    // Player-name display is stored only by SaveOptionsAndClose.
    DrawOptionToggle("Pokaż nicki graczy", ref isPlayerNamesOn, null);
    // This toggle edits the static field directly and saves it at once.
    DrawOptionToggle("Anti-Lag", ref StaticVariables.clientKickPrediction, () => {
      PlayerPrefs.SetInt("clientKickPrediction", (StaticVariables.clientKickPrediction ? 1 : 0));
      PlayerPrefs.Save();
    });
    EndOptionSection();
    BeginOptionSection("Dźwięk i muzyka");
    DrawOptionToggle("SFX", ref isSoundOn, () => {
      if (AudioManager.instance != null) AudioManager.instance.SetSoundState(isSoundOn);
    });
    DrawOptionToggle("Ambient", ref AudioManager.ambientEnabled, () => {
      if (AudioManager.instance != null) AudioManager.instance.SetAmbientState(AudioManager.ambientEnabled);
    });
    GUILayout.Space(4f);
    GUILayout.BeginHorizontal();
    GUILayout.Label("Głośność:", OptLabelStyle(), GUILayout.Width(110f), GUILayout.Height(28f));
    // The slider holds volume in 0 to 1, shown as a rounded percentage; for example 0.456 displays
    // as 46%.
    volume = GUILayout.HorizontalSlider(volume, 0f, 1f, GUILayout.Height(24f), GUILayout.ExpandWidth(true));
    GUILayout.Space(8f);
    GUIStyle pctStyle = new GUIStyle(GUI.skin.label);
    pctStyle.richText = true;
    pctStyle.alignment = TextAnchor.MiddleRight;
    pctStyle.fixedWidth = 52f;
    GUILayout.Label(string.Format("<color=#00E5FF>{0}%</color>", Mathf.RoundToInt(volume * 100f)), pctStyle);
    GUILayout.EndHorizontal();
    GUILayout.Space(4f);
    // Volume is sent to the audio manager on every frame the window is open, but it is saved only
    // by SaveOptionsAndClose.
    if (AudioManager.instance != null) AudioManager.instance.SetVolume(volume);
    EndOptionSection();
    GUILayout.EndScrollView();
    GUILayout.EndArea();
    GUILayout.BeginArea(new Rect(x + 18f, y + h - 54f, w - 36f, 40f));
    GUILayout.BeginHorizontal();
    // Cancel only hides the window and does not call SaveOptionsAndClose.
    if (GUILayout.Button("✕ ANULUJ", styleBtnSecondary, GUILayout.Width(180f), GUILayout.Height(36f))) showOptions = false;
    GUILayout.FlexibleSpace();
    if (GUILayout.Button("✓ ZAPISZ", styleBtnPrimary, GUILayout.Width(180f), GUILayout.Height(36f))) SaveOptionsAndClose();
    GUILayout.EndHorizontal();
    GUILayout.EndArea();
  }

  public static string ToFancyText(string input) {
    if (string.IsNullOrEmpty(input)) return string.Empty;
    StringBuilder sb = new StringBuilder(input.Length * 2);
    for (int i = 0; i < input.Length; i++) {
      char ch = input[i];
      // Colour codes are copied through unchanged so later colorizing still sees them. Letters map
      // to FancyLetters regardless of case, for example both 'c' and 'C' use index 2, and digits
      // map to FancyDigits.
      if (ch == '^' && i + 1 < input.Length) {
        sb.Append(ch);
        sb.Append(input[i + 1]);
        i++;
      } else if (ch >= 'a' && ch <= 'z')
        sb.Append(FancyLetters[ch - 'a']);
      else if (ch >= 'A' && ch <= 'Z')
        sb.Append(FancyLetters[ch - 'A']);
      else if (ch >= '0' && ch <= '9')
        sb.Append(FancyDigits[ch - '0']);
      else
        sb.Append(ch);
    }
    return sb.ToString();
  }

  Texture GetFlagTexture(string code) {
    if (string.IsNullOrEmpty(code)) return null;
    string c = code.Trim().ToUpper();
    // The flag is looked up in Resources under its upper-case name, then under its lower-case
    // name. The method returns null when the code is empty or neither name exists.
    Texture t = Resources.Load("Flags/" + c, typeof(Texture)) as Texture;
    if (t == null) t = Resources.Load("Flags/" + c.ToLower(), typeof(Texture)) as Texture;
    return t;
  }
}
