/*
 * Draws the in-match menu with Unity IMGUI on every GUI pass, reading live state from GameManager
 * and the legacy Network API. PlayersList filters the players array by team and draws one row per
 * player through ShowPlayer. ShowPlayer gives each row a tooltip of the form "index|info", and
 * gives an admin's gear button a team-list tag. DragService reads these strings from the tooltip
 * field to start a drag on mouse down and, on release, to move the dragged slot to another team.
 * The same pass also keeps the chat buffer and draws the match settings, the connection readout,
 * the disconnect dialog and the leave modal, sharing fields such as dragIndex, tooltip,
 * chatTextArea and the window flags.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public partial class MenuGame : MonoBehaviour
{
	/// <summary>
	/// Returns the height in pixels drawn from y 0 of the current GUI group: 28 for the header,
	/// then 30 for the empty placeholder or 36 per player, so 3 players give 28 + 3*36 = 136. It
	/// returns 0 with no GameManager or player array.
	/// </summary>
	public virtual int PlayersList(Team team) {
		GameManager gameManager = GameManager.instance;
		if (gameManager == null || gameManager.players == null) return 0;
		float rowY = 0f;
		GUI.color = Color.white;
		GUI.backgroundColor = Color.white;
		GUI.contentColor = Color.white;

		// The list buffer is reused on every pass; it holds slot numbers in gameManager.players
		// rather than the players themselves, because the host check and the tooltip need the real
		// slot.
		List<int> indices = playerListIndexBuffer;
		indices.Clear();
		for (int i = 0; i < gameManager.players.Length; i++) {
			CPlayer p = gameManager.players[i];
			if (p != null && p.exist && p.team == team) indices.Add(i);
		}
		int count = indices.Count;

		// The main window less 40 px is split into three columns, less 12 px each, then clamped to
		// 180..370; a 1000 px window gives 960/3 - 12 = 308.
		float colWidth = (_mainWindowWidth - 40f) / 3f - 12f;
		float rowWidth = Mathf.Min(370f, Mathf.Max(180f, colWidth));
		// Only Blue and Red get their own colours; every other team, Spec included, falls through
		// to purple.
		Color headerColor = team == Team.Blue ? new Color(0.18f, 0.38f, 0.85f, 0.9f)
										  : team == Team.Red ? new Color(0.85f, 0.18f, 0.18f, 0.9f)
										  : new Color(0.48f, 0.22f, 0.72f, 0.9f);
		Color badgeColor = team == Team.Blue ? new Color(0.32f, 0.62f, 1.00f, 1.0f)
									   : team == Team.Red ? new Color(1.00f, 0.28f, 0.32f, 1.0f)
									   : new Color(0.78f, 0.48f, 1.00f, 1.0f);
		string teamName = team == Team.Blue ? "NIEBIESCY"
						: team == Team.Red ? "CZERWONI"
						: "OBSERWATORZY";

		Rect header = new Rect(0, rowY, rowWidth, 26);
		GUI.color = headerColor;
		GUI.DrawTexture(header, Texture2D.whiteTexture);
		GUI.color = Color.white;

		EnsurePlayerListStyles();
		GUI.Label(header, teamName, playerListHeaderStyle);
		// The singular word is used only when count is exactly 1; 0 and 2 or more take the plural.
		GUI.Label(header, count.ToString() + (count == 1 ? " gracz" : " graczy"), playerListCountStyle);
		rowY += 28f;

		if (count == 0) {
			Rect emptyRow = new Rect(0, rowY, rowWidth, 28);
			GUI.color = new Color(0,0,0,0.25f);
			GUI.DrawTexture(emptyRow, Texture2D.whiteTexture);
			GUI.color = Color.white;
			GUI.Label(emptyRow, "- brak graczy -", playerListEmptyStyle);
			rowY += 30f;
			return (int)rowY;
		}

		// This one shared style is mutated per badge, so fontSize is set again in every branch;
		// otherwise the HEADADMIN size 8 would stay on later badges.
		GUIStyle badge = playerListBadgeStyle;
		badge.fontSize = 9;

		for (int k = 0; k < count; k++) {
			int i = indices[k];
			CPlayer player = gameManager.players[i];
			Rect rect = new Rect(0, rowY, rowWidth, 32);
			// Stripes alternate by position k in the filtered list, not by slot, so every team
			// list starts with the darker shade.
			GUI.color = k % 2 == 0 ? new Color(0,0,0,0.35f) : new Color(0,0,0,0.20f);
			GUI.DrawTexture(rect, Texture2D.whiteTexture);
			GUI.color = Color.white;
			DrawMenuPlayerRowBanner(rect, badgeColor, Mathf.Clamp(player.nameBannerStyle, 0, 20));
			GUI.color = Color.white;
			// The slot i is passed as both index and originalIndex, so the row tooltip carries the
			// real array index that DragService parses.
			ShowPlayer(rect, player, i, i);

			// Slot 0 counts as host and is badged HOST even if flagged admin or headadmin, because
			// headadmin excludes the host and the host branch is tested first.
			bool host = i == 0;
			bool headadmin = player.headadmin && !host;
			bool admin = host || player.isAdmin;
			if (admin) {
				string label;
				Color accent;
				Color bgc;
				float bw;
				if (host) {
					label = "HOST";
					accent = new Color(0.25f, 0.85f, 1f, 1f);
					bgc = new Color(0.00f, 0.12f, 0.20f, 0.95f);
					bw = 44f;
					badge.fontSize = 9;
				} else if (headadmin) {
					label = "HEADADMIN";
					accent = new Color(0.8f, 0.5f, 1f, 1f);
					bgc = new Color(0.16f, 0.05f, 0.26f, 0.95f);
					bw = 62f;
					badge.fontSize = 8;
				} else {
					label = "ADMIN";
					accent = new Color(1f, 0.8f, 0.2f, 1f);
					bgc = new Color(0.2f, 0.12f, 0.0f, 0.95f);
					bw = 44f;
					badge.fontSize = 9;
				}
				// The badge sits 8 px in from the row's right edge and 6 px down; the four 1 px
				// strips below draw its outline in the accent colour.
				Rect br = new Rect(rect.x + rect.width - bw - 8, rect.y + 6f, bw, 20f);
				GUI.color = bgc;
				GUI.DrawTexture(br, Texture2D.whiteTexture);
				GUI.color = accent;
				GUI.DrawTexture(new Rect(br.x, br.y, br.width, 1), Texture2D.whiteTexture);
				GUI.DrawTexture(new Rect(br.x, br.y + br.height - 1, br.width, 1), Texture2D.whiteTexture);
				GUI.DrawTexture(new Rect(br.x, br.y, 1, br.height), Texture2D.whiteTexture);
				GUI.DrawTexture(new Rect(br.x + br.width - 1, br.y, 1, br.height), Texture2D.whiteTexture);
				badge.normal.textColor = accent;
				GUI.Label(br, label, badge);
				GUI.color = Color.white;
			}

			rowY += 36f;
		}
		GUI.color = Color.white;
		GUI.backgroundColor = Color.white;
		GUI.contentColor = Color.white;
		return (int)rowY;
	}

	/// <summary>
	/// An index of -2 marks the ghost row drawn under the cursor while dragging; originalIndex is
	/// always the slot shown as the ID.
	/// </summary>
	public virtual void ShowPlayer(Rect rect, CPlayer player, int index, int originalIndex) {
		// Removes every caret plus the one character after it, so "^1Ann" becomes "Ann" in the
		// plain tooltip text.
		string plainNick = System.Text.RegularExpressions.Regex
			.Replace(player.nick ?? string.Empty, @"\^.", "");
		string lockInfo = (index == -2)
			? "Przenosisz: " + plainNick
			: (originalIndex == 0 ? "Host: " + plainNick + " (ID: " + originalIndex + ")"
			  : (player.headadmin ? "HeadAdmin: " + plainNick + " (ID: " + originalIndex + ")"
			  :   (player.isAdmin ? "Admin: " + plainNick + " (ID: " + originalIndex + ")"
			  :   "Gracz: " + plainNick + " (ID: " + originalIndex + ")")));

		// DragService takes the integer before '|', so a normal row yields its slot and the ghost
		// row yields -2.
		string nameLock = index.ToString() + "|" + lockInfo;
		GUILayout.BeginArea(rect);
		// This empty box covers the whole row only to carry the tooltip, so hovering anywhere on
		// the row reports it.
		GUILayout.Box(new GUIContent("", nameLock), _expandHeightOption);
		GUILayout.EndArea();
		GUILayout.BeginArea(new Rect(rect.x + 6f, rect.y, rect.width - 8f, rect.height));
		GUILayout.BeginHorizontal(_emptyOptions);
			GUILayout.Space(3f);
			GUILayout.BeginVertical(_emptyOptions);
				GUILayout.FlexibleSpace();
				GUILayout.Label(new GUIContent(player.flagTexture, nameLock), "LabelPlayer", GUILayout.Width(22f), GUILayout.Height(16f));
				GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
			GUILayout.Space(1f);
			Texture2D steamAvatarTexture = GetPlayerSteamAvatar(player);
			GUILayout.BeginVertical(_emptyOptions);
				GUILayout.FlexibleSpace();
				if (steamAvatarTexture != null) {
					Rect avatarRect = GUILayoutUtility.GetRect(22f, 22f, GUILayout.Width(22f), GUILayout.Height(22f));
					GUI.DrawTexture(avatarRect, steamAvatarTexture, ScaleMode.ScaleToFit, true);
					string rawSteamID = player.steamID;
					GameManager gmLocal = GameManager.instance;
					// The player counts as local if it is the same object as
					// GameManager.localPlayer or has this peer's network player; && binds tighter
					// than ||, so the second test holds even without a GameManager.
					bool isLocal = gmLocal != null && (object) gmLocal.localPlayer == (object) player
						|| player.networkPlayer == Network.player;
					// Only for the local player, a missing ID falls back first to
					// StaticVariables.steamID and then, if Steamworks is initialized, to the
					// signed-in user's ID.
					if (string.IsNullOrEmpty(rawSteamID) && isLocal) rawSteamID = StaticVariables.steamID;
					if (string.IsNullOrEmpty(rawSteamID) && isLocal && SteamManager.Initialized) {
						var steamIDLocal = Steamworks.SteamUser.GetSteamID();
						            rawSteamID = steamIDLocal.ToString();
					}
					ulong parsedSteamID;
					// The invisible button always covers the avatar, but a click opens the Steam
					// profile only when the ID parses as a ulong; otherwise the button has an
					// empty tooltip and the click does nothing.
					bool canOpenProfile = ulong.TryParse(rawSteamID, out parsedSteamID);
					GUIContent buttonContent = new GUIContent("", canOpenProfile ? "Kliknij, aby otworzyć profil" : "");
					if (GUI.Button(avatarRect, buttonContent, GUIStyle.none) && canOpenProfile) {
						Application.OpenURL("https://steamcommunity.com/profiles/" + parsedSteamID);
					}
				} else {
					GUILayout.Space(22f);
				}
				GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
			GUILayout.Space(5f);
			GUILayout.BeginVertical(_emptyOptions);
				GUILayout.FlexibleSpace();
				GUILayout.Space(4f);
				GUILayout.Label(new GUIContent(StaticVariables.ColorsToHTML(player.nick, false), nameLock), "LabelPlayer", GUILayout.Width(130f));
				GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
			GUILayout.BeginVertical(_emptyOptions);
				GUILayout.FlexibleSpace();
				string pingText = "--";
				Color pingColor = Color.gray;
				// A ping is shown only when the player's network player is among
				// Network.connections; otherwise the label stays "--" in gray. Above 102 ms is
				// red, 60..102 yellow and 59 or less green, so 80 ms is yellow.
				NetworkPlayer[] conns = Network.connections;
				if (conns != null) {
					for (int ci = 0; ci < conns.Length; ci++) {
						if (conns[ci] == player.networkPlayer) {
							int pingMs = Network.GetLastPing(player.networkPlayer);
							pingText = pingMs.ToString() + " ms";
							if (pingMs > 102) pingColor = Color.red;
							else if (pingMs > 59) pingColor = Color.yellow;
							else pingColor = Color.green;
							break;
						}
					}
				}
				// The style is built lazily because GUI.skin can only be read inside OnGUI; it is
				// shared, so its colour is reset on every row.
				if (playerPingStyle == null) {
					playerPingStyle = new GUIStyle(GUI.skin.label);
					playerPingStyle.fontSize = 10;
					playerPingStyle.fontStyle = FontStyle.Bold;
					playerPingStyle.alignment = TextAnchor.MiddleCenter;
				}
				playerPingStyle.normal.textColor = pingColor;
				GUILayout.Label(pingText, playerPingStyle, GUILayout.Width(48f), GUILayout.Height(22f));
				GUILayout.FlexibleSpace();
			GUILayout.EndVertical();

			GameManager gameManager = GameManager.instance;
			GUILayout.FlexibleSpace();
			// The gear is drawn only for an admin local player, and never on the host row (slot 0)
			// or the ghost row (-2).
			if (gameManager != null && gameManager.localPlayer != null && gameManager.localPlayer.isAdmin && index != 0 && index != -2)
			{
				GUILayout.BeginVertical(_emptyOptions);
					GUILayout.FlexibleSpace();
					string teamListTag;
					switch (gameManager.players[index].team)
					{
						case Team.Spec: teamListTag = "SpecList"; break;
						case Team.Blue: teamListTag = "BlueList"; break;
						case Team.Red: teamListTag = "RedList"; break;
						default: teamListTag = " "; break;
					}
					// The gear's tooltip is the player's team-list tag, the same strings that
					// DragService maps to a target team.
					string optionsTag = teamListTag;
					if (GUILayout.Button(
						new GUIContent("⚙", optionsTag),
						GUILayout.Width(22f), GUILayout.Height(22f)))
					{
						// Opening player options closes the shop window and remembers which slot
						// the options apply to.
						showShopWindow = false;
						playerOptions = true;
						playerOptionsIndex = index;
					}
					GUILayout.FlexibleSpace();
				GUILayout.EndVertical();
			}
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}

	/// <summary>
	/// Only admins can drag. A dragIndex of -1 means idle and 0 or more is the slot being dragged.
	/// </summary>
	public virtual void DragService() {
		GameManager gameManager = GameManager.instance;
		if (gameManager == null || gameManager.localPlayer == null || !gameManager.localPlayer.isAdmin) return;

		// The tooltip is read only while idle or on the frame the button is released during a
		// drag.
		if (!string.IsNullOrEmpty(tooltip) && (dragIndex == -1 || (dragIndex >= 0 && Input.GetMouseButtonUp(0))))
		{
			int tooltipIndex = -1;
			// A tag such as "RedList" has no integer before a '|', so the parse throws and gives
			// -2. This, like the ghost row's own "-2", skips the row handling below and leaves the
			// tag for the drop.
			try { string tokenRaw = tooltip; int psep = tokenRaw.IndexOf('|'); if (psep >= 0) tokenRaw = tokenRaw.Substring(0, psep); tooltipIndex = int.Parse(tokenRaw); } catch { tooltipIndex = -2; }
			if (tooltipIndex >= 0 && gameManager.players != null && tooltipIndex < gameManager.players.Length)
			{
				// A mouse-down over a player row starts dragging that slot.
				if (Input.GetMouseButtonDown(0)) dragIndex = tooltipIndex;
				// Releasing over another player's row turns the tooltip into that player's team
				// tag, so dropping on a player moves the dragged player to that team. A player
				// with any other team leaves the tooltip unchanged.
				if (Input.GetMouseButtonUp(0)) tooltip = gameManager.players[tooltipIndex].team == Team.Spec ? "SpecList"
									 : gameManager.players[tooltipIndex].team == Team.Blue ? "BlueList"
									 : gameManager.players[tooltipIndex].team == Team.Red ? "RedList"
									 : tooltip;
			}
		}
		// On release, the tag picks the team and a pick code: 0 for Red, 1 for Blue, 2 for Spec.
		// Any other tooltip drops nothing.
		if (dragIndex >= 0 && Input.GetMouseButtonUp(0))
		{
			int teamPick = -1;
			Team newTeam = Team.None;
			if (tooltip == "RedList") { newTeam = Team.Red; teamPick = 0; }
			else if (tooltip == "BlueList") { newTeam = Team.Blue; teamPick = 1; }
			else if (tooltip == "SpecList") { newTeam = Team.Spec; teamPick = 2; }
			if (teamPick >= 0)
			{
				// The server applies the change itself, tells the other peers through the "O" RPC
				// with slot and pick code, then calls SendChangeViewID2. A client only sends the
				// request to the server. A peer that is neither does nothing.
				if (Network.isServer)
				{
					gameManager.ChangeTeamAt(dragIndex, newTeam);
					NetworkManager.instance.GetComponent<NetworkView>().RPC("O", RPCMode.Others, new object[] { dragIndex, teamPick });
					gameManager.SendChangeViewID2(dragIndex);
				}
				else if (Network.isClient) NetworkManager.instance.GetComponent<NetworkView>().RPC("RequestChangeTeamAt", RPCMode.Server, new object[] { dragIndex, teamPick });
			}
			// The drag ends on every release, whether or not the drop found a team.
			dragIndex = -1;
		}
	}

	// Rysowanie ghost-baru przeciąganego gracza pod kursorem.
	public virtual void DragServiceGUI() {
		// The ghost row is 240x32, placed 110 px left of and 15 px above the cursor. The y value
		// is flipped because Input.mousePosition starts at the bottom-left while GUI coordinates
		// start at the top-left.
		if (dragIndex >= 0 && Input.GetMouseButton(0) && GameManager.instance != null && GameManager.instance.players != null)
			ShowPlayer(new Rect(Input.mousePosition.x - 110f, Screen.height - Input.mousePosition.y - 15f, 240f, 32f), GameManager.instance.players[dragIndex], -2, dragIndex);
	}

	/// <summary>
	/// The replay entry is recorded before any translation, so replays keep the raw message.
	/// Function 7 stores message, name and teamOnly in that order.
	/// </summary>
	public virtual void AddToChat(string message, string playerName, bool teamOnly, bool clearInput, bool saveToReplay) {
		string newLine = "";
		if (ReplayManager.instance.isRecording && saveToReplay) {
			CReplayFunc replayFunc = new CReplayFunc(7);
			replayFunc.@params.Add(message);
			replayFunc.@params.Add(playerName);
			replayFunc.@params.Add(teamOnly);
			ReplayManager.instance.AddReplayFunc(replayFunc);
		}
		// Only system lines (empty name) that are saved to the replay and do not clear the input
		// are translated for display.
		if (playerName == "" && !clearInput && saveToReplay && TranslationManager.instance != null) message = TranslationManager.instance.TranslateChatCommandOnClient(message);
		if (clearInput) chatInput = "";
		// A line break is added only once the chat area already holds text, so the first line has
		// none before it.
		if (chatTextArea != "") chatTextArea += "\n";
		if (teamOnly) newLine += "[TEAM] ";
		// The "^0" after the name resets the colour code before the colon; system lines get a "^0"
		// prefix in the game chat instead.
		if (playerName != "") newLine = newLine + playerName + "^0: ";
		if (GameManager.instance != null) GameManager.instance.AddGameChatLine((playerName == "" ? "^0" : newLine) + message);
		chatTextArea += StaticVariables.ColorsToHTML(newLine, false) + StaticVariables.ColorsToHTML(message, false);
		// Once the length reaches chatCharsMax, the oldest line up to its first newline is
		// dropped, one line per call; with no newline the whole buffer is cleared.
		if (chatTextArea.Length >= StaticVariables.chatCharsMax) {
			int firstNewline = chatTextArea.IndexOf('\n');
			chatTextArea = firstNewline >= 0 ? chatTextArea.Substring(firstNewline + 1) : "";
		}
		// An infinite y scroll keeps the chat scroll view pinned to the newest line.
		chatScroll = new Vector2(0f, float.PositiveInfinity);
		setMessageFieldFocus = 2;
		// The beep plays only for messages with a sender, never for system lines.
		if (playerName != "" && AudioManager.instance != null) AudioManager.instance.PlaySound(AudioManager.instance.soundChatBeep);
	}

	/// <summary>
	/// Outside warmup, the limits are copied from GameManager each pass; during warmup they are
	/// not, so an admin's edits to scoreLimit and timeLimit are not overwritten. Stadium and ball
	/// are always mirrored.
	/// </summary>
	public virtual void GameInfo(Rect rect)
	{
		GameManager gameManager = GameManager.instance;
		if (gameManager != null && !gameManager.isWarmup) // Pull current values only when not in warmup
		{
			scoreLimit = gameManager.scoreLimit;
			timeLimit = gameManager.timeLimit;
		}
		if (gameManager != null) // Always reflect server's current stadium & ball
		{
			pickedStadium = gameManager.currentStadiumIndex;
			pickedBall = gameManager.currentBallIndex;
		}
		bool isWarmup = gameManager != null && gameManager.isWarmup;
		bool isAdmin = gameManager != null && gameManager.localPlayer != null && gameManager.localPlayer.isAdmin;
		GUILayout.BeginArea(rect);
		DrawLimitRow(GetSafeTranslationString(208, "Limit goli"), ref scoreLimit, StaticVariables.scoreLimitMax, isWarmup, isAdmin);
		DrawLimitRow(GetSafeTranslationString(209, "Limit czasu"), ref timeLimit, StaticVariables.timeLimitMax, isWarmup, isAdmin);

		// Stadion picker (shows current value; admin clicks "..." during warmup to open)
		GUILayout.BeginHorizontal(_emptyOptions);
			GUILayout.Label(GetSafeTranslationString(219, "Stadion") + ": ", _emptyOptions);
			GUILayout.FlexibleSpace();
			// The stadium name is shown only for an index inside the array, so -1 or an
			// out-of-range index leaves the label out.
			if (pickedStadium >= 0 && StaticVariables.stadiums != null && pickedStadium < StaticVariables.stadiums.Length)
				GUILayout.Label(StaticVariables.stadiums[pickedStadium], _emptyOptions);
			GUILayout.Space(4f);
			// The "..." picker is offered only to admins during warmup; it seeds the menu
			// selection with the current stadium.
			if ((isWarmup && isAdmin) && GUILayout.Button("...", GUILayout.Width(48f), GUILayout.Height(24f)))
			{
				showShopWindow = false;
				changeStadium = true;
				pickedStadiumMenu = pickedStadium;
			}
		GUILayout.EndHorizontal();

		// Piłka picker
		GUILayout.BeginHorizontal(_emptyOptions);
			GUILayout.Label(GetSafeTranslationString(210, "Piłka") + ": ", _emptyOptions);
			GUILayout.FlexibleSpace();
			if (pickedBall >= 0 && StaticVariables.balls != null && pickedBall < StaticVariables.balls.Length)
				GUILayout.Label(StaticVariables.balls[pickedBall], _emptyOptions);
			GUILayout.Space(4f);
			// Same rule for the ball picker: admins only, warmup only, seeded with the current
			// ball.
			if ((isWarmup && isAdmin) && GUILayout.Button("...", GUILayout.Width(48f), GUILayout.Height(24f)))
			{
				showShopWindow = false;
				changeBall = true;
				pickedBallMenu = pickedBall;
			}
		GUILayout.EndHorizontal();

		GUILayout.Space(12f);
		GUILayout.BeginHorizontal(_emptyOptions);
			GUILayout.FlexibleSpace();
			// isAdmin is true only with a non-null GameManager, so reading gameManager below is
			// covered. In warmup the button sends the Warmup status with 3; otherwise it sends
			// None with 1.
			if (isAdmin) {
				bool warmupDown = gameManager.isWarmup;
				GUIStyle bigBtnStyle = new GUIStyle(GUI.skin.button) { fontSize = 15, fontStyle = FontStyle.Bold, alignment = TextAnchor.MiddleCenter };
				if (GUILayout.Button(warmupDown ? GetSafeTranslationString(151, "Rozpocznij Mecz") : GetSafeTranslationString(152, "Przerwij Mecz"), bigBtnStyle, GUILayout.Width(200f), GUILayout.Height(52f)))
					SendStartGame(pickedBall, pickedStadium, warmupDown ? GameStatus.Countdown : GameStatus.Warmup, warmupDown ? 3 : 1);
			}
			GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}

	public virtual void PingInfo(Rect rect)
	{
		// Built once on first use because GUI.skin is only valid inside OnGUI; its text colour is
		// reassigned on every call.
		if (pingInfoStyle == null) {
			pingInfoStyle = new GUIStyle(GUI.skin.label);
			pingInfoStyle.fontSize = 14;
			pingInfoStyle.fontStyle = FontStyle.Bold;
			pingInfoStyle.alignment = TextAnchor.MiddleCenter;
		}
		GUIStyle pingStyle = pingInfoStyle;
		if (Network.isClient) {
			if (Network.connections != null && Network.connections.Length > 0) {
				// On a client the only connection is the server, so connections[0] gives the round
				// trip to the host. It uses the same colour bands as the player rows.
				int lastPing = Network.GetLastPing(Network.connections[0]);
				pingStyle.normal.textColor = lastPing > 102 ? Color.red : lastPing > 59 ? Color.yellow : Color.green;
				GUI.Label(rect, string.Format("{0}: {1} ms", GetSafeTranslationString(188, "Ping"), lastPing), pingStyle);
			} else {
				pingStyle.normal.textColor = Color.gray;
				GUI.Label(rect, "Brak połączenia", pingStyle);
			}
		} else if (Network.isServer) {
			pingStyle.normal.textColor = new Color(0.25f, 0.85f, 1.0f);
			GUI.Label(rect, "HOSTING", pingStyle);
		} else {
			pingStyle.normal.textColor = Color.gray;
			GUI.Label(rect, "OFFLINE", pingStyle);
		}
	}

	/// <summary>
	/// The cached losing team is cleared on every frame this dialog shows, so a new session starts
	/// without the old result. All styles here are rebuilt on each call.
	/// </summary>
	public virtual void MenuDisconnected() {
		// CACHE - resetuj przy każdym rozłączeniu, żeby nie utrzymać
		// stare zwycięstwo przy nowym połączeniu.
		cachedLosingTeam = Team.None;
		GUIStyle headerStyle = new GUIStyle(GUI.skin.label);
		headerStyle.fontSize = 18;
		headerStyle.fontStyle = FontStyle.Bold;
		headerStyle.alignment = TextAnchor.MiddleCenter;
		headerStyle.normal.textColor = new Color(0.30f, 0.80f, 1.00f);
		headerStyle.richText = true;

		GUIStyle subHeaderStyle = new GUIStyle(GUI.skin.label);
		subHeaderStyle.fontSize = 13;
		subHeaderStyle.fontStyle = FontStyle.Bold;
		subHeaderStyle.alignment = TextAnchor.MiddleCenter;
		subHeaderStyle.normal.textColor = new Color(1.00f, 0.80f, 0.30f);
		subHeaderStyle.richText = true;

		GUIStyle messageStyle = new GUIStyle(GUI.skin.label);
		messageStyle.fontSize = 12;
		messageStyle.alignment = TextAnchor.MiddleCenter;
		messageStyle.wordWrap = true;
		messageStyle.richText = true;
		messageStyle.normal.textColor = new Color(1.00f, 0.72f, 0.28f);

		GUIStyle messageStyleBold = new GUIStyle(GUI.skin.label);
		messageStyleBold.fontSize = 12;
		messageStyleBold.fontStyle = FontStyle.Bold;
		messageStyleBold.alignment = TextAnchor.MiddleCenter;
		messageStyleBold.wordWrap = true;
		messageStyleBold.richText = true;
		messageStyleBold.normal.textColor = new Color(1.00f, 0.42f, 0.42f);

		GUIStyle okButtonStyle = new GUIStyle(GUI.skin.button);
		okButtonStyle.fontSize = 14;
		okButtonStyle.fontStyle = FontStyle.Bold;
		okButtonStyle.alignment = TextAnchor.MiddleCenter;
		okButtonStyle.normal.textColor = new Color(1.00f, 0.85f, 0.85f);
		okButtonStyle.hover.textColor = Color.white;

		float boxW = 440f, boxH = 280f;
		// A 440x280 box is centred on the screen; the layout area and the OK button below are
		// placed relative to its corner.
		float boxX = Screen.width * 0.5f - boxW * 0.5f, boxY = Screen.height * 0.5f - boxH * 0.5f;
		GUI.Box(new Rect(boxX, boxY, boxW, boxH), string.Empty);

		// Górny pasek akcentu.
		Color prevColAcc = GUI.color;
		GUI.color = new Color(0.25f, 0.82f, 1.00f, 0.9f);
		GUI.DrawTexture(new Rect(boxX, boxY, boxW, 3f), Texture2D.whiteTexture);
		GUI.color = prevColAcc;

		GUILayout.BeginArea(new Rect(boxX + 16f, boxY + 12f, boxW - 32f, 195f));
		GUILayout.BeginVertical(_emptyOptions);
		GUILayout.Space(2f);
		GUILayout.Label("⚡  " + GetSafeTranslationString(218, "Rozłączono").ToUpper() + "  ⚡", headerStyle, GUILayout.Height(26f));
		GUILayout.Space(4f);
		// Separator.
		Rect sep = GUILayoutUtility.GetRect(1f, 2f, _emptyOptions);
		GUI.color = new Color(0.30f, 0.80f, 1.00f, 0.55f);
		GUI.DrawTexture(sep, Texture2D.whiteTexture);
		GUI.color = Color.white;
		GUILayout.Space(10f);
		GUILayout.BeginVertical(GUI.skin.box, _emptyOptions);
		GUILayout.Label("STATUS POŁĄCZENIA", subHeaderStyle, GUILayout.Height(20f));
		GUILayout.Space(4f);
		string discReason = "Połączenie zostało przerwane.";
		// The server-supplied reason replaces the default text only when it is non-empty.
		if (GameManager.instance != null && !string.IsNullOrEmpty(GameManager.instance.disconnectedMessage))
			discReason = GameManager.instance.disconnectedMessage;
		GUILayout.Label(discReason, messageStyle, GUILayout.Height(48f));
		GUILayout.Space(4f);
		GUILayout.EndVertical();
		GUILayout.Space(8f);
		GUILayout.BeginVertical(GUI.skin.box, _emptyOptions);
		GUILayout.Space(3f);
		GUILayout.Label("UTRACONO POŁĄCZENIE Z SERWEREM", messageStyleBold, GUILayout.Height(22f));
		GUILayout.Space(3f);
		GUILayout.EndVertical();
		GUILayout.EndVertical();
		GUILayout.EndArea();

		// Separator + duży OK.
		GUI.color = new Color(0.30f, 0.80f, 1.00f, 0.22f);
		GUI.DrawTexture(new Rect(boxX + 16f, boxY + boxH - 62f, boxW - 32f, 1f), Texture2D.whiteTexture);
		GUI.color = Color.white;
		Color okBg = GUI.backgroundColor;
		GUI.backgroundColor = new Color(0.78f, 0.25f, 0.28f);
		// OK loads the server list scene. The background tint is restored afterwards so the red
		// tint does not leak into later controls.
		if (GUI.Button(new Rect(boxX + 16f, boxY + boxH - 48f, boxW - 32f, 36f), "✕  " + GetSafeTranslationString(110, "OK").ToUpper() + "  -  WRÓĆ DO MENU", okButtonStyle))
			SceneManager.LoadScene("MenuServerList");
		GUI.backgroundColor = okBg;

		GUI.color = Color.white;
	}

	/// <summary>
	/// Confirming runs ExecuteLeaveAction; cancelling only clears leaveConfirmation, which hides
	/// the modal on the next pass.
	/// </summary>
	public virtual void LeaveConfirmation() => DrawCenteredModal(GetSafeTranslationString(147, "Wyjście"), GetSafeTranslationString(192, "Czy na pewno chcesz opuścić mecz?"), ExecuteLeaveAction, GetSafeTranslationString(147, "Wyjdź"), GetSafeTranslationString(111, "Anuluj"), () => leaveConfirmation = false);
}
