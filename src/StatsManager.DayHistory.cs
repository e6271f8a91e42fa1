/*
 * Starts a match countdown and manages the day-history views for the statistics screen. The
 * countdown first tries the menu's own start method through reflection. If none is found or the
 * call throws, it starts the game locally, broadcasts it from a server, or asks the server from a
 * client. BuildDayAggregates turns a list of match records into per-player totals, may swap the
 * local player's row for the profile totals, and sorts by the column that DrawHistoryDaySortHeader
 * sets. The remaining methods draw one match's table, find the history file for a key, save
 * unsaved records, and load a player's history with a career-file fallback.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

public partial class StatsManager : MonoBehaviour 
{
    /// <summary>
    /// Returns at once without a GameManager. Otherwise the reflective start is preferred; the
    /// fallback limits are used only when no menu method is called.
    /// </summary>
    private void BeginCountdownPhase(int fallbackScoreLim, int fallbackTimeLim)
    {
        if (GameManager.instance == null) return;

        try
        {
            MethodInfo mStart = null;
            List<MenuGame> mgStart = new List<MenuGame>();
            // Only the first menu instance that has a SendStartGame method is used. Null entries
            // are skipped.
            CollectMenuGameInstances(mgStart);
            for (int mi = 0; mi < mgStart.Count; mi++)
            {
                if (mgStart[mi] == null) continue;
                mStart = mgStart[mi].GetType().GetMethod("SendStartGame", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (mStart != null)
                {
                    ParameterInfo[] pars = mStart.GetParameters();
                    object[] args = new object[pars.Length];
                    // Arguments are chosen by type and position. An int in position 0 gets the
                    // ball index, an int in position 1 gets the stadium index, and any later int
                    // gets 3. A float gets 3f, a bool gets false, a GameStatus gets Countdown, and
                    // anything else gets null. For example, (int, int, int, float) receives (ball,
                    // stadium, 3, 3f). A signature such as (GameStatus, int) would give its int
                    // the stadium index, because position 1 is checked rather than the first int
                    // found.
                    for (int i = 0; i < pars.Length; i++)
                    {
                        Type pt = pars[i].ParameterType;
                        if (pt == typeof(GameStatus)) args[i] = GameStatus.Countdown;
                        else if (pt == typeof(int)) args[i] = (i == 0 ? GetMenuBallIndex() : (i == 1 ? GetMenuStadiumIndex() : 3));
                        else if (pt == typeof(float)) args[i] = 3f;
                        else if (pt == typeof(bool)) args[i] = false;
                        else args[i] = null;
                    }
                    // A successful call returns here. If Invoke throws, the empty catch lets
                    // control fall through, so the fallback start below still runs.
                    mStart.Invoke(mgStart[mi], args);
                    return;
                }
            }
        }
        catch { }

        // Fallback start. Ball and stadium are read again, either from the menu field or from
        // GameManager.
        int ball = GetMenuBallIndex();
        int stad = GetMenuStadiumIndex();

        // An offline game or a server starts the game directly. A server then sends the same
        // parameters to the other peers, with 3 in the slot where StartNewGame takes a GameStatus.
        if (!Network.isClient)
        {
            GameManager.instance.StartNewGame(ball, stad, fallbackScoreLim, fallbackTimeLim, GameStatus.Countdown, 0f);
            if (Network.isServer && NetworkManager.instance != null)
            {
                NetworkManager.instance.GetComponent<NetworkView>().RPC("K", RPCMode.Others, ball, stad, fallbackScoreLim, fallbackTimeLim, 3, 0f);
            }
        }
        else if (NetworkManager.instance != null)
        {
            // A client does not start the game itself; it sends the request to the server with the
            // same argument layout.
            NetworkManager.instance.GetComponent<NetworkView>().RPC("RequestStartNewGame", RPCMode.Server, ball, stad, fallbackScoreLim, fallbackTimeLim, 3, 0f);
        }
    }
    /// <summary>
    /// Reads the private pickedBall int from the first menu that has it. It falls back to
    /// GameManager's current ball, or 0 when there is no GameManager.
    /// </summary>
    private int GetMenuBallIndex()
    {
        try
        {
            List<MenuGame> menus = new List<MenuGame>();
            CollectMenuGameInstances(menus);
            for (int i = 0; i < menus.Count; i++)
            {
                if (menus[i] == null) continue;
                FieldInfo f = typeof(MenuGame).GetField("pickedBall", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                // A field value that is not an int is ignored, and the loop moves on to the next
                // menu.
                if (f != null) { object v = f.GetValue(menus[i]); if (v is int) return (int)v; }
            }
        }
        catch { }
        if (GameManager.instance == null) return 0;
        return GameManager.instance.currentBallIndex;
    }

    /// <summary>
    /// Same lookup as the ball index, but for pickedStadium and currentStadiumIndex.
    /// </summary>
    private int GetMenuStadiumIndex()
    {
        try
        {
            List<MenuGame> menus = new List<MenuGame>();
            CollectMenuGameInstances(menus);
            for (int i = 0; i < menus.Count; i++)
            {
                if (menus[i] == null) continue;
                FieldInfo f = typeof(MenuGame).GetField("pickedStadium", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null) { object v = f.GetValue(menus[i]); if (v is int) return (int)v; }
            }
        }
        catch { }
        if (GameManager.instance == null) return 0;
        return GameManager.instance.currentStadiumIndex;
    }

    /// <summary>Dodaje statystyki profilu gracza do DayPlayerAgg.</summary>
    private void CopyProfileAggToDayAgg(DayPlayerAgg a, RoomPlayerStats p)
    {
        // The values are added, not assigned, so a caller that wants an exact copy must zero the
        // target first, as BuildDayAggregates does.
        if (a == null || p == null) return;
        a.matches += p.matches;
        a.wins += p.wins;
        a.draws += p.draws;
        a.losses += p.losses;
        a.mvps += p.mvps;
        a.goals += p.goals;
        a.assists += p.assists;
        a.ownGoals += p.ownGoals;
        a.kicks += p.kicks;
        a.accurateKicks += p.accurateKicks;
        a.ballSteals += p.ballSteals;
        a.ballLosses += p.ballLosses;
        a.possessionTime += p.possessionTime;
        a.distance += p.distance;
        a.playTime += p.playTime;
        a.totalRating += p.totalRating;
    }

    /// <summary>
    /// Returns a coloured one-letter tag: "R" for a draw, "W" for a win, "P" otherwise. A team
    /// other than 0 or 1 therefore gets "P" in any match that is not a draw; for example, team 2
    /// with a 3-1 score gets "P".
    /// </summary>
    private static string DayOutcomeTag(int myTeam, int redScore, int blueScore)
    {
        bool draw = redScore == blueScore;
        bool win = (myTeam == 0 && redScore > blueScore) || (myTeam == 1 && blueScore > redScore);
        string col = draw ? "#FBBF24" : (win ? "#34D399" : "#F87171");
        string txt = draw ? "R" : (win ? "W" : "P");
        return "<color=" + col + "><b>" + txt + "</b></color>";
    }

    /// <summary>
    /// Builds one aggregate per non-empty player key across the given matches. List order is first
    /// appearance, until the sort at the end. The map and the list share the same objects, so
    /// updating one updates both.
    /// </summary>
    private List<DayPlayerAgg> BuildDayAggregates(List<MatchRecord> matches)
    {
        Dictionary<string, DayPlayerAgg> map = new Dictionary<string, DayPlayerAgg>();
        List<DayPlayerAgg> list = new List<DayPlayerAgg>();
        if (matches == null) return list;
        for (int m = 0; m < matches.Count; m++)
        {
            MatchRecord mr = matches[m];
            if (mr == null || mr.keys == null) continue;
            bool hasMvp = !string.IsNullOrEmpty(mr.mvpNick);
            for (int i = 0; i < mr.keys.Length; i++)
            {
                // Null and empty keys both become empty and are skipped, so those slots never
                // produce a row.
                string key = string.IsNullOrEmpty(mr.keys[i]) ? string.Empty : mr.keys[i];
                if (key.Length == 0) continue;
                DayPlayerAgg a;
                // The nick and country from a player's first appearance are kept. Later records
                // only fill a nick or country that is still empty.
                if (!map.TryGetValue(key, out a))
                {
                    a = new DayPlayerAgg();
                    a.key = key;
                    a.nick = (mr.nicks != null && i < mr.nicks.Length) ? mr.nicks[i] : string.Empty;
                    a.countryCode = (mr.countries != null && i < mr.countries.Length) ? mr.countries[i] : string.Empty;
                    map[key] = a;
                    list.Add(a);
                }
                else
                {
                    if (string.IsNullOrEmpty(a.nick) && mr.nicks != null && i < mr.nicks.Length) a.nick = mr.nicks[i];
                }
                if (string.IsNullOrEmpty(a.countryCode) && mr.countries != null && i < mr.countries.Length && !string.IsNullOrEmpty(mr.countries[i])) a.countryCode = mr.countries[i];

                // Team 2 is the default when the teams array has no entry. Such a player counts
                // the match, counts a draw if the scores are level, and otherwise gets neither a
                // win nor a loss. For example, with team 2 a 2-2 match adds a draw, while a 3-1
                // match adds only to the match count.
                int team = (mr.teams != null && i < mr.teams.Length) ? mr.teams[i] : 2;
                if (mr.teams != null && i < mr.teams.Length)
                {
                    // teamText collects each distinct team letter once, joined by "/". A player
                    // who was red and then blue shows "R/B", and a third red match leaves it
                    // unchanged.
                    string t = team == 0 ? "R" : team == 1 ? "B" : "O";
                    if (a.teamText == null || a.teamText.Length == 0) a.teamText = t;
                    else if (a.teamText.IndexOf(t) < 0) a.teamText += "/" + t;
                }

                a.matches++;
                if (mr.redScore == mr.blueScore) a.draws++;
                else if ((team == 0 && mr.redScore > mr.blueScore) || (team == 1 && mr.blueScore > mr.redScore)) a.wins++;
                else if (team == 0 || team == 1) a.losses++;

                // The MVP is matched by exact nick equality, not by key.
                if (hasMvp && mr.nicks != null && i < mr.nicks.Length && mr.nicks[i] == mr.mvpNick) a.mvps++;
                // Each stat array is checked for null and length on its own, so a record with
                // shorter arrays adds only the stats that are present.
                if (mr.goals != null && i < mr.goals.Length) a.goals += mr.goals[i];
                if (mr.assists != null && i < mr.assists.Length) a.assists += mr.assists[i];
                if (mr.ownGoals != null && i < mr.ownGoals.Length) a.ownGoals += mr.ownGoals[i];
                if (mr.kicks != null && i < mr.kicks.Length) a.kicks += mr.kicks[i];
                if (mr.accurateKicks != null && i < mr.accurateKicks.Length) a.accurateKicks += mr.accurateKicks[i];
                if (mr.ballSteals != null && i < mr.ballSteals.Length) a.ballSteals += mr.ballSteals[i];
                if (mr.ballLosses != null && i < mr.ballLosses.Length) a.ballLosses += mr.ballLosses[i];
                if (mr.possession != null && i < mr.possession.Length) a.possessionTime += mr.possession[i];
                if (mr.distance != null && i < mr.distance.Length) a.distance += mr.distance[i];
                if (mr.playTime != null && i < mr.playTime.Length) a.playTime += mr.playTime[i];
                if (mr.ratings != null && i < mr.ratings.Length) a.totalRating += mr.ratings[i];
            }
        }

        // Gdy liczba meczów gracza lokalnego zgadza się z profilem, jego agregat bierzemy z profilu.
        RoomPlayerStats self = null;
        // The profile entry whose key is the local player's is used. Otherwise the first career
        // entry is used.
        if (careerStatsList != null && careerStatsList.Count > 0)
        {
            for (int ci = 0; ci < careerStatsList.Count; ci++)
            {
                RoomPlayerStats cs = careerStatsList[ci];
                if (cs != null && IsLocalPlayerKey(cs.key)) { self = cs; break; }
            }
            if (self == null) self = careerStatsList[0];
        }
        if (self != null && matches != null && matches.Count > 0)
        {
            int appear = 0;
            for (int m = 0; m < matches.Count; m++)
                if (matches[m] != null && matches[m].IndexOfPlayer(self.key) >= 0) appear++;
            // The profile replaces the computed row only when its match count equals the number of
            // these records that contain its key. For example, a profile with 4 matches and an
            // appearance in 4 of the records replaces the row; 5 against 4 leaves the computed
            // row.
            if (appear > 0 && self.matches == appear)
            {
                // An empty profile key falls back to the normalized local key, and a new row is
                // added if that key has none yet.
                string selfKey = string.IsNullOrEmpty(self.key) ? NormalizeLocalKey() : self.key;
                DayPlayerAgg target;
                if (!map.TryGetValue(selfKey, out target))
                {
                    target = new DayPlayerAgg();
                    target.key = selfKey;
                    map[selfKey] = target;
                    list.Add(target);
                }
                // The counters are zeroed first because CopyProfileAggToDayAgg adds to them.
                target.matches = 0;
                target.wins = 0;
                target.draws = 0;
                target.losses = 0;
                target.mvps = 0;
                target.goals = 0;
                target.assists = 0;
                target.ownGoals = 0;
                target.kicks = 0;
                target.accurateKicks = 0;
                target.ballSteals = 0;
                target.ballLosses = 0;
                target.possessionTime = 0f;
                target.distance = 0f;
                target.playTime = 0f;
                target.totalRating = 0f;
                CopyProfileAggToDayAgg(target, self);
                if (!string.IsNullOrEmpty(self.nick)) target.nick = self.nick;
                // The profile nick overrides the row's nick. The profile country only fills an
                // empty country.
                if (string.IsNullOrEmpty(target.countryCode) && !string.IsNullOrEmpty(self.countryCode)) target.countryCode = self.countryCode;
            }
        }

        // rating is stored from AvgRating after any profile override, so it reflects the final
        // totals.
        for (int j = 0; j < list.Count; j++) list[j].rating = list[j].AvgRating;
        // The sort column and direction are copied into locals, and the comparison delegate reads
        // these copies.
        int col = historyDaySortColumn;
        bool desc = historyDaySortDesc;
        list.Sort(delegate(DayPlayerAgg x, DayPlayerAgg y) {
            int v = 0;
            switch (col)
            {
                // Nicks are compared with colour markup removed and case ignored. Null nicks and
                // team texts compare as empty strings.
                case 0: v = string.Compare(StripColors(x.nick ?? string.Empty), StripColors(y.nick ?? string.Empty), StringComparison.OrdinalIgnoreCase); break;
                case 1: v = string.Compare(x.teamText ?? string.Empty, y.teamText ?? string.Empty, StringComparison.Ordinal); break;
                case 2: v = x.matches.CompareTo(y.matches); break;
                case 3: v = x.wins.CompareTo(y.wins); break;
                case 4: v = x.draws.CompareTo(y.draws); break;
                case 5: v = x.losses.CompareTo(y.losses); break;
                case 6: v = x.mvps.CompareTo(y.mvps); break;
                case 7: v = x.goals.CompareTo(y.goals); break;
                case 8: v = x.assists.CompareTo(y.assists); break;
                case 9: v = x.ownGoals.CompareTo(y.ownGoals); break;
                case 10: v = x.kicks.CompareTo(y.kicks); break;
                case 11: v = x.accurateKicks.CompareTo(y.accurateKicks); break;
                case 12: v = x.BallAccuracyPct.CompareTo(y.BallAccuracyPct); break;
                case 13: v = x.ballSteals.CompareTo(y.ballSteals); break;
                case 14: v = x.ballLosses.CompareTo(y.ballLosses); break;
                case 15: v = x.possessionTime.CompareTo(y.possessionTime); break;
                case 16: v = x.distance.CompareTo(y.distance); break;
                case 17: v = x.playTime.CompareTo(y.playTime); break;
                case 19: v = x.AvgRating.CompareTo(y.AvgRating); break;
                // Any column without a case above falls back to sorting by match count.
                default: v = x.matches.CompareTo(y.matches); break;
            }
            // Descending order is the negated comparison, so equal values keep no guaranteed order
            // in either direction.
            return desc ? -v : v;
        });
        return list;
    }

    // -- NAGŁÓWEK SORTOWANIA HISTORII DNIA --
    private void DrawHistoryDaySortHeader(string title, int colIndex, float width)
    {
        // An arrow is shown only on the column that is currently sorted. Its direction shows
        // whether the sort is descending.
        string mark = string.Empty;
        if (historyDaySortColumn == colIndex) mark = historyDaySortDesc ? "<color=#00E5FF>▼</color>" : "<color=#00E5FF>▲</color>";
        if (GUILayout.Button(title + mark, rmHdrBtnStyle, GUILayout.Width(width), GUILayout.Height(22f)))
        {
            // Clicking the active column flips the direction. Clicking another column selects it
            // and starts in descending order.
            if (historyDaySortColumn == colIndex) historyDaySortDesc = !historyDaySortDesc;
            else { historyDaySortColumn = colIndex; historyDaySortDesc = true; }
        }
    }

    /// <summary>
    /// Draws the header and per-player rows of one match. The day table is rebuilt only from
    /// historyDaySortColumn and historyDaySortDesc; this view does not use them.
    /// </summary>
    private void DrawHistorySingleMatchTable(MatchRecord sel, float availHeight, float listHeight)
    {
        // A null selection switches back to the day table instead of drawing anything.
        if (sel == null) { historyDayMatchView = false; return; }

        GUILayout.BeginHorizontal(GUILayout.Height(20f));
        string cupSel = sel.isTourney ? ("<color=#FDE047><b>TURNIEJ · " + (sel.tourneyStage ?? string.Empty) + "</b></color>  |  ") : string.Empty;
        // The winner text comes from the scores alone; level scores show the draw label.
        GUILayout.Label(cupSel + "<color=#38BDF8><b>JAK WYGLĄDAŁ POKÓJ</b></color>  <color=#94A3B8>"
            + StripColors(sel.roomName) + "  |  "
            + (sel.redScore > sel.blueScore ? "<b>wygrali Czerwoni</b>" : sel.blueScore > sel.redScore ? "<b>wygrali Niebiescy</b>" : "<b>remis</b>")
            + "  | MVP: <b>" + StripColors(sel.mvpNick) + "</b></color>", rmCellLeftStyle, GUILayout.Height(20f));
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("▲ Tabela dnia", stBtnSecondary, GUILayout.Width(104f), GUILayout.Height(20f))) historyDayMatchView = false;
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal(rmHdrBoxStyle, GUILayout.Height(24f));
        GUILayout.Label("Gracz", rmHdrBtnStyle, GUILayout.Width(180f), GUILayout.Height(22f));
        GUILayout.Label("Drużyna", rmHdrBtnStyle, GUILayout.Width(66f), GUILayout.Height(22f));
        GUILayout.Label("G", rmHdrBtnStyle, GUILayout.Width(28f), GUILayout.Height(22f));
        GUILayout.Label("A", rmHdrBtnStyle, GUILayout.Width(28f), GUILayout.Height(22f));
        GUILayout.Label("Sam", rmHdrBtnStyle, GUILayout.Width(36f), GUILayout.Height(22f));
        GUILayout.Label("Strzały", rmHdrBtnStyle, GUILayout.Width(54f), GUILayout.Height(22f));
        GUILayout.Label("Celne", rmHdrBtnStyle, GUILayout.Width(48f), GUILayout.Height(22f));
        GUILayout.Label("Odbiory", rmHdrBtnStyle, GUILayout.Width(54f), GUILayout.Height(22f));
        GUILayout.Label("Straty", rmHdrBtnStyle, GUILayout.Width(48f), GUILayout.Height(22f));
        GUILayout.Label("Posiadanie", rmHdrBtnStyle, GUILayout.Width(74f), GUILayout.Height(22f));
        GUILayout.Label("Dystans", rmHdrBtnStyle, GUILayout.Width(66f), GUILayout.Height(22f));
        GUILayout.Label("Czas", rmHdrBtnStyle, GUILayout.Width(48f), GUILayout.Height(22f));
        GUILayout.Label("Ocena", rmHdrBtnStyle, GUILayout.Width(52f), GUILayout.Height(22f));
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        // The table gets the height left after the list and a fixed 190 px, but never less than 96
        // px. For example, availHeight 600 and listHeight 200 give 210, while availHeight 300 and
        // listHeight 200 give 96.
        float tableH = Mathf.Max(96f, availHeight - 190f - listHeight);
        // The scroll position is shared with other history views through historyDayScroll.
        historyDayScroll = GUILayout.BeginScrollView(historyDayScroll, false, true, GUILayout.Height(tableH));
        int n = sel.keys != null ? sel.keys.Length : 0;
        for (int i = 0; i < n; i++)
        {
            // The local player's row always uses the odd-row style and is marked with a star and a
            // suffix. Other rows alternate by index.
            bool me = IsLocalPlayerKey(sel.keys[i]);
            GUILayout.BeginHorizontal(me ? rmRowOddStyle : (i % 2 == 0 ? rmRowEvenStyle : rmRowOddStyle), GUILayout.Height(24f));
            string nk = (me ? "<color=#FDE047><b>★ </b></color>" : string.Empty) + StripColors(sel.nicks[i]).Replace("<", "<<") + (me ? " <color=#94A3B8>(Ty)</color>" : string.Empty);
            GUILayout.Label(nk, rmCellLeftStyle, GUILayout.Width(180f), GUILayout.Height(22f));
            GUILayout.Label(sel.teams[i] == 0 ? "<color=#F87171><b>CZERWONI</b></color>" : (sel.teams[i] == 1 ? "<color=#60A5FA><b>NIEBIESCY</b></color>" : "<color=#94A3B8>OBSERWATOR</color>"), rmCellCenterStyle, GUILayout.Width(66f), GUILayout.Height(22f));
            GUILayout.Label(sel.goals[i].ToString(), rmCellCenterStyle, GUILayout.Width(28f), GUILayout.Height(22f));
            GUILayout.Label(sel.assists[i].ToString(), rmCellCenterStyle, GUILayout.Width(28f), GUILayout.Height(22f));
            GUILayout.Label(sel.ownGoals[i].ToString(), rmCellCenterStyle, GUILayout.Width(36f), GUILayout.Height(22f));
            GUILayout.Label(sel.kicks[i].ToString(), rmCellCenterStyle, GUILayout.Width(54f), GUILayout.Height(22f));
            GUILayout.Label(sel.accurateKicks[i].ToString(), rmCellCenterStyle, GUILayout.Width(48f), GUILayout.Height(22f));
            GUILayout.Label(sel.ballSteals[i].ToString(), rmCellCenterStyle, GUILayout.Width(54f), GUILayout.Height(22f));
            GUILayout.Label(sel.ballLosses[i].ToString(), rmCellCenterStyle, GUILayout.Width(48f), GUILayout.Height(22f));
            GUILayout.Label(Mathf.RoundToInt(sel.possession[i]) + "s", rmCellCenterStyle, GUILayout.Width(74f), GUILayout.Height(22f));
            // Distance is divided by 1000 and shown with two decimals, so 1534 becomes "1.53 km".
            GUILayout.Label((sel.distance[i] / 1000f).ToString("0.00") + " km", rmCellCenterStyle, GUILayout.Width(66f), GUILayout.Height(22f));
            GUILayout.Label(FormatShortTime(sel.playTime[i]), rmCellCenterStyle, GUILayout.Width(48f), GUILayout.Height(22f));
            float rt = sel.ratings[i];
            // A rating of 8 or more, 6 or more, and below 6 each get their own colour. For
            // example, 7.99 takes the middle colour.
            string rtCol = rt >= 8f ? "#10B981" : (rt >= 6f ? "#FBBF24" : "#F43F5E");
            GUILayout.Label("<color=" + rtCol + "><b>" + rt.ToString("0.00") + "</b></color>", rmCellCenterStyle, GUILayout.Width(52f), GUILayout.Height(22f));
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
        }
        GUILayout.EndScrollView();
    }

    /// <summary>Zapisuje niezapisane mecze, jeśli znany jest klucz lokalnego gracza.</summary>
    private void FlushHistoryToDisk()
    {
        // Every failure is swallowed, so a failed save leaves the in-memory history unchanged and
        // raises nothing.
        try
        {
            if (matchHistory == null || matchHistory.Count == 0) return;
            // When there is no normalized local key, a key built from the local player's nick is
            // tried. That key only decides whether saving goes ahead.
            string key = NormalizeLocalKey();
            if (string.IsNullOrEmpty(key))
            {
                try
                {
                    CPlayer lp = GameManager.instance != null ? GameManager.instance.localPlayer : null;
                    if (lp != null && !string.IsNullOrEmpty(lp.nick)) key = NormalizeNickKey(lp.nick);
                }
                catch { }
            }
            if (string.IsNullOrEmpty(key)) return;
            // Saving happens only when there are more records than lastSavedRecordCount, so a
            // repeated flush with no new matches writes nothing.
            if (matchHistory.Count > lastSavedRecordCount) SavePersonalData();
        }
        catch { }
    }

    /// <summary>
    /// Returns a path only for a file that exists, or null. Lookup order: exact keyed name, then a
    /// keyed name that matches case-insensitively, then a single history file whose decrypted
    /// header holds the key. The legacy file is considered only when the key is empty.
    /// </summary>
    private static string ResolveHistoryFilePath(string dir, string key)
    {
        if (string.IsNullOrEmpty(dir)) return null;
        if (!string.IsNullOrEmpty(key))
        {
            string keyed = Path.Combine(dir, "MatchHistory_" + SafeFileKey(key) + ".dat");
            if (File.Exists(keyed)) return keyed;
            string want = SafeFileKey(key).ToLowerInvariant();
            string[] files = Directory.GetFiles(dir, "MatchHistory_*.dat");
            for (int i = 0; i < files.Length; i++)
            {
                // The suffix is the file name after the "MatchHistory_" prefix, compared in lower
                // case with the sanitized key.
                string suf = Path.GetFileNameWithoutExtension(files[i]).Substring("MatchHistory_".Length);
                if (suf.ToLowerInvariant() == want) return files[i];
            }
            // A lone history file with a different name is accepted only when its third
            // tab-separated header field matches the key once sanitized and lowercased. A
            // decryption or read failure means no match.
            if (files.Length == 1)
            {
                try
                {
                    string dec;
                    if (TryDecryptCareerPayload(File.ReadAllText(files[0], Encoding.UTF8), out dec))
                    {
                        int nl = dec.IndexOf('\n');
                        // The header is the text before the first newline, or the whole payload
                        // when there is no newline or it is the first character.
                        string[] h = (nl > 0 ? dec.Substring(0, nl) : dec).Split('\t');
                        if (h.Length >= 3 && SafeFileKey(h[2]).ToLowerInvariant() == want) return files[0];
                    }
                }
                catch { }
            }
            return null;
        }
        // Reached only with an empty key.
        string legacy = Path.Combine(dir, "MatchHistory.dat");
        if (File.Exists(legacy)) return legacy;
        return null;
    }

    /// <summary>
    /// Loads the local player's history once a key is known, from the resolved history file or
    /// otherwise from the career stats file. The local key is marked as matched in both cases.
    /// </summary>
    private void TryLoadPersonalDataDeferred()
    {
        // The attempt time is recorded before any early return, so it changes even when no key
        // exists yet.
        lastPersonalDataResolveTime = Time.realtimeSinceStartup;
        string key = NormalizeLocalKey();
        if (string.IsNullOrEmpty(key)) return;
        // Sprawdź, czy plik historii tego gracza w ogóle istnieje zanim spróbujesz.
        try
        {
            string p = ResolveHistoryFilePath(GetStatsDirectory(), key);
            if (string.IsNullOrEmpty(p))
            {
                // With no history file, history comes from the career stats file. The key is
                // stored and marked as matched even when no records are found; the toast appears
                // only when records were loaded.
                int rec = LoadHistoryFromCareerStatsFile(key); // fallback historii z CareerStats.dat
                localPlayerKeyMatched = true; localPlayerKey = key;
                if (rec > 0)
                {
                    localPlayerKeyMatched = true;
                    ShowStatsToast("Wczytano historię meczów: " + rec + " (z CareerStats.dat)", 2.5f);
                }
                return;
            }
            // Loading goes into the shared instance when there is one, and the key is written to
            // both that instance and this object.
            StatsManager m = instance != null ? instance : this;
            int n = m.LoadPersonalDataFrom(p, key);
            m.localPlayerKey = key; m.localPlayerKeyMatched = true;
            this.localPlayerKey = key; this.localPlayerKeyMatched = true;
            // Career filtering, profile sync and the toast run only when records were loaded and
            // this object is the instance that received them.
            if (m != null && n > 0 && m == this) { m.FilterCareerToLocalPlayer(); m.SyncProfileIntoCareerList(); m.ShowStatsToast("Wczytano historię meczów: " + n, 2.5f); }
        }
        catch { }
    }
}
