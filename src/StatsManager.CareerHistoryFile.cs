/*
 * Reads and writes the line-based career history format, seats tournament teams in the live room,
 * folds duplicate career entries together and snapshots finished tournaments. Both loaders decrypt
 * a file and split it into tab-separated lines: "M" match lines, "P" player lines that attach to
 * the match with the same id, and an "S" profile line. They merge unseen match ids into
 * matchHistory, cap it at 4000, sort it and rebuild the derived buckets, and the exporter writes
 * the same layout back. Tournament seating takes two steps: TourneyAssignTeamsToRoom sends
 * everyone to spectators and marks members, and UpdateTourneyTeamAssign, polled later, places them
 * on Red or Blue. Career merging uses ViewNick as a loose identity, and summaries of finished
 * tournaments are kept only on the server.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public partial class StatsManager : MonoBehaviour
{
    /// <summary>
    /// Loads one career file into matchHistory and localProfile and returns how many match lines
    /// the file held, not how many were new. A missing path or file, a payload that fails to
    /// decrypt, a file without match lines, or any exception all give 0. Unlike
    /// ReadHistoryFromCareerPlain, it also reads the header's key column and rebuilds the
    /// tournament aggregates.
    /// </summary>
    private int LoadPersonalDataFrom(string path, string myKey)
    {
        if (string.IsNullOrEmpty(path))
        {
            return 0;
        }

        // Both collections are created before the try, so the later steps, including the profile
        // key fill at the end, never see null.
        if (matchHistory == null)
        {
            matchHistory = new List<MatchRecord>();
        }

        if (localProfile == null)
        {
            localProfile = new PlayerProfile();
        }

        try
        {
            if (!System.IO.File.Exists(path))
            {
                return 0;
            }

            string text;
            if (!TryDecryptCareerPayload(System.IO.File.ReadAllText(path, Encoding.UTF8), out text))
            {
                return 0;
            }

            // Splitting on both line-ending characters and dropping empties makes "\r\n" files and
            // blank lines parse the same as "\n" files.
            string[] fileLines = text.Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
            // exporterKey receives the third column of the header line, which
            // BuildHistoryExportForCareerFile writes as the exporting player's key.
            string exporterKey = string.Empty;
            // dictionary maps a match id to its record so later P lines can find their match; list
            // keeps every parsed record in file order for the merge step.
            Dictionary<string, MatchRecord> dictionary = new Dictionary<string, MatchRecord>();
            List<MatchRecord> list = new List<MatchRecord>();

            for (int i = 0; i < fileLines.Length; i++)
            {
                string line = fileLines[i];
                if (string.IsNullOrEmpty(line))
                {
                    continue;
                }

                string[] lineCols = line.Split('\t');
                if (lineCols.Length == 0)
                {
                    continue;
                }

                // Header line: the marker prefix, then a count, then a key; only the key column is
                // used here.
                if (lineCols[0].StartsWith("#HG2_HIST_") && lineCols.Length >= 3)
                {
                    exporterKey = lineCols[2];
                    continue;
                }

                // A match line needs at least 11 columns: id, day, month, year, hour, minute, red
                // score, blue score, room name and MVP nick. Any tournament columns are read from
                // index 11 onward by ReadTourneyCols.
                if (lineCols[0] == "M" && lineCols.Length >= 11)
                {
                    MatchRecord record = new MatchRecord();
                    record.id = lineCols[1];
                    record.day = ParseIntSafe(lineCols[2], 1);
                    record.month = ParseIntSafe(lineCols[3], 1);
                    record.year = ParseIntSafe(lineCols[4], 0);
                    record.hour = ParseIntSafe(lineCols[5], 0);
                    record.minute = ParseIntSafe(lineCols[6], 0);
                    record.redScore = ParseIntSafe(lineCols[7], 0);
                    record.blueScore = ParseIntSafe(lineCols[8], 0);
                    record.roomName = lineCols[9];
                    record.mvpNick = lineCols[10];
                    ReadTourneyCols(lineCols, 11, record);
                    // A repeated id replaces the dictionary entry, so later P lines attach to the
                    // newest record with that id.
                    dictionary[record.id] = record;
                    list.Add(record);
                    continue;
                }

                // A player line needs 19 columns: the match id at index 1, index 2 unread, then
                // key, nick, country, team and twelve stat values. A player line whose match id
                // has not appeared on an earlier M line is dropped, so an M line must precede its
                // P lines.
                if (lineCols[0] == "P" && lineCols.Length >= 19)
                {
                    string recordId = lineCols[1];
                    MatchRecord existing;
                    if (!dictionary.TryGetValue(recordId, out existing))
                    {
                        continue;
                    }

                    // The per-player arrays are parallel: index i in every array describes the
                    // same player. Each P line copies all sixteen arrays into lists, appends one
                    // value to each and writes them back, which keeps the lengths equal. A new
                    // column must be added in all three blocks, or the indexes drift apart.
                    List<string> keys = new List<string>(existing.keys);
                    List<string> nicks = new List<string>(existing.nicks);
                    List<string> countries = new List<string>(existing.countries);
                    List<int> teams = new List<int>(existing.teams);
                    List<int> goals = new List<int>(existing.goals);
                    List<int> assists = new List<int>(existing.assists);
                    List<int> ownGoals = new List<int>(existing.ownGoals);
                    List<int> kicks = new List<int>(existing.kicks);
                    List<int> accurateKicks = new List<int>(existing.accurateKicks);
                    List<int> ballSteals = new List<int>(existing.ballSteals);
                    List<int> ballLosses = new List<int>(existing.ballLosses);
                    List<int> ballReceptions = new List<int>(existing.ballReceptions);
                    List<float> possession = new List<float>(existing.possession);
                    List<float> distance = new List<float>(existing.distance);
                    List<float> playTime = new List<float>(existing.playTime);
                    List<float> ratings = new List<float>(existing.ratings);

                    keys.Add(lineCols[3]);
                    nicks.Add(lineCols[4]);
                    countries.Add(lineCols[5]);
                    // The team column passes 2 as the second argument to ParseIntSafe, while the
                    // counters below pass 0.
                    teams.Add(ParseIntSafe(lineCols[6], 2));
                    goals.Add(ParseIntSafe(lineCols[7], 0));
                    assists.Add(ParseIntSafe(lineCols[8], 0));
                    ownGoals.Add(ParseIntSafe(lineCols[9], 0));
                    kicks.Add(ParseIntSafe(lineCols[10], 0));
                    accurateKicks.Add(ParseIntSafe(lineCols[11], 0));
                    ballSteals.Add(ParseIntSafe(lineCols[12], 0));
                    ballLosses.Add(ParseIntSafe(lineCols[13], 0));
                    ballReceptions.Add(ParseIntSafe(lineCols[14], 0));
                    possession.Add(ParseFloatSafe(lineCols[15], 0f));
                    distance.Add(ParseFloatSafe(lineCols[16], 0f));
                    playTime.Add(ParseFloatSafe(lineCols[17], 0f));
                    ratings.Add(ParseFloatSafe(lineCols[18], 0f));

                    existing.keys = keys.ToArray();
                    existing.nicks = nicks.ToArray();
                    existing.countries = countries.ToArray();
                    existing.teams = teams.ToArray();
                    existing.goals = goals.ToArray();
                    existing.assists = assists.ToArray();
                    existing.ownGoals = ownGoals.ToArray();
                    existing.kicks = kicks.ToArray();
                    existing.accurateKicks = accurateKicks.ToArray();
                    existing.ballSteals = ballSteals.ToArray();
                    existing.ballLosses = ballLosses.ToArray();
                    existing.ballReceptions = ballReceptions.ToArray();
                    existing.possession = possession.ToArray();
                    existing.distance = distance.ToArray();
                    existing.playTime = playTime.ToArray();
                    existing.ratings = ratings.ToArray();
                    // playerCount is recomputed from keys, so it equals the array length after
                    // every appended player.
                    existing.playerCount = keys.Count;
                    continue;
                }

                // Profile line. A null parse result leaves the previous profile in place, and a
                // later S line replaces an earlier one.
                if (lineCols[0] == "S" && lineCols.Length >= 4)
                {
                    PlayerProfile parsed = PlayerProfile.Parse(lineCols);
                    if (parsed != null)
                    {
                        localProfile = parsed;
                    }
                }
            }

            if (!string.IsNullOrEmpty(myKey) && !string.IsNullOrEmpty(exporterKey) && myKey != exporterKey && localProfile != null && string.IsNullOrEmpty(localProfile.key))
            {
                localProfile.key = myKey;
            }

            // A file with only a header or a profile returns here, before any trim, sort or
            // rebuild and before the profile key fallback below.
            if (list.Count == 0)
            {
                return 0;
            }

            for (int j = 0; j < list.Count; j++)
            {
                MatchRecord record2 = list[j];
                if (record2 == null)
                {
                    continue;
                }

                // The duplicate check scans the whole history for each parsed record. A record
                // with an empty id skips the check and is appended.
                bool exists = false;
                if (!string.IsNullOrEmpty(record2.id))
                {
                    for (int k = 0; k < matchHistory.Count; k++)
                    {
                        if (matchHistory[k] != null && matchHistory[k].id == record2.id)
                        {
                            exists = true;
                            break;
                        }
                    }
                }

                if (!exists)
                {
                    matchHistory.Add(record2);
                }
            }

            // Keeps at most 4000 records by removing from the front of the list before sorting.
            // For example, with 3990 stored and 15 new ones appended, the first 5 entries in list
            // order are removed.
            while (matchHistory.Count > 4000)
            {
                matchHistory.RemoveAt(0);
            }

            if (string.IsNullOrEmpty(localProfile.key))
            {
                localProfile.key = myKey;
            }

            // Sorting, bucket rebuild and tournament aggregation run only after the merge and
            // trim, so they see the final list.
            SortHistoryChronologically();
            RebuildHistoryBuckets();
            RebuildLocalTourneyAggFromHistory(myKey);
            // Stores the full history size after the load, as the CareerStats.dat loader does when
            // it adds records.
            lastSavedRecordCount = matchHistory.Count;
            // The return value counts every match line parsed from the file, duplicates included.
            return list.Count;
        }
        catch
        {
            return 0;
        }
    }

    /// <summary>
    /// Reads CareerStats.dat from the stats directory and merges its matches through
    /// ReadHistoryFromCareerPlain. It returns the number of newly added matches, and 0 when the
    /// file is missing, fails to decrypt or throws. lastSavedRecordCount only changes when
    /// something was added.
    /// </summary>
    private int LoadHistoryFromCareerStatsFile(string myKey)
    {
        try
        {
            string path = System.IO.Path.Combine(GetStatsDirectory(), "CareerStats.dat");
            if (!System.IO.File.Exists(path))
            {
                return 0;
            }

            string plain;
            if (!TryDecryptCareerPayload(System.IO.File.ReadAllText(path, Encoding.UTF8), out plain))
            {
                return 0;
            }

            int count = ReadHistoryFromCareerPlain(plain, myKey);
            if (count > 0)
            {
                lastSavedRecordCount = matchHistory.Count;
            }

            return count;
        }
        catch
        {
            return 0;
        }
    }

    /// <summary>
    /// Builds the plain text that both loaders read back. That text is a header line with the
    /// marker, history count and sanitized key, then each record's serialized block, then the
    /// profile when it has a key. With no history the result is an empty string, so the profile is
    /// not exported either.
    /// </summary>
    private string BuildHistoryExportForCareerFile(string myKey)
    {
        if (matchHistory == null || matchHistory.Count == 0)
        {
            return string.Empty;
        }

        StringBuilder sb = new StringBuilder();
        // Header columns are tab-separated; LoadPersonalDataFrom reads the third one as the key.
        sb.Append("#HG2_HIST_V2\t").Append(matchHistory.Count.ToString(CultureInfo.InvariantCulture)).Append('\t').Append(SanitizeMatchField(myKey)).AppendLine();
        for (int i = 0; i < matchHistory.Count; i++)
        {
            MatchRecord record = matchHistory[i];
            if (record == null || string.IsNullOrEmpty(record.id))
            {
                continue;
            }

            // Records without an id are left out because the loaders attach P lines by match id.
            sb.Append(record.Serialize());
        }

        if (localProfile != null && !string.IsNullOrEmpty(localProfile.key))
        {
            sb.Append(localProfile.Serialize());
        }

        return sb.ToString();
    }

    /// <summary>
    /// Parses decrypted career text and merges unseen matches into matchHistory, returning how many
    /// were added. It uses the same M/P/S layout as LoadPersonalDataFrom, but ignores the header,
    /// skips records with an empty id, leaves the profile key alone and does not rebuild tournament
    /// aggregates.
    /// </summary>
    private int ReadHistoryFromCareerPlain(string plain, string myKey)
    {
        // Quick rejection: the text must contain a newline followed by "M" and a tab. At least one
        // match line must therefore come after another line, as the exported header ensures; text
        // whose only match line is the very first line returns 0.
        if (string.IsNullOrEmpty(plain) || plain.IndexOf("\nM\t", System.StringComparison.Ordinal) < 0)
        {
            return 0;
        }

        if (matchHistory == null)
        {
            matchHistory = new List<MatchRecord>();
        }

        string[] lines = plain.Split(new char[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
        Dictionary<string, MatchRecord> dict = new Dictionary<string, MatchRecord>();
        List<MatchRecord> newRecords = new List<MatchRecord>();

        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i];
            if (string.IsNullOrEmpty(line))
            {
                continue;
            }

            string[] cols = line.Split('\t');
            if (cols.Length == 0)
            {
                continue;
            }

            if (cols[0] == "M" && cols.Length >= 11)
            {
                MatchRecord record = new MatchRecord();
                record.id = cols[1];
                record.day = ParseIntSafe(cols[2], 1);
                record.month = ParseIntSafe(cols[3], 1);
                record.year = ParseIntSafe(cols[4], 0);
                record.hour = ParseIntSafe(cols[5], 0);
                record.minute = ParseIntSafe(cols[6], 0);
                record.redScore = ParseIntSafe(cols[7], 0);
                record.blueScore = ParseIntSafe(cols[8], 0);
                record.roomName = cols[9];
                record.mvpNick = cols[10];
                ReadTourneyCols(cols, 11, record);
                dict[record.id] = record;
                newRecords.Add(record);
                continue;
            }

            // A profile line is applied even when no match ends up added.
            if (cols[0] == "S" && cols.Length >= 4)
            {
                PlayerProfile parsedProfile = PlayerProfile.Parse(cols);
                if (parsedProfile != null)
                {
                    localProfile = parsedProfile;
                }

                continue;
            }

            // Anything that is not a well-formed P line, the header included, is skipped here.
            if (cols[0] != "P" || cols.Length < 19)
            {
                continue;
            }

            string recordId = cols[1];
            MatchRecord recordContainer;
            // A P line whose match id has not appeared on an earlier M line in this text is
            // ignored.
            if (!dict.TryGetValue(recordId, out recordContainer))
            {
                continue;
            }

            // The same parallel-array rebuild as in LoadPersonalDataFrom: every array grows by
            // one, so index i stays the same player across all of them.
            List<string> players_keys = new List<string>(recordContainer.keys);
            List<string> players_nicks = new List<string>(recordContainer.nicks);
            List<string> players_countries = new List<string>(recordContainer.countries);
            List<int> players_teams = new List<int>(recordContainer.teams);
            List<int> players_goals = new List<int>(recordContainer.goals);
            List<int> players_assists = new List<int>(recordContainer.assists);
            List<int> players_ownGoals = new List<int>(recordContainer.ownGoals);
            List<int> players_kicks = new List<int>(recordContainer.kicks);
            List<int> players_accurateKicks = new List<int>(recordContainer.accurateKicks);
            List<int> players_ballSteals = new List<int>(recordContainer.ballSteals);
            List<int> players_ballLosses = new List<int>(recordContainer.ballLosses);
            List<int> players_ballReceptions = new List<int>(recordContainer.ballReceptions);
            List<float> players_possession = new List<float>(recordContainer.possession);
            List<float> players_distance = new List<float>(recordContainer.distance);
            List<float> players_playTime = new List<float>(recordContainer.playTime);
            List<float> players_ratings = new List<float>(recordContainer.ratings);

            players_keys.Add(cols[3]);
            players_nicks.Add(cols[4]);
            players_countries.Add(cols[5]);
            players_teams.Add(ParseIntSafe(cols[6], 2));
            players_goals.Add(ParseIntSafe(cols[7], 0));
            players_assists.Add(ParseIntSafe(cols[8], 0));
            players_ownGoals.Add(ParseIntSafe(cols[9], 0));
            players_kicks.Add(ParseIntSafe(cols[10], 0));
            players_accurateKicks.Add(ParseIntSafe(cols[11], 0));
            players_ballSteals.Add(ParseIntSafe(cols[12], 0));
            players_ballLosses.Add(ParseIntSafe(cols[13], 0));
            players_ballReceptions.Add(ParseIntSafe(cols[14], 0));
            players_possession.Add(ParseFloatSafe(cols[15], 0f));
            players_distance.Add(ParseFloatSafe(cols[16], 0f));
            players_playTime.Add(ParseFloatSafe(cols[17], 0f));
            players_ratings.Add(ParseFloatSafe(cols[18], 0f));

            recordContainer.keys = players_keys.ToArray();
            recordContainer.nicks = players_nicks.ToArray();
            recordContainer.countries = players_countries.ToArray();
            recordContainer.teams = players_teams.ToArray();
            recordContainer.goals = players_goals.ToArray();
            recordContainer.assists = players_assists.ToArray();
            recordContainer.ownGoals = players_ownGoals.ToArray();
            recordContainer.kicks = players_kicks.ToArray();
            recordContainer.accurateKicks = players_accurateKicks.ToArray();
            recordContainer.ballSteals = players_ballSteals.ToArray();
            recordContainer.ballLosses = players_ballLosses.ToArray();
            recordContainer.ballReceptions = players_ballReceptions.ToArray();
            recordContainer.possession = players_possession.ToArray();
            recordContainer.distance = players_distance.ToArray();
            recordContainer.playTime = players_playTime.ToArray();
            recordContainer.ratings = players_ratings.ToArray();
            recordContainer.playerCount = players_keys.Count;
        }

        if (newRecords.Count == 0)
        {
            return 0;
        }

        int added = 0;
        for (int n = 0; n < newRecords.Count; n++)
        {
            MatchRecord record2 = newRecords[n];
            if (record2 == null || string.IsNullOrEmpty(record2.id))
            {
                continue;
            }

            bool exists = false;
            for (int k = 0; k < matchHistory.Count; k++)
            {
                if (matchHistory[k] != null && matchHistory[k].id == record2.id)
                {
                    exists = true;
                    break;
                }
            }

            if (exists)
            {
                continue;
            }

            matchHistory.Add(record2);
            added++;
        }

        // Trim, sort and bucket rebuild run only when at least one record was added, so a load
        // made up only of duplicates leaves the list order untouched.
        if (added > 0)
        {
            while (matchHistory.Count > 4000)
            {
                matchHistory.RemoveAt(0);
            }

            SortHistoryChronologically();
            RebuildHistoryBuckets();
        }

        return added;
    }

    /// <summary>
    /// Server-side room reset: registers the nicks that played, then moves every present player who
    /// is not a spectator to Spec. Clients return at once.
    /// </summary>
    private void TourneyClearTeamsToSpec()
    {
        if (Network.isClient || GameManager.instance == null || GameManager.instance.players == null)
        {
            return;
        }

        TourneyRegisterPlayedNicks();
        for (int i = 0; i < GameManager.instance.players.Length; i++)
        {
            CPlayer idle = GameManager.instance.players[i];
            if (idle != null && idle.exist && idle.team != Team.Spec)
            {
                MovePlayerToTeamServer(i, Team.Spec);
            }
        }
    }

    /// <summary>
    /// Posts a tournament chat line unless the text is empty or tourneyQuietChanges is set. That
    /// flag stays on while a team assignment is pending and is cleared by UpdateTourneyTeamAssign.
    /// </summary>
    private void SendTourneyLine(string msg)
    {
        if (string.IsNullOrEmpty(msg) || tourneyQuietChanges)
        {
            return;
        }

        SendChatSystemLine(msg);
    }

    /// <summary>
    /// First half of seating a tournament match, server only. Matches that are finished or lack
    /// either team id return early. Every present player is sent to spectators, members of team A
    /// or B are marked stage 1 with their side, and everyone else gets stage 0.
    /// UpdateTourneyTeamAssign places the marked players once tourneyAssignAt passes, 0.1 s of real
    /// time later.
    /// </summary>
    private void TourneyAssignTeamsToRoom(int matchIdx)
    {
        if (Network.isClient || tourneyMatches == null || matchIdx < 0 || matchIdx >= tourneyMatches.Count)
        {
            return;
        }

            TourneyMatch pending = tourneyMatches[matchIdx];
            if (pending.finished || pending.teamAId <= 0 || pending.teamBId <= 0)
            {
                return;
            }

            TourneyTeam tA = TourneyFindTeamById(pending.teamAId);
            TourneyTeam tB = TourneyFindTeamById(pending.teamBId);
            if (tA == null || tB == null || GameManager.instance == null || GameManager.instance.players == null)
            {
                return;
            }

            int pc = GameManager.instance.players.Length;
            // The three arrays are reallocated only when missing or shorter than the player slot
            // count. They stay index-aligned with GameManager.instance.players and may be longer
            // than it.
            if (tourneyAssignPendingTeamA == null || tourneyAssignPendingTeamA.Length < pc)
            {
                tourneyAssignPendingTeamA = new bool[pc];
                tourneyAssignPendingTeamB = new bool[pc];
                tourneyAssignStage = new int[pc];
            }

            for (int i = 0; i < pc; i++)
            {
                CPlayer p = GameManager.instance.players[i];
                // Empty slots are cleared so stale flags from an earlier match cannot seat whoever
                // later takes that slot.
                if (p == null || !p.exist)
                {
                    tourneyAssignStage[i] = 0;
                    tourneyAssignPendingTeamA[i] = false;
                    tourneyAssignPendingTeamB[i] = false;
                    continue;
                }

                // Membership is matched by normalized nick key, not by slot index.
                string key = NormalizeNickKey(p.nick);
                bool forA = tA.memberKeys.Contains(key);
                bool forB = tB.memberKeys.Contains(key);
                tourneyAssignPendingTeamA[i] = forA;
                tourneyAssignPendingTeamB[i] = forB;

                if (!forA && !forB)
                {
                    if (p.team != Team.Spec)
                    {
                        MovePlayerToTeamServer(i, Team.Spec);
                    }

                    tourneyAssignStage[i] = 0;
                }
                else
                {
                    // Members go to Spec too; they reach their side only in the second step.
                    if (p.team != Team.Spec)
                    {
                        MovePlayerToTeamServer(i, Team.Spec);
                    }

                    tourneyAssignStage[i] = 1;
                }
            }

            // realtimeSinceStartup keeps the delay independent of the game's time scale.
            tourneyAssignAt = Time.realtimeSinceStartup + 0.1f;
            tourneyAssignMatchIdx = matchIdx;
            // Stays set until UpdateTourneyTeamAssign finishes, which keeps SendTourneyLine silent
            // in between.
            tourneyQuietChanges = true;
        }

    /// <summary>
    /// Second half of the seating, polled repeatedly. It does nothing until tourneyAssignMatchIdx
    /// is set and the delay has passed. It then moves each stage-1 player to Red for team A or to
    /// Blue for team B and marks them stage 2, and sets players who left to stage 0. When no
    /// stage-1 player remains, the pending state is cleared.
    /// </summary>
    private void UpdateTourneyTeamAssign()
    {
        if (tourneyAssignMatchIdx < 0 || Network.isClient || GameManager.instance == null || GameManager.instance.players == null)
        {
            return;
        }

        // Missing arrays leave nothing to assign, so the pending state is reset instead of being
        // checked again on every poll.
        if (tourneyAssignPendingTeamA == null || tourneyAssignPendingTeamB == null || tourneyAssignStage == null)
        {
            tourneyAssignAt = -1f;
            tourneyAssignMatchIdx = -1;
            tourneyQuietChanges = false;
            return;
        }

        if (Time.realtimeSinceStartup < tourneyAssignAt)
        {
            return;
        }

        // n is bounded by both lengths because the flag arrays and the player list can differ in
        // size.
        int n = Mathf.Min(GameManager.instance.players.Length, tourneyAssignStage.Length);
        bool any = false;
        for (int i = 0; i < n; i++)
        {
            if (tourneyAssignStage[i] != 1)
            {
                continue;
            }

            CPlayer p = GameManager.instance.players[i];
            if (p == null || !p.exist)
            {
                tourneyAssignStage[i] = 0;
                continue;
            }

            // A player listed in both teams goes to Red, because team A is checked first.
            Team want = tourneyAssignPendingTeamA[i] ? Team.Red : (tourneyAssignPendingTeamB[i] ? Team.Blue : Team.Spec);
            if (p.team != want)
            {
                MovePlayerToTeamServer(i, want);
            }

            tourneyAssignStage[i] = 2;
        }

        for (int j = 0; j < n; j++)
        {
            if (tourneyAssignStage[j] == 1)
            {
                any = true;
                break;
            }
        }

        if (!any)
        {
            tourneyAssignAt = -1f;
            tourneyAssignMatchIdx = -1;
            tourneyQuietChanges = false;
        }
    }

    /// <summary>
    /// Folds careerStatsList entries that share a ViewNick into the first such entry, then rebuilds
    /// careerStatsMap by key. An entry whose nick reduces to nothing is kept unmerged only if it
    /// has matches, goals, wins or MVPs; otherwise it is dropped. Lists with fewer than two entries
    /// are left alone.
    /// </summary>
    private void MergeCareerEntriesByNick()
    {
        if (careerStatsList == null || careerStatsList.Count < 2)
        {
            return;
        }

        Dictionary<string, RoomPlayerStats> byViewNick = new Dictionary<string, RoomPlayerStats>();
        List<RoomPlayerStats> compact = new List<RoomPlayerStats>();
        for (int i = 0; i < careerStatsList.Count; i++)
        {
            RoomPlayerStats st = careerStatsList[i];
            if (st == null)
            {
                continue;
            }

            string vn = ViewNick(st.nick);
            if (string.IsNullOrEmpty(vn))
            {
                if (st.matches > 0 || st.goals > 0 || st.wins > 0 || st.mvps > 0)
                {
                    compact.Add(st);
                }

                continue;
            }

            RoomPlayerStats existing;
            // The first occurrence keeps its position and key; later ones add their counts into it
            // and drop out of the list. For example, "Bob" and "bob!" both reduce to "bob", so the
            // second folds into the first.
            if (!byViewNick.TryGetValue(vn, out existing))
            {
                byViewNick[vn] = st;
                compact.Add(st);
            }
            else
            {
                MergeCareerEntryInto(existing, st);
            }
        }

        careerStatsList = compact;
        // The map is rebuilt from scratch, so keys of dropped entries no longer resolve.
        careerStatsMap = new Dictionary<string, RoomPlayerStats>();
        for (int j = 0; j < careerStatsList.Count; j++)
        {
            RoomPlayerStats e = careerStatsList[j];
            if (e == null || string.IsNullOrEmpty(e.key))
            {
                continue;
            }

            RoomPlayerStats other;
            // When two kept entries share a key, the later one's counts are added into the first,
            // which remains the map's value.
            if (careerStatsMap.TryGetValue(e.key, out other))
            {
                MergeCareerEntryInto(other, e);
                careerStatsList.RemoveAt(j);
                j--;
            }
            else
            {
                careerStatsMap[e.key] = e;
            }
        }
    }

    /// <summary>
    /// Reduces a nick to a loose comparison form: StripColors first, then only letters and digits
    /// kept, lowercased with the invariant culture. For example, "Ab_C 9" becomes "abc9". Null,
    /// empty, or a nick with no letters or digits gives an empty string.
    /// </summary>
    public static string ViewNick(string nick)
    {
        if (string.IsNullOrEmpty(nick))
        {
            return string.Empty;
        }

        string plain = StripColors(nick);
        if (plain == null)
        {
            return string.Empty;
        }

        StringBuilder sb = new StringBuilder(plain.Length);
        for (int i = 0; i < plain.Length; i++)
        {
            char c = plain[i];
            switch (c)
            {
                case '<':
                case '>':
                    continue;
                default:
                    {
                        if (char.IsLetterOrDigit(c))
                        {
                            sb.Append(char.ToLowerInvariant(c));
                        }

                        break;
                    }
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Adds src into dst. Counters and the rating and point totals are summed, while best-match
    /// values and both win streaks take the larger value. Nick and country are filled only when
    /// dst's are empty, knownNicks keeps dst's value on a shared key, and the ally and opponent
    /// tables are summed per key. A null on either side does nothing, and src is only read.
    /// </summary>
    private void MergeCareerEntryInto(RoomPlayerStats dst, RoomPlayerStats src)
    {
        if (dst == null || src == null)
        {
            return;
        }

        dst.matches += src.matches;
        dst.wins += src.wins;
        dst.draws += src.draws;
        dst.losses += src.losses;
        dst.mvps += src.mvps;
        dst.goals += src.goals;
        dst.assists += src.assists;
        dst.ownGoals += src.ownGoals;
        dst.kicks += src.kicks;
        dst.accurateKicks += src.accurateKicks;
        dst.ballSteals += src.ballSteals;
        dst.ballLosses += src.ballLosses;
        dst.ballReceptions += src.ballReceptions;
        dst.possessionTime += src.possessionTime;
        dst.distance += src.distance;
        dst.playTime += src.playTime;
        dst.hatTricks += src.hatTricks;
        if (src.bestMatchGoals > dst.bestMatchGoals)
        {
            dst.bestMatchGoals = src.bestMatchGoals;
        }

        if (src.bestMatchRating > dst.bestMatchRating)
        {
            dst.bestMatchRating = src.bestMatchRating;
        }

        if (src.bestMatchPoints > dst.bestMatchPoints)
        {
            dst.bestMatchPoints = src.bestMatchPoints;
        }

        dst.totalRating += src.totalRating;
        dst.totalPoints += src.totalPoints;
        // currentWinStreak takes the larger value rather than a sum: dst 2 and src 3 give 3.
        if (src.currentWinStreak > dst.currentWinStreak)
        {
            dst.currentWinStreak = src.currentWinStreak;
        }

        if (src.bestWinStreak > dst.bestWinStreak)
        {
            dst.bestWinStreak = src.bestWinStreak;
        }

        if (string.IsNullOrEmpty(dst.nick) && !string.IsNullOrEmpty(src.nick))
        {
            dst.nick = src.nick;
        }

        if (string.IsNullOrEmpty(dst.countryCode) && !string.IsNullOrEmpty(src.countryCode))
        {
            dst.countryCode = src.countryCode;
        }

        if (src.knownNicks != null)
        {
            if (dst.knownNicks == null)
            {
                dst.knownNicks = new Dictionary<string, string>();
            }

            foreach (KeyValuePair<string, string> kv in src.knownNicks)
            {
                if (!dst.knownNicks.ContainsKey(kv.Key))
                {
                    dst.knownNicks[kv.Key] = kv.Value;
                }
            }
        }

        // If dst's table is null, src's counts for that table are not carried over, because
        // MergeIntDict does not create it.
        MergeIntDict(dst.allyMatches, src.allyMatches);
        MergeIntDict(dst.allyWins, src.allyWins);
        MergeIntDict(dst.oppMatches, src.oppMatches);
        MergeIntDict(dst.oppWins, src.oppWins);
        MergeIntDict(dst.oppLosses, src.oppLosses);
    }

    /// <summary>
    /// Adds each src count into dst per key, with missing keys starting at 0. For example, dst
    /// {a:2} and src {a:3, b:1} give {a:5, b:1}. Does nothing when either side is null.
    /// </summary>
    private static void MergeIntDict(Dictionary<string, int> dst, Dictionary<string, int> src)
    {
        if (src == null)
        {
            return;
        }

        if (dst == null)
        {
            return;
        }

        foreach (KeyValuePair<string, int> kv in src)
        {
            int cur;
            dst.TryGetValue(kv.Key, out cur);
            dst[kv.Key] = cur + kv.Value;
        }
    }

    /// <summary>
    /// Stores a finished tournament summary, server only, when TourneyEntryHasMe accepts it. It
    /// keeps the newest 200 by dropping from the front and saves right away.
    /// </summary>
    private void AddTourneyHistoryEntry(StatsManager.TourneyHistoryEntry e)
    {
        if (e == null)
        {
            return;
        }

        if (Network.isClient)
        {
            return;
        }

        if (!TourneyEntryHasMe(e))
        {
            return;
        }

        if (tourneyHistory == null)
        {
            tourneyHistory = new List<TourneyHistoryEntry>();
        }

        tourneyHistory.Add(e);
        while (tourneyHistory.Count > 200)
        {
            tourneyHistory.RemoveAt(0);
        }

        // forceHistorySave is raised for this one SaveCareerStats call and restored in finally, so
        // an exception in the save cannot leave it set.
        bool prevForce = forceHistorySave;
        forceHistorySave = true;
        try
        {
            SaveCareerStats();
        }
        finally
        {
            forceHistorySave = prevForce;
        }
    }

    /// <summary>
    /// Snapshots the current tournament: local time, team size, round count, placings and the room
    /// name without colors. It adds one entry per match that has at least one team, naming teams
    /// through TourneyTeamPlain. It returns null when tourneyMatches is null, and
    /// BuildTourneyPlacements runs last, once the matches are in.
    /// </summary>
    private TourneyHistoryEntry BuildTourneyHistoryEntry()
    {
        if (tourneyMatches == null)
        {
            return null;
        }

        TourneyHistoryEntry e = new TourneyHistoryEntry();
        System.DateTime now = NowLocal();
        e.day = now.Day;
        e.month = now.Month;
        e.year = now.Year;
        e.hour = now.Hour;
        e.minute = now.Minute;
        e.teamSize = tourneyTeamSize;
        e.totalRounds = tourneyTotalRounds;
        e.championName = TourneyGetChampionPlain();
        e.runnerUpName = TourneyGetRunnerUpPlain();
        e.thirdPlaceName = TourneyGetThirdPlacePlain();
        e.roomName = StaticVariables.connectedServerName != null ? StripColors(StaticVariables.connectedServerName) : string.Empty;

        for (int i = 0; i < tourneyMatches.Count; i++)
        {
            TourneyMatch m = tourneyMatches[i];
            if (m == null)
            {
                continue;
            }

            // Matches with no team on either side are skipped; a match with only one team is kept.
            if (m.teamAId <= 0 && m.teamBId <= 0)
            {
                continue;
            }

            TourneyHistoryMatch h = new TourneyHistoryMatch();
            h.round = m.round;
            h.teamAName = TourneyTeamPlain(m.teamAId);
            h.teamBName = TourneyTeamPlain(m.teamBId);
            h.scoreA = m.scoreA;
            h.scoreB = m.scoreB;
            h.winnerName = TourneyTeamPlain(m.winnerTeamId);
            h.isWalkover = m.isWalkover;
            h.isThirdPlace = m.isThirdPlace;
            e.matches.Add(h);
        }

        // The id is two-digit day, month and year, then hour and minute, then the team size on
        // both sides of 'v' (teamSize 3 gives "3v3"), then tourneyHistoryCounter. The counter is
        // post-incremented, so two tournaments in the same minute still get different ids.
        e.id = string.Format("{0:00}-{1:00}-{2:00}_{3:00}:{4:00}_{5}v{5}_{6}", e.day, e.month, e.year % 100, e.hour, e.minute, e.teamSize, tourneyHistoryCounter++);
        BuildTourneyPlacements(e);
        return e;
    }

    /// <summary>
    /// Renders a team as its color-stripped member nicks joined by " + ", so members "A" and "B"
    /// give "A + B". An id of 0 or less, or an unknown id, gives "-", and a team with no members
    /// gives an empty string.
    /// </summary>
    private string TourneyTeamPlain(int teamId)
    {
        if (teamId <= 0)
        {
            return "-";
        }

        TourneyTeam t = TourneyFindTeamById(teamId);
        if (t == null)
        {
            return "-";
        }

        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < t.memberNicks.Count; i++)
        {
            if (i > 0)
            {
                sb.Append(" + ");
            }

            sb.Append(StripColors(t.memberNicks[i]));
        }

        return sb.ToString();
    }

    /// <summary>
    /// Rounds are zero-based, so the final is round tourneyTotalRounds - 1; with 3 rounds the final
    /// is round 2. Returns the winner of the first finished, non-third-place match in that round
    /// that has a winner, or an empty string.
    /// </summary>
    private string TourneyGetChampionPlain()
    {
        if (tourneyTotalRounds <= 0 || tourneyMatches == null)
        {
            return string.Empty;
        }

        int finalR = tourneyTotalRounds - 1;
        for (int i = 0; i < tourneyMatches.Count; i++)
        {
            TourneyMatch m = tourneyMatches[i];
            if (m.round == finalR && !m.isThirdPlace && m.finished && m.winnerTeamId > 0)
            {
                return TourneyTeamPlain(m.winnerTeamId);
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Uses the same search as the champion and returns the side that did not win: if winnerTeamId
    /// equals teamAId the result is team B, otherwise team A.
    /// </summary>
    private string TourneyGetRunnerUpPlain()
    {
        if (tourneyTotalRounds <= 0 || tourneyMatches == null)
        {
            return string.Empty;
        }

        int finalR = tourneyTotalRounds - 1;
        for (int i = 0; i < tourneyMatches.Count; i++)
        {
            TourneyMatch m = tourneyMatches[i];
            if (m.round == finalR && !m.isThirdPlace && m.finished && m.winnerTeamId > 0)
            {
                int loserId = (m.winnerTeamId == m.teamAId) ? m.teamBId : m.teamAId;
                return TourneyTeamPlain(loserId);
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Third place is the winner of the first finished third-place match that has a winner, and
    /// does not depend on the round count.
    /// </summary>
    private string TourneyGetThirdPlacePlain()
    {
        if (tourneyMatches == null)
        {
            return string.Empty;
        }

        for (int i = 0; i < tourneyMatches.Count; i++)
        {
            TourneyMatch m = tourneyMatches[i];
            if (m.isThirdPlace && m.finished && m.winnerTeamId > 0)
            {
                return TourneyTeamPlain(m.winnerTeamId);
            }
        }

        return string.Empty;
    }
}
