public partial class StatsManager : UnityEngine.MonoBehaviour {
	/// <summary>
	/// Draws the tournament-history day filter in one of two layouts, chosen by
	/// tourneyHistCalendarOpen: a collapsed single row, or an expanded month grid. The state is
	/// shared: tourneyHistCalMonth/Year hold the month being viewed, and
	/// tourneyHistSelDay/Month/Year hold the active filter, where a day of 0 means all days.
	/// </summary>
	private void DrawTourneyCalendarBar() {
		// These three values are used only for the today highlight and for the "Dziś" reset. The
		// header time comes from NowLocal() instead.
		int today = System.DateTime.Now.Day;
		int curMonth = System.DateTime.Now.Month;
		int curYear = System.DateTime.Now.Year;
		// A non-positive month means the view has never been set, so it is seeded with the current
		// month. Without this, DateTime.DaysInMonth further down would throw for month 0.
		if (tourneyHistCalMonth <= 0) {
			tourneyHistCalMonth = curMonth;
			tourneyHistCalYear = curYear;
		}
		// In the collapsed layout the row is closed with EndHorizontal before the early return,
		// because IMGUI layout groups must stay balanced. The grid below is only built while the
		// calendar is open.
		if (!tourneyHistCalendarOpen) {
			UnityEngine.GUILayout.BeginHorizontal(new UnityEngine.GUILayoutOption[]{
				UnityEngine.GUILayout.Height(24f)
			});
			// The button shows dd.MM.yyyy when a day filter is set and "wszystkie" otherwise.
			// Clicking it opens the grid on the selected day's month if there is one, and on the
			// current month if not.
			if (UnityEngine.GUILayout.Button(tourneyHistSelDay > 0 ? string.Format("Dzień: {0:00}.{1:00}.{2:0000}   ▼", new object[]{
				tourneyHistSelDay,
				tourneyHistSelMonth,
				tourneyHistSelYear
			}) : "Dzień: wszystkie   ▼", stBtnSecondary, new UnityEngine.GUILayoutOption[]{
				UnityEngine.GUILayout.Width(210f),
				UnityEngine.GUILayout.Height(23f)
			})) {
				tourneyHistCalendarOpen = true;
				tourneyHistCalMonth = tourneyHistSelDay > 0 ? tourneyHistSelMonth : curMonth;
				tourneyHistCalYear = tourneyHistSelDay > 0 ? tourneyHistSelYear : curYear;
			}
			UnityEngine.GUILayout.Space(5f);
			// Because of the short-circuit, this button is only drawn while a filter is active.
			// Pressing it sets the day to 0, which drops the filter.
			if (tourneyHistSelDay > 0 && UnityEngine.GUILayout.Button("Wszystkie dni", stBtnSecondary, new UnityEngine.GUILayoutOption[]{
				UnityEngine.GUILayout.Width(96f),
				UnityEngine.GUILayout.Height(23f)
			})) {
				tourneyHistSelDay = 0;
				tourneyHistCalendarOpen = false;
			}
			UnityEngine.GUILayout.Space(5f);
			UnityEngine.GUILayout.Label("<color=#94A3B8>Wybierz dzień, aby zobaczyć turnieje tylko z tego dnia.</color>", rmCellLeftStyle, new UnityEngine.GUILayoutOption[]{
				UnityEngine.GUILayout.Height(22f)
			});
			UnityEngine.GUILayout.FlexibleSpace();
			UnityEngine.GUILayout.EndHorizontal();
			return;
		}
		// The expanded layout stacks three parts inside one card: a navigation row, a weekday
		// header and the day grid.
		UnityEngine.GUILayout.BeginVertical(rmCardBoxStyle, new UnityEngine.GUILayoutOption[]{
			UnityEngine.GUILayout.Height(150f)
		});
		UnityEngine.GUILayout.BeginHorizontal(new UnityEngine.GUILayoutOption[]{
			UnityEngine.GUILayout.Height(22f)
		});
		if (UnityEngine.GUILayout.Button("◀", stBtnSecondary, new UnityEngine.GUILayoutOption[]{
			UnityEngine.GUILayout.Width(28f),
			UnityEngine.GUILayout.Height(20f)
		})) {
			// Stepping back past January wraps the month to 12 of the previous year, for example
			// 1/2024 becomes 12/2023. This keeps the month valid for DaysInMonth.
			tourneyHistCalMonth--;
			if (tourneyHistCalMonth < 1) {
				tourneyHistCalMonth = 12;
				tourneyHistCalYear--;
			}
		}
		string[] monthNames = new string[]{
			"Styczeń",
			"Luty",
			"Marzec",
			"Kwiecień",
			"Maj",
			"Czerwiec",
			"Lipiec",
			"Sierpień",
			"Wrzesień",
			"Październik",
			"Listopad",
			"Grudzień"
		};
		// Clamp keeps the name lookup inside the 12-entry array even if the month were ever out of
		// range.
		UnityEngine.GUILayout.Label(string.Format("<color=#FDE047><b>{0} {1}</b></color>  <color=#64748B>dziś: {2}</color>", (object)monthNames[UnityEngine.Mathf.Clamp(tourneyHistCalMonth - 1, 0, 11)], (object)tourneyHistCalYear, (object)NowLocal().ToString("dd.MM.yyyy HH:mm")), rmCellCenterStyle, new UnityEngine.GUILayoutOption[]{
			UnityEngine.GUILayout.Width(250f),
			UnityEngine.GUILayout.Height(20f)
		});
		if (UnityEngine.GUILayout.Button("▶", stBtnSecondary, new UnityEngine.GUILayoutOption[]{
			UnityEngine.GUILayout.Width(28f),
			UnityEngine.GUILayout.Height(20f)
		})) {
			// Stepping forward past December wraps to January of the next year, for example
			// 12/2023 becomes 1/2024.
			tourneyHistCalMonth++;
			if (tourneyHistCalMonth > 12) {
				tourneyHistCalMonth = 1;
				tourneyHistCalYear++;
			}
		}
		UnityEngine.GUILayout.Space(6f);
		if (UnityEngine.GUILayout.Button("Dziś", stBtnSecondary, new UnityEngine.GUILayoutOption[]{
			UnityEngine.GUILayout.Width(50f),
			UnityEngine.GUILayout.Height(20f)
		})) {
			tourneyHistCalMonth = curMonth;
			tourneyHistCalYear = curYear;
		}
		UnityEngine.GUILayout.Space(6f);
		if (UnityEngine.GUILayout.Button("Zamknij", stBtnSecondary, new UnityEngine.GUILayoutOption[]{
			UnityEngine.GUILayout.Width(TourneyWalkoverGrace),
			UnityEngine.GUILayout.Height(20f)
		})) tourneyHistCalendarOpen = false;
		UnityEngine.GUILayout.EndHorizontal();
		UnityEngine.GUILayout.Space(2f);
		// The year matters here because of February: DaysInMonth gives 29 for 2024 and 28 for
		// 2023.
		int daysInMonth = System.DateTime.DaysInMonth(tourneyHistCalYear, tourneyHistCalMonth);
		string[] dayNames = new string[]{
			"Pn",
			"Wt",
			"Śr",
			"Cz",
			"Pt",
			"So",
			"Nd"
		};
		UnityEngine.GUILayout.BeginHorizontal(new UnityEngine.GUILayoutOption[]{
			UnityEngine.GUILayout.Height(16f)
		});
		int firstDayOffset, cellCount;
		for (int i = 0; i < 7; i++) UnityEngine.GUILayout.Label("<color=#64748B>" + dayNames[i] + "</color>", rmCellCenterStyle, new UnityEngine.GUILayoutOption[]{
			UnityEngine.GUILayout.Width(50f),
			UnityEngine.GUILayout.Height(14f)
		});
		UnityEngine.GUILayout.EndHorizontal();
		// DayOfWeek has Sunday as 0. Adding 6 and taking mod 7 turns this into a Monday-first
		// column, matching dayNames. For example, a month starting on Sunday gives (0+6)%7 = 6
		// blank cells, and one starting on Wednesday gives (3+6)%7 = 2.
		firstDayOffset = ((int)new System.DateTime(tourneyHistCalYear, tourneyHistCalMonth, 1).DayOfWeek + 6) % 7;
		cellCount = 0;
		UnityEngine.GUILayout.BeginHorizontal(new UnityEngine.GUILayoutOption[]{
			UnityEngine.GUILayout.Height(22f)
		});
		// Leading blanks take the width of one day cell and are counted in cellCount, so the row
		// breaks below stay aligned to seven columns.
		for (int k = 0; k < firstDayOffset; k++) {
			UnityEngine.GUILayout.Space(50f);
			cellCount++;
		}
		for (int day = 1; day <= daysInMonth; day++) {
			int count = 0;
			bool isSelected, isToday;
			string label;
			UnityEngine.GUIStyle style;
			// The whole history is scanned again for every day cell on every GUI pass to count the
			// entries that fall on exactly this day, month and year.
			if ((object)tourneyHistory != null) {
				for (int j = 0; j < tourneyHistory.Count; j++) {
					StatsManager.TourneyHistoryEntry entry = tourneyHistory[j];
					if (entry != null && entry.day == day && entry.month == tourneyHistCalMonth && entry.year == tourneyHistCalYear) count++;
				}
			}
			isSelected = tourneyHistSelDay == day && tourneyHistSelMonth == tourneyHistCalMonth && tourneyHistSelYear == tourneyHistCalYear;
			isToday = day == today && tourneyHistCalMonth == curMonth && tourneyHistCalYear == curYear;
			// Days that have tournaments get the gold style and an "xN" count. The style falls
			// back to stBtnPrimary when stBtnGoldCal is not set. Days without tournaments are
			// grey, except today, which is blue.
			if (count > 0) {
				label = string.Concat(new object[]{
					"<color=#0F172A><b>",
					day,
					"</b></color> <color=#0B3B2E>x",
					count,
					"</color>"
				});
				style = (object)stBtnGoldCal != null ? stBtnGoldCal : stBtnPrimary;
			} else {
				label = isToday ? string.Concat((object)"<color=#38BDF8><b>", (object)day, (object)"</b></color>") : string.Concat((object)"<color=#94A3B8>", (object)day, (object)"</color>");
				style = stBtnSecondary;
			}
			// A selected day overrides both style and label but keeps the count, for example
			// "<b>14</b> x2".
			if (isSelected) {
				style = stBtnPrimary;
				label = string.Concat(new object[]{
					"<b>",
					day,
					"</b>",
					count > 0 ? string.Concat((object)" <color=#FDE047>x", (object)count, (object)"</color>") : string.Empty
				});
			}
			if (UnityEngine.GUILayout.Button(label, style, new UnityEngine.GUILayoutOption[]{
				UnityEngine.GUILayout.Width(50f),
				UnityEngine.GUILayout.Height(20f)
			})) {
				// Picking a day stores the filter and closes the grid. It also resets the selected
				// history row and the scroll, so an index from the previous list does not point
				// into the filtered one.
				tourneyHistSelDay = day;
				tourneyHistSelMonth = tourneyHistCalMonth;
				tourneyHistSelYear = tourneyHistCalYear;
				tourneyHistCalendarOpen = false;
				tourneyHistorySelected = -1;
				tourneyHistoryScroll = UnityEngine.Vector2.zero;
			}
			cellCount++;
			// A new row starts after every seventh cell, but not after the last day, so no empty
			// row is left at the end. For example, with an offset of 6, day 1 brings cellCount to
			// 7 and day 2 starts the second row.
			if (cellCount % 7 == 0 && day < daysInMonth) {
				UnityEngine.GUILayout.EndHorizontal();
				UnityEngine.GUILayout.Space(2f);
				UnityEngine.GUILayout.BeginHorizontal(new UnityEngine.GUILayoutOption[]{
					UnityEngine.GUILayout.Height(22f)
				});
			}
		}
		UnityEngine.GUILayout.FlexibleSpace();
		UnityEngine.GUILayout.EndHorizontal();
		UnityEngine.GUILayout.EndVertical();
	}

