/*
 * Draws a head-to-head comparison of two players and builds team splits from player strength for
 * the host. DrawRoomCompareView picks a stats pool and resolves both selected players. It calls
 * DrawCompareBarRow once per category, passing scoreA and scoreB by reference so the footer can
 * show the category tally. For balancing, CollectBalanceCandidates gathers present players with a
 * power value, sorted strongest first. SolveOptimalBalance splits that sorted list into red and
 * blue, and the two lists then feed ApplyAutoBalance, SendBalanceToChat or
 * BuildBalanceDiscordText.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

public partial class StatsManager : MonoBehaviour
{
    /// <summary>
    /// Runs on every IMGUI pass. Buttons only change the selection keys or the pool flag, so their
    /// effect shows on the next pass; this pass finishes with the players it already resolved.
    /// </summary>
    private void DrawRoomCompareView(float availHeight)
    {
        bool usingCareer = this.roomCardFromCareer;

        int roomLen = (this.roomStatsList != null) ? this.roomStatsList.Count : 0;
        int careerLen = (this.careerStatsList != null) ? this.careerStatsList.Count : 0;

        // Falls back to career data when the room has fewer than two players but the career pool
        // has enough. The choice is stored in the field, so later passes also start from career.
        if (!usingCareer && roomLen < 2 && careerLen >= 2)
        {
            usingCareer = true;
            this.roomCardFromCareer = true;
        }

        EnsureCompareSelections(usingCareer);
        RoomPlayerStats a = FindPlayerInPool(this.roomCompareKeyA, usingCareer);
        RoomPlayerStats b = FindPlayerInPool(this.roomCompareKeyB, usingCareer);

        // If either key fails to resolve, the view shows a notice and returns, so no rows, score
        // or copy button are drawn.
        if (a == null || b == null)
        {
            GUILayout.FlexibleSpace();
            GUILayout.Label("<color=#94A3B8>Potrzeba minimum 2 graczy w pokoju lub karierze, aby uruchomić porównanie 1v1.</color>", rmCellCenterStyle);
            GUILayout.FlexibleSpace();
            return;
        }

        GUILayout.BeginHorizontal(rmCardBoxStyle, GUILayout.Height(46f));
        if (GUILayout.Button("‹", stBtnSecondary, GUILayout.Width(26f), GUILayout.Height(28f))) CycleComparePlayer(true, -1, usingCareer);
        if (a.flagTexture != null) GUILayout.Label(new GUIContent(a.flagTexture), rmCellCenterStyle, GUILayout.Width(20f), GUILayout.Height(28f));
        GUILayout.Label($"<color=#38BDF8><b>{StaticVariables.ColorsToHTML(a.nick, false)}</b></color>", rmCellCenterStyle, GUILayout.Width(196f), GUILayout.Height(28f));
        if (GUILayout.Button("›", stBtnSecondary, GUILayout.Width(26f), GUILayout.Height(28f))) CycleComparePlayer(true, 1, usingCareer);

        GUILayout.FlexibleSpace();
        // Swapping the keys swaps the sides from the next pass on; a and b drawn below in this
        // pass stay as they were.
        if (GUILayout.Button("VS ⇄", stBtnPrimary, GUILayout.Width(58f), GUILayout.Height(28f)))
        {
            string temp = this.roomCompareKeyA;
            this.roomCompareKeyA = this.roomCompareKeyB;
            this.roomCompareKeyB = temp;
        }

        // The pool toggle appears only when both pools can supply a pair. After the flag flips,
        // selections are rechecked against the new pool, while the local usingCareer keeps the old
        // pool for the rest of this pass.
        if (roomLen >= 2 && careerLen >= 2)
        {
            GUILayout.Space(4f);
            if (GUILayout.Button(usingCareer ? "Kariera" : "Pokój", stBtnSecondary, GUILayout.Width(64f), GUILayout.Height(28f)))
            {
                this.roomCardFromCareer = !this.roomCardFromCareer;
                EnsureCompareSelections(this.roomCardFromCareer);
            }
        }
        GUILayout.FlexibleSpace();

        if (GUILayout.Button("‹", stBtnSecondary, GUILayout.Width(26f), GUILayout.Height(28f))) CycleComparePlayer(false, -1, usingCareer);
        if (b.flagTexture != null) GUILayout.Label(new GUIContent(b.flagTexture), rmCellCenterStyle, GUILayout.Width(20f), GUILayout.Height(28f));
        GUILayout.Label($"<color=#FB7185><b>{StaticVariables.ColorsToHTML(b.nick, false)}</b></color>", rmCellCenterStyle, GUILayout.Width(196f), GUILayout.Height(28f));
        if (GUILayout.Button("›", stBtnSecondary, GUILayout.Width(26f), GUILayout.Height(28f))) CycleComparePlayer(false, 1, usingCareer);
        GUILayout.EndHorizontal();
        GUILayout.Space(6f);

        // Each row adds at most one point to one side and ties add nothing, so with 13 scored
        // categories scoreA + scoreB is at most 13.
        int scoreA = 0;
        int scoreB = 0;

        // The scroll area gets the available height minus a fixed amount kept for the header row
        // and footer drawn outside it.
        roomCompareScroll = GUILayout.BeginScrollView(roomCompareScroll, false, true, GUILayout.Height(availHeight - 92f));

        DrawCompareBarRow("Średnia ocena", a.AvgRating, b.AvgRating, $"{a.AvgRating:0.00}", $"{b.AvgRating:0.00}", true, 0, ref scoreA, ref scoreB);
        DrawCompareBarRow("Punkty ligowe", a.LeaguePoints, b.LeaguePoints, a.LeaguePoints.ToString(), b.LeaguePoints.ToString(), true, 1, ref scoreA, ref scoreB);
        DrawCompareBarRow("Winrate", a.WinRate, b.WinRate, string.Format("{0:0}%", a.WinRate), string.Format("{0:0}%", b.WinRate), true, 2, ref scoreA, ref scoreB);
        DrawCompareBarRow("MVP", a.mvps, b.mvps, a.mvps.ToString(), b.mvps.ToString(), true, 3, ref scoreA, ref scoreB);
        DrawCompareBarRow("Gole", a.goals, b.goals, a.goals.ToString(), b.goals.ToString(), true, 4, ref scoreA, ref scoreB);
        DrawCompareBarRow("Asysty", a.assists, b.assists, a.assists.ToString(), b.assists.ToString(), true, 5, ref scoreA, ref scoreB);
        DrawCompareBarRow("G+A / mecz", a.ContributionsPerMatch, b.ContributionsPerMatch, $"{a.ContributionsPerMatch:0.00}", $"{b.ContributionsPerMatch:0.00}", true, 6, ref scoreA, ref scoreB);
        // With zero kicks the text reads "---", but the bar and the point still use KickAccuracy
        // as given.
        DrawCompareBarRow("Celność kopnięć", a.KickAccuracy, b.KickAccuracy, a.kicks > 0 ? $"{a.KickAccuracy:0.0}%" : "---", b.kicks > 0 ? $"{b.KickAccuracy:0.0}%" : "---", true, 7, ref scoreA, ref scoreB);
        DrawCompareBarRow("Odbiory piłki", a.ballSteals, b.ballSteals, a.ballSteals.ToString(), b.ballSteals.ToString(), true, 8, ref scoreA, ref scoreB);
        // Only this row passes false, so the player with fewer losses wins the point.
        DrawCompareBarRow("Straty (mniej = lepiej)", a.ballLosses, b.ballLosses, a.ballLosses.ToString(), b.ballLosses.ToString(), false, 9, ref scoreA, ref scoreB);
        DrawCompareBarRow("Śr. pkt rank.", a.AvgPoints, b.AvgPoints, Mathf.RoundToInt(a.AvgPoints).ToString(), Mathf.RoundToInt(b.AvgPoints).ToString(), true, 10, ref scoreA, ref scoreB);
        DrawCompareBarRow("Dystans (km)", a.DistanceKm, b.DistanceKm, string.Format("{0:0.00}", a.DistanceKm), string.Format("{0:0.00}", b.DistanceKm), true, 11, ref scoreA, ref scoreB);
        DrawCompareBarRow("Najlepsza seria W", a.bestWinStreak, b.bestWinStreak, a.bestWinStreak.ToString(), b.bestWinStreak.ToString(), true, 12, ref scoreA, ref scoreB);

        // The form row is not scored. It uses the even style, continuing the alternation after row
        // index 12.
        GUILayout.BeginHorizontal(rmRowEvenStyle, GUILayout.Height(28f));
        GUILayout.FlexibleSpace();
        GUILayout.Label(FormatFormHTML(a.recentForm), rmCellRightStyle, GUILayout.Width(250f), GUILayout.Height(24f));
        GUILayout.Label("<color=#9ED8FF><b>Forma (ost. 5)</b></color>", rmCellCenterStyle, GUILayout.Width(168f), GUILayout.Height(24f));
        GUILayout.Label(FormatFormHTML(b.recentForm), rmCellLeftStyle, GUILayout.Width(250f), GUILayout.Height(24f));
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.EndScrollView();
        GUILayout.Space(6f);

        GUILayout.BeginHorizontal(GUILayout.Height(28f));
        GUILayout.Label($"<color=#9ED8FF><b>Wynik kategorii:</b></color>  <color=#38BDF8><b>{StaticVariables.ColorsToHTML(a.nick, true)}</b></color>  <color=#FFD700><b>{scoreA} : {scoreB}</b></color>  <color=#FB7185><b>{StaticVariables.ColorsToHTML(b.nick, true)}</b></color>", rmCellLeftStyle, GUILayout.Height(26f));
        GUILayout.FlexibleSpace();
        // The copied text is built from the same a and b shown on screen.
        if (GUILayout.Button("Kopiuj 1v1 (Discord)", stBtnPrimary, GUILayout.Width(164f), GUILayout.Height(26f))) CopyToClipboardWithToast(BuildRoomCompareDiscordText(a, b), "✓ Skopiowano porównanie 1v1 (Discord)!");
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Draws one category row in this order: value text, a bar growing toward the centre label, the
    /// label, a mirrored bar, and the second value. It also awards the category point through the
    /// ref counters.
    /// </summary>
    private void DrawCompareBarRow(string label, float valA, float valB, string textA, string textB, bool higherIsBetter, int rowIndex, ref int scoreA, ref int scoreB)
    {
        bool winA = false;
        bool winB = false;

        // Values within 0.001 count as equal, so neither side wins. For example, 2.3456 and 2.3460
        // tie and give no point.
        if (Mathf.Abs(valA - valB) > 0.001f)
        {
            if (higherIsBetter)
            {
                winA = valA > valB;
                winB = valB > valA;
            }
            else
            {
                winA = valA < valB;
                winB = valB < valA;
            }
        }

        // At most one side scores, because winA and winB exclude each other once the values
        // differ.
        if (winA) scoreA++; else if (winB) scoreB++;

        // Bars are scaled to the larger absolute value: 10 versus 4 gives barA 1 and barB 0.4,
        // which is 170 and 68 pixels. When both values are near zero, no fill is drawn. In the
        // losses row the winner therefore has the shorter bar, marked by the win texture.
        float maxAbs = Mathf.Max(Mathf.Abs(valA), Mathf.Abs(valB));
        float barA = maxAbs > 0.0001f ? Mathf.Clamp01(Mathf.Abs(valA) / maxAbs) : 0f;
        float barB = maxAbs > 0.0001f ? Mathf.Clamp01(Mathf.Abs(valB) / maxAbs) : 0f;
        // Even indices take the odd style, and the form row afterwards takes the even style.
        GUIStyle rowStyle = (rowIndex % 2 == 0) ? rmRowOddStyle : rmRowEvenStyle;

        GUILayout.BeginHorizontal(rowStyle, GUILayout.Height(28f));
        GUILayout.FlexibleSpace();

        string colorA = winA ? "#34D399" : "#CBD5E1";
        string colorB = winB ? "#34D399" : "#CBD5E1";

        GUILayout.Label($"<color={colorA}>{(winA ? $"<b>{textA}</b>" : textA)}</color>", rmCellRightStyle, GUILayout.Width(76f), GUILayout.Height(24f));
        GUILayout.Space(6f);

        // The rect is 24 high and the 12-high bar is offset by 6, so the bar sits vertically
        // centred.
        Rect rectA = GUILayoutUtility.GetRect(170f, 14f, GUILayout.Width(170f), GUILayout.Height(24f));
        Rect barRectA = new Rect(rectA.x, rectA.y + 6f, rectA.width, 12f);
        GUI.DrawTexture(barRectA, rmBarBgTex);
        if (barA > 0f)
        {
            // A minimum of 4 pixels keeps a small non-zero value visible. The fill is anchored to
            // the right edge, so A's bar grows toward the centre label.
            float wA = Mathf.Max(4f, barRectA.width * barA);
            GUI.DrawTexture(new Rect(barRectA.xMax - wA, barRectA.y, wA, barRectA.height), winA ? rmBarWinTex : rmBarLeftTex);
        }

        GUILayout.Label($"<color=#E2E8F0>{label}</color>", rmCellCenterStyle, GUILayout.Width(168f), GUILayout.Height(24f));

        Rect rectB = GUILayoutUtility.GetRect(170f, 14f, GUILayout.Width(170f), GUILayout.Height(24f));
        Rect barRectB = new Rect(rectB.x, rectB.y + 6f, rectB.width, 12f);
        GUI.DrawTexture(barRectB, rmBarBgTex);
        if (barB > 0f)
        {
            float wB = Mathf.Max(4f, barRectB.width * barB);
            // B's fill starts at the left edge, mirroring A's bar.
            GUI.DrawTexture(new Rect(barRectB.x, barRectB.y, wB, barRectB.height), winB ? rmBarWinTex : rmBarRightTex);
        }

        GUILayout.Space(6f);
        GUILayout.Label($"<color={colorB}>{(winB ? $"<b>{textB}</b>" : textB)}</color>", rmCellLeftStyle, GUILayout.Width(76f), GUILayout.Height(24f));

        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Builds one entry per existing player, and includes players on neither Red nor Blue only when
    /// includeSpec is set. Returns an empty list when the game manager or its player array is
    /// missing.
    /// </summary>
    private List<BalanceEntry> CollectBalanceCandidates(bool includeSpec)
    {
        List<BalanceEntry> outEntries = new List<BalanceEntry>();
        if (GameManager.instance == null || GameManager.instance.players == null) return outEntries;

        for (int i = 0; i < GameManager.instance.players.Length; i++)
        {
            CPlayer p = GameManager.instance.players[i];
            if (p == null || !p.exist) continue;
            if (!includeSpec && p.team != Team.Red && p.team != Team.Blue) continue;

            BalanceEntry e = new BalanceEntry();
            e.playerIndex = i;
            // A null nick gets a one-based placeholder, so index 0 becomes "Gracz 1". The
            // normalized key is used to look up both pools.
            e.nick = p.nick ?? $"Gracz {i + 1}";
            e.key = NormalizeNickKey(e.nick);
            e.currentTeam = p.team;

            RoomPlayerStats roomStats = FindPlayerInPool(e.key, false);
            RoomPlayerStats careerStats = FindPlayerInPool(e.key, true);

            // Room stats are used over career stats when they have at least one match. A player
            // with neither gets a fixed power of 6.0 and the label "Nowy". Other labels record the
            // source and match count, e.g. "Pokój (12M)".
            if (roomStats != null && roomStats.matches > 0)
            {
                e.power = roomStats.PowerScore;
                e.sourceLabel = $"Pokój ({roomStats.matches}M)";
            }
            else if (careerStats != null && careerStats.matches > 0)
            {
                e.power = careerStats.PowerScore;
                e.sourceLabel = $"Kariera ({careerStats.matches}M)";
            }
            else
            {
                e.power = 6.0f;
                e.sourceLabel = "Nowy";
            }

            outEntries.Add(e);
        }

        // Sorts by power descending and breaks ties by key, ignoring case, so the same players
        // always come out in the same order. Both solvers and the search's tie-breaking depend on
        // this order.
        outEntries.Sort(delegate(BalanceEntry x, BalanceEntry y)
        {
            int cmp = y.power.CompareTo(x.power);
            if (cmp == 0) cmp = string.Compare(x.key, y.key, StringComparison.OrdinalIgnoreCase);
            return cmp;
        });

        return outEntries;
    }

    /// <summary>
    /// Enumerates every way to put exactly targetRed players in red, trying the include branch
    /// first. It carries the red power sum and a mask where bit i means players[i] is red. Because
    /// blue's sum is totalSum minus chosenSum, |total - 2*chosen| equals |red - blue|. Example:
    /// powers 8, 7, 5, 4 with targetRed 2 give a total of 24, and choosing 8 and 4 gives |24 - 24|
    /// = 0.
    /// </summary>
    private void BalanceSearchDfs(List<BalanceEntry> players, int idx, int targetRed, int chosenCount, float chosenSum, float totalSum, int curMask, ref float bestDiff, ref int bestMask)
    {
        int n = players.Count;
        if (chosenCount == targetRed)
        {
            // The strict less-than keeps the first mask found on ties. Since the include branch
            // runs first, earlier players in sorted order end up red.
            float d = Mathf.Abs(totalSum - 2.0f * chosenSum);
            if (d < bestDiff)
            {
                bestDiff = d;
                bestMask = curMask;
            }
            return;
        }

        int remainSlots = targetRed - chosenCount;
        // Stops a branch when too few players remain to fill red's slots.
        if ((n - idx) < remainSlots) return;

        BalanceSearchDfs(players, idx + 1, targetRed, chosenCount + 1, chosenSum + players[idx].power, totalSum, curMask | (1 << idx), ref bestDiff, ref bestMask);
        BalanceSearchDfs(players, idx + 1, targetRed, chosenCount, chosenSum, totalSum, curMask, ref bestDiff, ref bestMask);
    }

    private void SolveOptimalBalance(List<BalanceEntry> players, out List<BalanceEntry> redTeam, out List<BalanceEntry> blueTeam)
    {
        redTeam = new List<BalanceEntry>();
        blueTeam = new List<BalanceEntry>();
        if (players == null || players.Count == 0) return;

        int n = players.Count;
        // Red takes the extra player on odd counts: 7 players gives 4 red and 3 blue.
        int targetRed = (n + 1) / 2;
        int targetBlue = n - targetRed;

        // Up to 14 players are searched exhaustively: at 14 that means 3432 splits of 7, and every
        // index fits in the int mask.
        if (n <= 14)
        {
            float totalSum = 0f;
            for (int i = 0; i < n; i++) totalSum += players[i].power;
            // bestDiff starts above any reachable difference, so the first complete split always
            // replaces it.
            float bestDiff = 999999f;
            int bestMask = 0;
            BalanceSearchDfs(players, 0, targetRed, 0, 0f, totalSum, 0, ref bestDiff, ref bestMask);

            for (int i = 0; i < n; i++)
            {
                if ((bestMask & (1 << i)) != 0) redTeam.Add(players[i]); else blueTeam.Add(players[i]);
            }
        }
        else
        {
            // Larger lists use a greedy pass over the sorted players. Each player goes to red
            // while red has room and either blue is full or red is not ahead. Example: 9 goes red,
            // 8 goes blue, 7 goes blue because 9 > 8, then 6 goes red because 9 <= 15.
            float sumR = 0f;
            float sumB = 0f;
            for (int i = 0; i < n; i++)
            {
                if (redTeam.Count < targetRed && (blueTeam.Count >= targetBlue || sumR <= sumB))
                {
                    redTeam.Add(players[i]);
                    sumR += players[i].power;
                }
                else
                {
                    blueTeam.Add(players[i]);
                    sumB += players[i].power;
                }
            }
        }
    }

    /// <summary>
    /// Moves each listed player onto the team given by the lists, red first, then blue. Returns at
    /// once on a network client.
    /// </summary>
    private void ApplyAutoBalance(List<BalanceEntry> redTeam, List<BalanceEntry> blueTeam)
    {
        if (Network.isClient) return;
        if (GameManager.instance == null || GameManager.instance.players == null) return;

        int moved = 0;
        for (int side = 0; side < 2; side++)
        {
            List<BalanceEntry> targetList = (side == 0) ? redTeam : blueTeam;
            Team targetTeam = (side == 0) ? Team.Red : Team.Blue;

            for (int k = 0; k < targetList.Count; k++)
            {
                int pIdx = targetList[k].playerIndex;
                // playerIndex was captured when candidates were collected, so it is checked
                // against the current array before use.
                if (pIdx < 0 || pIdx >= GameManager.instance.players.Length) continue;
                CPlayer p = GameManager.instance.players[pIdx];
                // Players no longer present, or already on the target team, are skipped and not
                // counted in moved.
                if (p == null || !p.exist || p.team == targetTeam) continue;

                GameManager.instance.ChangeTeamAt(pIdx, targetTeam);
                // Only on the network server is the change also sent to other peers by RPC and
                // followed by SendChangeViewID2.
                if (Network.isServer && NetworkManager.instance != null)
                {
                    NetworkManager.instance.GetComponent<NetworkView>().RPC("O", RPCMode.Others, pIdx, (int)targetTeam);
                    GameManager.instance.SendChangeViewID2(pIdx);
                }
                moved++;
            }
        }

        // The chat line reports the list sizes, while the toast reports how many players actually
        // changed team.
        SendChatSystemLine($"^4[AUTO-BALANCE] ^0Host zbalansował składy (^1RED {redTeam.Count} ^0vs ^3BLUE {blueTeam.Count}^0).");
        ShowStatsToast($"✓ Zastosowano balans! Przeniesiono graczy: {moved}", 2.5f);
    }

    /// <summary>
    /// Posts the proposal as three chat lines using sums supplied by the caller. Returns on a
    /// network client.
    /// </summary>
    private void SendBalanceToChat(List<BalanceEntry> redTeam, List<BalanceEntry> blueTeam, float redSum, float blueSum)
    {
        if (Network.isClient) return;
        // Allows one post per 3 seconds of real time, unaffected by time scale. The timestamp is
        // set only when a post goes through, so a blocked attempt does not restart the wait.
        if (Time.realtimeSinceStartup - lastChatBroadcastTime < 3.0f)
        {
            ShowStatsToast("Odczekaj chwilę przed kolejnym wysłaniem na czat", 2.0f);
            return;
        }
        lastChatBroadcastTime = Time.realtimeSinceStartup;

        StringBuilder rNames = new StringBuilder();
        for (int i = 0; i < redTeam.Count; i++)
        {
            // Each nick is wrapped in ^0 on both sides, and names are joined with "^0, ".
            if (i > 0) rNames.Append("^0, ");
            rNames.Append("^0").Append(redTeam[i].nick).Append("^0");
        }

        StringBuilder bNames = new StringBuilder();
        for (int i = 0; i < blueTeam.Count; i++)
        {
            if (i > 0) bNames.Append("^0, ");
            bNames.Append("^0").Append(blueTeam[i].nick).Append("^0");
        }

        SendChatSystemLine($"^4[PROPOZYCJA BALANSU] ^0Siła: ^1RED {redSum:0.0} ^0vs ^3BLUE {blueSum:0.0} ^0(różnica {Mathf.Abs(redSum - blueSum):0.00})");
        SendChatSystemLine("^1RED: ^0" + rNames.ToString());
        SendChatSystemLine("^3BLUE: ^0" + bNames.ToString());
        ShowStatsToast("✓ Wysłano propozycję balansu na czat!", 2.5f);
    }

    /// <summary>
    /// Builds clipboard text: a bold Markdown header with both sums and their difference, then a
    /// text code block listing each team. The sums are recomputed here from each entry's power.
    /// </summary>
    private string BuildBalanceDiscordText(List<BalanceEntry> redTeam, List<BalanceEntry> blueTeam)
    {
        float rSum = 0f;
        float bSum = 0f;
        for (int i = 0; i < redTeam.Count; i++) rSum += redTeam[i].power;
        for (int i = 0; i < blueTeam.Count; i++) bSum += blueTeam[i].power;

        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("**PROPOZYCJA BALANSU DRUŻYN** | Siła: **RED {0:0.00}** vs **BLUE {1:0.00}** (różnica: {2:0.00})\n", rSum, bSum, Mathf.Abs(rSum - bSum));
        sb.AppendLine("```text");
        sb.AppendLine("RED:");
        for (int i = 0; i < redTeam.Count; i++)
        {
            // The {0,-20} padding left-aligns nicks in a 20-character column, which lines up
            // inside the monospace code block. Longer nicks push the bracket to the right.
            sb.AppendFormat("  - {0,-20} [Siła: {1:0.00} | {2}]\n", StaticVariables.ColorsToHTML(redTeam[i].nick, true), redTeam[i].power, redTeam[i].sourceLabel);
        }
        sb.AppendLine("BLUE:");
        for (int i = 0; i < blueTeam.Count; i++)
        {
            sb.AppendFormat("  - {0,-20} [Siła: {1:0.00} | {2}]\n", StaticVariables.ColorsToHTML(blueTeam[i].nick, true), blueTeam[i].power, blueTeam[i].sourceLabel);
        }
        sb.AppendLine("```");
        return sb.ToString();
    }
}
