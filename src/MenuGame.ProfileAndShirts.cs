/*
 * Builds several IMGUI panels of the in-game menu: the host's tournament-admin list, the local
 * shirt-code editor, the player profile popup, the name-banner style picker, and loading of saved
 * shirt presets. All of it is immediate mode. Each panel rebuilds its styles and rereads its state
 * from PlayerPrefs, GameManager or StaticVariables on every OnGUI pass, so PlayerPrefs keys act as
 * the state the frames share. Banner drawing goes through GameManager's static pattern helpers
 * with the style index clamped to 0–20. Steam avatars are decoded once per ID and kept in a
 * dictionary, so later frames reuse the texture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public partial class MenuGame : MonoBehaviour
{
	/// <summary>
	/// Window callback for the admin list. It draws one row per existing player slot, and a button
	/// flips that slot's headadmin flag and forwards the change to GameManager by array index.
	/// </summary>
	private void DrawHeadAdminWindowContents(int id)
	{
		// Returning here skips BeginArea entirely, so the window stays empty until GameManager and
		// its player array exist.
		if (GameManager.instance == null || GameManager.instance.players == null) return;
		GUIStyle adminBtnStyle = new GUIStyle(GUI.skin.button);
		adminBtnStyle.fontSize = 12;
		adminBtnStyle.fontStyle = FontStyle.Bold;
		adminBtnStyle.normal.textColor = new Color(1f,0.85f,0.2f,1f);

		GUIStyle headNameStyle = new GUIStyle(GUI.skin.label);
		headNameStyle.fontSize = 14;
		headNameStyle.fontStyle = FontStyle.Bold;
		headNameStyle.alignment = TextAnchor.MiddleLeft;

		// Zawartość: Rect względny tej wnoki.
		GUILayout.BeginArea(new Rect(12f, 22f, 416f, 366f));
		GUILayout.Label("Headadmin = admin + może odpalać turnieje na tym hoście", new GUIStyle(GUI.skin.label){ fontSize = 11, wordWrap = true, alignment = TextAnchor.MiddleCenter, normal = { textColor = new Color(0.7f,0.75f,0.82f,1f) } });
		GUILayout.Space(8f);
		// Lista zajmuje stałą wysokość okna; nagłówek i przyciski mają swoje miejsca.
		// Panel headadmina pokazuje tylko ikonę 👑, nick i przycisk.
		headAdminScroll = GUILayout.BeginScrollView(headAdminScroll, false, true, GUILayout.Height(256f));
		// Iterates the raw player array, so empty or non-existing slots are skipped but still
		// consume their index. The index passed to ChangeAdminRightsAt is therefore the array
		// slot, not the visible row number.
		for (int i = 0; i < GameManager.instance.players.Length; i++) {
			CPlayer p = GameManager.instance.players[i];
			if (p == null || !p.exist) continue;
			GUILayout.BeginHorizontal();
			// A slot without a nick is labelled by its 1-based slot number, e.g. i = 2 gives
			// "(gracz 3)".
			string name = string.IsNullOrEmpty(p.nick) ? "(gracz "+(i+1)+")" : p.nick;
			if (p.headadmin) name = "👑 " + name;
			GUILayout.Label(name, headNameStyle, GUILayout.Width(268f), GUILayout.Height(30f));
			if (GUILayout.Button(p.headadmin ? "ODBIERZ" : "NADAJ", p.headadmin ? adminBtnStyle : GUI.skin.button, GUILayout.Width(120f), GUILayout.Height(30f))) {
				// The local flag is flipped before GameManager is told, so the crown and button
				// label already reflect the new state on the next pass.
				if (p.headadmin) { p.headadmin = false; GameManager.instance.ChangeAdminRightsAt(i, false); }
				else { p.headadmin = true; GameManager.instance.ChangeAdminRightsAt(i, true); }
			}
			GUILayout.EndHorizontal();
		}
		GUILayout.EndScrollView();
		GUILayout.Space(6f);
		// Closing only clears the visibility flag; the scroll position in headAdminScroll is kept
		// for the next opening.
		if (GUILayout.Button("ZAMKNIJ", GUILayout.Height(34f))) showHeadAdminWindow = false;
		GUILayout.EndArea();
		// Only the top 22-pixel strip drags the window; the 10000 width just spans whatever width
		// the window has.
		GUI.DragWindow(new Rect(0, 0, 10000, 22));
	}

	private void ToggleHeadAdminWindow()
	{
		showHeadAdminWindow = !showHeadAdminWindow;
	}

	/// <summary>
	/// Keeps at most the first four ASCII letters or digits, upper-casing a–z and dropping
	/// everything else. For example "ab-1x9" yields "AB1X", and null yields an empty string.
	/// Non-ASCII letters are removed rather than converted.
	/// </summary>
	private string SanitizeLocalShirtCode(string value)
	{
		if (value == null) return string.Empty;
		string result = string.Empty;
		// The loop stops as soon as four characters are collected, so longer input is cut after
		// the fourth valid character, not after the fourth typed one.
		for (int i = 0; i < value.Length && result.Length < 4; i++) {
			char c = value[i];
			if (c >= 'a' && c <= 'z') c = (char)(c - 'a' + 'A');
			bool isLetter = (c >= 'A' && c <= 'Z');
			bool isDigit = (c >= '0' && c <= '9');
			if (isLetter || isDigit) result += c;
		}
		return result;
	}

	/// <summary>
	/// Draws the red and blue local-code rows. Each row reads its code from PlayerPrefs, lets the
	/// player edit it, sanitizes it and writes it straight back on every pass, so the prefs key is
	/// the only storage for the text being typed.
	/// </summary>
	private void DrawLocalShirtSettings()
	{
		// Styl podglądu lokalnego odzwierciedla niebieską paletę okna ustawień zamiast wydawać się osobnym, kartonowym trzecim oknem.
		Color oldOptionsPreviewBg = GUI.backgroundColor;
		GUIStyle previewTitleStyle = new GUIStyle(GUI.skin.label);
		previewTitleStyle.fontSize = 15;
		previewTitleStyle.fontStyle = FontStyle.Bold;
		previewTitleStyle.normal.textColor = new Color(0.35f, 0.85f, 1f, 1f);

		GUIStyle previewHintStyle = new GUIStyle(GUI.skin.label);
		previewHintStyle.fontSize = 11;
		previewHintStyle.normal.textColor = new Color(0.72f, 0.77f, 0.84f, 1f);

		GUIStyle previewTeamStyle = new GUIStyle(GUI.skin.label);
		previewTeamStyle.fontSize = 12;
		previewTeamStyle.fontStyle = FontStyle.Bold;
		previewTeamStyle.alignment = TextAnchor.MiddleCenter;

		GUIStyle previewCodeStyle = new GUIStyle(GUI.skin.textField);
		previewCodeStyle.fontSize = 14;
		previewCodeStyle.fontStyle = FontStyle.Bold;
		previewCodeStyle.alignment = TextAnchor.MiddleCenter;

		GUIStyle previewButtonStyle = new GUIStyle(GUI.skin.button);
		previewButtonStyle.fontSize = 11;
		previewButtonStyle.fontStyle = FontStyle.Bold;
		previewButtonStyle.normal.textColor = Color.white;
		previewButtonStyle.hover.textColor = Color.white;

		GUIStyle previewResetStyle = new GUIStyle(GUI.skin.button);
		previewResetStyle.fontSize = 10;
		previewResetStyle.fontStyle = FontStyle.Bold;
		previewResetStyle.normal.textColor = new Color(0.82f, 0.86f, 0.92f, 1f);

		GUIStyle previewStatusStyle = new GUIStyle(GUI.skin.label);
		previewStatusStyle.fontSize = 10;
		previewStatusStyle.alignment = TextAnchor.MiddleLeft;

		GUILayout.BeginVertical(GUI.skin.box);
		GUILayout.Space(3f);
		GUILayout.Label("PODGLĄD LOKALNY KOSZULEK", previewTitleStyle);
		GUILayout.Label("Wpisany kod zmienia wygląd tylko u Ciebie.", previewHintStyle);
		GUILayout.Space(5f);

		// Reread each frame because no field holds the editor text; the TextField result only
		// persists through the SetString below.
		string redCodeEditor = PlayerPrefs.GetString("localRedShirtCode", "");
		string blueCodeEditor = PlayerPrefs.GetString("localBlueShirtCode", "");

		GUI.backgroundColor = new Color(0.55f, 0.18f, 0.2f, 0.55f);
		GUILayout.BeginVertical(GUI.skin.box);
		GUI.backgroundColor = oldOptionsPreviewBg;
		GUILayout.BeginHorizontal();
		previewTeamStyle.normal.textColor = new Color(1f, 0.48f, 0.48f, 1f);
		GUILayout.Label("RED", previewTeamStyle, GUILayout.Width(48f));
		// The field caps input at four characters, and sanitizing afterwards removes invalid ones,
		// so the stored code can be shorter than four.
		redCodeEditor = GUILayout.TextField(redCodeEditor, 4, previewCodeStyle, GUILayout.Width(90f), GUILayout.Height(28f));
		redCodeEditor = SanitizeLocalShirtCode(redCodeEditor);
		PlayerPrefs.SetString("localRedShirtCode", redCodeEditor);
		// The outer GUI.enabled is saved and ANDed in, so a disabled parent keeps this button
		// disabled. It is restored before the reset button, which is therefore never gated by code
		// length.
		bool previewButtonsEnabled = GUI.enabled;
		// Saving is allowed only for a full four-character code, e.g. "AB1" keeps ZAPISZ greyed
		// out.
		GUI.enabled = previewButtonsEnabled && redCodeEditor.Length == 4;
		GUI.backgroundColor = new Color(0.15f, 0.55f, 0.72f, 1f);
		if (GUILayout.Button("ZAPISZ", previewButtonStyle, GUILayout.Width(72f), GUILayout.Height(28f))) {
			PlayerPrefs.SetString("localRedShirtCode", redCodeEditor);
			PlayerPrefs.SetString("localRedShirtStatus", "Pobieranie...");
			PlayerPrefs.Save();
			// The status is set to the pending text before the coroutine starts, so the label
			// shows it at once. Without a GameManager it is replaced with an error text instead.
			if (GameManager.instance != null) GameManager.instance.StartCoroutine(GameManager.instance.LoadLocalTeamShirtsFromWebAndSetThem(true, redCodeEditor));
			else { PlayerPrefs.SetString("localRedShirtStatus", "Brak GameManagera."); PlayerPrefs.Save(); }
		}
		GUI.enabled = previewButtonsEnabled;
		GUI.backgroundColor = new Color(0.25f, 0.28f, 0.34f, 1f);
		// Reset removes the local override and reloads the red shirt from the match's own
		// teamRedShirtCode through the team-wide loader.
		if (GUILayout.Button("DOMYŚLNE", previewResetStyle, GUILayout.Width(82f), GUILayout.Height(28f))) {
			PlayerPrefs.DeleteKey("localRedShirtCode");
			PlayerPrefs.SetString("localRedShirtStatus", "Przywrócono domyślne");
			PlayerPrefs.Save();
			if (GameManager.instance != null) GameManager.instance.StartCoroutine(GameManager.instance.LoadTeamShirtsFromWebAndSetThem(true, GameManager.instance.teamRedShirtCode, 0));
			else { PlayerPrefs.SetString("localRedShirtStatus", "Brak GameManagera."); PlayerPrefs.Save(); }
		}
		GUI.backgroundColor = oldOptionsPreviewBg;
		GUILayout.EndHorizontal();
		string redStatusEditor = PlayerPrefs.GetString("localRedShirtStatus", "");
		if (!string.IsNullOrEmpty(redStatusEditor)) {
			// The status turns green only when the stored text is exactly "Załadowane"; every
			// other status, including errors and the reset message, is amber.
			previewStatusStyle.normal.textColor = redStatusEditor == "Załadowane" ? new Color(0.35f, 1f, 0.62f, 1f) : new Color(0.9f, 0.82f, 0.55f, 1f);
			GUILayout.Label(redStatusEditor, previewStatusStyle);
		}
		GUILayout.EndVertical();

		GUILayout.Space(5f);
		GUI.backgroundColor = new Color(0.15f, 0.3f, 0.58f, 0.55f);
		GUILayout.BeginVertical(GUI.skin.box);
		GUI.backgroundColor = oldOptionsPreviewBg;
		GUILayout.BeginHorizontal();
		previewTeamStyle.normal.textColor = new Color(0.45f, 0.72f, 1f, 1f);
		GUILayout.Label("BLUE", previewTeamStyle, GUILayout.Width(48f));
		blueCodeEditor = GUILayout.TextField(blueCodeEditor, 4, previewCodeStyle, GUILayout.Width(90f), GUILayout.Height(28f));
		blueCodeEditor = SanitizeLocalShirtCode(blueCodeEditor);
		PlayerPrefs.SetString("localBlueShirtCode", blueCodeEditor);
		// Recaptured for the blue row because GUI.enabled was restored to the outer value after
		// the red row.
		previewButtonsEnabled = GUI.enabled;
		GUI.enabled = previewButtonsEnabled && blueCodeEditor.Length == 4;
		GUI.backgroundColor = new Color(0.15f, 0.55f, 0.72f, 1f);
		if (GUILayout.Button("ZAPISZ", previewButtonStyle, GUILayout.Width(72f), GUILayout.Height(28f))) {
			PlayerPrefs.SetString("localBlueShirtCode", blueCodeEditor);
			PlayerPrefs.SetString("localBlueShirtStatus", "Pobieranie...");
			PlayerPrefs.Save();
			if (GameManager.instance != null) GameManager.instance.StartCoroutine(GameManager.instance.LoadLocalTeamShirtsFromWebAndSetThem(false, blueCodeEditor));
			else { PlayerPrefs.SetString("localBlueShirtStatus", "Brak GameManagera."); PlayerPrefs.Save(); }
		}
		GUI.enabled = previewButtonsEnabled;
		GUI.backgroundColor = new Color(0.25f, 0.28f, 0.34f, 1f);
		if (GUILayout.Button("DOMYŚLNE", previewResetStyle, GUILayout.Width(82f), GUILayout.Height(28f))) {
			PlayerPrefs.DeleteKey("localBlueShirtCode");
			PlayerPrefs.SetString("localBlueShirtStatus", "Przywrócono domyślne");
			PlayerPrefs.Save();
			if (GameManager.instance != null) GameManager.instance.StartCoroutine(GameManager.instance.LoadTeamShirtsFromWebAndSetThem(false, GameManager.instance.teamBlueShirtCode, 0));
			else { PlayerPrefs.SetString("localBlueShirtStatus", "Brak GameManagera."); PlayerPrefs.Save(); }
		}
		GUI.backgroundColor = oldOptionsPreviewBg;
		GUILayout.EndHorizontal();
		string blueStatusEditor = PlayerPrefs.GetString("localBlueShirtStatus", "");
		if (!string.IsNullOrEmpty(blueStatusEditor)) {
			previewStatusStyle.normal.textColor = blueStatusEditor == "Załadowane" ? new Color(0.35f, 1f, 0.62f, 1f) : new Color(0.9f, 0.82f, 0.55f, 1f);
			GUILayout.Label(blueStatusEditor, previewStatusStyle);
		}
		GUILayout.EndVertical();

		GUILayout.EndVertical();
		// Restores the background tint the caller had, since the team boxes and buttons changed it
		// several times.
		GUI.backgroundColor = oldOptionsPreviewBg;
	}

	/// <summary>
	/// Draws a full-screen dark overlay and a filled panel behind a centred 460×230 window. On a
	/// 1920×1080 screen the panel sits at (730, 425).
	/// </summary>
	private void DrawPlayerProfilePopup()
	{
		float w = 460f;
		float h = 230f;
		Rect r = new Rect((Screen.width - w) * 0.5f, (Screen.height - h) * 0.5f, w, h);

		Color oldColor = GUI.color;
		GUI.color = new Color(0f, 0f, 0f, 0.72f);
		GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), Texture2D.whiteTexture);
		GUI.color = new Color(0.035f, 0.045f, 0.070f, 1f);
		GUI.DrawTexture(r, Texture2D.whiteTexture);
		GUI.color = new Color(0.10f, 0.75f, 1f, 1f);
		GUI.DrawTexture(new Rect(r.x, r.y, r.width, 2f), Texture2D.whiteTexture);
		// GUI.color is restored before GUI.Window so the window's own contents are not drawn with
		// the panel tint.
		GUI.color = oldColor;

		// 8761 is the IMGUI window ID that keeps this popup's control state apart from other
		// windows; showPlayerProfile controls whether this is called at all.
		GUI.Window(8761, r, DrawPlayerProfilePopupContents, "MÓJ PROFIL");
	}

	/// <summary>
	/// Content callback for the profile window. It falls back to "Gracz" for an empty nick and to
	/// the logged-in Steam user's ID when StaticVariables has none, then draws avatar, nick and
	/// Steam state at fixed offsets.
	/// </summary>
	private void DrawPlayerProfilePopupContents(int id)
	{
		string nick = StaticVariables.nick;
		if (string.IsNullOrEmpty(nick)) nick = "Gracz";

		string steamID = StaticVariables.steamID;
		if (string.IsNullOrEmpty(steamID) && SteamManager.Initialized)
			steamID = SteamUser.GetSteamID().ToString();

		// Returns null when Steam is not initialized or the ID is empty, which drops to the "Brak
		// avatara" label below.
		Texture2D avatar = GetSteamAvatarTexture(steamID);

		GUIStyle smallStyle = new GUIStyle(GUI.skin.label);
		smallStyle.fontSize = 13;
		smallStyle.fontStyle = FontStyle.Bold;
		smallStyle.alignment = TextAnchor.MiddleLeft;
		smallStyle.normal.textColor = new Color(0.55f, 0.85f, 1f, 1f);

		GUIStyle nickStyle = new GUIStyle(GUI.skin.label);
		nickStyle.fontSize = 17;
		nickStyle.fontStyle = FontStyle.Bold;
		nickStyle.alignment = TextAnchor.MiddleLeft;
		// Rich text is on so markup in the string returned by ColorsToHTML renders instead of
		// showing as text.
		nickStyle.richText = true;
		nickStyle.normal.textColor = Color.white;

		GUIStyle valueStyle = new GUIStyle(GUI.skin.label);
		valueStyle.fontSize = 12;
		valueStyle.alignment = TextAnchor.MiddleLeft;
		valueStyle.normal.textColor = new Color(0.72f, 0.78f, 0.86f, 1f);

		Rect avatarFrameRect = new Rect(22f, 52f, 86f, 86f);
		Rect avatarDrawRect = new Rect(26f, 56f, 78f, 78f);
		GUI.color = new Color(0.10f, 0.14f, 0.20f, 1f);
		GUI.DrawTexture(avatarFrameRect, Texture2D.whiteTexture);
		GUI.color = Color.white;
		if (avatar != null)
			GUI.DrawTexture(avatarDrawRect, avatar, ScaleMode.ScaleToFit, true);
		else
			GUI.Label(avatarDrawRect, "Brak\navatara");

		GUI.Label(new Rect(128f, 52f, 290f, 24f), "NICK Z GRY", smallStyle);
		GUI.Label(new Rect(128f, 78f, 300f, 32f), StaticVariables.ColorsToHTML(nick, false), nickStyle);
		GUI.Label(new Rect(128f, 112f, 290f, 24f), SteamManager.Initialized ? "Steam: zalogowany" : "Steam: ?", valueStyle);

		if (GUI.Button(new Rect(20f, 168f, 420f, 34f), "ZAMKNIJ"))
			showPlayerProfile = false;

		// Dragging is limited to the top 38 pixels so the close button area does not move the
		// window.
		GUI.DragWindow(new Rect(0f, 0f, 460f, 38f));
	}

	/// <summary>
	/// Converts a Steam ID string into a cached texture of the small friend avatar. Any failed step
	/// returns null without caching, so a failed lookup is tried again on the next frame.
	/// </summary>
	private Texture2D GetSteamAvatarTexture(string steamID)
	{
		if (!SteamManager.Initialized) return null;
		if (string.IsNullOrEmpty(steamID)) return null;
		if (steamAvatarTextures == null)
			steamAvatarTextures = new Dictionary<string, Texture2D>();

		Texture2D cached;
		// A hit returns the same Texture2D object each time, so callers must not destroy it.
		if (steamAvatarTextures.TryGetValue(steamID, out cached)) return cached;

		ulong parsed;
		if (!ulong.TryParse(steamID, out parsed)) return null;

		CSteamID cSteamID = new CSteamID(parsed);
		int imageHandle = SteamFriends.GetSmallFriendAvatar(cSteamID);
		// A handle of zero or less means Steam has no avatar image ready for this ID.
		if (imageHandle <= 0) return null;

		uint width;
		uint height;
		if (!SteamUtils.GetImageSize(imageHandle, out width, out height)) return null;
		// Sizes are bounded to 1–512 so the buffer allocation below stays small.
		if (width == 0 || height == 0 || width > 512 || height > 512) return null;

		int w = (int)width;
		int h = (int)height;
		// Four bytes per RGBA pixel. A 32×32 avatar gives a stride of 128 and a 4096-byte buffer.
		int stride = w * 4;
		byte[] rgba = new byte[stride * h];
		if (!SteamUtils.GetImageRGBA(imageHandle, rgba, rgba.Length)) return null;

		// Steamworks zwraca obraz tak, jakby pierwszy wiersz w buforze był najwyżej.
		// Unity pokazuje GUI.DrawTexture w innej orientacji, więc bufor odbijamy pionowo i zamrażamy w cache,
		// żeby nie zawieszać rysowania ramki.
		byte[] temp = new byte[stride];
		// Swaps row yy with row h-1-yy for the first h/2 rows; with an odd height the middle row
		// is left in place. For h = 32 this is 16 swaps.
		for (int yy = 0; yy < h / 2; yy++) {
			int top = yy * stride;
			int bottom = (h - 1 - yy) * stride;
			Buffer.BlockCopy(rgba, top, temp, 0, stride);
			Buffer.BlockCopy(rgba, bottom, rgba, top, stride);
			Buffer.BlockCopy(temp, 0, rgba, bottom, stride);
		}

		// No mipmaps, and the byte layout matches RGBA32 exactly, which LoadRawTextureData
		// requires for the buffer length.
		Texture2D tex = new Texture2D(w, h, TextureFormat.RGBA32, false);
		tex.LoadRawTextureData(rgba);
		tex.Apply();
		steamAvatarTextures[steamID] = tex;
		return tex;
	}

	/// <summary>
	/// Resolves a player's Steam ID and returns the cached avatar. Only the local player's slot may
	/// fall back to StaticVariables.steamID and then to the live Steam user, so a remote player
	/// with no ID gets null.
	/// </summary>
	private Texture2D GetPlayerSteamAvatar(CPlayer player)
	{
		if (player == null) return null;
		string steamID = player.steamID;
		GameManager gm = GameManager.instance;
		// The slot counts as local if it is the same object as GameManager's localPlayer or its
		// networkPlayer equals this client's Network.player.
		bool isLocalSlot = (gm != null && (object)gm.localPlayer == (object)player) || (player.networkPlayer == Network.player);
		if (string.IsNullOrEmpty(steamID) && isLocalSlot)
			steamID = StaticVariables.steamID;
		if (string.IsNullOrEmpty(steamID) && isLocalSlot && SteamManager.Initialized)
			steamID = SteamUser.GetSteamID().ToString();
		return GetSteamAvatarTexture(steamID);
	}

	/// <summary>
	/// Clamps the style so out-of-range prefs values still draw a valid pattern, e.g. 25 becomes 20
	/// and -3 becomes 0. The pattern colour comes from the style itself.
	/// </summary>
	private void DrawBannerStylePreview(Rect rect, Color accent, int style)
	{
		int safeStyle = Mathf.Clamp(style, 0, 20);
		GameManager.DrawBannerStylePattern(rect, GameManager.GetNameBannerStyleColor(safeStyle), safeStyle);
	}

	/// <summary>
	/// Window callback for the 21-style picker. It reads the saved style, lays out 21 rows in two
	/// columns with a preview and select button each, and on click persists the choice and forwards
	/// it to NetworkManager.
	/// </summary>
	private void DrawBannerStyleWindowContents(int id)
	{
		// Ujednolicony panel selektora: osobny ciemny kafelek centralnej belki, bez zielonego trybu niepotwierdzonego.
		InitPremiumGameStyles();
		int currentSelection = Mathf.Clamp(PlayerPrefs.GetInt("playerNameBannerStyle", 0), 0, 20);
		// titles and optionAccents are indexed by the same i as the loop and must both hold 21
		// entries to match the 0–20 clamp.
		string[] titles = new string[] { "Standard","Podwójna ramka","Niebieski narożnik","Belki świetlne","Segmentowane krawędzie","Świetlisty panel","Neonowe skrzydła","Przerywana ramka","Pikselowe rozbłyski","Obwód neonowy","Neonowa zorza","Kryształowa sieć","Korona świetlna","Holo-tarcza","Podwójny portal","Gwiezdny pył","Neonowy glitch","Złota wstęga","Ramka warstwowa","Equalizer","Zielony" };
		Color[] optionAccents = new Color[] {
			new Color(0.35f, 0.78f, 1.00f, 1f),
			new Color(0.25f, 0.95f, 0.88f, 1f),
			new Color(0.45f, 0.68f, 1.00f, 1f),
			new Color(0.30f, 0.90f, 1.00f, 1f),
			new Color(0.65f, 0.85f, 1.00f, 1f),
			new Color(0.85f, 0.45f, 1.00f, 1f),
			new Color(0.95f, 0.40f, 0.80f, 1f),
			new Color(0.70f, 0.50f, 1.00f, 1f),
			new Color(1.00f, 0.45f, 0.80f, 1f),
			new Color(0.75f, 0.65f, 1.00f, 1f),
			new Color(0.30f, 1.00f, 0.75f, 1f),
			new Color(0.25f, 0.90f, 0.65f, 1f),
			new Color(0.40f, 1.00f, 0.55f, 1f),
			new Color(0.60f, 0.95f, 0.40f, 1f),
			new Color(0.25f, 0.85f, 0.90f, 1f),
			new Color(1.00f, 0.55f, 0.30f, 1f),
			new Color(1.00f, 0.42f, 0.28f, 1f),
			new Color(1.00f, 0.68f, 0.28f, 1f),
			new Color(1.00f, 0.40f, 0.48f, 1f),
			new Color(1.00f, 0.75f, 0.35f, 1f),
			new Color(0.15f, 0.95f, 0.32f, 1f)
		};
		Color oldSelectorColor = GUI.color;
		Color oldSelectorBg = GUI.backgroundColor;
		GUI.Box(new Rect(0f, 0f, 600f, 520f), string.Empty, pgStyleModal);
		GUI.Box(new Rect(0f, 0f, 600f, 2f), string.Empty, pgBtnPrimary);
		GUIStyle selectorHintStyle = new GUIStyle(GUI.skin.label);
		selectorHintStyle.fontSize = 12;
		selectorHintStyle.fontStyle = FontStyle.Bold;
		selectorHintStyle.alignment = TextAnchor.MiddleLeft;
		selectorHintStyle.normal.textColor = new Color(0.35f, 0.95f, 1f, 1f);
		GUI.Label(new Rect(18f, 31f, 560f, 24f), "■  WYBIERZ JEDEN Z 21 WZORÓW", selectorHintStyle);
		GUIStyle rowTitleStyle = new GUIStyle(GUI.skin.label);
		rowTitleStyle.fontSize = 9;
		rowTitleStyle.fontStyle = FontStyle.Bold;
		rowTitleStyle.alignment = TextAnchor.MiddleLeft;
		rowTitleStyle.normal.textColor = Color.white;
		for (int i = 0; i < 21; i++) {
			// Eleven rows per column: i = 13 gives column 1, row 2, so the row starts at x = 310,
			// y = 134.
			int column = i / 11;
			int rowIndex = i % 11;
			float x = 14f + column * 296f;
			float y = 62f + rowIndex * 36f;
			Rect rowRect = new Rect(x, y, 276f, 34f);
			GUI.color = new Color(0.035f, 0.05f, 0.075f, 0.96f);
			GUI.DrawTexture(rowRect, Texture2D.whiteTexture);
			// The selected row gets a teal one-pixel border drawn as four thin strips; other rows
			// get a grey one.
			GUI.color = currentSelection == i ? new Color(0.05f, 0.9f, 0.82f, 1f) : new Color(0.22f, 0.30f, 0.38f, 0.9f);
			GUI.DrawTexture(new Rect(rowRect.x, rowRect.y, rowRect.width, 1f), Texture2D.whiteTexture);
			GUI.DrawTexture(new Rect(rowRect.x, rowRect.yMax - 1f, rowRect.width, 1f), Texture2D.whiteTexture);
			GUI.DrawTexture(new Rect(rowRect.x, rowRect.y, 1f, rowRect.height), Texture2D.whiteTexture);
			GUI.DrawTexture(new Rect(rowRect.xMax - 1f, rowRect.y, 1f, rowRect.height), Texture2D.whiteTexture);
			Rect sampleRect = new Rect(rowRect.x + 5f, rowRect.y + 5f, 190f, 24f);
			DrawBannerStylePreview(sampleRect, optionAccents[i], i);
			GUI.color = Color.white;
			GUI.Label(new Rect(sampleRect.x + 5f, sampleRect.y, 178f, sampleRect.height), string.Format("{0:00}  {1}", i + 1, titles[i]), rowTitleStyle);

			GUI.backgroundColor = currentSelection == i ? new Color(0.02f, 0.78f, 0.70f, 1f) : new Color(0.13f, 0.17f, 0.23f, 1f);
			string selectButtonText = currentSelection == i ? "WYBRANY" : "WYBIERZ";
			if (GUI.Button(new Rect(rowRect.x + 201f, rowRect.y + 4f, 70f, 26f), selectButtonText, currentSelection == i ? pgBtnPrimary : pgBtnSecondary)) {
				// Saved immediately so the choice survives restarts even without a NetworkManager
				// instance.
				PlayerPrefs.SetInt("playerNameBannerStyle", i);
				PlayerPrefs.Save();
				if (NetworkManager.instance != null)
					NetworkManager.instance.SetLocalNameBannerStyle(i);
				// Updating the local copy makes rows drawn later in this pass show the new
				// selection without waiting for the next frame.
				currentSelection = i;
			}
			GUI.backgroundColor = oldSelectorBg;
		}
		// Wyraźny wyśrodkowany przycisk zamknięcia okna; nagłówek nadal pozostaje bezpiecznym uchwytem przeciągania.
		GUI.backgroundColor = new Color(0.12f, 0.16f, 0.22f, 1f);
		if (GUI.Button(new Rect(16f, 472f, 568f, 34f), "ZAMKNIJ", pgBtnSecondary))
			showBannerStyleWindow = false;
		GUI.color = oldSelectorColor;
		GUI.backgroundColor = oldSelectorBg;
		GUI.DragWindow(new Rect(0f, 0f, 600f, 28f));
	}

	/// <summary>
	/// Like the preview, but style 0 keeps the caller's accent colour while other styles use their
	/// own fixed colour.
	/// </summary>
	private void DrawMenuPlayerRowBanner(Rect rect, Color accent, int style)
	{
		int safeStyle = Mathf.Clamp(style, 0, 20);
		Color patternColor = safeStyle == 0 ? accent : GameManager.GetNameBannerStyleColor(safeStyle);
		GameManager.DrawBannerStylePattern(rect, patternColor, safeStyle);
	}

	private void DrawBannerStylePattern(Rect rect, Color accent, int style)
	{
		GameManager.DrawBannerStylePattern(rect, accent, Mathf.Clamp(style, 0, 20));
	}

	/// <summary>
	/// The second texture is destroyed only when it is a different object, so a shared texture is
	/// not destroyed twice; both fields are nulled so stale references are not drawn.
	/// </summary>
	private void ClearShirtPreviewTextures()
	{
		if (shirtPreviewTexture1 != null) UnityEngine.Object.Destroy(shirtPreviewTexture1);
		if (shirtPreviewTexture2 != null && shirtPreviewTexture2 != shirtPreviewTexture1) UnityEngine.Object.Destroy(shirtPreviewTexture2);
		shirtPreviewTexture1 = null;
		shirtPreviewTexture2 = null;
	}

	// Wczytuje koszulki z podanego presetu
	private void ApplyQuickShirtPreset(int presetIndex)
	{
		// Presets are stored per index under "shirtPresetCode_" plus the number; an empty or
		// missing preset changes nothing.
		string presetCode = PlayerPrefs.GetString("shirtPresetCode_" + presetIndex, "");
		if (string.IsNullOrEmpty(presetCode)) return;

		// Normalizes the stored text, e.g. " ab12 " becomes "AB12", before it is copied to the
		// menu field, GameManager and PlayerPrefs so all three hold the same value.
		presetCode = presetCode.Trim().ToUpper();
		teamShirtsCode = presetCode;

		// Zapisujemy ręcznie do GameManager i PlayerPrefs.
		GameManager gm = GameManager.instance;
		if (gm != null) {
			gm.teamShirtsCode = presetCode;
			// GameManager's options are saved in addition to the direct PlayerPrefs write below;
			// without a GameManager only the prefs key and menu field change.
			gm.SaveOptions();
		}
		PlayerPrefs.SetString("teamShirtsCode", presetCode);
		PlayerPrefs.Save();

		// Od razu ładujemy teksturki bez włączania okna opcji.
		ApplyTeamShirtsCode(presetCode);
	}
}
