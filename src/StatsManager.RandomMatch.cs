/*
 * Draws a tournament results table, signs every present player up for a tournament, and drives the
 * host/admin "random match" mode: its menu limits, stadium and ball pickers, start/stop button and
 * the chat command that rolls teams. Menu edits go through RandomySendStartGame, which starts the
 * game locally when this instance is not a client and forwards it by RPC; a client instead asks
 * the server. Achievement helpers pack timestamps into sortable numbers and keep a per-id progress
 * floor in achFloor, with achFloorDirty marking when SaveCareerStats is needed. A warm-up command
 * launches the ball on an arc towards the host or headadmin.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class StatsManager : MonoBehaviour{

	/// <summary>
	/// Builds one row per player in the parallel lists names/pts/wins/los/res, which always grow
	/// together so one index refers to the same player in all five. It then sorts an index list and
	/// draws it with IMGUI, so it must run inside OnGUI; it draws nothing when no player name is
	/// found.
	/// </summary>
	private void DrawTourneyEntryTable(TourneyHistoryEntry e) {
		if (e == null) return;

		List<string> names = new List<string>();
		List<int> pts = new List<int>();
		List<int> wins = new List<int>();
		List<int> los = new List<int>();
		List<int> res = new List<int>();

		// 1. Zrób listę graczy z podia i ich wynikiem zawodów
		if (e.placements != null) {
			for (int i = 0; i < e.placements.Count; i++) {
				TourneyPlacement p = e.placements[i];
				// Placement entries without a nick, or whose nick is empty after colour stripping,
				// are skipped; a repeated name keeps its first result.
				if (p == null || string.IsNullOrEmpty(p.nick)) continue;
				string nm = StripColors(p.nick).Trim();
				if (string.IsNullOrEmpty(nm)) continue;
				if (names.Contains(nm)) continue;
				names.Add(nm);
				pts.Add(0); wins.Add(0); los.Add(0);
				res.Add(p.result);
			}
		}

		// 2. Przelicz wygrane/przegrane ze wszystkich meczów
		if (e.matches != null) {
			// Walkovers are skipped, so the M column (pts) counts only played matches: every win
			// and every loss adds one.
			for (int i = 0; i < e.matches.Count; i++) {
				TourneyHistoryMatch m = e.matches[i];
				if (m == null || m.isWalkover) continue;
				string wn = StripColors(m.winnerName).Trim();
				if (!string.IsNullOrEmpty(wn)) {
					// A team name like "A + B" is split on " + ", so each member of a pair is
					// credited separately.
					string[] win = wn.Split(new string[]{ " + " }, StringSplitOptions.RemoveEmptyEntries);
					for (int k = 0; k < win.Length; k++) {
						string nm = win[k].Trim();
						if (string.IsNullOrEmpty(nm)) continue;
						int idx = names.IndexOf(nm);
						// Names seen only in matches are appended with result 0, which ranks them
						// below all podium places.
						if (idx < 0) { names.Add(nm); pts.Add(0); wins.Add(0); los.Add(0); res.Add(0); idx = names.Count - 1; }
						pts[idx] = pts[idx] + 1; wins[idx] = wins[idx] + 1;
					}
				}
				string lo = string.Empty;
				// The loser is team A unless team A's stripped name equals the winner, in which
				// case it is team B. Example: A "X + Y", B "Z", winner "Z" gives a loss each to X
				// and Y and a win to Z. With an empty winnerName, team A gets the loss and nobody
				// the win.
				if (!string.IsNullOrEmpty(m.teamAName) && StripColors(m.teamAName).Trim() != wn) lo = StripColors(m.teamAName).Trim();
				else if (!string.IsNullOrEmpty(m.teamBName)) lo = StripColors(m.teamBName).Trim();
				if (!string.IsNullOrEmpty(lo) && lo != wn) {
					string[] lost = lo.Split(new string[]{ " + " }, StringSplitOptions.RemoveEmptyEntries);
					for (int k = 0; k < lost.Length; k++) {
						string nm = lost[k].Trim();
						if (string.IsNullOrEmpty(nm)) continue;
						int idx = names.IndexOf(nm);
						if (idx < 0) { names.Add(nm); pts.Add(0); wins.Add(0); los.Add(0); res.Add(0); idx = names.Count - 1; }
						pts[idx] = pts[idx] + 1; los[idx] = los[idx] + 1;
					}
				}
			}
		}

		if (names.Count == 0) return;

		GUILayout.Label("<color=#94A3B8><b>Tabela turnieju:</b></color>", rmCellLeftStyle, GUILayout.Height(18f));

		GUILayout.BeginHorizontal(rmHdrBoxStyle, GUILayout.Height(20f));
		GUILayout.Label("Msc", rmHdrBtnStyle, GUILayout.Width(34f), GUILayout.Height(18f));
		GUILayout.Label("Gracz", rmHdrBtnStyle, GUILayout.Width(170f), GUILayout.Height(18f));
		GUILayout.Label("M", rmHdrBtnStyle, GUILayout.Width(36f), GUILayout.Height(18f));
		GUILayout.Label("W-P", rmHdrBtnStyle, GUILayout.Width(56f), GUILayout.Height(18f));
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		// 3. Sortuj: najpierw miejsce w turnieju, potem wygrane
		List<int> order = new List<int>();
		// Exchange sort on indices: for each slot i, any later entry with a higher res, or an
		// equal res and more wins, is swapped in. The result is descending by res, then wins;
		// players tied on both are not ordered further.
		for (int i = 0; i < names.Count; i++) order.Add(i);
		for (int i = 0; i < order.Count - 1; i++) {
			for (int k = i + 1; k < order.Count; k++) {
				int ia = order[i], ib = order[k];
				bool swap = false;
				if (res[ib] != res[ia]) swap = res[ib] > res[ia];
				else swap = wins[ib] > wins[ia];
				if (swap) { int tmp = order[i]; order[i] = order[k]; order[k] = tmp; }
			}
		}

		// 4. Wypisz posortowane wiersze tabeli
		for (int rank = 0; rank < order.Count; rank++) {
			int i = order[rank];
			string medal;
			// res 4, 3 and 2 map to places 1, 2 and 3; any other value shows a dash.
			if (res[i] == 4) medal = "<color=#FFD700><b>1</b></color>";
			else if (res[i] == 3) medal = "<color=#E2E8F0><b>2</b></color>";
			else if (res[i] == 2) medal = "<color=#F59E0B><b>3</b></color>";
			else medal = "<color=#64748B>—</color>";

			// Row style alternates on the sorted rank, not on the list index, so the stripes stay
			// regular after sorting.
			GUILayout.BeginHorizontal((rank % 2 == 0 ? rmRowEvenStyle : rmRowOddStyle), GUILayout.Height(19f));
			GUILayout.Label(medal, rmCellCenterStyle, GUILayout.Width(34f), GUILayout.Height(18f));
			// Every "<" in the name is doubled before it goes into the rich-text label.
			GUILayout.Label(StripColors(names[i]).Replace("<", "<<"), rmCellLeftStyle, GUILayout.Width(170f), GUILayout.Height(18f));
			GUILayout.Label(pts[i].ToString(), rmCellCenterStyle, GUILayout.Width(36f), GUILayout.Height(18f));
			GUILayout.Label(string.Format("<color=#34D399><b>{0}</b></color>-<color=#F87171><b>{1}</b></color>", wins[i], los[i]), rmCellCenterStyle, GUILayout.Width(56f), GUILayout.Height(18f));
			
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
		}

		GUILayout.Space(3f);
	}

    /// <summary>
    /// The byte casts keep only the low 8 bits, so the limits are expected to be 0–255; 0 is shown
    /// as "Brak". A non-zero randomMode also stamps the start time that IsRandomyModeActive uses
    /// for its expiry, and marks a match as pending.
    /// </summary>
    public void ApplyRandomyMenuLimits(int scoreLim, int timeLim, int randomMode) {
        scoreLimit = (byte)scoreLim;
        timeLimit = (byte)timeLim;
        ScheduleDefaultMenuLimits(scoreLim, timeLim);
        if (randomMode != 0) {
            randomModeActive = true;
            randomModeSince = Time.realtimeSinceStartup;
            randomPendingMatch = true;
        }
    }

    /// <summary>
    /// Works only while tourneyState is 1. Players are matched by their colour-stripped, trimmed,
    /// lower-cased nick, so entries that differ only in colour codes or case count as one signup.
    /// The stored nick keeps its colours. Chat and the state broadcast go out only when at least
    /// one signup was added.
    /// </summary>
    private void TourneySignupAll() {
        if (tourneyState != 1 || GameManager.instance == null || GameManager.instance.players == null) return;
        if (tourneySignups == null) tourneySignups = new List<TourneySignup>();
        int added = 0;
        for (int i = 0; i < GameManager.instance.players.Length; i++) {
            CPlayer p = GameManager.instance.players[i];
            if (p == null || !p.exist) continue;
            string clean = StripColors(p.nick).Trim().ToLowerInvariant();
            if (string.IsNullOrEmpty(clean)) continue;
            bool exists = false;
            for (int j = 0; j < tourneySignups.Count; j++) {
                if (tourneySignups[j] != null && tourneySignups[j].key == clean) { exists = true; break; }
            }
            if (!exists) {
                TourneySignup s = new TourneySignup();
                s.key = clean;
                s.nick = p.nick;
                tourneySignups.Add(s);
                added++;
            }
        }
        if (added > 0) {
            SendChatSystemLine("^2[TURNIEJ] ^0Zapisano wszystkich graczy (+" + added + ", łącznie: " + tourneySignups.Count + ").");
            BroadcastTyperTournamentState();
        }
    }

    private void DrawRandomyMatchControls() {
        GameManager gm = GameManager.instance;
        if (gm == null) return;
        // Outside warm-up, and on the first draw, the menu limits are copied from the game, so
        // edits made during warm-up persist only until the match starts.
        if (!gm.isWarmup || !randomMenuLimitsInit) {
            randomMenuScoreLimit = gm.scoreLimit;
            randomMenuTimeLimit = gm.timeLimit;
            randomMenuLimitsInit = true;
        }
        bool isWarmupNow = gm.isWarmup;
        // Admins and any instance that is not a network client (server or offline) may change
        // settings.
        bool canControl = (gm.localPlayer != null && gm.localPlayer.isAdmin) || !Network.isClient;

        // Clamps the current indices into range; when the list is null or empty, the upper bound
        // falls back to 0.
        int stIdx = Mathf.Clamp(gm.currentStadiumIndex, 0, StaticVariables.stadiums != null && StaticVariables.stadiums.Length > 0 ? StaticVariables.stadiums.Length - 1 : 0);
        int blIdx = Mathf.Clamp(gm.currentBallIndex, 0, StaticVariables.balls != null && StaticVariables.balls.Length > 0 ? StaticVariables.balls.Length - 1 : 0);

        GUILayout.Space(6f);
        GUILayout.BeginVertical(rmCardBoxStyle);
        GUILayout.Label("<color=#38BDF8><b>USTAWIENIA MECZU (MENUGAME)</b></color>", rmCellLeftStyle, GUILayout.Height(18f));
        GUILayout.Space(2f);

        GUILayout.BeginHorizontal();
        GUILayout.Label("<color=#CBD5E1>Gole:</color>", rmCellLeftStyle, GUILayout.Width(42f), GUILayout.Height(22f));
        // Score and time arrows change only the local menu values; they reach the game with the
        // next RandomySendStartGame call. The lower bound is 0 and the upper bound is the
        // StaticVariables maximum.
        if (isWarmupNow && canControl && GUILayout.Button("<", stBtnSecondary, GUILayout.Width(24f), GUILayout.Height(22f))) randomMenuScoreLimit = Mathf.Max(0, randomMenuScoreLimit - 1);
        GUILayout.Label(randomMenuScoreLimit == 0 ? "Brak" : randomMenuScoreLimit.ToString(), rmCellCenterStyle, GUILayout.Width(38f), GUILayout.Height(22f));
        if (isWarmupNow && canControl && GUILayout.Button(">", stBtnSecondary, GUILayout.Width(24f), GUILayout.Height(22f))) randomMenuScoreLimit = Mathf.Min(StaticVariables.scoreLimitMax, randomMenuScoreLimit + 1);
        GUILayout.Space(12f);
        GUILayout.Label("<color=#CBD5E1>Czas:</color>", rmCellLeftStyle, GUILayout.Width(42f), GUILayout.Height(22f));
        if (isWarmupNow && canControl && GUILayout.Button("<", stBtnSecondary, GUILayout.Width(24f), GUILayout.Height(22f))) randomMenuTimeLimit = Mathf.Max(0, randomMenuTimeLimit - 1);
        GUILayout.Label(randomMenuTimeLimit == 0 ? "Brak" : randomMenuTimeLimit + "m", rmCellCenterStyle, GUILayout.Width(38f), GUILayout.Height(22f));
        if (isWarmupNow && canControl && GUILayout.Button(">", stBtnSecondary, GUILayout.Width(24f), GUILayout.Height(22f))) randomMenuTimeLimit = Mathf.Min(StaticVariables.timeLimitMax, randomMenuTimeLimit + 1);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.Space(2f);

        GUILayout.BeginHorizontal();
        GUILayout.Label("<color=#CBD5E1>Stadion:</color>", rmCellLeftStyle, GUILayout.Width(56f), GUILayout.Height(22f));
        string stadName = StaticVariables.stadiums != null && stIdx < StaticVariables.stadiums.Length ? StaticVariables.stadiums[stIdx] : "-";
        if (isWarmupNow && canControl && StaticVariables.stadiums != null && StaticVariables.stadiums.Length > 1 && GUILayout.Button("<", stBtnSecondary, GUILayout.Width(24f), GUILayout.Height(22f))) {
            // Wrap-around: with 5 stadiums and index 0, (0 - 1 + 5) % 5 = 4. Changing the stadium
            // or ball restarts warm-up immediately with the current menu limits.
            int prev = (stIdx - 1 + StaticVariables.stadiums.Length) % StaticVariables.stadiums.Length;
            RandomySendStartGame(blIdx, prev, GameStatus.Warmup, 1);
        }
        GUILayout.Label(stadName, rmCellCenterStyle, GUILayout.Width(130f), GUILayout.Height(22f));
        if (isWarmupNow && canControl && StaticVariables.stadiums != null && StaticVariables.stadiums.Length > 1 && GUILayout.Button(">", stBtnSecondary, GUILayout.Width(24f), GUILayout.Height(22f))) {
            int next = (stIdx + 1) % StaticVariables.stadiums.Length;
            RandomySendStartGame(blIdx, next, GameStatus.Warmup, 1);
        }

        GUILayout.Space(10f);
        GUILayout.Label("<color=#CBD5E1>Piłka:</color>", rmCellLeftStyle, GUILayout.Width(42f), GUILayout.Height(22f));
        string ballName = StaticVariables.balls != null && blIdx < StaticVariables.balls.Length ? StaticVariables.balls[blIdx] : "-";
        if (isWarmupNow && canControl && StaticVariables.balls != null && StaticVariables.balls.Length > 1 && GUILayout.Button("<", stBtnSecondary, GUILayout.Width(24f), GUILayout.Height(22f))) {
            int prev = (blIdx - 1 + StaticVariables.balls.Length) % StaticVariables.balls.Length;
            RandomySendStartGame(prev, stIdx, GameStatus.Warmup, 1);
        }
        GUILayout.Label(ballName, rmCellCenterStyle, GUILayout.Width(110f), GUILayout.Height(22f));
        if (isWarmupNow && canControl && StaticVariables.balls != null && StaticVariables.balls.Length > 1 && GUILayout.Button(">", stBtnSecondary, GUILayout.Width(24f), GUILayout.Height(22f))) {
            int next = (blIdx + 1) % StaticVariables.balls.Length;
            RandomySendStartGame(next, stIdx, GameStatus.Warmup, 1);
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        if (canControl) {
            GUILayout.Space(4f);
            GUILayout.BeginHorizontal();
            // In warm-up the button starts the match (Countdown, 3); otherwise it stops it and
            // returns to warm-up (Warmup, 1). The integer is sent alongside the enum in the RPCs.
            string actionLabel = isWarmupNow ? "▶ Rozpocznij Mecz" : "■ Przerwij Mecz";
            GUIStyle actionStyle = isWarmupNow ? tyBtnGreen : tyBtnDanger;
            if (GUILayout.Button(actionLabel, actionStyle, GUILayout.Width(170f), GUILayout.Height(28f))) {
                RandomySendStartGame(blIdx, stIdx, isWarmupNow ? GameStatus.Countdown : GameStatus.Warmup, isWarmupNow ? 3 : 1);
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
        }
        GUILayout.EndVertical();
    }

    /// <summary>
    /// A server or offline instance starts the game itself, and a server then relays the same
    /// arguments to the other peers with the "K" RPC. A client only sends RequestStartNewGame to
    /// the server and changes nothing locally.
    /// </summary>
    private void RandomySendStartGame(int ball, int stadium, GameStatus status, int statusInt) {
        if (GameManager.instance == null) return;
        if (!Network.isClient) {
            GameManager.instance.StartNewGame(ball, stadium, randomMenuScoreLimit, randomMenuTimeLimit, status, 0f);
            if (Network.isServer && NetworkManager.instance != null) {
                NetworkManager.instance.GetComponent<NetworkView>().RPC("K", RPCMode.Others, ball, stadium, randomMenuScoreLimit, randomMenuTimeLimit, statusInt, 0f);
            }
        } else {
            if (NetworkManager.instance != null) NetworkManager.instance.GetComponent<NetworkView>().RPC("RequestStartNewGame", RPCMode.Server, ball, stadium, randomMenuScoreLimit, randomMenuTimeLimit, statusInt, 0f);
        }
    }

    /// <summary>
    /// The mode counts as active only for 3600 seconds of real time after ApplyRandomyMenuLimits
    /// set randomModeSince, even if randomModeActive stays true.
    /// </summary>
    public bool IsRandomyModeActive() { return randomModeActive && (Time.realtimeSinceStartup - randomModeSince) < 3600f; }

    private void HandleRandomyCommand(int senderIndex, CPlayer sender, string arg, bool isHost) {
        // Lower-casing and removing all spaces lets "2 v 2" or "Start" match the keywords below.
        string sub = arg == null ? string.Empty : arg.Trim().ToLowerInvariant();
        sub = sub.Replace(" ", string.Empty);

        // Anyone can ask for status: an empty argument, "?", "help" and similar print the format,
        // the players needed (team size times 2) and how many are available. Only hosts also get
        // the usage lines.
        if (sub.Length == 0 || sub == "status" || sub == "info" || sub == "?" || sub == "help" || sub == "pomoc") {
            bool on = IsRandomyModeActive();
            SendPrivateSystemLine(senderIndex, string.Format("^4[RANDOMY] ^0Status: {1}  ^0(format ^2{0}v{0}^0)", randomTeamSize, (on ? "^2AKTYWNE" : "^1wylaczone")));
            List<int> avail = RandomyCollectAvailable();
            SendPrivateSystemLine(senderIndex, string.Format("^0Potrzeba ^2{0} ^0graczy, dostepnych: ^2{1} ^0(priorytet nie-grajacych: {2}).", randomTeamSize * 2, avail.Count, (randomPriority ? "^2TAK" : "^1NIE")));
            if (isHost) {
                SendPrivateSystemLine(senderIndex, "^4— RANDOMY: jak uzyc —");
                SendPrivateSystemLine(senderIndex, "  ^2!rnd 1v ^0/ ^2!rnd 2v ^0/ ^2!rnd 3v ^0- ustaw format i losuj");
                SendPrivateSystemLine(senderIndex, "  ^2!rnd start ^0- losowanie w obecnym formacie");
                SendPrivateSystemLine(senderIndex, "  ^2!rnd stop ^0- zakoncz tryb RANDOMY");
            } else {
                SendPrivateSystemLine(senderIndex, "^1[RANDOMY] ^0Losowanie robi Host lub Headadmin.");
            }
            return;
        }

        // Stopping requires host rights and an active mode, and each refusal sends a private
        // message.
        if (sub == "stop" || sub == "end" || sub == "off" || sub == "koniec" || sub == "zakoncz") {
            if (!isHost) {
                SendPrivateSystemLine(senderIndex, "^1[RANDOMY] ^0Tylko Host lub Headadmin moze zakonczyc tryb RANDOMY.");
                return;
            }
            if (!IsRandomyModeActive()) {
                SendPrivateSystemLine(senderIndex, "^4[RANDOMY] ^0Tryb RANDOMY nie jest aktywny — nie ma czego konczyc.");
                return;
            }
            RandomyEndMode();
            return;
        }

        // Every remaining subcommand rolls teams, so non-hosts are stopped here.
        if (!isHost) {
            SendPrivateSystemLine(senderIndex, "^1[RANDOMY] ^0Losowanie robi Host lub Headadmin. Uzyj ^2!rnd ^0aby zobaczyc status.");
            return;
        }

        int newSize = 0;
        // "1", "1v1" and "1v" all select a team size of 1, and likewise for 2 and 3; setting a
        // format also rolls at once.
        if (sub == "1" || sub == "1v1" || sub == "1v") newSize = 1;
        else if (sub == "2" || sub == "2v2" || sub == "2v") newSize = 2;
        else if (sub == "3" || sub == "3v3" || sub == "3v") newSize = 3;
        if (newSize > 0) {
            randomTeamSize = newSize;
            SendPrivateSystemLine(senderIndex, string.Format("^4[RANDOMY] ^0Format ustawiony na ^2{0}v{0}^0 — losuje...", newSize));
            RandomyRoll();
            return;
        }
        if (sub == "start" || sub == "los" || sub == "roll" || sub == "go" || sub == "begin") {
            RandomyRoll();
            return;
        }
        // Any argument that matches none of the keywords ends here.
        SendPrivateSystemLine(senderIndex, "^1[RANDOMY] ^0Nieznany argument. Uzyj: ^2!rnd ^0/ ^2!rnd 2v ^0/ ^2!rnd start ^0/ ^2!rnd stop");
    }

	/// <summary>
	/// Clears both the active flag and the pending match before broadcasting, so clients and the
	/// tournament state receive the mode as ended.
	/// </summary>
	private void RandomyEndMode() {
        randomModeActive = false;
        randomPendingMatch = false;
        BroadcastRandomyModeToClients();
        BroadcastTyperTournamentState();
        SendChatSystemLine("^4[RANDOMY] ^0Tryb RANDOMY zakończony.");
        ShowStatsToast("✓ Zakończono tryb RANDOMY.", 2.5f);
    }

    /// <summary>
    /// Packs a time into a decimal number whose digit order follows the fields, so comparing two
    /// serials compares the times. Example: month 3, day 7, hour 14, minute 5 adds 307140500 on top
    /// of year times 10^10.
    /// </summary>
    private static long AchSerial(int year, int month, int day, int hour, int minute, int second) {
        return ((long)year) * 10000000000L + ((long)month) * 100000000L + ((long)day) * 1000000L + ((long)hour) * 10000L + ((long)minute) * 100L + second;
    }

    /// <summary>
    /// Record serials use second 0 and have minute resolution, while the current serial includes
    /// seconds; a record keeps its year as year - 2012. A null record gives 0, which sorts before
    /// any real record.
    /// </summary>
    private static long AchRecSerial(MatchRecord r) {
        if (r == null) return 0L;
        return AchSerial(r.year + 2012, r.month, r.day, r.hour, r.minute, 0);
    }

    private static long AchNowSerial() {
        DateTime n = DateTime.Now;
        return AchSerial(n.Year, n.Month, n.Day, n.Hour, n.Minute, n.Second);
    }

    private Dictionary<string, int> AchFloorDict() {
        if (achFloor == null) achFloor = new Dictionary<string, int>();
        return achFloor;
    }

    /// <summary>
    /// Returns the index of the first key that equals myKey after trimming and lower-casing, or
    /// whose ViewNick equals the local player's ViewNick. Returns -1 when no key matches or the
    /// record has no keys. A failure while reading the local nick only disables the nick match.
    /// </summary>
    private int AchIndexOfViewNick(MatchRecord r, string myKey) {
        if (r == null || r.keys == null) return -1;
        string mk = myKey != null ? myKey.Trim().ToLowerInvariant() : string.Empty;
        string vn = string.Empty;
        try {
            if (GameManager.instance != null && GameManager.instance.localPlayer != null) vn = ViewNick(GameManager.instance.localPlayer.nick).Trim().ToLowerInvariant();
        } catch { }
        for (int k = 0; k < r.keys.Length; k++) {
            string kk = r.keys[k];
            if (string.IsNullOrEmpty(kk)) continue;
            if (!string.IsNullOrEmpty(mk) && kk.Trim().ToLowerInvariant() == mk) return k;
            if (!string.IsNullOrEmpty(vn) && ViewNick(kk).Trim().ToLowerInvariant() == vn) return k;
        }
        return -1;
    }

    /// <summary>
    /// The floor is a per-id high-water mark. Progress below it is raised to it (floor 5, progress
    /// 3 gives 5), and higher progress raises the floor and marks it dirty (progress 7 sets the
    /// floor to 7). unlocked is then recomputed, so a target of 0 never unlocks.
    /// </summary>
    private void AchApplyFloor(List<Achievement> res) {
        if (res == null) return;
        Dictionary<string, int> floor = AchFloorDict();
        for (int i = 0; i < res.Count; i++) {
            Achievement a = res[i];
            if (a == null || string.IsNullOrEmpty(a.id)) continue;
            int f;
            if (floor.TryGetValue(a.id, out f) && f > a.progress) a.progress = f;
            if (a.progress > 0) {
                int p0;
                if (!floor.TryGetValue(a.id, out p0) || p0 < a.progress) { floor[a.id] = a.progress; achFloorDirty = true; }
            }
            a.unlocked = a.target > 0 && a.progress >= a.target;
        }
    }

    private void AchRefreshFloorFromHistory() {
        // Exceptions from BuildAchievements are swallowed, so a failed rebuild leaves the floor as
        // it was.
        try { BuildAchievements(); } catch { }
    }

    private void AchFloorSaveIfDirty() {
        if (!achFloorDirty) return;
        // Nothing is saved until a local key exists; the dirty flag stays set so a later call can
        // still save it.
        if (string.IsNullOrEmpty(NormalizeLocalKey()) && string.IsNullOrEmpty(localPlayerKey)) return;
        achFloorDirty = false;
        SaveCareerStats();
    }

    /// <summary>
    /// Only a non-client instance moves the ball, and only during warm-up and when a ball object
    /// exists. One shared timestamp limits passes to one every 2 seconds across all senders.
    /// </summary>
    private void HandlePodajCommand(int senderIndex, CPlayer sender, string arg) {
        if (GameManager.instance == null || GameManager.instance.players == null) return;
        if (!GameManager.instance.isWarmup) { SendPrivateSystemLine(senderIndex, "^1[PODAJ] ^0Ta komenda działa tylko na ^2WARMUP^0."); return; }
        if (Network.isClient) return;
        if (GameManager.instance.ballObject == null) return;
        string cmd = arg != null ? arg.Trim().ToLowerInvariant() : string.Empty;
        // Accepted arguments: none, "ha"/"headadmin"/"admin", and "host"/"h"; anything else gets a
        // usage reply.
        bool toAdmin = (cmd == "ha" || cmd == "headadmin" || cmd == "admin");
        bool toHost = (cmd == "host" || cmd == "h");
        if (cmd.Length > 0 && !toAdmin && !toHost) { SendPrivateSystemLine(senderIndex, "^4[PODAJ] ^0Użycie: ^2!pod^0, ^2!pod ha^0, ^2!pod host"); return; }
        if (Time.realtimeSinceStartup - lastPodajTime < 2f) { SendPrivateSystemLine(senderIndex, "^4[PODAJ] ^0Odczekaj chwilę przed kolejnym podaniem."); return; }
        Vector3 haPos = Vector3.zero; Vector3 hostPos = Vector3.zero;
        bool haFound = false; bool hostFound = false;
        for (int i = 0; i < GameManager.instance.players.Length; i++) {
            CPlayer pl = GameManager.instance.players[i];
            if (pl == null || !pl.exist || pl.@object == null) continue;
            if (pl.team != Team.Red && pl.team != Team.Blue) continue;
            Vector3 p = pl.@object.transform.position;
            // Only players on Red or Blue with a spawned object count. Slot 0 is taken as the
            // host, and the first other player flagged headadmin is taken as the headadmin.
            if (i == 0) { hostFound = true; hostPos = p; }
            else if (pl.headadmin && !haFound) { haFound = true; haPos = p; }
        }
        // With no argument, the ball goes to whichever of the two is on the pitch; when both are
        // present it aims at their midpoint.
        bool wantHa = toAdmin || (!toHost && haFound);
        bool wantHost = toHost || (!toAdmin && hostFound);
        if (wantHa && !haFound) { SendPrivateSystemLine(senderIndex, "^1[PODAJ] ^0Headadmina nie ma na boisku."); return; }
        if (wantHost && !hostFound) { SendPrivateSystemLine(senderIndex, "^1[PODAJ] ^0Hosta nie ma na boisku."); return; }
        Vector3 target;
        if (wantHa && wantHost) target = (haPos + hostPos) * 0.5f;
        else if (wantHa) target = haPos; else target = hostPos;
        Rigidbody ballRb = GameManager.instance.ballObject.GetComponent<Rigidbody>();
        // A kinematic ball is not driven by physics, so setting its velocity would have no effect;
        // the command refuses instead.
        if (ballRb == null || ballRb.isKinematic) { SendPrivateSystemLine(senderIndex, "^1[PODAJ] ^0Piłka jest teraz zablokowana."); return; }
        Vector3 from = GameManager.instance.ballObject.transform.position;
        Vector3 flat = target - from; flat.y = 0f;
        float dist = flat.magnitude;
        // A target almost under the ball would divide by zero, so the direction falls back to
        // forward at 0.05 m.
        if (dist < 0.05f) { flat = Vector3.forward; dist = 0.05f; }
        Vector3 dir = flat / dist;
        float grav = Mathf.Abs(StaticVariables.gravity);
        if (grav < 0.01f) grav = 9.81f;
        // Horizontal speed is 1.15 times the distance, clamped to 7–17. The upward speed solves
        // for reaching 0.9 m above the target within the flight time, then is clamped to 0.5–5.5.
        // Example with g = 9.81 and the same height: 10 m gives speed 11.5 and t 0.87 s, so the
        // upward speed is (0.9 + 3.71) / 0.87 ≈ 5.3. For 3 m the speed clamps to 7, t is 0.43 s,
        // and the upward speed is about 4.2.
        float horizSpeed = Mathf.Clamp(dist * 1.15f, 7f, 17f);
        float tFlight = dist / horizSpeed;
        float vert = ((target.y + 0.9f - from.y) + 0.5f * grav * tFlight * tFlight) / tFlight;
        vert = Mathf.Clamp(vert, 0.5f, 5.5f);
        // Clears only the Y position freeze so the arc can leave the ground; other constraints
        // stay as they were.
        ballRb.constraints = ballRb.constraints & (~RigidbodyConstraints.FreezePositionY);
        ballRb.velocity = new Vector3(dir.x * horizSpeed, vert, dir.z * horizSpeed);
        ballRb.angularVelocity = Vector3.zero;
        lastPodajTime = Time.realtimeSinceStartup;
    }
}
