/*
 * Builds monthly ELO ranking tables from the locally stored match history and draws them in the
 * lobby with IMGUI, keeping separate tables per mode, where a record's mode comes from its player
 * count. BuildSeasonTable replays every record of one month and mode in history order, updating
 * per-player counters and team-average ELO, then sorts and caches the result. The archive, the
 * match counts and the chat post all read through that builder and through per-season count
 * caches, and each one calls RankCacheValidate first. The view state shared between calls is
 * rankMode, the previewed month index and the scroll positions, and changing the mode or the
 * preview resets scrolling. BuildMatchRecord turns the per-player aggregates of a finished match
 * into parallel arrays with tournament and random-match flags, and ReadTourneyCols reads those
 * flags back from split text columns.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// Statystyki meczowe i profile gracza - widoczne w lobby.
/// - aktualny mecz: StatsManager.statsHolder (tablice)
/// - profil gracza: StatsManager.profileHolder (tablice)
/// - historia meczow: StatsManager.matchHistory (StatsManager.MatchRecord)
/// </summary>
public partial class StatsManager : MonoBehaviour
{
    /// <summary>
    /// Collects every distinct positive season index found in the history, newest first. The list
    /// is stored in rankSeasonIdxCache and that same instance is handed to every caller, so callers
    /// share it.
    /// </summary>
    private List<int> SeasonIndicesFromHistory()
    {
        // Validation has to come before rankSeasonIdxCache is read, as in every cached builder in
        // this class.
        RankCacheValidate();
        if (rankSeasonIdxCache != null) return rankSeasonIdxCache;
        List<int> seasons = new List<int>();
        if (matchHistory != null)
        {
            for (int i = 0; i < matchHistory.Count; i++)
            {
                int s = SeasonIndexOfRecord(matchHistory[i]);
                // Non-positive indices are skipped, and duplicates are dropped with a linear
                // Contains check.
                if (s > 0 && !seasons.Contains(s)) seasons.Add(s);
            }
        }
        seasons.Sort();
        seasons.Reverse(); // najnowsze pierwsze
        rankSeasonIdxCache = seasons;
        return seasons;
    }

    /// <summary>
    /// Mode 0 falls outside 1..3, so this overload ranks all of the season's matches together,
    /// whatever their player count.
    /// </summary>
    public List<SeasonPlayerStats> BuildSeasonTable(int seasonIdx)
    {
        return BuildSeasonTable(seasonIdx, 0);
    }

    /// <summary>
    /// Adds one match's ELO change to every player on one side, from that side's expected score and
    /// its actual score (1 win, 0.5 draw, 0 loss). K shrinks linearly with the player's season
    /// match count, which already includes this match. With 15 matches, soft is 0.5 and K =
    /// SeasonEloKBase - 14; from 30 matches on, K stays at SeasonEloKBase - 28. The change is
    /// rounded away from zero, so 0.5 becomes 1 and -0.5 becomes -1.
    /// </summary>
    private static void ApplySeasonEloToSide(List<SeasonPlayerStats> side, float expected, float score)
    {
        if (side == null) return;
        for (int i = 0; i < side.Count; i++)
        {
            SeasonPlayerStats st = side[i];
            if (st == null) continue;
            float soft = st.matches / 30f;
            if (soft > 1f) soft = 1f;
            if (soft < 0f) soft = 0f;
            float k = SeasonEloKBase - 28f * soft;
            st.elo += (int)Math.Round(k * (score - expected), MidpointRounding.AwayFromZero);
        }
    }

    public List<SeasonArchiveEntry> BuildSeasonArchive()
    {
        return BuildSeasonArchive(0);
    }

    /// <summary>
    /// Posts up to five lines of the current month's table for the selected mode to chat. It always
    /// uses the current month, even while an archived month is being previewed, and an empty table
    /// produces a single notice line instead.
    /// </summary>
    private void SendSeasonTopToChat()
    {
        int mode = rankMode;
        string modeLabel = SeasonModeLabel(mode);
        List<SeasonPlayerStats> table = BuildCurrentSeasonTable(mode);
        string season = SeasonLabelOf(CurrentSeasonIndex());
        if (table.Count == 0)
        {
            SendChatSystemLine(string.Format("^4[RANKING ELO {0} - {1}] ^0Brak rozegranych meczów {0} w tym miesiącu.", modeLabel, season));
            return;
        }
        SendChatSystemLine(string.Format("^4[RANKING ELO {0} (offline) - {1} - TOP {2}]^0",
            modeLabel, season, System.Math.Min(5, table.Count)));
        for (int i = 0; i < table.Count && i < 5; i++)
        {
            // Places one to three get medal symbols; later places get a plain number such as 4. or
            // 5.
            string medal = i == 0 ? "🥇" : (i == 1 ? "🥈" : (i == 2 ? "🥉" : "^0" + (i + 1) + "."));
            SendChatSystemLine(string.Format("{0} ^2{1}^0 — ^4{2} pkt^0 (ELO ^3{3}^0, {4}W-{5}R-{6}P)",
                medal, CleanNickHtml(table[i].nick), table[i].LeaguePoints, table[i].elo,
                table[i].wins, table[i].draws, table[i].losses));
        }
    }

    /// <summary>
    /// Mode 0 returns the season's total over all modes, including records whose player count
    /// yields no mode.
    /// </summary>
    public int SeasonMatchCount(int seasonIdx)
    {
        return SeasonMatchCountInMode(seasonIdx, 0);
    }

    /// <summary>
    /// Preview applies only to other months. Zero, a negative index or the current index clears the
    /// preview instead, and every change resets the preview scroll.
    /// </summary>
    public void SeasonPreviewSet(int seasonIdx)
    {
        if (seasonIdx <= 0 || seasonIdx == CurrentSeasonIndex())
        {
            SeasonPreviewClear();
            return;
        }
        rankPreviewSeasonIdx = seasonIdx;
        rankPreviewScroll = Vector2.zero;
    }
    public void SeasonPreviewClear()
    {
        rankPreviewSeasonIdx = -1;
        rankPreviewScroll = Vector2.zero;
    }
    /// <summary>
    /// The previewed month while a preview is active, otherwise the current month.
    /// </summary>
    public int SeasonShownIndex()
    {
        return SeasonIsPreviewing ? rankPreviewSeasonIdx : CurrentSeasonIndex();
    }
    public List<SeasonPlayerStats> SeasonShownTable()
    {
        return BuildSeasonTable(SeasonShownIndex(), rankMode);
    }
    /// <summary>
    /// Switches the preview to the archive row under the mouse. Only the first four archive entries
    /// are tested, rows are taken to be rowH tall starting at listTopY, and a rowH of zero or less
    /// tests nothing.
    /// </summary>
    public void SeasonArchiveHoverTest(Vector2 mouse, float listTopY, float rowH)
    {
        List<SeasonArchiveEntry> arch = BuildSeasonArchive(rankMode);
        if (arch == null || rowH <= 0f) return;
        int n = System.Math.Min(4, arch.Count);
        for (int i = 0; i < n; i++)
        {
            float ry = listTopY + i * rowH;
            if (mouse.y >= ry && mouse.y < ry + rowH && mouse.x >= 0f)
            {
                SeasonPreviewSet(arch[i].seasonIdx);
                return;
            }
        }
    }
    /// <summary>
    /// Draws the ranking tab: mode buttons with per-mode match counts for the shown month, a
    /// subtitle bar, the table and the archive list. All data comes from the cached builders, so
    /// redrawing every frame reuses the tables until their caches are rebuilt.
    /// </summary>
    private void DrawRankingView(float availHeight)
    {
        int sIdx = SeasonShownIndex();
        bool preview = SeasonIsPreviewing;
        int mode = rankMode;
        List<SeasonPlayerStats> table = BuildSeasonTable(sIdx, mode);
        List<SeasonArchiveEntry> arch = BuildSeasonArchive(mode);
        string curSeason = SeasonLabelOf(CurrentSeasonIndex());
        string shownSeason = SeasonLabelOf(sIdx);
        string modeLabel = SeasonModeLabel(mode);

        // --- przełącznik trybu (1v1 / 2v2 / 3v3) ---
        GUILayout.BeginHorizontal(GUILayout.Height(26f));
        GUILayout.Label("<color=#94A3B8><b>Tryb:</b></color>", rmCellLeftStyle, GUILayout.Width(44f), GUILayout.Height(22f));
        // The counts belong to the shown month, so during a preview they describe the archived
        // month; pressing a mode button also leaves the preview through RankModeSet.
        for (int mIdx = 1; mIdx <= 3; mIdx++)
        {
            int mCount = SeasonMatchCountInMode(sIdx, mIdx);
            if (GUILayout.Button(SeasonModeLabel(mIdx) + " (" + mCount + ")",
                mode == mIdx ? stBtnPrimary : stBtnSecondary, GUILayout.Width(74f), GUILayout.Height(22f)))
                RankModeSet(mIdx);
            GUILayout.Space(3f);
        }
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("⧉ Kopiuj", stBtnSecondary, GUILayout.Width(76f), GUILayout.Height(22f)))
            CopyToClipboardWithToast(BuildAllModesRankingText(), "✓ Skopiowano ranking 1v1 + 2v2 + 3v3!");
        GUILayout.Space(4f);
        if (GUILayout.Button("TOP czat", stBtnSecondary, GUILayout.Width(72f), GUILayout.Height(22f)))
            SendSeasonTopToChat();
        GUILayout.EndHorizontal();
        GUILayout.Space(2f);

        // --- pasek podtytułu (tryb + sezon + licznik graczy) ---
        GUILayout.BeginHorizontal(rmCardBoxStyle, GUILayout.Height(30f));
        if (preview)
        {
            // The champion tag is looked up in the archive for the same mode; a month missing from
            // it shows no tag.
            string champTag = string.Empty;
            for (int i = 0; i < arch.Count; i++)
                if (arch[i].seasonIdx == sIdx) { champTag = "   <color=#FDE047>🏆 " + CleanNickHtml(arch[i].championNick) + "</color>"; break; }
            GUILayout.Label(string.Format("<color=#A78BFA><b>👁 PODGLĄD ARCHIWUM — {0} · {1}</b></color>{2}   <color=#94A3B8>Graczy:</color> <b>{3}</b>   <color=#94A3B8>Mecze:</color> <b>{4}</b>",
                shownSeason, modeLabel, champTag, table.Count, SeasonMatchCountInMode(sIdx, mode)), rmCellLeftStyle, GUILayout.Height(24f));
            GUILayout.FlexibleSpace();
            if (GUILayout.Button("Wróć do bieżącego", stBtnPrimary, GUILayout.Width(120f), GUILayout.Height(22f)))
                SeasonPreviewClear();
        }
        else
        {
            GUILayout.Label(string.Format("<color=#FDE047><b>{0}</b></color>   <color=#38BDF8><b>{1}</b></color>   <color=#94A3B8>Graczy:</color> <b>{2}</b>   <color=#94A3B8>Mecze:</color> <b>{3}</b>",
                RankModeTitle, curSeason, table.Count, SeasonMatchCountInMode(sIdx, mode)), rmCellLeftStyle, GUILayout.Height(24f));
            GUILayout.FlexibleSpace();
        }
        GUILayout.EndHorizontal();
        GUILayout.Space(2f);

        if (table.Count == 0)
        {
            GUILayout.BeginVertical(rmCardBoxStyle, GUILayout.Height(76f));
            if (preview)
            {
                GUILayout.Label("<color=#94A3B8><b>Ten miesiąc nie ma meczów " + modeLabel + ".</b></color>", rmCellLeftStyle, GUILayout.Height(22f));
                GUILayout.Label("<color=#64748B>Ranking liczy się tylko z meczów zapisanych w historii na tym komputerze.</color>", rmCellLeftStyle, GUILayout.Height(44f));
            }
            else
            {
                GUILayout.Label("<color=#94A3B8><b>Ten miesiąc nie ma jeszcze meczów " + modeLabel + ".</b></color>", rmCellLeftStyle, GUILayout.Height(22f));
                GUILayout.Label("<color=#64748B>Mecze " + modeLabel + " naliczają się do TEJ tabeli osobno — mecz 1v1 nie wpływa na 3v3. Nowy miesiąc = czysta tabela.</color>", rmCellLeftStyle, GUILayout.Height(44f));
            }
            GUILayout.EndVertical();
        }
        else
        {
            // --- nagłówki kolumn ---
            GUILayout.BeginHorizontal(rmHdrBoxStyle, GUILayout.Height(22f));
            GUILayout.Label("#", rmCellCenterStyle, GUILayout.Width(26f), GUILayout.Height(20f));
            GUILayout.Label("GRACZ", rmCellLeftStyle, GUILayout.ExpandWidth(true), GUILayout.Height(20f));
            GUILayout.Label("PUNKTY", rmCellCenterStyle, GUILayout.Width(58f), GUILayout.Height(20f));
            GUILayout.Label("ELO", rmCellCenterStyle, GUILayout.Width(52f), GUILayout.Height(20f));
            GUILayout.Label("W-R-P", rmCellCenterStyle, GUILayout.Width(58f), GUILayout.Height(20f));
            GUILayout.Label("MVP", rmCellCenterStyle, GUILayout.Width(44f), GUILayout.Height(20f));
            GUILayout.Label("SERIA", rmCellCenterStyle, GUILayout.Width(46f), GUILayout.Height(20f));
            GUILayout.EndHorizontal();

            // --- wiersze (pasy + medal) ---
            float listH = availHeight - 150f;
            // The table gets the height left over after the fixed rows above and below it, but
            // never less than 80 pixels: availHeight 400 gives 250, and availHeight 200 gives 80.
            if (listH < 80f) listH = 80f;
            rankTableScroll = GUILayout.BeginScrollView(rankTableScroll, false, true, GUILayout.Height(listH));
            for (int i = 0; i < table.Count; i++)
            {
                SeasonPlayerStats st = table[i];
                string medal = i == 0 ? "🥇 " : (i == 1 ? "🥈 " : (i == 2 ? "🥉 " : string.Empty));
                string nameCol = i == 0 ? "#FDE047" : (i == 1 ? "#E2E8F0" : (i == 2 ? "#FB923C" : "#E2E8F0"));
                // Even indices use the odd-row style because the displayed place numbers start at
                // one.
                GUILayout.BeginHorizontal(i % 2 == 0 ? rmRowOddStyle : rmRowEvenStyle, GUILayout.Height(24f));
                GUILayout.Label((i + 1).ToString(System.Globalization.CultureInfo.InvariantCulture), rmCellCenterStyle, GUILayout.Width(26f), GUILayout.Height(22f));
                GUILayout.Label(medal + "<color=" + nameCol + "><b>" + CleanNickHtml(st.nick) + "</b></color>", rmCellLeftStyle, GUILayout.ExpandWidth(true), GUILayout.Height(22f));
                GUILayout.Label("<color=#38BDF8><b>" + st.LeaguePoints.ToString(System.Globalization.CultureInfo.InvariantCulture) + "</b></color>", rmCellCenterStyle, GUILayout.Width(58f), GUILayout.Height(22f));
                GUILayout.Label("<color=#A78BFA><b>" + st.elo.ToString(System.Globalization.CultureInfo.InvariantCulture) + "</b></color>", rmCellCenterStyle, GUILayout.Width(52f), GUILayout.Height(22f));
                GUILayout.Label("<color=#34D399>" + st.wins + "</color>-<color=#94A3B8>" + st.draws + "</color>-<color=#F87171>" + st.losses + "</color>", rmCellCenterStyle, GUILayout.Width(58f), GUILayout.Height(22f));
                GUILayout.Label(st.mvps.ToString(System.Globalization.CultureInfo.InvariantCulture), rmCellCenterStyle, GUILayout.Width(44f), GUILayout.Height(22f));
                // The streak is the run of consecutive wins up to the player's last match of the
                // month, and it is shown only when it reaches two or more.
                GUILayout.Label(st.streak > 1 ? "<color=#34D399>" + st.streak + "W</color>" : "<color=#64748B>-</color>", rmCellCenterStyle, GUILayout.Width(46f), GUILayout.Height(22f));
                GUILayout.EndHorizontal();
            }
            GUILayout.EndScrollView();
        }

        GUILayout.Space(3f);

        // --- archiwum sezonów ---
        if (arch.Count > 0)
        {
            // Each archive row is a button, and clicking it previews that month; hovering does the
            // same through the test below.
            GUILayout.Label("<color=#94A3B8><b>ARCHIWUM " + modeLabel + "</b></color> <color=#64748B>— najedź lub kliknij, aby zobaczyć tamten ranking</color>", rmCellLeftStyle, GUILayout.Height(20f));
            rankArchiveScroll = GUILayout.BeginScrollView(rankArchiveScroll, GUILayout.Height(84f));
            for (int i = 0; i < arch.Count; i++)
            {
                SeasonArchiveEntry e = arch[i];
                bool isShown = e.seasonIdx == sIdx;
                string line = string.Format("{0}   🏆 <color=#FDE047><b>{1}</b></color>   <color=#94A3B8>{2} pkt · ELO {3} · mecze: {4} · graczy: {5}</color>",
                    e.SeasonLabel, CleanNickHtml(e.championNick), e.championPoints, e.championElo, e.matches, e.players);
                if (GUILayout.Button(line, isShown ? stBtnPrimary : stBtnSecondary, GUILayout.Height(22f)))
                    SeasonPreviewSet(e.seasonIdx);
            }
            // The hover test runs only during the repaint event, when GUILayoutUtility.GetLastRect
            // reports the rect of the last archive button drawn; the top of the list is then
            // estimated from that rect using fixed 22-pixel rows.
            if (Event.current != null && Event.current.type == EventType.Repaint)
            {
                Rect lr = GUILayoutUtility.GetLastRect();
                if (lr.height > 0f)
                {
                    float rowH = 22f;
                    float listTopY = lr.y - rowH * (arch.Count - 1);
                    SeasonArchiveHoverTest(Event.current.mousePosition, listTopY, rowH);
                }
            }
            GUILayout.EndScrollView();
        }
        else
        {
            GUILayout.Label("<color=#64748B>Brak zamkniętych miesięcy z meczami " + modeLabel + ".</color>", rmCellLeftStyle, GUILayout.Height(20f));
        }
    }

    /// <summary>
    /// True only for a positive index that differs from the current month, so a preview left on a
    /// month that later becomes the current one no longer counts as a preview.
    /// </summary>
    public bool SeasonIsPreviewing
    {
        get { return rankPreviewSeasonIdx > 0 && rankPreviewSeasonIdx != CurrentSeasonIndex(); }
    }

    /// <summary>
    /// Derives the mode from half the player count, clamped to 1..3: 2 players give 1v1, 4 give 2v2
    /// and 6 give 3v3. Odd counts round down (5 gives 2v2), and 8 or more give 3v3. A null record
    /// or a count of zero or less gives 0, which matches no mode.
    /// </summary>
    private static int SeasonModeOfRecord(MatchRecord r)
    {
        if (r == null || r.playerCount <= 0) return 0;
        int mode = r.playerCount / 2;
        if (mode < 1) mode = 1;
        if (mode > 3) mode = 3;
        return mode;
    }
    public static string SeasonModeLabel(int mode)
    {
        if (mode == 1) return "1v1";
        if (mode == 2) return "2v2";
        if (mode == 3) return "3v3";
        return "?";
    }
    public static bool SeasonRecordInMode(MatchRecord r, int mode)
    {
        // Any mode outside 1..3, such as 0, accepts every record.
        if (mode < 1 || mode > 3) return true;
        return SeasonModeOfRecord(r) == mode;
    }
    /// <summary>
    /// Counts a season's records once into an int[4] cached per season index: slot 0 holds the
    /// total and slots 1 to 3 hold the per-mode counts.
    /// </summary>
    public int SeasonMatchCountInMode(int seasonIdx, int mode)
    {
        RankCacheValidate();
        int[] cnts;
        if (!rankMatchCountCache.TryGetValue(seasonIdx, out cnts))
        {
            cnts = new int[4];
            if (matchHistory != null)
            {
                for (int i = 0; i < matchHistory.Count; i++)
                {
                    MatchRecord r = matchHistory[i];
                    if (SeasonIndexOfRecord(r) != seasonIdx) continue;
                    cnts[0]++;
                    int m = SeasonModeOfRecord(r);
                    if (m >= 1 && m <= 3) cnts[m]++;
                }
            }
            rankMatchCountCache[seasonIdx] = cnts;
        }
        // Modes outside 1..3 read the total.
        if (mode < 1 || mode > 3) return cnts[0];
        return cnts[mode];
    }
    /// <summary>
    /// Replays all records of one season and mode in history order, so the final ELO values depend
    /// on that order. Players are keyed by their key string, take the latest non-empty nick seen,
    /// and start from the default elo of SeasonPlayerStats. The sorted list is cached, and that
    /// same instance is returned to every caller.
    /// </summary>
    public List<SeasonPlayerStats> BuildSeasonTable(int seasonIdx, int mode)
    {
        RankCacheValidate();
        // The cache key packs season and mode together, so season 5 in mode 2 gives 52. Modes
        // outside 0..3 share slot 0 with mode 0, which also ranks every record.
        int ck = seasonIdx * 10 + ((mode < 0 || mode > 3) ? 0 : mode);
        List<SeasonPlayerStats> cachedOut;
        if (rankTableCache.TryGetValue(ck, out cachedOut)) return cachedOut;
        Dictionary<string, SeasonPlayerStats> seasonMap = new Dictionary<string, SeasonPlayerStats>();
        List<SeasonPlayerStats> outList = new List<SeasonPlayerStats>();

        // With no history, an empty list is returned and nothing is cached.
        if (matchHistory == null) return outList;

        for (int ri = 0; ri < matchHistory.Count; ri++)
        {
            MatchRecord r = matchHistory[ri];
            if (r == null || SeasonIndexOfRecord(r) != seasonIdx) continue;
            if (!SeasonRecordInMode(r, mode)) continue;
            if (r.keys == null || r.keys.Length == 0) continue;

            List<SeasonPlayerStats> reds = new List<SeasonPlayerStats>();
            List<SeasonPlayerStats> blues = new List<SeasonPlayerStats>();

            // The first pass registers players and splits them into sides: team 0 is red and team
            // 1 is blue, and any other team value leaves the player out of both.
            for (int i = 0; i < r.keys.Length; i++)
            {
                string key = r.keys[i];
                if (string.IsNullOrEmpty(key)) continue;

                SeasonPlayerStats st;
                // A player is added to the table on first sight, before the side check below, so
                // someone seen only in one-sided records appears with zero matches.
                if (!seasonMap.TryGetValue(key, out st))
                {
                    st = new SeasonPlayerStats();
                    st.key = key;
                    st.nick = (i < r.nicks.Length) ? (r.nicks[i] ?? string.Empty) : string.Empty;
                    seasonMap[key] = st;
                    outList.Add(st);
                }
                else if (i < r.nicks.Length && !string.IsNullOrEmpty(r.nicks[i]))
                    st.nick = r.nicks[i];

                if (r.teams[i] == 0) reds.Add(st);
                else if (r.teams[i] == 1) blues.Add(st);
            }

            // A record with nobody on one side counts for no one and changes no ELO.
            if (reds.Count == 0 || blues.Count == 0) continue;

            // The second pass updates counters only for players on team 0 or 1, finding them
            // through the same key lookups as the first pass.
            for (int i = 0; i < r.keys.Length; i++)
            {
                if (string.IsNullOrEmpty(r.keys[i])) continue;
                SeasonPlayerStats st;
                if (!seasonMap.TryGetValue(r.keys[i], out st)) continue;
                if (r.teams[i] != 0 && r.teams[i] != 1) continue;

                st.matches++;
                if (i < r.goals.Length) st.goals += r.goals[i];
                if (i < r.assists.Length) st.assists += r.assists[i];
                // The MVP is matched by nick, not by key, against the nick already updated from
                // this record.
                if (!string.IsNullOrEmpty(r.mvpNick) && st.nick == r.mvpNick) st.mvps++;

                // A draw resets the streak just as a loss does, while bestStreak keeps the longest
                // run of wins.
                if (r.redScore == r.blueScore)
                {
                    st.draws++;
                    st.streak = 0;
                }
                else if ((r.teams[i] == 0 && r.redScore > r.blueScore) || (r.teams[i] == 1 && r.blueScore > r.redScore))
                {
                    st.wins++;
                    st.streak++;
                    if (st.streak > st.bestStreak) st.bestStreak = st.streak;
                }
                else
                {
                    st.losses++;
                    st.streak = 0;
                }
            }

            // Side averages are taken before any ELO change from this match is applied, so both
            // sides use pre-match ratings.
            float avgRed = 0f, avgBlue = 0f;
            for (int i = 0; i < reds.Count; i++) avgRed += reds[i].elo;
            for (int i = 0; i < blues.Count; i++) avgBlue += blues[i].elo;
            avgRed /= reds.Count;
            avgBlue /= blues.Count;

            // Logistic expectation for red on a 400-point scale. A red average of 1100 against a
            // blue average of 1000 gives 10^-0.25 ≈ 0.562, so expected ≈ 0.64. A red win then
            // gives each red player K × 0.36, and blue, with expected 0.36 and score 0, loses K ×
            // 0.36 per player.
            float expected = (float)(1.0 / (1.0 + Math.Pow(10.0, (avgBlue - avgRed) / 400f)));
            float score = r.redScore > r.blueScore ? 1f : (r.redScore < r.blueScore ? 0f : 0.5f);
            List<SeasonPlayerStats> redSide = new List<SeasonPlayerStats>(reds);
            List<SeasonPlayerStats> blueSide = new List<SeasonPlayerStats>(blues);
            ApplySeasonEloToSide(redSide, expected, score);
            ApplySeasonEloToSide(blueSide, 1f - expected, 1f - score);
        }

        // Ranking: punkty ligowe -> ELO -> wygrane -> klucz
        for (int i = 0; i < outList.Count - 1; i++)
        {
            // Exchange sort over all pairs: whenever a later entry ranks above the entry at i, the
            // two swap, so position i ends up holding the best of the remaining entries. The
            // ordinal key comparison settles full ties in ascending order, which makes the order
            // deterministic.
            for (int j = i + 1; j < outList.Count; j++)
            {
                SeasonPlayerStats a = outList[i];
                SeasonPlayerStats b = outList[j];

                bool swap = false;
                if (b.LeaguePoints != a.LeaguePoints) swap = b.LeaguePoints > a.LeaguePoints;
                else if (b.elo != a.elo) swap = b.elo > a.elo;
                else if (b.wins != a.wins) swap = b.wins > a.wins;
                else swap = string.Compare(a.key, b.key, StringComparison.Ordinal) > 0;

                if (swap)
                {
                    outList[i] = b;
                    outList[j] = a;
                }
            }
        }

        rankTableCache[ck] = outList;
        return outList;
    }
    public List<SeasonPlayerStats> BuildCurrentSeasonTable(int mode)
    {
        return BuildSeasonTable(CurrentSeasonIndex(), mode);
    }
    /// <summary>
    /// Lists closed months, newest first, with the leader of each month's table for the given mode.
    /// Only one list is cached, and it is reused only while both the mode and rankCacheHistoryCount
    /// match the values it was built with.
    /// </summary>
    public List<SeasonArchiveEntry> BuildSeasonArchive(int mode)
    {
        RankCacheValidate();
        if (rankArchCache != null && rankArchCacheMode == mode && rankArchCacheCount == rankCacheHistoryCount)
            return rankArchCache;
        List<SeasonArchiveEntry> outList = new List<SeasonArchiveEntry>();
        List<int> seasons = SeasonIndicesFromHistory();
        int cur = CurrentSeasonIndex();

        for (int i = 0; i < seasons.Count; i++)
        {
            if (seasons[i] >= cur) continue; // tylko zamkniete
            int matchCount = SeasonMatchCountInMode(seasons[i], mode);
            // Months with no matches in this mode, or whose table comes out empty, get no entry.
            if (matchCount <= 0) continue;
            List<SeasonPlayerStats> table = BuildSeasonTable(seasons[i], mode);
            if (table == null || table.Count == 0) continue;

            SeasonArchiveEntry e = new SeasonArchiveEntry();
            e.seasonIdx = seasons[i];
            e.mode = mode;
            // The champion is simply the first row of the sorted table.
            e.championNick = table[0].nick;
            e.championPoints = table[0].LeaguePoints;
            e.championElo = table[0].elo;
            e.matches = matchCount;
            e.players = table.Count;
            outList.Add(e);
        }

        rankArchCache = outList;
        rankArchCacheMode = mode;
        rankArchCacheCount = rankCacheHistoryCount;
        return outList;
    }
    /// <summary>
    /// Clamps the mode to 1..3, so 0 cannot be chosen here, then leaves any preview and scrolls
    /// both lists back to the top.
    /// </summary>
    public void RankModeSet(int mode)
    {
        if (mode < 1) mode = 1;
        if (mode > 3) mode = 3;
        rankMode = mode;
        SeasonPreviewClear();
        rankTableScroll = Vector2.zero;
        rankArchiveScroll = Vector2.zero;
    }
    public string RankModeTitle
    {
        get { return "RANKING ELO " + SeasonModeLabel(rankMode) + " (offline)"; }
    }
    /// <summary>Kolumny turniejowe i flaga random dorzucane po istniejacych, od indeksu at.</summary>
    private static void ReadTourneyCols(string[] cols, int at, MatchRecord r)
    {
        // Column at is the tournament flag, at+1 the round, at+2 the stage and at+3 the random
        // flag, and a flag is true only for the exact string 1. With at 20, a row needs 24 columns
        // to carry the random flag. A row that is too short leaves the record untouched. Round and
        // stage are read only for tournament rows, and -1 is passed as the fallback for the round.
        if (r == null || cols == null || cols.Length <= at) return;
        r.isTourney = cols[at] == "1";
        int iRand = at + 3;
        if (cols.Length > iRand) r.isRandom = cols[iRand] == "1";
        if (!r.isTourney) return;
        if (cols.Length > at + 1) r.tourneyRound = ParseIntSafe(cols[at + 1], -1);
        if (cols.Length > at + 2) r.tourneyStage = cols[at + 2] ?? string.Empty;
    }

    /// <summary>Wspolny builder rekordu meczu. Serii turniejowej nie aktualizuje.</summary>
    private MatchRecord BuildMatchRecord(Dictionary<string, MatchPlayerAgg> matchMap, string mvpKey, int tourneyMatchIdx, string tourneyStage)
    {
        // Date, time and scores are read from the manager's match state at call time, so the
        // record reflects whatever those fields hold when it is built.
        MatchRecord r = new MatchRecord();
        r.day = day;
        r.month = month;
        r.year = year;
        r.hour = hour;
        r.minute = minutes;
        r.redScore = redScore;
        r.blueScore = blueScore;
        r.roomName = string.IsNullOrEmpty(StaticVariables.connectedServerName)
            ? "Pokój lokalny"
            : StaticVariables.ColorsToHTML(StaticVariables.connectedServerName, true);

        string mvpName = string.Empty;
        MatchPlayerAgg mv;
        // An MVP key that is empty or missing from the map yields an empty MVP nick.
        if (!string.IsNullOrEmpty(mvpKey) && matchMap.TryGetValue(mvpKey, out mv))
            mvpName = mv.nick ?? string.Empty;
        r.mvpNick = mvpName;

        // All arrays are sized by the map count and filled in the dictionary's enumeration order,
        // so one index refers to the same player in every array; BuildSeasonTable reads them
        // through that shared index.
        int count = matchMap.Count;
        r.playerCount = count;
        r.keys = new string[count];
        r.nicks = new string[count];
        r.countries = new string[count];
        r.teams = new int[count];
        r.goals = new int[count];
        r.assists = new int[count];
        r.ownGoals = new int[count];
        r.kicks = new int[count];
        r.accurateKicks = new int[count];
        r.ballSteals = new int[count];
        r.ballLosses = new int[count];
        r.ballReceptions = new int[count];
        r.possession = new float[count];
        r.distance = new float[count];
        r.playTime = new float[count];
        r.ratings = new float[count];

        int idx = 0;
        foreach (KeyValuePair<string, MatchPlayerAgg> kv in matchMap)
        {
            if (idx >= count) break;
            MatchPlayerAgg p = kv.Value;
            r.keys[idx] = kv.Key;
            r.nicks[idx] = p.nick ?? string.Empty;
            r.countries[idx] = p.countryCode ?? string.Empty;
            // mainTeam is stored as its integer value, and the ranking reads 0 as red and 1 as
            // blue.
            r.teams[idx] = (int)p.mainTeam;
            r.goals[idx] = p.goals;
            r.assists[idx] = p.assists;
            r.ownGoals[idx] = p.ownGoals;
            r.kicks[idx] = p.kicks;
            r.accurateKicks[idx] = p.accurateKicks;
            r.ballSteals[idx] = p.ballSteals;
            r.ballLosses[idx] = p.ballLosses;
            r.ballReceptions[idx] = p.ballReceptions;
            r.possession[idx] = p.possessionTime;
            r.distance[idx] = p.distance;
            r.playTime[idx] = p.playTime;
            r.ratings[idx] = p.matchRating;
            idx++;
        }

        // The id joins the record's date and time, the current wall-clock second, the score, the
        // player count, a serial counted per manager instance and realtimeSinceStartup. The serial
        // keeps apart the ids of records built within the same second.
        matchRecordSerial++;
        r.id = r.day.ToString("00") + "-" +
               r.month.ToString("00") + "-" +
               r.year.ToString("00") + "_" +
               r.hour.ToString("00") + ":" +
               r.minute.ToString("00") + ":" +
               System.DateTime.Now.Second.ToString("00") + "_" +
               r.redScore + "-" + r.blueScore + "_" + count + "p_" +
               matchRecordSerial.ToString() + "_" +
               Time.realtimeSinceStartup.ToString("0.000");

        // Tournament data is attached only when the index falls inside tourneyMatches; otherwise
        // the round is -1 and the stage is empty.
        bool isTou = tourneyMatchIdx >= 0 && tourneyMatches != null && tourneyMatchIdx < tourneyMatches.Count;
        r.isTourney = isTou;
        r.tourneyRound = isTou ? tourneyMatches[tourneyMatchIdx].round : -1;
        r.tourneyStage = isTou ? (tourneyStage ?? string.Empty) : string.Empty;
        // A record counts as random if random mode was switched on less than 3600 seconds ago, a
        // random match is pending, or the armed deadline still lies ahead.
        bool inLaneRandomActive=randomModeActive && (Time.realtimeSinceStartup-randomModeSince)<3600f;
        bool inLaneRandomArmed=randomArmedUntil>Time.realtimeSinceStartup;
        r.isRandom = (inLaneRandomActive||randomPendingMatch) || inLaneRandomArmed;
        // Marking a record consumes the pending and armed flags, so only one record takes them; a
        // network client also switches random mode off, while otherwise it stays on until the hour
        // runs out.
        if(r.isRandom){randomPendingMatch=false;randomArmedUntil=0f;if(Network.isClient)randomModeActive=false;}

        return r;
    }

    /// <summary>
    /// Recomputes the local player's tournament counters from scratch: they are zeroed and every
    /// tournament record that contains myKey is applied again through ApplyTourneyAggTo, so
    /// repeated calls never double count. Nothing changes if the key is empty or no career entry
    /// has it.
    /// </summary>
    private void RebuildLocalTourneyAggFromHistory(string myKey)
    {
        if (careerStatsList == null || matchHistory == null || string.IsNullOrEmpty(myKey)) return;
        RoomPlayerStats me = null;
        for (int i = 0; i < careerStatsList.Count; i++)
        {
            RoomPlayerStats p = careerStatsList[i];
            if (p != null && p.key == myKey) { me = p; break; }
        }
        if (me == null) return;
        me.tourneyMatches = 0;
        me.tourneyWins = 0;
        me.tourneyFinals = 0;
        me.tourneyFinalsWon = 0;
        me.tourneySemis = 0;
        me.tourneyThirds = 0;
        for (int i = 0; i < matchHistory.Count; i++)
        {
            MatchRecord r = matchHistory[i];
            if (r == null || !r.isTourney) continue;
            int idx = r.IndexOfPlayer(myKey);
            if (idx >= 0) ApplyTourneyAggTo(me, r, idx);
        }
    }
}