	// Kodowanie/dekodowanie pojedynczej encji historii turnieju (TourneyHistoryEntry) do napisu.
	// Format: wiersze oddzielone '\n'.
	//   Wiersz nagłówka:  TH1|id|dzień|miesiąc|rok|godz|min|teamSize|totalRounds|champ|runnerUp|third|room
	//   Wiersz rundy:     M|round|teamA|teamB|scoreA|scoreB|winner|walkover|third
	//   Wiersz miejsca:   P|nick|drużyna|result|roundOut|stage

	private void BroadcastTourneyHistoryEntry(StatsManager.TourneyHistoryEntry e) {
		// Only the server sends, and it needs both the NetworkView on NetworkManager and the
		// GameManager player list. Exceptions in the body are swallowed, so a failed send never
		// breaks the finish sequence that calls this.
		if (!UnityEngine.Network.isServer || e == null || (UnityEngine.Object)NetworkManager.instance == (UnityEngine.Object)null || (UnityEngine.Object)GameManager.instance == (UnityEngine.Object)null) return;
		try {
			string payload = EncodeTourneyHistoryEntry(e);
			if (string.IsNullOrEmpty(payload)) return;
			UnityEngine.NetworkView view = ((UnityEngine.Component)NetworkManager.instance).GetComponent<UnityEngine.NetworkView>();
			int sent = 0;
			CPlayer[] players = GameManager.instance.players;
			if (players != null) {
				// The loop starts at slot 1, so slot 0 is never sent to. Each nick has its colour
				// codes stripped and is trimmed and lowercased before being checked with
				// TourneyEntryHasNick.
				for (int i = 1; i < players.Length; i++) { // RPC do każdego gracza biorącego udział w turnieju.
					CPlayer player = players[i];
					if (player != null && player.exist) {
						string nick = StripColors(player.nick).Trim().ToLowerInvariant();
						if (!string.IsNullOrEmpty(nick) && TourneyEntryHasNick(e, nick)) {
							view.RPC("CareerDataRPC", player.networkPlayer, new object[]{ payload });
							sent++;
						}
					}
				}
			}
			if (sent == 0) { // nikogo nie dopasowano, a wpis nie ma listy miejsc — wyślij do pozostałych, każdy klient sam sprawdzi, czy go dotyczy.
				// The broadcast to all others only happens when nobody matched and the entry has
				// no placements. If placements exist but no connected player matched, nothing is
				// sent at all.
				if ((object)e.placements == null || e.placements.Count == 0) view.RPC("CareerDataRPC", UnityEngine.RPCMode.Others, new object[]{ payload });
			}
		} catch {
		}
	}

