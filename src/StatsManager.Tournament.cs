/*
 * Runs a host-side knockout tournament and draws its betting/tournament window.
 * TourneyGenerateBracket turns sign-ups into at most 16 teams and builds every round's match list
 * at once. Later-round slots start as placeholders: -1 means the team is not known yet, and
 * teamBId 0 marks a bye. TourneyStageMatch puts one match on the pitch. TourneyOnLiveMatchFinished
 * records the red/blue score and calls TourneyAdvanceWinner, which fills next-round slots and then
 * queues the next match three seconds later through tourneyPendingAutoStageIdx and
 * tourneyAutoStageAt. The IMGUI window needs InitTyperStyles to run after the shared stats styles
 * it copies.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;

public partial class StatsManager : MonoBehaviour {
    /// <summary>
    /// Returns false with a chat-ready error instead of throwing. It fills tourneyTeams and
    /// tourneyMatches from scratch, switches to LIVE and stages the first playable match. Team ids
    /// start at 1, because 0 means bye and negative values mean TBD everywhere else in the bracket
    /// code.
    /// </summary>
    private bool TourneyGenerateBracket(out string error) {
        error = string.Empty;
        if (Network.isClient) {
            error = "Tylko Host może uruchomić drabinkę.";
            return false;
        }

        // Two full teams are the minimum. For 2v2 that means four sign-ups; three would fail here
        // with the required and registered counts in the message.
        if (tourneySignups == null || tourneySignups.Count < tourneyTeamSize * 2) {
            error = string.Format("Za mało graczy dla {0}v{0} (wymagane min. {1}, zapisanych: {2}).", tourneyTeamSize, tourneyTeamSize * 2, tourneySignups != null ? tourneySignups.Count : 0);
            return false;
        }

        // Integer division drops players who cannot fill a whole team. With 11 sign-ups in 3v3
        // this gives 3 teams and 9 required players, and the other 2 are reported as reserve. The
        // cap keeps the bracket at 16 teams or fewer.
        int maxTeamsPossible = tourneySignups.Count / tourneyTeamSize;
        if (maxTeamsPossible > 16) maxTeamsPossible = 16;
        
        int requiredPlayers = maxTeamsPossible * tourneyTeamSize;
        // Works on a copy, so the order of tourneySignups is never changed by the shuffle or the
        // sort.
        List<TourneySignup> shuffled = new List<TourneySignup>();
        for (int i = 0; i < tourneySignups.Count; i++) shuffled.Add(tourneySignups[i]);
        
        // Seeds with the XOR of a GUID hash, the tick count and the low 31 bits of UTC ticks. The
        // same generator is reused for the bye slot and the seeding shuffle further down.
        System.Random rng = new System.Random(Guid.NewGuid().GetHashCode() ^ Environment.TickCount ^ (int)(DateTime.UtcNow.Ticks & 0x7FFFFFFFL));
        // Fisher–Yates shuffle: each position i swaps with a random index in 0..i. This randomises
        // who becomes reserve when balancing is off and the order among players the sort does not
        // move.
        for (int i = shuffled.Count - 1; i > 0; i--) {
            int j = rng.Next(0, i + 1);
            var t = shuffled[i]; shuffled[i] = shuffled[j]; shuffled[j] = t;
        }

        // Balansowanie drużyn w 2v2 i 3v3 względem Punktów Mocy (Power Score)
        if (tourneyTeamSize > 1 && tourneyBalanceTeams) {
            // Swap-based descending sort by power estimate. It calls GetSignupPowerEstimate twice
            // per pair, so n sign-ups cost about n² lookups. With balancing on, only the first
            // requiredPlayers after sorting are drafted, so the weakest sign-ups become the
            // reserve.
            for (int i = 0; i < shuffled.Count - 1; i++) {
                for (int j = i + 1; j < shuffled.Count; j++) {
                    if (GetSignupPowerEstimate(shuffled[j].key) > GetSignupPowerEstimate(shuffled[i].key)) {
                        TourneySignup t = shuffled[i];
                        shuffled[i] = shuffled[j];
                        shuffled[j] = t;
                    }
                }
            }
        }

        // Tworzenie pustych drużyn
        if (tourneyTeams == null) tourneyTeams = new List<TourneyTeam>();
        // Clearing and recreating the teams invalidates any earlier team ids still held by old
        // matches, which is why tourneyMatches is also cleared below.
        tourneyTeams.Clear();
        for (int i = 0; i < maxTeamsPossible; i++) {
            TourneyTeam tm = new TourneyTeam();
            tm.id = i + 1;
            tourneyTeams.Add(tm);
        }

        // Dobór graczy do drużyn
        if (tourneyTeamSize > 1 && tourneyBalanceTeams) {
            // Snake draft: even passes fill teams left to right, odd passes right to left. With 4
            // teams in 2v2, k=0..3 go to teams 0,1,2,3 and k=4..7 go to teams 3,2,1,0, so the
            // strongest player is paired with the eighth.
            for (int k = 0; k < requiredPlayers; k++) {
                int roundIdx = k / maxTeamsPossible;
                int posInRound = k % maxTeamsPossible;
                // roundIdx counts completed passes over all teams, not bracket rounds.
                int teamSel = (roundIdx % 2 == 0) ? posInRound : (maxTeamsPossible - 1 - posInRound);
                tourneyTeams[teamSel].memberKeys.Add(shuffled[k].key);
                tourneyTeams[teamSel].memberNicks.Add(shuffled[k].nick);
            }
        } else {
            for (int i = 0; i < maxTeamsPossible; i++) {
                for (int j = 0; j < tourneyTeamSize; j++) {
                    // Without balancing, teams take consecutive blocks of the shuffled list: team
                    // i gets indices i*size up to i*size+size-1.
                    TourneySignup sig = shuffled[i * tourneyTeamSize + j];
                    tourneyTeams[i].memberKeys.Add(sig.key);
                    tourneyTeams[i].memberNicks.Add(sig.nick);
                }
            }
        }

        // Nazwy drużyn: w 1v1 = nick; w 2v2/3v3 = „T1: a + b + c”
        for (int i = 0; i < tourneyTeams.Count; i++) {
            TourneyTeam tm = tourneyTeams[i];
            if (tourneyTeamSize == 1 && tm.memberNicks.Count > 0) {
                // In 1v1 the team name is just the single member's nick passed through
                // ColorsToHTML. Larger teams get an id prefix and the converted nicks joined with
                // " + ".
                tm.name = StaticVariables.ColorsToHTML(tm.memberNicks[0], true);
            } else {
                StringBuilder sb = new StringBuilder();
                sb.Append("T").Append(tm.id).Append(": ");
                for (int j = 0; j < tm.memberNicks.Count; j++) {
                    if (j > 0) sb.Append(" + ");
                    string rgb = StaticVariables.ColorsToHTML(tm.memberNicks[j], true);
                    sb.Append(rgb);
                }
                tm.name = sb.ToString();
            }
        }

        // Shuffle drużyn do rozstawienia
        List<int> teamIds = new List<int>();
        // Seeding shuffles a separate list of ids, so bracket position does not follow the team
        // number or the draft order.
        for (int i = 0; i < tourneyTeams.Count; i++) teamIds.Add(tourneyTeams[i].id);
        for (int i = teamIds.Count - 1; i > 0; i--) {
            int j = rng.Next(0, i + 1);
            int t = teamIds[i]; teamIds[i] = teamIds[j]; teamIds[j] = t;
        }

        // Obliczanie struktury drabinki w oparciu o bye system „Automatycznego Wolnego Losu”
        List<int> roundMatchCounts = new List<int>();
        // Lists how many teams enter each round, halving and rounding up. For example, 7 teams
        // gives [7,4,2] (3 rounds), 16 gives [16,8,4,2], and 3 gives [3,2]. Despite its name,
        // roundMatchCounts holds team counts, not match counts.
        int N = maxTeamsPossible;
        while (N > 1) {
            roundMatchCounts.Add(N);
            N = (N + 1) / 2;
        }
        int numRounds = roundMatchCounts.Count;
        // tourneyTotalRounds drives round naming, the final/third-place checks and the end of
        // TourneyAdvanceWinner, so it must be set before any match is advanced.
        tourneyTotalRounds = numRounds;

        if (tourneyMatches == null) tourneyMatches = new List<TourneyMatch>();
        tourneyMatches.Clear();

        int matchIdCounter = 0;
        for (int r = 0; r < numRounds; r++) {
            int matchesInRound = roundMatchCounts[r];
            int mFloor = matchesInRound / 2;
            bool hasOdd = (matchesInRound % 2 == 1);
            // A round with n teams creates n/2 matches plus one extra when n is odd. For 7 teams
            // that is 3 matches and 1 bye, 4 slots in total.
            int slotsToCreateInRound = mFloor + (hasOdd ? 1 : 0);

            if (r == 0) {
                // Only the first round places its bye at a random slot. The bye team is taken from
                // the seeded order at that position.
                int oddRndSlot = hasOdd ? rng.Next(0, slotsToCreateInRound) : -1;
                int teamIdx = 0;
                for (int s = 0; s < slotsToCreateInRound; s++) {
                    TourneyMatch m = new TourneyMatch();
                    m.id = matchIdCounter++;
                    m.round = r;
                    m.slot = s;
                    m.scoreA = -1;
                    m.scoreB = -1;

                    // A first-round bye is created already finished: its winner is teamA and it is
                    // flagged as a walkover, so it never needs staging.
                    if (hasOdd && s == oddRndSlot) {
                        m.teamAId = teamIds[teamIdx++];
                        m.teamBId = 0; // Automatyczny wolny los - bye game
                        m.winnerTeamId = m.teamAId;
                        m.finished = true;
                        m.isWalkover = true;
                    } else {
                        m.teamAId = teamIds[teamIdx++];
                        m.teamBId = teamIds[teamIdx++];
                        m.winnerTeamId = -1;
                        m.finished = false;
                        m.isWalkover = false;
                    }
                    tourneyMatches.Add(m);
                }
            } else {
                // Sloty z oczekujących zwycięzców w rundach pośrednich
                for (int s = 0; s < mFloor; s++) {
                    TourneyMatch m = new TourneyMatch();
                    m.id = matchIdCounter++;
                    m.round = r;
                    m.slot = s;
                    m.teamAId = -1;
                    m.teamBId = -1;
                    m.scoreA = -1;
                    m.scoreB = -1;
                    m.winnerTeamId = -1;
                    m.finished = false;
                    m.isWalkover = false;
                    tourneyMatches.Add(m);
                }
                // The odd-count bye in later rounds is always the last slot. It keeps teamBId 0
                // but stays unfinished with teamAId -1 until TourneyAdvanceWinner picks who
                // receives it.
                if (hasOdd) {
                    TourneyMatch m2 = new TourneyMatch();
                    m2.id = matchIdCounter++;
                    m2.round = r;
                    m2.slot = mFloor;
                    m2.teamAId = -1;
                    m2.teamBId = 0; // Automatyczny wolny los
                    m2.scoreA = -1;
                    m2.scoreB = -1;
                    m2.winnerTeamId = -1;
                    m2.finished = false;
                    m2.isWalkover = false;
                    tourneyMatches.Add(m2);
                }
            }
        }

        // Pre-propagacja wolnego losu (bye) do drugiej rundy, jeśli istnieje
        if (numRounds > 1) {
            int autoWinnerId = -1;
            foreach (var m in tourneyMatches) {
                if (m.round == 0 && m.teamBId == 0 && m.winnerTeamId > 0) {
                    autoWinnerId = m.winnerTeamId;
                    break;
                }
            }
            if (autoWinnerId > 0) {
                foreach (var m in tourneyMatches) {
                    if (m.round == 1 && m.teamBId != 0 && m.teamAId <= 0) {
                        m.teamAId = autoWinnerId;
                        break;
                    }
                }
            }
        }

        // LIVE is state 2. The window labels state 1 as sign-ups and state 3 as finished.
        tourneyState = 2; // LIVE
        tourneyActiveMatchIdx = -1;
        tourneyPendingAutoStageIdx = -1;
        tourneyAutoStageAt = -1.0f;
        tourneyChampionName = string.Empty;

        // The reserve count is sign-ups left out of any team, for example 2 when 11 players sign
        // up for 3v3.
        string restInfo = (shuffled.Count > requiredPlayers) ? string.Format(" (rezerwa: {0})", shuffled.Count - requiredPlayers) : string.Empty;
        SendChatSystemLine(string.Format("^2[TURNIEJ {0}v{0}] ^0Wylosowano drabinkę: ^4{1} drużyn^0{2}! Wpisz ^2!cup ^0lub otwórz okno [F7].", tourneyTeamSize, maxTeamsPossible, restInfo));
        
        // If a playable match exists, it is staged at once, and TourneyStageMatch broadcasts the
        // state itself. Otherwise only the state is broadcast so clients see the new bracket.
        int nextIdx = TourneyFindNextPlayableMatchIdx();
        if (nextIdx >= 0) TourneyStageMatch(nextIdx);
        else BroadcastTyperTournamentState();
        
        return true;
    }

    /// <summary>
    /// Ids of zero or below are bye/TBD markers and return null without searching. Otherwise this
    /// is a linear scan that returns null when no team has the id.
    /// </summary>
    private TourneyTeam TourneyFindTeamById(int teamId) {
        if (teamId <= 0 || tourneyTeams == null) return null;
        for (int i = 0; i < tourneyTeams.Count; i++) {
            if (tourneyTeams[i].id == teamId) return tourneyTeams[i];
        }
        return null;
    }

    /// <summary>
    /// Maps the bracket markers to text: 0 gives the bye label and negative gives "TBD". An id with
    /// no matching team shows as "#" plus the number.
    /// </summary>
    private string TourneyGetTeamDisplayPlain(int teamId) {
        if (teamId == 0) return "WOLNY LOS";
        if (teamId < 0) return "TBD";
        TourneyTeam tm = TourneyFindTeamById(teamId);
        if (tm == null) return "#" + teamId;
        return tm.name;
    }

    private string TourneyGetRoundName(int round) {
        // exponent is the number of rounds left after this one. With 4 total rounds, round 3 is
        // the final, round 2 the semi-final, round 1 the quarter-final and round 0 "RUNDA 1". A
        // value of zero or below also names any later round the final.
        int exponent = tourneyTotalRounds - 1 - round;
        if (exponent <= 0) return "FINAŁ";
        if (exponent == 1) return "PÓŁFINAŁ";
        if (exponent == 2) return "ĆWIERĆFINAŁ";
        return "RUNDA " + (round + 1);
    }

    /// <summary>
    /// Called with a just-decided winner and that match's round and slot. Winning the last round
    /// ends the tournament, unless a third-place match is still waiting. Otherwise the winner goes
    /// into the next round, either directly by slot or, in brackets with byes or uneven counts,
    /// only once the whole round is finished.
    /// </summary>
    private void TourneyAdvanceWinner(int round, int slot, int winnerTeamId) {
        int nextRound = round + 1;
        if (nextRound >= tourneyTotalRounds) {
            tourneyChampionName = TourneyGetTeamDisplayChat(winnerTeamId, "^2");
            // When a third-place match is waiting, the champion is stored but not announced. That
            // match is queued to start three real-time seconds later, and tourneyActiveMatchIdx is
            // cleared so nothing counts as live in the meantime.
            int third = TourneyPendingThirdPlaceIdx();
            if (third >= 0) {
                tourneyActiveMatchIdx = -1;
                SendTourneyLine(string.Format(
                    "^4[TURNIEJ] ^0Finał rozstrzygnięty! Teraz mecz o ^3 3. miejsce^0: {1} ^0vs {2}^0!",
                    string.Empty,
                    TourneyGetTeamDisplayChat(tourneyMatches[third].teamAId, "^1"),
                    TourneyGetTeamDisplayChat(tourneyMatches[third].teamBId, "^3")));
                tourneyPendingAutoStageIdx = third;
                tourneyAutoStageAt = Time.realtimeSinceStartup + 3.0f;
                tourneyQuietChanges = true;
                return;
            }
            SendChatSystemLine(string.Format("^2[TURNIEJ {0}v{0}] ^4★ MISTRZEM TURNIEJU ZOSTAJE: {1} ^4★", tourneyTeamSize, tourneyChampionName));
            TourneyFinishAndSaveHistory();
            return;
        }

        // When the next round is the final, this runs before slots are filled, so a third-place
        // match can exist by the time the final is decided.
        if (nextRound == tourneyTotalRounds - 1) {
            TourneyEnsureThirdPlaceMatch(round);
        }

        List<TourneyMatch> currentRoundMatches = new List<TourneyMatch>();
        List<TourneyMatch> nextRoundMatches = new List<TourneyMatch>();
        bool curHasBye = false;
        bool nextHasBye = false;
        for (int i = 0; i < tourneyMatches.Count; i++) {
            TourneyMatch m = tourneyMatches[i];
            if (m.round == round) {
                currentRoundMatches.Add(m);
                if (m.teamBId == 0) curHasBye = true;
            } else if (m.round == nextRound) {
                nextRoundMatches.Add(m);
                if (m.teamBId == 0) nextHasBye = true;
            }
        }

        // Fast path for clean halving brackets: the winner of slot s goes to next slot s/2, as
        // teamA for even s and teamB for odd s. Slot 5 feeds slot 2 as teamB. This fills slots as
        // results arrive, without waiting for the rest of the round.
        if (!curHasBye && !nextHasBye && currentRoundMatches.Count == nextRoundMatches.Count * 2) {
            int nextSlot = slot / 2;
            bool isTeamA = (slot % 2 == 0);
            for (int i = 0; i < nextRoundMatches.Count; i++) {
                TourneyMatch nm = nextRoundMatches[i];
                if (nm.slot == nextSlot) {
                    if (isTeamA) nm.teamAId = winnerTeamId;
                    else nm.teamBId = winnerTeamId;
                    break;
                }
            }
            return;
        }

        bool allFinished = true;
        for (int i = 0; i < currentRoundMatches.Count; i++) {
            if (!currentRoundMatches[i].finished) { allFinished = false; break; }
        }
        // In the general path nothing moves until every match of the current round is finished.
        // Earlier results in that round are picked up together on the last call.
        if (!allFinished) return;

        // First-round byes are already finished with a winner, so the bye team is collected here
        // too.
        List<int> playWinners = new List<int>();
        for (int i = 0; i < currentRoundMatches.Count; i++) {
            if (currentRoundMatches[i].winnerTeamId > 0) playWinners.Add(currentRoundMatches[i].winnerTeamId);
        }

        List<int> autoWinnersThisRound = new List<int>();
        for (int i = 0; i < tourneyMatches.Count; i++) {
            TourneyMatch m = tourneyMatches[i];
            // Every team that received a bye in this round or an earlier one. Used to avoid giving
            // the same team a second bye.
            if (m.round <= round && m.teamBId == 0 && m.winnerTeamId > 0) {
                if (!autoWinnersThisRound.Contains(m.winnerTeamId)) autoWinnersThisRound.Add(m.winnerTeamId);
            }
        }

        // A fresh generator is seeded the same way as the bracket draw and shuffles the winners
        // before any pairing.
        System.Random r = new System.Random(Guid.NewGuid().GetHashCode() ^ Environment.TickCount ^ (int)(DateTime.UtcNow.Ticks & 0x7FFFFFFFL));
        for (int i = playWinners.Count - 1; i > 0; i--) {
            int j = r.Next(0, i + 1);
            int t = playWinners[i]; playWinners[i] = playWinners[j]; playWinners[j] = t;
        }

        List<TourneyMatch> nextPlayMatches = new List<TourneyMatch>();
        TourneyMatch targetByeNextMatch = null;
        List<int> activeTBDs = new List<int>();
        for (int i = 0; i < nextRoundMatches.Count; i++) {
            TourneyMatch nm = nextRoundMatches[i];
            if (nm.teamBId == 0) targetByeNextMatch = nm;
            else {
                nextPlayMatches.Add(nm);
                // activeTBDs are teams already placed in a next-round match, such as a bye winner
                // pushed forward earlier. They are left out when open slots are filled, so no team
                // appears twice.
                if (nm.teamAId > 0 && !activeTBDs.Contains(nm.teamAId)) activeTBDs.Add(nm.teamAId);
                if (nm.teamBId > 0 && !activeTBDs.Contains(nm.teamBId)) activeTBDs.Add(nm.teamBId);
            }
        }

        // Choosing the next bye gets less strict step by step: first a winner with no earlier bye
        // and not yet placed, then any without an earlier bye, then any not yet placed, then any
        // winner at all. Example with 5 teams: winners W1, W2 and bye team X, where X is already
        // placed; the bye goes to W1 or W2.
        if (targetByeNextMatch != null && playWinners.Count > 0) {
            List<int> candidatesForBye = new List<int>();
            for (int i = 0; i < playWinners.Count; i++) {
                if (!autoWinnersThisRound.Contains(playWinners[i]) && !activeTBDs.Contains(playWinners[i])) candidatesForBye.Add(playWinners[i]);
            }
            if (candidatesForBye.Count == 0) {
                for (int i = 0; i < playWinners.Count; i++) {
                    if (!autoWinnersThisRound.Contains(playWinners[i])) candidatesForBye.Add(playWinners[i]);
                }
            }
            if (candidatesForBye.Count == 0) {
                for (int i = 0; i < playWinners.Count; i++) {
                    if (!activeTBDs.Contains(playWinners[i])) candidatesForBye.Add(playWinners[i]);
                }
            }
            if (candidatesForBye.Count == 0) {
                for (int i = 0; i < playWinners.Count; i++) candidatesForBye.Add(playWinners[i]);
            }

            // The chosen team's bye is closed at once as a finished walkover and removed from the
            // pool for open slots.
            int autoWinnerNext = candidatesForBye[r.Next(0, candidatesForBye.Count)];
            targetByeNextMatch.teamAId = autoWinnerNext;
            targetByeNextMatch.teamBId = 0;
            targetByeNextMatch.finished = true;
            targetByeNextMatch.isWalkover = true;
            targetByeNextMatch.winnerTeamId = autoWinnerNext;
            playWinners.Remove(autoWinnerNext);

            // The new bye winner is also pushed into teamA of the first open match one round
            // further on, as the first-round bye was at setup. In the 5-team case, W1 goes
            // straight into the final as teamA.
            if (nextRound + 1 < tourneyTotalRounds) {
                for (int i = 0; i < tourneyMatches.Count; i++) {
                    TourneyMatch fm = tourneyMatches[i];
                    if (fm.round == nextRound + 1 && fm.teamBId != 0 && fm.teamAId <= 0) {
                        fm.teamAId = autoWinnerNext;
                        break;
                    }
                }
            }
        }

        List<int> availableForOpen = new List<int>();
        // Winners already placed are skipped, then the rest are shuffled and fill empty teamA and
        // teamB slots in match order. Continuing the example, W2 becomes teamB against X.
        for (int i = 0; i < playWinners.Count; i++) if (!activeTBDs.Contains(playWinners[i])) availableForOpen.Add(playWinners[i]);
        for (int i = availableForOpen.Count - 1; i > 0; i--) {
            int j = r.Next(0, i + 1);
            int t = availableForOpen[i]; availableForOpen[i] = availableForOpen[j]; availableForOpen[j] = t;
        }

        int openIdx = 0;
        for (int i = 0; i < nextPlayMatches.Count; i++) {
            TourneyMatch nm = nextPlayMatches[i];
            if (nm.teamAId <= 0 && openIdx < availableForOpen.Count) nm.teamAId = availableForOpen[openIdx++];
            if (nm.teamBId <= 0 && openIdx < availableForOpen.Count) nm.teamBId = availableForOpen[openIdx++];
        }

        SendChatSystemLine(string.Format("^2[TURNIEJ] ^0Wylosowano pary rundy ^4{0}^0!", TourneyGetRoundName(nextRound)));
    }

    /// <summary>
    /// Clears any queued auto-stage first, so every call, even one rejected below, cancels a
    /// pending timer. Then it checks host, LIVE state, index range and two real teams before
    /// touching room state.
    /// </summary>
    private void TourneyStageMatch(int matchIdx) {
        tourneyPendingAutoStageIdx = -1;
        tourneyAutoStageAt = -1.0f;
        if (Network.isClient || tourneyState != 2 || tourneyMatches == null || matchIdx < 0 || matchIdx >= tourneyMatches.Count) return;
        TourneyMatch m = tourneyMatches[matchIdx];
        if (m.finished || m.teamAId <= 0 || m.teamBId <= 0) return;

        TourneyTeam tmA = TourneyFindTeamById(m.teamAId);
        TourneyTeam tmB = TourneyFindTeamById(m.teamBId);
        if (tmA == null || tmB == null) return;
        if (GameManager.instance == null || GameManager.instance.players == null) return;

        // Bets and ready flags belong to a single match, so they are cleared and betting reopened
        // before the new one starts.
        if (currentMatchBets != null) currentMatchBets.Clear();
        if (readyPlayers != null) readyPlayers.Clear();
        typerBettingLocked = false;

        tourneyActiveMatchIdx = matchIdx;
        // Records the unscaled start time and the match index for the walkover timer.
        tourneyWalkoverArmedAt = Time.realtimeSinceStartup;
        tourneyWalkoverArmedIdx = matchIdx;
        
        ApplyTourneyLimitsToRoom(true);
        TourneyAssignTeamsToRoom(matchIdx);

        string stageName = TourneyGetRoundName(m.round);
        // The limit text only depends on team size: 1v1 shows an 8-goal limit and larger teams a
        // 3-minute limit.
        string lim = (tourneyTeamSize <= 1) ? "Limit: 8 goli" : "Limit: 3 min";
        // Only the last-round match gets the double-points betting tag. A third-place match would
        // get it too if its round equals the final round.
        string trophy = (m.round == tourneyTotalRounds - 1) ? " ^4[TYPER x2 PKT!]" : string.Empty;
        
        SendTourneyLine(string.Format("^4[TURNIEJ - {0}] {1} ^0vs {2} ^0({3}){4}", stageName, TourneyGetTeamDisplayChat(m.teamAId, "^1"), TourneyGetTeamDisplayChat(m.teamBId, "^3"), lim, trophy));
        ShowStatsToast("✓ Na boisku (" + lim + "): " + tmA.name + " vs " + tmB.name, 2.5f);
        BroadcastTyperTournamentState();
    }

    /// <summary>
    /// Red score belongs to teamA and blue to teamB, matching how the staged match was announced. A
    /// result for a match that is already finished or has a missing side only clears the active
    /// index.
    /// </summary>
    private void TourneyOnLiveMatchFinished(int redScore, int blueScore) {
        if (tourneyMatches == null || tourneyActiveMatchIdx < 0 || tourneyActiveMatchIdx >= tourneyMatches.Count) return;
        TourneyMatch m = tourneyMatches[tourneyActiveMatchIdx];
        if (m.finished || m.teamAId <= 0 || m.teamBId <= 0) {
            tourneyActiveMatchIdx = -1;
            return;
        }

        // For the third-place match the score is stored even on a draw, but the match is only
        // finished when one side scores more.
        if (m.isThirdPlace) {
            m.scoreA = redScore;
            m.scoreB = blueScore;
            if (redScore != blueScore) {
                m.winnerTeamId = (redScore > blueScore) ? m.teamAId : m.teamBId;
                m.finished = true;
                m.isWalkover = false;
                SendTourneyLine(string.Format("^3[TURNIEJ] ^03. miejsce: {0}^0!", TourneyGetTeamDisplayChat(m.winnerTeamId, "^2")));
            } else {
                TourneyClearTeamsToSpec();
                SendTourneyLine(string.Format("^3[TURNIEJ - 3. miejsce] ^0Remis ({0}:{1})! Wymagana dogrywka / rewanż, aby wyłonić zwycięzcę.", redScore, blueScore));
                return;
            }

            tourneyActiveMatchIdx = -1;
            TourneyClearTeamsToSpec();

            if (tourneyState == 2) {
                bool hasFinalPending = false;
                for (int i = 0; i < tourneyMatches.Count; i++) {
                    TourneyMatch f = tourneyMatches[i];
                    // Checks for a final with two known teams that is not finished yet. If there
                    // is one, it is queued three seconds ahead. If not, the tournament is closed
                    // only once a champion name has been stored by TourneyAdvanceWinner.
                    if (f.round == tourneyTotalRounds - 1 && !f.isThirdPlace && !f.finished && f.teamAId > 0 && f.teamBId > 0) {
                        hasFinalPending = true;
                        break;
                    }
                }
                if (!hasFinalPending) {
                    if (!string.IsNullOrEmpty(tourneyChampionName)) TourneyFinishAndSaveHistory();
                } else {
                    int nextIdx = TourneyFindNextPlayableMatchIdx();
                    if (nextIdx >= 0) {
                        tourneyPendingAutoStageIdx = nextIdx;
                        tourneyAutoStageAt = Time.realtimeSinceStartup + 3.0f;
                        tourneyQuietChanges = true;
                        SendTourneyLine(string.Format("^4[TURNIEJ] ^0Za 3 sek. ^4FINAŁ^0: {1} ^0vs {2}^0!", string.Empty, TourneyGetTeamDisplayChat(tourneyMatches[nextIdx].teamAId, "^1"), TourneyGetTeamDisplayChat(tourneyMatches[nextIdx].teamBId, "^3")));
                    }
                }
            }
            return;
        }

        TourneyClearTeamsToSpec();
        // A drawn regular match records nothing and keeps tourneyActiveMatchIdx. The next reported
        // result applies to this same match as a replay.
        if (redScore == blueScore) {
            SendTourneyLine(string.Format("^4[TURNIEJ - {0}] ^0Remis ({1}:{2})! Wymagana dogrywka / rewanż, aby wyłonić zwycięzcę.", TourneyGetRoundName(m.round), redScore, blueScore));
            return;
        }

        m.scoreA = redScore;
        m.scoreB = blueScore;
        m.winnerTeamId = (redScore > blueScore) ? m.teamAId : m.teamBId;
        m.finished = true;
        m.isWalkover = false;

        string winName = TourneyGetTeamDisplayChat(m.winnerTeamId, "^2");
        SendTourneyLine(string.Format("^2[TURNIEJ - {0}] {1} ^4{2}:{3} {4} ^0— awans: {5}^0!", TourneyGetRoundName(m.round), TourneyGetTeamDisplayChat(m.teamAId, "^1"), redScore, blueScore, TourneyGetTeamDisplayChat(m.teamBId, "^3"), winName));

        // The active index is cleared before advancing, because TourneyAdvanceWinner may queue the
        // third-place match and change that index itself.
        tourneyActiveMatchIdx = -1;
        TourneyAdvanceWinner(m.round, m.slot, m.winnerTeamId);

        // tourneyState is checked again after advancing, so no further match is queued once the
        // tournament has left LIVE. The next match is only scheduled here through
        // tourneyPendingAutoStageIdx and tourneyAutoStageAt, three unscaled seconds ahead.
        if (tourneyState == 2) {
            int nextIdx = TourneyFindNextPlayableMatchIdx();
            if (nextIdx >= 0) {
                tourneyPendingAutoStageIdx = nextIdx;
                tourneyAutoStageAt = Time.realtimeSinceStartup + 3.0f;
                tourneyQuietChanges = true;
                TourneyMatch nm = tourneyMatches[nextIdx];
                SendTourneyLine(string.Format("^4[TURNIEJ] ^0Za 3 sek. automatyczne przejście do kolejnego meczu ({0}): {1} ^0vs {2}^0!", TourneyGetRoundName(nm.round), TourneyGetTeamDisplayChat(nm.teamAId, "^1"), TourneyGetTeamDisplayChat(nm.teamBId, "^3")));
            }
        }
    }
    
    private void InitTyperStyles() {
        // Built lazily and cached. It rebuilds only if the flag is unset or key styles were lost,
        // for example after textures or styles were released.
        if (tyStylesReady && tyBtnGold != null && tyMatchCardStyle != null) return;
        // Each texture is a solid 2×2 colour used as a style background.
        tyGoldTex = StMakeTex(2, 2, new Color(0.84f, 0.58f, 0.08f, 0.96f));
        tyGoldSoftTex = StMakeTex(2, 2, new Color(0.32f, 0.24f, 0.07f, 0.96f));
        tyRedTex = StMakeTex(2, 2, new Color(0.45f, 0.12f, 0.16f, 0.94f));
        tyBlueTex = StMakeTex(2, 2, new Color(0.11f, 0.23f, 0.48f, 0.94f));
        tyGreenTex = StMakeTex(2, 2, new Color(0.08f, 0.52f, 0.34f, 0.96f));
        tyDangerTex = StMakeTex(2, 2, new Color(0.58f, 0.15f, 0.18f, 0.96f));
        tyInputTex = StMakeTex(2, 2, new Color(0.05f, 0.07f, 0.11f, 0.98f));
        tyMatchCardTex = StMakeTex(2, 2, new Color(0.11f, 0.14f, 0.21f, 0.96f));
        tyMatchActiveTex = StMakeTex(2, 2, new Color(0.24f, 0.2f, 0.09f, 0.98f));
        tyChampTex = StMakeTex(2, 2, new Color(0.30f, 0.23f, 0.06f, 0.98f));

        // The buttons copy stBtnPrimary and stBtnSecondary, so the shared stats styles must exist
        // before this runs.
        tyBtnGold = new GUIStyle(stBtnPrimary);
        tyBtnGold.normal.background = tyGoldTex;
        tyBtnGold.hover.background = tyGoldTex;
        tyBtnGold.active.background = tyGoldTex;
        tyBtnGold.normal.textColor = new Color(0.07f, 0.07f, 0.09f);
        tyBtnGold.hover.textColor = Color.black;

        tyBtnGreen = new GUIStyle(stBtnPrimary);
        tyBtnGreen.normal.background = tyGreenTex;
        tyBtnGreen.hover.background = tyGreenTex;
        tyBtnGreen.active.background = tyGreenTex;

        tyBtnDanger = new GUIStyle(stBtnPrimary);
        tyBtnDanger.normal.background = tyDangerTex;
        tyBtnDanger.hover.background = tyDangerTex;
        tyBtnDanger.active.background = tyDangerTex;

        tyBtnRedPick = new GUIStyle(stBtnSecondary);
        tyBtnRedPick.normal.background = tyRedTex;
        tyBtnRedPick.hover.background = tyRedTex;
        tyBtnRedPick.active.background = tyRedTex;
        tyBtnRedPick.alignment = TextAnchor.MiddleLeft;
        tyBtnRedPick.richText = true;
        tyBtnRedPick.fontSize = 12;
        tyBtnRedPick.padding = new RectOffset(8, 8, 4, 4);

        // Blue pick and the MVP-selected style copy the red pick style, so they share its left
        // alignment, rich text, font size and padding and only change colours.
        tyBtnBluePick = new GUIStyle(tyBtnRedPick);
        tyBtnBluePick.normal.background = tyBlueTex;
        tyBtnBluePick.hover.background = tyBlueTex;
        tyBtnBluePick.active.background = tyBlueTex;

        tyBtnMvpSelected = new GUIStyle(tyBtnRedPick);
        tyBtnMvpSelected.normal.background = tyGoldTex;
        tyBtnMvpSelected.hover.background = tyGoldTex;
        tyBtnMvpSelected.active.background = tyGoldTex;
        tyBtnMvpSelected.normal.textColor = new Color(0.06f, 0.06f, 0.08f);
        tyBtnMvpSelected.hover.textColor = Color.black;

        // Reads GUI.skin, which Unity only allows inside OnGUI, so this must be called from
        // drawing code.
        tyInputStyle = new GUIStyle(GUI.skin.textField);
        tyInputStyle.normal.background = tyInputTex;
        tyInputStyle.focused.background = tyInputTex;
        tyInputStyle.normal.textColor = Color.white;
        tyInputStyle.focused.textColor = new Color(1f, 0.9f, 0.45f);
        tyInputStyle.fontSize = 16;
        tyInputStyle.fontStyle = FontStyle.Bold;
        tyInputStyle.alignment = TextAnchor.MiddleCenter;

        tyMatchCardStyle = new GUIStyle(GUI.skin.box);
        tyMatchCardStyle.normal.background = tyMatchCardTex;
        tyMatchCardStyle.padding = new RectOffset(8, 8, 6, 6);

        tyMatchActiveStyle = new GUIStyle(tyMatchCardStyle);
        tyMatchActiveStyle.normal.background = tyMatchActiveTex;

        tyChampBoxStyle = new GUIStyle(GUI.skin.box);
        tyChampBoxStyle.normal.background = tyChampTex;
        tyChampBoxStyle.padding = new RectOffset(10, 10, 8, 8);
        tyChampBoxStyle.richText = true;
        tyChampBoxStyle.alignment = TextAnchor.MiddleCenter;

        tyStylesReady = true;
    }

    /// <summary>
    /// Draws the whole modal each OnGUI pass: a header with three tabs and buttons, then the body
    /// of the chosen tab. The style setup order matters, because typer styles are built from the
    /// shared stats styles.
    /// </summary>
    private void DrawTyperTournamentWindow() {
        InitStatsPremiumStyles();
        InitRoomStatsStyles();
        InitTyperStyles();

        DrawStatsDimmer();

        // The window keeps a 12-pixel margin on each side and is capped at 1160×760. On a 1280×720
        // screen it becomes 1160×696, placed at (60, 12).
        float W = Mathf.Min(1160f, Screen.width - 24f);
        float H = Mathf.Min(760f, Screen.height - 24f);
        float winX = (Screen.width - W) * 0.5f;
        float winY = (Screen.height - H) * 0.5f;

        GUI.Box(new Rect(winX, winY, W, H), string.Empty, stStyleModal);

        float pad = 14f;
        float innerW = W - pad * 2f;
        float innerH = H - pad * 2f;
        GUILayout.BeginArea(new Rect(winX + pad, winY + pad, innerW, innerH));

        GUILayout.BeginHorizontal(GUILayout.Height(34f));
        GUILayout.Label("<size=17><color=#FBBF24><b>★ TYPER & TURNIEJ POKOJU</b></color></size>", rmCellLeftStyle, GUILayout.Width(280f), GUILayout.Height(32f));

        int lbCount = (typerLeaderboard != null) ? typerLeaderboard.Count : 0;
        if (GUILayout.Button("Typer (Tabela: " + lbCount + ")", typerWindowTab == 0 ? tyBtnGold : stBtnSecondary, GUILayout.Width(170f), GUILayout.Height(30f)))
            typerWindowTab = 0;

        GUILayout.Space(6f);
        string tSuffix = (tourneyState == 1) ? " [Zapisy]" : (tourneyState == 2) ? " [LIVE]" : (tourneyState == 3) ? " [Koniec]" : string.Empty;
        if (GUILayout.Button("Turniej " + tourneyTeamSize + "v" + tourneyTeamSize + tSuffix, typerWindowTab == 1 ? tyBtnGold : stBtnSecondary, GUILayout.Width(175f), GUILayout.Height(30f)))
            typerWindowTab = 1;

        GUILayout.Space(6f);
        if (GUILayout.Button("RANDOMY " + randomTeamSize + "v" + randomTeamSize, typerWindowTab == 2 ? tyBtnGold : stBtnSecondary, GUILayout.Width(150f), GUILayout.Height(30f)))
            typerWindowTab = 2;

        GUILayout.FlexibleSpace();

        if (GUILayout.Button("Statystyki", stBtnSecondary, GUILayout.Width(86f), GUILayout.Height(30f))) {
            CloseTyperWindow();
            ShowStats(1);
        }
        GUILayout.Space(5f);
        if (GUILayout.Button("✕ Zamknij", tyBtnDanger, GUILayout.Width(88f), GUILayout.Height(30f)))
            CloseTyperWindow();

        GUILayout.EndHorizontal();
        GUILayout.Space(6f);

        // The body height leaves room for the 34-pixel header row and the spacing under it.
        float bodyH = innerH - 46f;

        // A client that has not received host data gets a warning card instead of tab content, so
        // it never draws an empty or stale bracket.
        if (Network.isClient && !typerSyncReceived) {
            // Zabezpieczenie 1:1 - jeżeli client nie otrzymał danych od hosta, wyświetla ostrzeżenie!
            GUILayout.BeginVertical(rmCardBoxStyle, GUILayout.ExpandHeight(true));
            GUILayout.FlexibleSpace();
            GUILayout.Label("<size=15><color=#FBBF24><b>Brak synchronizacji z Hostem</b></color></size>", rmCellCenterStyle);
            GUILayout.Space(6f);
            GUILayout.Label("<color=#CBD5E1>Host tego pokoju nie używa tej wersji moda Typer/Turniej albo połączenie jeszcze się inicjalizuje.</color>", rmCellCenterStyle);
            GUILayout.Space(10f);
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            if (GUILayout.Button("Odśwież połączenie z Hostem", stBtnPrimary, GUILayout.Width(220f), GUILayout.Height(30f))) {
                // Resets the hello flag and the retry counter, so the handshake with the host can
                // start again.
                sentModTyperHello = false;
                modTyperHelloRetryCount = 0;
            }
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.EndVertical();
        } else {
            // Tab 0 is the betting table and tab 2 the random teams. Any other value shows the
            // tournament tab.
            if (typerWindowTab == 0) {
                DrawTyperTab(innerW, bodyH);
            } else if (typerWindowTab == 2) {
                DrawRandomyTab(innerW, bodyH);
            } else {
                DrawTournamentTab(innerW, bodyH);
            }
        }

        GUILayout.EndArea();
    }
}
