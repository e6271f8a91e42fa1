/*
 * Draws the statistics table for either the current room session or the all-time career list,
 * chosen by isCareer, inside an IMGUI layout pass. Rows are first filtered by the search text and
 * the present-only toggle. Then a controls bar, a column header and a scrolling list of rows are
 * drawn, followed by a legend. The filter runs before the controls are drawn, so a change made in
 * the search box or toggle shows up on the next GUI pass. Clicking a nickname records the selected
 * player and switches roomSubView to the player card. In career mode, two-click buttons clear
 * achievements and career data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class StatsManager : MonoBehaviour
{
    // =========================================================================
    // ROOM STATS TABLE / ROOM PLAYER CARD / CAREER STATS
    // =========================================================================

    private void DrawRoomTableView(bool isCareer, float availHeight)
    {
        // When career data failed to load, a warning line is drawn above the table and its 24
        // pixels are taken from availHeight so the table height below still fits.
        if (isCareer && careerTamperDetected)
        {
            GUILayout.Label("<color=#F87171><b>⚠ Wykryto ręczną modyfikację lub uszkodzenie pliku CareerStats.dat — wczytanie zablokowane!</b></color>", rmCellCenterStyle, GUILayout.Height(22));
            availHeight -= 24;
        }

        // Both lists share roomStatsScroll, the search text and the present-only toggle, so
        // switching between room and career keeps those settings.
        List<RoomPlayerStats> activeList = isCareer ? careerStatsList : roomStatsList;
        int activeMatches = isCareer ? careerMatchesPlayed : roomMatchesPlayed;
        int totalCount = activeList != null ? activeList.Count : 0;

        // The filter is trimmed and lowercased once, so "  Ab " matches any nickname containing
        // "ab" with an ordinal comparison.
        string filterLower = (roomSearchFilter ?? string.Empty).Trim().ToLowerInvariant();
        List<RoomPlayerStats> filtered = new List<RoomPlayerStats>();
        if (activeList != null)
        {
            for (int i = 0; i < activeList.Count; i++)
            {
                RoomPlayerStats s = activeList[i];
                // The present-only toggle is checked before the text match, so absent players are
                // skipped even when their name matches.
                if (roomOnlyPresent && !IsPlayerCurrentlyInRoom(s.key)) continue;
                // The match is made against ColorsToHTML(nick, true), while the row shows
                // ColorsToHTML(nick, false), so the searched text and the displayed text can
                // differ.
                if (!string.IsNullOrEmpty(filterLower) &&
                    StaticVariables.ColorsToHTML(s.nick, true).ToLowerInvariant().IndexOf(filterLower, StringComparison.Ordinal) < 0) continue;
                filtered.Add(s);
            }
        }

        // Info & Sort Controls Bar
        GUILayout.BeginHorizontal(GUILayout.Height(24));
        string sourceName = isCareer ? "<color=#FDE047><b>KARIERA (All-Time)</b></color>" : "<color=#9ED8FF><b>SESJA POKOJU</b></color>";
        // Shows a plain total when nothing is hidden, or shown/total when filtered, e.g. 3 of 10
        // rows gives "3/10".
        string countText = filtered.Count == totalCount ? totalCount.ToString() : filtered.Count + "/" + totalCount;
        GUILayout.Label(string.Format("{0}   <color=#94A3B8>Mecze:</color> <b>{1}</b>   <color=#94A3B8>Graczy:</color> <b>{2}</b>", sourceName, activeMatches, countText), rmCellLeftStyle, GUILayout.Height(22));

        GUILayout.FlexibleSpace();

        GUILayout.Label("<color=#94A3B8>Szukaj:</color>", rmCellRightStyle, GUILayout.Width(48), GUILayout.Height(22));
        // The search box accepts at most 24 characters, and null is turned into an empty string
        // before drawing.
        bool showClearButton = !string.IsNullOrEmpty(roomSearchFilter);
        roomSearchFilter = GUILayout.TextField(roomSearchFilter ?? string.Empty, 24, GUILayout.Width(124), GUILayout.Height(21));
        // The clear button appears only while there is search text, so the bar is narrower when
        // the filter is empty.
        if (showClearButton && GUILayout.Button("×", stBtnSecondary, GUILayout.Width(22), GUILayout.Height(21))) roomSearchFilter = string.Empty;
        GUILayout.Space(6);
        GUIStyle onlyStyle = roomOnlyPresent ? stBtnPrimary : stBtnSecondary;
        if (GUILayout.Button(roomOnlyPresent ? "Tylko obecni: TAK" : "Tylko obecni: NIE", onlyStyle, GUILayout.Width(134), GUILayout.Height(22))) roomOnlyPresent = !roomOnlyPresent;

        if (isCareer)
        {
            GUILayout.FlexibleSpace();
            // Two-step confirmation: the first click stores a deadline 4 seconds after now. A
            // second click before Time.realtimeSinceStartup passes that deadline runs the reset.
            // Otherwise the button falls back to its first label.
            bool askAgainAch = Time.realtimeSinceStartup < achResetConfirmUntil;
            if (GUILayout.Button(askAgainAch ? "Potwierdź!" : "Wyczyść Osiągnięcia", askAgainAch ? stBtnPrimary : stBtnSecondary, GUILayout.Width(askAgainAch ? 106 : 152), GUILayout.Height(22)))
            {
                if (askAgainAch) { ResetAchievements(); ShowStatsToast("✓ Skasowano Osiągnięcia — tylko to okno je kasuje", 2.8f); }
                else { achResetConfirmUntil = Time.realtimeSinceStartup + 4f; ShowStatsToast("Kliknij ponownie w ciągu 4s, aby SKASOWAĆ Osiągnięcia (nieodwracalne)!", 3.5f); }
            }
            GUILayout.Space(6);
            // The career reset uses its own deadline, separate from the achievements one, so
            // arming one button never confirms the other.
            bool askAgain = Time.realtimeSinceStartup < careerResetConfirmUntil;
            if (GUILayout.Button(askAgain ? "Potwierdź reset!" : "Wyczyść Karierę", askAgain ? stBtnPrimary : stBtnSecondary, GUILayout.Width(askAgain ? 132 : 118), GUILayout.Height(22)))
            {
                if (askAgain) { ResetCareerStats(); ShowStatsToast("✓ Wyczyszczono całą Karierę (All-Time)", 2.5f); }
                else { careerResetConfirmUntil = Time.realtimeSinceStartup + 4.0f; ShowStatsToast("Kliknij ponownie w ciągu 4s, aby wyczyścić Karierę!", 3.5f); }
            }
        }
        GUILayout.EndHorizontal();
        GUILayout.Space(3);

        // Header
        GUILayout.BeginHorizontal(rmHdrBoxStyle, GUILayout.Height(28));
            GUILayout.Label("#", rmHdrBtnStyle, GUILayout.Width(26), GUILayout.Height(26));
            GUILayout.Label("Gracz", rmHdrBtnStyle, GUILayout.Width(184), GUILayout.Height(26));
            // Each sortable header passes a column index. The indices do not follow the visual
            // order (W-R-P is 5, Liga is 7), so each one must stay paired with its label.
            DrawSortHeaderButton("M", 0, 36);
            DrawSortHeaderButton("W-R-P", 5, 64);
            DrawSortHeaderButton("Liga", 7, 50);
            DrawSortHeaderButton("MVP", 1, 46);
            DrawSortHeaderButton("Gole", 2, 46);
            DrawSortHeaderButton("Asyst", 3, 54);
            DrawSortHeaderButton("Ocena", 4, 60);
            DrawSortHeaderButton("Śr.pkt", 6, 56);
            GUILayout.Label("Forma", rmHdrBtnStyle, GUILayout.Width(76), GUILayout.Height(26));
            GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        // With nothing to show, this returns before BeginScrollView, so no scroll view is left
        // open and the legend is not drawn. The message tells an empty source apart from an
        // over-strict filter.
        if (filtered.Count == 0)
        {
            GUILayout.FlexibleSpace();
            GUILayout.Label(totalCount == 0
                ? (isCareer ? "<color=#94A3B8>Brak zapisanych danych w Karierze.\nStatystyki zapiszą się na dysku automatycznie po zakończeniu meczu.</color>"
                            : "<color=#94A3B8>Brak zapisanych meczy w tym pokoju.\nStatystyki dopiszą się automatycznie po zakończeniu meczu.</color>")
                : "<color=#94A3B8>Brak graczy spełniających aktualny filtr (szukaj / tylko obecni).</color>", rmCellCenterStyle);
            GUILayout.FlexibleSpace();
            return;
        }

        // The 78 pixels are reserved for the controls bar, header and legend. A floor of 100 keeps
        // the table usable, e.g. availHeight 150 gives 72, which is raised to 100.
        float tableHeight = availHeight - 78;
        if (tableHeight < 100) tableHeight = 100;

        roomStatsScroll = GUILayout.BeginScrollView(roomStatsScroll, false, true, GUILayout.Height(tableHeight));

        for (int i = 0; i < filtered.Count; i++)
        {
            RoomPlayerStats s = filtered[i];

            // Rows alternate style by position in the filtered list, so index 0 uses
            // rmRowOddStyle.
            GUILayout.BeginHorizontal(i % 2 == 0 ? rmRowOddStyle : rmRowEvenStyle, GUILayout.Height(28));

            // 1. Rank #
            string rankTxt = (i + 1).ToString();
            // The rank is the row's position after filtering, not a stored value, and the first
            // three get medal colours.
            if (i == 0) rankTxt = "<color=#FFD700><b>1</b></color>";
            else if (i == 1) rankTxt = "<color=#E2E8F0><b>2</b></color>";
            else if (i == 2) rankTxt = "<color=#F59E0B><b>3</b></color>";
            GUILayout.Label(rankTxt, rmCellCenterStyle, GUILayout.Width(26), GUILayout.Height(24));

            // 2. Flag Texture
            if (s.flagTexture != null)
                GUILayout.Label(new GUIContent(s.flagTexture), rmCellCenterStyle, GUILayout.Width(20), GUILayout.Height(24));
            else
                GUILayout.Space(20);

            // 3. Nickname (clickable button → open Player Profile Card) + aktywna seria zwycięstw
            string nickHtml = (IsPlayerCurrentlyInRoom(s.key) ? "<color=#34D399>●</color> " : string.Empty) + StaticVariables.ColorsToHTML(s.nick, false);
            // A win-streak badge is added only for streaks of 3 or more, e.g. "[x4]".
            if (s.currentWinStreak >= 3) nickHtml += string.Format(" <color=#FB923C><b>[x{0}]</b></color>", s.currentWinStreak);
            if (GUILayout.Button(nickHtml, rmNickBtnStyle, GUILayout.Width(164), GUILayout.Height(24)))
            {
                // These fields together tell the card view which player to show and from which
                // list. The card scroll is reset so a new card opens at the top, and roomSubView 1
                // switches to the card.
                roomCardFromCareer = isCareer;
                roomSelectedPlayerKey = s.key;
                roomCardScroll = Vector2.zero;
                roomSubView = 1;
            }

            // 4. Matches
            GUILayout.Label(s.matches.ToString(), rmCellCenterStyle, GUILayout.Width(36), GUILayout.Height(24));

            // 5. W-R-P
            GUILayout.Label(string.Format("<color=#34D399>{0}</color>-<color=#CBD5E1>{1}</color>-<color=#F87171>{2}</color>",
                s.wins, s.draws, s.losses), rmCellCenterStyle, GUILayout.Width(64), GUILayout.Height(24));

            // 6. Liga (League Points)
            GUILayout.Label(string.Format("<color=#38BDF8><b>{0}</b></color>", s.LeaguePoints), rmCellCenterStyle, GUILayout.Width(50), GUILayout.Height(24));

            // 7. MVP/POTM
            GUILayout.Label(s.mvps > 0 ? "<color=#FFD700><b>" + s.mvps + "</b></color>" : "<color=#64748B>0</color>", rmCellCenterStyle, GUILayout.Width(46), GUILayout.Height(24));

            // 8. Gole
            GUILayout.Label(s.goals.ToString(), rmCellCenterStyle, GUILayout.Width(46), GUILayout.Height(24));

            // 9. Asysty
            GUILayout.Label(s.assists.ToString(), rmCellCenterStyle, GUILayout.Width(54), GUILayout.Height(24));

            // 10. Śr.Ocena (color coded)
            float rating = s.AvgRating;
            // Rating colour thresholds: 8 and above is green, 6 up to below 8 is amber, and
            // anything lower is red, so 7.5 shows amber with two decimals.
            string rtColor = rating >= 8 ? "#10B981" : (rating >= 6 ? "#FBBF24" : "#F43F5E");
            GUILayout.Label(string.Format("<color={0}><b>{1:0.00}</b></color>", rtColor, rating), rmCellCenterStyle, GUILayout.Width(60), GUILayout.Height(24));

            // 11. Śr.Punktów
            GUILayout.Label(Mathf.RoundToInt(s.AvgPoints).ToString(), rmCellCenterStyle, GUILayout.Width(56), GUILayout.Height(24));

            // 12. Forma
            GUILayout.Label(FormatFormHTML(s.recentForm), rmCellCenterStyle, GUILayout.Width(76), GUILayout.Height(24));

            // Trailing flexible space keeps the fixed-width cells left-aligned so they stay under
            // the header columns.
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
        }

        GUILayout.EndScrollView();
        GUILayout.Space(2);
        // The legend sits below the scroll view and explains the league scoring, the presence dot
        // and the clickable nicknames.
        GUILayout.Label("<color=#94A3B8>Liga = +3 Win, +1 Remis, +1 MVP  |  <color=#34D399>●</color> obecny w pokoju  |  Kliknij nick = Karta gracza (styl, odznaki, wykres, H2H).</color>", rmSmallCenterStyle, GUILayout.Height(18));
    }
}
