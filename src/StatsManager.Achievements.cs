/*
 * Keeps per-player tournament counters, the match history used for rankings, the match-prediction
 * leaderboard and the achievement list consistent with one another. When a tournament match ends,
 * the caller finds the active bracket match that the played lineup fits. The caller then credits
 * the newest history record to every career entry that appears in it. Both resets rebuild derived
 * state, clear the rank cache and save with forceHistorySave raised. Achievements are recomputed
 * from matchHistory plus ffCommandCount and cached until either count changes. The leaderboard and
 * achievement state round-trip through tab-separated text whose marker lines both the writer and
 * the reader recognise.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

public partial class StatsManager : MonoBehaviour
{
    void ApplyTourneyAggToHistoryTail(Dictionary<string, MatchPlayerAgg> matchMap)
    {
        // Only the newest record is credited, so this must run right after the finished match is
        // appended to matchHistory and before anything else is added.
        if (matchHistory == null || matchHistory.Count == 0 || matchMap == null) return;
        MatchRecord tail = matchHistory[matchHistory.Count - 1];
        if (tail == null || !tail.isTourney) return;
        if (careerStatsList == null) return;
        for (int i = 0; i < careerStatsList.Count; i++)
        {
            RoomPlayerStats p = careerStatsList[i];
            if (p == null || string.IsNullOrEmpty(p.key)) continue;
            // Career entries are matched to the record by key; a player who is absent from the
            // record keeps their counters unchanged.
            int idx = tail.IndexOfPlayer(p.key);
            if (idx < 0) continue;
            ApplyTourneyAggTo(p, tail, idx);
        }
    }

    void ApplyTourneyAggTo(RoomPlayerStats p, MatchRecord rec, int idx)
    {
        if (p == null || rec == null || !rec.isTourney || idx < 0) return;
        // A missing teams array, or one too short for idx, yields side 2, which the next check
        // rejects, so such players get no tournament credit at all.
        int side = (rec.teams != null && idx < rec.teams.Length) ? rec.teams[idx] : 2;
        if (side != 0 && side != 1) return;
        p.tourneyMatches++;
        // A draw never counts as a win for either side: for example, 2:2 leaves won false even
        // though the match still counts in tourneyMatches.
        bool won = (rec.redScore != rec.blueScore) &&
                   ((side == 0) ? rec.redScore > rec.blueScore : rec.blueScore > rec.redScore);
        if (won) p.tourneyWins++;
        // These literals must match the labels that ResolveTourneyStageForRecord and
        // TourneyGetRoundName produce, or the stage counters silently stay at zero; a null stage
        // counts only as a match and possibly a win.
        string stage = rec.tourneyStage ?? string.Empty;
        if (stage == "FINAŁ")
        {
            p.tourneyFinals++;
            if (won) p.tourneyFinalsWon++;
        }
        else if (stage == "PÓŁFINAŁ") p.tourneySemis++;
        else if (stage == "O 3. MIEJSCE") p.tourneyThirds++;
    }

    int ResolveFinishedTourneyMatch(Dictionary<string, MatchPlayerAgg> matchMap)
    {
        // The active match is only resolved while tourneyState is 2; any other state returns -1,
        // meaning "no tournament match finished".
        if (tourneyState != 2) return -1;
        if (tourneyMatches == null || tourneyActiveMatchIdx < 0 ||
            tourneyActiveMatchIdx >= tourneyMatches.Count) return -1;
        TourneyMatch m = tourneyMatches[tourneyActiveMatchIdx];
        if (m == null || m.finished) return -1;
        if (m.teamAId <= 0 || m.teamBId <= 0) return -1;
        if (matchMap == null || matchMap.Count == 0) return -1;

        // Coverage check: at least half of both teams' listed members must appear in matchMap.
        // With 4 members expected, 2 present passes (2*2 is not below 4) while 1 present fails.
        int expected = 0, present = 0;
        TourneyCountCoverage(m.teamAId, matchMap, ref expected, ref present);
        TourneyCountCoverage(m.teamBId, matchMap, ref expected, ref present);
        // If neither team can be found or both have empty member lists, expected stays 0 and the
        // match is not resolved, which also avoids treating an empty lineup as full coverage.
        if (expected == 0) return -1;
        if (present * 2 < expected) return -1;

        // Even with enough coverage, any team player from outside both teams makes the lineup not
        // this bracket match, so a casual game is never recorded as a tournament result.
        if (TourneyHasForeignPlayer(m, matchMap)) return -1;
        // The returned index is what the caller passes on to ResolveTourneyStageForRecord and uses
        // to mark the bracket match.
        return tourneyActiveMatchIdx;
    }

    void TourneyCountCoverage(int teamId, Dictionary<string, MatchPlayerAgg> matchMap, ref int expected, ref int present)
    {
        // A team id that TourneyFindTeamById cannot find adds nothing to either counter rather
        // than failing.
        TourneyTeam team = TourneyFindTeamById(teamId);
        if (team == null || team.memberKeys == null || team.memberKeys.Count == 0) return;
        // expected and present are accumulated by ref so that calls for both teams add up to one
        // combined ratio.
        expected += team.memberKeys.Count;
        for (int i = 0; i < team.memberKeys.Count; i++)
            if (matchMap.ContainsKey(team.memberKeys[i])) present++;
    }

    bool TourneyHasForeignPlayer(TourneyMatch m, Dictionary<string, MatchPlayerAgg> matchMap)
    {
        TourneyTeam a = TourneyFindTeamById(m.teamAId);
        TourneyTeam b = TourneyFindTeamById(m.teamBId);
        foreach (KeyValuePair<string, MatchPlayerAgg> kv in matchMap)
        {
            MatchPlayerAgg agg = kv.Value;
            // Entries whose mainTeam is outside 0..1 are skipped, so only players who ended on the
            // red or blue side can count as foreign.
            if (agg == null || (int)agg.mainTeam < 0 || (int)agg.mainTeam > 1) continue;
            // IndexOf is a linear scan per player, which is fine for small team rosters but is
            // repeated for every entry in matchMap.
            bool inA = a != null && a.memberKeys != null && a.memberKeys.IndexOf(kv.Key) >= 0;
            bool inB = b != null && b.memberKeys != null && b.memberKeys.IndexOf(kv.Key) >= 0;
            if (!inA && !inB) return true;
        }
        return false;
    }

    string ResolveTourneyStageForRecord(int matchIdx)
    {
        if (matchIdx < 0 || tourneyMatches == null || matchIdx >= tourneyMatches.Count)
            return string.Empty;
        TourneyMatch m = tourneyMatches[matchIdx];
        if (m == null) return string.Empty;
        // The third-place flag is checked before the round, so the playoff gets its own label even
        // if its round number matches another stage.
        if (m.isThirdPlace) return "O 3. MIEJSCE";
        return TourneyGetRoundName(m.round);
    }

    // === reset historii turniejów ===
    void ResetTourneyHistory()
    {
        // The list instance is kept and only emptied, so other references to tourneyHistory still
        // see the cleared list.
        if (tourneyHistory != null) tourneyHistory.Clear();
        tourneyHistoryCounter = 0;
        tourneyHistorySelected = -1;
        tourneyHistSelDay = 0; tourneyHistSelMonth = 0; tourneyHistSelYear = 0;
        // Setting the confirm deadline into the past cancels any pending two-click confirmation,
        // so the next click asks again.
        tourneyResetConfirmUntil = -10f;
        // The flag is raised only for the duration of the two saves; leaving it set would affect
        // every later save, and clearing it early would skip the forced write.
        forceHistorySave = true;
        SaveCareerStats();
        SavePersonalData();
        forceHistorySave = false;
    }

    // === reset historii wyników w trybie rankingowym ===
    void ResetRankingHistory(int mode)
    {
        // A null history is replaced by an empty list so the rest of the reset, including the
        // rebuilds, always runs on a valid list.
        if (matchHistory == null) matchHistory = new List<MatchRecord>();
        var keep = new List<MatchRecord>();
        int removed = 0;
        for (int i = 0; i < matchHistory.Count; i++)
        {
            MatchRecord r = matchHistory[i];
            // A mode outside 1..3 means "all modes": drop is then true for every record. For
            // example, mode 0 removes every non-null record, while mode 2 removes only records
            // that SeasonRecordInMode places in mode 2.
            bool drop = !(mode >= 1 && mode <= 3) || SeasonRecordInMode(r, mode);
            // Null records are never counted as removed and are always kept, so removed counts
            // only real matches.
            if (r != null && drop) removed++; else keep.Add(r);
        }
        // The same list object is emptied and refilled instead of being replaced, so holders of
        // the matchHistory reference see the filtered history.
        matchHistory.Clear();
        for (int i = 0; i < keep.Count; i++) matchHistory.Add(keep[i]);

        rankResetConfirmUntil = -10f;
        SeasonPreviewClear();
        // RankCacheClear runs after the list is rewritten so that it stores the new history count;
        // RankCacheValidate will then not clear the cache a second time.
        RankCacheClear();
        RebuildHistoryBuckets();
        // Tournament counters for the local player are rebuilt from what remains, so removed
        // tournament matches also stop counting.
        RebuildLocalTourneyAggFromHistory(NormalizeLocalKey());

        forceHistorySave = true;
        SaveCareerStats();
        SavePersonalData();
        forceHistorySave = false;
        ShowStatsToast(string.Format("✓ Usunięto {0} meczów z historii (tryb: {1})",
            removed, (mode >= 1 && mode <= 3) ? SeasonModeLabel(mode) : "wszystkie"), 3f);
    }

    // === TYPER ===============================================================
    void ReadTyperLeaderboardFromPlain(string plain)
    {
        if (string.IsNullOrEmpty(plain)) return;
        // Input without the version marker is ignored entirely and the current leaderboard is
        // kept; only input that carries the marker replaces it.
        if (plain.IndexOf("#HG2_TYPER_V1", StringComparison.Ordinal) < 0) return;

        if (typerLeaderboard == null) typerLeaderboard = new List<TyperLeaderboardEntry>();
        else typerLeaderboard.Clear();

        // RemoveEmptyEntries also absorbs the blank pieces that CRLF line endings produce, so text
        // with either line ending parses the same way.
        string[] lines = plain.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

        for (int li = 0; li < lines.Length; li++)
        {
            string ln = lines[li];
            if (string.IsNullOrEmpty(ln)) continue;
            string[] f = ln.Split(new char[] { '\t' });
            if (f.Length == 0) continue;

            if (f[0] == "#HG2_TYPER_V1")
            {
                // The header's second field, the entry count written by the export, is not read;
                // the list length comes from the TY rows that parse.
                if (f.Length >= 3) typerMatchesSettled = ParseIntSafe(f[2], 0);
                continue;
            }

            if (f[0] != "TY") continue;
            // Rows with fewer than 11 fields are dropped whole instead of being filled with
            // defaults; extra trailing fields are ignored.
            if (f.Length < 11) continue;

            TyperLeaderboardEntry e = new TyperLeaderboardEntry();
            e.key        = DecodeH2HKey(f[1]);
            e.nick       = DecodeH2HKey(f[2]);
            // Unparsable numbers become 0 through the ParseIntSafe fallback, so one bad field does
            // not drop the row.
            e.points     = ParseIntSafe(f[3],  0);
            e.exactHits  = ParseIntSafe(f[4],  0);
            e.winnerHits = ParseIntSafe(f[5],  0);
            e.mvpHits    = ParseIntSafe(f[6],  0);
            e.totalBets  = ParseIntSafe(f[7],  0);
            e.currentStreak = ParseIntSafe(f[8],  0);
            e.bestStreak    = ParseIntSafe(f[9],  0);
            e.lastDelta     = ParseIntSafe(f[10], 0);
            // Entries with an empty decoded key are discarded, so each kept row has a key.
            if (!string.IsNullOrEmpty(e.key)) typerLeaderboard.Add(e);
        }
    }

    string BuildTyperLeaderboardExport()
    {
        // An empty leaderboard exports as an empty string with no header, which the reader treats
        // as "no data" and leaves the list as it is.
        if (typerLeaderboard == null || typerLeaderboard.Count == 0) return string.Empty;
        StringBuilder sb = new StringBuilder();
        // Invariant culture keeps the numbers free of locale-specific formatting, matching the
        // integer parsing on read.
        CultureInfo inv = CultureInfo.InvariantCulture;
        sb.Append("#HG2_TYPER_V1\t").Append(typerLeaderboard.Count.ToString(inv)).Append('\t');
        sb.Append(typerMatchesSettled.ToString(inv)).AppendLine();
        for (int i = 0; i < typerLeaderboard.Count; i++)
        {
            TyperLeaderboardEntry e = typerLeaderboard[i];
            if (e == null) continue;
            // Key and nick go through EncodeH2HKey and come back through DecodeH2HKey, which
            // presumably keeps tabs and newlines from breaking the row layout; field order here
            // must match indices 1..10 in the reader.
            sb.Append("TY\t").Append(EncodeH2HKey(e.key)).Append('\t');
            sb.Append(EncodeH2HKey(e.nick)).Append('\t');
            sb.Append(e.points.ToString(inv)).Append('\t');
            sb.Append(e.exactHits.ToString(inv)).Append('\t');
            sb.Append(e.winnerHits.ToString(inv)).Append('\t');
            sb.Append(e.mvpHits.ToString(inv)).Append('\t');
            sb.Append(e.totalBets.ToString(inv)).Append('\t');
            sb.Append(e.currentStreak.ToString(inv)).Append('\t');
            sb.Append(e.bestStreak.ToString(inv)).Append('\t');
            sb.Append(e.lastDelta.ToString(inv)).AppendLine();
        }
        return sb.ToString();
    }

    // === CACHE ================================================================
    void RankCacheClear()
    {
        if (rankTableCache != null) rankTableCache.Clear();
        if (rankMatchCountCache != null) rankMatchCountCache.Clear();
        // The archive cache is dropped and its mode and count reset to -1, a value no real mode or
        // count takes, so the next lookup rebuilds.
        rankArchCache = null; rankSeasonIdxCache = null;
        rankArchCacheMode = -1; rankArchCacheCount = -1;
        // Recording the current history length is what lets RankCacheValidate notice a later
        // append or removal and clear the cache.
        rankCacheHistoryCount = (matchHistory != null) ? matchHistory.Count : 0;
    }

    void RankCacheValidate()
    {
        int hc = (matchHistory != null) ? matchHistory.Count : 0;
        // On first use the dictionaries are created empty and tagged with the current count, so
        // there is nothing to clear.
        if (rankTableCache == null || rankMatchCountCache == null)
        {
            rankTableCache = new Dictionary<int, List<SeasonPlayerStats>>();
            rankMatchCountCache = new Dictionary<int, int[]>();
            rankCacheHistoryCount = hc;
            return;
        }
        // The cache is only tied to the history length, so an in-place change that keeps the count
        // needs an explicit RankCacheClear.
        if (hc != rankCacheHistoryCount) RankCacheClear();
    }

    // === OSIĄGNIĘCIA ==========================================================
    string AchLocalKey()
    {
        if (localPlayerKey != null && localPlayerKey.Length > 0) return localPlayerKey;
        return NormalizeLocalKey();
    }

    void AchNoteFfCommand(int senderIndex)
    {
        if (GameManager.instance == null) return;
        // Only commands sent by the local player raise the counter; commands from other players do
        // nothing.
        if (senderIndex != GameManager.instance.localPlayerIndex) return;
        ffCommandCount++;
        // Dropping the cache forces the next BuildAchievements call to recompute, and the
        // immediate save persists the new count.
        achCache = null;
        SaveCareerStats();
    }

    void AchBuildStats(string myKey,
        out int mMatches, out int mWins, out int mGoals, out int mAssists, out int mHatTricks,
        out int mStreak, out int mBestStreak, out int mCleanSheets,
        out int mPts1500, out int mPts2000, out int mPts2500, out int mPts3000, out int mPts3400)
    {
        mMatches = 0; mWins = 0; mGoals = 0; mAssists = 0; mHatTricks = 0;
        mStreak = 0; mBestStreak = 0; mCleanSheets = 0;
        mPts1500 = 0; mPts2000 = 0; mPts2500 = 0; mPts3000 = 0; mPts3400 = 0;
        if (matchHistory == null || string.IsNullOrEmpty(myKey)) return;

        for (int ri = 0; ri < matchHistory.Count; ri++)
        {
            MatchRecord r = matchHistory[ri];
            if (r == null) continue;
            // After an achievement reset, achZeroSerial marks the cut: only records with a higher
            // serial are counted, so older matches stop counting without being deleted.
            if (achZeroSerial > 0L)
            {
                long s = AchRecSerial(r);
                if (s <= achZeroSerial) continue;
            }
            int idx = r.IndexOfPlayer(myKey);
            // If the key lookup fails, a nick lookup is tried, so matches stored under the
            // player's nick still count.
            if (idx < 0) idx = AchIndexOfViewNick(r, myKey);
            // Records without a usable team entry for the player are skipped entirely and do not
            // even count as matches.
            if (idx < 0 || r.teams == null || idx >= r.teams.Length) continue;
            int side = r.teams[idx];
            if (side != 0 && side != 1) continue;

            mMatches++;
            // Missing per-player arrays count as 0 goals, 0 assists or a rating of 0 instead of
            // skipping the match.
            int go = (r.goals != null && idx < r.goals.Length) ? r.goals[idx] : 0;
            int ast = (r.assists != null && idx < r.assists.Length) ? r.assists[idx] : 0;
            float rat = (r.ratings != null && idx < r.ratings.Length) ? r.ratings[idx] : 0f;
            mGoals += go;
            mAssists += ast;
            if (go >= 3) mHatTricks++;
            // Match points weight goals 10, assists 6 and rating 0.5. For example, 3 goals, 2
            // assists and a rating of 8 give 30+12+4 = 46. The five counters are cumulative, so
            // one match above 3400 adds to all five.
            float pts = go * 10f + ast * 6f + rat * 0.5f;
            if (pts >= 1500f) mPts1500++;
            if (pts >= 2000f) mPts2000++;
            if (pts >= 2500f) mPts2500++;
            if (pts >= 3000f) mPts3000++;
            if (pts >= 3400f) mPts3400++;

            int oppGoals = (side == 0) ? r.blueScore : r.redScore;
            // A clean sheet means the opposing side scored 0; a 0:0 draw counts as one.
            if (oppGoals == 0) mCleanSheets++;

            if (r.redScore == r.blueScore)
            {
                // A draw breaks the win streak just like a loss does.
                mStreak = 0;
            }
            else
            {
                bool won = (side == 0 && r.redScore > r.blueScore) ||
                           (side == 1 && r.blueScore > r.redScore);
                if (won)
                {
                    mWins++;
                    mStreak++;
                    // mBestStreak keeps the longest run, while mStreak ends as the run still open
                    // at the newest record.
                    if (mStreak > mBestStreak) mBestStreak = mStreak;
                }
                else mStreak = 0;
            }
        }
    }

    void AchAdd(List<Achievement> res, string id, string cat, string name, string icon, string col,
                int tier, int progress, int target, string tierLabel)
    {
        Achievement a = new Achievement();
        a.id = id; a.cat = cat; a.name = name; a.desc = string.Empty; a.icon = icon; a.col = col;
        a.tier = tier;
        // Negative progress is clamped to 0; unlocked requires a positive target, so an entry with
        // target 0 can never unlock.
        a.progress = (progress < 0) ? 0 : progress;
        a.target = target;
        a.tierLabel = (tierLabel != null) ? tierLabel : string.Empty;
        a.unlocked = (a.target > 0) && a.progress >= a.target;
        res.Add(a);
    }

    public List<Achievement> BuildAchievements()
    {
        string myKey = AchLocalKey();
        int histCount = (matchHistory != null) ? matchHistory.Count : 0;
        // The cache is reused while the history length and the ff count are unchanged, so other
        // changes, such as a new achZeroSerial, need AchCacheClear first.
        if (achCache != null &&
            achCacheHistoryCount == histCount && achCacheFfCount == ffCommandCount)
            return achCache;

        int mMatches, mWins, mGoals, mAssists, mHatTricks, mStreak, mBestStreak, mCleanSheets;
        int mPts1500, mPts2000, mPts2500, mPts3000, mPts3400;
        AchBuildStats(myKey, out mMatches, out mWins, out mGoals, out mAssists, out mHatTricks,
            out mStreak, out mBestStreak, out mCleanSheets, out mPts1500, out mPts2000, out mPts2500,
            out mPts3000, out mPts3400);

        List<Achievement> res = new List<Achievement>();
        int[] tiers3 = new int[] { 1, 2, 3 };
        string[] romans = new string[] { "I", "II", "III" };

        int[] g1 = new int[] { 1, 10, 50, 100, 250, 500, 1000 };
        for (int gi = 0; gi < g1.Length; gi++)
        {
            // Thresholds are grouped into tiers by position: here indices 0-2 are tier 1, 3-4 tier
            // 2 and 5-6 tier 3, so the 100-match entry (index 3) is tier 2.
            int tier = (gi < 3) ? tiers3[0] : ((gi < 5) ? tiers3[1] : tiers3[2]);
            AchAdd(res, "matches" + g1[gi], "MECZE", "Debiutant", "⚽", "#38BDF8",
                   tier, mMatches, g1[gi], g1[gi].ToString());
        }

        int[] g2 = new int[] { 1, 10, 50, 100, 250, 500, 1000, 1500, 2000 };
        for (int gi = 0; gi < g2.Length; gi++)
        {
            int tier = (gi < 3) ? tiers3[0] : ((gi < 6) ? tiers3[1] : tiers3[2]);
            AchAdd(res, "wins" + g2[gi], "WYGRANE", "Zwycięzca", "🏅", "#34D399",
                   tier, mWins, g2[gi], g2[gi].ToString());
        }

        int[] g3 = new int[] { 1, 10, 50, 100, 250, 500, 750, 1000, 2000 };
        for (int gi = 0; gi < g3.Length; gi++)
        {
            int tier = (gi < 3) ? tiers3[0] : ((gi < 6) ? tiers3[1] : tiers3[2]);
            AchAdd(res, "goals" + g3[gi], "GOLE", "Snajper", "🎯", "#FB7185",
                   tier, mGoals, g3[gi], g3[gi].ToString());
        }
        int[] g4 = new int[] { 1, 10, 50, 100, 250, 500, 1000, 2000, 5000 };
        for (int gi = 0; gi < g4.Length; gi++)
        {
            int tier = (gi < 3) ? tiers3[0] : ((gi < 6) ? tiers3[1] : tiers3[2]);
            AchAdd(res, "assists" + g4[gi], "ASYSTY", "Asystent", "✦", "#38BDF8",
                   tier, mAssists, g4[gi], g4[gi].ToString());
        }
        int[] g5 = new int[] { 1, 10, 25, 100, 250 };
        for (int gi = 0; gi < g5.Length; gi++)
        {
            int tier = (gi < 2) ? tiers3[0] : ((gi < 3) ? tiers3[1] : tiers3[2]);
            AchAdd(res, "hat" + g5[gi], "HAT-TRICKI", "Hat-trick", "◆", "#FDE047",
                   tier, mHatTricks, g5[gi], g5[gi].ToString());
        }

        int[] gp = new int[] { 1500, 2000, 2500, 3000, 3400 };
        int[] gpv = new int[] { mPts1500, mPts2000, mPts2500, mPts3000, mPts3400 };
        for (int gi = 0; gi < gp.Length; gi++)
        {
            // Points entries have target 1 and count matches reaching the threshold; the first
            // three get tiers 1-3 with Roman labels, and the 3000 and 3400 entries get tier 0 and
            // no label.
            int tier = (gi < 3) ? (gi + 1) : 0;
            string tl = (gi < 3) ? romans[gi] : string.Empty;
            AchAdd(res, "pts" + gp[gi], "PUNKTY", "Mecz na " + gp[gi] + " pkt", "★", "#FBBF24",
                   tier, gpv[gi], 1, tl);
        }

        int[] gs = new int[] { 3, 5, 7, 10, 15, 20, 25, 30, 35, 40, 45, 50, 55, 60, 75, 90, 100 };
        for (int gi = 0; gi < gs.Length; gi++)
        {
            // Streak entries use the best streak, not the current one, so a lost streak keeps the
            // achievements it already reached.
            int tier = (gi < 4) ? tiers3[0] : ((gi < 10) ? tiers3[1] : tiers3[2]);
            AchAdd(res, "streak" + gs[gi], "SERIE", "Seria wygranych", "▲", "#FB923C",
                   tier, mBestStreak, gs[gi], gs[gi].ToString());
        }

        int[] gc = new int[] { 1, 5, 10, 25, 50, 75, 100, 250, 500, 1000 };
        int cle1 = 0, cle2 = 0, cle3 = 0;
        // Clean sheets by format are counted in a separate pass that matches only exact keys and
        // applies the achZeroSerial cut but not the nick fallback used above.
        if (matchHistory != null)
        {
            for (int ri = 0; ri < matchHistory.Count; ri++)
            {
                MatchRecord r = matchHistory[ri];
                if (r == null || r.keys == null || r.teams == null) continue;
                if (achZeroSerial > 0L && AchRecSerial(r) <= achZeroSerial) continue;
                int n = Mathf.Min(r.keys.Length, r.teams.Length);
                for (int k = 0; k < n; k++)
                {
                    if (r.keys[k] != myKey) continue;
                    int side = r.teams[k];
                    int opp = (side == 0) ? r.blueScore : r.redScore;
                    // The first slot holding the player's key decides the record: if the opponent
                    // scored, the record is skipped without checking later slots.
                    if (opp != 0) break;
                    // Format comes from playerCount: up to 2 players counts as 1v, 3-4 as 2v, and
                    // 5 or more as 3v. For example, a 4-player shutout raises cle2.
                    if (r.playerCount <= 2) cle1++;
                    else if (r.playerCount <= 4) cle2++;
                    else cle3++;
                    break;
                }
            }
        }
        // All three format categories share the thresholds and tiers in gc, so each threshold adds
        // three entries.
        for (int gi = 0; gi < gc.Length; gi++)
        {
            int tier = (gi < 3) ? tiers3[0] : ((gi < 6) ? tiers3[1] : tiers3[2]);
            AchAdd(res, "clean1v_" + gc[gi], "CZYSTE KONTA 1V", "Czyste konto 1v", "▣", "#A78BFA",
                   tier, cle1, gc[gi], gc[gi].ToString());
            AchAdd(res, "clean2v_" + gc[gi], "CZYSTE KONTA 2V", "Czyste konto 2v", "▣", "#A78BFA",
                   tier, cle2, gc[gi], gc[gi].ToString());
            AchAdd(res, "clean3v_" + gc[gi], "CZYSTE KONTA 3V", "Czyste konto 3v", "▣", "#A78BFA",
                   tier, cle3, gc[gi], gc[gi].ToString());
        }

        int random = AchCountRandomMatches(myKey);
        int[] gr = new int[] { 1, 5, 10, 20, 50, 100, 250, 500, 1000 };
        for (int gi = 0; gi < gr.Length; gi++)
        {
            int tier = (gi < 3) ? tiers3[0] : ((gi < 6) ? tiers3[1] : tiers3[2]);
            AchAdd(res, "randomy" + gr[gi], "RANDOMY", "Losowe składy", "🎲", "#FBBF24",
                   tier, random, gr[gi], gr[gi].ToString());
        }

        int[] gx = new int[] { 1, 10, 25, 50, 100, 1000 };
        for (int gi = 0; gi < gx.Length; gi++)
        {
            int tier = (gi < 2) ? tiers3[0] : ((gi < 4) ? tiers3[1] : tiers3[2]);
            AchAdd(res, "ff" + gx[gi], "FORFEIT", "Poddanie (!ff)", "⚑", "#F87171",
                   tier, ffCommandCount, gx[gi], gx[gi].ToString());
        }

        // AchApplyFloor runs on the fresh list before it is cached and before the floor is saved,
        // so the cached list already includes the floor adjustments.
        AchApplyFloor(res);
        achCache = res;
        achCacheHistoryCount = histCount;
        achCacheFfCount = ffCommandCount;
        AchFloorSaveIfDirty();
        return res;
    }

    void AchCounts(out int unlocked, out int total)
    {
        unlocked = 0; total = 0;
        // This reuses the cached list when nothing changed, so calling it right after
        // BuildAchievements costs no recomputation.
        List<Achievement> a = BuildAchievements();
        if (a == null) return;
        total = a.Count;
        for (int i = 0; i < a.Count; i++) if (a[i] != null && a[i].unlocked) unlocked++;
    }

    void AchCacheClear()
    {
        achCache = null;
        // -1 never equals a real history length or ff count, so the next BuildAchievements call
        // always recomputes.
        achCacheHistoryCount = -1;
        achCacheFfCount = -1;
    }

    string BuildAchievementsExport()
    {
        CultureInfo inv = CultureInfo.InvariantCulture;
        StringBuilder sb = new StringBuilder();
        // Each section is written only when it holds data; a player with no commands, no positive
        // floor values and no reset cut exports an empty string.
        if (ffCommandCount > 0)
            sb.Append("#HG2_ACH_V1\t").Append(ffCommandCount.ToString(inv)).AppendLine();
        if (achFloor != null && achFloor.Count > 0)
        {
            int cnt = 0;
            // The V2 header count includes only positive values, which matches the AF rows written
            // below.
            foreach (KeyValuePair<string, int> kv in achFloor) if (kv.Value > 0) cnt++;
            if (cnt > 0)
            {
                sb.Append("#HG2_ACH_V2\t").Append(cnt.ToString(inv)).AppendLine();
                foreach (KeyValuePair<string, int> kv in achFloor)
                {
                    if (kv.Value <= 0 || string.IsNullOrEmpty(kv.Key)) continue;
                    sb.Append("AF\t").Append(SanitizeMatchField(kv.Key)).Append('\t')
                      .Append(kv.Value.ToString(inv)).AppendLine();
                }
            }
        }
        if (achZeroSerial > 0L)
            sb.Append("#HG2_ACH_V3\t").Append(achZeroSerial.ToString(inv)).AppendLine();
        return sb.ToString();
    }

    void ReadAchievementsFromPlain(string plain)
    {
        if (string.IsNullOrEmpty(plain)) return;
        // Text without any of the three markers is ignored and leaves the current floor, ff count
        // and reset cut untouched.
        if (plain.IndexOf("#HG2_ACH_V1", StringComparison.Ordinal) < 0 &&
            plain.IndexOf("#HG2_ACH_V2", StringComparison.Ordinal) < 0 &&
            plain.IndexOf("#HG2_ACH_V3", StringComparison.Ordinal) < 0) return;
        Dictionary<string, int> fl = AchFloorDict();
        // The floor is emptied only after a marker was found, so it is replaced by the AF rows
        // here and not merged with the old values.
        fl.Clear();
        string[] lines = plain.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        for (int li = 0; li < lines.Length; li++)
        {
            string[] f = lines[li].Split(new char[] { '\t' });
            // ffCommandCount and achZeroSerial are set only when their lines are present; if a
            // line is missing, the value in memory stays as it was.
            if (f.Length >= 2 && f[0] == "#HG2_ACH_V1") ffCommandCount = ParseIntSafe(f[1], 0);
            else if (f.Length >= 3 && f[0] == "AF")
            {
                string k = f[1];
                int v = ParseIntSafe(f[2], 0);
                int old;
                // Repeated keys keep the highest value: AF rows giving 3 then 5, or 5 then 3, both
                // leave 5. Non-positive values are ignored.
                if (!string.IsNullOrEmpty(k) && v > 0 && (!fl.TryGetValue(k, out old) || old < v))
                    fl[k] = v;
            }
            else if (f.Length >= 2 && f[0] == "#HG2_ACH_V3")
            {
                long sv;
                if (long.TryParse(f[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out sv) && sv > 0L)
                    achZeroSerial = sv;
            }
        }
        // The cache must be cleared here because its check compares only counts, and a changed
        // floor or cut would otherwise not show.
        AchCacheClear();
    }

    void DrawAchievementsView(float availHeight)
    {
        List<Achievement> ach = BuildAchievements();
        int totalUnlocked;
        int totalCount;
        // AchCounts calls BuildAchievements again, but it gets the cached list just built, so both
        // views agree.
        AchCounts(out totalUnlocked, out totalCount);

        GUILayout.BeginHorizontal(rmCardBoxStyle, GUILayout.Height(32f));
        GUILayout.Label(string.Format(
            "<color=#FDE047><b>OSIĄGNIĘCIA</b></color>   <color=#94A3B8>Odblokowane:</color> <color=#34D399><b>{0}</b></color><color=#64748B>/{1}</color>   <color=#64748B>({2:0}%)</color>",
            totalUnlocked, totalCount, (totalCount > 0 ? 100f * totalUnlocked / totalCount : 0f)),
            rmCellLeftStyle, GUILayout.Height(26f));
        GUILayout.FlexibleSpace();
        // Reset needs two clicks: the first click opens a 4-second window measured in unscaled
        // real time, and only a click inside that window resets.
        bool confirm = Time.realtimeSinceStartup < achResetConfirmUntil;
        if (GUILayout.Button(confirm ? "Potwierdź reset!" : "Wyczyść Osiągnięcia",
                confirm ? stBtnPrimary : stBtnSecondary,
                GUILayout.Width(confirm ? 132f : 138f), GUILayout.Height(24f)))
        {
            if (confirm)
            {
                ResetAchievements();
                ShowStatsToast("✓ Skasowano Osiągnięcia — tylko to okno je kasuje", 2.8f);
            }
            else
            {
                achResetConfirmUntil = Time.realtimeSinceStartup + 4f;
                ShowStatsToast("Kliknij ponownie w ciągu 4s, aby SKASOWAĆ Osiągnięcia (nieodwracalne)!", 3.5f);
            }
        }
        GUILayout.EndHorizontal();
        GUILayout.Label(achZeroSerial > 0L
            ? "<color=#64748B>Osiągnięcia liczone od ostatniego czyszczenia. Skasować może je tylko ten przycisk — pozostałe resety ich nie ruszają.</color>"
            : "<color=#64748B>Osiągnięcia są trwałe: skrócenie historii, zmiana nicku ani czyszczenie rankingu ich nie cofa. Kasuje je tylko ten przycisk.</color>",
            rmCellLeftStyle, GUILayout.Height(18f));
        GUILayout.Space(3f);

        GUILayout.BeginHorizontal(GUILayout.Height(24f));
        if (GUILayout.Button("Wszystkie", achFilterCat == 0 ? stBtnPrimary : stBtnSecondary,
                GUILayout.Width(84f), GUILayout.Height(22f))) achFilterCat = 0;
        GUILayout.Space(3f);
        if (GUILayout.Button(achOnlyUnlocked ? "Tylko zdobyte" : "Wszystkie",
                stBtnSecondary, GUILayout.Width(104f), GUILayout.Height(22f)))
            achOnlyUnlocked = !achOnlyUnlocked;
        GUILayout.FlexibleSpace();
        GUILayout.Label(string.Format("<color=#64748B>Mecze w historii: <b>{0}</b></color>",
            matchHistory != null ? matchHistory.Count : 0),
            rmCellRightStyle, GUILayout.Height(22f));
        GUILayout.EndHorizontal();
        GUILayout.Space(4f);

        if (ach == null || ach.Count == 0)
        {
            GUILayout.BeginVertical(rmCardBoxStyle, GUILayout.Height(80f));
            GUILayout.Label("<color=#94A3B8><b>Brak danych do liczenia osiągnięć.</b></color>",
                rmCellLeftStyle, GUILayout.Height(24f));
            GUILayout.Label("<color=#64748B>Zagraj pierwszy mecz - osiągnięcia policzą się z historii automatycznie.</color>",
                rmCellLeftStyle, GUILayout.Height(44f));
            GUILayout.EndVertical();
            return;
        }

        // 74 px is kept for the header rows above the list, with a minimum of 120 px so the list
        // stays usable in small windows.
        float listH = availHeight - 74f;
        if (listH < 120f) listH = 120f;
        achScroll = GUILayout.BeginScrollView(achScroll, false, true, GUILayout.Height(listH));
        for (int gi = 0; gi < AchCats.Length; gi++)
        {
            // achFilterCat 0 shows every category; a value n shows only AchCats[n-1].
            if (!(achFilterCat == 0 || achFilterCat == gi + 1)) continue;
            string cat = AchCats[gi];
            int catUnlocked = 0, catTotal = 0;
            for (int i = 0; i < ach.Count; i++)
                if (ach[i] != null && ach[i].cat == cat) { catTotal++; if (ach[i].unlocked) catUnlocked++; }
            // Categories listed in AchCats that have no built entries get no header at all.
            if (catTotal == 0) continue;

            GUILayout.Label(string.Format("<color=#38BDF8><b>{0}</b></color>   <color=#64748B>{1}/{2}</color>",
                cat, catUnlocked, catTotal),
                rmCellLeftStyle, GUILayout.Height(20f));
            GUILayout.Space(2f);
            for (int i = 0; i < ach.Count; i++)
            {
                Achievement a = ach[i];
                if (a == null || a.cat != cat) continue;
                if (achOnlyUnlocked && !a.unlocked) continue;
                GUILayout.BeginHorizontal(rmKpiBoxStyle, GUILayout.Height(26f));
                // Locked entries are drawn in a fixed muted colour instead of their category
                // colour.
                string col = a.unlocked ? a.col : "#475569";
                GUILayout.Label(string.Format("<color={0}><b>{1} {2}</b></color>", col, a.icon, a.FullName),
                    rmCellLeftStyle, GUILayout.Width(250f), GUILayout.Height(22f));
                GUILayout.Label(a.unlocked
                        ? "<color=#34D399><b>✓ ZDOBYTE</b></color>"
                        : string.Format("<color=#94A3B8>{0}</color><color=#475569>/{1}</color>", a.progress, a.target),
                    rmCellRightStyle, GUILayout.Width(120f), GUILayout.Height(22f));
                GUILayout.BeginVertical(GUILayout.Width(240f), GUILayout.Height(22f));
                GUILayout.Space(6f);
                DrawAchBar(a.Fraction, a.unlocked);
                GUILayout.EndVertical();
                GUILayout.EndHorizontal();
            }
            GUILayout.Space(6f);
        }
        GUILayout.EndScrollView();
    }
}
