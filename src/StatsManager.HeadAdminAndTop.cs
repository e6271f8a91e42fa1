/*
 * Handles chat commands and draws stats screens for the room. HandleHeadAdminCommand grants,
 * revokes or lists head admins. HandleTopCommand goes through SendTopTenToPlayer: a client sends
 * the command on as chat, and the host builds rows, orders them with SortTopRows and replies in
 * private lines. SendHeadAdminHelp prints the head-admin help list. The IMGUI helpers (DrawAchBar,
 * DrawCareerTotalsView) must run inside an OnGUI layout pass, and DrawCareerTotalsView reads the
 * shared careerStatsList. ResetAchievements clears achievement state and saves it with
 * forceHistorySave raised only for that one save.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class StatsManager : MonoBehaviour {

    /// <summary>
    /// Runs once before the type is first used and fills AchCats with twelve fixed category labels.
    /// </summary>
    static StatsManager() {
        AchCats = new string[] { "MECZE", "WYGRANE", "GOLE", "ASYSTY", "HAT-TRICKI", "PUNKTY", "SERIE", "CZYSTE KONTA 1V", "CZYSTE KONTA 2V", "CZYSTE KONTA 3V", "RANDOMY", "FORFEIT" };
    }

    /// <summary>
    /// Reserves a fixed 220x10 layout slot and draws the background first, then the fill on top.
    /// The fill width is 220 times frac clamped to 0..1, so frac 0.5 gives 110 px and frac 1.7
    /// gives 220 px. The done flag picks the fill texture.
    /// </summary>
    private void DrawAchBar(float frac, bool done) {
        Rect bar = GUILayoutUtility.GetRect(220f, 10f, new GUILayoutOption[] { GUILayout.Width(220f), GUILayout.Height(10f) });
        GUI.DrawTexture(bar, rmBarBgTex);
        float filled = bar.width * Mathf.Clamp01(frac);
        // A fill under half a pixel is skipped; for example, frac 0.002 gives 0.44 px and nothing
        // is drawn.
        if (filled > 0.5f) GUI.DrawTexture(new Rect(bar.x, bar.y, filled, bar.height), done ? rmBarWinTex : rmBarLeftTex);
    }

    /// <summary>
    /// Zeroes the forfeit-command counter and the achievement floor, then takes the current
    /// AchNowSerial as the new zero mark and clears the cache before the save.
    /// </summary>
    private void ResetAchievements() {
        ffCommandCount = 0;
        if (achFloor != null) achFloor.Clear();
        achFloorDirty = false;
        achZeroSerial = AchNowSerial();
        // A negative deadline lies before any non-negative clock reading, so a pending reset
        // confirmation no longer counts as open.
        achResetConfirmUntil = -10f;
        AchCacheClear();
        // The flag is raised before SaveCareerStats and lowered right after it, so only this save
        // runs with it set and later saves behave normally.
        forceHistorySave = true;
        SaveCareerStats();
        forceHistorySave = false;
    }

    /// <summary>
    /// Picks one of three modes from arg: "stop [nick]" revokes, any other non-empty text grants to
    /// that nick, and empty text lists the current head admins. Grant and revoke work only for the
    /// sender in slot 0 on a machine that is not a network client.
    /// </summary>
    private void HandleHeadAdminCommand(int senderIndex, CPlayer sender, string arg, bool isHost) {
        // The host test is worked out here from the slot index and the network role.
        bool senderIsHost = senderIndex == 0 && !UnityEngine.Network.isClient;
        string text = string.IsNullOrEmpty(arg) ? string.Empty : arg.Trim();
        string lower = text.ToLowerInvariant();
        // Matches "stop" alone or "stop " followed by a nick. A word like "stopx" does not match
        // and falls through to the grant branch as a nick.
        if (lower == "stop" || lower.StartsWith("stop ")) {
            if (!senderIsHost) {
                SendPrivateSystemLine(senderIndex, "^1[HEADADMIN] ^0Headadmina odbiera WYŁĄCZNIE host.");
                return;
            }
            // Cuts the four letters of "stop" from the original-case text so the nick keeps its
            // case. An empty remainder makes the host revoke its own rights.
            string nickArg = text.Substring(4).Trim();
            int targetIndex;
            if (string.IsNullOrEmpty(nickArg)) {
                targetIndex = senderIndex;
            } else {
                // ResolvePlayerIndex gives -2 when several players match, which gets its own
                // message. Any other negative value means no match.
                targetIndex = ResolvePlayerIndex(nickArg);
                if (targetIndex == -2) {
                    SendPrivateSystemLine(senderIndex, "^1[HEADADMIN] ^0Pasuje kilku graczy — wpisz dokładniejszy nick.");
                    return;
                }
                if (targetIndex < 0) {
                    SendPrivateSystemLine(senderIndex, "^1[HEADADMIN] ^0Nie znaleziono gracza: " + nickArg);
                    return;
                }
            }
            CPlayer target = GameManager.instance.players[targetIndex];
            if (target == null || !target.headadmin) {
                SendPrivateSystemLine(senderIndex, "^4[HEADADMIN] ^0Ten gracz nie jest headadminem.");
                return;
            }
            // Clears the flag on the player object, then calls ChangeAdminRightsAt with the same
            // index and false.
            target.headadmin = false;
            GameManager.instance.ChangeAdminRightsAt(targetIndex, false);
            return;
        }
        // Any non-empty text that is not "stop" is read as a nick to grant rights to.
        if (!string.IsNullOrEmpty(text)) {
            if (!senderIsHost) {
                SendPrivateSystemLine(senderIndex, "^1[HEADADMIN] ^0Headadmina nadaje WYŁĄCZNIE host.");
                return;
            }
            int grantIndex = ResolvePlayerIndex(text);
            if (grantIndex == -2) {
                SendPrivateSystemLine(senderIndex, "^1[HEADADMIN] ^0Pasuje kilku graczy — wpisz dokładniejszy nick.");
                return;
            }
            if (grantIndex < 0) {
                SendPrivateSystemLine(senderIndex, "^1[HEADADMIN] ^0Nie znaleziono gracza: " + text);
                return;
            }
            CPlayer grantee = GameManager.instance.players[grantIndex];
            if (grantee.headadmin) {
                SendPrivateSystemLine(senderIndex, "^4[HEADADMIN] ^0Ten gracz jest już headadminem.");
                return;
            }
            // Sets the flag and calls ChangeAdminRightsAt with true, mirroring the revoke path.
            grantee.headadmin = true;
            GameManager.instance.ChangeAdminRightsAt(grantIndex, true);
            return;
        }
        // List mode, reached only when arg is empty or whitespace.
        if (GameManager.instance == null || GameManager.instance.players == null) return;
        CPlayer[] players = GameManager.instance.players;
        // The first pass only counts, so the header can show the total before the second pass
        // sends one line per nick. Only slots that are non-null, exist and carry the flag are
        // counted.
        int count = 0;
        for (int i = 0; i < players.Length; i++) {
            CPlayer p = players[i];
            if (p != null && p.exist && p.headadmin) count++;
        }
        if (count == 0) {
            SendPrivateSystemLine(senderIndex, "^4[HEADADMIN] ^0Brak headadminów. Host nadaje: ^2!headadmin <nick>");
            return;
        }
        SendPrivateSystemLine(senderIndex, string.Format("^4[HEADADMIN] ^0Headadminów: ^4{0}", count));
        for (int i = 0; i < players.Length; i++) {
            CPlayer p = players[i];
            if (p != null && p.exist && p.headadmin) SendPrivateSystemLine(senderIndex, "^2  - ^0" + p.nick);
        }
    }

    /// <summary>
    /// A thin wrapper: the sender always gets the reply.
    /// </summary>
    private void HandleTopCommand(int senderIndex, bool withHistory) {
        SendTopTenToPlayer(senderIndex, withHistory);
    }

    /// <summary>
    /// Builds and sends a private TOP 10, from this room session's stats, or with withHistory from
    /// today's match history.
    /// </summary>
    private void SendTopTenToPlayer(int targetIndex, bool withHistory) {
        if (GameManager.instance == null || GameManager.instance.players == null) return;
        // A client does not compute the list. If the target is the local player, it sends "!top"
        // or "!toph" as chat so the host answers. For any other target it sends nothing.
        if (UnityEngine.Network.isClient) {
            if (GameManager.instance.localPlayerIndex >= 0 && targetIndex == GameManager.instance.localPlayerIndex)
                SendLocalChatCommand(withHistory ? "!toph" : "!top");
            return;
        }
        string header;
        string emptyLine;
        List<DayPlayerAgg> rows = new List<DayPlayerAgg>();
        // Session rows are copied into DayPlayerAgg so both modes share one sort and one print
        // path. Null entries and entries without a key are skipped.
        if (!withHistory) {
            if (roomStatsList != null) {
                foreach (RoomPlayerStats st in roomStatsList) {
                    if (st == null || string.IsNullOrEmpty(st.key)) continue;
                    DayPlayerAgg agg = new DayPlayerAgg();
                    agg.key = st.key;
                    agg.nick = st.nick;
                    agg.countryCode = st.countryCode;
                    agg.matches = st.matches;
                    agg.wins = st.wins;
                    agg.draws = st.draws;
                    agg.losses = st.losses;
                    agg.mvps = st.mvps;
                    agg.goals = st.goals;
                    agg.assists = st.assists;
                    agg.totalRating = st.totalRating;
                    rows.Add(agg);
                }
            }
            // The player count in the header is counted after that filtering.
            header = "^4=== TOP 10 SESJI POKOJU === ^0(mecze w tej sesji: " + roomMatchesPlayed + ", graczy: " + rows.Count + ")";
            emptyLine = "^4[TOP] ^0Brak meczow w tej sesji pokoju - TOP 10 bedzie po pierwszym meczu.";
        } else {
            // Uses the local clock's calendar day. BuildDayAggregates replaces the empty list with
            // one row per player found in that day's matches.
            DateTime today = DateTime.Now;
            List<MatchRecord> dayMatches = GetMatchesForDay(today.Year, today.Month, today.Day);
            rows = BuildDayAggregates(dayMatches);
            // The day and month are padded to two digits and joined with dots before the
            // four-digit year.
            string date = today.Day.ToString("00") + "." + today.Month.ToString("00") + "." + today.Year;
            header = "^4=== TOP 10 SESJA + HISTORIA === ^0(dzis " + date + ": " + dayMatches.Count + " meczy w historii, " + rows.Count + " graczy)";
            emptyLine = "^4[TOP] ^0Brak meczow z dzisiaj - ani w sesji, ani w historii.";
        }
        // Sorting runs before the header is sent. An empty list still gets the header, followed by
        // emptyLine.
        SortTopRows(rows);
        SendPrivateSystemLine(targetIndex, header);
        if (rows.Count == 0) {
            SendPrivateSystemLine(targetIndex, emptyLine);
            return;
        }
        // At most ten rows are printed. With 13 rows, lines #1 to #10 are sent, then a note about
        // 3 more.
        int shown = Math.Min(rows.Count, 10);
        for (int i = 0; i < shown; i++) {
            DayPlayerAgg row = rows[i];
            // Color codes are stripped from the nick, and a nick that ends up empty prints as "?".
            string nick = StripColors(row.nick);
            if (string.IsNullOrEmpty(nick)) nick = "?";
            SendPrivateSystemLine(targetIndex, string.Format("^2#{0} ^0{1}^0  ^4Liga: {2}^0  ^2G: {3} ^0/ ^2A: {4}^0  ^2MVP: {5}^0  ^2Oc: {6}",
                i + 1, nick, row.LeaguePoints, row.goals, row.assists, row.mvps, row.AvgRating.ToString("0.00")));
        }
        if (rows.Count > 10) SendPrivateSystemLine(targetIndex, string.Format("^0... i jeszcze ^4{0} ^0graczy (limit TOP 10).", rows.Count - 10));
        SendPrivateSystemLine(targetIndex, "^0Liga = +3 Wygrana, +1 Remis, +1 MVP. Kolejnosc: Liga, Ocena, Gole.");
    }

    /// <summary>
    /// Sorts in place from best to worst: league points, then average rating, then MVPs, then
    /// goals, all descending. The last tie-break is ascending ordinal order of the key. For
    /// example, two players on 7 points with ratings 7.2 and 6.9 come out as 7.2 first. List.Sort
    /// is not stable, so without the key tie-break, equal rows could swap places between calls.
    /// </summary>
    private void SortTopRows(List<DayPlayerAgg> rows) {
        if (rows == null || rows.Count <= 1) return;
        rows.Sort((x, y) => {
            int cmp = y.LeaguePoints.CompareTo(x.LeaguePoints);
            if (cmp == 0) cmp = y.AvgRating.CompareTo(x.AvgRating);
            if (cmp == 0) cmp = y.mvps.CompareTo(x.mvps);
            if (cmp == 0) cmp = y.goals.CompareTo(x.goals);
            if (cmp == 0) cmp = string.Compare(x.key, y.key, StringComparison.Ordinal);
            return cmp;
        });
    }

    /// <summary>
    /// Trims and lowercases the argument; null or empty becomes an empty string. Short team sizes
    /// are expanded, so " 2V " becomes "2v2". Any other value is returned lowercased as it is, for
    /// example "start".
    /// </summary>
    private static string NormalizeCupArg(string arg) {
        string value = string.IsNullOrEmpty(arg) ? string.Empty : arg.Trim().ToLowerInvariant();
        if (value == "1v" || value == "1") return "1v1";
        if (value == "2v" || value == "2") return "2v2";
        if (value == "3v" || value == "3") return "3v3";
        return value;
    }

    /// <summary>
    /// A null sender or a sender without the flag gets only the header, a note on how head admin is
    /// granted, and the closing rule line. A head admin gets the full fixed list of permissions and
    /// commands.
    /// </summary>
    private void SendHeadAdminHelp(int targetIndex, CPlayer sender) {
        if (GameManager.instance == null || GameManager.instance.players == null) return;
        bool isHeadAdmin = sender != null && sender.headadmin;
        SendPrivateSystemLine(targetIndex, "^4=== HEADADMIN === ^0(widzisz tylko Ty)");
        if (!isHeadAdmin) {
            SendPrivateSystemLine(targetIndex, "^1[HEADADMIN] ^0Nie jesteś headadminem — to lista uprawnień, których nie masz.");
            SendPrivateSystemLine(targetIndex, "^0Headadmina nadaje host: ^2!headadmin <nick> ^0(w menu gracza: 'Nadaj Headadmina').");
            SendPrivateSystemLine(targetIndex, "^4====================^0");
            return;
        }
        SendPrivateSystemLine(targetIndex, "^2Możesz robić DOKŁADNIE to, co Host, z wyjątkiem rzeczy oznaczonych ^1(HOST)^0:");
        SendPrivateSystemLine(targetIndex, "^4— TURNIEJE —");
        SendPrivateSystemLine(targetIndex, "  ^2!cup 1v ^0/ ^2!cup 2v ^0/ ^2!cup 3v ^0- otwarcie zapisów");
        SendPrivateSystemLine(targetIndex, "  ^2!cup start ^0/ ^2!cup stop ^0- start lub reset drabinki");
        SendPrivateSystemLine(targetIndex, "  ^2!turniej ^0- status (to samo co !cup bez argumentu)");
        SendPrivateSystemLine(targetIndex, "^4— MODYFIKACJE (okno Panel Modyfikacji) —");
        SendPrivateSystemLine(targetIndex, "  Piłki na boisku (±) oraz Tryb rozgrywki - tylko na rozgrzewce");
        SendPrivateSystemLine(targetIndex, "  Twoje zmiany Widzą wszyscy, bo idą przez Host");
        SendPrivateSystemLine(targetIndex, "^4— ADMINISTRACJA —");
        SendPrivateSystemLine(targetIndex, "  Zielona obwódka i badge ^5HEADADMIN^0 na liście graczy");
        SendPrivateSystemLine(targetIndex, "  Menu gracza (⚙) przy każdym graczu działa jak u Host");
        SendPrivateSystemLine(targetIndex, "^1(HOST): ^0Nadawanie i odbieranie headadmina — ^2!headadmin <nick>^0");
        SendPrivateSystemLine(targetIndex, "^1(HOST): ^0Odbieranie headadmina — ^2!headadmin stop <nick>^0");
        SendPrivateSystemLine(targetIndex, "^2!ha ^0- ta lista");
        SendPrivateSystemLine(targetIndex, "^4====================^0");
    }

    /// <summary>
    /// Sums every entry of careerStatsList into room-wide totals and picks per-player record
    /// holders, then draws them as cards inside one scroll view. InitRoomStatsStyles must run first
    /// because every label below uses its styles.
    /// </summary>
    private void DrawCareerTotalsView(float availHeight) {
        InitRoomStatsStyles();
        List<RoomPlayerStats> pool = careerStatsList;
        // With no career data, only a centred message between two flexible spaces is drawn. The
        // method returns before BeginScrollView, so no scope is left open.
        if (pool == null || pool.Count == 0) {
            GUILayout.FlexibleSpace();
            GUILayout.Label("<color=#94A3B8>Brak danych w Karierze.\nZagraj pierwszy mecz - statystyki dopiszą się automatycznie.</color>", rmCellCenterStyle, new GUILayoutOption[0]);
            GUILayout.FlexibleSpace();
            return;
        }
        int playerCount = pool.Count;
        // The "Mecze" figure is careerMatchesPlayed, while averages and win rate divide by the
        // per-player sum of st.matches. The two numbers can differ.
        int matchesPlayed = careerMatchesPlayed;
        int matches = 0, wins = 0, draws = 0, losses = 0, mvps = 0, goals = 0, assists = 0, ownGoals = 0;
        int kicks = 0, accurateKicks = 0, steals = 0, ballLosses = 0, receptions = 0, hatTricks = 0;
        int tMatches = 0, tWins = 0, tFinals = 0, tFinalsWon = 0, tSemis = 0, tThirds = 0;
        float possession = 0f, distance = 0f, playTime = 0f, totalRating = 0f, totalPoints = 0f;
        // Indices start at -1 and values at -1, so the first non-null entry with a value of zero
        // or more becomes the holder. Strict greater-than keeps the earliest player when values
        // tie.
        int bestRatingIdx = -1, bestGoalsIdx = -1, bestStreakIdx = -1, bestMvpIdx = -1, bestAssistIdx = -1;
        float bestRating = -1f;
        int bestGoals = -1, bestStreak = -1, bestMvp = -1, bestAssist = -1;
        // Random-match counts come from separate helpers: one for the whole room and one for the
        // local player's key.
        int roomRandoms = CountRandomMatchesTotal();
        int myRandoms = AchCountRandomMatches(AchLocalKey());

        for (int i = 0; i < pool.Count; i++) {
            RoomPlayerStats st = pool[i];
            if (st == null) continue;
            matches += st.matches;
            wins += st.wins;
            draws += st.draws;
            losses += st.losses;
            mvps += st.mvps;
            goals += st.goals;
            assists += st.assists;
            ownGoals += st.ownGoals;
            kicks += st.kicks;
            accurateKicks += st.accurateKicks;
            steals += st.ballSteals;
            ballLosses += st.ballLosses;
            receptions += st.ballReceptions;
            hatTricks += st.hatTricks;
            possession += st.possessionTime;
            distance += st.distance;
            playTime += st.playTime;
            totalRating += st.totalRating;
            totalPoints += st.totalPoints;
            tMatches += st.tourneyMatches;
            tWins += st.tourneyWins;
            tFinals += st.tourneyFinals;
            tFinalsWon += st.tourneyFinalsWon;
            tSemis += st.tourneySemis;
            tThirds += st.tourneyThirds;
            if (st.bestMatchRating > bestRating) { bestRating = st.bestMatchRating; bestRatingIdx = i; }
            if (st.bestMatchGoals > bestGoals) { bestGoals = st.bestMatchGoals; bestGoalsIdx = i; }
            if (st.bestWinStreak > bestStreak) { bestStreak = st.bestWinStreak; bestStreakIdx = i; }
            if (st.mvps > bestMvp) { bestMvp = st.mvps; bestMvpIdx = i; }
            if (st.assists > bestAssist) { bestAssist = st.assists; bestAssistIdx = i; }
        }
        // Each rate guards its divisor against zero. For example, a totalRating of 140 over 20
        // matches gives 7.00, and 45 accurate kicks out of 60 give 75.0%.
        float avgRating = matches > 0 ? totalRating / matches : 0f;
        float goalsPerMatch = matches > 0 ? (float)goals / matches : 0f;
        float assistsPerMatch = matches > 0 ? (float)assists / matches : 0f;
        float kickAccuracy = kicks > 0 ? (float)accurateKicks / kicks * 100f : 0f;
        float winRate = matches > 0 ? (float)wins / matches * 100f : 0f;
        // A positive balance is shown with a "+" added by hand; a negative one prints its own
        // minus sign.
        int balance = steals - ballLosses;

        GUILayoutOption[] line = new GUILayoutOption[] { GUILayout.Height(20f) };
        // Takes 34 px off the available height for the view, and the vertical scrollbar is always
        // shown.
        careerSumScroll = GUILayout.BeginScrollView(careerSumScroll, false, true, new GUILayoutOption[] { GUILayout.Height(availHeight - 34f) });
        GUILayout.Label("<color=#FBBF24><b>★ CAŁOKSZTAŁT KARIERY (All-Time)</b></color>  <color=#94A3B8>— podsumowanie WSZYSTKICH meczów zapisanych w Karierze.</color>", rmCellLeftStyle, new GUILayoutOption[] { GUILayout.Height(22f) });

        GUILayout.BeginVertical(rmCardBoxStyle, new GUILayoutOption[0]);
        GUILayout.Label("<color=#38BDF8><b>OGÓLNE</b></color>", rmCellLeftStyle, line);
        GUILayout.Label(string.Format("Mecze: <b>{0}</b>   |   Graczy w Karierze: <b>{1}</b>   |   Czas gry: <b>{2}</b>", matchesPlayed, playerCount, FormatCareerTime(playTime)), rmCellLeftStyle, line);
        GUILayout.Label(string.Format("Wygrane: <color=#34D399><b>{0}</b></color>   Remisy: <color=#CBD5E1><b>{1}</b></color>   Przegrane: <color=#F87171><b>{2}</b></color>   |   Skuteczność: <color=#38BDF8><b>{3:0.0}%</b></color>", wins, draws, losses, winRate), rmCellLeftStyle, line);
        GUILayout.Label(string.Format("MVP łącznie: <color=#FFD700><b>{0}</b></color>   |   Średnia ocena: <color=#FBBF24><b>{1:0.00}</b></color>   |   Punkty rankingowe: <b>{2}</b>", mvps, avgRating, Mathf.RoundToInt(totalPoints)), rmCellLeftStyle, line);
        GUILayout.EndVertical();

        GUILayout.BeginVertical(rmCardBoxStyle, new GUILayoutOption[0]);
        GUILayout.Label("<color=#FB923C><b>OFENSYWA</b></color>", rmCellLeftStyle, line);
        GUILayout.Label(string.Format("Gole: <color=#FB923C><b>{0}</b></color>   |   Asysty: <color=#38BDF8><b>{1}</b></color>   |   Punkty kanadyjskie: <b>{2}</b>", goals, assists, goals + assists), rmCellLeftStyle, line);
        GUILayout.Label(string.Format("Średnio na mecz: <b>{0:0.00}</b> gola  /  <b>{1:0.00}</b> asysty", goalsPerMatch, assistsPerMatch), rmCellLeftStyle, line);
        GUILayout.Label(string.Format("Hat-tricki: <color=#FDE047><b>{0}</b></color>   |   Samobóje: <color=#F87171><b>{1}</b></color>", hatTricks, ownGoals), rmCellLeftStyle, line);
        GUILayout.EndVertical();

        GUILayout.BeginVertical(rmCardBoxStyle, new GUILayoutOption[0]);
        GUILayout.Label("<color=#A78BFA><b>TECHNIKA I OBRONA</b></color>", rmCellLeftStyle, line);
        GUILayout.Label(string.Format("Kopnięcia: <b>{0}</b>   |   Celne: <b>{1}</b>   |   Celność: <color=#34D399><b>{2:0.0}%</b></color>", kicks, accurateKicks, kickAccuracy), rmCellLeftStyle, line);
        GUILayout.Label(string.Format("Odbiory: <color=#34D399><b>{0}</b></color>   |   Straty: <color=#F87171><b>{1}</b></color>   |   Bilans: <b>{2}{3}</b>", steals, ballLosses, balance > 0 ? "+" : string.Empty, balance), rmCellLeftStyle, line);
        // Possession is shown as hours and minutes. Distance is divided by 1000 and labelled km.
        GUILayout.Label(string.Format("Przyjęcia piłki: <b>{0}</b>   |   Posiadanie: <b>{1}</b>   |   Dystans: <b>{2:0.0} km</b>", receptions, FormatCareerTime(possession), distance / 1000f), rmCellLeftStyle, line);
        GUILayout.EndVertical();

        GUILayout.BeginVertical(rmCardBoxStyle, new GUILayoutOption[0]);
        GUILayout.Label("<color=#FDE047><b>TURNIEJE</b></color>", rmCellLeftStyle, line);
        GUILayout.Label(string.Format("Mecze turniejowe: <b>{0}</b>   |   Wygrane: <color=#34D399><b>{1}</b></color>   |   Finały: <b>{2}</b> (wygrane: <color=#FFD700><b>{3}</b></color>)", tMatches, tWins, tFinals, tFinalsWon), rmCellLeftStyle, line);
        GUILayout.Label(string.Format("Półfinały: <b>{0}</b>   |   Miejsca 3.: <b>{1}</b>", tSemis, tThirds), rmCellLeftStyle, line);
        GUILayout.EndVertical();

        GUILayout.BeginVertical(rmCardBoxStyle, new GUILayoutOption[0]);
        GUILayout.Label("<color=#FFD700><b>REKORDY</b></color>", rmCellLeftStyle, line);
        // A record with no holder (index -1) shows 0 and the dash that SafeCareerNick returns.
        GUILayout.Label(string.Format("Najlepsza ocena w meczu: <color=#FFD700><b>{0:0.00}</b></color> — {1}", bestRatingIdx >= 0 ? bestRating : 0f, SafeCareerNick(pool, bestRatingIdx)), rmCellLeftStyle, line);
        GUILayout.Label(string.Format("Najwięcej goli w meczu: <color=#FB923C><b>{0}</b></color> — {1}", bestGoalsIdx >= 0 ? bestGoals : 0, SafeCareerNick(pool, bestGoalsIdx)), rmCellLeftStyle, line);
        GUILayout.Label(string.Format("Najdłuższa seria zwycięstw: <color=#34D399><b>{0}</b></color> — {1}", bestStreakIdx >= 0 ? bestStreak : 0, SafeCareerNick(pool, bestStreakIdx)), rmCellLeftStyle, line);
        GUILayout.Label(string.Format("Najwięcej MVP: <color=#FFD700><b>{0}</b></color> — {1}", bestMvpIdx >= 0 ? bestMvp : 0, SafeCareerNick(pool, bestMvpIdx)), rmCellLeftStyle, line);
        GUILayout.Label(string.Format("Najwięcej asyst: <color=#38BDF8><b>{0}</b></color> — {1}", bestAssistIdx >= 0 ? bestAssist : 0, SafeCareerNick(pool, bestAssistIdx)), rmCellLeftStyle, line);
        GUILayout.EndVertical();

        GUILayout.BeginVertical(rmCardBoxStyle, new GUILayoutOption[0]);
        GUILayout.Label("<color=#FBBF24><b>RANDOMY</b></color>", rmCellLeftStyle, line);
        GUILayout.Label(string.Format("Mecze z losowań (cały pokój): <color=#FBBF24><b>{0}</b></color>   |   Twoje mecze z losowań: <color=#FDE047><b>{1}</b></color>", roomRandoms, myRandoms), rmCellLeftStyle, line);
        GUILayout.Label("<color=#64748B>Mecz liczy się jako random, gdy został zapisany po kliknięciu LOSUJ w oknie RANDOMY.</color>", rmCellLeftStyle, line);
        GUILayout.EndVertical();

        GUILayout.Label("<color=#64748B>Wszystkie liczby to suma meczów zapisanych w Karierze. Rekordy liczone per gracz, nie per mecz.</color>", rmSmallCenterStyle, new GUILayoutOption[] { GUILayout.Height(18f) });
        // Closes the scroll view opened above. Every path that reaches BeginScrollView also
        // reaches this line.
        GUILayout.EndScrollView();
    }

    /// <summary>
    /// Returns a dash for a null pool, an out-of-range index, a null entry, or a nick that is empty
    /// after its colors are stripped.
    /// </summary>
    private static string SafeCareerNick(List<RoomPlayerStats> pool, int idx) {
        if (pool == null || idx < 0 || idx >= pool.Count || pool[idx] == null) return "—";
        string nick = StripColors(pool[idx].nick);
        return string.IsNullOrEmpty(nick) ? "—" : nick;
    }

    /// <summary>
    /// Rounds to whole seconds and drops the leftover seconds: 3725.4 becomes 3725, which is "1h
    /// 2m". A zero or negative input gives "0h 0m".
    /// </summary>
    private static string FormatCareerTime(float seconds) {
        if (seconds <= 0f) return "0h 0m";
        int total = Mathf.RoundToInt(seconds);
        return (total / 3600) + "h " + (total % 3600 / 60) + "m";
    }
}
