/*
 * Draws two modal IMGUI windows over the lobby: a nickname restyler that previews typed text
 * through ToFancyText and ColorizeNick and can save or apply it, and a changelog whose unread
 * state is a comparison of ModVersion with a PlayerPrefs value. A helper fits the flag texture for
 * the current country code into a layout rect. Pinging runs over hostDataVisible and two parallel
 * arrays that must share its length, restarting every ping every 2.5 seconds. Visited rooms are
 * pipe-separated records kept newest first, loaded lazily once and saved to PlayerPrefs after each
 * change.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;

public partial class MenuServerList : MonoBehaviour {

	#region Premium GUI — tylko rysowanie, bez zmiany logiki gry

	/// <summary>
	/// Immediate-mode drawing, so it must run on every OnGUI pass. Returning early is the only
	/// thing that hides the window.
	/// </summary>
	void DrawFontWindow() {
		if (!showFontWindow)
			return;
		const float pw = 430f;
		const float ph = 400f;
		// Centres the fixed-size window, e.g. a 1920-wide screen gives px = (1920 - 430) * 0.5 =
		// 745.
		float px = (Screen.width - pw) * 0.5f;
		float py = (Screen.height - ph) * 0.5f;
		// The full-screen dim is drawn first so the window lands on top. GUI.color tints
		// everything drawn after it, which is why it is reset to white after each tinted fill.
		GUI.color = new Color(0, 0, 0, 0.55f);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);
		GUI.color = Color.white;
		Rect win = new Rect(px, py, pw, ph);
		// The glow texture extends 10 px past each edge and is drawn before the opaque panel, so
		// only its rim stays visible.
		GUI.DrawTexture(new Rect(px - 10f, py - 10f, pw + 20f, ph + 20f), texGlowCyan);
		GUI.color = new Color(0.055f, 0.07f, 0.10f, 0.99f);
		GUI.DrawTexture(win, Texture2D.whiteTexture);
		GUI.color = Color.white;
		GUI.Box(win, GUIContent.none, styleOutline);
		GUI.color = new Color(0, 0.9f, 0.8f, 1f);
		GUI.DrawTexture(new Rect(px, py, pw, 3f), Texture2D.whiteTexture);
		GUI.color = Color.white;
		GUIStyle ti = new GUIStyle();
		ti.richText = true;
		ti.fontSize = 15;
		ti.fontStyle = FontStyle.Bold;
		ti.alignment = TextAnchor.MiddleLeft;
		ti.normal.textColor = Color.white;
		GUI.Label(new Rect(px + 16, py + 8, pw - 60, 30), "<color=#00E5FF>✦</color> CZCIONKA", ti);
		if (GUI.Button(new Rect(px + pw - 40, py + 8, 26, 26), "✕", styleBtnDanger))
			showFontWindow = false;
		GUIStyle dg = new GUIStyle();
		dg.richText = true;
		dg.fontSize = 10;
		dg.wordWrap = true;
		dg.normal.textColor = new Color(0.62f, 0.68f, 0.76f, 1f);
		GUI.Label(new Rect(px + 16, py + 40, pw - 32, 28),
			"Wpisz nick — poniżej od razu widać go czcionką ꜰᴀɴᴄʏ. Kody kolorów ^ zostają nietknięte.", dg);
		GUILayout.BeginArea(new Rect(px + 16, py + 74, pw - 32, ph - 90));
		GUILayout.Label("TWÓJ NICK / TEKST", dg, GUILayout.Height(16f));
		// TextField needs a non-null string, hence the coalesce. Input is capped at
		// StaticVariables.maxLengthNick characters.
		fontInput = GUILayout.TextField(fontInput ?? "", StaticVariables.maxLengthNick, styleInputPremium, GUILayout.Height(32f));
		// An empty field previews the current nick, so both save buttons then store the current
		// nick in fancy form.
		string fancy = ToFancyText(string.IsNullOrEmpty(fontInput) ? StaticVariables.nick : fontInput);
		GUILayout.Space(10f);
		if (GUILayout.Button("UŻYJ OBECNEGO NICKU: " + ColorizeNick(StaticVariables.nick), styleBtnSecondary, GUILayout.Height(26f))) {
			// fancy is recomputed in the same pass so the preview and buttons below use the new
			// text at once.
			fontInput = StaticVariables.nick;
			fancy = ToFancyText(StaticVariables.nick);
		}
		GUILayout.Space(12f);
		GUIStyle pl = new GUIStyle();
		pl.richText = true;
		pl.fontSize = 10;
		pl.normal.textColor = new Color(0.62f, 0.68f, 0.76f, 1f);
		GUILayout.Label("PODGLĄD", pl, GUILayout.Height(16f));
		GUILayout.BeginVertical(styleBgPanel);
		GUIStyle pn = new GUIStyle();
		pn.richText = true;
		pn.fontSize = 18;
		pn.fontStyle = FontStyle.Bold;
		pn.alignment = TextAnchor.MiddleCenter;
		pn.wordWrap = true;
		pn.normal.textColor = Color.white;
		GUILayout.Label(ColorizeNick(fancy), pn, GUILayout.Height(44f));
		GUILayout.Label("zapisane jako: " + fancy, pl, GUILayout.Height(20f));
		GUILayout.EndVertical();
		GUILayout.FlexibleSpace();
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("+ DODAJ DO NICKÓW", styleBtnSecondary, GUILayout.Height(34f), GUILayout.ExpandWidth(true)))
			AddNickPreset(fancy);
		GUILayout.Space(6f);
		if (GUILayout.Button("✓ UŻYJ TERAZ", styleBtnPrimary, GUILayout.Height(34f), GUILayout.ExpandWidth(true))) {
			// Adds the text as a preset before applying it, then closes the window.
			AddNickPreset(fancy);
			UseNickPreset(fancy);
			showFontWindow = false;
		}
		GUILayout.EndHorizontal();
		GUILayout.Space(6f);
		if (GUILayout.Button("ZAMKNIJ", styleBtnSecondary, GUILayout.Height(28f)))
			showFontWindow = false;
		GUILayout.EndArea();
	}

	// Podgląd flagi rysowany jako zwykła tekstura w prostokącie z GUILayout.
	// Skaluje flagę zachowując proporcje, wycentrowuje.
	void DrawFlagPreviewBox(float boxW, float boxH) {
		Texture flag = GetFlagTexture(StaticVariables.countryCode);
		// GetRect reserves space in the active layout group, so this must be called between
		// GUILayout Begin/End calls.
		Rect r = GUILayoutUtility.GetRect(boxW, boxH);
		GUI.Box(r, GUIContent.none, styleInputPremium);
		if (flag != null) {
			float inset = 6f;
			float iw = Mathf.Max(4f, r.width - inset * 2f);
			float ih = Mathf.Max(4f, r.height - inset * 2f);
			// Falls back to a 1.5 aspect ratio when the texture height is 0, which avoids a
			// division by zero.
			float aspect = flag.height > 0 ? (float)flag.width / flag.height : 1.5f;
			// Fits by width first, then by height if too tall. For a 120x80 box the inner area is
			// 108x68: a 2:1 flag gets 108x54, while a 4:3 flag would be 81 tall, so it becomes 68
			// tall and about 90.7 wide.
			float fw = iw;
			float fh = fw / aspect;
			if (fh > ih) {
				fh = ih;
				fw = fh * aspect;
			}
			GUI.DrawTexture(new Rect(r.x + (r.width - fw) * 0.5f, r.y + (r.height - fh) * 0.5f, fw, fh), flag);
		} else {
			GUIStyle fs = new GUIStyle(GUI.skin.label);
			fs.alignment = TextAnchor.MiddleCenter;
			fs.fontSize = 14;
			fs.fontStyle = FontStyle.Bold;
			fs.normal.textColor = new Color(0.62f, 0.68f, 0.76f, 1f);
			// A question mark stands in when no texture exists for the country code.
			GUI.Label(r, "?", fs);
		}
	}

	void MarkChangelogSeen() {
		hasChangelogNews = false;
		// Storing the current ModVersion makes InitChangelogState report no news until ModVersion
		// differs. Any difference counts, not only a newer version.
		PlayerPrefs.SetString("modChangelogSeen", ModVersion);
		PlayerPrefs.Save();
	}

	void InitChangelogState() {
		hasChangelogNews = PlayerPrefs.GetString("modChangelogSeen", "") != ModVersion;
	}

	void DrawChangelogWindow() {
		if (!showChangelog)
			return;
		const float pw = 540f;
		// Height is capped at 660 but keeps a 35 px margin on small screens, e.g. a 600 px screen
		// gives 530.
		float ph = Mathf.Min(660f, Screen.height - 70f);
		float px = (Screen.width - pw) * 0.5f;
		float py = (Screen.height - ph) * 0.5f;
		GUI.color = new Color(0, 0, 0, 0.55f);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);
		GUI.color = Color.white;
		Rect win = new Rect(px, py, pw, ph);
		GUI.DrawTexture(new Rect(px - 10f, py - 10f, pw + 20f, ph + 20f), texGlowCyan);
		GUI.color = new Color(0.055f, 0.07f, 0.10f, 0.99f);
		GUI.DrawTexture(win, Texture2D.whiteTexture);
		GUI.color = Color.white;
		GUI.Box(win, GUIContent.none, styleOutline);
		GUI.color = new Color(0, 0.9f, 0.8f, 1f);
		GUI.DrawTexture(new Rect(px, py, pw, 3f), Texture2D.whiteTexture);
		GUI.color = Color.white;
		GUIStyle ti = new GUIStyle();
		ti.richText = true;
		ti.fontSize = 15;
		ti.fontStyle = FontStyle.Bold;
		ti.alignment = TextAnchor.MiddleLeft;
		ti.normal.textColor = Color.white;
		GUI.Label(new Rect(px + 16, py + 8, pw - 170, 30), "<color=#00E5FF>📋</color> CO NOWEGO", ti);
		// Version badge, shown to the right of the title
		GUIStyle badge = new GUIStyle();
		badge.richText = true;
		badge.fontSize = 10;
		badge.alignment = TextAnchor.LowerRight;
		badge.normal.textColor = new Color(0.62f, 0.68f, 0.76f, 1f);
		GUI.Label(new Rect(px + 100, py + 8, pw - 148, 30), "wersja moda <color=#00E5FF><b>6.6</b></color>", badge);
		if (GUI.Button(new Rect(px + pw - 40, py + 8, 26, 26), "✕", styleBtnDanger))
			showChangelog = false;
		GUI.Box(new Rect(px + 16, py + 40, pw - 32, 1f), GUIContent.none, styleOutline);
		// The scroll area leaves 48 px at the top for the title and divider, and room at the
		// bottom for the button area placed at ph - 48.
		GUILayout.BeginArea(new Rect(px + 16, py + 48, pw - 32, ph - 104));
		changelogScroll = GUILayout.BeginScrollView(changelogScroll);
		GUILayout.Label("<color=#FBBF24><b>6.6</b></color> <color=#64859B>— najnowsza wersja</color>", new GUIStyle() { richText = true, fontSize = 12, fontStyle = FontStyle.Bold, normal = { textColor = new Color(0.55f, 0.62f, 0.72f, 1f) } }, GUILayout.Height(22f));
		for (int i = 0; i < ChangelogLines.Length; i++) {
			string item = ChangelogLines[i];
			// An empty entry becomes a 6 px gap. A "## " prefix marks a section header and is
			// stripped by Substring(3).
			if (item.Length == 0) {
				GUILayout.Space(6f);
				continue;
			}
			if (item.StartsWith("## ")) {
				GUIStyle header = new GUIStyle() { richText = true, fontSize = 11, fontStyle = FontStyle.Bold, normal = { textColor = new Color(0f, 0.9f, 0.8f, 1f) } };
				GUILayout.Space(4f);
				GUILayout.Label(item.Substring(3), header, GUILayout.Height(18f));
			} else {
				GUILayout.Label(item, new GUIStyle() { richText = true, fontSize = 11, wordWrap = true, normal = { textColor = new Color(0.80f, 0.84f, 0.90f, 1f) } });
			}
		}
		GUILayout.EndScrollView();
		GUILayout.EndArea();
		GUILayout.BeginArea(new Rect(px + 16, py + ph - 48, pw - 32, 34f));
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("ZAMKNIJ", styleBtnPrimary, GUILayout.Height(30f), GUILayout.ExpandWidth(true)))
			showChangelog = false;
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}
	#endregion

	#region Pomocnicze: ping do serwerów, historia wejść, plik kariery
	void UpdateServerPings() {
		// All three arrays must exist with equal lengths; otherwise nothing happens this frame,
		// because the loop indexes them in parallel.
		if (hostDataVisible == null || hostDataVisible.Length == 0)
			return;
		if (hostDataVisiblePing == null || hostDataVisiblePing.Length != hostDataVisible.Length)
			return;
		if (hostDataVisiblePingIsDone == null || hostDataVisiblePingIsDone.Length != hostDataVisible.Length)
			return;
		// On refresh every slot is cleared, so all hosts are pinged again together rather than
		// staggered.
		pingTimer += Time.deltaTime;
		// Aktualizuj co ~2.5s
		bool refresh = pingTimer >= 2.5f;
		if (refresh)
			pingTimer = 0f;
		for (int i = 0; i < hostDataVisible.Length; i++) {
			HostData hd = hostDataVisible[i];
			if (hd == null)
				continue;
			if (refresh) {
				hostDataVisiblePingIsDone[i] = false;
				hostDataVisiblePing[i] = null;
			}
			if (hostDataVisiblePing[i] == null) {
				// Only the first address in hd.ip is pinged. With no address, or a throwing Ping
				// constructor, the slot is left as done with a null ping, so it is checked again
				// on the next frame.
				string ip = null;
				if (hd.ip != null && hd.ip.Length > 0)
					ip = hd.ip[0];
				if (string.IsNullOrEmpty(ip)) {
					hostDataVisiblePingIsDone[i] = true;
					continue;
				}
				try {
					hostDataVisiblePing[i] = new Ping(ip);
				} catch {
					hostDataVisiblePingIsDone[i] = true;
					hostDataVisiblePing[i] = null;
				}
				// A ping started in this pass is not polled until the next frame.
				continue;
			}
			// The done flag only goes from false to true, once the Ping reports isDone.
			if (hostDataVisiblePing[i].isDone && !hostDataVisiblePingIsDone[i])
				hostDataVisiblePingIsDone[i] = true;
		}
	}

	void EnsureRoomHistory() {
		if (roomHistoryLoaded)
			return;
		// The flag is set before parsing, so an empty or absent stored value is not read again on
		// later calls.
		roomHistoryLoaded = true;
		if (roomHistory == null)
			roomHistory = new List<string>();
		string s = PlayerPrefs.GetString(RoomHistoryKey, "");
		if (string.IsNullOrEmpty(s))
			return;
		// Records are newline-separated. Entries are trimmed, and blank ones are dropped.
		string[] lines = s.Split('\n');
		foreach (string ln in lines) {
			string t = (ln ?? "").Trim();
			if (t.Length > 0)
				roomHistory.Add(t);
		}
	}

	void PersistRoomHistory() {
		PlayerPrefs.SetString(RoomHistoryKey, string.Join("\n", roomHistory.ToArray()));
		PlayerPrefs.Save();
	}

	static string CleanField(string v) {
		if (string.IsNullOrEmpty(v))
			return "";
		// Newlines separate records and '|' separates fields, so both are neutralised here to keep
		// one record from splitting into several.
		return v.Replace('\t', ' ').Replace('\n', ' ').Replace('\r', ' ').Replace('|', '/');
	}

	static string[] SplitRoomRec(string rec) {
		// Pads to six fields so callers can index p[0] to p[5] safely, e.g. "abc|Room" gives
		// {"abc","Room","","","",""}. Longer records are returned unchanged.
		string[] p = (rec ?? "").Split('|');
		if (p.Length >= 6)
			return p;
		string[] o = new string[6];
		for (int i = 0; i < 6; i++)
			o[i] = i < p.Length ? p[i] : "";
		return o;
	}

	void RecordRoomVisit(HostData hd) {
		if (hd == null)
			return;
		EnsureRoomHistory();
		string guid = CleanField(hd.guid);
		string partOrSoft = "";
		if (!string.IsNullOrEmpty(hd.comment) && hd.comment.Length >= 3)
			partOrSoft = CleanField(hd.comment.Substring(1, 2).Trim().ToUpper());
		// Field order is guid, name, players, limit, code and local time. Readers depend on index
		// 0 holding the guid.
		string rec = guid + "|" + CleanField(hd.gameName) + "|" + hd.connectedPlayers + "|" + hd.playerLimit
			+ "|" + partOrSoft + "|" + DateTime.Now.ToString("yyyy-MM-dd HH:mm");
		// A record with the same guid, compared case-insensitively, is removed so that each room
		// appears once and moves to the front.
		int ex = roomHistory.FindIndex(delegate (string r) {
			string[] p = SplitRoomRec(r);
			return string.Equals(p[0], guid, StringComparison.OrdinalIgnoreCase);
		});
		if (ex >= 0)
			roomHistory.RemoveAt(ex);
		roomHistory.Insert(0, rec);
		// Trims from the end, dropping the oldest records, until RoomHistoryMax remains.
		while (roomHistory.Count > RoomHistoryMax)
			roomHistory.RemoveAt(roomHistory.Count - 1);
		PersistRoomHistory();
	}

	/// <summary>Dołącza do pokoju po GUID na aktualnej liście (z naszego odświeżania / filtrów).</summary>
	bool TryJoinRoomByGuid(string guid) {
		// Only rooms in the current visible list can be found, and guids are matched
		// case-sensitively here, unlike in the history search.
		if (hostDataVisible == null || string.IsNullOrEmpty(guid))
			return false;
		for (int i = 0; i < hostDataVisible.Length; i++) {
			HostData hd = hostDataVisible[i];
			if (hd != null && hd.guid == guid) {
				selectedServer = i;
				selectedTime = 99f;
				// A protected room only switches the menu to password entry with an empty field.
				// The method still returns true, even though no join has happened yet.
				if (hd.passwordProtected) {
					setPasswordFieldFocus = true;
					enteredPassword = "";
					menuState = MenuState.EnterPassword;
					Application.ExternalCall("ShowDiv", new object[] { "divLoad" , 0 });
				} else
					JoinRoom();
				return true;
			}
		}
		return false;
	}

	/// <summary>Ścieżka i krótki opis pliku kariery (sam odczyt — bez zmiany formatu).</summary>
	string GetCareerFileInfo() {
		try {
			// The stats folder sits beside the parent of dataPath, or under persistentDataPath
			// when there is no parent. Only size and last write time are read, and any exception
			// produces the failure message instead.
			DirectoryInfo parent = Directory.GetParent(Application.dataPath);
			string dir = parent != null
				? Path.Combine(parent.FullName, "HeadGoal2_Stats")
				: Path.Combine(Application.persistentDataPath, "HeadGoal2_Stats");
			string f = Path.Combine(dir, "CareerStats.dat");
			if (File.Exists(f)) {
				FileInfo fi = new FileInfo(f);
				return "Plik historii: <color=#00E5FF>" + fi.Length + " B</color>, ostatni zapis <color=#00E5FF>" + fi.LastWriteTime.ToString("yyyy-MM-dd HH:mm") + "</color>";
			}
			return "Brak pliku <b>CareerStats.dat</b> — historia pojawi się po pierwszym rozegranym meczu.";
		} catch {
			return "Nie udało się odczytać folderu statystyk.";
		}
	}
	#endregion
}