	/// <summary>
	/// Serialises an entry into the line format described above. Every text field goes through
	/// EncodeH2HKey, and ApplyTourneyHistoryPayload reads them back with DecodeH2HKey. The field
	/// order here must stay in step with the indexes read there; the header has 13 fields, which is
	/// exactly the minimum the decoder checks for.
	/// </summary>
	private string EncodeTourneyHistoryEntry(StatsManager.TourneyHistoryEntry e) {
		if (e == null) return string.Empty;
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.Append("TH1").Append('|');
		sb.Append(EncodeH2HKey(e.id)).Append('|');
		sb.Append(e.day).Append('|').Append(e.month).Append('|').Append(e.year).Append('|');
		sb.Append(e.hour).Append('|').Append(e.minute).Append('|');
		sb.Append(e.teamSize).Append('|').Append(e.totalRounds).Append('|');
		sb.Append(EncodeH2HKey(e.championName)).Append('|');
		sb.Append(EncodeH2HKey(e.runnerUpName)).Append('|');
		sb.Append(EncodeH2HKey(e.thirdPlaceName)).Append('|');
		sb.Append(EncodeH2HKey(e.roomName)).Append('\n');
		// A null match or placement list, or a null element in either, is skipped rather than
		// written.
		if ((object)e.matches != null) {
			for (int i = 0; i < e.matches.Count; i++) {
				StatsManager.TourneyHistoryMatch m = e.matches[i];
				if (m != null) {
					// Each match line has 9 fields and writes its booleans as "1"/"0". The decoder
					// compares those fields to "1" only.
					sb.Append("M|").Append(m.round).Append('|');
					sb.Append(EncodeH2HKey(m.teamAName)).Append('|');
					sb.Append(EncodeH2HKey(m.teamBName)).Append('|');
					sb.Append(m.scoreA).Append('|').Append(m.scoreB).Append('|');
					sb.Append(EncodeH2HKey(m.winnerName)).Append('|');
					sb.Append(m.isWalkover ? "1" : "0").Append('|');
					sb.Append(m.isThirdPlace ? "1" : "0").Append('\n');
				}
			}
		}
		if ((object)e.placements != null) {
			for (int i = 0; i < e.placements.Count; i++) {
				StatsManager.TourneyPlacement p = e.placements[i];
				if (p != null) {
					// Each placement line has 6 fields. The decoder accepts 5 and reads stageName
					// only when a sixth field is present.
					sb.Append("P|").Append(EncodeH2HKey(p.nick)).Append('|');
					sb.Append(EncodeH2HKey(p.teamName)).Append('|');
					sb.Append(p.result).Append('|').Append(p.roundOut).Append('|');
					sb.Append(EncodeH2HKey(p.stageName)).Append('\n');
				}
			}
		}
		return sb.ToString();
	}

