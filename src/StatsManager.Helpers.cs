/*
 * The StatsManager members that the other parts call: the toast, chat and clipboard helpers, the
 * career file loader, pool lookups for the card and 1v1 views, form strings, play style, badges,
 * head-to-head summary, the card's bars and rating chart, the random-match history view, the room
 * TOP for chat, the TXT/CSV session reports and the copy texts of the panel views.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public partial class StatsManager : MonoBehaviour
{
    /// <summary>
    /// Orders the room and career tables. Column codes are those of the table headers: 0 matches,
    /// 1 MVP, 2 goals, 3 assists, 4 average rating, 5 wins (W-R-P), 6 average points, 7 league
    /// points (also any other code). Ties fall back to league points, rating, then key.
    /// </summary>
    public class RoomStatsComparer
    {
        public int column;
        public bool descending;

        public int Compare(RoomPlayerStats a, RoomPlayerStats b)
        {
            if (a == b) return 0;
            if (a == null) return 1;
            if (b == null) return -1;
            int v = ColumnValue(a).CompareTo(ColumnValue(b));
            if (descending) v = -v;
            if (v == 0) v = b.LeaguePoints.CompareTo(a.LeaguePoints);
            if (v == 0) v = b.AvgRating.CompareTo(a.AvgRating);
            if (v == 0) v = string.Compare(a.key, b.key, StringComparison.Ordinal);
            return v;
        }

        private float ColumnValue(RoomPlayerStats p)
        {
            switch (column)
            {
                case 0: return p.matches;
                case 1: return p.mvps;
                case 2: return p.goals;
                case 3: return p.assists;
                case 4: return p.AvgRating;
                case 5: return p.wins;
                case 6: return p.AvgPoints;
                default: return p.LeaguePoints;
            }
        }
    }

    // ==================== TOAST / CHAT / SCHOWEK ====================

    /// <summary>
    /// Shows text for the given seconds of real time; DrawStatsToast draws it from OnGUI.
    /// </summary>
    private void ShowStatsToast(string text, float seconds)
    {
        statsToastText = text ?? string.Empty;
        statsToastUntil = Time.realtimeSinceStartup + seconds;
    }

    /// <summary>
    /// Draws the live toast as a box at the bottom centre of the screen, above the open window.
    /// </summary>
    private void DrawStatsToast()
    {
        if (string.IsNullOrEmpty(statsToastText) || Time.realtimeSinceStartup >= statsToastUntil) return;
        InitRoomStatsStyles();
        float w = Mathf.Min(640f, Screen.width - 40f);
        GUI.Box(new Rect((Screen.width - w) * 0.5f, Screen.height - 90f, w, 34f), statsToastText, rmToastStyle);
    }

    /// <summary>
    /// A system line without a sender: shown here and, on the server, relayed to every client.
    /// </summary>
    private void SendChatSystemLine(string line)
    {
        if (GameManager.instance == null || string.IsNullOrEmpty(line)) return;
        GameManager.instance.AddCommandToChatAtServer(line);
    }

    private void CopyToClipboardWithToast(string text, string toast)
    {
        GUIUtility.systemCopyBuffer = text ?? string.Empty;
        ShowStatsToast(toast, 2.5f);
    }

    // ==================== PLIK KARIERY ====================

    /// <summary>
    /// Reads CareerStats.dat, written by SaveCareerStats as EncryptCareerPayload text, and loads its
    /// career table, tournaments, typer table and achievements. A file that fails the decrypt and
    /// tag check counts as changed by hand: careerTamperDetected is set, nothing is loaded, and
    /// SaveCareerStats then refuses unforced saves. A missing file loads nothing.
    /// </summary>
    private void LoadCareerStats()
    {
        careerTamperDetected = false;
        if (careerStatsMap == null) careerStatsMap = new Dictionary<string, RoomPlayerStats>();
        if (careerStatsList == null) careerStatsList = new List<RoomPlayerStats>();
        try
        {
            string path = CareerPathOf(GetStatsDirectory());
            if (!File.Exists(path)) return;
            string plain;
            if (!TryDecryptCareerPayload(File.ReadAllText(path, Encoding.UTF8), out plain))
            {
                careerTamperDetected = true;
                return;
            }
            ParseCareerTsvLines(plain.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
            ReadTourneyHistoryFromPlain(plain);
            ReadTyperLeaderboardFromPlain(plain);
            ReadAchievementsFromPlain(plain);
        }
        catch
        {
        }
    }

    // ==================== WYSZUKIWANIE GRACZY ====================

    /// <summary>
    /// The player with this key in the career (career true) or room list, or null.
    /// </summary>
    private RoomPlayerStats FindPlayerInPool(string key, bool career)
    {
        List<RoomPlayerStats> list = career ? careerStatsList : roomStatsList;
        int idx = FindPlayerIndexInList(key, list);
        return idx >= 0 ? list[idx] : null;
    }

    private RoomPlayerStats FindRoomPlayerByKey(string key)
    {
        return FindPlayerInPool(key, false);
    }

    /// <summary>
    /// Position of the key in the list, or -1 for a null list, an empty key or no match.
    /// </summary>
    private int FindPlayerIndexInList(string key, List<RoomPlayerStats> list)
    {
        if (list == null || string.IsNullOrEmpty(key)) return -1;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null && list[i].key == key) return i;
        }
        return -1;
    }

    /// <summary>
    /// Keeps both compare keys on players of the pool: a missing side A takes the first player, a
    /// missing side B (or one equal to A) the first other player. With one player B stays as it is.
    /// </summary>
    private void EnsureCompareSelections(bool career)
    {
        List<RoomPlayerStats> list = career ? careerStatsList : roomStatsList;
        if (list == null || list.Count == 0) return;
        if (FindPlayerIndexInList(roomCompareKeyA, list) < 0) roomCompareKeyA = list[0].key;
        if (list.Count < 2) return;
        if (roomCompareKeyB == roomCompareKeyA || FindPlayerIndexInList(roomCompareKeyB, list) < 0)
            roomCompareKeyB = (list[0].key == roomCompareKeyA) ? list[1].key : list[0].key;
    }

    /// <summary>
    /// Moves one side of the comparison step places through the pool, wrapping around and skipping
    /// the player shown on the other side.
    /// </summary>
    private void CycleComparePlayer(bool sideA, int step, bool career)
    {
        List<RoomPlayerStats> list = career ? careerStatsList : roomStatsList;
        if (list == null || list.Count < 2) return;
        int n = list.Count;
        string other = sideA ? roomCompareKeyB : roomCompareKeyA;
        int idx = FindPlayerIndexInList(sideA ? roomCompareKeyA : roomCompareKeyB, list);
        for (int k = 0; k < n; k++)
        {
            idx = ((idx + step) % n + n) % n;
            if (list[idx].key != other) break;
        }
        if (sideA) roomCompareKeyA = list[idx].key;
        else roomCompareKeyB = list[idx].key;
    }

    /// <summary>
    /// True when an existing player of the scene has this nick key.
    /// </summary>
    private bool IsPlayerCurrentlyInRoom(string key)
    {
        if (string.IsNullOrEmpty(key) || GameManager.instance == null || GameManager.instance.players == null) return false;
        for (int i = 0; i < GameManager.instance.players.Length; i++)
        {
            CPlayer p = GameManager.instance.players[i];
            if (p != null && p.exist && NormalizeNickKey(p.nick) == key) return true;
        }
        return false;
    }

    // ==================== FORMA / STYL / ODZNAKI / H2H ====================

    /// <summary>
    /// Recent results as coloured bold letters: W green, R grey, P red; "-" when empty.
    /// </summary>
    private static string FormatFormHTML(List<char> form)
    {
        if (form == null || form.Count == 0) return "<color=#64748B>-</color>";
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < form.Count; i++)
        {
            char c = form[i];
            string col = c == 'W' ? "#34D399" : (c == 'R' ? "#CBD5E1" : "#F87171");
            if (i > 0) sb.Append(' ');
            sb.Append("<color=").Append(col).Append("><b>").Append(c).Append("</b></color>");
        }
        return sb.ToString();
    }

    /// <summary>
    /// Recent results as plain letters, e.g. "WRPWW"; "-" when empty (the career file stores "-"
    /// as an empty column).
    /// </summary>
    private static string FormatFormPlain(List<char> form)
    {
        if (form == null || form.Count == 0) return "-";
        return new string(form.ToArray());
    }

    /// <summary>
    /// Left-aligns s in a column of width characters, cutting longer text.
    /// </summary>
    private static string PadOrTrim(string s, int width)
    {
        if (s == null) s = string.Empty;
        if (s.Length > width) return s.Substring(0, width);
        return s.PadRight(width);
    }

    /// <summary>
    /// Four 0-100 style values per match and a label with its colour for the strongest one; within
    /// 15 points of each other the player is all-round, with no matches new. A full bar is a plain
    /// pick (the code gives no scale): 2 goals, 1.5 assists with 100% kick accuracy, 8 steals, 30
    /// kicks + receptions + steals per match.
    /// </summary>
    private void ComputePlayStyle(RoomPlayerStats p, out int atk, out int pas, out int def, out int act, out string label, out string color)
    {
        atk = 0; pas = 0; def = 0; act = 0;
        label = "NOWY"; color = "#94A3B8";
        if (p == null || p.matches <= 0) return;
        float m = p.matches;
        atk = Mathf.RoundToInt(Mathf.Clamp01(p.GoalsPerMatch / 2f) * 100f);
        pas = Mathf.RoundToInt(Mathf.Clamp01(Mathf.Clamp01(p.AssistsPerMatch / 1.5f) * 0.6f + p.KickAccuracy / 100f * 0.4f) * 100f);
        def = Mathf.RoundToInt(Mathf.Clamp01(p.StealsPerMatch / 8f) * 100f);
        act = Mathf.RoundToInt(Mathf.Clamp01((p.kicks + p.ballReceptions + p.ballSteals) / m / 30f) * 100f);
        int best = Mathf.Max(Mathf.Max(atk, pas), Mathf.Max(def, act));
        int worst = Mathf.Min(Mathf.Min(atk, pas), Mathf.Min(def, act));
        if (best - worst < 15) { label = "WSZECHSTRONNY"; color = "#E2E8F0"; }
        else if (best == atk) { label = "NAPASTNIK"; color = "#FB7185"; }
        else if (best == pas) { label = "ROZGRYWAJĄCY"; color = "#38BDF8"; }
        else if (best == def) { label = "OBROŃCA"; color = "#34D399"; }
        else { label = "MOTOR"; color = "#FBBF24"; }
    }

    /// <summary>
    /// Rich-text badges, strongest first: pool leader in goals, assists and MVPs (pool of two or
    /// more), tournament titles, a running streak of 3+, hat-tricks, 70%+ accuracy over 20+ kicks
    /// and 50+ matches.
    /// </summary>
    private List<string> GetPlayerBadges(RoomPlayerStats p, List<RoomPlayerStats> pool)
    {
        List<string> badges = new List<string>();
        if (p == null) return badges;
        bool topG = p.goals > 0, topA = p.assists > 0, topM = p.mvps > 0;
        if (pool == null || pool.Count < 2) { topG = false; topA = false; topM = false; }
        else
        {
            for (int i = 0; i < pool.Count; i++)
            {
                RoomPlayerStats q = pool[i];
                if (q == null || q == p) continue;
                if (q.goals > p.goals) topG = false;
                if (q.assists > p.assists) topA = false;
                if (q.mvps > p.mvps) topM = false;
            }
        }
        if (topG) badges.Add("<color=#FB923C>⚽ Król strzelców</color>");
        if (topA) badges.Add("<color=#38BDF8>🎯 Król asyst</color>");
        if (topM) badges.Add("<color=#FFD700>★ Najwięcej MVP</color>");
        int titles = TourneyTitlesForNick(p.nick);
        if (titles > 0) badges.Add(string.Format("<color=#FDE047>🏆 Mistrz turnieju x{0}</color>", titles));
        if (p.currentWinStreak >= 3) badges.Add(string.Format("<color=#FB923C>🔥 Seria x{0}</color>", p.currentWinStreak));
        if (p.hatTricks > 0) badges.Add(string.Format("<color=#FDE047>🎩 Hat-trick x{0}</color>", p.hatTricks));
        if (p.kicks >= 20 && p.KickAccuracy >= 70f) badges.Add(string.Format("<color=#34D399>◎ Snajper {0:0}%</color>", p.KickAccuracy));
        if (p.matches >= 50) badges.Add("<color=#A78BFA>🏅 Weteran</color>");
        return badges;
    }

    /// <summary>
    /// From the head-to-head counts: the ally with the most wins together (tandem), the opponent
    /// who beat the player most (nemesis) and the one the player beat most (rival). Each is the
    /// nick, a line break and the count, or a dash when none. Ties go to more matches, then key.
    /// </summary>
    private void ComputeH2HSummary(RoomPlayerStats p, bool career, out string tandem, out string nemesis, out string rival)
    {
        tandem = "<color=#64748B>—</color>";
        nemesis = tandem;
        rival = tandem;
        if (p == null) return;
        string k;
        int n, m;
        if (H2HBest(p.allyMatches, p.allyWins, out k, out n, out m))
            tandem = H2HNick(p, k, career) + string.Format("\n<color=#34D399>{0}W</color> razem w {1}M", n, m);
        if (H2HBest(p.oppMatches, p.oppLosses, out k, out n, out m))
            nemesis = H2HNick(p, k, career) + string.Format("\n<color=#F87171>{0}P</color> w {1}M", n, m);
        if (H2HBest(p.oppMatches, p.oppWins, out k, out n, out m))
            rival = H2HNick(p, k, career) + string.Format("\n<color=#34D399>{0}W</color> w {1}M", n, m);
    }

    private static bool H2HBest(Dictionary<string, int> matches, Dictionary<string, int> counts, out string bestKey, out int bestCount, out int bestMatches)
    {
        bestKey = null; bestCount = 0; bestMatches = 0;
        if (matches == null || counts == null) return false;
        foreach (KeyValuePair<string, int> kv in counts)
        {
            if (kv.Value <= 0) continue;
            int m;
            matches.TryGetValue(kv.Key, out m);
            if (bestKey == null || kv.Value > bestCount || (kv.Value == bestCount && (m > bestMatches ||
                (m == bestMatches && string.Compare(kv.Key, bestKey, StringComparison.Ordinal) < 0))))
            {
                bestKey = kv.Key; bestCount = kv.Value; bestMatches = m;
            }
        }
        return bestKey != null;
    }

    private string H2HNick(RoomPlayerStats p, string key, bool career)
    {
        RoomPlayerStats q = FindPlayerInPool(key, career);
        string nick;
        if (q != null) nick = q.nick;
        else if (p.knownNicks == null || !p.knownNicks.TryGetValue(key, out nick)) nick = key;
        return "<b>" + StaticVariables.ColorsToHTML(nick, false) + "</b>";
    }

    // ==================== KARTA: PASKI I WYKRES ====================

    /// <summary>
    /// One style row: label, a bar filled to pct percent with the fill texture, the value in hex.
    /// </summary>
    private void DrawStyleMiniBar(string label, int pct, Texture2D fill, string hex)
    {
        GUILayout.BeginHorizontal(GUILayout.Height(22f));
        GUILayout.Label("<color=#CBD5E1>" + label + "</color>", rmCellLeftStyle, GUILayout.Width(92f), GUILayout.Height(20f));
        Rect r = GUILayoutUtility.GetRect(200f, 12f, GUILayout.Width(200f), GUILayout.Height(20f));
        Rect bar = new Rect(r.x, r.y + 5f, r.width, 10f);
        GUI.DrawTexture(bar, rmBarBgTex);
        float frac = Mathf.Clamp01(pct / 100f);
        if (frac > 0f) GUI.DrawTexture(new Rect(bar.x, bar.y, Mathf.Max(3f, bar.width * frac), bar.height), fill);
        GUILayout.Label("<color=" + hex + "><b>" + pct + "</b></color>", rmCellRightStyle, GUILayout.Width(40f), GUILayout.Height(20f));
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// A column per rating (oldest left, ten slots) on a 0-10 scale, coloured by the rating bands
    /// used elsewhere (8+ green, 6+ gold, lower red), with the value under each column.
    /// </summary>
    private void DrawRatingHistoryChart(List<float> ratings)
    {
        if (ratings == null || ratings.Count == 0)
        {
            GUILayout.Label("<color=#64748B>Brak ocen — wykres pojawi się po pierwszym meczu.</color>", rmCellCenterStyle, GUILayout.Height(86f));
            return;
        }
        Rect area = GUILayoutUtility.GetRect(340f, 86f, GUILayout.ExpandWidth(true), GUILayout.Height(86f));
        float labelH = 14f;
        float chartH = area.height - labelH;
        float slotW = area.width / 10f;
        int first = Mathf.Max(0, ratings.Count - 10);
        for (int i = first; i < ratings.Count; i++)
        {
            float r = Mathf.Clamp(ratings[i], 0f, 10f);
            Rect slot = new Rect(area.x + (i - first) * slotW + 3f, area.y, slotW - 6f, chartH);
            GUI.DrawTexture(slot, rmChartGridTex);
            float h = Mathf.Max(2f, chartH * r / 10f);
            Texture2D tex = r >= 8f ? rmBarWinTex : (r >= 6f ? rmChartGoldTex : rmBarRightTex);
            GUI.DrawTexture(new Rect(slot.x, slot.yMax - h, slot.width, h), tex);
            GUI.Label(new Rect(slot.x - 3f, slot.yMax, slotW, labelH), r.ToString("0.0"), rmSmallCenterStyle);
        }
    }

    // ==================== HISTORIA RANDOMÓW ====================

    /// <summary>
    /// Nicks of one side (team 0 red, 1 blue) of a record, colours stripped, joined with commas.
    /// </summary>
    private static string RecordTeamNicks(MatchRecord r, int team)
    {
        StringBuilder sb = new StringBuilder();
        if (r != null && r.nicks != null && r.teams != null)
        {
            int len = Mathf.Min(r.nicks.Length, r.teams.Length);
            for (int i = 0; i < len; i++)
            {
                string disp = StripColors(r.nicks[i]);
                if (r.teams[i] != team || string.IsNullOrEmpty(disp)) continue;
                if (sb.Length > 0) sb.Append(", ");
                sb.Append(disp);
            }
        }
        return sb.Length > 0 ? sb.ToString() : "—";
    }

    /// <summary>
    /// Random-team matches, newest first: date, score, MVP, the local player's result and both
    /// line-ups.
    /// </summary>
    private void DrawRandomHistoryView(float availHeight)
    {
        InitRoomStatsStyles();
        List<MatchRecord> list = GetRandomMatches();
        string myK = AchLocalKey();
        GUILayout.BeginHorizontal(rmCardBoxStyle, GUILayout.Height(30f));
        GUILayout.Label(string.Format("<color=#FBBF24><b>HISTORIA RANDOMÓW</b></color>   <color=#94A3B8>Mecze:</color> <b>{0}</b>   <color=#94A3B8>Twoje:</color> <b>{1}</b>",
            list.Count, AchCountRandomMatches(myK)), rmCellLeftStyle, GUILayout.Height(22f));
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        if (list.Count == 0)
        {
            GUILayout.FlexibleSpace();
            GUILayout.Label("<color=#94A3B8>Brak meczów z losowań.\nMecz trafia tutaj po kliknięciu LOSUJ w oknie RANDOMY.</color>", rmCellCenterStyle);
            GUILayout.FlexibleSpace();
            return;
        }
        float listH = availHeight - 40f;
        if (listH < 80f) listH = 80f;
        randomHistoryScroll = GUILayout.BeginScrollView(randomHistoryScroll, false, true, GUILayout.Height(listH));
        for (int i = 0; i < list.Count; i++)
        {
            MatchRecord r = list[i];
            int myIdx = r.IndexOfPlayer(myK);
            string tag = (myIdx >= 0 && r.teams != null && myIdx < r.teams.Length) ? "   " + DayOutcomeTag(r.teams[myIdx], r.redScore, r.blueScore) : string.Empty;
            string mvp = string.IsNullOrEmpty(r.mvpNick) ? "—" : StripColors(r.mvpNick);
            GUILayout.BeginVertical(i % 2 == 0 ? rmRowOddStyle : rmRowEvenStyle);
            GUILayout.Label(string.Format("<b>{0} {1}</b>   <color=#F87171><b>{2}</b></color> : <color=#60A5FA><b>{3}</b></color>   <color=#94A3B8>MVP:</color> <color=#FDE047>{4}</color>{5}",
                r.GetDateText(), r.GetTimeText(), r.redScore, r.blueScore, mvp.Replace("<", "<<"), tag), rmCellLeftStyle, GUILayout.Height(20f));
            GUILayout.Label("<color=#F87171><b>CZERWONI:</b></color> " + RecordTeamNicks(r, 0).Replace("<", "<<"), rmCellLeftStyle, GUILayout.Height(18f));
            GUILayout.Label("<color=#60A5FA><b>NIEBIESCY:</b></color> " + RecordTeamNicks(r, 1).Replace("<", "<<"), rmCellLeftStyle, GUILayout.Height(18f));
            GUILayout.EndVertical();
        }
        GUILayout.EndScrollView();
    }

    // ==================== CZAT / EKSPORT ====================

    /// <summary>
    /// Host only, at most once per 3 s (shared with the balance post): the TOP 5 of the room or
    /// career table by league points to every player's chat.
    /// </summary>
    private void SendRoomTopToChat(bool career)
    {
        if (Network.isClient) return;
        if (Time.realtimeSinceStartup - lastChatBroadcastTime < 3.0f)
        {
            ShowStatsToast("Odczekaj chwilę przed kolejnym wysłaniem na czat", 2.0f);
            return;
        }
        lastChatBroadcastTime = Time.realtimeSinceStartup;
        List<RoomPlayerStats> rows = new List<RoomPlayerStats>();
        List<RoomPlayerStats> src = career ? careerStatsList : roomStatsList;
        if (src != null) rows.AddRange(src);
        RoomStatsComparer cmp = new RoomStatsComparer();
        cmp.column = 7;
        cmp.descending = true;
        rows.Sort(cmp.Compare);
        int shown = Math.Min(rows.Count, 5);
        SendChatSystemLine(string.Format("^4=== TOP {0} {1} === ^0(mecze: {2}, graczy: {3})", shown,
            career ? "KARIERY" : "POKOJU", career ? careerMatchesPlayed : roomMatchesPlayed, rows.Count));
        for (int i = 0; i < shown; i++)
        {
            RoomPlayerStats row = rows[i];
            string nick = StripColors(row.nick);
            if (string.IsNullOrEmpty(nick)) nick = "?";
            SendChatSystemLine(string.Format("^2#{0} ^0{1}^0  ^4Liga: {2}^0  ^2G: {3} ^0/ ^2A: {4}^0  ^2MVP: {5}^0  ^2Oc: {6}",
                i + 1, nick, row.LeaguePoints, row.goals, row.assists, row.mvps, row.AvgRating.ToString("0.00")));
        }
        ShowStatsToast("✓ Wysłano TOP " + shown + " na czat", 2.0f);
    }

    /// <summary>
    /// Writes the table (the Discord text without its markup) to a dated TXT in the stats folder.
    /// </summary>
    private void ExportSessionReportTxt(bool career)
    {
        try
        {
            string name = (career ? "Raport_Kariery_" : "Raport_Sesji_") + NowLocal().ToString("yyyy-MM-dd_HH-mm-ss", CultureInfo.InvariantCulture) + ".txt";
            string text = "Raport: " + NowLocal().ToString("dd.MM.yyyy HH:mm", CultureInfo.InvariantCulture) + Environment.NewLine
                + BuildStatsTableDiscordText(career).Replace("```text", string.Empty).Replace("```", string.Empty).Replace("**", string.Empty);
            File.WriteAllText(Path.Combine(GetStatsDirectory(), name), text, new UTF8Encoding(true));
            ShowStatsToast("✓ Zapisano: " + Path.GetFileName(GetStatsDirectory()) + "/" + name, 3.5f);
        }
        catch
        {
            ShowStatsToast("✗ Nie udało się zapisać raportu TXT", 2.5f);
        }
    }

    /// <summary>
    /// Writes one semicolon-separated row per player (EscapeCsv, invariant numbers, UTF-8 with BOM)
    /// to a dated CSV in the stats folder.
    /// </summary>
    private void ExportSessionReportCsv(bool career)
    {
        try
        {
            CultureInfo ci = CultureInfo.InvariantCulture;
            List<RoomPlayerStats> list = career ? careerStatsList : roomStatsList;
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Nr;Gracz;Kraj;Mecze;W;R;P;Winrate;Liga;MVP;Gole;Asysty;Samobóje;Ocena;Śr.pkt;Kopnięcia;Celne;Celność;Odbiory;Straty;Przyjęcia;Posiadanie(s);Dystans(km);Czas gry(s);Forma");
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    RoomPlayerStats p = list[i];
                    if (p == null) continue;
                    sb.Append((i + 1).ToString(ci)).Append(';').Append(EscapeCsv(StripColors(p.nick))).Append(';').Append(EscapeCsv(p.countryCode)).Append(';')
                      .Append(p.matches.ToString(ci)).Append(';').Append(p.wins.ToString(ci)).Append(';').Append(p.draws.ToString(ci)).Append(';').Append(p.losses.ToString(ci)).Append(';')
                      .Append(p.WinRate.ToString("0.0", ci)).Append(';').Append(p.LeaguePoints.ToString(ci)).Append(';').Append(p.mvps.ToString(ci)).Append(';')
                      .Append(p.goals.ToString(ci)).Append(';').Append(p.assists.ToString(ci)).Append(';').Append(p.ownGoals.ToString(ci)).Append(';')
                      .Append(p.AvgRating.ToString("0.00", ci)).Append(';').Append(p.AvgPoints.ToString("0.0", ci)).Append(';')
                      .Append(p.kicks.ToString(ci)).Append(';').Append(p.accurateKicks.ToString(ci)).Append(';').Append(p.KickAccuracy.ToString("0.0", ci)).Append(';')
                      .Append(p.ballSteals.ToString(ci)).Append(';').Append(p.ballLosses.ToString(ci)).Append(';').Append(p.ballReceptions.ToString(ci)).Append(';')
                      .Append(p.possessionTime.ToString("0", ci)).Append(';').Append(p.DistanceKm.ToString("0.00", ci)).Append(';').Append(p.playTime.ToString("0", ci)).Append(';')
                      .Append(FormatFormPlain(p.recentForm)).AppendLine();
                }
            }
            string name = (career ? "Raport_Kariery_" : "Raport_Sesji_") + NowLocal().ToString("yyyy-MM-dd_HH-mm-ss", CultureInfo.InvariantCulture) + ".csv";
            File.WriteAllText(Path.Combine(GetStatsDirectory(), name), sb.ToString(), new UTF8Encoding(true));
            ShowStatsToast("✓ Zapisano: " + Path.GetFileName(GetStatsDirectory()) + "/" + name, 3.5f);
        }
        catch
        {
            ShowStatsToast("✗ Nie udało się zapisać raportu CSV", 2.5f);
        }
    }

    // ==================== HISTORIA DNIA ====================

    /// <summary>
    /// Leaves the history window for the stats panel card of this player: from the room table when
    /// the player is there, else from the career table; a toast when neither has the player.
    /// </summary>
    private void OpenDayPlayerCard(string key)
    {
        bool inRoom = FindPlayerInPool(key, false) != null;
        if (!inRoom && FindPlayerInPool(key, true) == null)
        {
            ShowStatsToast("Brak karty tego gracza w tabeli pokoju ani w Karierze.", 2.5f);
            return;
        }
        roomCardFromCareer = !inRoom;
        roomSelectedPlayerKey = key;
        roomCardScroll = Vector2.zero;
        roomSubView = 1;
        showPlayer = -3;
        showHistoryWindow = false;
    }

    /// <summary>
    /// Copies the day's matches (oldest first, with line-ups and MVP) and its player table in
    /// league order.
    /// </summary>
    private void CopyHistoryDayToClipboard(List<MatchRecord> dayMatches, string dayTitle)
    {
        int n = dayMatches != null ? dayMatches.Count : 0;
        if (n == 0)
        {
            ShowStatsToast("Brak meczów tego dnia — nie ma czego kopiować.", 2.5f);
            return;
        }
        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("**HISTORIA DNIA {0}** | Mecze: **{1}**\n", dayTitle, n);
        sb.AppendLine("```text");
        for (int i = 0; i < n; i++)
        {
            MatchRecord r = dayMatches[i];
            if (r == null) continue;
            sb.AppendFormat("{0} {1}{2} : {3}  MVP: {4}\n", r.GetTimeText(), r.isTourney ? "[TURNIEJ " + r.tourneyStage + "] " : string.Empty,
                r.redScore, r.blueScore, string.IsNullOrEmpty(r.mvpNick) ? "—" : StripColors(r.mvpNick));
            sb.AppendFormat("   Czerwoni: {0}\n   Niebiescy: {1}\n", RecordTeamNicks(r, 0), RecordTeamNicks(r, 1));
        }
        List<DayPlayerAgg> rows = BuildDayAggregates(dayMatches);
        SortTopRows(rows);
        sb.AppendLine();
        sb.AppendLine("#  Gracz              M   W-R-P    Liga MVP  G   A   Ocena");
        for (int i = 0; i < rows.Count; i++)
        {
            DayPlayerAgg a = rows[i];
            sb.AppendFormat("{0,-2} {1} {2,-3} {3} {4,-4} {5,-4} {6,-3} {7,-3} {8:0.00}\n", i + 1, PadOrTrim(StripColors(a.nick), 18), a.matches,
                PadOrTrim(a.wins + "-" + a.draws + "-" + a.losses, 8), a.LeaguePoints, a.mvps, a.goals, a.assists, a.AvgRating);
        }
        sb.AppendLine("```");
        CopyToClipboardWithToast(sb.ToString(), "✓ Skopiowano historię dnia " + dayTitle + "!");
    }

    // ==================== TEKSTY DO SCHOWKA (WIDOKI PANELU) ====================

    private string BuildSeasonRankingText()
    {
        StringBuilder sb = new StringBuilder();
        AppendSeasonRankingText(sb, SeasonShownIndex(), rankMode);
        return sb.ToString();
    }

    private string BuildAllModesRankingText()
    {
        StringBuilder sb = new StringBuilder();
        int seasonIdx = SeasonShownIndex();
        for (int mode = 1; mode <= 3; mode++) AppendSeasonRankingText(sb, seasonIdx, mode);
        return sb.ToString();
    }

    /// <summary>
    /// One mode's table of a month, in the ranking view's columns.
    /// </summary>
    private void AppendSeasonRankingText(StringBuilder sb, int seasonIdx, int mode)
    {
        List<SeasonPlayerStats> table = BuildSeasonTable(seasonIdx, mode);
        sb.AppendFormat("**RANKING {0} — {1}** | Mecze: **{2}** | Graczy: **{3}**\n", SeasonModeLabel(mode), SeasonLabelOf(seasonIdx),
            SeasonMatchCountInMode(seasonIdx, mode), table.Count);
        if (table.Count == 0)
        {
            sb.AppendLine("Brak meczów w tym miesiącu.");
            return;
        }
        sb.AppendLine("```text");
        sb.AppendLine("#  Gracz              Pkt  ELO   W-R-P    MVP  Seria");
        for (int i = 0; i < table.Count; i++)
        {
            SeasonPlayerStats st = table[i];
            sb.AppendFormat("{0,-2} {1} {2,-4} {3,-5} {4} {5,-4} {6}\n", i + 1, PadOrTrim(StripColors(st.nick), 18), st.LeaguePoints, st.elo,
                PadOrTrim(st.wins + "-" + st.draws + "-" + st.losses, 8), st.mvps, st.streak > 1 ? st.streak + "W" : "-");
        }
        sb.AppendLine("```");
    }

    /// <summary>
    /// The tournaments the history view lists (its day filter applies), newest first, at most 10.
    /// </summary>
    private string BuildTourneyHistoryText()
    {
        int total = tourneyHistory != null ? tourneyHistory.Count : 0;
        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("**HISTORIA TURNIEJÓW** | Turnieje: **{0}**\n", total);
        if (total == 0) return sb.ToString();
        sb.AppendLine("```text");
        int shown = 0;
        for (int i = total - 1; i >= 0 && shown < 10; i--)
        {
            TourneyHistoryEntry e = tourneyHistory[i];
            if (e == null || !TourneyDayMatches(e)) continue;
            shown++;
            sb.AppendFormat("{0:00}.{1:00}.{2:0000} {3:00}:{4:00}  {5}  Mistrz: {6}\n", e.day, e.month, e.year, e.hour, e.minute, e.FormatTag,
                string.IsNullOrEmpty(e.championName) ? "—" : StripColors(e.championName));
            if (!string.IsNullOrEmpty(e.runnerUpName)) sb.AppendFormat("   2. miejsce: {0}\n", StripColors(e.runnerUpName));
            if (!string.IsNullOrEmpty(e.thirdPlaceName)) sb.AppendFormat("   3. miejsce: {0}\n", StripColors(e.thirdPlaceName));
            if (e.matches == null) continue;
            for (int m = 0; m < e.matches.Count; m++)
            {
                TourneyHistoryMatch mm = e.matches[m];
                if (mm == null) continue;
                string round = mm.isThirdPlace ? "O 3. miejsce" : (mm.round == e.totalRounds - 1 ? "Finał" : (mm.round == e.totalRounds - 2 ? "Półfinał" : "Runda " + (mm.round + 1)));
                string score = (mm.scoreA >= 0 && mm.scoreB >= 0) ? mm.scoreA + ":" + mm.scoreB : (mm.isWalkover ? "walkower" : "-");
                sb.AppendFormat("   {0}: {1} {2} {3} -> {4}\n", round, StripColors(mm.teamAName), score, StripColors(mm.teamBName),
                    string.IsNullOrEmpty(mm.winnerName) ? "—" : StripColors(mm.winnerName));
            }
        }
        sb.AppendLine("```");
        return sb.ToString();
    }

    /// <summary>
    /// Per category of the achievements view: the unlocked achievements and the next one to get,
    /// with its progress.
    /// </summary>
    private string BuildAchievementsText()
    {
        List<Achievement> ach = BuildAchievements();
        int unlocked, total;
        AchCounts(out unlocked, out total);
        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("**OSIĄGNIĘCIA** | Odblokowane: **{0}/{1}**\n", unlocked, total);
        if (ach == null || ach.Count == 0) return sb.ToString();
        sb.AppendLine("```text");
        for (int c = 0; c < AchCats.Length; c++)
        {
            int catUnlocked = 0, catTotal = 0;
            for (int i = 0; i < ach.Count; i++)
                if (ach[i] != null && ach[i].cat == AchCats[c]) { catTotal++; if (ach[i].unlocked) catUnlocked++; }
            if (catTotal == 0) continue;
            sb.AppendFormat("{0} ({1}/{2})\n", AchCats[c], catUnlocked, catTotal);
            bool nextShown = false;
            for (int i = 0; i < ach.Count; i++)
            {
                Achievement a = ach[i];
                if (a == null || a.cat != AchCats[c]) continue;
                if (a.unlocked) sb.AppendFormat("  [x] {0}\n", a.FullName);
                else if (!nextShown)
                {
                    sb.AppendFormat("  [ ] {0}  {1}/{2}\n", a.FullName, a.progress, a.target);
                    nextShown = true;
                }
            }
        }
        sb.AppendLine("```");
        return sb.ToString();
    }

    /// <summary>
    /// The career totals the Całokształt view shows, summed over careerStatsList.
    /// </summary>
    private string BuildCareerTotalsText()
    {
        int matches = 0, wins = 0, draws = 0, losses = 0, mvps = 0, goals = 0, assists = 0, ownGoals = 0, hatTricks = 0;
        int kicks = 0, accurate = 0, steals = 0, ballLosses = 0, tMatches = 0, tWins = 0, tFinals = 0, tFinalsWon = 0;
        float rating = 0f, distance = 0f, playTime = 0f;
        int players = careerStatsList != null ? careerStatsList.Count : 0;
        for (int i = 0; i < players; i++)
        {
            RoomPlayerStats st = careerStatsList[i];
            if (st == null) continue;
            matches += st.matches; wins += st.wins; draws += st.draws; losses += st.losses; mvps += st.mvps;
            goals += st.goals; assists += st.assists; ownGoals += st.ownGoals; hatTricks += st.hatTricks;
            kicks += st.kicks; accurate += st.accurateKicks; steals += st.ballSteals; ballLosses += st.ballLosses;
            tMatches += st.tourneyMatches; tWins += st.tourneyWins; tFinals += st.tourneyFinals; tFinalsWon += st.tourneyFinalsWon;
            rating += st.totalRating; distance += st.distance; playTime += st.playTime;
        }
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("**CAŁOKSZTAŁT KARIERY (All-Time)**");
        sb.AppendLine("```text");
        sb.AppendFormat("Mecze: {0} | Graczy: {1} | Czas gry: {2}\n", careerMatchesPlayed, players, FormatCareerTime(playTime));
        sb.AppendFormat("W-R-P: {0}-{1}-{2} | Skutecznosc: {3:0.0}% | MVP: {4} | Ocena sr.: {5:0.00}\n", wins, draws, losses,
            matches > 0 ? 100f * wins / matches : 0f, mvps, matches > 0 ? rating / matches : 0f);
        sb.AppendFormat("Gole: {0} | Asysty: {1} | Hat-tricki: {2} | Samoboje: {3}\n", goals, assists, hatTricks, ownGoals);
        sb.AppendFormat("Celnosc: {0:0.0}% ({1}/{2}) | Odbiory: {3} | Straty: {4} | Dystans: {5:0.0} km\n",
            kicks > 0 ? 100f * accurate / kicks : 0f, accurate, kicks, steals, ballLosses, distance / 1000f);
        sb.AppendFormat("Turnieje: mecze {0} | wygrane {1} | finaly {2} (wygrane {3})\n", tMatches, tWins, tFinals, tFinalsWon);
        sb.AppendFormat("Randomy: caly pokoj {0} | Twoje {1}\n", CountRandomMatchesTotal(), AchCountRandomMatches(AchLocalKey()));
        sb.AppendLine("```");
        return sb.ToString();
    }

    /// <summary>
    /// The newest 20 random-team matches with score, MVP and line-ups.
    /// </summary>
    private string BuildRandomHistoryText()
    {
        List<MatchRecord> list = GetRandomMatches();
        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("**HISTORIA RANDOMÓW** | Mecze: **{0}**\n", list.Count);
        if (list.Count == 0) return sb.ToString();
        sb.AppendLine("```text");
        for (int i = 0; i < list.Count && i < 20; i++)
        {
            MatchRecord r = list[i];
            sb.AppendFormat("{0} {1}  {2} : {3}  MVP: {4}\n   Czerwoni: {5}\n   Niebiescy: {6}\n", r.GetDateText(), r.GetTimeText(), r.redScore, r.blueScore,
                string.IsNullOrEmpty(r.mvpNick) ? "—" : StripColors(r.mvpNick), RecordTeamNicks(r, 0), RecordTeamNicks(r, 1));
        }
        sb.AppendLine("```");
        return sb.ToString();
    }
}
