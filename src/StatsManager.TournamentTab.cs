/*
 * Draws the room tournament tab and builds plain-text stat messages for pasting into chat. The tab
 * reads the shared tournament fields and picks one of three bodies from `tourneyState`: 0 idle, 1
 * signups, 2 active, 3 finished. Those fields are the team size, signups, matches, teams and
 * champion. Only the host changes that state directly and then calls
 * `BroadcastTyperTournamentState`; a non-host admin's clicks become the matching chat command
 * through `SendLocalChatCommand`. The text builders turn `RoomPlayerStats` into markdown around a
 * fixed-width code block: a ranked table with leaders, a single player card, and a head-to-head
 * whose categories are scored by `AppendCompareDiscordRow`.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public partial class StatsManager : MonoBehaviour
{
    /// <summary>
    /// Lays out the whole tab with `GUILayout` inside the given width and height. Every Begin call
    /// here is paired with its End in each branch, and IMGUI layout breaks if one is skipped.
    /// `innerW` sizes the two signup columns and the bracket columns; `bodyH` sizes the area below
    /// the toolbar.
    /// </summary>
    private void DrawTournamentTab(float innerW, float bodyH)
    {
        // The host is whichever peer is not a network client, and only this flag lets the method
        // change tournament state itself.
        bool isHost = !Network.isClient;
        // When there is no game manager or local player the key stays empty, and the signed-up
        // check further down is then skipped entirely.
        string localKey = (GameManager.instance != null && GameManager.instance.localPlayer != null) ? NormalizeNickKey(GameManager.instance.localPlayer.nick) : string.Empty;
        bool localIsAdmin = GameManager.instance != null && GameManager.instance.localPlayer != null && GameManager.instance.localPlayer.headadmin;
        // Admins who are not the host get the full toolbar, but every click they make is turned
        // into a chat command instead of a direct change.
        bool isAdminOrHost = isHost || localIsAdmin;

        // TURNIEJ TOOLBAR
        GUILayout.BeginHorizontal(rmCardBoxStyle, GUILayout.Height(42f));
        if (isAdminOrHost)
        {
            GUILayout.Label("<color=#94A3B8>Format:</color>", rmCellLeftStyle, GUILayout.Width(46f), GUILayout.Height(26f));

            // Settings can be edited while idle or while signups are open.
            bool _canEditTourney = (tourneyState == 0 || tourneyState == 1);

            // TURNIEJ LOCK IF RANDOMY ACTIVE
            bool _rmActive = IsRandomyModeActive();
            if (_rmActive)
            {
                GUILayout.Label("<color=#F87171><b>🔒 RANDOMY trwają — zakończ je w zakładce Randomy, aby otworzyć turniej.</b></color>", rmCellLeftStyle, GUILayout.Height(22f));
            }
            // The enabled flag is saved so it can be restored after the format buttons and again
            // after the generate button, keeping the later controls clickable.
            bool _toolbarWasEnabled = GUI.enabled;
            GUI.enabled = _canEditTourney;
            if (_rmActive) GUI.enabled = false;
            for (int tm = 1; tm <= 3; tm++)
            {
                // The currently selected size is drawn in the gold style, the others in the
                // secondary style.
                if (GUILayout.Button(tm + "v" + tm, (tourneyTeamSize == tm) ? tyBtnGold : stBtnSecondary, GUILayout.Width(44f), GUILayout.Height(26f)))
                {
                    if (isHost)
                    {
                        // The host sets the size locally first, so the broadcast below already
                        // carries the new value.
                        tourneyTeamSize = tm;
                        // While signups are open, the room's limits are reapplied for the new size
                        // before the broadcast.
                        if (tourneyState == 1)
                            ApplyTourneyLimitsToRoom(false);
                        BroadcastTyperTournamentState();
                    }
                    else
                        SendLocalChatCommand("!turniej " + tm + "v" + tm);
                }
                GUILayout.Space(3f);
            }
            // Match-length badge.
            GUILayout.Label(tourneyTeamSize <= 1 ? "<color=#FBBF24>8 goli</color>" : "<color=#38BDF8>3 min</color>", rmCellCenterStyle, GUILayout.Width(48f), GUILayout.Height(26f));
            // Team balance ON/OFF toggle.
            if (tourneyTeamSize > 1 && isHost)
            {
                GUILayout.Space(6f);
                // Only team formats have a lineup choice, and only the host sees the toggle, since
                // it flips a local field.
                if (GUILayout.Button(tourneyBalanceTeams ? "Składy: Balans" : "Składy: Losowo",
                    tourneyBalanceTeams ? stBtnPrimary : stBtnSecondary, GUILayout.Width(116f), GUILayout.Height(26f)))
                {
                    // The flip is broadcast at once so every client shows the same lineup mode.
                    tourneyBalanceTeams = !tourneyBalanceTeams;
                    BroadcastTyperTournamentState();
                }
            }
            // Restores the saved enabled state for the action buttons that follow.
            GUI.enabled = _toolbarWasEnabled;

            // Flexible space pushes the state-specific action buttons to the right edge of the
            // toolbar.
            GUILayout.FlexibleSpace();

            // Open Signups
            if (tourneyState == 0)
            {
                // The label carries the chosen size, and a non-admin path does not exist here
                // because this whole block is admin-only.
                if (GUILayout.Button("Otwórz zapisy (" + tourneyTeamSize + "v" + tourneyTeamSize + ")", tyBtnGreen, GUILayout.Width(180f), GUILayout.Height(28f)))
                {
                    if (isHost)
                        TourneyOpenSignups(tourneyTeamSize);
                    else
                        SendLocalChatCommand("!turniej " + tourneyTeamSize + "v" + tourneyTeamSize);
                }
            }
            else if (tourneyState == 1)
            {
                // Null signups count as zero, so the button label and the check below still work.
                int signupCount = (tourneySignups != null) ? tourneySignups.Count : 0;
                // At least two full teams are required. For 2v2 with 5 signups, 5 >= 4 passes, and
                // the label shows 5 / 2 = 2 teams by integer division, leaving one player over.
                bool canGenerate = signupCount >= tourneyTeamSize * 2;
                GUI.enabled = canGenerate;
                if (GUILayout.Button("▶ Generuj drabinkę (" + (signupCount / tourneyTeamSize) + " drużyn)", tyBtnGreen, GUILayout.Width(215f), GUILayout.Height(28f)))
                {
                    if (isHost)
                    {
                        string err;
                        // On failure the error text returned by `TourneyGenerateBracket` is shown
                        // as a 2.5-second toast, and nothing else changes.
                        if (!TourneyGenerateBracket(out err)) ShowStatsToast(err, 2.5f);
                    }
                    else SendLocalChatCommand("!turniej start");
                }
                // Re-enables controls after the generate button, so "sign everyone" and "cancel"
                // stay usable even when there are too few signups.
                GUI.enabled = _toolbarWasEnabled;
                GUILayout.Space(6f);
                // The host signs up everyone directly, while an admin sends the "all" command.
                if (GUILayout.Button("Zapisz wszystkich", tyBtnGold, GUILayout.Width(134f), GUILayout.Height(28f)))
                {
                    if (isHost)
                        TourneySignupAll();
                    else
                        SendLocalChatCommand("!turniej all");
                }
                GUILayout.Space(6f);
                // Cancelling signups uses the same reset and chat command as the reset button
                // shown in the later states.
                if (GUILayout.Button("Anuluj", tyBtnDanger, GUILayout.Width(76f), GUILayout.Height(28f)))
                {
                    if (isHost)
                        TourneyReset(true);
                    else
                        SendLocalChatCommand("!turniej stop");
                }
            }
            else // Active or Finished
            {
                // Shown in both the active and finished states, so a running bracket can be
                // abandoned at any time.
                if (GUILayout.Button("Nowy turniej (Reset)", tyBtnDanger, GUILayout.Width(160f), GUILayout.Height(28f)))
                {
                    if (isHost)
                        TourneyReset(true);
                    else
                        SendLocalChatCommand("!turniej stop");
                }
            }
        }
        else
        {
            // Spectator status display
            string stStr = (tourneyState == 0) ? "Brak aktywnego turnieju" :
                           (tourneyState == 1) ? "Zapisy otwarte (" + tourneyTeamSize + "v" + tourneyTeamSize + ")" :
                           (tourneyState == 2) ? "Turniej " + tourneyTeamSize + "v" + tourneyTeamSize + " w toku" :
                           "Turniej " + tourneyTeamSize + "v" + tourneyTeamSize + " zakończony";
            // Players without rights only see a status line built from the state, plus the chat
            // commands they can type.
            GUILayout.Label("<color=#38BDF8><b>" + stStr + "</b></color>  <color=#94A3B8>(Komendy: !turniej, !join, !leave)</color>", rmCellLeftStyle, GUILayout.Height(28f));
            GUILayout.FlexibleSpace();
        }

        // Join / Leave buttons visible to everyone during signups
        if (tourneyState == 1)
        {
            // Compares the local player's normalized key with each signup's key to choose between
            // the join and leave buttons.
            bool iAmSigned = false;
            if (tourneySignups != null && !string.IsNullOrEmpty(localKey))
            {
                for (int i = 0; i < tourneySignups.Count; i++)
                {
                    if (tourneySignups[i].key == localKey) { iAmSigned = true; break; }
                }
            }
            GUILayout.Space(6f);
            // Join and leave always go through chat commands, even for the host, so they take the
            // same path as the typed `!join` and `!leave`.
            if (iAmSigned)
            {
                if (GUILayout.Button("Wypisz się (!leave)", tyBtnDanger, GUILayout.Width(134f), GUILayout.Height(28f)))
                    SendLocalChatCommand("!leave");
            }
            else
            {
                if (GUILayout.Button("✓ Dołącz (!join)", tyBtnGold, GUILayout.Width(128f), GUILayout.Height(28f)))
                    SendLocalChatCommand("!join");
            }
        }
        GUILayout.EndHorizontal();
        GUILayout.Space(8f);

        // Takes the 42-pixel toolbar and its 8-pixel gap, plus a little margin, off the body
        // height for the state panels below.
        float subH = bodyH - 54f;

        // STATE 0: IDLE
        if (tourneyState == 0)
        {
            GUILayout.BeginVertical(rmCardBoxStyle, GUILayout.Height(subH));
            GUILayout.FlexibleSpace();
            GUILayout.Label("<size=18><color=#FBBF24><b>TURNIEJ POKOJU (1v1 / 2v2 / 3v3)</b></color></size>", rmCellCenterStyle);
            GUILayout.Space(8f);
            GUILayout.Label("<color=#CBD5E1>Wybierz format na górze i kliknij <b>Otwórz zapisy</b> (lub wpisz na czacie <b>!turniej 1v1</b> / <b>!turniej 2v2</b> / <b>!turniej 3v3</b>).\nGracze mogą zapisywać się przyciskiem <b>Dołącz</b> lub komendą <b>!join</b> (także bez moda).\nPrzed każdym meczem turniejowym Obserwatorzy mogą obstawiać wynik i MVP w zakładce <b>Typer</b> (w Finale punkty x2!).</color>", rmCellCenterStyle);
            GUILayout.FlexibleSpace();
            GUILayout.EndVertical();
        }
        // STATE 1: SIGNUP
        else if (tourneyState == 1)
        {
            // Splits the width into two equal columns around a 10-pixel gap; for example, `innerW`
            // 810 gives 400 each.
            float halfW = (innerW - 10f) * 0.5f;
            GUILayout.BeginHorizontal(GUILayout.Height(subH));
            
            // Participants column
            GUILayout.BeginVertical(rmCardBoxStyle, GUILayout.Width(halfW), GUILayout.Height(subH));
            int pCount = (tourneySignups != null) ? tourneySignups.Count : 0;
            // The team count uses integer division, the same as the generate button, so leftover
            // players are not counted as a team.
            GUILayout.Label("<color=#34D399><b>ZAPISANI GRACZE (" + pCount + ")</b></color>  <color=#94A3B8>→ " + (pCount / tourneyTeamSize) + " drużyn (" + tourneyTeamSize + "v" + tourneyTeamSize + ")</color>", rmCellLeftStyle, GUILayout.Height(22f));
            tourneySignupsScroll = GUILayout.BeginScrollView(tourneySignupsScroll, GUILayout.ExpandHeight(true));
            if (pCount == 0)
            {
                GUILayout.Space(16f);
                GUILayout.Label("<color=#64748B>Nikt się jeszcze nie zapisał. Kliknij Dołącz lub wpisz !join na czacie.</color>", rmCellCenterStyle);
            }
            else
            {
                // The row to remove is only remembered here and removed after the loop, so the
                // list is not shifted while its rows are still being drawn.
                int remIdx = -1;
                for (int i = 0; i < tourneySignups.Count; i++)
                {
                    TourneySignup s = tourneySignups[i];
                    GUILayout.BeginHorizontal((i % 2 == 0) ? rmRowEvenStyle : rmRowOddStyle, GUILayout.Height(26f));
                    GUILayout.Label("<color=#94A3B8>#" + (i + 1) + "</color>", rmCellCenterStyle, GUILayout.Width(32f), GUILayout.Height(24f));
                    GUILayout.Label(StaticVariables.ColorsToHTML(s.nick, false), rmCellLeftStyle, GUILayout.ExpandWidth(true), GUILayout.Height(24f));
                    // The `isHost` check comes first, so non-hosts never create the remove button
                    // at all.
                    if (isHost && GUILayout.Button("✕", tyBtnDanger, GUILayout.Width(28f), GUILayout.Height(22f)))
                        remIdx = i;
                    GUILayout.EndHorizontal();
                }
                // The bounds check guards the deferred index before removal, and the change is
                // then broadcast to clients.
                if (remIdx >= 0 && remIdx < tourneySignups.Count)
                {
                    tourneySignups.RemoveAt(remIdx);
                    BroadcastTyperTournamentState();
                }
            }
            GUILayout.EndScrollView();
            GUILayout.EndVertical();

            GUILayout.Space(10f);

            // Room Players column
            GUILayout.BeginVertical(rmCardBoxStyle, GUILayout.Width(halfW), GUILayout.Height(subH));
            GUILayout.Label(isHost ? "<color=#38BDF8><b>OBECNI W POKOJU (szybkie dopisywanie)</b></color>" : "<color=#38BDF8><b>OBECNI W POKOJU</b></color>", rmCellLeftStyle, GUILayout.Height(22f));
            tourneyOnlineScroll = GUILayout.BeginScrollView(tourneyOnlineScroll, GUILayout.ExpandHeight(true));
            // Walks every player slot; null slots and slots whose `exist` is false are skipped.
            if (GameManager.instance != null && GameManager.instance.players != null)
            {
                // `rowIdx` counts only the rows actually drawn, so the stripes alternate even when
                // slots are skipped.
                int rowIdx = 0;
                for (int i = 0; i < GameManager.instance.players.Length; i++)
                {
                    CPlayer p = GameManager.instance.players[i];
                    if (p != null && p.exist)
                    {
                        string pKey = NormalizeNickKey(p.nick);
                        bool isJoined = false;
                        // A linear scan by normalized key, repeated for each player on every
                        // repaint.
                        for (int j = 0; j < tourneySignups.Count; j++) if (tourneySignups[j].key == pKey) { isJoined = true; break; }

                        GUIStyle rowSty = (rowIdx % 2 == 0) ? rmRowEvenStyle : rmRowOddStyle;
                        rowIdx++;
                        GUILayout.BeginHorizontal(rowSty, GUILayout.Height(26f));
                        GUILayout.Label(CleanNickHtml(p.nick), rmCellLeftStyle, GUILayout.ExpandWidth(true), GUILayout.Height(24f));
                        if (isJoined)
                        {
                            GUILayout.Label("<color=#34D399>✓ Zapisany</color>", rmCellCenterStyle, GUILayout.Width(84f), GUILayout.Height(24f));
                        }
                        else if (isHost)
                        {
                            if (GUILayout.Button("+ Dodaj", stBtnPrimary, GUILayout.Width(76f), GUILayout.Height(22f)))
                            {
                                // The host adds the player straight to the signups and broadcasts;
                                // clients only see the "free" label.
                                TourneyAddSignup(pKey, p.nick);
                                BroadcastTyperTournamentState();
                            }
                        }
                        else
                        {
                            GUILayout.Label("<color=#64748B>wolny</color>", rmCellCenterStyle, GUILayout.Width(64f), GUILayout.Height(24f));
                        }
                        GUILayout.EndHorizontal();
                    }
                }
            }
            GUILayout.EndScrollView();
            GUILayout.EndVertical();

            GUILayout.EndHorizontal();
        }
        // STATE 2 & 3: ACTIVE / FINISHED
        else
        {
            GUILayout.BeginVertical(rmCardBoxStyle, GUILayout.Height(subH));
            // The champion banner appears only in the finished state and only when a champion name
            // is set.
            if (tourneyState == 3 && !string.IsNullOrEmpty(tourneyChampionName))
            {
                GUILayout.Box("<size=17><color=#FBBF24><b>★ MISTRZ TURNIEJU " + tourneyTeamSize + "v" + tourneyTeamSize + ": </b></color>" + CleanNickHtml(tourneyChampionName) + " <color=#FBBF24><b>★</b></color></size>", tyChampBoxStyle, GUILayout.Height(36f));
                // Team ids above zero count as present; zero or less hides that place, and the
                // separator only appears when both places exist.
                int runnerUpTid = TourneyGetLoserOfFinalTeamId();
                int thirdTid = TourneyGetThirdPlaceTeamId();
                if (runnerUpTid > 0 || thirdTid > 0)
                {
                    GUILayout.BeginHorizontal(GUILayout.Height(24f));
                    GUILayout.FlexibleSpace();
                    if (runnerUpTid > 0)
                        GUILayout.Label("<color=#E2E8F0>🥈 2. MIEJSCE: <b>" + TourneyGetTeamDisplayGui(runnerUpTid, "#E2E8F0") + "</b></color>", rmCellLeftStyle, GUILayout.Height(22f));
                    if (runnerUpTid > 0 && thirdTid > 0)
                        GUILayout.Label("   <color=#475569>|</color>   ", rmCellLeftStyle, GUILayout.Height(22f));
                    if (thirdTid > 0)
                        GUILayout.Label("<color=#FB923C>🥉 3. MIEJSCE: <b>" + TourneyGetTeamDisplayGui(thirdTid, "#FB923C") + "</b></color>", rmCellLeftStyle, GUILayout.Height(22f));
                    GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();
                }
                GUILayout.Space(6f);
            }
            else if (isHost && tourneyState == 2 && tourneyPendingAutoStageIdx >= 0 && tourneyAutoStageAt > Time.realtimeSinceStartup)
            {
                // Rounds the remaining time up, so 2.3 seconds left shows as 3 and the label never
                // reads 0 while waiting.
                int sec = Mathf.CeilToInt(tourneyAutoStageAt - Time.realtimeSinceStartup);
                GUILayout.Label(string.Format("<color=#FBBF24><b>⏳ Automatyczne przejście do kolejnego meczu za {0} s...</b></color>", sec), rmCellCenterStyle, GUILayout.Height(22f));
                GUILayout.Space(4f);
            }

            tourneyBracketScroll = GUILayout.BeginScrollView(tourneyBracketScroll, GUILayout.ExpandHeight(true));
            GUILayout.BeginHorizontal();

            // Keeps at least one column even when the round count is still zero.
            int maxRounds = Mathf.Max(1, tourneyTotalRounds);
            // Each round gets an equal share of the width but never less than 225. With `innerW`
            // 900 and 3 rounds that is (900 - 44) / 3 ≈ 285; with 5 rounds it is 171, so it clamps
            // to 225 and the view scrolls.
            float colW = Mathf.Max(225f, (innerW - 44f) / maxRounds);

            for (int r = 0; r < maxRounds; r++)
            {
                GUILayout.BeginVertical(GUILayout.Width(colW));
                string rName = TourneyGetRoundName(r);
                // The last round is treated as the final: a gold title and an x2 marker, matching
                // the doubled prediction points.
                string rColor = (r == maxRounds - 1) ? "#FBBF24" : "#38BDF8";
                string rMult = (r == maxRounds - 1) ? " <color=#FBBF24>(x2)</color>" : string.Empty;
                GUILayout.Label(string.Format("<color={0}><b>{1}</b></color>{2}", rColor, rName, rMult), rmCellCenterStyle, GUILayout.Height(22f));
                GUILayout.Space(4f);

                if (tourneyMatches != null)
                {
                    for (int m = 0; m < tourneyMatches.Count; m++)
                    {
                        TourneyMatch match = tourneyMatches[m];
                        // Third-place matches are left out of the normal pass and drawn after the
                        // final in the last column, so they always sit below it.
                        if (match.round == r && !match.isThirdPlace)
                        {
                            DrawTourneyBracketMatchCard(match, m, isHost, maxRounds);
                            GUILayout.Space(6f);
                        }
                    }
                    if (r == maxRounds - 1)
                    {
                        for (int m = 0; m < tourneyMatches.Count; m++)
                        {
                            TourneyMatch match = tourneyMatches[m];
                            if (match.round == r && match.isThirdPlace)
                            {
                                DrawTourneyBracketMatchCard(match, m, isHost, maxRounds);
                                GUILayout.Space(6f);
                            }
                        }
                    }
                }

                GUILayout.EndVertical();
                GUILayout.Space(8f);
            }

            GUILayout.EndHorizontal();

            // 3v3 TEAM TAGS REFERENCE
            if (tourneyTeamSize > 1 && tourneyTeams != null && tourneyTeams.Count > 0)
            {
                // The lineup list only appears for team formats, since in 1v1 a team is a single
                // player already named on its card.
                GUILayout.Space(8f);
                GUILayout.Label("<color=#94A3B8><b>SKŁADY DRUŻYN:</b></color>", rmCellLeftStyle, GUILayout.Height(18f));
                for (int t = 0; t < tourneyTeams.Count; t++)
                {
                    TourneyTeam tm = tourneyTeams[t];
                    // A fresh builder per team joins that team's cleaned member nicks with commas.
                    StringBuilder tSb = new StringBuilder();
                    for (int j = 0; j < tm.memberNicks.Count; j++)
                    {
                        if (j > 0) tSb.Append(", ");
                        tSb.Append(CleanNickHtml(tm.memberNicks[j]));
                    }
                    // Shows each team as T plus its id, the same tag used for teams elsewhere in
                    // the tab.
                    GUILayout.Label(string.Format("<color=#38BDF8><b>T{0}:</b></color> {1}", tm.id, tSb.ToString()), rmCellLeftStyle, GUILayout.Height(18f));
                }
            }

            GUILayout.EndScrollView();
            GUILayout.EndVertical();
        }
    }

    // ========== DISCORD TABLE / PLAYER / COMPARE TEXT BUILDERS ==========

    private string BuildStatsTableDiscordText(bool isCareer)
    {
        // One builder serves both views; the flag picks the career or room list and its match
        // counter.
        List<RoomPlayerStats> list = isCareer ? careerStatsList : roomStatsList;
        int matches = isCareer ? careerMatchesPlayed : roomMatchesPlayed;
        // Falls back to a local-room label when no server name is set.
        string srv = string.IsNullOrEmpty(StaticVariables.connectedServerName) ? "Pokój lokalny" : StaticVariables.ColorsToHTML(StaticVariables.connectedServerName, true);
        int count = (list != null) ? list.Count : 0;
        StringBuilder sb = new StringBuilder();
        if (isCareer) sb.AppendFormat("**KARIERA (ALL-TIME)** | Mecze: **{0}** | Graczy: **{1}**\n", matches, count);
        else sb.AppendFormat("**STATYSTYKI POKOJU: {0}** | Mecze: **{1}** | Graczy: **{2}**\n", srv, matches, count);
        
        // The table is wrapped in a text code block so the monospace padding keeps the columns
        // aligned in chat.
        sb.AppendLine("```text");
        sb.AppendLine("#  Gracz              M   W-R-P    WR%   Liga MVP  G   A   Ocena  Pkt   Forma");
        sb.AppendLine("------------------------------------------------------------------------------");
        
        // Leaders for goals, assists, MVPs and rating are gathered in the same pass that writes
        // the rows.
        RoomPlayerStats bG = null, bA = null, bM = null, bR = null;
        if (list != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                RoomPlayerStats p = list[i];
                string cleanNick = StaticVariables.ColorsToHTML(p.nick, true);
                // The nick is given to `PadOrTrim` with width 18 so it fills the player column of
                // the header.
                string padNick = PadOrTrim(cleanNick, 18);
                string padW = PadOrTrim(string.Format("{0}-{1}-{2}", p.wins, p.draws, p.losses), 8);
                // The win rate is rounded to a whole number and right-aligned in three characters,
                // so 66.7 becomes " 67%".
                string wrStr = string.Format("{0,3}%", Mathf.RoundToInt(p.WinRate));
                
                // The rank is the row's position in the list as given; no sorting happens here.
                sb.AppendFormat("{0,-2} {1} {2,-3} {3} {4}  {5,-4} {6,-4} {7,-3} {8,-3} {9,-6:0.00} {10,-5} {11}\n",
                    i + 1, padNick, p.matches, padW, wrStr, p.LeaguePoints, p.mvps, p.goals, p.assists, p.AvgRating, Mathf.RoundToInt(p.AvgPoints), FormatFormPlain(p.recentForm));
                
                // Strict comparisons mean that on a tie the earliest player in the list keeps the
                // lead.
                if (bG == null || p.goals > bG.goals) bG = p;
                if (bA == null || p.assists > bA.assists) bA = p;
                if (bM == null || p.mvps > bM.mvps) bM = p;
                if (bR == null || p.AvgRating > bR.AvgRating) bR = p;
            }
        }
        sb.AppendLine("```");
        
        // All four leaders are set on the first row, so a non-null goal leader means the other
        // three are non-null too.
        if (bG != null && count > 0)
        {
            sb.AppendFormat("Liderzy: Strzelec: **{0}** ({1}G) | Asysty: **{2}** ({3}A) | MVP: **{4}** ({5}) | Ocena: **{6}** ({7:0.00})\n",
                StaticVariables.ColorsToHTML(bG.nick, true), bG.goals,
                StaticVariables.ColorsToHTML(bA.nick, true), bA.assists,
                StaticVariables.ColorsToHTML(bM.nick, true), bM.mvps,
                StaticVariables.ColorsToHTML(bR.nick, true), bR.AvgRating);
        }
        return sb.ToString();
    }

    private string BuildRoomPlayerDiscordText(RoomPlayerStats p, bool isCareer)
    {
        // The career card replaces the server name with a fixed all-time label.
        string srv = isCareer ? "Kariera (All-Time)" : (string.IsNullOrEmpty(StaticVariables.connectedServerName) ? "Pokój lokalny" : StaticVariables.ColorsToHTML(StaticVariables.connectedServerName, true));
        string playerNick = StaticVariables.ColorsToHTML(p.nick, true);
        
        int ovA, ovM, ovD, ovI;
        string catLetter, catName;
        // Fills the four play-style values and the category letter and name; the letter goes in
        // the header and the values in the style line.
        ComputePlayStyle(p, out ovA, out ovM, out ovD, out ovI, out catLetter, out catName);

        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("**KARTA GRACZA: {0}** [{1}] | {2}\n", playerNick, catLetter, srv);
        sb.AppendLine("```text");
        sb.AppendFormat("Mecze: {0} ({1}W-{2}R-{3}P | WR: {4:0}%) | Punkty ligowe: {5}\n", p.matches, p.wins, p.draws, p.losses, p.WinRate, p.LeaguePoints);
        sb.AppendFormat("Forma (ost. 5): {0} | Seria W: {1} (Rekord: {2})\n", FormatFormPlain(p.recentForm), p.currentWinStreak, p.bestWinStreak);
        sb.AppendFormat("Ocena sr.: {0:0.00} (Rekord: {1:0.00}) | MVP: {2}\n", p.AvgRating, p.bestMatchRating, p.mvps);
        sb.AppendFormat("Styl gry: Atak {0} | Rozegranie {1} | Obrona {2} | Aktywnosc {3}\n", ovA, ovM, ovD, ovI);
        sb.AppendFormat("Gole: {0} ({1:0.00}/m) | Asysty: {2} ({3:0.00}/m) | G+A: {4}\n", p.goals, p.GoalsPerMatch, p.assists, p.AssistsPerMatch, p.GoalContributions);
        sb.AppendFormat("Hat-tricki: {0} | Rekord goli/mecz: {1} | Samoboje: {2}\n", p.hatTricks, p.bestMatchGoals, p.ownGoals);
        // Accuracy is shown only when the player has any kicks; otherwise it is "---".
        string accStr = (p.kicks > 0) ? string.Format("{0:0.0}% ({1}/{2})", p.KickAccuracy, p.accurateKicks, p.kicks) : "---";
        sb.AppendFormat("Celnosc: {0} | Odbiory: {1} | Straty: {2} | Przyjecia: {3}\n", accStr, p.ballSteals, p.ballLosses, p.ballReceptions);
        sb.AppendFormat("Dystans: {0:0.00} km | Posiadanie: {1} | Czas gry: {2} | Sr.pkt: {3}\n", p.DistanceKm, FormatTimeMMSS(p.possessionTime), FormatTimeMMSS(p.playTime), Mathf.RoundToInt(p.AvgPoints));
        sb.AppendLine("```");
        return sb.ToString();
    }

    /// <summary>
    /// Builds a head-to-head block where each scored row awards one point to the better player, and
    /// the totals go in the last line.
    /// </summary>
    private string BuildRoomCompareDiscordText(RoomPlayerStats a, RoomPlayerStats b)
    {
        string nA = StaticVariables.ColorsToHTML(a.nick, true);
        string nB = StaticVariables.ColorsToHTML(b.nick, true);
        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("**PORÓWNANIE 1v1: {0} vs {1}**\n", nA, nB);
        sb.AppendLine("```text");
        // Column widths match `AppendCompareDiscordRow`: an 18-character label, 12 right-aligned
        // for A, 12 left-aligned for B.
        sb.AppendFormat("{0,-18} | {1,12} | {2,-12}\n", "Statystyka", PadOrTrim(nA, 12), PadOrTrim(nB, 12));
        sb.AppendLine("------------------------------------------------");
        
        // Category scores, increased through the ref parameters by each compared row.
        int sA = 0, sB = 0;
        AppendCompareDiscordRow(sb, "Ocena sr.", a.AvgRating, b.AvgRating, string.Format("{0:0.00}", a.AvgRating), string.Format("{0:0.00}", b.AvgRating), true, ref sA, ref sB);
        AppendCompareDiscordRow(sb, "Punkty ligowe", a.LeaguePoints, b.LeaguePoints, a.LeaguePoints.ToString(), b.LeaguePoints.ToString(), true, ref sA, ref sB);
        AppendCompareDiscordRow(sb, "Winrate", a.WinRate, b.WinRate, string.Format("{0:0}%", a.WinRate), string.Format("{0:0}%", b.WinRate), true, ref sA, ref sB);
        AppendCompareDiscordRow(sb, "MVP", a.mvps, b.mvps, a.mvps.ToString(), b.mvps.ToString(), true, ref sA, ref sB);
        AppendCompareDiscordRow(sb, "Gole", a.goals, b.goals, a.goals.ToString(), b.goals.ToString(), true, ref sA, ref sB);
        AppendCompareDiscordRow(sb, "Asysty", a.assists, b.assists, a.assists.ToString(), b.assists.ToString(), true, ref sA, ref sB);
        AppendCompareDiscordRow(sb, "G+A / mecz", a.ContributionsPerMatch, b.ContributionsPerMatch, string.Format("{0:0.00}", a.ContributionsPerMatch), string.Format("{0:0.00}", b.ContributionsPerMatch), true, ref sA, ref sB);
        // Scoring uses the raw `KickAccuracy` values even when the text shows "---" for a player
        // with no kicks.
        AppendCompareDiscordRow(sb, "Celnosc", a.KickAccuracy, b.KickAccuracy, (a.kicks > 0) ? string.Format("{0:0.0}%", a.KickAccuracy) : "---", (b.kicks > 0) ? string.Format("{0:0.0}%", b.KickAccuracy) : "---", true, ref sA, ref sB);
        AppendCompareDiscordRow(sb, "Odbiory", a.ballSteals, b.ballSteals, a.ballSteals.ToString(), b.ballSteals.ToString(), true, ref sA, ref sB);
        // Losses are the only row where the lower value wins.
        AppendCompareDiscordRow(sb, "Straty", a.ballLosses, b.ballLosses, a.ballLosses.ToString(), b.ballLosses.ToString(), false, ref sA, ref sB);
        AppendCompareDiscordRow(sb, "Sr. pkt", a.AvgPoints, b.AvgPoints, Mathf.RoundToInt(a.AvgPoints).ToString(), Mathf.RoundToInt(b.AvgPoints).ToString(), true, ref sA, ref sB);
        AppendCompareDiscordRow(sb, "Dystans (km)", a.DistanceKm, b.DistanceKm, string.Format("{0:0.00}", a.DistanceKm), string.Format("{0:0.00}", b.DistanceKm), true, ref sA, ref sB);
        AppendCompareDiscordRow(sb, "Najl. seria W", a.bestWinStreak, b.bestWinStreak, a.bestWinStreak.ToString(), b.bestWinStreak.ToString(), true, ref sA, ref sB);
        // Recent form is written as a plain row and is not scored.
        sb.AppendFormat("{0,-18} | {1,12} | {2,-12}\n", "Forma (ost. 5)", FormatFormPlain(a.recentForm), FormatFormPlain(b.recentForm));
        sb.AppendLine("------------------------------------------------");
        // Prints the tally as nick A, A's score, B's score, nick B.
        sb.AppendFormat("Wynik kategorii: {0} {1} : {2} {3}\n", nA, sA, sB, nB);
        sb.AppendLine("```");
        return sb.ToString();
    }

    /// <summary>
    /// Writes one aligned comparison row and scores it. Differences of 0.001 or less count as a
    /// tie, and neither side scores. Otherwise the winner gets a point and an asterisk beside its
    /// value. Example: losses 4 versus 6 with `higherIsBetter` false gives A the point.
    /// </summary>
    private void AppendCompareDiscordRow(StringBuilder sb, string label, float valA, float valB, string textA, string textB, bool higherIsBetter, ref int scoreA, ref int scoreB)
    {
        string indA = " ";
        string indB = " ";
        if (Mathf.Abs(valA - valB) > 0.001f)
        {
            bool aWins = higherIsBetter ? (valA > valB) : (valA < valB);
            if (aWins) { scoreA++; indA = "*"; } else { scoreB++; indB = "*"; }
        }
        // A's text is right-aligned in 11 characters followed by its one-character marker, filling
        // the 12-character column of the header.
        sb.AppendFormat("{0,-18} | {1,11}{2} | {3}{4,-11}\n", label, textA, indA, indB, textB);
    }
}