	// Wczytuje otrzymaną encję historii turnieju i zapisuje ją u gracza.
	public virtual void ApplyTourneyHistoryPayload(string payload) {
		// The same RPC payload carries two kinds of content: RANDOM-mode signals and tournament
		// entries. The prefixes are checked first, so signals never reach the TH1 parser.
		if (string.IsNullOrEmpty(payload)) return;
		// Sygnalizacja trybu RANDOM.
		if (payload.StartsWith("RND2|", System.StringComparison.Ordinal)) {
			// An RND2|a|b signal parses two ints, which stay 0 if they are missing or invalid. The
			// values are stored as the client patch for 20 seconds of real time, RANDOM is armed
			// for 900 seconds, and TryPatchRandomRecord is applied immediately.
			string[] rp = payload.Split(new char[]{ '|' });
			int pa = 0, pb = 0;
			if (rp.Length >= 3) { int.TryParse(rp[1], out pa); int.TryParse(rp[2], out pb); }
			rndRxCount++;
			rndRxLast = payload;
			clientPatchA = pa;
			clientPatchB = pb;
			clientPatchUntil = UnityEngine.Time.realtimeSinceStartup + 20f;
			randomArmedUntil = UnityEngine.Time.realtimeSinceStartup + 900f;
			TryPatchRandomRecord(pa, pb);
			return;
		}
		if (payload.StartsWith("RND1|", System.StringComparison.Ordinal)) {
			// Index 5 is the first character after "RND1|", and only '1' turns the mode on. A bare
			// "RND1|" or any other character means off.
			bool on = payload.Length > 5 && payload[5] == '1';
			randomModeActive = on;
			rndRxCount++;
			rndRxLast = payload;
			if (on) {
				randomModeSince = UnityEngine.Time.realtimeSinceStartup;
				randomPendingMatch = true;
				randomArmedUntil = UnityEngine.Time.realtimeSinceStartup + 900f;
			} else if (!randomPendingMatch) {
				randomModeActive = false;
			}
			return;
		}
		try {
			// At least two lines are required, so an entry consisting of a header alone is
			// rejected. The header must also start with "TH1" and carry at least 13 fields.
			string[] lines = payload.Split(new char[]{ '\n' });
			if (lines.Length < 2) return;
			string[] head = lines[0].Split(new char[]{ '|' });
			if (head.Length < 13 || head[0] != "TH1") return;
			StatsManager.TourneyHistoryEntry e = new StatsManager.TourneyHistoryEntry();
			e.id = DecodeH2HKey(head[1]);
			// When a field does not parse, these defaults apply: day and month 1, year 0, hour and
			// minute 0, team size and round count 1.
			e.day = ParseIntSafe(head[2], 1);
			e.month = ParseIntSafe(head[3], 1);
			e.year = ParseIntSafe(head[4], 0);
			e.hour = ParseIntSafe(head[5], 0);
			e.minute = ParseIntSafe(head[6], 0);
			e.teamSize = ParseIntSafe(head[7], 1);
			e.totalRounds = ParseIntSafe(head[8], 1);
			e.championName = DecodeH2HKey(head[9]);
			e.runnerUpName = DecodeH2HKey(head[10]);
			e.thirdPlaceName = DecodeH2HKey(head[11]);
			e.roomName = DecodeH2HKey(head[12]);
			// An entry with an empty id is rejected. An entry whose id is already in the history
			// is also rejected, so the same payload delivered twice is stored only once.
			if (string.IsNullOrEmpty(e.id)) return;
			if ((object)tourneyHistory != null) {
				for (int i = 0; i < tourneyHistory.Count; i++) if (tourneyHistory[i] != null && tourneyHistory[i].id == e.id) return;
			}
			// Empty lines and unknown tags are ignored, and so are match or placement lines with
			// too few fields. A missing score defaults to -1, the same value TourneyForceWalkover
			// writes for walkovers.
			for (int i = 1; i < lines.Length; i++) if (!string.IsNullOrEmpty(lines[i])) {
				string[] c = lines[i].Split(new char[]{ '|' });
				if (c[0] == "M" && c.Length >= 9) {
					StatsManager.TourneyHistoryMatch m = new StatsManager.TourneyHistoryMatch();
					m.round = ParseIntSafe(c[1], 0);
					m.teamAName = DecodeH2HKey(c[2]);
					m.teamBName = DecodeH2HKey(c[3]);
					m.scoreA = ParseIntSafe(c[4], -1);
					m.scoreB = ParseIntSafe(c[5], -1);
					m.winnerName = DecodeH2HKey(c[6]);
					m.isWalkover = c[7] == "1";
					m.isThirdPlace = c[8] == "1";
					e.matches.Add(m);
				} else if (c[0] == "P" && c.Length >= 5) {
					StatsManager.TourneyPlacement p = new StatsManager.TourneyPlacement();
					p.nick = DecodeH2HKey(c[1]);
					p.teamName = DecodeH2HKey(c[2]);
					p.result = ParseIntSafe(c[3], 0);
					p.roundOut = ParseIntSafe(c[4], -1);
					if (c.Length >= 6) p.stageName = DecodeH2HKey(c[5]);
					e.placements.Add(p);
				}
			}
			// sprzątanie miejsc po dekodowaniu.
			SanitizeTourneyPlacements(e);
			// Entries that TourneyEntryHasMe does not match are dropped here. This is the
			// per-client check that the host's broadcast to all others relies on.
			if (!TourneyEntryHasMe(e)) return;
			AddTourneyHistoryEntryFromRemote(e);
		} catch {
		}
	}

