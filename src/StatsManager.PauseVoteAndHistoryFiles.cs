/*
 * Runs the in-match pause vote, writes tournament and random-match history to two encrypted files
 * in the stats directory, and cleans that history after loading. Saving builds plain text (a
 * header line plus records) and passes it through EncryptCareerPayload. Loading decrypts and
 * parses it, merges tournament entries by id, then corrects future dates and deduplicates
 * placements, so LoadLocalStatsFiles must run those steps in that order. The pause vote keeps its
 * state in pauseVoteYes, pauseVoteNo, pauseVoteActive and pauseVoteDeadline between calls. The
 * nested types hold per-room player totals, tournament structures, saved match records with their
 * tab-separated line format, and saved profiles built from room stats.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public partial class StatsManager : MonoBehaviour
{
    /// <summary>
    /// Handles one player's pause vote. The checks run in order: a game exists, a match is live and
    /// not in after-game, it is not already paused, a tournament or random mode is on, the argument
    /// is valid, at least two players are on the field, and the sender is one of them. An empty
    /// argument is a yes vote, "nie", "no" or "n" is a no vote, and any other text only gets the
    /// usage line back.
    /// </summary>
    private void HandlePauseCommand(int senderIndex, CPlayer sender, string arg)
    {
        if ((UnityEngine.Object)GameManager.instance == (UnityEngine.Object)null || GameManager.instance.players == null)
        {
            return;
        }
        if (GameManager.instance.gameStatus != GameStatus.Play || GameManager.instance.isAfterGame)
        {
            SendPrivateSystemLine(senderIndex, "^1[PAUZA] ^0Pauza tylko w trakcie meczu.");
            return;
        }
        if (GameManager.instance.isPaused)
        {
            SendPrivateSystemLine(senderIndex, "^4[PAUZA] ^0Mecz jest już wstrzymany.");
            return;
        }
        // Any non-zero tourneyState counts as being in a tournament.
        bool inTourney = tourneyState != 0;
        bool inRandom = randomModeActive;
        if (!inTourney && !inRandom)
        {
            SendPrivateSystemLine(senderIndex, "^1[PAUZA] ^0Głosowanie o pauzę działa tylko w meczu ^2turnieju^0 albo ^2randomów^0.");
            return;
        }
        string vote = ((arg != null) ? arg.Trim().ToLowerInvariant() : string.Empty);
        bool voteNo = vote == "nie" || vote == "no" || vote == "n";
        if (vote.Length > 0 && !voteNo)
        {
            SendPrivateSystemLine(senderIndex, "^4[PAUZA] ^0Użycie: ^2!p^0 (głos TAK) albo ^2!p nie^0 (głos NIE).");
            return;
        }
        // Field players are existing players with a spawned object on Red or Blue. Spectators
        // cannot vote and are not counted in the total that allVoted compares against.
        List<int> fieldPlayers = new List<int>();
        for (int i = 0; i < GameManager.instance.players.Length; i++)
        {
            CPlayer player = GameManager.instance.players[i];
            if (player != null && player.exist && !((UnityEngine.Object)player.@object == (UnityEngine.Object)null) && (player.team == Team.Red || player.team == Team.Blue))
            {
                fieldPlayers.Add(i);
            }
        }
        if (fieldPlayers.Count < 2)
        {
            SendPrivateSystemLine(senderIndex, "^1[PAUZA] ^0Za mało graczy na boisku.");
            return;
        }
        if (!fieldPlayers.Contains(senderIndex))
        {
            SendPrivateSystemLine(senderIndex, "^1[PAUZA] ^0Głosować mogą tylko gracze na boisku.");
            return;
        }
        // A new round opens on the first vote or once the previous round's deadline has passed, so
        // stale votes are cleared rather than carried over. The 25-second window uses
        // realtimeSinceStartup, so it keeps running while game time is paused or scaled. The lists
        // are created lazily.
        if (!pauseVoteActive || Time.realtimeSinceStartup > pauseVoteDeadline)
        {
            if (pauseVoteYes == null)
            {
                pauseVoteYes = new List<int>();
            }
            if (pauseVoteNo == null)
            {
                pauseVoteNo = new List<int>();
            }
            pauseVoteYes.Clear();
            pauseVoteNo.Clear();
            pauseVoteActive = true;
            pauseVoteDeadline = Time.realtimeSinceStartup + 25f;
        }
        // Each field player gets one vote per round. A second !p, yes or no, is refused and does
        // not change the earlier vote.
        if (pauseVoteYes.Contains(senderIndex) || pauseVoteNo.Contains(senderIndex))
        {
            SendPrivateSystemLine(senderIndex, "^4[PAUZA] ^0Już oddałeś głos w tej turze.");
            return;
        }
        if (voteNo)
        {
            pauseVoteNo.Add(senderIndex);
        }
        else
        {
            pauseVoteYes.Add(senderIndex);
        }
        int yesCount = pauseVoteYes.Count;
        int votedCount = yesCount + pauseVoteNo.Count;
        // Two yes votes are always required. With exactly two on the field that is enough. With
        // more, everyone on the field must also have voted, whatever the number of no votes.
        // Example: four field players vote yes, yes (2/4, waiting), then no, no (4/4 with 2 yes),
        // and the pause passes.
        bool enoughYes = yesCount >= 2;
        bool allVoted = votedCount >= fieldPlayers.Count;
        bool moreThanTwo = fieldPlayers.Count > 2;
        SendChatSystemLine(string.Format("^3[PAUZA] ^0Głosowanie: ^2{0}^0 tak, ^1{1}^0 nie (zagłosowali {2}/{3})", new object[4] { yesCount, pauseVoteNo.Count, votedCount, fieldPlayers.Count }));
        // With fewer than two yes votes, the tally is posted and the round stays open until more
        // votes arrive or the deadline passes.
        if (!enoughYes)
        {
            return;
        }
        if (allVoted || !moreThanTwo)
        {
            // pauseSeconds only feeds the announcement. SetPause itself is called with 0f.
            int pauseSeconds = StaticVariables.pauseCountdownDuration;
            GameManager.instance.SetPause(true, 0f);
            lastPauseGivenAt = Time.realtimeSinceStartup;
            // Closes the round and empties both lists, so the first !p after this pause opens a
            // fresh round.
            pauseVoteActive = false;
            pauseVoteYes.Clear();
            pauseVoteNo.Clear();
            SendChatSystemLine(string.Format("^3[PAUZA] ^0Przeszło ({0} tak) — mecz wstrzymany na ^2{1} s^0.", yesCount, pauseSeconds));
        }
        else if (enoughYes && !allVoted)
        {
            SendChatSystemLine("^4[PAUZA] ^0Jest 2 głosy TAK — czekamy, aż zagłosują wszyscy na boisku.");
        }
    }

    /// <summary>
    /// Both history files live in the directory from GetStatsDirectory under fixed names.
    /// </summary>
    private static string TourneyStatsPathOf(string dir)
    {
        return Path.Combine(dir, "TourneyStats.dat");
    }

    private static string RandomStatsPathOf(string dir)
    {
        return Path.Combine(dir, "RandomStats.dat");
    }

    /// <summary>
    /// Writes tournament history encrypted. When the export is empty, a header with count 0 is
    /// written instead, so the file still decrypts to a parseable empty history. A missing
    /// directory skips the write, and any exception is swallowed so saving cannot interrupt play.
    /// </summary>
    private void SaveTourneyStatsFile()
    {
        try
        {
            string statsDirectory = GetStatsDirectory();
            if (!string.IsNullOrEmpty(statsDirectory))
            {
                string export = BuildTourneyHistoryExport();
                if (string.IsNullOrEmpty(export))
                {
                    export = "#HG2_TOURNEYS_V1\t0\n";
                }
                File.WriteAllText(TourneyStatsPathOf(statsDirectory), EncryptCareerPayload(export), Encoding.UTF8);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Writes only records flagged isRandom that have a non-empty id. The first line is a header
    /// carrying their count. A missing matchHistory is replaced with an empty list, which writes a
    /// header with count 0.
    /// </summary>
    private void SaveRandomStatsFile()
    {
        try
        {
            string statsDirectory = GetStatsDirectory();
            if (string.IsNullOrEmpty(statsDirectory))
            {
                return;
            }
            if (matchHistory == null)
            {
                matchHistory = new List<MatchRecord>();
            }
            // This counting pass uses the same filter as the writing loop, so the header count
            // equals the number of records serialized. Changing one filter without the other would
            // make them disagree.
            int randomCount = 0;
            for (int i = 0; i < matchHistory.Count; i++)
            {
                MatchRecord record = matchHistory[i];
                if (record != null && record.isRandom && !string.IsNullOrEmpty(record.id))
                {
                    randomCount++;
                }
            }
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("#HG2_RANDOMS_V1\t").Append(randomCount.ToString(System.Globalization.CultureInfo.InvariantCulture))
                .AppendLine();
            for (int j = 0; j < matchHistory.Count; j++)
            {
                MatchRecord record = matchHistory[j];
                if (record != null && record.isRandom && !string.IsNullOrEmpty(record.id))
                {
                    stringBuilder.Append(record.Serialize());
                }
            }
            File.WriteAllText(RandomStatsPathOf(statsDirectory), EncryptCareerPayload(stringBuilder.ToString()), Encoding.UTF8);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Both files load before FixFutureTourneyDates and SanitizeTourneyHistoryInMemory, so those
    /// two act on the merged tournament list. An empty dir does nothing.
    /// </summary>
    private void LoadLocalStatsFiles(string dir)
    {
        if (!string.IsNullOrEmpty(dir))
        {
            LoadTourneyStatsFile(dir);
            LoadRandomStatsFile(dir);
            FixFutureTourneyDates();
            SanitizeTourneyHistoryInMemory();
        }
    }

    /// <summary>
    /// Merges tournament entries from the file into the in-memory list instead of replacing it. A
    /// missing file, a failed decrypt or empty content leaves memory untouched.
    /// </summary>
    private void LoadTourneyStatsFile(string dir)
    {
        try
        {
            string path = TourneyStatsPathOf(dir);
            if (!File.Exists(path))
            {
                return;
            }
            string content;
            if (!TryDecryptCareerPayload(File.ReadAllText(path, Encoding.UTF8), out content) || string.IsNullOrEmpty(content))
            {
                return;
            }
            // ReadTourneyHistoryFromPlain fills the tourneyHistory field itself. So the current
            // list is parked and the field nulled, letting the parser build a separate list. Then
            // the old list, or a new empty one, is put back.
            List<TourneyHistoryEntry> previous = tourneyHistory;
            tourneyHistory = null;
            ReadTourneyHistoryFromPlain(content);
            List<TourneyHistoryEntry> loaded = tourneyHistory;
            tourneyHistory = ((previous != null) ? previous : new List<TourneyHistoryEntry>());
            if (loaded == null || loaded.Count == 0)
            {
                return;
            }
            // Merges by id. Entries with null or empty ids are dropped. An id already in memory
            // keeps the in-memory entry, and a repeated id within the file keeps only its first
            // occurrence. New entries are appended at the end.
            for (int i = 0; i < loaded.Count; i++)
            {
                TourneyHistoryEntry entry = loaded[i];
                if (entry == null || string.IsNullOrEmpty(entry.id))
                {
                    continue;
                }
                bool exists = false;
                for (int j = 0; j < tourneyHistory.Count; j++)
                {
                    if (tourneyHistory[j] != null && tourneyHistory[j].id == entry.id)
                    {
                        exists = true;
                        break;
                    }
                }
                if (!exists)
                {
                    tourneyHistory.Add(entry);
                }
            }
            // Caps the history at 200 by removing from the front, which holds the in-memory
            // entries that were there before. Example: 230 entries lose the first 30.
            while (tourneyHistory.Count > 200)
            {
                tourneyHistory.RemoveAt(0);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Parses the random-match file with ReadHistoryFromCareerPlain, passing a player key. The key
    /// comes from NormalizeLocalKey when it is non-empty, otherwise from the raw localPlayerKey,
    /// otherwise it is an empty string.
    /// </summary>
    private void LoadRandomStatsFile(string dir)
    {
        try
        {
            string path = RandomStatsPathOf(dir);
            if (!File.Exists(path))
            {
                return;
            }
            string content;
            if (!TryDecryptCareerPayload(File.ReadAllText(path, Encoding.UTF8), out content) || string.IsNullOrEmpty(content))
            {
                return;
            }
            string key = NormalizeLocalKey();
            if (string.IsNullOrEmpty(key))
            {
                key = ((localPlayerKey != null) ? localPlayerKey : string.Empty);
            }
            ReadHistoryFromCareerPlain(content, key);
        }
        catch
        {
        }
    }

    /// <summary>
    /// nickKey must already be normalized (StripColors, Trim, lowercase), because it is compared
    /// with == against values normalized the same way. The entry matches when any placement nick or
    /// any member of either team name in its matches equals the key. A null entry or empty key
    /// gives false.
    /// </summary>
    private static bool TourneyEntryHasNick(TourneyHistoryEntry e, string nickKey)
    {
        if (e == null || string.IsNullOrEmpty(nickKey))
        {
            return false;
        }
        if (e.placements != null)
        {
            for (int i = 0; i < e.placements.Count; i++)
            {
                TourneyPlacement placement = e.placements[i];
                if (placement != null && !string.IsNullOrEmpty(placement.nick) && StripColors(placement.nick).Trim().ToLowerInvariant() == nickKey)
                {
                    return true;
                }
            }
        }
        if (e.matches != null)
        {
            for (int j = 0; j < e.matches.Count; j++)
            {
                TourneyHistoryMatch match = e.matches[j];
                if (match != null && (NickInTeamName(match.teamAName, nickKey) || NickInTeamName(match.teamBName, nickKey)))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Uses the machine's local clock, not UTC. The future-date check below compares against it.
    /// </summary>
    public static DateTime NowLocal()
    {
        return DateTime.Now;
    }

    /// <summary>
    /// Moves tournament entry dates that lie after today back to today and returns how many
    /// changed. Dates are packed as year*10000 + month*100 + day. Because month and day fit in two
    /// digits, integer order equals calendar order: month 3, day 7 packs to year*10000 + 307.
    /// Entries with any zero or negative part are left alone.
    /// </summary>
    private int FixFutureTourneyDates()
    {
        if (tourneyHistory == null || tourneyHistory.Count == 0)
        {
            return 0;
        }
        DateTime now = NowLocal();
        long today = now.Year * 10000 + now.Month * 100 + now.Day;
        int fixedCount = 0;
        for (int i = 0; i < tourneyHistory.Count; i++)
        {
            TourneyHistoryEntry entry = tourneyHistory[i];
            if (entry != null && entry.year > 0 && entry.month > 0 && entry.day > 0 && (long)(entry.year * 10000 + entry.month * 100 + entry.day) > today)
            {
                entry.day = now.Day;
                entry.month = now.Month;
                entry.year = now.Year;
                fixedCount++;
            }
        }
        return fixedCount;
    }

    /// <summary>
    /// Runs on clients only, at most once every 3 seconds of real time. It sends a marker text
    /// through the server chat RPC with false and this client's NetworkPlayer. tourneyPullAt is set
    /// before the call, so a send that throws still counts toward the throttle.
    /// </summary>
    private void RequestTourneyHistoryFromHost()
    {
        if (Network.isClient && (UnityEngine.Object)NetworkManager.instance != (UnityEngine.Object)null && !(Time.realtimeSinceStartup - tourneyPullAt < 3f))
        {
            tourneyPullAt = Time.realtimeSinceStartup;
            try
            {
                NetworkManager.instance.GetComponent<NetworkView>().RPC("AddToChatAtServer", RPCMode.Server, "__SYNC_TOURNEYS__", false, Network.player);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Team names join members with '+'. Each part is normalized and compared to nickKey. Example:
    /// "Ala + Ola" with key "ola" splits into "Ala " and " Ola", which become "ala" and "ola", so
    /// the result is true.
    /// </summary>
    private static bool NickInTeamName(string teamName, string nickKey)
    {
        if (string.IsNullOrEmpty(teamName) || string.IsNullOrEmpty(nickKey))
        {
            return false;
        }
        string[] parts = teamName.Split('+');
        for (int i = 0; i < parts.Length; i++)
        {
            if (StripColors(parts[i]).Trim().ToLowerInvariant() == nickKey)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true whenever the local nick cannot be worked out (null entry, no GameManager, no
    /// local player, or an empty nick), so entries are not treated as foreign when identity is
    /// unknown.
    /// </summary>
    private bool TourneyEntryHasMe(TourneyHistoryEntry e)
    {
        if (e == null || (UnityEngine.Object)GameManager.instance == (UnityEngine.Object)null || GameManager.instance.localPlayer == null)
        {
            return true;
        }
        string nickKey = StripColors(GameManager.instance.localPlayer.nick).Trim().ToLowerInvariant();
        if (string.IsNullOrEmpty(nickKey))
        {
            return true;
        }
        return TourneyEntryHasNick(e, nickKey);
    }

    /// <summary>
    /// Cleans one entry's placements in two passes and returns the number it counted as removed.
    /// First it deduplicates by normalized nick. Then it may drop placements whose team does not
    /// appear in the entry's match list.
    /// </summary>
    private static int SanitizeTourneyPlacements(TourneyHistoryEntry e)
    {
        if (e == null || e.placements == null || e.placements.Count == 0)
        {
            return 0;
        }
        int removed = 0;
        List<TourneyPlacement> kept = new List<TourneyPlacement>();
        Dictionary<string, int> indexByNick = new Dictionary<string, int>();
        for (int i = 0; i < e.placements.Count; i++)
        {
            TourneyPlacement placement = e.placements[i];
            if (placement == null)
            {
                continue;
            }
            string nickKey = ((string.IsNullOrEmpty(placement.nick) ? string.Empty : StripColors(placement.nick).Trim().ToLowerInvariant()));
            // On a duplicate nick, the stronger placement takes the slot of the first occurrence:
            // a higher result wins, and ties go to the higher roundOut. Example: result 2 with
            // roundOut 1, then result 2 with roundOut 3, leaves the second. Empty nicks are never
            // merged. Null placements are dropped without being counted.
            if (nickKey.Length > 0 && indexByNick.ContainsKey(nickKey))
            {
                int index = indexByNick[nickKey];
                if (placement.result > kept[index].result || (placement.result == kept[index].result && placement.roundOut > kept[index].roundOut))
                {
                    kept[index] = placement;
                }
                removed++;
            }
            else
            {
                if (nickKey.Length > 0)
                {
                    indexByNick[nickKey] = kept.Count;
                }
                kept.Add(placement);
            }
        }
        // The team filter runs only when the entry has matches and some placements survived
        // deduplication.
        if (e.matches != null && e.matches.Count > 0 && kept.Count > 0)
        {
            HashSet<string> teamNames = new HashSet<string>();
            for (int j = 0; j < e.matches.Count; j++)
            {
                TourneyHistoryMatch match = e.matches[j];
                if (match != null)
                {
                    if (!string.IsNullOrEmpty(match.teamAName))
                    {
                        teamNames.Add(StripColors(match.teamAName).Trim().ToLowerInvariant());
                    }
                    if (!string.IsNullOrEmpty(match.teamBName))
                    {
                        teamNames.Add(StripColors(match.teamBName).Trim().ToLowerInvariant());
                    }
                }
            }
            int matchingTeams = 0;
            for (int k = 0; k < kept.Count; k++)
            {
                string teamKey = ((string.IsNullOrEmpty(kept[k].teamName) ? string.Empty : StripColors(kept[k].teamName).Trim().ToLowerInvariant()));
                if (teamKey.Length > 0 && teamNames.Contains(teamKey))
                {
                    matchingTeams++;
                }
            }
            // The filter applies only when the matches name at least two teams and at least one
            // placement's team is among them, so entries whose placements use unrelated team names
            // are not emptied. Placements with no team name always pass.
            if (teamNames.Count >= 2 && matchingTeams > 0)
            {
                List<TourneyPlacement> filtered = new List<TourneyPlacement>();
                for (int l = 0; l < kept.Count; l++)
                {
                    TourneyPlacement candidate = kept[l];
                    string teamKey = ((string.IsNullOrEmpty(candidate.teamName) ? string.Empty : StripColors(candidate.teamName).Trim().ToLowerInvariant()));
                    if (teamKey.Length == 0 || teamNames.Contains(teamKey))
                    {
                        filtered.Add(candidate);
                        continue;
                    }
                    removed++;
                }
                // The filtered list replaces the deduplicated one only if it keeps at least half.
                // Example: of 6, keeping 3 gives 6 >= 6, so it is applied. Keeping 2 gives 4 < 6,
                // so the unfiltered list stays.
                if (filtered.Count > 0 && filtered.Count * 2 >= kept.Count)
                {
                    kept = filtered;
                }
            }
        }
        // Every merge or drop shortens the list, so comparing counts is enough to detect a change.
        // When nothing changed, the original list object is kept.
        if (kept.Count != e.placements.Count)
        {
            e.placements = kept;
        }
        return removed;
    }

    /// <summary>
    /// Adds the normalized nick of each existing Red or Blue player with a non-empty nick to
    /// tourneyPlayedNicks, skipping ones already there. The list is created even when there is no
    /// GameManager.
    /// </summary>
    private void TourneyRegisterPlayedNicks()
    {
        if (tourneyPlayedNicks == null)
        {
            tourneyPlayedNicks = new List<string>();
        }
        if ((UnityEngine.Object)GameManager.instance == (UnityEngine.Object)null || GameManager.instance.players == null)
        {
            return;
        }
        CPlayer[] players = GameManager.instance.players;
        foreach (CPlayer player in players)
        {
            if (player != null && player.exist && !string.IsNullOrEmpty(player.nick) && (player.team == Team.Red || player.team == Team.Blue))
            {
                string nickKey = StripColors(player.nick).Trim().ToLowerInvariant();
                if (!string.IsNullOrEmpty(nickKey) && !tourneyPlayedNicks.Contains(nickKey))
                {
                    tourneyPlayedNicks.Add(nickKey);
                }
            }
        }
    }

    /// <summary>
    /// With no recorded nicks every nick counts as played (true). An empty nick gives false.
    /// Otherwise the nick is normalized and looked up in the list.
    /// </summary>
    private bool TourneyNickPlayed(string nick)
    {
        if (tourneyPlayedNicks == null || tourneyPlayedNicks.Count == 0)
        {
            return true;
        }
        if (string.IsNullOrEmpty(nick))
        {
            return false;
        }
        string nickKey = StripColors(nick).Trim().ToLowerInvariant();
        return tourneyPlayedNicks.Contains(nickKey);
    }

    /// <summary>
    /// A team size of 1 or less gets a score limit of 8 with no time limit. Larger teams get a time
    /// limit of 3 with no score limit. The menu fields and ScheduleDefaultMenuLimits are updated
    /// every time, but the live game is left alone during a running match and on clients.
    /// </summary>
    private void ApplyRandomyFormatLimits()
    {
        int newScoreLimit = ((randomTeamSize <= 1) ? 8 : 0);
        int newTimeLimit = ((randomTeamSize <= 1) ? 0 : 3);
        randomMenuScoreLimit = newScoreLimit;
        randomMenuTimeLimit = newTimeLimit;
        randomMenuLimitsInit = true;
        if ((UnityEngine.Object)GameManager.instance == (UnityEngine.Object)null)
        {
            return;
        }
        ScheduleDefaultMenuLimits(newScoreLimit, newTimeLimit);
        if ((GameManager.instance.gameStatus == GameStatus.Play && !GameManager.instance.isAfterGame) || Network.isClient)
        {
            return;
        }
        // The limits are written to GameManager and to this class both before and after
        // StartNewGame, so they hold the new values whatever the restart does with them. The byte
        // casts only ever receive 0, 3 or 8.
        GameManager.instance.scoreLimit = newScoreLimit;
        GameManager.instance.timeLimit = newTimeLimit;
        scoreLimit = (byte)newScoreLimit;
        timeLimit = (byte)newTimeLimit;
        GameManager.instance.StartNewGame(GameManager.instance.currentBallIndex, GameManager.instance.currentStadiumIndex, newScoreLimit, newTimeLimit, GameStatus.Warmup, 0f);
        GameManager.instance.scoreLimit = newScoreLimit;
        GameManager.instance.timeLimit = newTimeLimit;
        scoreLimit = (byte)newScoreLimit;
        timeLimit = (byte)newTimeLimit;
        // The server pushes the restart to the others with RPC "K" (ball, stadium, limits, 1, 0f),
        // then sends RandomyLimits with the limits and the current mode flag as 1 or 0.
        if (Network.isServer && (UnityEngine.Object)NetworkManager.instance != (UnityEngine.Object)null)
        {
            NetworkView view = NetworkManager.instance.GetComponent<NetworkView>();
            view.RPC("K", RPCMode.Others, GameManager.instance.currentBallIndex, GameManager.instance.currentStadiumIndex, newScoreLimit, newTimeLimit, 1, 0f);
            view.RPC("RandomyLimits", RPCMode.Others, newScoreLimit, newTimeLimit, IsRandomyModeActive() ? 1 : 0);
        }
    }

    /// <summary>
    /// Looks for a match among the four newest records, newest first, that is not flagged random
    /// and has exactly this score, and flags the first one found. Example: with 10 records it
    /// checks indices 9, 8, 7 and 6. On success it resets randomModeSince and clientPatchUntil,
    /// rebuilds the history buckets, saves personal data, shows a toast and returns true. Otherwise
    /// it returns false.
    /// </summary>
    private bool TryPatchRandomRecord(int sRed, int sBlue)
    {
        if (matchHistory == null || matchHistory.Count == 0)
        {
            return false;
        }
        int oldest = Mathf.Max(0, matchHistory.Count - 4);
        for (int i = matchHistory.Count - 1; i >= oldest; i--)
        {
            MatchRecord record = matchHistory[i];
            if (record != null && !record.isRandom && record.redScore == sRed && record.blueScore == sBlue)
            {
                record.isRandom = true;
                matchHistory[i] = record;
                randomModeSince = Time.realtimeSinceStartup;
                clientPatchUntil = 0f;
                RebuildHistoryBuckets();
                SavePersonalData();
                ShowStatsToast("🎲 Mecz z losowania zapisany w historii randomów.", 2.5f);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Runs on the server only. It sends "RND1|" followed by "1" or "0" for the current mode to the
    /// others over CareerDataRPC. Errors are swallowed.
    /// </summary>
    private void BroadcastRandomyModeToClients()
    {
        if (!Network.isServer || (UnityEngine.Object)NetworkManager.instance == (UnityEngine.Object)null)
        {
            return;
        }
        try
        {
            NetworkManager.instance.GetComponent<NetworkView>().RPC("CareerDataRPC", RPCMode.Others, "RND1|" + (IsRandomyModeActive() ? "1" : "0"));
        }
        catch
        {
        }
    }

    /// <summary>
    /// Runs SanitizeTourneyPlacements over every entry and returns the summed count. A null list
    /// gives 0.
    /// </summary>
    private int SanitizeTourneyHistoryInMemory()
    {
        if (tourneyHistory == null)
        {
            return 0;
        }
        int removed = 0;
        for (int i = 0; i < tourneyHistory.Count; i++)
        {
            removed += SanitizeTourneyPlacements(tourneyHistory[i]);
        }
        return removed;
    }

    /// <summary>
    /// Running totals for one player in the room. The derived properties compute rates on read and
    /// return 0 when the divisor is zero, so a player with no matches never divides by zero.
    /// </summary>
    public class RoomPlayerStats
    {
        public string key;
        public string nick;
        public string countryCode;
        public Texture flagTexture;
        public int matches;
        public int wins;
        public int draws;
        public int losses;
        public int mvps;
        public int goals;
        public int assists;
        public int ownGoals;
        public float totalRating;
        public float totalPoints;
        public int kicks;
        public int accurateKicks;
        public int ballSteals;
        public int ballLosses;
        public int ballReceptions;
        public float possessionTime;
        public float distance;
        public float playTime;
        public int hatTricks;
        public int bestMatchGoals;
        public float bestMatchRating;
        public float bestMatchPoints;
        public int currentWinStreak;
        public int bestWinStreak;
        public List<char> recentForm;
        public List<float> recentRatings;
        public Dictionary<string, int> allyMatches;
        public Dictionary<string, int> allyWins;
        public Dictionary<string, int> oppMatches;
        public Dictionary<string, int> oppWins;
        public Dictionary<string, int> oppLosses;
        public Dictionary<string, string> knownNicks;
        public int tourneyMatches;
        public int tourneyWins;
        public int tourneyFinals;
        public int tourneyFinalsWon;
        public int tourneySemis;
        public int tourneyThirds;

        public float AvgRating
        {
            get
            {
                if (matches <= 0)
                {
                    return 0f;
                }
                return totalRating / (float)matches;
            }
        }

        public float AvgPoints
        {
            get
            {
                if (matches <= 0)
                {
                    return 0f;
                }
                return totalPoints / (float)matches;
            }
        }

        /// <summary>
        /// Creates every collection empty so callers can add without null checks. Numeric totals
        /// start at zero.
        /// </summary>
        public RoomPlayerStats()
        {
            recentForm = new List<char>();
            recentRatings = new List<float>();
            allyMatches = new Dictionary<string, int>();
            allyWins = new Dictionary<string, int>();
            oppMatches = new Dictionary<string, int>();
            oppWins = new Dictionary<string, int>();
            oppLosses = new Dictionary<string, int>();
            knownNicks = new Dictionary<string, string>();
        }

        /// <summary>
        /// Percentage from 0 to 100. Example: 3 wins in 4 matches gives 75.
        /// </summary>
        public float WinRate
        {
            get
            {
                if (matches <= 0)
                {
                    return 0f;
                }
                return (float)(100 * wins) / (float)matches;
            }
        }

        /// <summary>
        /// Three points per win and one per draw, plus one per MVP. Losses add nothing. Example: 4
        /// wins, 2 draws and 1 MVP give 15.
        /// </summary>
        public int LeaguePoints
        {
            get
            {
                return wins * 3 + draws + mvps;
            }
        }

        /// <summary>
        /// Weights the average rating at 70% and the win rate, scaled to 0–10, at 30%. A player
        /// with no matches gets 6. Example: AvgRating 7.0 with WinRate 50 gives 4.9 + 1.5 = 6.4.
        /// </summary>
        public float PowerScore
        {
            get
            {
                if (matches <= 0)
                {
                    return 6f;
                }
                return AvgRating * 0.7f + WinRate / 10f * 0.3f;
            }
        }

        public int GoalContributions
        {
            get
            {
                return goals + assists;
            }
        }

        public float GoalsPerMatch
        {
            get
            {
                if (matches <= 0)
                {
                    return 0f;
                }
                return (float)goals / (float)matches;
            }
        }

        public float AssistsPerMatch
        {
            get
            {
                if (matches <= 0)
                {
                    return 0f;
                }
                return (float)assists / (float)matches;
            }
        }

        public float ContributionsPerMatch
        {
            get
            {
                if (matches <= 0)
                {
                    return 0f;
                }
                return (float)(goals + assists) / (float)matches;
            }
        }

        public float StealsPerMatch
        {
            get
            {
                if (matches <= 0)
                {
                    return 0f;
                }
                return (float)ballSteals / (float)matches;
            }
        }

        public float LossesPerMatch
        {
            get
            {
                if (matches <= 0)
                {
                    return 0f;
                }
                return (float)ballLosses / (float)matches;
            }
        }

        /// <summary>
        /// Divides by kicks, not matches, as a percentage. Example: 8 accurate out of 10 kicks
        /// gives 80.
        /// </summary>
        public float KickAccuracy
        {
            get
            {
                if (kicks <= 0)
                {
                    return 0f;
                }
                return (float)(100 * accurateKicks) / (float)kicks;
            }
        }

        public float DistanceKm
        {
            get
            {
                return distance / 1000f;
            }
        }

        /// <summary>
        /// Divides distance by 1000 and then by matches. Example: 12000 over 4 matches gives 3.
        /// </summary>
        public float DistancePerMatchKm
        {
            get
            {
                if (matches <= 0)
                {
                    return 0f;
                }
                return distance / 1000f / (float)matches;
            }
        }
    }

    /// <summary>
    /// Per-player totals for a single match. The rating is kept as a weighted sum plus its total
    /// weight, from which an average can be formed when the weight is above zero.
    /// </summary>
    private class MatchPlayerAgg
    {
        public string nick;

        public string countryCode;

        public Texture flagTexture;

        public Team mainTeam;

        public float mainTeamTime;

        public int goals;

        public int assists;

        public int ownGoals;

        public float points;

        public float ratingWeightedSum;

        public float ratingWeight;

        public int kicks;

        public int accurateKicks;

        public int ballSteals;

        public int ballLosses;

        public int ballReceptions;

        public float possessionTime;

        public float distance;

        public float playTime;

        public float matchRating;

        public float matchPoints;
    }

    /// <summary>
    /// Links a player slot index and key with their current team, a float power value and a source
    /// label.
    /// </summary>
    private class BalanceEntry
    {
        public int playerIndex;

        public string key;

        public string nick;

        public Team currentTeam;

        public float power;

        public string sourceLabel;
    }

    /// <summary>
    /// One bettor's prediction, identified by key and nick: a red and blue score plus an MVP key
    /// and nick.
    /// </summary>
    public class TyperBet
    {
        public string bettorKey;

        public string bettorNick;

        public int redScore;

        public int blueScore;

        public string mvpKey;

        public string mvpNick;
    }

    public class TyperLeaderboardEntry
    {
        public string key;

        public string nick;

        public int points;

        public int exactHits;

        public int winnerHits;

        public int mvpHits;

        public int totalBets;

        public int currentStreak;

        public int bestStreak;

        public int lastDelta;
    }

    public class TourneySignup
    {
        public string key;

        public string nick;
    }

    /// <summary>
    /// The constructor creates both member lists empty, so a new team always has non-null lists.
    /// The two lists are kept separately, one for keys and one for nicks.
    /// </summary>
    public class TourneyTeam
    {
        public int id;

        public string name;

        public List<string> memberKeys;

        public List<string> memberNicks;

        public TourneyTeam()
        {
            memberKeys = new List<string>();
            memberNicks = new List<string>();
        }
    }

    /// <summary>
    /// Teams are referenced by id through teamAId, teamBId and winnerTeamId rather than by object.
    /// </summary>
    public class TourneyMatch
    {
        public int id;

        public int round;

        public int slot;

        public int teamAId;

        public int teamBId;

        public int scoreA;

        public int scoreB;

        public int winnerTeamId;

        public bool finished;

        public bool isWalkover;

        public bool isThirdPlace;
    }

    /// <summary>
    /// A stored match. The per-player arrays are parallel: index i in each belongs to player
    /// keys[i]. Serialize loops over keys.Length and indexes every other array with the same i, so
    /// each array must be at least that long.
    /// </summary>
    [Serializable]
    public class MatchRecord
    {
        public string id;

        public int day;

        public int month;

        public int year;

        public int hour;

        public int minute;

        public int redScore;

        public int blueScore;

        public string roomName;

        public string mvpNick;

        public int playerCount;

        public string[] keys;

        public string[] nicks;

        public string[] countries;

        public int[] teams;

        public int[] goals;

        public int[] assists;

        public int[] ownGoals;

        public int[] kicks;

        public int[] accurateKicks;

        public int[] ballSteals;

        public int[] ballLosses;

        public int[] ballReceptions;

        public float[] possession;

        public float[] distance;

        public float[] playTime;

        public float[] ratings;

        public bool isTourney;

        public int tourneyRound;

        public string tourneyStage;

        public bool isRandom;

        /// <summary>
        /// All arrays start empty and all strings start as empty strings, so a fresh record
        /// serializes to a single match line with no player lines. A tourneyRound of -1 is the
        /// default when no round is set.
        /// </summary>
        public MatchRecord()
        {
            keys = new string[0];
            nicks = new string[0];
            countries = new string[0];
            teams = new int[0];
            goals = new int[0];
            assists = new int[0];
            ownGoals = new int[0];
            kicks = new int[0];
            accurateKicks = new int[0];
            ballSteals = new int[0];
            ballLosses = new int[0];
            ballReceptions = new int[0];
            possession = new float[0];
            distance = new float[0];
            playTime = new float[0];
            ratings = new float[0];
            roomName = string.Empty;
            mvpNick = string.Empty;
            isTourney = false;
            tourneyRound = -1;
            tourneyStage = string.Empty;
            isRandom = false;
        }

        /// <summary>
        /// year is stored as an offset from 2012, and this adds it back. A null record gives 2012.
        /// </summary>
        public static int GetYearFull(MatchRecord r)
        {
            if (r == null)
            {
                return 2012;
            }
            return r.year + 2012;
        }

        /// <summary>
        /// Uses the stored offset year, not the full year, and pads each part to at least two
        /// digits. Example: year 5, month 3, day 7 gives "05-03-07". String order follows date
        /// order while every part stays two digits.
        /// </summary>
        public string GetDayKey()
        {
            return year.ToString("00") + "-" + month.ToString("00") + "-" + day.ToString("00");
        }

        /// <summary>
        /// Zero-pads day and month and appends the full year. Example: day 7 and month 3 give
        /// "07.03." followed by the stored year plus 2012.
        /// </summary>
        public string GetDateText()
        {
            return ((day < 10) ? "0" : string.Empty) + day + "." + ((month < 10) ? "0" : string.Empty) + month + "." + (year + 2012);
        }

        /// <summary>
        /// Zero-pads hour and minute. Example: hour 9, minute 5 gives "09:05".
        /// </summary>
        public string GetTimeText()
        {
            return ((hour < 10) ? "0" : string.Empty) + hour + ":" + ((minute < 10) ? "0" : string.Empty) + minute;
        }

        public string GetScoreText()
        {
            return redScore + " : " + blueScore;
        }

        /// <summary>
        /// Linear search by exact key. It returns -1 for a null array, an empty key or no match.
        /// With duplicate keys the first index wins.
        /// </summary>
        public int IndexOfPlayer(string key)
        {
            if (keys == null || string.IsNullOrEmpty(key))
            {
                return -1;
            }
            for (int i = 0; i < keys.Length; i++)
            {
                if (keys[i] == key)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Emits one line starting "M" with the match fields separated by tabs, then one "P" line
        /// per player carrying the match id and the player's index, so a reader can tie rows back
        /// to their match. Text fields go through SanitizeMatchField before being placed between
        /// tabs.
        /// </summary>
        public string Serialize()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("M\t").Append(StatsManager.SanitizeMatchField(id)).Append('\t');
            stringBuilder.Append(day).Append('\t').Append(month).Append('\t')
                .Append(year)
                .Append('\t');
            stringBuilder.Append(hour).Append('\t').Append(minute).Append('\t');
            stringBuilder.Append(redScore).Append('\t').Append(blueScore)
                .Append('\t');
            stringBuilder.Append(StatsManager.SanitizeMatchField(roomName)).Append('\t');
            stringBuilder.Append(StatsManager.SanitizeMatchField(mvpNick)).Append('\t');
            stringBuilder.Append(isTourney ? "1" : "0").Append('\t');
            stringBuilder.Append(tourneyRound.ToString(System.Globalization.CultureInfo.InvariantCulture)).Append('\t');
            stringBuilder.Append(StatsManager.SanitizeMatchField(tourneyStage)).Append('\t');
            stringBuilder.Append(isRandom ? "1" : "0").AppendLine();
            // Floats are formatted with the invariant culture, so '.' is the decimal separator
            // regardless of system locale. "0.##" drops trailing zeros (12.50 becomes "12.5", 3
            // becomes "3"), while ratings always get two decimals (7 becomes "7.00").
            int count = ((keys != null) ? keys.Length : 0);
            System.Globalization.CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
            for (int i = 0; i < count; i++)
            {
                stringBuilder.Append("P\t").Append(StatsManager.SanitizeMatchField(id)).Append('\t')
                    .Append(i)
                    .Append('\t');
                stringBuilder.Append(StatsManager.SanitizeMatchField(keys[i])).Append('\t');
                stringBuilder.Append(StatsManager.SanitizeMatchField(nicks[i])).Append('\t');
                stringBuilder.Append(StatsManager.SanitizeMatchField(countries[i])).Append('\t');
                stringBuilder.Append(teams[i]).Append('\t');
                stringBuilder.Append(goals[i]).Append('\t');
                stringBuilder.Append(assists[i]).Append('\t');
                stringBuilder.Append(ownGoals[i]).Append('\t');
                stringBuilder.Append(kicks[i]).Append('\t');
                stringBuilder.Append(accurateKicks[i]).Append('\t');
                stringBuilder.Append(ballSteals[i]).Append('\t');
                stringBuilder.Append(ballLosses[i]).Append('\t');
                stringBuilder.Append(ballReceptions[i]).Append('\t');
                stringBuilder.Append(possession[i].ToString("0.##", invariantCulture)).Append('\t');
                stringBuilder.Append(distance[i].ToString("0.##", invariantCulture)).Append('\t');
                stringBuilder.Append(playTime[i].ToString("0.##", invariantCulture)).Append('\t');
                stringBuilder.Append(ratings[i].ToString("0.00", invariantCulture)).AppendLine();
            }
            return stringBuilder.ToString();
        }
    }

    [Serializable]
    public partial class PlayerProfile
    {
        public string key;

        public string nick;

        public string countryCode;

        public int matches;

        public int wins;

        public int draws;

        public int losses;

        public int mvps;

        public int goals;

        public int assists;

        public int ownGoals;

        public int kicks;

        public int accurateKicks;

        public int ballSteals;

        public int ballLosses;

        public int ballReceptions;

        public float possessionTime;

        public float distance;

        public float playTime;

        public int hatTricks;

        public int bestMatchGoals;

        public float bestMatchRating;

        public float bestMatchPoints;

        public int currentWinStreak;

        public int bestWinStreak;

        public float totalRating;

        public float totalPoints;

        public List<char> recentForm;

        /// <summary>
        /// nick and countryCode start as empty strings and recentForm as an empty list. key stays
        /// null until set.
        /// </summary>
        public PlayerProfile()
        {
            nick = string.Empty;
            countryCode = string.Empty;
            recentForm = new List<char>();
        }

        /// <summary>
        /// Copies the counters and totals from room stats into a new profile. recentForm is copied
        /// element by element into the profile's own list, so later changes to the room stats leave
        /// the profile unchanged. A null source gives a blank profile. The flag texture, recent
        /// ratings, ally and opponent dictionaries, known nicks and tournament counters are not
        /// copied.
        /// </summary>
        public static PlayerProfile FromStats(RoomPlayerStats p)
        {
            PlayerProfile profile = new PlayerProfile();
            if (p == null)
            {
                return profile;
            }
            profile.key = p.key;
            profile.nick = p.nick;
            profile.countryCode = p.countryCode;
            profile.matches = p.matches;
            profile.wins = p.wins;
            profile.draws = p.draws;
            profile.losses = p.losses;
            profile.mvps = p.mvps;
            profile.goals = p.goals;
            profile.assists = p.assists;
            profile.ownGoals = p.ownGoals;
            profile.kicks = p.kicks;
            profile.accurateKicks = p.accurateKicks;
            profile.ballSteals = p.ballSteals;
            profile.ballLosses = p.ballLosses;
            profile.ballReceptions = p.ballReceptions;
            profile.possessionTime = p.possessionTime;
            profile.distance = p.distance;
            profile.playTime = p.playTime;
            profile.hatTricks = p.hatTricks;
            profile.bestMatchGoals = p.bestMatchGoals;
            profile.bestMatchRating = p.bestMatchRating;
            profile.bestMatchPoints = p.bestMatchPoints;
            profile.currentWinStreak = p.currentWinStreak;
            profile.bestWinStreak = p.bestWinStreak;
            profile.totalRating = p.totalRating;
            profile.totalPoints = p.totalPoints;
            if (p.recentForm != null)
            {
                for (int i = 0; i < p.recentForm.Count; i++)
                {
                    profile.recentForm.Add(p.recentForm[i]);
                }
            }
            return profile;
        }
    }
}
