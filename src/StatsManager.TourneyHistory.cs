/*
 * Keeps the tournament history that the statistics screen shows. ReadTourneyHistoryFromPlain
 * parses tab-separated text into tourneyHistory, and BuildTourneyHistoryExport writes the list
 * back in the row layout the parser expects: each tournament row is followed by its match rows and
 * placement rows. DrawTourneyHistoryView renders the list on every GUI pass, filtered by the day
 * held in tourneyHistSelDay, tourneyHistSelMonth and tourneyHistSelYear. During a live tournament,
 * TourneyEnsureThirdPlaceMatch adds a third-place match to tourneyMatches once the semifinals are
 * decided. BuildTourneyPlacements later reads tourneyMatches and tourneyTeams to fill an entry's
 * placements and podium names, with result codes 4 champion, 3 runner-up, 2 third, 1 knocked out
 * after playing and 0 not played.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public partial class StatsManager : MonoBehaviour
{
    /// <summary>
    /// Rebuilds tourneyHistory from three row kinds, chosen by the first tab field: T for a
    /// tournament, TM for one of its matches and TP for one participant's placement. Null or empty
    /// text returns before the list is touched, so the current history stays.
    /// </summary>
    void ReadTourneyHistoryFromPlain(string plain)
    {
        if (string.IsNullOrEmpty(plain)) return;
        // The list is cleared before the header is checked, so non-empty text without the header
        // leaves the history empty and leaves tourneyHistoryCounter as it was.
        if (tourneyHistory == null) tourneyHistory = new List<TourneyHistoryEntry>();
        else tourneyHistory.Clear();
        if (plain.IndexOf("#HG2_TOURNEYS_V1", StringComparison.Ordinal) < 0) return;
        // Maps each tournament id to its entry so that TM and TP rows can attach to it. A TM or TP
        // row that comes before its T row, or that names an unknown id, is dropped.
        Dictionary<string, TourneyHistoryEntry> byId = new Dictionary<string, TourneyHistoryEntry>();
        // Splitting on both CR and LF with empty entries removed accepts Windows and Unix line
        // ends, because a CRLF pair only leaves an empty piece, which is discarded.
        string[] lines = plain.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i];
            if (string.IsNullOrEmpty(line)) continue;
            string[] p = line.Split('\t');
            if (p.Length == 0) continue;
            // A T row needs at least 13 fields. Extra fields are ignored and shorter rows are
            // skipped. Fields 2 to 8 hold day, month, year, hour, minute, team size and total
            // rounds, and fields 9 to 12 hold the podium names and the room.
            if (p[0] == "T" && p.Length >= 13)
            {
                TourneyHistoryEntry e = new TourneyHistoryEntry();
                e.id = p[1];
                e.day = ParseIntSafe(p[2], 1);
                e.month = ParseIntSafe(p[3], 1);
                e.year = ParseIntSafe(p[4], 0);
                e.hour = ParseIntSafe(p[5], 0);
                e.minute = ParseIntSafe(p[6], 0);
                e.teamSize = ParseIntSafe(p[7], 1);
                e.totalRounds = ParseIntSafe(p[8], 1);
                e.championName = p[9];
                e.runnerUpName = p[10];
                e.thirdPlaceName = p[11];
                e.roomName = p[12];
                tourneyHistory.Add(e);
                // Every T row is added to the history, but only the first row with a given
                // non-empty id is indexed. Child rows of a repeated id therefore all go to the
                // earliest entry, and an entry with an empty id never gets matches or placements.
                if (!string.IsNullOrEmpty(e.id) && !byId.ContainsKey(e.id)) byId[e.id] = e;
            }
            else if (p[0] == "TM" && p.Length >= 10)
            {
                TourneyHistoryEntry e;
                if (byId.TryGetValue(p[1], out e))
                {
                    TourneyHistoryMatch m = new TourneyHistoryMatch();
                    m.round = ParseIntSafe(p[2], 0);
                    m.teamAName = p[3];
                    m.teamBName = p[4];
                    // Scores use -1 as the second argument, and the view treats any negative score
                    // as no recorded score, showing walkover or a dash instead.
                    m.scoreA = ParseIntSafe(p[5], -1);
                    m.scoreB = ParseIntSafe(p[6], -1);
                    m.winnerName = p[7];
                    // Each flag is true only for the exact text 1, so any other text, including 0,
                    // reads as false.
                    m.isWalkover = p[8] == "1";
                    m.isThirdPlace = p[9] == "1";
                    e.matches.Add(m);
                }
            }
            else if (p[0] == "TP" && p.Length >= 6)
            {
                TourneyHistoryEntry e;
                if (byId.TryGetValue(p[1], out e))
                {
                    TourneyPlacement pl = new TourneyPlacement();
                    pl.nick = p[2];
                    pl.teamName = p[3];
                    pl.result = ParseIntSafe(p[4], 0);
                    pl.roundOut = ParseIntSafe(p[5], -1);
                    // The stage name is an optional seventh field, so six-field TP rows still
                    // load, just without a stage name.
                    if (p.Length >= 7) pl.stageName = p[6];
                    e.placements.Add(pl);
                }
            }
        }
        // The counter includes T rows whose id was repeated or empty, because all of them were
        // added.
        tourneyHistoryCounter = tourneyHistory.Count;
    }

    // Ile tytułów turniejowych ma gracz (wszyscy mistrzowie we wpisach pasujący do nicka)
    int TourneyTitlesForNick(string nick)
    {
        if (tourneyHistory == null || tourneyHistory.Count == 0) return 0;
        // A champion counts when its ViewNick text contains the player's ViewNick text, using
        // ordinal comparison. The empty check is needed because IndexOf with an empty string
        // returns 0, which would count every title.
        string vn = ViewNick(nick);
        if (string.IsNullOrEmpty(vn)) return 0;
        int count = 0;
        for (int i = 0; i < tourneyHistory.Count; i++)
        {
            TourneyHistoryEntry e = tourneyHistory[i];
            if (e == null || string.IsNullOrEmpty(e.championName)) continue;
            if (ViewNick(e.championName).IndexOf(vn, StringComparison.Ordinal) >= 0) count++;
        }
        return count;
    }

    /// <summary>
    /// Writes the layout that ReadTourneyHistoryFromPlain parses: a header line, then each entry's
    /// T row directly followed by its TM and TP rows, so every child row comes after the parent it
    /// names. Numbers use the invariant culture so they read back the same under any system locale.
    /// A null or empty history gives an empty string.
    /// </summary>
    string BuildTourneyHistoryExport()
    {
        if (tourneyHistory == null || tourneyHistory.Count == 0) return "";
        StringBuilder sb = new StringBuilder();
        // The reader only searches for the header text anywhere in the input and never reads back
        // the count after the tab.
        sb.Append("#HG2_TOURNEYS_V1\t").Append(tourneyHistory.Count.ToString(CultureInfo.InvariantCulture)).AppendLine();
        CultureInfo ic = CultureInfo.InvariantCulture;
        for (int i = 0; i < tourneyHistory.Count; i++)
        {
            TourneyHistoryEntry e = tourneyHistory[i];
            if (e == null) continue;
            // Every text field goes through SanitizeMatchField, while numbers are written
            // directly. Fields are tab-joined in the positions the reader indexes: id in field 1
            // and names in fields 9 to 12.
            sb.Append("T\t").Append(SanitizeMatchField(e.id)).Append('\t');
            sb.Append(e.day.ToString(ic)).Append('\t').Append(e.month.ToString(ic)).Append('\t').Append(e.year.ToString(ic)).Append('\t');
            sb.Append(e.hour.ToString(ic)).Append('\t').Append(e.minute.ToString(ic)).Append('\t');
            sb.Append(e.teamSize.ToString(ic)).Append('\t').Append(e.totalRounds.ToString(ic)).Append('\t');
            sb.Append(SanitizeMatchField(e.championName)).Append('\t');
            sb.Append(SanitizeMatchField(e.runnerUpName)).Append('\t');
            sb.Append(SanitizeMatchField(e.thirdPlaceName)).Append('\t');
            sb.Append(SanitizeMatchField(e.roomName)).AppendLine();
            if (e.matches != null)
            {
                for (int m = 0; m < e.matches.Count; m++)
                {
                    TourneyHistoryMatch mm = e.matches[m];
                    if (mm == null) continue;
                    sb.Append("TM\t").Append(SanitizeMatchField(e.id)).Append('\t');
                    sb.Append(mm.round.ToString(ic)).Append('\t');
                    sb.Append(SanitizeMatchField(mm.teamAName)).Append('\t');
                    sb.Append(SanitizeMatchField(mm.teamBName)).Append('\t');
                    // A score of -1 is written as -1 and read back unchanged, so the no-score
                    // marker survives a round trip.
                    sb.Append(mm.scoreA.ToString(ic)).Append('\t').Append(mm.scoreB.ToString(ic)).Append('\t');
                    sb.Append(SanitizeMatchField(mm.winnerName)).Append('\t');
                    sb.Append(mm.isWalkover ? "1" : "0").Append('\t');
                    sb.Append(mm.isThirdPlace ? "1" : "0").AppendLine();
                }
                if (e.placements != null)
                {
                    for (int pp = 0; pp < e.placements.Count; pp++)
                    {
                        TourneyPlacement pl = e.placements[pp];
                        if (pl == null) continue;
                        sb.Append("TP\t").Append(SanitizeMatchField(e.id)).Append('\t');
                        sb.Append(SanitizeMatchField(pl.nick)).Append('\t');
                        sb.Append(SanitizeMatchField(pl.teamName)).Append('\t');
                        sb.Append(pl.result.ToString(ic)).Append('\t');
                        sb.Append(pl.roundOut.ToString(ic)).Append('\t');
                        // The stage name is always written as the seventh field, which the reader
                        // treats as optional.
                        sb.Append(SanitizeMatchField(pl.stageName)).AppendLine();
                    }
                }
            }
        }
        return sb.ToString();
    }

    // ---------- Widok: historia turniejów ----------
    void DrawTourneyHistoryView(float availHeight)
    {
        // This runs on every IMGUI pass, so the host request and the date check below also run
        // each time the tab is drawn.
        if (tourneyHistory == null) tourneyHistory = new List<TourneyHistoryEntry>();
        // Klient: zawsze dociągamy z hosta.
        RequestTourneyHistoryFromHost();
        int fixedCount = FixFutureTourneyDates();
        if (fixedCount > 0)
        {
            // A positive count triggers one save and a toast. forceHistorySave is raised only for
            // that save and restored in finally, so an exception in SaveCareerStats still leaves
            // the flag as it was.
            bool oldF = forceHistorySave;
            forceHistorySave = true;
            try { SaveCareerStats(); }
            finally { forceHistorySave = oldF; }
            ShowStatsToast(string.Format("✓ Poprawiono datę {0} turniej(ów) na dzisiejszą (zegar komputera).", fixedCount), 3.5f);
        }
        if (tourneyHistory.Count > 0)
        {
            // Debug line that totals entries, placements and matches across the whole history.
            // Null entries and null lists count as zero.
            int totPl = 0;
            int totMt = 0;
            for (int di = 0; di < tourneyHistory.Count; di++)
                if (tourneyHistory[di] != null)
                {
                    totPl += tourneyHistory[di].placements != null ? tourneyHistory[di].placements.Count : 0;
                    totMt += tourneyHistory[di].matches != null ? tourneyHistory[di].matches.Count : 0;
                }
            GUILayout.Label("<color=#475569>DBG wpisów: " + tourneyHistory.Count + " · miejsc: " + totPl + " · meczów: " + totMt + " · " + (Network.isServer ? "HOST" : "KLIENT") + "</color>", rmSmallCenterStyle, GUILayout.Height(16f));
        }
        // With no entries the view shows guidance text and returns before the header, the calendar
        // bar and the list. The BeginVertical/EndVertical pair is closed inside this branch.
        if (tourneyHistory.Count == 0)
        {
            GUILayout.BeginVertical(rmCardBoxStyle, GUILayout.Height(90f));
            GUILayout.Label("<color=#94A3B8><b>Brak rozegranych turniejów.</b></color>", rmCellLeftStyle, GUILayout.Height(24f));
            if (Network.isClient)
                GUILayout.Label("<color=#64748B>Klient pobiera historię od hosta — ta zakładka wysyła prośbę (<b>__SYNC_TOURNEYS__</b>).\nPoczekaj chwilę albo kliknij <b>Odśwież</b>. Po odebraniu wpis zapisze się w TourneyStats.dat.</color>", rmCellLeftStyle, GUILayout.Height(52f));
            else
                GUILayout.Label("<color=#64748B>Zagraj turniej (Host: <b>!turniej 1v1</b> → gracze <b>!join</b> → <b>!turniej start</b>).\nPo ogłoszeniu mistrza turniej trafi tutaj automatycznie.</color>", rmCellLeftStyle, GUILayout.Height(52f));
            GUILayout.EndVertical();
            return;
        }

        GUILayout.BeginHorizontal(rmCardBoxStyle, GUILayout.Height(30f));
        int titled = 0;
        // Titles count every entry with a champion name across the whole history, whatever the day
        // filter. The number in brackets is only the selected day's count.
        for (int ti = 0; ti < tourneyHistory.Count; ti++)
            if (tourneyHistory[ti] != null && !string.IsNullOrEmpty(tourneyHistory[ti].championName)) titled++;
        int nDayTourneys = CountTourneysForSelectedDay();
        if (tourneyHistSelDay > 0)
            GUILayout.Label("<color=#FDE047><b>HISTORIA TURNIEJÓW</b></color>   <color=#94A3B8>Turnieje:</color> <b>" + tourneyHistory.Count + "</b>   <color=#94A3B8>Rozdane tytuły:</color> <b>" + titled + "</b>   <color=#38BDF8>Dzień: <b>" + tourneyHistSelDay.ToString("00") + "." + tourneyHistSelMonth.ToString("00") + "." + tourneyHistSelYear + "</b> (" + nDayTourneys + ")</color>", rmCellLeftStyle, GUILayout.Height(22f));
        else
            GUILayout.Label("<color=#FDE047><b>HISTORIA TURNIEJÓW</b></color>   <color=#94A3B8>Turnieje:</color> <b>" + tourneyHistory.Count + "</b>   <color=#94A3B8>Rozdane tytuły:</color> <b>" + titled + "</b>   <color=#64748B>dziś: " + NowLocal().ToString("dd.MM.yyyy HH:mm") + "</color>", rmCellLeftStyle, GUILayout.Height(22f));
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("Odśwież", stBtnSecondary, GUILayout.Width(66f), GUILayout.Height(22f)))
        {
            // tourneyPullAt is changed before RequestTourneyHistoryFromHost is called, so that
            // call already sees the new value.
            tourneyPullAt = -10f;
            RequestTourneyHistoryFromHost();
            LoadCareerStats();
            ShowStatsToast("✓ Odświeżono historię turniejów", 1.8f);
        }
        GUILayout.EndHorizontal();

        GUILayout.Space(2f);
        DrawTourneyCalendarBar();
        GUILayout.Space(3f);

        // The list gets the height left after the header and calendar bar, but never less than 80.
        // For example, availHeight 120 gives 54, which is raised to 80.
        float listH = availHeight - 66f;
        if (listH < 80f) listH = 80f;
        tourneyHistoryScroll = GUILayout.BeginScrollView(tourneyHistoryScroll, false, true, GUILayout.Height(listH));
        // Walks from the last index down so that the most recently added entries appear at the
        // top. Entries outside the selected day are skipped without shifting any index.
        for (int i = tourneyHistory.Count - 1; i >= 0; i--)
        {
            TourneyHistoryEntry e = tourneyHistory[i];
            if (e == null) continue;
            if (!TourneyDayMatches(e)) continue;
            // tourneyHistorySelected holds an index into the full list, so it stays valid while
            // the filter hides other entries. Clicking the open entry sets it to -1 and collapses
            // it, and clicking another entry opens that one instead.
            bool sel = (tourneyHistorySelected == i);
            string wStr = string.Format("{0:00}.{1:00}.{2:0000} {3:00}:{4:00}", e.day, e.month, e.year, e.hour, e.minute);
            string champ = string.IsNullOrEmpty(e.championName) ? "<color=#64748B>—</color>" : "<color=#FDE047><b>" + CleanNickHtml(e.championName) + "</b></color>";
            if (GUILayout.Button(string.Format("<color=#38BDF8><b>{0}</b></color>   <color=#94A3B8>{1}</color>   <color=#94A3B8>•</color>  🏆 {2}", wStr, e.FormatTag, champ), sel ? stBtnPrimary : stBtnSecondary, GUILayout.Height(26f)))
                tourneyHistorySelected = sel ? -1 : i;
            if (sel)
            {
                GUILayout.BeginVertical(rmCardBoxStyle, GUILayout.Height(20f));
                if (!string.IsNullOrEmpty(e.championName))
                    GUILayout.Label("<color=#94A3B8>🥇 1. miejsce:</color> <b><color=#FDE047>" + CleanNickHtml(e.championName) + "</color></b>", rmCellLeftStyle, GUILayout.Height(18f));
                if (!string.IsNullOrEmpty(e.runnerUpName))
                    GUILayout.Label("<color=#94A3B8>🥈 2. miejsce:</color> <b><color=#E2E8F0>" + CleanNickHtml(e.runnerUpName) + "</color></b>", rmCellLeftStyle, GUILayout.Height(18f));
                if (!string.IsNullOrEmpty(e.thirdPlaceName))
                    GUILayout.Label("<color=#94A3B8>🥉 3. miejsce:</color> <b><color=#FB923C>" + CleanNickHtml(e.thirdPlaceName) + "</color></b>", rmCellLeftStyle, GUILayout.Height(18f));
                if (!string.IsNullOrEmpty(e.roomName))
                    GUILayout.Label("<color=#64748B>Pokój: " + e.roomName + "</color>", rmCellLeftStyle, GUILayout.Height(18f));
                if (e.placements != null && e.placements.Count > 0)
                {
                    GUILayout.Label("<color=#94A3B8><b>Miejsca uczestników:</b></color>", rmCellLeftStyle, GUILayout.Height(18f));
                    // Sorts a copy so the stored placement order, which PlacementNick depends on,
                    // stays as it is. The swap loop orders by result, highest first, and moves
                    // null entries to the end. For example, results 1, 4, 0, 3 become 4, 3, 1, 0.
                    List<TourneyPlacement> sorted = new List<TourneyPlacement>(e.placements);
                    // najlepsze miejsca NAJPIERW
                    for (int a = 0; a < sorted.Count - 1; a++)
                        for (int b = a + 1; b < sorted.Count; b++)
                            if (sorted[b] != null && (sorted[a] == null || sorted[b].result > sorted[a].result))
                            {
                                TourneyPlacement tmp = sorted[a]; sorted[a] = sorted[b]; sorted[b] = tmp;
                            }
                    for (int pi = 0; pi < sorted.Count; pi++)
                    {
                        TourneyPlacement pl = sorted[pi];
                        if (pl == null) continue;
                        string rc = pl.ResultColor;
                        string medal = pl.MedalIcon;
                        // Rows without a medal get three spaces so their nicks sit roughly in line
                        // with medal rows.
                        string medPad = string.IsNullOrEmpty(medal) ? "   " : (medal + " ");
                        GUILayout.Label(string.Format("   {0}<color={1}><b>{2}</b></color>   <color=#64748B>—</color> <color={1}><b>{3}</b></color>", medPad, rc, CleanNickHtml(pl.nick), pl.ResultLabel), rmCellLeftStyle, GUILayout.Height(17f));
                    }
                    GUILayout.Space(2f);
                }
                DrawTourneyEntryTable(e);
                if (e.matches != null && e.matches.Count > 0)
                {
                    for (int m = 0; m < e.matches.Count; m++)
                    {
                        TourneyHistoryMatch mm = e.matches[m];
                        if (mm == null) continue;
                        string roundLabel;
                        // Rounds are counted from 0: with totalRounds 3, round 2 is the final,
                        // round 1 the semifinal and round 0 shows as Runda 1. The third-place flag
                        // is checked first because TourneyEnsureThirdPlaceMatch gives that match
                        // the round after the semifinal, which would otherwise be labelled as the
                        // final.
                        if (mm.isThirdPlace) roundLabel = "<color=#FB923C><b>O 3. MIEJSCE</b></color>";
                        else if (mm.round == e.totalRounds - 1) roundLabel = "<color=#FBBF24><b>FINAŁ</b></color>";
                        else if (mm.round == e.totalRounds - 2) roundLabel = "<color=#94A3B8><b>PÓŁFINAŁ</b></color>";
                        else roundLabel = "<color=#94A3B8>Runda " + (mm.round + 1) + "</color>";
                        string scorePart;
                        // A score shows only when both sides are zero or more. A -1 on either side
                        // means no score, shown as walkover when flagged, otherwise as a dash.
                        if (mm.scoreA >= 0 && mm.scoreB >= 0)
                            scorePart = "<b><color=#F87171>" + mm.scoreA + "</color>:<color=#60A5FA>" + mm.scoreB + "</color></b>";
                        else
                            scorePart = mm.isWalkover ? "<color=#64748B>walkower</color>" : "<color=#64748B>—</color>";
                        GUILayout.Label(string.Format("   {0}   {1}  {2}  {3}   <color=#34D399>→ {4}</color>", roundLabel, string.IsNullOrEmpty(mm.teamAName) ? "-" : mm.teamAName, scorePart, string.IsNullOrEmpty(mm.teamBName) ? "-" : mm.teamBName, string.IsNullOrEmpty(mm.winnerName) ? "—" : mm.winnerName), rmCellLeftStyle, GUILayout.Height(17f));
                    }
                }
                GUILayout.EndVertical();
                GUILayout.Space(2f);
            }
        }
        GUILayout.EndScrollView();
    }

    // Po meczach półfinałowych przegrani grają dodatkowy mecz o 3. miejsce.
    void TourneyEnsureThirdPlaceMatch(int semiRound)
    {
        // Does nothing with fewer than two rounds, and returns if a third-place match already
        // exists, so repeated calls add at most one.
        if (tourneyMatches == null || tourneyTotalRounds < 2) return;
        for (int i = 0; i < tourneyMatches.Count; i++)
            if (tourneyMatches[i].isThirdPlace) return;
        // Kwalifikanci = PRZEGRANI wszystkich meczów z rundy półfinałowej.
        List<int> qualifiers = new List<int>();
        for (int i = 0; i < tourneyMatches.Count; i++)
        {
            TourneyMatch m = tourneyMatches[i];
            // Only finished semifinal matches with two real teams and a decided winner count,
            // since an id of 0 or below means no team. The loser is whichever side did not win,
            // and a loser already in the list is not added twice.
            if (m.round == semiRound && !m.isThirdPlace && m.finished && m.teamAId > 0 && m.teamBId > 0 && m.winnerTeamId > 0)
            {
                int loser = m.winnerTeamId == m.teamAId ? m.teamBId : m.teamAId;
                if (loser > 0 && !qualifiers.Contains(loser)) qualifiers.Add(loser);
            }
        }
        // Needs two losers. If more than two qualify, only the first two in tourneyMatches order
        // play each other.
        if (qualifiers.Count < 2) return;
        TourneyMatch t = new TourneyMatch();
        // The id equals the match's index in tourneyMatches. The score and winner values of -1
        // mark the match as unplayed until a result is recorded.
        t.id = tourneyMatches.Count;
        t.round = semiRound + 1;
        t.slot = 9000;
        t.teamAId = qualifiers[0];
        t.teamBId = qualifiers[1];
        t.scoreA = -1; t.scoreB = -1;
        t.winnerTeamId = -1;
        t.finished = false; t.isWalkover = false; t.isThirdPlace = true;
        tourneyMatches.Add(t);
        SendChatSystemLine("^4[TURNIEJ] ^0Mecz o ^3 3. miejsce^0: " + TourneyGetTeamDisplayChat(t.teamAId, "^1") + " ^0vs " + TourneyGetTeamDisplayChat(t.teamBId, "^3") + "^0!");
    }

    // Buduje tabelę miejsc KAŻDEGO uczestnika turnieju (nie tylko podium).
    void BuildTourneyPlacements(TourneyHistoryEntry e)
    {
        // Reads the podium from the bracket. The finished regular match in round
        // tourneyTotalRounds - 1 gives the champion (its winner) and the runner-up (the other
        // side), and the finished third-place match gives third. If several matches qualify, the
        // last one in tourneyMatches decides.
        if (e == null || tourneyTeams == null) return;
        int champTeamId = -1, runnerTeamId = -1, thirdTeamId = -1;
        for (int i = 0; i < tourneyMatches.Count; i++)
        {
            TourneyMatch m = tourneyMatches[i];
            if (m == null || m.winnerTeamId <= 0 || !m.finished) continue;
            if (m.isThirdPlace) thirdTeamId = m.winnerTeamId;
            else if (m.round == tourneyTotalRounds - 1)
            {
                champTeamId = m.winnerTeamId;
                runnerTeamId = (m.winnerTeamId == m.teamAId) ? m.teamBId : m.teamAId;
            }
        }
        // When no final has a winner, the champion team is found by comparing each team's plain
        // name with tourneyChampionName stripped of colours. The runner-up then stays unset.
        if (champTeamId <= 0 && !string.IsNullOrEmpty(tourneyChampionName)) // fallback: nazwa mistrza
            for (int i = 0; i < tourneyTeams.Count; i++)
            {
                TourneyTeam t = tourneyTeams[i];
                if (t != null && TourneyTeamPlain(t.id) == StripColors(tourneyChampionName)) { champTeamId = t.id; break; }
            }
        for (int i = 0; i < tourneyTeams.Count; i++)
        {
            TourneyTeam t = tourneyTeams[i];
            if (t == null || t.memberNicks == null || t.memberNicks.Count == 0) continue;
            TourneyPlacement pl = new TourneyPlacement();
            pl.teamId = t.id;
            pl.teamName = TourneyTeamPlain(t.id);
            pl.nick = t.memberNicks[0] ?? "";
            // Podium teams get codes 4, 3 and 2 and keep the default roundOut and stageName.
            if (t.id == champTeamId) { pl.result = 4; }
            else if (t.id == runnerTeamId) { pl.result = 3; }
            else if (t.id == thirdTeamId) { pl.result = 2; }
            else
            {
                // najdalsza runda, w której drużyna przegrała
                int lastRound = -1;
                // For other teams, lastRound is the highest round of a finished regular match they
                // lost, and played becomes true for any finished regular match they took part in.
                // A team that won round 0 and lost round 1 gets result 1, roundOut 1 and the name
                // of round 1. A team with no finished match gets result 0, roundOut -1 and the
                // name of round 0.
                bool played = false;
                for (int r = 0; r < tourneyMatches.Count; r++)
                {
                    TourneyMatch m = tourneyMatches[r];
                    if (m == null || m.isThirdPlace || !m.finished) continue;
                    if (m.teamAId != t.id && m.teamBId != t.id) continue;
                    played = true;
                    if (m.winnerTeamId > 0 && m.winnerTeamId != t.id && m.round > lastRound) lastRound = m.round;
                }
                pl.result = played ? 1 : 0;
                pl.roundOut = lastRound;
                pl.stageName = TourneyGetRoundName(lastRound < 0 ? 0 : lastRound);
            }
            // każdy grający członek drużyny dostaje własny wpis
            for (int mi = 0; mi < t.memberNicks.Count; mi++)
            {
                string nick = t.memberNicks[mi];
                // pl is only a template and is never added itself. Each member gets a copy, except
                // members with an empty nick or those TourneyNickPlayed rejects, so a team can end
                // up with no placement rows.
                if (string.IsNullOrEmpty(nick) || !TourneyNickPlayed(nick)) continue;
                TourneyPlacement pm = new TourneyPlacement();
                pm.teamId = pl.teamId; pm.teamName = pl.teamName; pm.nick = nick;
                pm.result = pl.result; pm.roundOut = pl.roundOut; pm.stageName = pl.stageName;
                e.placements.Add(pm);
            }
        }
        // Podium names are filled only where the entry has none yet, each from the first placement
        // with result 4, 3 or 2. For a team with several members, that is the first playing member
        // listed.
        if (string.IsNullOrEmpty(e.championName)) e.championName = PlacementNick(e, 4);
        if (string.IsNullOrEmpty(e.runnerUpName)) e.runnerUpName = PlacementNick(e, 3);
        if (string.IsNullOrEmpty(e.thirdPlaceName)) e.thirdPlaceName = PlacementNick(e, 2);
    }

    /// <summary>
    /// Returns the nick of the first placement with the given result code, or an empty string when
    /// no placement has that code or the entry has no placement list.
    /// </summary>
    string PlacementNick(TourneyHistoryEntry e, int result)
    {
        if (e == null || e.placements == null) return "";
        for (int i = 0; i < e.placements.Count; i++)
            if (e.placements[i] != null && e.placements[i].result == result) return e.placements[i].nick;
        return "";
    }

    // Wszystkie miejsca danego gracza w historii (od najnowszych).
    List<string> TourneyPlacementLabelsForNick(string nick)
    {
        List<string> labs = new List<string>();
        if (tourneyHistory == null) return labs;
        string vn = ViewNick(nick);
        // The empty check matters because IndexOf with an empty string returns 0, which would
        // match every placement.
        if (string.IsNullOrEmpty(vn)) return labs;
        for (int e = tourneyHistory.Count - 1; e >= 0; e--)
        {
            TourneyHistoryEntry he = tourneyHistory[e];
            if (he == null || he.placements == null) continue;
            for (int i = 0; i < he.placements.Count; i++)
            {
                TourneyPlacement pl = he.placements[i];
                if (pl == null) continue;
                // Adds at most one label per tournament, because break stops the scan of that
                // entry at the first matching placement. A label is day and month followed by the
                // placement's ResultLabel, with no year.
                if (ViewNick(pl.nick).IndexOf(vn, StringComparison.Ordinal) >= 0)
                {
                    labs.Add(string.Format("{0:00}.{1:00} {2}", he.day, he.month, pl.ResultLabel));
                    break;
                }
            }
        }
        return labs;
    }

    // ---------- V.2026: filtr KALENDARZA w historii/tabelach ----------
    // Dzień 0 = bez filtra; inaczej wybrana data.
    bool TourneyDayMatches(TourneyHistoryEntry e)
    {
        // Null entries pass the filter, and the draw loop skips them on its own.
        if (e == null || tourneyHistSelDay <= 0) return true;
        return e.day == tourneyHistSelDay && e.month == tourneyHistSelMonth && e.year == tourneyHistSelYear;
    }

    // Ile turniejów pasuje do wybranego dnia.
    int CountTourneysForSelectedDay()
    {
        // Without a day filter the count is the whole history, or 0 when the list is null.
        if (tourneyHistSelDay <= 0 || tourneyHistory == null) return tourneyHistory == null ? 0 : tourneyHistory.Count;
        int c = 0;
        for (int i = 0; i < tourneyHistory.Count; i++)
            if (TourneyDayMatches(tourneyHistory[i])) c++;
        return c;
    }
}