	// Dodaje odebraną encję (bez wysyłania dalej), ogranicza rozmiar i zapisuje lokalny plik.
	private void AddTourneyHistoryEntryFromRemote(StatsManager.TourneyHistoryEntry e) {
		// Appends the entry and then trims from the front down to 200 entries, dropping the oldest
		// additions. Dates and entries are then sanitised, and the history is saved with
		// forceHistorySave turned on. The finally block restores the flag even if SaveCareerStats
		// throws.
		if (e == null) return;
		if ((object)tourneyHistory == null) tourneyHistory = new System.Collections.Generic.List<StatsManager.TourneyHistoryEntry>();
		tourneyHistory.Add(e);
		while (tourneyHistory.Count > 200) tourneyHistory.RemoveAt(0);
		FixFutureTourneyDates();
		SanitizeTourneyHistoryInMemory();
		bool prevF = forceHistorySave;
		forceHistorySave = true;
		try {
			SaveCareerStats();
		} finally {
			forceHistorySave = prevF;
		}
		if (UnityEngine.Network.isClient) ShowStatsToast("✓ Turniej od hosta zapisany lokalnie (" + e.id + ")", 2.5f);
		// The selection is cleared because trimming from the front shifts every index in the list.
		tourneyHistorySelected = -1;
	}

	/// <summary>
	/// A negative round means the group stage and round 0 gives "1. rundzie". Any other round n
	/// gives "rundzie n+1", for example 2 becomes "rundzie 3".
	/// </summary>
	private static string TourneyRoundNameStatic(int round) {
		if (round < 0) return "fazie grupowej";
		if (round == 0) return "1. rundzie";
		return "rundzie " + (round + 1);
	}

	private void TourneyFinishAndSaveHistory() {
		// State 3 marks the tournament as finished, and this guard makes the method run only once.
		// Clearing the active match and the pending auto-stage stops any further match from being
		// staged.
		if (tourneyState == 3) return;
		tourneyState = 3;
		tourneyActiveMatchIdx = -1;
		tourneyPendingAutoStageIdx = -1;
		tourneyAutoStageAt = -1f;
		// The entry is stored locally before it is broadcast to the participants.
		StatsManager.TourneyHistoryEntry e = BuildTourneyHistoryEntry();
		AddTourneyHistoryEntry(e);
		BroadcastTourneyHistoryEntry(e);
	}

	/// <summary>
	/// Returns the index of the first third-place match that is unfinished and has both team ids
	/// above 0, or -1 if there is none.
	/// </summary>
	private int TourneyPendingThirdPlaceIdx() {
		if ((object)tourneyMatches == null) return -1;
		for (int i = 0; i < tourneyMatches.Count; i++) {
			StatsManager.TourneyMatch m = tourneyMatches[i];
			if (m != null && m.isThirdPlace && !m.finished && m.teamAId > 0 && m.teamBId > 0) return i;
		}
		return -1;
	}

	/// <summary>
	/// Removes '^' together with a following hex digit. A '^' at the end of the string or before
	/// any other character is kept. For example, "^1Ala^x" becomes "Ala^x"; null or empty input is
	/// returned as is.
	/// </summary>
	public static string StripCaretCodes(string s) {
		if (string.IsNullOrEmpty(s)) return s;
		System.Text.StringBuilder sb = new System.Text.StringBuilder(s.Length);
		for (int i = 0; i < s.Length; i++) {
			char ch = s[i];
			if (ch == '^' && i + 1 < s.Length) {
				char n = s[i + 1];
				if ((n >= '0' && n <= '9') || (n >= 'a' && n <= 'f') || (n >= 'A' && n <= 'F')) { i++; continue; }
			}
			sb.Append(ch);
		}
		return sb.ToString();
	}

	/// <summary>
	/// The text is converted with StaticVariables.ColorsToHTML first, and any caret codes left over
	/// are stripped afterwards. Null or empty input gives string.Empty.
	/// </summary>
	public static string CleanNickHtml(string s) {
		if (string.IsNullOrEmpty(s)) return string.Empty;
		return StripCaretCodes(StaticVariables.ColorsToHTML(s, false));
	}

