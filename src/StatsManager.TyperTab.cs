/*
 * Draws the typer tab of the stats window with Unity's immediate-mode GUI, and rebuilds it on
 * every GUI pass from the game manager's player array and the typer fields of the partial class.
 * Each pass splits existing players into red and blue slot lists, checks the remembered MVP pick
 * against those lists and finds the local player's bet. It then lays out the betting card, the
 * list of bets for the current match and the room leaderboard. Score text, the MVP pick and scroll
 * positions live in fields, so they survive between passes. Placing or removing a bet only sends a
 * chat command and shows a toast; the bets and leaderboard shown come from fields this method
 * never writes, and the Begin and End layout calls must stay paired in the same order on every
 * pass.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public partial class StatsManager : MonoBehaviour
{
    /// <summary>
    /// innerW and bodyH are in GUI pixels. The body is split into a top row, with the betting card
    /// on the left and the bet list on the right, and the leaderboard below it.
    /// </summary>
    private void DrawTyperTab(Single innerW, Single bodyH)
    {
        // This is true whenever this instance is not connected as a network client, so the host or
        // an unconnected session gets the leaderboard reset button.
        Boolean isAdmin = !Network.isClient;
        // These defaults make a missing game manager or local player act like a spectator with no
        // key. With an empty key, no bet is matched as the local one and no leaderboard row gets
        // the "(Ty)" tag.
        Team localTeam = Team.Spec;
        String localKey = String.Empty;
        if (GameManager.instance != null && GameManager.instance.localPlayer != null)
        {
            localTeam = GameManager.instance.localPlayer.team;
            localKey = NormalizeNickKey(GameManager.instance.localPlayer.nick);
        }

        // Slot indices are kept instead of player references because the MVP pick and the chat
        // command both name players by slot. Null or non-existing players, and anyone on neither
        // team, are left out.
        List<Int32> redIdxs = new List<Int32>();
        List<Int32> blueIdxs = new List<Int32>();
        if (GameManager.instance != null && GameManager.instance.players != null)
        {
            for (Int32 i = 0; i < GameManager.instance.players.Length; i++)
            {
                CPlayer cp = GameManager.instance.players[i];
                if (cp == null || !cp.exist) continue;
                if (cp.team == Team.Red) redIdxs.Add(i);
                else if (cp.team == Team.Blue) blueIdxs.Add(i);
            }
        }

        // canClickPlayers gates every input in the left card below. The local player must be a
        // spectator, betting must still be open, and each team needs at least one player.
        Boolean typerIsSpec = localTeam == Team.Spec;
        Boolean matchClosedForTyper = IsTyperBettingClosed();
        Boolean hasTeams = redIdxs.Count > 0 && blueIdxs.Count > 0;
        Boolean canClickPlayers = typerIsSpec && !matchClosedForTyper && hasTeams;

        // The pick is stored as a normalized nick key, a display nick and a slot index. It is
        // checked again on each pass because players may leave, switch team or change slot between
        // frames.
        if (!String.IsNullOrEmpty(typerSelectedMvpKey))
        {
            Boolean found = false;
            // In the fast path, the remembered slot still holds a red or blue player with the same
            // key, so only the display nick is refreshed.
            if (GameManager.instance != null && GameManager.instance.players != null && typerSelectedMvpPlayerIdx >= 0 && typerSelectedMvpPlayerIdx < GameManager.instance.players.Length)
            {
                CPlayer currentSel = GameManager.instance.players[typerSelectedMvpPlayerIdx];
                if (currentSel != null && currentSel.exist && (currentSel.team == Team.Red || currentSel.team == Team.Blue))
                {
                    if (NormalizeNickKey(currentSel.nick) == typerSelectedMvpKey)
                    {
                        found = true;
                        typerSelectedMvpNick = currentSel.nick;
                    }
                }
            }
            
            // Otherwise the code searches red and then blue for the key, and the first red match
            // wins if keys repeat. For example, if the picked nick moves from slot 3 to slot 5 on
            // blue, the red search fails, the blue search finds slot 5 and the index moves there.
            if (!found)
            {
                typerSelectedMvpPlayerIdx = -1;
                for (Int32 i = 0; i < redIdxs.Count; i++)
                {
                    CPlayer cp = GameManager.instance.players[redIdxs[i]];
                    if (NormalizeNickKey(cp.nick) == typerSelectedMvpKey)
                    {
                        found = true;
                        typerSelectedMvpPlayerIdx = redIdxs[i];
                        typerSelectedMvpNick = cp.nick;
                        break;
                    }
                }
            }
            
            if (!found)
            {
                for (Int32 i = 0; i < blueIdxs.Count; i++)
                {
                    CPlayer cp = GameManager.instance.players[blueIdxs[i]];
                    if (NormalizeNickKey(cp.nick) == typerSelectedMvpKey)
                    {
                        found = true;
                        typerSelectedMvpPlayerIdx = blueIdxs[i];
                        typerSelectedMvpNick = cp.nick;
                        break;
                    }
                }
            }
            
            // If the key is on neither team, the whole pick is dropped. After this block, a
            // non-empty key therefore always comes with a valid slot index.
            if (!found)
            {
                typerSelectedMvpKey = String.Empty;
                typerSelectedMvpNick = String.Empty;
                typerSelectedMvpPlayerIdx = -1;
            }
        }

        // The local bet is the first entry whose bettorKey equals the normalized local nick. It
        // sets the save button label, whether the remove button is enabled, and the summary line
        // under the buttons.
        TyperBet localMyBet = null;
        if (currentMatchBets != null && !String.IsNullOrEmpty(localKey))
        {
            for (Int32 i = 0; i < currentMatchBets.Count; i++)
            {
                if (currentMatchBets[i].bettorKey == localKey)
                {
                    localMyBet = currentMatchBets[i];
                    break;
                }
            }
        }

        // The top row takes 52% of the body, up to 295: bodyH 500 gives 260, and bodyH 700 gives
        // 364, which is capped to 295. The left card gets 62% of innerW, and the right card gets
        // the rest minus the 10-pixel gap drawn between them.
        Single topSectionH = Mathf.Min(295f, bodyH * 0.52f);
        Single leftW = innerW * 0.62f;
        Single rightW = innerW - leftW - 10f;

        GUILayout.BeginHorizontal(GUILayout.Height(topSectionH));
        GUILayout.BeginVertical(rmCardBoxStyle, GUILayout.Width(leftW), GUILayout.Height(topSectionH));
        // The status line gives the first blocking reason, in the same order that canClickPlayers
        // checks: not a spectator, then betting closed, then missing teams. Only the open case
        // adds the tournament-final hint.
        String statusMsg;
        if (!typerIsSpec)
            statusMsg = "<color=#F87171><b>● GRASZ W TYM MECZU</b></color> <color=#94A3B8>— obstawiać mogą wyłącznie Obserwatorzy (Spec)</color>";
        else if (matchClosedForTyper)
            statusMsg = "<color=#FB923C><b>● ZAKŁADY ZAMKNIĘTE</b></color> <color=#94A3B8>— trwa mecz (typowanie otwarte tylko przed startem)</color>";
        else if (!hasTeams)
            statusMsg = "<color=#FBBF24><b>● OCZEKIWANIE NA SKŁADY</b></color> <color=#94A3B8>— wymagany min. 1 gracz w RED i 1 w BLUE</color>";
        else
        {
            String finalHint = IsCurrentMatchTourneyFinal() ? "  <color=#FBBF24><b>[FINAŁ TURNIEJU x2!]</b></color>" : String.Empty;
            statusMsg = "<color=#34D399><b>● OBSTAWIANIE OTWARTE</b></color> <color=#94A3B8>(Spec, przed meczem)</color>" + finalHint;
        }
        GUILayout.Label(statusMsg, rmCellLeftStyle, GUILayout.Height(20f));
        GUILayout.Space(4f);

        // The caller's GUI.enabled is saved here and restored after the remove button. The
        // disabled state therefore covers the score steppers, the player picks and the save
        // button, but not the legend or the rest of the tab.
        Boolean prevEnabled = GUI.enabled;
        GUI.enabled = canClickPlayers;

        GUILayout.BeginHorizontal(GUILayout.Height(30f));
        GUILayout.Label("<color=#F87171><b>RED</b></color>", rmCellCenterStyle, GUILayout.Width(42f), GUILayout.Height(28f));
        // Each stepper parses the current text with 0 as the fallback, steps by one, clamps to
        // 0..99 and writes back invariant-culture text. For example, "7" plus gives "8", "99" plus
        // stays "99", and "0" minus stays "0".
        if (GUILayout.Button("-", stBtnSecondary, GUILayout.Width(28f), GUILayout.Height(28f)))
        {
            Int32 curRed = Mathf.Clamp(ParseIntSafe(typerInputRedStr, 0) - 1, 0, 99);
            typerInputRedStr = curRed.ToString(CultureInfo.InvariantCulture);
        }
        // The field is capped at two characters to match the 0..99 range. Its text can still be
        // non-numeric until the save button parses and clamps it, and a null field is shown as
        // "0".
        typerInputRedStr = GUILayout.TextField(typerInputRedStr ?? "0", 2, tyInputStyle, GUILayout.Width(44f), GUILayout.Height(28f));
        if (GUILayout.Button("+", stBtnSecondary, GUILayout.Width(28f), GUILayout.Height(28f)))
        {
            Int32 curRed = Mathf.Clamp(ParseIntSafe(typerInputRedStr, 0) + 1, 0, 99);
            typerInputRedStr = curRed.ToString(CultureInfo.InvariantCulture);
        }

        GUILayout.Label("<size=16><b>:</b></size>", rmCellCenterStyle, GUILayout.Width(18f), GUILayout.Height(28f));

        if (GUILayout.Button("-", stBtnSecondary, GUILayout.Width(28f), GUILayout.Height(28f)))
        {
            Int32 curBlue = Mathf.Clamp(ParseIntSafe(typerInputBlueStr, 0) - 1, 0, 99);
            typerInputBlueStr = curBlue.ToString(CultureInfo.InvariantCulture);
        }
        typerInputBlueStr = GUILayout.TextField(typerInputBlueStr ?? "0", 2, tyInputStyle, GUILayout.Width(44f), GUILayout.Height(28f));
        if (GUILayout.Button("+", stBtnSecondary, GUILayout.Width(28f), GUILayout.Height(28f)))
        {
            Int32 curBlue = Mathf.Clamp(ParseIntSafe(typerInputBlueStr, 0) + 1, 0, 99);
            typerInputBlueStr = curBlue.ToString(CultureInfo.InvariantCulture);
        }

        GUILayout.Label("<color=#60A5FA><b>BLUE</b></color>", rmCellCenterStyle, GUILayout.Width(46f), GUILayout.Height(28f));
        GUILayout.Space(8f);

        // The label shows the remembered display nick, which the check above keeps in step with
        // the current player's nick.
        String mvpLabel = String.IsNullOrEmpty(typerSelectedMvpNick)
            ? "<color=#94A3B8>MVP: kliknij gracza poniżej</color>"
            : "<color=#FBBF24><b>★ MVP:</b></color> " + StaticVariables.ColorsToHTML(typerSelectedMvpNick, false);
        GUILayout.Label(mvpLabel, rmCellLeftStyle, GUILayout.ExpandWidth(true), GUILayout.Height(28f));
        GUILayout.EndHorizontal();

        GUILayout.Space(5f);
        
        // The player lists get what is left of the top row after the fixed rows above and below,
        // with a minimum of 84 pixels. topSectionH 260 gives 116, while 200 would give 56 and is
        // raised to 84. Each column is half of leftW after 30 pixels are taken for padding and the
        // 8-pixel gap.
        Single panelH = topSectionH - 144f;
        if (panelH < 84f) panelH = 84f;
        Single colHalfW = (leftW - 30f) * 0.5f;

        GUILayout.BeginHorizontal(GUILayout.Height(panelH));
        GUILayout.BeginVertical(GUILayout.Width(colHalfW), GUILayout.Height(panelH));
        GUILayout.Label("<color=#F87171><b>CZERWONI (" + redIdxs.Count + ") — kliknij MVP</b></color>", rmCellLeftStyle, GUILayout.Height(18f));
        // The scroll area is 20 pixels shorter than the column to leave room for the 18-pixel
        // header label.
        typerRedPlayersScroll = GUILayout.BeginScrollView(typerRedPlayersScroll, GUILayout.Width(colHalfW), GUILayout.Height(panelH - 20f));
        if (redIdxs.Count == 0) GUILayout.Label("<color=#64748B>Brak graczy w RED</color>", rmCellLeftStyle);
        for (Int32 i = 0; i < redIdxs.Count; i++)
        {
            Int32 pIdx = redIdxs[i];
            CPlayer cp = GameManager.instance.players[pIdx];
            String pKey = NormalizeNickKey(cp.nick);
            // A button counts as picked if its slot matches, or if no slot is remembered and its
            // key matches. Clicking a picked player clears the pick, and clicking any other player
            // replaces it, so at most one MVP is held.
            Boolean picked = typerSelectedMvpPlayerIdx == pIdx || (typerSelectedMvpPlayerIdx < 0 && !String.IsNullOrEmpty(pKey) && pKey == typerSelectedMvpKey);
            Texture flagTex = GetCachedFlag(cp.countryCode);
            // The "#index" shown here is the same number the save command sends for the MVP.
            String nickDisp = (picked ? "★ " : "") + "#" + pIdx + " " + StaticVariables.ColorsToHTML(cp.nick, picked);
            GUIContent btnGuiContent = flagTex != null ? new GUIContent(" " + nickDisp, flagTex) : new GUIContent(nickDisp);
            if (GUILayout.Button(btnGuiContent, picked ? tyBtnMvpSelected : tyBtnRedPick, GUILayout.Height(25f)))
            {
                if (picked)
                {
                    typerSelectedMvpKey = String.Empty;
                    typerSelectedMvpNick = String.Empty;
                    typerSelectedMvpPlayerIdx = -1;
                }
                else
                {
                    typerSelectedMvpKey = pKey;
                    typerSelectedMvpNick = cp.nick;
                    typerSelectedMvpPlayerIdx = pIdx;
                }
            }
        }
        GUILayout.EndScrollView();
        GUILayout.EndVertical();

        GUILayout.Space(8f);

        // The blue column repeats the red one with the blue style, so any change to how picks are
        // handled must be made in both loops.
        GUILayout.BeginVertical(GUILayout.Width(colHalfW), GUILayout.Height(panelH));
        GUILayout.Label("<color=#60A5FA><b>NIEBIESCY (" + blueIdxs.Count + ") — kliknij MVP</b></color>", rmCellLeftStyle, GUILayout.Height(18f));
        typerBluePlayersScroll = GUILayout.BeginScrollView(typerBluePlayersScroll, GUILayout.Width(colHalfW), GUILayout.Height(panelH - 20f));
        if (blueIdxs.Count == 0) GUILayout.Label("<color=#64748B>Brak graczy w BLUE</color>", rmCellLeftStyle);
        for (Int32 i = 0; i < blueIdxs.Count; i++)
        {
            Int32 pIdx = blueIdxs[i];
            CPlayer cp = GameManager.instance.players[pIdx];
            String pKey = NormalizeNickKey(cp.nick);
            Boolean picked = typerSelectedMvpPlayerIdx == pIdx || (typerSelectedMvpPlayerIdx < 0 && !String.IsNullOrEmpty(pKey) && pKey == typerSelectedMvpKey);
            Texture flagTex = GetCachedFlag(cp.countryCode);
            String nickDisp = (picked ? "★ " : "") + "#" + pIdx + " " + StaticVariables.ColorsToHTML(cp.nick, picked);
            GUIContent btnGuiContent = flagTex != null ? new GUIContent(" " + nickDisp, flagTex) : new GUIContent(nickDisp);
            if (GUILayout.Button(btnGuiContent, picked ? tyBtnMvpSelected : tyBtnBluePick, GUILayout.Height(25f)))
            {
                if (picked)
                {
                    typerSelectedMvpKey = String.Empty;
                    typerSelectedMvpNick = String.Empty;
                    typerSelectedMvpPlayerIdx = -1;
                }
                else
                {
                    typerSelectedMvpKey = pKey;
                    typerSelectedMvpNick = cp.nick;
                    typerSelectedMvpPlayerIdx = pIdx;
                }
            }
        }
        GUILayout.EndScrollView();
        GUILayout.EndVertical();

        GUILayout.EndHorizontal();
        GUILayout.Space(5f);
        GUILayout.BeginHorizontal(GUILayout.Height(30f));
        String saveBtnLabel = localMyBet != null ? "✓ Zaktualizuj kupon" : "✓ Postaw kupon";
        if (GUILayout.Button(saveBtnLabel, tyBtnGreen, GUILayout.Width(175f), GUILayout.Height(28f)))
        {
            // Saving parses and clamps both scores again, writes the clean values back into the
            // fields, and sends a chat command. With 3:1 and slot 4 picked, the command is "!bet
            // 3-1 #4"; with no pick, the MVP part is left off. The toast appears as soon as the
            // command is sent.
            Int32 finalR = Mathf.Clamp(ParseIntSafe(typerInputRedStr, 0), 0, 99);
            Int32 finalB = Mathf.Clamp(ParseIntSafe(typerInputBlueStr, 0), 0, 99);
            typerInputRedStr = finalR.ToString(CultureInfo.InvariantCulture);
            typerInputBlueStr = finalB.ToString(CultureInfo.InvariantCulture);
            String cmdStr = String.Format("!bet {0}-{1}", finalR, finalB);
            if (typerSelectedMvpPlayerIdx >= 0)
                cmdStr += " #" + typerSelectedMvpPlayerIdx.ToString(CultureInfo.InvariantCulture);
            SendLocalChatCommand(cmdStr);
            ShowStatsToast("✓ Wysłano kupon: RED " + finalR + ":" + finalB + " BLUE", 2f);
        }
        // Removing needs an existing bet but not two filled teams, so a spectator can still clear
        // a bet while a team is empty.
        GUI.enabled = typerIsSpec && !matchClosedForTyper && localMyBet != null;
        GUILayout.Space(6f);
        if (GUILayout.Button("Usuń kupon", tyBtnDanger, GUILayout.Width(96f), GUILayout.Height(28f)))
        {
            SendLocalChatCommand("!bet clear");
            ShowStatsToast("Usunięto Twój kupon", 2f);
        }
        GUI.enabled = prevEnabled;

        GUILayout.Space(8f);
        GUILayout.Label("<color=#94A3B8>Dokł.: <color=#34D399>+5</color> | Zwyc.: <color=#38BDF8>+2</color> | MVP (auto): <color=#FBBF24>+3</color></color>", rmCellLeftStyle, GUILayout.Height(28f));
        GUILayout.EndHorizontal();

        // The summary reads the stored bet, not the input fields, so unsaved edits do not show
        // here.
        if (localMyBet != null)
        {
            GUILayout.Label("<color=#34D399>Twój aktywny kupon:</color> <b>RED " + localMyBet.redScore + ":" + localMyBet.blueScore + " BLUE</b> | <color=#FBBF24>MVP:</color> " + (String.IsNullOrEmpty(localMyBet.mvpNick) ? "brak" : StaticVariables.ColorsToHTML(localMyBet.mvpNick, false)), rmCellLeftStyle, GUILayout.Height(18f));
        }
        else
        {
            GUILayout.Label("<color=#64748B>MVP po meczu wyłaniany automatycznie przez system (ocena StatsManager).</color>", rmCellLeftStyle, GUILayout.Height(18f));
        }
        GUILayout.EndVertical();

        GUILayout.Space(10f);

        GUILayout.BeginVertical(rmCardBoxStyle, GUILayout.Width(rightW), GUILayout.Height(topSectionH));
        // betsCount guards against a null list, so the header and the empty-state message work
        // before any bets exist.
        Int32 betsCount = currentMatchBets != null ? currentMatchBets.Count : 0;
        GUILayout.Label("<color=#38BDF8><b>KUPONY NA TEN MECZ (" + betsCount + ")</b></color>", rmCellLeftStyle, GUILayout.Height(20f));

        if (!String.IsNullOrEmpty(typerLastResultText))
        {
            GUILayout.Label(StaticVariables.ColorsToHTML(typerLastResultText, false), rmCellLeftStyle, GUILayout.Height(30f));
        }

        typerBetsScroll = GUILayout.BeginScrollView(typerBetsScroll, GUILayout.ExpandHeight(true));
        if (betsCount == 0)
        {
            GUILayout.Space(12f);
            GUILayout.Label("<color=#64748B>Brak postawionych kuponów na ten mecz.\nObserwatorzy mogą typować tutaj lub przez !bet 3-1 NickMVP.</color>", rmCellCenterStyle);
        }
        else
        {
            for (Int32 i = 0; i < currentMatchBets.Count; i++)
            {
                TyperBet tb = currentMatchBets[i];
                // Rows alternate even and odd styles by their position in the list.
                GUILayout.BeginHorizontal(i % 2 == 0 ? rmRowEvenStyle : rmRowOddStyle, GUILayout.Height(24f));
                String bNick = StaticVariables.ColorsToHTML(tb.bettorNick, false);
                String mNick = String.IsNullOrEmpty(tb.mvpNick) ? "-" : StaticVariables.ColorsToHTML(tb.mvpNick, false);
                GUILayout.Label("<b>" + bNick + "</b>", rmCellLeftStyle, GUILayout.Width(105f), GUILayout.Height(22f));
                GUILayout.Label("<color=#F87171><b>" + tb.redScore + "</b></color>:<color=#60A5FA><b>" + tb.blueScore + "</b></color>", rmCellCenterStyle, GUILayout.Width(42f), GUILayout.Height(22f));
                GUILayout.Label("<color=#FBBF24>★</color> " + mNick, rmCellLeftStyle, GUILayout.ExpandWidth(true), GUILayout.Height(22f));
                GUILayout.EndHorizontal();
            }
        }
        GUILayout.EndScrollView();
        GUILayout.EndVertical();

        GUILayout.EndHorizontal();

        GUILayout.Space(8f);

        // The leaderboard card takes the body height left after the top row, minus 10 pixels.
        Single bottomH = bodyH - topSectionH - 10f;
        GUILayout.BeginVertical(rmCardBoxStyle, GUILayout.Height(bottomH));
        GUILayout.BeginHorizontal(GUILayout.Height(24f));
        GUILayout.Label("<color=#FBBF24><b>TABELA TYPERÓW POKOJU</b></color>  <color=#94A3B8>(Rozliczonych meczów: " + typerMatchesSettled + " | Bez moda: !typer prywatnie na czacie)</color>", rmCellLeftStyle, GUILayout.Height(22f));
        GUILayout.FlexibleSpace();
        // The reset button appears only for isAdmin and only when the table has entries. Resetting
        // takes two clicks within four seconds, measured with realtimeSinceStartup, so timeScale
        // does not affect it.
        if (isAdmin && typerLeaderboard != null && typerLeaderboard.Count > 0)
        {
            Boolean resetConfirm = Time.realtimeSinceStartup < typerResetConfirmUntil;
            if (GUILayout.Button(resetConfirm ? "Potwierdź reset!" : "Reset tabeli", resetConfirm ? tyBtnDanger : stBtnSecondary, GUILayout.Width(112f), GUILayout.Height(22f)))
            {
                if (resetConfirm)
                {
                    // Setting the deadline to -10 puts it in the past, so after a reset the next
                    // click starts a new confirmation instead of resetting again.
                    typerResetConfirmUntil = -10.0f;
                    ResetTyperLeaderboardServer();
                }
                else
                {
                    // The first click opens the 4-second window, and on the next pass the button
                    // shows the danger-styled confirm label.
                    typerResetConfirmUntil = Time.realtimeSinceStartup + 4.0f;
                    ShowStatsToast("Kliknij ponownie w ciągu 4s, aby wyczyścić tabelę typerów!", 3.5f);
                }
            }
        }
        GUILayout.EndHorizontal();
        GUILayout.Space(3f);

        // These header widths (36, 68, 72, 78, 78, 76, 68, 76) must match the row label widths
        // below for the columns to line up.
        GUILayout.BeginHorizontal(rmHdrBoxStyle, GUILayout.Height(24f));
        GUILayout.Label("#", rmCellCenterStyle, GUILayout.Width(36f), GUILayout.Height(22f));
        GUILayout.Label("Gracz", rmCellLeftStyle, GUILayout.ExpandWidth(true), GUILayout.Height(22f));
        GUILayout.Label("Pkt", rmCellCenterStyle, GUILayout.Width(68f), GUILayout.Height(22f));
        GUILayout.Label("Ostatnio", rmCellCenterStyle, GUILayout.Width(72f), GUILayout.Height(22f));
        GUILayout.Label("Dokł. (+5)", rmCellCenterStyle, GUILayout.Width(78f), GUILayout.Height(22f));
        GUILayout.Label("Zwyc. (+2)", rmCellCenterStyle, GUILayout.Width(78f), GUILayout.Height(22f));
        GUILayout.Label("MVP (+3)", rmCellCenterStyle, GUILayout.Width(76f), GUILayout.Height(22f));
        GUILayout.Label("Kupony", rmCellCenterStyle, GUILayout.Width(68f), GUILayout.Height(22f));
        GUILayout.Label("Seria", rmCellCenterStyle, GUILayout.Width(76f), GUILayout.Height(22f));
        GUILayout.EndHorizontal();

        typerTableScroll = GUILayout.BeginScrollView(typerTableScroll, GUILayout.ExpandHeight(true));
        if (typerLeaderboard == null || typerLeaderboard.Count == 0)
        {
            GUILayout.Space(24f);
            GUILayout.Label("<color=#64748B>Tabela typerów jest jeszcze pusta — punkty pojawią się po rozliczeniu pierwszego meczu.</color>", rmCellCenterStyle);
        }
        else
        {
            // Rows are drawn in list order, so rank #n is position n, and this method does not
            // re-sort the list. The top three ranks get their own colors.
            for (Int32 i = 0; i < typerLeaderboard.Count; i++)
            {
                TyperLeaderboardEntry e = typerLeaderboard[i];
                GUIStyle rowStyle = (i % 2 == 0) ? rmRowEvenStyle : rmRowOddStyle;
                String rankColor = (i == 0) ? "#FBBF24" : (i == 1) ? "#E2E8F0" : (i == 2) ? "#D97706" : "#94A3B8";
                // The local row is found by the normalized key, the same key used to match bets,
                // and is tagged "(Ty)".
                Boolean isMe = !String.IsNullOrEmpty(localKey) && e.key == localKey;
                String nickDisplay = StaticVariables.ColorsToHTML(e.nick, false);
                if (isMe) nickDisplay += " <color=#38BDF8>(Ty)</color>";
                // The last delta is shown only when it is positive; zero or negative shows a dash.
                // The streak is highlighted, with its best value, only from 2 upward.
                String lastDisplay = e.lastDelta > 0 ? "<color=#34D399><b>+" + e.lastDelta + "</b></color>" : "<color=#64748B>-</color>";
                String streakDisplay = e.currentStreak >= 2 ? "<color=#FBBF24><b>" + e.currentStreak + "</b></color> <color=#64748B>(max " + e.bestStreak + ")</color>" : "<color=#94A3B8>" + e.currentStreak + "</color>";

                GUILayout.BeginHorizontal(rowStyle, GUILayout.Height(25f));
                GUILayout.Label("<color=" + rankColor + "><b>#" + (i + 1) + "</b></color>", rmCellCenterStyle, GUILayout.Width(36f), GUILayout.Height(23f));
                GUILayout.Label(nickDisplay, rmCellLeftStyle, GUILayout.ExpandWidth(true), GUILayout.Height(23f));
                GUILayout.Label("<color=#34D399><b>" + e.points + "</b></color>", rmCellCenterStyle, GUILayout.Width(68f), GUILayout.Height(23f));
                GUILayout.Label(lastDisplay, rmCellCenterStyle, GUILayout.Width(72f), GUILayout.Height(23f));
                GUILayout.Label(e.exactHits.ToString(CultureInfo.InvariantCulture), rmCellCenterStyle, GUILayout.Width(78f), GUILayout.Height(23f));
                GUILayout.Label(e.winnerHits.ToString(CultureInfo.InvariantCulture), rmCellCenterStyle, GUILayout.Width(78f), GUILayout.Height(23f));
                GUILayout.Label("<color=#FBBF24>" + e.mvpHits + "</color>", rmCellCenterStyle, GUILayout.Width(76f), GUILayout.Height(23f));
                GUILayout.Label(e.totalBets.ToString(CultureInfo.InvariantCulture), rmCellCenterStyle, GUILayout.Width(68f), GUILayout.Height(23f));
                GUILayout.Label(streakDisplay, rmCellCenterStyle, GUILayout.Width(76f), GUILayout.Height(23f));
                GUILayout.EndHorizontal();
            }
        }
        GUILayout.EndScrollView();
        GUILayout.EndVertical();
    }
}
