/*
 * Settles spectators' score bets after each match, keeps the bettors' ranking, and handles the
 * chat commands for betting and for tournament signups and control. A finished match enters
 * through OnMatchFinishedTyperAndTourney. It checks whether the live tournament match is the
 * final, scores every open bet in SettleTyperMatch, passes the score on to the bracket and then
 * broadcasts the shared state. Bets, the leaderboard and the tournament lists are shared fields of
 * this partial class. Bettors, signups and leaderboard rows are all matched by the normalized nick
 * key, and a settlement clears the bets. Host-side changes return early on a network client.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public partial class StatsManager : MonoBehaviour
{
    // Ranking typerów: punkty, potem trafienia dokładne, MVP, zwycięzcy, na końcu klucz.
    void SortTyperLeaderboard()
    {
        // An empty or one-row table is already in order, and a null table is left alone.
        if (typerLeaderboard == null || typerLeaderboard.Count < 2) return;
        // Exchange sort: each outer pass compares slot i with every later row and swaps whenever
        // the later row ranks higher, so slot i ends the pass holding the best remaining row. It
        // costs O(n²) compares, which is fine for a room-sized table.
        for (int i = 0; i < typerLeaderboard.Count - 1; i++)
        {
            for (int j = i + 1; j < typerLeaderboard.Count; j++)
            {
                TyperLeaderboardEntry first = typerLeaderboard[i];
                TyperLeaderboardEntry second = typerLeaderboard[j];
                bool swap;
                // Each tie-breaker is used only when every earlier field is equal; higher counts
                // rank first.
                if (second.points != first.points) swap = second.points > first.points;
                else if (second.exactHits != first.exactHits) swap = second.exactHits > first.exactHits;
                else if (second.mvpHits != first.mvpHits) swap = second.mvpHits > first.mvpHits;
                else if (second.winnerHits != first.winnerHits) swap = second.winnerHits > first.winnerHits;
                else swap = string.Compare(second.key, first.key, StringComparison.Ordinal) < 0;
                if (swap)
                {
                    typerLeaderboard[i] = second;
                    typerLeaderboard[j] = first;
                }
            }
        }
    }

    /// <summary>
    /// True only while a bracket is live (state 2) and the active index points at a real match in
    /// the last round.
    /// </summary>
    bool IsCurrentMatchTourneyFinal()
    {
        // A negative or stale active index makes this return false instead of throwing, so scoring
        // falls back to the normal multiplier.
        if (tourneyState != 2 || tourneyMatches == null || tourneyActiveMatchIdx < 0 || tourneyActiveMatchIdx >= tourneyMatches.Count) return false;
        TourneyMatch m = tourneyMatches[tourneyActiveMatchIdx];
        // The third-place match can share the last round index with the final, so it is excluded
        // before the round test.
        if (m.isThirdPlace) return false;
        // Rounds are counted from zero here, so with tourneyTotalRounds = 3 the final is the match
        // with round 2.
        return m.round == tourneyTotalRounds - 1;
    }

    /// <summary>
    /// Called once per finished match with the final score, the chosen MVP and the map of player
    /// keys who took part.
    /// </summary>
    void OnMatchFinishedTyperAndTourney(int redScore, int blueScore, string mvpKey, string mvpNick, Dictionary<string, MatchPlayerAgg> matchMap)
    {
        // The final flag is read before the tournament is told of the result, so the x2 multiplier
        // belongs to the match that just ended, not to whatever state the bracket holds
        // afterwards.
        bool isFinal = IsCurrentMatchTourneyFinal();
        SettleTyperMatch(redScore, blueScore, mvpKey, mvpNick, matchMap, isFinal);
        // The bracket is advanced only when a tournament match was actually on the pitch; bets are
        // settled in every case.
        if (tourneyState == 2 && tourneyActiveMatchIdx >= 0) TourneyOnLiveMatchFinished(redScore, blueScore);
        // One broadcast after both steps sends clients the new leaderboard and bracket together.
        BroadcastTyperTournamentState();
    }

    // Punktacja kuponu (w finale wszystko x2):
    //   - dokładny wynik:             +5 pkt (liczy się też jako trafiony zwycięzca)
    //   - poprawny zwycięzca / remis: +2 pkt
    //   - poprawny MVP:               +3 pkt
    // Gracze, którzy grali w rozliczanym meczu, nie dostają punktów za swój kupon.
    void SettleTyperMatch(int redScore, int blueScore, string mvpKey, string mvpNick, Dictionary<string, MatchPlayerAgg> matchMap, bool isFinal)
    {
        // Betting is unlocked even when there are no bets to settle, so the next match can take
        // bets either way.
        typerBettingLocked = false;
        if (currentMatchBets == null || currentMatchBets.Count == 0) return;

        if (typerLeaderboard != null)
        {
            // Every row's last gain is zeroed first, so rows whose owner had no bet this match
            // show 0 instead of an older gain.
            for (int i = 0; i < typerLeaderboard.Count; i++) typerLeaderboard[i].lastDelta = 0;
        }

        // Outcome is encoded as 1 for a red win, -1 for a blue win and 0 for a draw, so a bet and
        // the result compare with one equality test.
        int actualOutcome = redScore > blueScore ? 1 : (blueScore > redScore ? -1 : 0);
        int multiplier = isFinal ? 2 : 1;
        int settledCount = 0;
        string mvpText = string.IsNullOrEmpty(mvpNick) ? "-" : "^0" + mvpNick + "^0";

        for (int i = 0; i < currentMatchBets.Count; i++)
        {
            TyperBet bet = currentMatchBets[i];
            if (bet == null || string.IsNullOrEmpty(bet.bettorKey)) continue;
            // Someone who played in this match is skipped entirely: no points, no bet counted and
            // no streak change, and their coupon is dropped by the Clear below.
            if (matchMap != null && matchMap.ContainsKey(bet.bettorKey)) continue;

            TyperLeaderboardEntry entry = GetOrCreateTyperEntry(bet.bettorKey, bet.bettorNick);
            int gained = 0;
            int betOutcome = bet.redScore > bet.blueScore ? 1 : (bet.blueScore > bet.redScore ? -1 : 0);
            bool exact = bet.redScore == redScore && bet.blueScore == blueScore;
            bool winner = betOutcome == actualOutcome;
            bool mvpHit = !string.IsNullOrEmpty(bet.mvpKey) && !string.IsNullOrEmpty(mvpKey) && bet.mvpKey == mvpKey;

            // An exact score excludes the winner bonus. Example for a 3-1 result outside a final:
            // a 3-1 bet gets 5, a 2-0 bet gets 2, and a 2-0 bet with the right MVP gets 2+3 = 5.
            // In a final that last bet gets 4+6 = 10.
            if (exact)
            {
                gained += 5 * multiplier;
                entry.exactHits++;
                // An exact hit also counts as a correct winner, so winnerHits is always at least
                // exactHits.
                entry.winnerHits++;
            }
            else if (winner)
            {
                gained += 2 * multiplier;
                entry.winnerHits++;
            }
            if (mvpHit)
            {
                gained += 3 * multiplier;
                entry.mvpHits++;
            }

            entry.points += gained;
            entry.totalBets++;
            entry.lastDelta = gained;
            // Any gain, even from the MVP alone, extends the streak; a zero-point bet resets it.
            if (gained > 0)
            {
                entry.currentStreak++;
                if (entry.currentStreak > entry.bestStreak) entry.bestStreak = entry.currentStreak;
            }
            else entry.currentStreak = 0;
            settledCount++;

            // The private summary goes only to bettors still online; offline bettors are scored
            // silently.
            int onlineIdx = FindOnlinePlayerIndexByKey(bet.bettorKey);
            if (onlineIdx >= 0)
            {
                string finalTag = isFinal ? " (FINAŁ x2!)" : string.Empty;
                if (gained > 0)
                    SendPrivateSystemLine(onlineIdx, string.Format(CultureInfo.InvariantCulture,
                        "^2[TYPER] ^0Wynik ^1{0}^0:^3{1} ^0| ^4MVP: {2} ^0-> Twój kupon: ^2+{3} pkt{4} ^0(łącznie: ^4{5} pkt^0)",
                        redScore, blueScore, mvpText, gained, finalTag, entry.points));
                else
                    SendPrivateSystemLine(onlineIdx, string.Format(CultureInfo.InvariantCulture,
                        "^4[TYPER] ^0Wynik ^1{0}^0:^3{1} ^0| ^4MVP: {2} ^0-> tym razem 0 pkt (łącznie: {3} pkt).",
                        redScore, blueScore, mvpText, entry.points));
            }
        }

        // Bets are cleared whether or not anything was settled, so bets by players who turned out
        // to play do not carry over.
        currentMatchBets.Clear();
        // The match counter, sort, save and last-result text happen only when at least one bet was
        // actually scored.
        if (settledCount > 0)
        {
            typerMatchesSettled++;
            SortTyperLeaderboard();
            SaveCareerStats();
            typerLastResultText = string.Format(CultureInfo.InvariantCulture,
                "Ostatni mecz: ^1RED {0}^0:^3{1} BLUE ^0| ^4MVP: {2} ^0| Kuponów: {3}{4}",
                redScore, blueScore, mvpText, settledCount, isFinal ? " ^4[FINAŁ x2]^0" : string.Empty);
        }
    }

    void ResetTyperLeaderboardServer()
    {
        // Only the server or host owns the table; a client returns without touching it.
        if (Network.isClient) return;
        if (typerLeaderboard != null) typerLeaderboard.Clear();
        if (currentMatchBets != null) currentMatchBets.Clear();
        typerMatchesSettled = 0;
        typerLastResultText = string.Empty;
        // forceHistorySave is raised only for the duration of this one save and lowered straight
        // after.
        forceHistorySave = true;
        SaveCareerStats();
        forceHistorySave = false;
        BroadcastTyperTournamentState();
        ShowStatsToast("✓ Zresetowano tabelę typerów pokoju", 2.2f);
    }

    void HandleBetCommand(int senderIndex, CPlayer sender, string arg)
    {
        // Only spectators may bet; anyone on a team is refused before any parsing.
        if (sender.team != Team.Spec)
        {
            SendPrivateSystemLine(senderIndex, "^1[TYPER] ^0Grasz w tym meczu — obstawiać mogą wyłącznie Obserwatorzy (Spec)!");
            return;
        }
        if (IsTyperBettingClosed())
        {
            SendPrivateSystemLine(senderIndex, "^1[TYPER] ^0Zakłady zamknięte — obstawiać można tylko przed startem meczu!");
            return;
        }

        // The normalized nick is the bettor's identity for the bet and the ranking; a nick that
        // normalizes to empty cannot bet.
        string bettorKey = NormalizeNickKey(sender.nick);
        if (string.IsNullOrEmpty(bettorKey)) return;
        if (currentMatchBets == null) currentMatchBets = new List<TyperBet>();

        if (string.IsNullOrEmpty(arg))
        {
            SendPrivateSystemLine(senderIndex, "^4[TYPER] ^0Użycie: ^2!bet 3-1 #id ^0(lub nick) | ^2!bet mvp #id ^0| ^2!bet clear");
            SendTyperPlayersIdListPrivate(senderIndex);
            return;
        }

        // The lowered copy is used only for keyword matching. Nick arguments are cut from the
        // original arg so their case is kept.
        string a = arg.ToLowerInvariant();
        // Clearing comes before the team-count check, so a coupon can be withdrawn even when a
        // team has emptied.
        if (a == "clear" || a == "usun" || a == "anuluj" || a == "del")
        {
            bool removed = false;
            // The loop walks backwards so RemoveAt does not skip the next element, and every bet
            // with this key is removed.
            for (int i = currentMatchBets.Count - 1; i >= 0; i--)
            {
                if (currentMatchBets[i].bettorKey == bettorKey)
                {
                    currentMatchBets.RemoveAt(i);
                    removed = true;
                }
            }
            if (removed) 
            {
                SendPrivateSystemLine(senderIndex, "^4[TYPER] ^0Usunięto Twój kupon na ten mecz.");
                BroadcastTyperTournamentState();
            }
            else SendPrivateSystemLine(senderIndex, "^4[TYPER] ^0Nie masz obecnie postawionego kuponu.");
            return;
        }

        // Obstawiać można dopiero, gdy w RED i BLUE jest co najmniej po jednym graczu.
        int redCountAtBet = 0, blueCountAtBet = 0;
        // Only existing player slots count; spectators and other teams are ignored.
        for (int i = 0; i < GameManager.instance.players.Length; i++)
        {
            CPlayer cp = GameManager.instance.players[i];
            if (cp == null || !cp.exist) continue;
            if (cp.team == Team.Red) redCountAtBet++;
            else if (cp.team == Team.Blue) blueCountAtBet++;
        }
        if (redCountAtBet == 0 || blueCountAtBet == 0)
        {
            SendPrivateSystemLine(senderIndex, "^4[TYPER] ^0Poczekaj aż w drużynach RED i BLUE będzie minimum po 1 graczu.");
            return;
        }

        if (a == "mvp")
        {
            SendPrivateSystemLine(senderIndex, "^4[TYPER] ^0Wybierz MVP po numerze ID: ^2!bet mvp #id ^0(lub przy typie: ^2!bet 3-1 #id^0)");
            SendTyperPlayersIdListPrivate(senderIndex);
            return;
        }

        // Sets only the MVP on an existing coupon and keeps its score. The offset 4 equals the
        // length of "mvp ".
        if (a.StartsWith("mvp "))
        {
            string mvpArgStr = arg.Substring(4).Trim();
            TyperBet existingBet = null;
            for (int i = 0; i < currentMatchBets.Count; i++)
            {
                if (currentMatchBets[i].bettorKey == bettorKey) { existingBet = currentMatchBets[i]; break; }
            }
            if (existingBet == null)
            {
                SendPrivateSystemLine(senderIndex, "^4[TYPER] ^0Najpierw podaj wynik, np.: ^2!bet 3-1 " + mvpArgStr);
                return;
            }
            int mvpIdx = ResolvePlayerIndex(mvpArgStr);
            // In both MVP paths ResolvePlayerIndex returning -2 means several players matched; any
            // other negative value means none matched.
            if (mvpIdx == -2)
            {
                SendPrivateSystemLine(senderIndex, "^1[TYPER] ^0Pasuje kilku graczy na MVP — użyj numeru #id:");
                SendTyperPlayersIdListPrivate(senderIndex);
                return;
            }
            if (mvpIdx < 0)
            {
                SendPrivateSystemLine(senderIndex, "^1[TYPER] ^0Nie znaleziono gracza: " + mvpArgStr + " — użyj numeru #id:");
                SendTyperPlayersIdListPrivate(senderIndex);
                return;
            }
            CPlayer mvpPlayer = GameManager.instance.players[mvpIdx];
            // The MVP must be on RED or BLUE at the time of betting; a spectator cannot be picked.
            if (mvpPlayer.team != Team.Red && mvpPlayer.team != Team.Blue)
            {
                SendPrivateSystemLine(senderIndex, "^1[TYPER] ^0Wybrany MVP musi grać w drużynie RED lub BLUE!");
                return;
            }
            existingBet.mvpKey = NormalizeNickKey(mvpPlayer.nick);
            existingBet.mvpNick = mvpPlayer.nick;

            SendPrivateSystemLine(senderIndex, string.Format(CultureInfo.InvariantCulture,
                "^2[TYPER] ^0Zaktualizowano kupon: ^1RED {0}^0:^3{1} BLUE ^0| ^4MVP: ^0{2}^0",
                existingBet.redScore, existingBet.blueScore, mvpPlayer.nick));
            BroadcastTyperTournamentState();
            return;
        }

        // Parsowanie "3-1" lub "3-1 NickMvp"
        int sep = arg.IndexOf(' ');
        // The first space splits the score token from the rest. For "3-1 #4" the score part is
        // "3-1" and the rest is "#4".
        string scorePart = sep > 0 ? arg.Substring(0, sep).Trim() : arg.Trim();
        string restPart = sep > 0 ? arg.Substring(sep + 1).Trim() : string.Empty;

        int rParsed = -1, bParsed = -1;
        string mvpArg = string.Empty;

        int dash = scorePart.IndexOf('-');
        // A colon is tried only when there is no dash, so "3:1" also works.
        if (dash < 0) dash = scorePart.IndexOf(':');
        // The separator must have a digit side on both ends. "3-1" gives red 3 and blue 1, and
        // everything after the first space is the MVP argument.
        if (dash > 0 && dash < scorePart.Length - 1)
        {
            rParsed = ParseIntSafe(scorePart.Substring(0, dash), -1);
            bParsed = ParseIntSafe(scorePart.Substring(dash + 1), -1);
            mvpArg = restPart;
        }
        else if (!string.IsNullOrEmpty(restPart))
        {
            int sp2 = restPart.IndexOf(' ');
            string maybeB = sp2 > 0 ? restPart.Substring(0, sp2).Trim() : restPart.Trim();
            rParsed = ParseIntSafe(scorePart, -1);
            bParsed = ParseIntSafe(maybeB, -1);
            mvpArg = sp2 > 0 ? restPart.Substring(sp2 + 1).Trim() : string.Empty;
        }

        // Parse failures stay at -1, so this one range check rejects both unreadable input and
        // scores outside 0..99.
        if (rParsed < 0 || rParsed > 99 || bParsed < 0 || bParsed > 99)
        {
            SendPrivateSystemLine(senderIndex, "^1[TYPER] ^0Podaj wynik od 0 do 99, np.: ^2!bet 3-1 ^0lub ^2!bet 3-1 NickMVP");
            return;
        }

        // With no MVP argument both fields stay empty, so a later plain "!bet 2-0" overwrites an
        // MVP chosen earlier.
        string mvpKey = string.Empty, mvpNick = string.Empty;
        if (!string.IsNullOrEmpty(mvpArg))
        {
            int mvpIdx = ResolvePlayerIndex(mvpArg);
            if (mvpIdx == -2)
            {
                SendPrivateSystemLine(senderIndex, "^1[TYPER] ^0Pasuje kilku graczy na MVP — użyj numeru #id:");
                SendTyperPlayersIdListPrivate(senderIndex);
                return;
            }
            if (mvpIdx < 0)
            {
                SendPrivateSystemLine(senderIndex, "^1[TYPER] ^0Nie znaleziono gracza na MVP: " + mvpArg + " — użyj numeru #id:");
                SendTyperPlayersIdListPrivate(senderIndex);
                return;
            }
            CPlayer mvpP = GameManager.instance.players[mvpIdx];
            if (mvpP.team != Team.Red && mvpP.team != Team.Blue)
            {
                SendPrivateSystemLine(senderIndex, "^1[TYPER] ^0Wybrany MVP musi grać w drużynie RED lub BLUE!");
                return;
            }
            mvpKey = NormalizeNickKey(mvpP.nick);
            mvpNick = mvpP.nick;
        }

        // Each bettor has at most one coupon per match; betting again updates the same object
        // instead of adding a second one.
        TyperBet bet = null;
        for (int i = 0; i < currentMatchBets.Count; i++) if (currentMatchBets[i].bettorKey == bettorKey) { bet = currentMatchBets[i]; break; }
        if (bet == null) { bet = new TyperBet(); bet.bettorKey = bettorKey; currentMatchBets.Add(bet); }

        // The nick is refreshed on every bet, so the coupon shows the bettor's current spelling.
        bet.bettorNick = sender.nick;
        bet.redScore = rParsed;
        bet.blueScore = bParsed;
        bet.mvpKey = mvpKey;
        bet.mvpNick = mvpNick;

        string mvpText = string.IsNullOrEmpty(mvpNick) ? "brak" : "^0" + mvpNick + "^0";
        SendPrivateSystemLine(senderIndex, string.Format(CultureInfo.InvariantCulture,
            "^2[TYPER] ^0Twój kupon: ^1RED {0}^0:^3{1} BLUE ^0| ^4MVP: {2}", rParsed, bParsed, mvpText));
        BroadcastTyperTournamentState();
    }

    void HandleTyperCommand(int senderIndex, CPlayer sender)
    {
        string bettorKey = NormalizeNickKey(sender.nick);
        // The same closed check as in HandleBetCommand decides the status label and whether the ID
        // list is sent.
        bool closed = IsTyperBettingClosed();
        // The coupon count includes every bettor, not only the caller.
        int betsCount = currentMatchBets != null ? currentMatchBets.Count : 0;
        string myBet = "brak";
        if (currentMatchBets != null)
        {
            for (int i = 0; i < currentMatchBets.Count; i++)
            {
                if (currentMatchBets[i].bettorKey == bettorKey)
                {
                    TyperBet tb = currentMatchBets[i];
                    string mvpTx = string.IsNullOrEmpty(tb.mvpNick) ? "-" : "^0" + tb.mvpNick + "^0";
                    myBet = string.Format(CultureInfo.InvariantCulture, "^2{0}:{1} ^0(MVP: {2}^0)", tb.redScore, tb.blueScore, mvpTx);
                    break;
                }
            }
        }

        SendPrivateSystemLine(senderIndex, string.Format(CultureInfo.InvariantCulture,
            "^4[TYPER - WIDOK PRYWATNY] ^0Zakłady: {0} ^0| Kuponów: ^4{1} ^0| Twój typ: ^2{2}",
            closed ? "^1ZAMKNIĘTE" : "^2OTWARTE", betsCount, myBet));

        if (!closed)
        {
            SendTyperPlayersIdListPrivate(senderIndex);
        }

        if (!string.IsNullOrEmpty(typerLastResultText))
            SendPrivateSystemLine(senderIndex, "^4[TYPER] ^0" + typerLastResultText);

        // A null table is reported as empty, so the code below can index it safely.
        if (typerLeaderboard == null || typerLeaderboard.Count == 0)
        {
            SendPrivateSystemLine(senderIndex, "^4[TYPER] ^0Tabela jest pusta. Jako Obserwator przed meczem wpisz: ^2!bet 3-1 NickMVP");
            return;
        }

        // Top 8 oraz własna pozycja, jeśli jest poza top.
        int top = Mathf.Min(8, typerLeaderboard.Count);
        // myPos stays -1 when the caller has no row, and the extra line below is then skipped.
        int myPos = -1;
        for (int i = 0; i < typerLeaderboard.Count; i++)
        {
            if (typerLeaderboard[i].key == bettorKey) { myPos = i; break; }
        }

        for (int i = 0; i < top; i++)
        {
            TyperLeaderboardEntry e = typerLeaderboard[i];
            // A streak is shown only from two scoring bets in a row upward.
            string streakStr = e.currentStreak >= 2 ? " | Seria:" + e.currentStreak : string.Empty;
            SendPrivateSystemLine(senderIndex, string.Format(CultureInfo.InvariantCulture,
                "^4#{0} ^0{1}^0 — ^2{2} pkt ^0(Dokł:{3} Zwyc:{4} MVP:{5}{6})",
                i + 1, e.nick ?? string.Empty, e.points, e.exactHits, e.winnerHits, e.mvpHits, streakStr));
        }

        // The own-position line appears only for rows ranked below the top 8; players inside the
        // top 8 already saw themselves.
        if (myPos >= top)
        {
            TyperLeaderboardEntry me = typerLeaderboard[myPos];
            SendPrivateSystemLine(senderIndex, string.Format(CultureInfo.InvariantCulture,
                "^4Twoja pozycja: #{0} ^0— ^2{1} pkt ^0(Dokł:{2} Zwyc:{3} MVP:{4})",
                myPos + 1, me.points, me.exactHits, me.winnerHits, me.mvpHits));
        }
    }

    // Zapis gracza do turnieju (!join)
    void HandleJoinCommand(int senderIndex, CPlayer sender)
    {
        // Signups are accepted only in state 1, while the host has signups open.
        if (tourneyState != 1)
        {
            SendPrivateSystemLine(senderIndex, "^4[TURNIEJ] ^0Zapisy do turnieju nie są obecnie otwarte.");
            return;
        }

        string key = NormalizeNickKey(sender.nick);
        // A false result covers both an existing signup, whose nick is refreshed, and an empty
        // key.
        if (TourneyAddSignup(key, sender.nick))
        {
            SendPrivateSystemLine(senderIndex, string.Format(CultureInfo.InvariantCulture,
                "^2[TURNIEJ {0}v{0}] ^0Zapisano Cię do turnieju! (Zapisanych: ^4{1}^0)", tourneyTeamSize, tourneySignups.Count));
            BroadcastTyperTournamentState();
        }
        else
        {
            SendPrivateSystemLine(senderIndex, "^4[TURNIEJ] ^0Jesteś już zapisany do turnieju.");
        }
    }

    // Wypisanie się z zapisów na turniej (!leave)
    void HandleLeaveCommand(int senderIndex, CPlayer sender)
    {
        // Leaving is allowed only during open signups, so a player cannot drop out of a generated
        // bracket.
        if (tourneyState != 1)
        {
            SendPrivateSystemLine(senderIndex, "^4[TURNIEJ] ^0Wypisać się można tylko w trakcie otwartych zapisów.");
            return;
        }

        string key = NormalizeNickKey(sender.nick);
        if (TourneyRemoveSignup(key))
        {
            SendPrivateSystemLine(senderIndex, string.Format(CultureInfo.InvariantCulture,
                "^4[TURNIEJ] ^0Wypisano Cię z zapisów. (Zapisanych: ^4{0}^0)", tourneySignups.Count));
            BroadcastTyperTournamentState();
        }
        else
        {
            SendPrivateSystemLine(senderIndex, "^4[TURNIEJ] ^0Nie jesteś na liście zapisanych.");
        }
    }

    // Zarządzanie turniejem (Host / Headadmin) oraz podgląd statusu dla wszystkich
    void HandleTurniejCommand(int senderIndex, CPlayer sender, string arg, bool isHost)
    {
        // Any non-empty argument is a management action and needs host rights; with no argument
        // everyone gets the status view.
        string a = string.IsNullOrEmpty(arg) ? string.Empty : arg.ToLowerInvariant().Trim();

        if (!string.IsNullOrEmpty(a))
        {
            if (!isHost)
            {
                SendPrivateSystemLine(senderIndex, "^1[TURNIEJ] ^0Tylko Host lub Headadmin może zarządzać turniejem. Wpisz ^2!turniej ^0aby sprawdzić status, lub ^2!ha ^0po listę uprawnień.");
                return;
            }

            if (a == "1v1" || a == "1") { TourneyOpenSignups(1); return; }
            if (a == "2v2" || a == "2") { TourneyOpenSignups(2); return; }
            if (a == "3v3" || a == "3") { TourneyOpenSignups(3); return; }

            if (a == "all")
            {
                TourneySignupAll();
                return;
            }

            if (a == "start")
            {
                string errStart;
                // TourneyGenerateBracket reports why it refused through its out string, which is
                // passed straight to the caller.
                if (!TourneyGenerateBracket(out errStart))
                    SendPrivateSystemLine(senderIndex, "^1[TURNIEJ] ^0" + errStart);
                return;
            }
            else if (a == "stop" || a == "reset" || a == "anuluj")
            {
                TourneyReset(true);
                return;
            }

            SendPrivateSystemLine(senderIndex, "^4[TURNIEJ] ^0Użycie: ^2!cup 1v ^0| ^2!cup 2v ^0| ^2!cup 3v ^0| ^2!cup start ^0| ^2!cup stop");
            return;
        }

        // The status view follows tourneyState: 0 none, 1 signups, 3 finished, and any other value
        // lists the bracket.
        if (tourneyState == 0)
        {
            SendPrivateSystemLine(senderIndex, "^4[TURNIEJ] ^0Brak aktywnego turnieju. Host lub Headadmin może otworzyć zapisy: ^2!cup 1v ^0| ^2!cup 2v ^0| ^2!cup 3v");
        }
        else if (tourneyState == 1)
        {
            int signupsCount = tourneySignups != null ? tourneySignups.Count : 0;
            // The minimum shown is two full teams, e.g. 4 players for 2v2.
            int minP = tourneyTeamSize * 2;
            SendPrivateSystemLine(senderIndex, string.Format(CultureInfo.InvariantCulture,
                "^4[TURNIEJ {0}v{0}] ^0Trwają zapisy ({1} graczy, min. {2}). Wpisz ^2!join ^0lub ^1!leave^0.", tourneyTeamSize, signupsCount, minP));
        }
        else if (tourneyState == 3)
        {
            SendPrivateSystemLine(senderIndex, string.Format(CultureInfo.InvariantCulture, "^2[TURNIEJ {0}v{0} - ZAKOŃCZONY]^0", tourneyTeamSize));
            string w = TourneyGetTeamDisplayChat(TourneyGetWinnerOfFinalTeamId(), "^2");
            string r = TourneyGetTeamDisplayChat(TourneyGetLoserOfFinalTeamId(), "^4");
            string b = TourneyGetTeamDisplayChat(TourneyGetThirdPlaceTeamId(), "^3");
            // A place is printed only when its team display is neither empty nor "-", so a bracket
            // without a third-place match shows no bronze line.
            if (!string.IsNullOrEmpty(w) && w != "-") SendPrivateSystemLine(senderIndex, "^2  🥇 1. MIEJSCE: ^0" + w);
            if (!string.IsNullOrEmpty(r) && r != "-") SendPrivateSystemLine(senderIndex, "^4  🥈 2. MIEJSCE: ^0" + r);
            if (!string.IsNullOrEmpty(b) && b != "-") SendPrivateSystemLine(senderIndex, "^3  🥉 3. MIEJSCE: ^0" + b);
        }
        else
        {
            SendPrivateSystemLine(senderIndex, string.Format(CultureInfo.InvariantCulture, "^4[TURNIEJ {0}v{0} - DRABINKA] ^0Drużyn: ^4{1}",
                tourneyTeamSize, tourneyTeams != null ? tourneyTeams.Count : 0));
            // At most 6 pending matches are listed to keep the private chat short.
            int shown = 0;
            if (tourneyMatches != null)
            {
                for (int i = 0; i < tourneyMatches.Count && shown < 6; i++)
                {
                    TourneyMatch m = tourneyMatches[i];
                    // Only unfinished matches with both teams set (ids above zero) are listed, so
                    // slots still waiting for a winner are hidden.
                    if (!m.finished && m.teamAId > 0 && m.teamBId > 0)
                    {
                        string tA = TourneyGetTeamDisplayChat(m.teamAId, "^1");
                        string tB = TourneyGetTeamDisplayChat(m.teamBId, "^3");
                        // The match whose index equals tourneyActiveMatchIdx is marked as the one
                        // on the pitch.
                        string lbl = (i == tourneyActiveMatchIdx) ? " ^2[NA BOISKU]" : string.Empty;
                        string rName = m.isThirdPlace ? "O 3. MIEJSCE" : TourneyGetRoundName(m.round);
                        SendPrivateSystemLine(senderIndex, string.Format(CultureInfo.InvariantCulture,
                            "^4[{0}] {1} ^0vs {2}{3}", rName, tA, tB, lbl));
                        shown++;
                    }
                }
            }
        }
    }
    // --- Pomocnicze metody turnieju ---
    bool TourneyAddSignup(string key, string nick)
    {
        // An empty key is refused, so one signup cannot match every unnamed player.
        if (string.IsNullOrEmpty(key)) return false;
        if (tourneySignups == null) tourneySignups = new List<TourneySignup>();
        for (int i = 0; i < tourneySignups.Count; i++)
        {
            // A duplicate key keeps the original entry and only updates its nick; the false result
            // tells the caller no new signup was made.
            if (tourneySignups[i].key == key) { tourneySignups[i].nick = nick; return false; }
        }
        TourneySignup s = new TourneySignup { key = key, nick = nick };
        tourneySignups.Add(s);
        return true;
    }

    bool TourneyRemoveSignup(string key)
    {
        if (string.IsNullOrEmpty(key) || tourneySignups == null) return false;
        // Removes at most one entry, the last one with this key, and reports whether anything was
        // removed.
        for (int i = tourneySignups.Count - 1; i >= 0; i--)
        {
            if (tourneySignups[i].key == key) { tourneySignups.RemoveAt(i); return true; }
        }
        return false;
    }

    void TourneyOpenSignups(int teamSize)
    {
        // The Randomy check runs before the client check, so the refusal messages are sent
        // wherever this is called.
        if (IsRandomyModeActive())
        {
            SendChatSystemLine("^1[TURNIEJ] ^0RANDOMY są aktywne — zakończ je przed startem turnieju.");
            ShowStatsToast("RANDOMY aktywne — najpierw je zakończ.", 3.0f);
            return;
        }
        if (Network.isClient) return;

        // Team size is clamped to 1..3, so any value outside that range becomes 1v1 or 3v3.
        tourneyTeamSize = Mathf.Clamp(teamSize, 1, 3);
        // Opening signups wipes the whole previous tournament: played nicks, rounds, active and
        // pending matches, champion, signups, teams and matches, with lists created if they were
        // null.
        tourneyState = 1;
        if (tourneyPlayedNicks == null) tourneyPlayedNicks = new List<string>();
        tourneyPlayedNicks.Clear();
        tourneyTotalRounds = 0;
        tourneyActiveMatchIdx = -1;
        tourneyPendingAutoStageIdx = -1;
        tourneyAutoStageAt = -1f;
        tourneyChampionName = string.Empty;
        if (tourneySignups == null) tourneySignups = new List<TourneySignup>();
        tourneySignups.Clear();
        if (tourneyTeams == null) tourneyTeams = new List<TourneyTeam>();
        tourneyTeams.Clear();
        if (tourneyMatches == null) tourneyMatches = new List<TourneyMatch>();
        tourneyMatches.Clear();

        // Room limits are applied only after the state is reset and the team size is set.
        ApplyTourneyLimitsToRoom(false);

        // The announcement names a goal limit for 1v1 and a time limit for larger teams.
        string limMsg = (tourneyTeamSize <= 1) ? "limit: 8 goli" : "limit: 3 min";
        SendChatSystemLine(string.Format(CultureInfo.InvariantCulture,
            "^4[TURNIEJ {0}v{0}] ^0Host otworzył zapisy ({1})! Wpisz ^2!join ^0aby dołączyć.", tourneyTeamSize, limMsg));
        BroadcastTyperTournamentState();
    }

    void TourneyReset(bool announce)
    {
        // These three fields are cleared before the client check, so they reset on clients too;
        // everything below is reset only on the server.
        tourneyQuietChanges = false;
        tourneyAssignAt = -1f;
        tourneyAssignMatchIdx = -1;

        if (Network.isClient) return;

        tourneyState = 0;
        if (tourneyPlayedNicks != null) tourneyPlayedNicks.Clear();
        tourneyTotalRounds = 0;
        tourneyActiveMatchIdx = -1;
        tourneyPendingAutoStageIdx = -1;
        tourneyAutoStageAt = -1f;
        // Default score and time limits go back to 0 together with the rest of the tournament
        // state.
        tourneyDefaultScoreLim = 0;
        tourneyDefaultTimeLim = 0;
        tourneyChampionName = string.Empty;
        if (tourneySignups != null) tourneySignups.Clear();
        if (tourneyTeams != null) tourneyTeams.Clear();
        if (tourneyMatches != null) tourneyMatches.Clear();

        if (announce) SendChatSystemLine("^4[TURNIEJ] ^0Host zamknął/zresetował turniej.");
        // The broadcast is sent even without an announcement, so clients always learn that the
        // tournament is gone.
        BroadcastTyperTournamentState();
    }

    // Szacowana siła zapisanego gracza: statystyki pokoju, potem historia, w ostateczności 6.0
    float GetSignupPowerEstimate(string key)
    {
        StatsManager.RoomPlayerStats rp = FindPlayerInPool(key, false);
        // A record with zero matches counts as missing, so an empty room entry does not hide a
        // useful history entry.
        if (rp != null && rp.matches > 0) return rp.PowerScore;
        StatsManager.RoomPlayerStats hp = FindPlayerInPool(key, true);
        if (hp != null && hp.matches > 0) return hp.PowerScore;
        return 6.0f;
    }

}