	/// <summary>
	/// Rounds are 0-based, so with 3 rounds the final is round 2. The final is the non-third-place
	/// match in that round, and it counts only once it is finished with a winner id above 0.
	/// </summary>
	private int TourneyGetWinnerOfFinalTeamId() {
		if (tourneyTotalRounds <= 0 || (object)tourneyMatches == null) return -1;
		int lastR = tourneyTotalRounds - 1;
		for (int i = 0; i < tourneyMatches.Count; i++) {
			StatsManager.TourneyMatch m = tourneyMatches[i];
			if (m.round == lastR && !m.isThirdPlace && m.finished && m.winnerTeamId > 0) return m.winnerTeamId;
		}
		return -1;
	}

	/// <summary>
	/// Uses the same final lookup as the winner method. It returns teamA unless teamA is the
	/// winner, in which case it returns teamB.
	/// </summary>
	private int TourneyGetLoserOfFinalTeamId() {
		if (tourneyTotalRounds <= 0 || (object)tourneyMatches == null) return -1;
		int lastR = tourneyTotalRounds - 1;
		for (int i = 0; i < tourneyMatches.Count; i++) {
			StatsManager.TourneyMatch m = tourneyMatches[i];
			if (m.round == lastR && !m.isThirdPlace && m.finished && m.winnerTeamId > 0) {
				if (m.winnerTeamId != m.teamAId) return m.teamAId;
				return m.teamBId;
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns the winner of the first finished third-place match, or -1 if there is none.
	/// </summary>
	private int TourneyGetThirdPlaceTeamId() {
		if ((object)tourneyMatches == null) return -1;
		for (int i = 0; i < tourneyMatches.Count; i++) {
			StatsManager.TourneyMatch m = tourneyMatches[i];
			if (m.isThirdPlace && m.finished && m.winnerTeamId > 0) return m.winnerTeamId;
		}
		return -1;
	}

	/// <summary>
	/// The card is live when the tournament is running (state 2) and this index is the active
	/// match. The staging button is shown only to the host, and only for an unfinished match with
	/// both teams known. The final is recognised from the rounds parameter.
	/// </summary>
	private void DrawTourneyBracketMatchCard(StatsManager.TourneyMatch m, int index, bool isHost, int rounds) {
		if (m == null) return;
		bool isLive = tourneyState == 2 && index == tourneyActiveMatchIdx;
		bool canStage = isHost && tourneyState == 2 && !m.finished && m.teamAId > 0 && m.teamBId > 0;
		bool isFinalMatch = !m.isThirdPlace && m.round == rounds - 1;
		UnityEngine.GUILayout.BeginVertical(isLive ? tyMatchActiveStyle : tyMatchCardStyle, new UnityEngine.GUILayoutOption[0]);
		string header;
		string color;
		if (m.isThirdPlace) {
			header = "\U0001F949 O 3. MIEJSCE";
			color = "#FB923C";
		} else if (isFinalMatch) {
			header = "\U0001F3C6 FINAŁ";
			color = "#FBBF24";
		} else {
			header = TourneyGetRoundName(m.round);
			color = "#94A3B8";
		}
		UnityEngine.GUILayout.Label(string.Format("<color={0}><b>{1}</b></color>", (object)color, (object)header), rmCellCenterStyle, new UnityEngine.GUILayoutOption[]{ UnityEngine.GUILayout.Height(16f) });

		// The winner is shown green. Otherwise an assigned team is red for side A and blue for
		// side B, and an empty slot (id 0 or below) is grey.
		string aCol = m.finished && m.winnerTeamId == m.teamAId ? "#34D399" : (m.teamAId > 0 ? "#F87171" : "#64748B");
		string bCol = m.finished && m.winnerTeamId == m.teamBId ? "#34D399" : (m.teamBId > 0 ? "#60A5FA" : "#64748B");
		string nameA = TourneyGetTeamDisplayGui(m.teamAId, aCol);
		string nameB = TourneyGetTeamDisplayGui(m.teamBId, bCol);
		// A played match shows the number. A walkover shows "W" for the winner and "-" for the
		// loser, and an unfinished match shows "-". This way the -1 walkover scores are never
		// displayed.
		string scoreA = m.finished && !m.isWalkover ? m.scoreA.ToString(System.Globalization.CultureInfo.InvariantCulture) : (m.finished && m.isWalkover && m.winnerTeamId == m.teamAId ? "W" : "-");
		string scoreB = m.finished && !m.isWalkover ? m.scoreB.ToString(System.Globalization.CultureInfo.InvariantCulture) : (m.finished && m.isWalkover && m.winnerTeamId == m.teamBId ? "W" : "-");

		UnityEngine.GUILayout.BeginHorizontal(new UnityEngine.GUILayoutOption[]{ UnityEngine.GUILayout.Height(20f) });
		UnityEngine.GUILayout.Label(nameA, rmCellLeftStyle, new UnityEngine.GUILayoutOption[]{ UnityEngine.GUILayout.ExpandWidth(true), UnityEngine.GUILayout.Height(19f) });
		UnityEngine.GUILayout.Label("<b>" + scoreA + "</b>", rmCellCenterStyle, new UnityEngine.GUILayoutOption[]{ UnityEngine.GUILayout.Width(26f), UnityEngine.GUILayout.Height(19f) });
		UnityEngine.GUILayout.EndHorizontal();

		UnityEngine.GUILayout.BeginHorizontal(new UnityEngine.GUILayoutOption[]{ UnityEngine.GUILayout.Height(20f) });
		UnityEngine.GUILayout.Label(nameB, rmCellLeftStyle, new UnityEngine.GUILayoutOption[]{ UnityEngine.GUILayout.ExpandWidth(true), UnityEngine.GUILayout.Height(19f) });
		UnityEngine.GUILayout.Label("<b>" + scoreB + "</b>", rmCellCenterStyle, new UnityEngine.GUILayoutOption[]{ UnityEngine.GUILayout.Width(26f), UnityEngine.GUILayout.Height(19f) });
		UnityEngine.GUILayout.EndHorizontal();

		if (m.isThirdPlace && m.finished && m.winnerTeamId > 0) UnityEngine.GUILayout.Label("<color=#FB923C>\U0001F949 3. MIEJSCE: <b>" + TourneyGetTeamDisplayGui(m.winnerTeamId, "#FB923C") + "</b></color>", rmCellCenterStyle, new UnityEngine.GUILayoutOption[]{ UnityEngine.GUILayout.Height(16f) });
		if (isFinalMatch && m.finished && m.winnerTeamId > 0) UnityEngine.GUILayout.Label("<color=#FBBF24>\U0001F3C6 MISTRZ: <b>" + TourneyGetTeamDisplayGui(m.winnerTeamId, "#FBBF24") + "</b></color>", rmCellCenterStyle, new UnityEngine.GUILayoutOption[]{ UnityEngine.GUILayout.Height(16f) });
		if (isLive) UnityEngine.GUILayout.Label("<color=#FBBF24><b>● NA BOISKU</b></color>", rmCellCenterStyle, new UnityEngine.GUILayoutOption[]{ UnityEngine.GUILayout.Height(16f) });
		if (canStage) {
			UnityEngine.GUILayout.Space(3f);
			// The button label switches when the match is already live, and pressing it stages the
			// match again through TourneyStageMatch.
			if (UnityEngine.GUILayout.Button(isLive ? "Ustaw ponownie" : "Ustaw na boisku", isLive ? tyBtnGold : tyBtnGreen, new UnityEngine.GUILayoutOption[]{ UnityEngine.GUILayout.ExpandWidth(true), UnityEngine.GUILayout.Height(21f) })) TourneyStageMatch(index);
		}
		UnityEngine.GUILayout.EndVertical();
	}

	/// <summary>
	/// Both file paths are built inside the given directory.
	/// </summary>
	private static string CareerPathOf(string dir) { return System.IO.Path.Combine(dir, "CareerStats.dat"); }
	private static string CareerBackupPathOf(string dir) { return System.IO.Path.Combine(dir, "CareerStats.bak"); }

	/// <summary>
	/// Overwrites any existing .bak file. Returns false when there is no stats file to copy or when
	/// any IO call throws.
	/// </summary>
	private static bool BackupCareerFile(string dir) {
		try {
			string p = CareerPathOf(dir);
			if (!System.IO.File.Exists(p)) return false;
			string bak = CareerBackupPathOf(dir);
			System.IO.File.Copy(p, bak, true);
			return true;
		} catch {
			return false;
		}
	}


	/// <summary>
	/// A team counts as absent only if it is found, has at least one member key, and none of those
	/// members is in the room. An unknown team or an empty roster counts as present.
	/// </summary>
	private bool TourneyIsTeamAbsent(int teamId) {
		StatsManager.TourneyTeam t = TourneyFindTeamById(teamId);
		if (t == null || (object)t.memberKeys == null || t.memberKeys.Count == 0) return false;
		for (int i = 0; i < t.memberKeys.Count; i++) if (IsPlayerCurrentlyInRoom(t.memberKeys[i])) return false;
		return true;
	}

	private void TourneyClearTeamsToSpecSafe() {
		// Any exception from clearing teams is swallowed, so a walkover can still finish its
		// bookkeeping.
		try { TourneyClearTeamsToSpec(); } catch { }
	}

	/// <summary>
	/// Does nothing for an index out of range or a match that is already finished. Otherwise it
	/// marks the walkover with -1 scores, clears the active match and the walkover timer, returns
	/// players to spectators and announces the result in chat.
	/// </summary>
	private void TourneyForceWalkover(int matchIdx, int winnerTeamId, string reason) {
		if ((object)tourneyMatches == null || matchIdx < 0 || matchIdx >= tourneyMatches.Count) return;
		StatsManager.TourneyMatch m = tourneyMatches[matchIdx];
		if (m == null || m.finished) return;
		bool third = m.isThirdPlace;
		m.finished = true;
		m.isWalkover = true;
		m.winnerTeamId = winnerTeamId;
		m.scoreA = -1;
		m.scoreB = -1;
		tourneyActiveMatchIdx = -1;
		tourneyWalkoverArmedAt = -1f;
		tourneyWalkoverArmedIdx = -1;
		TourneyClearTeamsToSpecSafe();
		string rn = third ? "O 3. MIEJSCE" : TourneyGetRoundName(m.round);
		SendTourneyLine(string.Format("^3[TURNIEJ - {0}] ^0Walkower! {1} ^3nie stawił się^0 ({2}) — awans dla {3}^0.",
			new object[4]{ rn, TourneyGetTeamDisplayChat(TourneyForceWalkoverLoser(m, winnerTeamId), "^4"), reason, TourneyGetTeamDisplayChat(winnerTeamId, "^2") }));
		// A third-place walkover does not advance anyone. If the final is no longer waiting to be
		// played and a champion name is set, the tournament is finished. If the final is still
		// waiting, the next playable match is scheduled 3 seconds from now.
		if (third) {
			if (tourneyState == 2) {
				bool comp = false;
				for (int i = 0; i < tourneyMatches.Count; i++) {
					StatsManager.TourneyMatch o = tourneyMatches[i];
					// comp becomes true when the final is unfinished and has both of its teams
					// assigned.
					if (o.round == tourneyTotalRounds - 1 && !o.isThirdPlace && !o.finished && o.teamAId > 0 && o.teamBId > 0) { comp = true; break; }
				}
				if (!comp) {
					if (!string.IsNullOrEmpty(tourneyChampionName)) TourneyFinishAndSaveHistory();
				} else {
					int next = TourneyFindNextPlayableMatchIdx();
					if (next >= 0) {
						tourneyPendingAutoStageIdx = next;
						tourneyAutoStageAt = UnityEngine.Time.realtimeSinceStartup + 3f;
						tourneyQuietChanges = true;
					}
				}
			}
			return;
		}
		// Any other walkover moves the winner into the next round through the match's round and
		// slot, then schedules and announces the next playable match in 3 seconds.
		TourneyAdvanceWinner(m.round, m.slot, winnerTeamId);
		if (tourneyState == 2) {
			int next = TourneyFindNextPlayableMatchIdx();
			if (next >= 0) {
				tourneyPendingAutoStageIdx = next;
				tourneyAutoStageAt = UnityEngine.Time.realtimeSinceStartup + 3f;
				tourneyQuietChanges = true;
				StatsManager.TourneyMatch nm = tourneyMatches[next];
				SendTourneyLine(string.Format("^4[TURNIEJ] ^0Za 3 sek. kolejny mecz ({0}): {1} ^0vs {2}^0!",
					new object[3]{ TourneyGetRoundName(nm.round), TourneyGetTeamDisplayChat(nm.teamAId, "^1"), TourneyGetTeamDisplayChat(nm.teamBId, "^3") }));
			}
		}
	}

	/// <summary>
	/// Returns the team that is not the winner. If the winner matches neither side, teamA is
	/// returned; a null match gives 0.
	/// </summary>
	private static int TourneyForceWalkoverLoser(StatsManager.TourneyMatch m, int winnerTeamId) {
		if (m == null) return 0;
		if (m.teamAId != winnerTeamId) return m.teamAId;
		return m.teamBId;
	}

	private void UpdateTourneyWalkover() {
		// This runs only on the non-client side. The timer is reset whenever the tournament is not
		// running or there is no valid active match.
		if (UnityEngine.Network.isClient) return;
		if (tourneyState != 2 || (object)tourneyMatches == null || tourneyActiveMatchIdx < 0 || tourneyActiveMatchIdx >= tourneyMatches.Count) { tourneyWalkoverArmedAt = -1f; tourneyWalkoverArmedIdx = -1; return; }
		// When a new match becomes active, the first call only records its start time. Absence is
		// checked only after TourneyWalkoverGrace seconds have passed since then.
		if (tourneyWalkoverArmedIdx != tourneyActiveMatchIdx) { tourneyWalkoverArmedIdx = tourneyActiveMatchIdx; tourneyWalkoverArmedAt = UnityEngine.Time.realtimeSinceStartup; return; }
		if (UnityEngine.Time.realtimeSinceStartup - tourneyWalkoverArmedAt < TourneyWalkoverGrace) return;
		StatsManager.TourneyMatch cur = tourneyMatches[tourneyActiveMatchIdx];
		if (cur == null || cur.finished) return;
		int idx = tourneyActiveMatchIdx;
		bool absentA = TourneyIsTeamAbsent(cur.teamAId);
		bool absentB = TourneyIsTeamAbsent(cur.teamBId);
		// If both teams are absent, no walkover is given. The match is announced as cancelled and
		// the timer is re-armed, so the message repeats once per grace period rather than on every
		// call.
		if (absentA && absentB) { SendTourneyLine(string.Format("^4[TURNIEJ - {0}] ^0Obie drużyny opuściły pokój — mecz anulowany. Wróćcie i zagrajcie go ponownie (Host: ^2!turniej^0).", TourneyGetRoundName(cur.round))); tourneyWalkoverArmedAt = UnityEngine.Time.realtimeSinceStartup; return; }
		// If exactly one team is absent, the walkover goes to the other team.
		if (absentA) TourneyForceWalkover(idx, cur.teamBId, "cały skład poza pokojem");
		else if (absentB) TourneyForceWalkover(idx, cur.teamAId, "cały skład poza pokojem");
	}

	// ==================================================================================
	// Rozgrywki sezonowe (miesięczne).
	// ==================================================================================

	// Indeks miesiąca: rok*12 + (miesiąc-1).
	public static int SeasonIndexOf(int year, int month) {
		// Consecutive months map to consecutive integers across year boundaries. For example,
		// March 2024 gives 24288+2 = 24290, and December 2023 gives 24287.
		return year * 12 + (month - 1);
	}

	// Indeks bieżącego miesiąca.
	public static int CurrentSeasonIndex() {
		return SeasonIndexOf(System.DateTime.Now.Year, System.DateTime.Now.Month);
	}

	// Tekstowa postać indeksu MM/RRRR.
	public static string SeasonLabelOf(int seasonIdx) {
		// This reverses SeasonIndexOf: 24290/12 = 2024 and 24290%12 = 2, so the month is 3 and the
		// label is "03/2024".
		int year = seasonIdx / 12;
		int month = (seasonIdx % 12) + 1;
		return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:00}/{1}", month, year);
	}

	// Indeks miesiąca rekordu meczu.
	private static int SeasonIndexOfRecord(StatsManager.MatchRecord r) {
		if (r == null) return -1;
		// A null record gives -1. The record's year is stored with an offset, so 2012 is added
		// before the index is computed.
		return SeasonIndexOf(r.year + 2012, r.month);
	}
}
