/*
 * Draws one player's full stat card with Unity IMGUI layout calls and handles the card's
 * navigation buttons. The selected player key and the career-or-room flag pick the data pool, and
 * helper methods compute play style, badges, head-to-head summaries and achievements from it. The
 * header, KPI boxes, style bars, rating chart, H2H strip and two detail columns go inside one
 * scroll view. A fixed button row below the scroll view writes the shared fields roomSubView,
 * roomSelectedPlayerKey, roomCompareKeyA and roomCardScroll, so later passes show another player,
 * the comparison view or the table.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class StatsManager : MonoBehaviour
{
    /// <summary>
    /// Builds the card from the pool chosen by roomCardFromCareer. Every Begin call is matched by
    /// an End in the same pass, and the only early return comes before the first Begin. Button
    /// clicks only change fields, so the next pass draws the new state while this pass keeps
    /// drawing the current player p.
    /// </summary>
    void DrawRoomPlayerCardView(float availHeight)
    {
        bool fromCareer = this.roomCardFromCareer;
        List<StatsManager.RoomPlayerStats> sourceList = fromCareer ? this.careerStatsList : this.roomStatsList;
        string selectedKey = this.roomSelectedPlayerKey;

        // When the selected key no longer resolves to a player, the view falls back to the table
        // (subview 4 for career, 0 for room), the same targets the back button uses. It returns
        // before any layout group is opened, so no group is left unbalanced.
        StatsManager.RoomPlayerStats p = FindPlayerInPool(selectedKey, fromCareer);
        if (p == null)
        {
            this.roomSubView = fromCareer ? 4 : 0;
            return;
        }

        // idx can be negative when the player is not in sourceList. The rank label then shows #1,
        // and the prev/next arithmetic below still lands on a valid index.
        int idx = FindPlayerIndexInList(p.key, sourceList);
        int total = sourceList != null ? sourceList.Count : 0;

        // Play style is computed once per pass and used twice: in the header tag and in the four
        // style bars.
        int atkPct; int pasPct; int defPct; int actPct; string styleLabel; string styleColor;
        ComputePlayStyle(p, out atkPct, out pasPct, out defPct, out actPct, out styleLabel, out styleColor);
        List<string> badges = GetPlayerBadges(p, sourceList);

        string topTandem; string topNemesis; string topRival;
        ComputeH2HSummary(p, fromCareer, out topTandem, out topNemesis, out topRival);

        // The scroll view is 34 pixels shorter than the space given. That leaves room for the
        // 4-pixel gap and the 25-pixel button row drawn after EndScrollView.
        this.roomCardScroll = GUILayout.BeginScrollView(this.roomCardScroll, false, true, GUILayout.Height(availHeight - 34));

        GUILayout.BeginHorizontal(rmCardBoxStyle, GUILayout.Height(54));

        if (p.flagTexture != null)
        {
            GUILayout.Label(new GUIContent(p.flagTexture), rmCellCenterStyle, GUILayout.Width(28), GUILayout.Height(36));
        }

        GUILayout.BeginVertical();
        // A country code shows as an uppercase bracketed tag, for example "pl" becomes "[PL]". A
        // null or empty code adds nothing.
        string flagTxt = string.IsNullOrEmpty(p.countryCode) ? "" : " <color=#94A3B8>[" + p.countryCode.ToUpper() + "]</color>";
        string sourceTag = fromCareer ? " <color=#FDE047>[KARIERA]</color>" : " <color=#38BDF8>[POKÓJ]</color>";
        GUILayout.Label(string.Format("<size=16><b>{0}</b></size>{1}{2}   <color={3}><b>[{4}]</b></color>",
            StaticVariables.ColorsToHTML(p.nick, false), flagTxt, sourceTag, styleColor, styleLabel),
            rmCellLeftStyle);

        // The rank is the 1-based position in sourceList, shown against the list size. For
        // example, idx 2 of 7 reads "#3/7".
        GUILayout.Label(string.Format("<color=#94A3B8>Pozycja:</color> <color=#FFD700><b>#{0}</b></color><color=#64748B>/{1}</color>   <color=#94A3B8>Liga:</color> <color=#38BDF8><b>{2} pkt</b></color>   <color=#94A3B8>Mecze:</color> <b>{3}</b>",
            idx >= 0 ? idx + 1 : 1, total, p.LeaguePoints, p.matches),
            rmCellLeftStyle);

        // The tournament line needs at least one tournament match. It also needs either career
        // mode or the local player's own card.
        bool hasGamePlayTourneys = p.tourneyMatches > 0 && (fromCareer || IsLocalPlayerKey(p.key));
        if (hasGamePlayTourneys)
        {
            // The finals fragment, including its trailing spacing, is dropped when the player has
            // reached no finals. The line then goes straight to semi-finals.
            string finalsTxt = p.tourneyFinals > 0
                ? string.Format("<color=#94A3B8>Finały:</color> <b>{0}</b><color=#64748B>/{1}</color> wygranych   ",
                    p.tourneyFinalsWon, p.tourneyFinals)
                : "";
            GUILayout.Label(string.Format(
                "<color=#FDE047><b>🏆 Turnieje:</b></color> <color=#94A3B8>Mecze:</color> <b>{0}</b>   <color=#94A3B8>Wygrane:</color> <b>{1}</b>   {2}<color=#94A3B8>Półfinały:</color> <b>{3}</b>",
                p.tourneyMatches, p.tourneyWins, finalsTxt, p.tourneySemis), rmCellLeftStyle);
        }
        GUILayout.EndVertical();

        GUILayout.FlexibleSpace();

        GUILayout.BeginVertical(GUILayout.Width(175));
        GUILayout.Label("<color=#9ED8FF><b>Forma (ost. 5)</b></color>", rmCellRightStyle);
        GUILayout.Label("<size=14>" + FormatFormHTML(p.recentForm) + "</size>", rmCellRightStyle);
        GUILayout.EndVertical();

        GUILayout.EndHorizontal();

        // BuildAchievements and AchCounts take no player argument. So the achievement strip is
        // drawn only under the same career-or-local-player condition as the tournament line.
        if (fromCareer || IsLocalPlayerKey(p.key))
        {
            var allAch = BuildAchievements();
            if (allAch != null && allAch.Count > 0)
            {
                int unlocked, totalAch;
                AchCounts(out unlocked, out totalAch);
                GUILayout.Space(3);
                GUILayout.BeginHorizontal(GUILayout.Height(22));
                GUILayout.Label(string.Format("<color=#FDE047><b>🏆 Osiągnięcia:</b></color> <color=#34D399><b>{0}</b></color><color=#64748B>/{1}</color>",
                    unlocked, totalAch), rmCellLeftStyle, GUILayout.Width(150), GUILayout.Height(20));
                int aShown = 0;
                // The list is walked from its end, and only the first three unlocked, non-null
                // entries are shown. For example, with unlocked entries at indexes 2, 5 and 9 of
                // ten, the boxes appear in the order 9, 5, 2.
                for (int i = allAch.Count - 1; i >= 0 && aShown < 3; i--)
                {
                    var a = allAch[i];
                    if (a == null || !a.unlocked) continue;
                    GUILayout.Box(string.Format("<color={0}><b>{1} {2}</b></color>", a.col, a.icon, a.FullName), rmBadgeStyle, GUILayout.Height(20));
                    aShown++;
                }
                // If the loop found nothing unlocked, a hint label takes the place of the boxes.
                // The strip's height stays the same either way.
                if (aShown == 0) GUILayout.Label("<color=#64748B><i>brak zdobytych — zagraj pierwszy mecz</i></color>", rmCellLeftStyle, GUILayout.Height(20));
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
            }
        }

        if (badges.Count > 0)
        {
            GUILayout.Space(4);
            GUILayout.BeginHorizontal();
            // At most five badges are drawn, in list order; any beyond the fifth are not shown.
            int maxBadgesToDraw = Mathf.Min(badges.Count, 5);
            for (int i = 0; i < maxBadgesToDraw; i++)
            {
                GUILayout.Box(badges[i], rmBadgeStyle, GUILayout.Height(22));
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
        }

        GUILayout.Space(6);

        float avgRating = p.AvgRating;
        // Rating colour bands: 8.0 and above is green, 6.0 up to below 8.0 is amber, and anything
        // lower is red. For example, 7.95 is amber.
        string ratingCol = avgRating >= 8.0f ? "#10B981" : (avgRating >= 6.0f ? "#FBBF24" : "#F43F5E");

        float wr = p.WinRate;
        // WinRate is on a 0–100 scale, as the "{1:0}%" format below shows. At 60 or more it is
        // green, 40 up to 60 is amber, and below 40 is red.
        string wrCol = wr >= 60f ? "#34D399" : (wr >= 40f ? "#FBBF24" : "#F87171");

        GUILayout.BeginHorizontal(GUILayout.Height(62));

        GUILayout.BeginVertical(rmKpiBoxStyle, GUILayout.Width(182), GUILayout.Height(60));
        GUILayout.Label("<color=#94A3B8>Średnia ocena</color>", rmCellCenterStyle);
        GUILayout.Label(string.Format("<size=18><color={0}><b>{1:0.00}</b></color></size>", ratingCol, avgRating), rmCellCenterStyle);
        GUILayout.Label(string.Format("<color=#94A3B8>Rekord: {0:0.00}</color>", p.bestMatchRating), rmSmallCenterStyle);
        GUILayout.EndVertical();

        GUILayout.Space(6);

        GUILayout.BeginVertical(rmKpiBoxStyle, GUILayout.Width(182), GUILayout.Height(60));
        GUILayout.Label("<color=#94A3B8>Winrate</color>", rmCellCenterStyle);
        GUILayout.Label(string.Format("<size=18><color={0}><b>{1:0}%</b></color></size>", wrCol, wr), rmCellCenterStyle);
        GUILayout.Label(string.Format("<color=#34D399>{0}W</color>-<color=#CBD5E1>{1}R</color>-<color=#F87171>{2}P</color>", p.wins, p.draws, p.losses), rmSmallCenterStyle);
        GUILayout.EndVertical();

        GUILayout.Space(6);

        GUILayout.BeginVertical(rmKpiBoxStyle, GUILayout.Width(182), GUILayout.Height(60));
        GUILayout.Label("<color=#94A3B8>Seria wygranych</color>", rmCellCenterStyle);
        // A streak of 3 or more is orange and a streak of 1–2 is green. A zero streak is grey.
        string streakCol = p.currentWinStreak >= 3 ? "#FB923C" : (p.currentWinStreak >= 1 ? "#34D399" : "#94A3B8");
        GUILayout.Label(string.Format("<size=18><color={0}><b>{1}</b></color></size>", streakCol, p.currentWinStreak), rmCellCenterStyle);
        GUILayout.Label(string.Format("<color=#94A3B8>Rekord serii: {0}</color>", p.bestWinStreak), rmSmallCenterStyle);
        GUILayout.EndVertical();

        GUILayout.Space(6);

        GUILayout.BeginVertical(rmKpiBoxStyle, GUILayout.Width(182), GUILayout.Height(60));
        GUILayout.Label("<color=#94A3B8>MVP / Kanadyjska</color>", rmCellCenterStyle);
        GUILayout.Label(string.Format("<size=18><color=#FFD700><b>{0} MVP</b></color></size>", p.mvps), rmCellCenterStyle);
        GUILayout.Label(string.Format("<color=#9ED8FF>G+A: <b>{0}</b> ({1:0.00}/m)</color>", p.GoalContributions, p.ContributionsPerMatch), rmSmallCenterStyle);
        GUILayout.EndVertical();

        GUILayout.EndHorizontal();

        GUILayout.Space(6);

        GUILayout.BeginHorizontal(GUILayout.Height(130));

        // Two 369-pixel boxes with 8 pixels between them form this row. The detail columns further
        // down use the same widths, so they line up.
        GUILayout.BeginVertical(rmCardBoxStyle, GUILayout.Width(369), GUILayout.Height(128));
        GUILayout.Label("<color=#9ED8FF><b>STYL GRY</b></color>" + "   " + string.Format("<color={0}><b>● {1}</b></color>", styleColor, styleLabel), rmCellLeftStyle);
        GUILayout.Space(4);

        DrawStyleMiniBar("Atak", atkPct, rmBarRightTex, "#FB7185");
        DrawStyleMiniBar("Rozegranie", pasPct, rmBarLeftTex, "#38BDF8");
        DrawStyleMiniBar("Obrona", defPct, rmBarWinTex, "#34D399");
        DrawStyleMiniBar("Aktywność", actPct, rmChartGoldTex, "#FBBF24");
        GUILayout.EndVertical();

        GUILayout.Space(8);

        GUILayout.BeginVertical(rmCardBoxStyle, GUILayout.Width(369), GUILayout.Height(128));
        GUILayout.Label("<color=#9ED8FF><b>WYKRES OCEN (OST. 10 MECZÓW)</b></color>", rmCellLeftStyle);
        GUILayout.Space(3);
        // The chart draws from recentRatings, which the section title describes as covering the
        // last ten matches.
        DrawRatingHistoryChart(p.recentRatings);
        GUILayout.EndVertical();

        GUILayout.EndHorizontal();

        GUILayout.Space(6);

        GUILayout.BeginVertical(rmCardBoxStyle, GUILayout.Height(64));
        GUILayout.Label("<color=#9ED8FF><b>SYNERGIA I RYWALE (H2H)</b></color>", rmCellLeftStyle);
        GUILayout.Space(2);
        GUILayout.BeginHorizontal();
        GUILayout.BeginVertical(GUILayout.Width(240));
        // The summary strings may hold line breaks. These are replaced with a dash so each summary
        // fits on one label line.
        GUILayout.Label("<color=#94A3B8>Najlepszy duet:</color> " + topTandem.Replace("\n", " — "), rmCellLeftStyle);
        GUILayout.EndVertical();
        GUILayout.BeginVertical(GUILayout.Width(240));
        GUILayout.Label("<color=#94A3B8>Nemesis:</color> " + topNemesis.Replace("\n", " — "), rmCellLeftStyle);
        GUILayout.EndVertical();
        GUILayout.BeginVertical(GUILayout.Width(240));
        GUILayout.Label("<color=#94A3B8>Ulubiony rywal:</color> " + topRival.Replace("\n", " — "), rmCellLeftStyle);
        GUILayout.EndVertical();
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();

        GUILayout.Space(6);

        GUILayout.BeginHorizontal();

        GUILayout.BeginVertical(rmCardBoxStyle, GUILayout.Width(369));
        GUILayout.Label("<color=#9ED8FF><b>OFENSYWA I REKORDY</b></color>", rmCellLeftStyle);
        GUILayout.Space(3);
        DrawRoomCardStatRow("Gole łącznie", string.Format("{0}  <color=#94A3B8>({1:0.00} / mecz)</color>", p.goals, p.GoalsPerMatch));
        DrawRoomCardStatRow("Asysty łącznie", string.Format("{0}  <color=#94A3B8>({1:0.00} / mecz)</color>", p.assists, p.AssistsPerMatch));
        DrawRoomCardStatRow("Punkty kanadyjskie (G+A)", p.GoalContributions.ToString());
        // The bracketed formula is fixed label text and is not computed here. The number comes
        // from LeaguePoints.
        DrawRoomCardStatRow("Punkty ligowe", string.Format("<color=#38BDF8>{0}</color>  <color=#94A3B8>(3W+1R+1MVP)</color>", p.LeaguePoints));
        // Counts above zero are highlighted, and zero is shown plainly. The own-goal row below
        // follows the same pattern, using red.
        DrawRoomCardStatRow("Hat-tricki (3+ goli)", p.hatTricks > 0 ? string.Format("<color=#FFD700>{0}</color>", p.hatTricks) : "0");
        DrawRoomCardStatRow("Rekord goli w 1 meczu", p.bestMatchGoals.ToString());
        DrawRoomCardStatRow("Samobóje", p.ownGoals > 0 ? string.Format("<color=#F87171>{0}</color>", p.ownGoals) : "0");
        // Average and best match points are rounded to whole numbers for display.
        DrawRoomCardStatRow("Śr. punkty rankingowe", string.Format("{0}  <color=#94A3B8>(rekord: {1})</color>", Mathf.RoundToInt(p.AvgPoints), Mathf.RoundToInt(p.bestMatchPoints)));
        GUILayout.EndVertical();

        GUILayout.Space(8);

        GUILayout.BeginVertical(rmCardBoxStyle, GUILayout.Width(369));
        GUILayout.Label("<color=#9ED8FF><b>TECHNIKA I AKTYWNOŚĆ</b></color>", rmCellLeftStyle);
        GUILayout.Space(3);
        // With no kicks recorded, the row shows "---" instead of a percentage and count pair.
        string accStr = p.kicks > 0 ? string.Format("{0:0.0}%  <color=#94A3B8>({1}/{2})</color>", p.KickAccuracy, p.accurateKicks, p.kicks) : "---";
        DrawRoomCardStatRow("Celność kopnięć", accStr);
        DrawRoomCardStatRow("Odbiory piłki", string.Format("{0}  <color=#94A3B8>({1:0.0} / mecz)</color>", p.ballSteals, p.StealsPerMatch));
        DrawRoomCardStatRow("Straty piłki", string.Format("{0}  <color=#94A3B8>({1:0.0} / mecz)</color>", p.ballLosses, p.LossesPerMatch));

        // The balance is steals minus losses, with a plus sign added only for positive values. For
        // example, 12 steals and 9 losses show a green "+3", 9 and 12 show a red "-3", and equal
        // counts show a neutral "0".
        int miCpt = p.ballSteals - p.ballLosses;
        string miCol = miCpt > 0 ? "#34D399" : (miCpt < 0 ? "#F87171" : "#CBD5E1");
        DrawRoomCardStatRow("Bilans odbiorów (Odb-Str)", string.Format("<color={0}>{1}{2}</color>", miCol, (miCpt > 0 ? "+" : ""), miCpt));
        DrawRoomCardStatRow("Przyjęcia piłki", p.ballReceptions.ToString());
        DrawRoomCardStatRow("Czas posiadania piłki", FormatTimeMMSS(p.possessionTime));
        DrawRoomCardStatRow("Przebyty dystans", string.Format("{0:0.00} km", p.DistanceKm));
        DrawRoomCardStatRow("Łączny czas gry", FormatTimeMMSS(p.playTime));
        GUILayout.EndVertical();

        GUILayout.EndHorizontal();

        GUILayout.EndScrollView();
        GUILayout.Space(4);

        GUILayout.BeginHorizontal(GUILayout.Height(25));

        // Returns to the same table view that the missing-player fallback chooses.
        if (GUILayout.Button("← Tabela", stBtnSecondary, GUILayout.Width(76), GUILayout.Height(24)))
        {
            this.roomSubView = fromCareer ? 4 : 0;
        }

        // Navigation and comparison appear only when there are at least two players to move
        // between or compare.
        if (total > 1)
        {
            GUILayout.Space(4);
            if (GUILayout.Button("‹ Poprzedni", stBtnSecondary, GUILayout.Width(92), GUILayout.Height(24)))
            {
                // Adding total before the modulo keeps the index non-negative and wraps around.
                // With total 5, idx 0 gives 4, the last player. With idx -1 (player not in list)
                // it gives 3, and the next button gives 0.
                int prevIdx = (idx - 1 + total) % total;
                this.roomSelectedPlayerKey = sourceList[prevIdx].key;
                // The scroll position is reset so the newly selected player's card opens at the
                // top.
                this.roomCardScroll = Vector2.zero;
            }
            GUILayout.Space(4);
            if (GUILayout.Button("Następny ›", stBtnSecondary, GUILayout.Width(92), GUILayout.Height(24)))
            {
                int nextIdx = (idx + 1) % total;
                this.roomSelectedPlayerKey = sourceList[nextIdx].key;
                this.roomCardScroll = Vector2.zero;
            }
            GUILayout.Space(4);
            if (GUILayout.Button("Porównaj 1v1", stBtnSecondary, GUILayout.Width(98), GUILayout.Height(24)))
            {
                // The current player becomes side A. EnsureCompareSelections is then called with
                // the same pool flag, before switching to subview 2.
                this.roomCompareKeyA = p.key;
                EnsureCompareSelections(fromCareer);
                this.roomSubView = 2;
            }
        }

        GUILayout.FlexibleSpace();

        if (GUILayout.Button("Kopiuj kartę (Discord)", stBtnPrimary, GUILayout.Width(154), GUILayout.Height(24)))
        {
            // The clipboard text is built from the same player and pool flag as the card on
            // screen.
            string outTxt = BuildRoomPlayerDiscordText(p, fromCareer);
            CopyToClipboardWithToast(outTxt, "✓ Skopiowano kartę gracza (Discord)!");
        }

        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Draws one label–value row, with the label on the left and the value pushed to the right by
    /// flexible space. The value can carry its own colour tags because it is wrapped in bold.
    /// </summary>
    void DrawRoomCardStatRow(string label, string value)
    {
        GUILayout.BeginHorizontal(GUILayout.Height(22));
        GUILayout.Label("<color=#CBD5E1>" + label + "</color>", rmCellLeftStyle);
        GUILayout.FlexibleSpace();
        GUILayout.Label("<b>" + value + "</b>", rmCellRightStyle);
        GUILayout.EndHorizontal();
    }
}
