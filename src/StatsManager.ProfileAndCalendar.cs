/*
 * Folds each finished match into the local player's profile and career table, shows a month
 * calendar of stored matches with per-day, per-match and whole-career views, and privately sends a
 * role-dependent chat command list. ApplyRecordToProfile updates localProfile from one MatchRecord
 * and then calls SyncProfileIntoCareerList, which copies the profile into the career entry held in
 * both careerStatsMap and careerStatsList. FilterCareerToLocalPlayer shrinks that shared map and
 * list to one merged entry for the local player and can seed an empty profile from it.
 * DrawHistoryCalendar sets calendarYear, calendarMonth and historySelectedDay, and
 * DrawHistoryDayView reads them to choose which day's matches to list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class StatsManager : MonoBehaviour
{
    /// <summary>
    /// Adds one match to localProfile only if myKey is in the record on team 0 or 1; otherwise it
    /// returns without counting anything. The key is written to the profile before that check, so
    /// even a skipped record changes p.key. Per-player arrays are read at the same index as teams,
    /// so each must hold an entry for that player.
    /// </summary>
    private void ApplyRecordToProfile(StatsManager.MatchRecord rec, string myKey)
    {
        if (rec == null) return;
        if (localProfile == null) localProfile = new PlayerProfile();
        var p = localProfile;
        p.key = myKey;

        // A negative index means the local player did not take part in this match, so nothing is
        // counted.
        int idx = rec.IndexOfPlayer(myKey);
        if (idx < 0) return;
        int t = rec.teams[idx];
        if (t != 0 && t != 1) return;

        // Update nick i country jeśli znane (zapamiętujemy ostatni używany)
        if (!string.IsNullOrEmpty(rec.nicks[idx])) p.nick = rec.nicks[idx];
        if (!string.IsNullOrEmpty(rec.countries[idx])) p.countryCode = rec.countries[idx];

        // Mecze
        p.matches++;

        // Statystyki liczbowe (akumulacja)
        p.goals         += rec.goals[idx];
        p.assists       += rec.assists[idx];
        p.ownGoals      += rec.ownGoals[idx];
        p.kicks         += rec.kicks[idx];
        p.accurateKicks += rec.accurateKicks[idx];
        p.ballSteals    += rec.ballSteals[idx];
        p.ballLosses    += rec.ballLosses[idx];
        p.ballReceptions += rec.ballReceptions[idx];
        p.possessionTime += rec.possession[idx];
        p.distance      += rec.distance[idx];
        p.playTime      += rec.playTime[idx];

        // Ocena i punkty
        p.totalRating += rec.ratings[idx];
        // Points per match: 10 per goal, 6 per assist, plus half the rating. For example, 2 goals,
        // 1 assist and rating 7.0 give 20 + 6 + 3.5 = 29.5.
        float matchPoints = rec.goals[idx] * 10.0f + rec.assists[idx] * 6.0f + rec.ratings[idx] * 0.5f;
        p.totalPoints += matchPoints;

        // Hat-tricki
        if (rec.goals[idx] >= 3) p.hatTricks++;

        // Najlepsze mecze
        if (rec.goals[idx] > p.bestMatchGoals) p.bestMatchGoals = rec.goals[idx];
        if (rec.ratings[idx] > p.bestMatchRating) p.bestMatchRating = rec.ratings[idx];
        // These bests only ever rise; a weaker match leaves them unchanged.
        if (matchPoints > p.bestMatchPoints) p.bestMatchPoints = matchPoints;

        // Win/Draw/Loss + winstreak
        char formChar;
        // Equal scores count as a draw whatever the team. Otherwise the win is decided by the
        // player's team: red (0) wins with the higher redScore, blue (1) with the higher
        // blueScore. Both a draw and a loss reset the current streak.
        if (rec.redScore == rec.blueScore)
        {
            p.draws++;
            p.currentWinStreak = 0;
            formChar = 'R';
        }
        else
        {
            bool won = (t == 0 && rec.redScore > rec.blueScore) || (t == 1 && rec.blueScore > rec.redScore);
            if (won)
            {
                p.wins++;
                p.currentWinStreak++;
                // bestWinStreak follows the current streak, so three straight wins after a best of
                // 2 raise it to 3.
                if (p.currentWinStreak > p.bestWinStreak) p.bestWinStreak = p.currentWinStreak;
                formChar = 'W';
            }
            else
            {
                p.losses++;
                p.currentWinStreak = 0;
                formChar = 'P';
            }
        }

        // MVP
        if (!string.IsNullOrEmpty(rec.mvpNick) && rec.nicks[idx] == rec.mvpNick) p.mvps++;

        // Recent form (ostatnie 5)
        if (p.recentForm == null) p.recentForm = new List<char>();
        // The newest result is appended and the oldest dropped from the front, so the list always
        // ends with the latest match and holds at most five entries.
        p.recentForm.Add(formChar);
        while (p.recentForm.Count > 5) p.recentForm.RemoveAt(0);

        // Sync do careerStatsList, żeby wewnętrzne odświeżenia też widziały spójne dane
        SyncProfileIntoCareerList();
    }

    // Ogranicza karierowe statystyki TYLKO do Twoich wpisów.
    // Tożsamość sprawdzamy kluczem (localPlayerKey) ORAZ nickiem (ViewNick).
    // Wpisy obu tożsamości scalamy w jeden kanoniczny wpis pod Twoim kluczem.
    private void FilterCareerToLocalPlayer()
    {
        // Falls back to the raw localPlayerKey when normalisation gives nothing. With no key at
        // all the method returns before touching the career data.
        string myKey = NormalizeLocalKey();
        if (string.IsNullOrEmpty(myKey)) myKey = localPlayerKey;
        if (careerStatsMap == null) careerStatsMap = new Dictionary<string, RoomPlayerStats>();
        if (careerStatsList == null) careerStatsList = new List<RoomPlayerStats>();
        if (string.IsNullOrEmpty(myKey)) return; // bez tożsamości nie ufamy nikomu
        string myView = string.Empty;
        // Any exception while reading the local nick is swallowed; myView then stays empty and
        // only key matches count.
        try {
            if (GameManager.instance != null && GameManager.instance.localPlayer != null)
                myView = ViewNick(GameManager.instance.localPlayer.nick);
        } catch {
        }

        // Zbierz WSZYSTKIE wpisy requestera: po kluczu LUB po nicku
        RoomPlayerStats canon = null;
        List<RoomPlayerStats> mine = new List<RoomPlayerStats>();
        // An entry counts as the local player's if either its key or its ViewNick-normalised nick
        // matches, so entries saved under an older key but the same nick are gathered too.
        for (int i = 0; i < careerStatsList.Count; i++)
        {
            RoomPlayerStats cs = careerStatsList[i];
            if (cs == null) continue;
            bool byKey = (cs.key == myKey);
            bool byNick = !string.IsNullOrEmpty(myView) && ViewNick(cs.nick) == myView;
            if (byKey || byNick) mine.Add(cs);
        }
        // With no matching entry the career table is left exactly as it was, including other
        // players' entries.
        if (mine.Count == 0) return;

        // Wyczyść wszystko i zbuduj JEDEN kanoniczny wpis Twój
        careerStatsMap.Clear();
        careerStatsList.Clear();
        for (int i = 0; i < mine.Count; i++)
            if (canon == null) canon = mine[i];
            else MergeCareerEntryInto(canon, mine[i]);
        if (canon != null)
        {
            // Kanonizuj klucz do Twojego klucza
            canon.key = myKey;

            // Jeżeli profil jest pusty, zasiej go z career
            if (localProfile == null) localProfile = new PlayerProfile();
            // The profile is replaced only when it has no matches and the merged career has some,
            // so a profile that already counts matches is never overwritten by career data.
            if (localProfile.matches <= 0 && canon.matches > 0)
            {
                PlayerProfile seedProf = PlayerProfile.FromStats(canon);
                seedProf.key = myKey;
                localProfile = seedProf;
            }
            careerStatsMap[myKey] = canon;
            careerStatsList.Add(canon);
            careerMatchesPlayed = canon.matches;
        }
        else
        {
            careerMatchesPlayed = 0;
        }
    }

    // Przepisuje bieżący profil do wpisu w careerStatsList.
    // Jeżeli wpisu nie ma, szuka go po nicku, a w ostateczności tworzy go z profilu.
    //
    // OCHRONA: jeśli profil ma matches == 0, a istniejący wpis career ma historię,
    // to NIE nadpisujemy career-stats zerami.
    private void SyncProfileIntoCareerList()
    {
        // A profile without a key cannot be mapped to an entry, so nothing is synced.
        if (localProfile == null || string.IsNullOrEmpty(localProfile.key)) return;
        if (careerStatsMap == null) careerStatsMap = new Dictionary<string, RoomPlayerStats>();
        if (careerStatsList == null) careerStatsList = new List<RoomPlayerStats>();

        RoomPlayerStats cs;
        // The entry is looked up first by profile key. If that fails, the first entry whose
        // ViewNick-normalised nick matches is used, and only then is a new entry created.
        bool hasExisting = careerStatsMap.TryGetValue(localProfile.key, out cs);
        if (!hasExisting)
        {
            // Fallback: szukaj po nicku (ViewNick), gdy klucze sprzeczne
            string profNickView = ViewNick(localProfile.nick);
            if (!string.IsNullOrEmpty(profNickView))
            {
                for (int i = 0; i < careerStatsList.Count; i++)
                {
                    RoomPlayerStats x = careerStatsList[i];
                    if (x == null) continue;
                    if (ViewNick(x.nick) == profNickView) { cs = x; hasExisting = true; break; }
                }
            }
            if (!hasExisting)
            {
                // Tworzymy nowy wpis tylko jeśli profil ma jakąś realną zawartość
                bool hasContent = localProfile.matches > 0
                    || !string.IsNullOrEmpty(localProfile.nick);
                // A profile with no matches and no nick creates no entry, so an empty start does
                // not leave a blank row in the table.
                if (!hasContent) return;
                cs = new RoomPlayerStats();
                cs.key = localProfile.key;
                careerStatsMap[cs.key] = cs;
                careerStatsList.Add(cs);
            }
            else careerStatsMap[cs.key] = cs; // mapujemy znaleziony wpis pod jego kluczem
        }

        PlayerProfile prof = localProfile;

        // GUARD: profil pusty + career niepusty? → nie nadpisujemy career-stats
        if (prof.matches <= 0 && hasExisting && cs.matches > 0)
        {
            return;
        }

        // Every counted field is overwritten from the profile rather than added, so calling this
        // again for the same profile gives the same values.
        cs.nick = prof.nick;
        cs.countryCode = prof.countryCode;
        cs.matches = prof.matches;
        cs.wins = prof.wins; cs.draws = prof.draws; cs.losses = prof.losses; cs.mvps = prof.mvps;
        cs.goals = prof.goals; cs.assists = prof.assists; cs.ownGoals = prof.ownGoals;
        cs.kicks = prof.kicks; cs.accurateKicks = prof.accurateKicks;
        cs.ballSteals = prof.ballSteals; cs.ballLosses = prof.ballLosses; cs.ballReceptions = prof.ballReceptions;
        cs.possessionTime = prof.possessionTime; cs.distance = prof.distance; cs.playTime = prof.playTime;
        cs.hatTricks = prof.hatTricks;
        cs.bestMatchGoals = prof.bestMatchGoals; cs.bestMatchRating = prof.bestMatchRating;
        cs.bestMatchPoints = prof.bestMatchPoints;
        cs.currentWinStreak = prof.currentWinStreak; cs.bestWinStreak = prof.bestWinStreak;
        cs.totalRating = prof.totalRating; cs.totalPoints = prof.totalPoints;
        // recentForm gets a fresh list filled element by element, so later changes to the
        // profile's list do not alter the career entry.
        cs.recentForm = new List<char>();
        if (prof.recentForm != null)
            for (int i = 0; i < prof.recentForm.Count; i++) cs.recentForm.Add(prof.recentForm[i]);
        // Licznik meczów zawsze z profilu
        careerMatchesPlayed = prof.matches;

        // The whole list is passed to SortStatsList after the entry changes.
        SortStatsList(careerStatsList);
    }


    // ==================== KALENDARZ HISTORII ====================

    // Liczba meczów w historii.
    public int GetHistoryMatchCount()
    {
        // A history that was never created counts as zero matches.
        if (matchHistory == null) return 0;
        return matchHistory.Count;
    }

    /// <summary>
    /// Draws the history calendar. When closed it shows one summary button; when open it shows
    /// month navigation, weekday headers and a day grid where each day with stored matches shows
    /// its count. Clicking a day selects it, clears any selected match and closes the calendar.
    /// </summary>
    private void DrawHistoryCalendar()
    {
        InitRoomStatsStyles();
        if (stBtnGoldCal == null) InitStatsPremiumStyles();

        GUIStyle stBtn = stBtnSecondary;

        // Days with matches use the gold calendar style when it exists, otherwise the primary
        // button style.
        GUIStyle stHasMatch = stBtnGoldCal != null ? stBtnGoldCal : stBtnPrimary;

        // calendarMonth is clamped to 1..12 before DaysInMonth and monNames use it, because both
        // would fail on a month outside that range.
        if (calendarMonth < 1) calendarMonth = 1;
        if (calendarMonth > 12) calendarMonth = 12;

        int daysInMonth  = DateTime.DaysInMonth(calendarYear, calendarMonth);
        DateTime first   = new DateTime(calendarYear, calendarMonth, 1);
        // Shifts DayOfWeek so Monday is column 0 and Sunday column 6. For example, Sunday (0)
        // becomes (0+6)%7 = 6 and Wednesday (3) becomes 2, giving two empty cells before day 1.
        int startWeekday = ((int)first.DayOfWeek + 6) % 7; // 0=Pon..6=Nie (Polish weeks)

        int todayD = DateTime.Now.Day;
        int todayM = DateTime.Now.Month;
        int todayY = DateTime.Now.Year;

        string[] dayNames = new string[] {"Pn", "Wt", "Śr", "Cz", "Pt", "So", "Nd"};
        string[] monNames = new string[] { "Styczeń", "Luty", "Marzec", "Kwiecień", "Maj", "Czerwiec",
                                           "Lipiec", "Sierpień", "Wrzesień", "Październik", "Listopad", "Grudzień" };

        // Kalendarz jest schowany domyślnie (nie rozciąga okna) i rozwija się tylko po kliknięciu.
        if (!calendarOpen)
        {
            GUILayout.BeginHorizontal(GUILayout.Height(24));
            // Without a selected day (0) the collapsed button shows the word for today instead of
            // a date.
            if (GUILayout.Button("Historia: " +
                    (historySelectedDay > 0 ? historySelectedDay + "." + calendarMonth.ToString("00") + "." + calendarYear : "dziś") + "   ▼",
                    stBtnSecondary, GUILayout.Height(23)))
                calendarOpen = true;
            GUILayout.Space(6);
            GUILayout.Label("<color=#94A3B8>Kliknij przycisk, aby wybrać dzień z kalendarza. Pokazuje on, jak wyglądał pokój tego dnia.</color>",
                rmCellLeftStyle, GUILayout.Height(22));
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.Space(2);
            return;
        }

        // nagłówek: miesiąc + strzałki + zamknij
        GUILayout.BeginHorizontal(GUILayout.Height(24));
        if (GUILayout.Button("<", stBtnSecondary, GUILayout.Width(26), GUILayout.Height(23)))
        {
            // Going back from January wraps to December of the previous year. Changing month
            // clears the selected day, because a day number from another month would point at a
            // different date.
            calendarMonth--;
            if (calendarMonth < 1) { calendarMonth = 12; calendarYear--; }
            historySelectedDay = 0; calendarOpen = true;
        }
        GUILayout.Label("<color=#38BDF8><b>" + monNames[calendarMonth - 1] + " " + calendarYear + "</b></color>", rmCellCenterStyle, GUILayout.Width(190), GUILayout.Height(23));
        if (GUILayout.Button(">", stBtnSecondary, GUILayout.Width(26), GUILayout.Height(23)))
        {
            calendarMonth++;
            if (calendarMonth > 12) { calendarMonth = 1; calendarYear++; }
            historySelectedDay = 0; calendarOpen = true;
        }
        GUILayout.Space(8);
        if (GUILayout.Button("Dziś", stBtnSecondary, GUILayout.Width(54), GUILayout.Height(23)))
        {
            // Jumps to the current month and selects today, leaving the calendar open.
            calendarYear = todayY; calendarMonth = todayM; historySelectedDay = todayD;
        }
        GUILayout.Space(6);
        if (GUILayout.Button("Zamknij", stBtnSecondary, GUILayout.Width(76), GUILayout.Height(23))) calendarOpen = false;
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.Space(2);

        // dni tygodnia
        GUILayout.BeginHorizontal(GUILayout.Height(18));
        for (int i = 0; i < 7; i++)
            GUILayout.Label("<color=#64748B><b>" + dayNames[i] + "</b></color>", rmCellCenterStyle, GUILayout.Width(52), GUILayout.Height(16));
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        // Siatka dni w miesiącu. Dzień tygodnia (start..koniec) <-> kolumna: Pn=0,Wt=1,...,Nd=6
        int col = startWeekday;
        GUILayout.BeginHorizontal(GUILayout.Height(24));
        // Each leading blank is 52 pixels, matching the 50-pixel button plus spacing, so day 1
        // lines up under its weekday header.
        for (int s = 0; s < startWeekday; s++) GUILayout.Space(52);
        for (int d = 1; d <= daysInMonth; d++)
        {
            string key = MakeDayKey(calendarYear, calendarMonth, d);
            int cnt = 0;
            List<MatchRecord> list;
            // The count is the number of records stored under this day's key; a missing day or a
            // null map gives 0.
            if (matchHistoryByDay != null && matchHistoryByDay.TryGetValue(key, out list)) cnt = list.Count;

            bool selected = (historySelectedDay == d);
            bool isToday = (d == todayD && calendarMonth == todayM && calendarYear == todayY);
            string blabel;
            GUIStyle bstyle;
            if (cnt > 0)
            {
                blabel = "<color=#0F172A><b>" + d + "</b></color> <color=#0B3B2E>x" + cnt + "</color>";
                bstyle = stHasMatch;
            }
            else if (isToday)
            {
                blabel = "<color=#38BDF8><b>" + d + "</b></color>";
                bstyle = stBtn;
            }
            else
            {
                blabel = "<color=#94A3B8>" + d + "</color>";
                bstyle = stBtn;
            }
            // The selected style is applied last, so it overrides both the gold and the today
            // styles while still showing the match count.
            if (selected)
            {
                bstyle = stBtnPrimary;
                blabel = "<b>" + d + "</b>" + (cnt > 0 ? " <color=#FDE047>x" + cnt + "</color>" : "");
            }
            if (GUILayout.Button(blabel, bstyle, GUILayout.Width(50), GUILayout.Height(23)))
            {
                historySelectedDay = d;
                // Selecting a day clears the chosen match and both scroll positions, so the day
                // view opens on the match list from the top.
                historySelectedMatchIdx = -1;
                historyDayMatchView = false;
                historyDayTableScroll = Vector2.zero;
                historyMatchScroll = Vector2.zero;
                calendarOpen = false;
            }
            col++;
            // col counts filled cells including leading blanks, so a row closes after every
            // seventh cell. The last day is skipped to avoid opening an empty row that the closing
            // EndHorizontal would then end.
            if (col % 7 == 0 && d < daysInMonth)
            {
                GUILayout.EndHorizontal();
                GUILayout.Space(2);
                GUILayout.BeginHorizontal(GUILayout.Height(24));
            }
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayout.Space(3);
        GUILayout.Label("<color=#94A3B8>Dni na złoto z <b>xN</b> = liczba Twoich meczów tego dnia. Kliknij dzień, aby zobaczyć, jak wtedy wyglądał pokój.</color>",
            rmSmallCenterStyle, GUILayout.Height(16));
    }

    // Klucz dnia: Rok = (rok - 2012) -> np. 2026 -> 14, 2027 -> 15 ... 2010 -> -2, 2011 -> -1
    public static string MakeDayKey(int fullYear, int month, int day)
    {
        // Only the year is offset; month and day are zero-padded to two digits, and a negative
        // offset keeps its minus sign. The calendar looks up matchHistoryByDay with this key, so a
        // day shows a count only if its entries were stored under the same format.
        int yoff = fullYear - 2012;
        return yoff.ToString("00") + "-" + month.ToString("00") + "-" + day.ToString("00");
    }

    /// <summary>
    /// Draws the history panel for the selected day. historyWindowMode 3 shows a whole-career
    /// aggregate, 1 shows day statistics, and any other value shows the day's match list, with a
    /// single-match table below when a match is chosen.
    /// </summary>
    private void DrawHistoryDayView(float availHeight)
    {
        InitRoomStatsStyles();
        if (stBtnGoldCal == null) InitStatsPremiumStyles();

        int D_y = calendarYear, D_m = calendarMonth, D_d = historySelectedDay;
        // With no day selected, today is shown; the calendar keeps its month and
        // historySelectedDay itself stays 0.
        if (D_d <= 0) { DateTime td = DateTime.Now; D_y = td.Year; D_m = td.Month; D_d = td.Day; }
        List<MatchRecord> dayMatches = GetMatchesForDay(D_y, D_m, D_d);
        string dayTitle = D_d.ToString("00") + "." + D_m.ToString("00") + "." + D_y;
        // An empty localPlayerKey falls back to the normalised key, so the player's own row can
        // still be found in each record.
        string myK = string.IsNullOrEmpty(localPlayerKey) ? NormalizeLocalKey() : localPlayerKey;

        // nagłówek + przełączniki podwidoków + jeden przycisk do Kalendarza
        GUILayout.BeginHorizontal(GUILayout.Height(22));
        GUILayout.Label(historyWindowMode == 3
            ? "<color=#38BDF8><b>Cała kariera</b></color>  <color=#94A3B8>| Mecze w historii: <b>"
                + (matchHistory != null ? matchHistory.Count : 0) + "</b></color>"
            : "<color=#38BDF8><b>Dzień " + dayTitle + "</b></color>  <color=#94A3B8>| Mecze: <b>" + dayMatches.Count
                + "</b>  | Graczy w pokoju (tego dnia): <b>" + CountPlayersOnDay(D_y, D_m, D_d) + "</b></color>",
            rmCellLeftStyle, GUILayout.Height(20));
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal(GUILayout.Height(24));
        if (GUILayout.Button("Szczegóły",
            (historyWindowMode == 0 && !historyDayMatchView) ? stBtnPrimary : stBtnSecondary,
            GUILayout.Width(78), GUILayout.Height(22)))
        { historyWindowMode = 0; historyDayMatchView = false; }
        GUILayout.Space(3);
        if (GUILayout.Button("Statystyki dnia",
            historyWindowMode == 1 ? stBtnPrimary : stBtnSecondary,
            GUILayout.Width(106), GUILayout.Height(22))) historyWindowMode = 1;
        GUILayout.Space(3);
        if (GUILayout.Button("⧉ Kopiuj", stBtnSecondary, GUILayout.Width(72), GUILayout.Height(22)))
            CopyHistoryDayToClipboard(dayMatches, dayTitle);
        GUILayout.Space(3);
        if (GUILayout.Button("◀ Dni", stBtnSecondary, GUILayout.Width(62), GUILayout.Height(22)))
        { historyDayMatchView = false; calendarOpen = true; }
        // Podgląd całej kariery tylko w podwidoku 4
        if (roomSubView == 4)
        {
            GUILayout.Space(3);
            if (GUILayout.Button("Cała Kariera", historyWindowMode == 3 ? stBtnPrimary : stBtnSecondary,
                GUILayout.Width(90), GUILayout.Height(22)))
            {
                // Entering career mode clears the selected day and match, so leaving it later
                // falls back to today.
                historySelectedDay = 0;
                historySelectedMatchIdx = -1;
                historyDayMatchView = false;
                historyWindowMode = 3;
            }
        }
        GUILayout.EndHorizontal();
        GUILayout.Space(2);

        // ====== CAŁA KARIERA ======
        if (historyWindowMode == 3)
        {
            List<MatchRecord> all = (matchHistory != null) ? matchHistory : new List<MatchRecord>();
            if (all.Count == 0)
            {
                GUILayout.FlexibleSpace();
                GUILayout.Label("<color=#94A3B8>Brak meczów w historii kariery.</color>", rmCellCenterStyle);
                GUILayout.FlexibleSpace();
                return;
            }
            GUILayout.Label("<color=#38BDF8><b>CAŁA KARIERA</b></color>  <color=#94A3B8>— zbiorczo ze wszystkich <b>" + all.Count + "</b> meczów w historii.</color>", rmCellLeftStyle, GUILayout.Height(20));
            // 22 pixels are taken off the height for the caption line drawn just above the table.
            DrawDayAggregateTable(all, availHeight - 22, 0);
            return;
        }

        if (historyWindowMode == 1)
        {
            DrawHistoryDayStatsOnly(dayMatches, availHeight);
            return;
        }

        if (dayMatches.Count == 0)
        {
            GUILayout.FlexibleSpace();
            GUILayout.Label("<color=#94A3B8>Nie masz zapisanych meczów z tego dnia.</color>", rmCellCenterStyle);
            GUILayout.Space(6);
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (GUILayout.Button("◀ Wybierz inny dzień", stBtnSecondary, GUILayout.Width(150), GUILayout.Height(24)))
                calendarOpen = true;
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.FlexibleSpace();
            return;
        }

        // An index that no longer fits this day's list, for example after switching days, turns
        // off the single-match view. This makes the later dayMatches lookup stay in range.
        if (historySelectedMatchIdx < 0 || historySelectedMatchIdx >= dayMatches.Count)
            historyDayMatchView = false;

        float listItemH = 20;
        // The list is always at least 120 pixels tall, even when little height is available.
        float useH = availHeight - 24; if (useH < 120) useH = 120;

        historyMatchScroll = GUILayout.BeginScrollView(
            historyMatchScroll, false, true, GUILayout.Height(useH));

        // Walks the list from its last element to its first, so the last record in dayMatches is
        // drawn at the top.
        for (int mi = dayMatches.Count - 1; mi >= 0; mi--)
        {
            MatchRecord mRec = dayMatches[mi];
            int myIdx = mRec.IndexOfPlayer(myK);
            bool isSel = (historyDayMatchView && mi == historySelectedMatchIdx);

            string nickR = string.Empty, nickB = string.Empty;
            int cRed = 0, cBlue = 0;

            if (mRec.nicks != null && mRec.teams != null)
            {
                // Only indices present in both arrays are read. Empty display names and teams
                // other than 0 or 1 are left out of the rosters and counts.
                int nLen = Mathf.Min(mRec.nicks.Length, mRec.teams.Length);
                for (int i = 0; i < nLen; i++)
                {
                    string disp = StripColors(mRec.nicks[i]);
                    if (string.IsNullOrEmpty(disp)) continue;
                    if (mRec.teams[i] == 0) { nickR += (cRed > 0 ? ", " : string.Empty) + disp; cRed++; }
                    else if (mRec.teams[i] == 1) { nickB += (cBlue > 0 ? ", " : string.Empty) + disp; cBlue++; }
                }
            }
            if (nickR.Length == 0) nickR = "—";
            if (nickB.Length == 0) nickB = "—";

            GUIStyle btn = isSel ? stBtnPrimary : rmHdrBoxStyle;
            string timeStr = mRec.GetTimeText();
            string modeStr = mRec.isTourney ? "<color=#FDE047><b>[TURNIEJ " + (mRec.tourneyStage ?? string.Empty) + "]</b></color> " : string.Empty;

            string myStat = string.Empty;
            if (myIdx >= 0)
            {
                // Rating and goals are bounds-checked separately and default to 0 when the array
                // is missing or shorter than the player's index.
                float rt = (mRec.ratings != null && myIdx < mRec.ratings.Length) ? mRec.ratings[myIdx] : 0f;
                int gl = (mRec.goals != null && myIdx < mRec.goals.Length) ? mRec.goals[myIdx] : 0;
                myStat = "  <color=#FDE047>★ " + gl + "G " + rt.ToString("0.00") + "</color>";
            }

            if (GUILayout.Button(
                modeStr +
                "<b>" + timeStr + "</b>   " +
                "<color=#F87171><b>" + mRec.redScore + "</b></color> : <color=#60A5FA><b>" + mRec.blueScore + "</b></color>" + myStat,
                btn, GUILayout.Height(listItemH)))
            {
                // Clicking a row opens that match's table and resets its scroll position.
                historySelectedMatchIdx = mi; historyDayMatchView = true; historyDayScroll = Vector2.zero;
            }

            GUILayout.Label("<color=#F87171><b>CZERWONI(" + cRed + ")</b></color> " + nickR.Replace("<", "<<"), rmCellLeftStyle, GUILayout.Height(listItemH));
            GUILayout.Label("<color=#60A5FA><b>NIEBIESCY(" + cBlue + ")</b></color> " + nickB.Replace("<", "<<"), rmCellLeftStyle, GUILayout.Height(listItemH));
            GUILayout.Space(3);
        }

        GUILayout.EndScrollView();

        float bottomReserve = 63;
        GUILayout.Space(4);

        if (historyDayMatchView && historySelectedMatchIdx >= 0)
        {
            // bottomReserve is passed so the single-match table leaves 63 pixels at the bottom of
            // the panel.
            DrawHistorySingleMatchTable(dayMatches[historySelectedMatchIdx], availHeight, bottomReserve);
        }
        else
        {
            GUILayout.Label("<color=#64748B>Kliknij mecz na liście = pełna tabela tego meczu.  |  Zakładka <b>Statystyki dnia</b> = zbiorcza tabela graczy.</color>", rmSmallCenterStyle, GUILayout.Height(16));
        }
    }

    // Czas w formacie mm:ss.
    public static string FormatShortTime(float t)
    {
        // Each part is padded with a leading zero below 10, so 5 seconds prints as "05"; minutes
        // of 10 or more print as they are.
        int mm = (int)(t / TourneyWalkoverGrace);
        int ss = (int)(t - mm * 60);
        return (mm < 10 ? "0" : string.Empty) + mm + ":" + (ss < 10 ? "0" : string.Empty) + ss;
    }
    public static string StripColors(string s)
    {
        // Null or empty input gives an empty string. Otherwise the text is passed through
        // StaticVariables.ColorsToHTML and then StripCaretCodes.
        if (string.IsNullOrEmpty(s)) return string.Empty;
        return StripCaretCodes(StaticVariables.ColorsToHTML(s, true));
    }

    /// <summary>
    /// Counts distinct key strings across every record for the day. For example, matches with keys
    /// {a, b} and {b, c} give 3. Records without a key array are skipped.
    /// </summary>
    private int CountPlayersOnDay(int y, int m, int d)
    {
        List<MatchRecord> day = GetMatchesForDay(y, m, d);
        List<string> keys = new List<string>();
        for (int i = 0; i < day.Count; i++)
        {
            MatchRecord mr = day[i];
            if (mr.keys == null) continue;
            for (int u = 0; u < mr.keys.Length; u++)
                if (!keys.Contains(mr.keys[u])) keys.Add(mr.keys[u]);
        }
        return keys.Count;
    }



    // ==================== !K — LISTA KOMEND ====================
    // Lista wysyłana prywatnie TYLKO do gracza o indeksie targetIndex.
    // Sekcje zależne od roli:
    //   - HOST (targetIndex == 0) i HEADADMIN: widzą dodatkowo zarządzanie pokojem (!afkcheck, !cup, !rnd).
    //   - Sekcję HEADADMIN widzi tylko headadmin, sekcję HOST tylko host.
    //   - ZWYKŁY GRACZ: tylko sekcje ogólnodostępne.
    public virtual void SendCommandListPrivate(int targetIndex)
    {
        // Does nothing when there is no game manager or player array, or when the index is outside
        // the array.
        if (GameManager.instance == null || GameManager.instance.players == null) return;
        if (targetIndex < 0 || targetIndex >= GameManager.instance.players.Length) return;
        CPlayer target = GameManager.instance.players[targetIndex];
        // Host status depends only on the slot being index 0, while head-admin status needs a
        // non-null player with the headadmin flag. An empty slot 0 still gets the host sections.
        bool isHost = (targetIndex == 0);
        bool isHeadAdmin = (target != null && target.headadmin);
        bool canSeeRoomManagement = (isHost || isHeadAdmin);

        // Lines are sent one by one in this order, so the order of the calls is the order the
        // player reads them. ^ followed by a digit marks a colour change inside each line.
        SendPrivateSystemLine(targetIndex, "^4=== LISTA KOMEND === ^0(widzisz tylko Ty)");

        // ---------- OGÓLNE (wszyscy widzą) ----------
        SendPrivateSystemLine(targetIndex, "^4— OGÓLNE —");
        SendPrivateSystemLine(targetIndex, "  ^2!ready ^0/ ^2!r ^0- zgłoś gotowość do gry");
        SendPrivateSystemLine(targetIndex, "  ^2!ff ^0- głosowanie za zakończeniem meczu");
        SendPrivateSystemLine(targetIndex, "  ^2!votekick <nick|#id> ^0- głosowanie za wyrzuceniem gracza");
        SendPrivateSystemLine(targetIndex, "  ^2!tak ^0/ ^2!nie ^0- odpowiedź w głosowaniu");
        SendPrivateSystemLine(targetIndex, "  ^2!top ^0- TOP 10 bieżącej sesji pokoju");
        SendPrivateSystemLine(targetIndex, "  ^2!toph ^0- TOP 10 sesji + historia dzisiejszych meczów");
        // Room-management commands (afkcheck, cup, rnd) appear for either the host or a head
        // admin.
        if (canSeeRoomManagement) SendPrivateSystemLine(targetIndex, "  ^2!afkcheck ^0- sprawdzenie kto jest AFK");

        // ---------- TURNIEJ ----------
        SendPrivateSystemLine(targetIndex, "^4— TURNIEJ —");
        SendPrivateSystemLine(targetIndex, "  ^2!turniej ^0- status turnieju");
        if (canSeeRoomManagement)
        {
            SendPrivateSystemLine(targetIndex, "  ^2!cup 1v ^0/ ^2!cup 2v ^0/ ^2!cup 3v ^0- otwarcie zapisów");
            SendPrivateSystemLine(targetIndex, "  ^2!cup start ^0/ ^2!cup stop ^0- start lub reset drabinki");
        }
        // join/leave widzą wszyscy
        SendPrivateSystemLine(targetIndex, "  ^2!join ^0/ ^2!dolacz ^0- zapis do turnieju");
        SendPrivateSystemLine(targetIndex, "  ^2!leave ^0/ ^2!opusc ^0- wypis z turnieju");

        // ---------- RANDOMY ----------
        if (canSeeRoomManagement)
        {
            SendPrivateSystemLine(targetIndex, "^4— RANDOMY —");
            SendPrivateSystemLine(targetIndex, "  ^2!rnd ^0/ ^2!random ^0- status losowania składów");
            SendPrivateSystemLine(targetIndex, "  ^2!rnd 1v ^0/ ^2!rnd 2v ^0/ ^2!rnd 3v ^0- format + losowanie");
            SendPrivateSystemLine(targetIndex, "  ^2!rnd start ^0- losowanie w obecnym formacie");
            SendPrivateSystemLine(targetIndex, "  ^2!rnd stop ^0- zakończenie trybu RANDOMY");
        }

        // ---------- WARMUP (wszyscy widzą) ----------
        SendPrivateSystemLine(targetIndex, "^4— WARMUP —");
        SendPrivateSystemLine(targetIndex, "  ^2!pod ^0/ ^2!podaj ^0- podanie piłki w stronę headadmina i hosta");
        SendPrivateSystemLine(targetIndex, "  ^2!pod ha ^0/ ^2!pod host ^0- wybór celu (domyślnie obaj)");

        // ---------- PAUZA (wszyscy widzą) ----------
        SendPrivateSystemLine(targetIndex, "^4— PAUZA (TURNIEJ / RANDOMY) —");
        SendPrivateSystemLine(targetIndex, "  ^2!p ^0- głos TAK za pauzą (potrzeba 2 głosów, w 2v2/3v3 głosują wszyscy)");
        SendPrivateSystemLine(targetIndex, "  ^2!p nie ^0- głos NIE");

        // ---------- TYPER (wszyscy widzą) ----------
        SendPrivateSystemLine(targetIndex, "^4— TYPER —");
        SendPrivateSystemLine(targetIndex, "  ^2!bet <wynik> <nick MVP> ^0- zakład, np. ^2!bet 3-1 Kowalski");
        SendPrivateSystemLine(targetIndex, "  ^2!bet clear ^0- anulowanie swojego zakładu");
        SendPrivateSystemLine(targetIndex, "  ^2!bets ^0- tabela Typera");

        // ---------- HEADADMIN (widzi go tylko headadmin) ----------
        if (isHeadAdmin)
        {
            SendPrivateSystemLine(targetIndex, "^4— HEADADMIN —");
            SendPrivateSystemLine(targetIndex, "  ^2!ha ^0- pełna lista uprawnień headadmina");
        }

        // ---------- HOST (widzi go tylko host) ----------
        if (isHost)
        {
            SendPrivateSystemLine(targetIndex, "^4— HOST —");
            SendPrivateSystemLine(targetIndex, "  ^2!headadmin <nick> ^0- nadaj lub odbierz headadmina");
            SendPrivateSystemLine(targetIndex, "  ^2!headadmin ^0- lista headadminów");
        }

        SendPrivateSystemLine(targetIndex, "^0Skróty: ^2F7 ^0- okno Typer/Turniej, ^2R ^0- statystyki meczu, ^2C ^0- Twoja karta");
        SendPrivateSystemLine(targetIndex, "^2!k ^0- ta lista komend");
        SendPrivateSystemLine(targetIndex, "^4====================^0");
    }

}
