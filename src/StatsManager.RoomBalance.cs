/*
 * Handles the host-side room tools: the auto-balance panel, team moves, nick lookup, idle
 * tracking, vote-kick, ready-up and forfeit votes. The balance panel rebuilds its red/blue
 * proposal from CollectBalanceCandidates and SolveOptimalBalance on every IMGUI pass, and can post
 * it to chat or apply it. UpdateAfkTracking fills per-slot arrays of last position and last move
 * time, which HandleAfkCheckCommand later reads to move idle players to spectators through
 * MovePlayerToTeamServer. The vote-kick state is shared by StartKickVote, CastKickVote,
 * UpdateActiveVote and ExecuteKickVote, and ResetActiveVote clears it. Ready and forfeit votes
 * keep their own index lists, which are pruned on each command.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using UnityEngine;
using Open.Nat;

public partial class StatsManager : MonoBehaviour {
    /// <summary>
    /// Runs on every IMGUI pass, so candidates and the split are recomputed each time; flipping
    /// balanceIncludeSpec changes the proposal on the next redraw without any other refresh.
    /// </summary>
    private void DrawRoomBalanceView(float availHeight) {
        List<BalanceEntry> allPlayers = CollectBalanceCandidates(balanceIncludeSpec);
        List<BalanceEntry> redTeam, blueTeam;
        SolveOptimalBalance(allPlayers, out redTeam, out blueTeam);

        // Totals and averages come from the proposed split, not the current teams; an empty side
        // averages to 0 rather than dividing by zero. Example: red powers 6.50 and 7.00 give sum
        // 13.50 and average 6.75.
        float redSum = 0f, blueSum = 0f;
        for (int i = 0; i < redTeam.Count; i++) redSum += redTeam[i].power;
        for (int i = 0; i < blueTeam.Count; i++) blueSum += blueTeam[i].power;
        float diff = Mathf.Abs(redSum - blueSum);
        float redAvg = redTeam.Count > 0 ? redSum / (float)redTeam.Count : 0f;
        float blueAvg = blueTeam.Count > 0 ? blueSum / (float)blueTeam.Count : 0f;

        GUILayout.BeginHorizontal(rmCardBoxStyle, GUILayout.Height(40f));
        GUILayout.Label(
            "<color=#9ED8FF><b>AUTO-BALANCE DRUŻYN</b></color>   " +
            string.Format("<color=#94A3B8>Graczy do podziału:</color> <b>{0}</b>", allPlayers.Count),
            rmCellLeftStyle,
            GUILayout.Height(24f)
        );
        GUILayout.FlexibleSpace();
        GUIStyle specStyle = balanceIncludeSpec ? stBtnPrimary : stBtnSecondary;
        if (GUILayout.Button(balanceIncludeSpec ? "Ze spektatorami: TAK" : "Ze spektatorami: NIE", specStyle, GUILayout.Width(164f), GUILayout.Height(24f))) {
            balanceIncludeSpec = !balanceIncludeSpec;
        }
        GUILayout.EndHorizontal();
        GUILayout.Space(6f);

        // The header with the spectator toggle is drawn before this early return, so a host can
        // still switch spectators on when team players alone are fewer than two.
        if (allPlayers.Count < 2) {
            GUILayout.FlexibleSpace();
            GUILayout.Label(
                "<color=#94A3B8>Potrzeba minimum 2 graczy w pokoju (w drużynach lub ze spektatorami),\n" +
                "aby wyliczyć optymalny podział RED vs BLUE.</color>",
                rmCellCenterStyle
            );
            GUILayout.FlexibleSpace();
            return;
        }

        // Colour bands for the strength gap: up to 0.35 is green, up to 0.9 is amber, anything
        // larger is red. A diff of 0.50, for example, shows amber.
        string diffColor = diff <= 0.35f ? "#34D399" : (diff <= 0.9f ? "#FBBF24" : "#FB7185");
        GUILayout.BeginHorizontal(rmKpiBoxStyle, GUILayout.Height(36f));
        GUILayout.Label(
            string.Format("<color=#F87171><b>RED ({0})</b></color>  Siła: <b>{1:0.00}</b> <color=#94A3B8>(śr. {2:0.00})</color>",
                redTeam.Count, redSum, redAvg),
            rmCellLeftStyle,
            GUILayout.Height(24f)
        );
        GUILayout.FlexibleSpace();
        GUILayout.Label(
            string.Format("<color=#94A3B8>Różnica sił:</color> <color={0}><b>{1:0.00}</b></color>", diffColor, diff),
            rmCellCenterStyle,
            GUILayout.Height(24f)
        );
        GUILayout.FlexibleSpace();
        GUILayout.Label(
            string.Format("<color=#38BDF8><b>BLUE ({0})</b></color>  Siła: <b>{1:0.00}</b> <color=#94A3B8>(śr. {2:0.00})</color>",
                blueTeam.Count, blueSum, blueAvg),
            rmCellRightStyle,
            GUILayout.Height(24f)
        );
        GUILayout.EndHorizontal();
        GUILayout.Space(6f);

        // Scrollowalny widok dwóch obliczonych drużyn
        roomBalanceScroll = GUILayout.BeginScrollView(roomBalanceScroll, false, true, GUILayout.Height(availHeight - 134f));
        GUILayout.BeginHorizontal();

        // Drużyna RED
        GUILayout.BeginVertical(rmCardBoxStyle, GUILayout.Width(369f));
        GUILayout.Label("<color=#F87171><b>PROPONOWANY SKŁAD RED</b></color>", rmCellCenterStyle);
        GUILayout.Space(4f);
        for (int r = 0; r < redTeam.Count; r++) {
            BalanceEntry br = redTeam[r];
            // Flags a player whose current team differs from the proposed one, so included
            // spectators and blue players placed in red get the arrow marker.
            bool moved = (int)br.currentTeam != (int)Team.Red;
            GUILayout.BeginHorizontal(r % 2 == 0 ? rmRowOddStyle : rmRowEvenStyle, GUILayout.Height(26f));
            GUILayout.Label((moved ? "<color=#FBBF24>→</color> " : "<color=#34D399>✓</color> ") + StaticVariables.ColorsToHTML(br.nick, false),
                rmCellLeftStyle, GUILayout.Width(196f), GUILayout.Height(22f));
            GUILayout.Label(string.Format("<color=#94A3B8>{0}</color>", br.sourceLabel),
                rmSmallCenterStyle, GUILayout.Width(94f), GUILayout.Height(22f));
            GUILayout.Label(string.Format("<color=#FDE047><b>{0:0.00}</b></color>", br.power),
                rmCellRightStyle, GUILayout.Width(52f), GUILayout.Height(22f));
            GUILayout.EndHorizontal();
        }
        GUILayout.EndVertical();

        GUILayout.Space(8f);

        // Drużyna BLUE
        GUILayout.BeginVertical(rmCardBoxStyle, GUILayout.Width(369f));
        GUILayout.Label("<color=#38BDF8><b>PROPONOWANY SKŁAD BLUE</b></color>", rmCellCenterStyle);
        GUILayout.Space(4f);
        for (int b = 0; b < blueTeam.Count; b++) {
            BalanceEntry be = blueTeam[b];
            // Same moved check as the red column, measured against Blue.
            bool moved = (int)be.currentTeam != (int)Team.Blue;
            GUILayout.BeginHorizontal(b % 2 == 0 ? rmRowOddStyle : rmRowEvenStyle, GUILayout.Height(26f));
            GUILayout.Label((moved ? "<color=#FBBF24>→</color> " : "<color=#34D399>✓</color> ") + StaticVariables.ColorsToHTML(be.nick, false),
                rmCellLeftStyle, GUILayout.Width(196f), GUILayout.Height(22f));
            GUILayout.Label(string.Format("<color=#94A3B8>{0}</color>", be.sourceLabel),
                rmSmallCenterStyle, GUILayout.Width(94f), GUILayout.Height(22f));
            GUILayout.Label(string.Format("<color=#FDE047><b>{0:0.00}</b></color>", be.power),
                rmCellRightStyle, GUILayout.Width(52f), GUILayout.Height(22f));
            GUILayout.EndHorizontal();
        }
        GUILayout.EndVertical();

        GUILayout.EndHorizontal();
        GUILayout.EndScrollView();

        // PASEK AKCJI
        GUILayout.Space(6f);
        GUILayout.BeginHorizontal(GUILayout.Height(28f));
        GUILayout.Label("<color=#94A3B8>Siła = 70% śr. ocena + 30% winrate (Pokój → Kariera → 6.00)</color>", rmSmallCenterStyle, GUILayout.Height(26f));
        GUILayout.FlexibleSpace();
        // Only a non-client instance gets the action buttons, and they act on the same lists shown
        // in this frame.
        if (!Network.isClient) {
            if (GUILayout.Button("Wyślij na czat", stBtnSecondary, GUILayout.Width(116f), GUILayout.Height(26f))) {
                SendBalanceToChat(redTeam, blueTeam, redSum, blueSum);
            }
            GUILayout.Space(6f);
            if (GUILayout.Button("Zastosuj balans!", stBtnPrimary, GUILayout.Width(134f), GUILayout.Height(26f))) {
                ApplyAutoBalance(redTeam, blueTeam);
            }
        } else {
            GUILayout.Label("<color=#94A3B8>(Zastosować może tylko Host)</color>", rmSmallCenterStyle, GUILayout.Height(26f));
        }
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Returns true only when a team change was actually issued. It returns false on a client, for
    /// an out-of-range index, an empty or non-existing slot, or a player who is already on the
    /// target team. The change is applied locally first. On the server the "O" RPC then goes to the
    /// others with the index and team, and SendChangeViewID2 follows. HandleAfkCheckCommand relies
    /// on the return value to decide whom to report as moved.
    /// </summary>
    private bool MovePlayerToTeamServer(int idx, Team targetTeam) {
        if (Network.isClient) return false;
        if (GameManager.instance == null || GameManager.instance.players == null) return false;
        if (idx < 0 || idx >= GameManager.instance.players.Length) return false;
        CPlayer pl = GameManager.instance.players[idx];
        if (pl == null || !pl.exist || (int)pl.team == (int)targetTeam) return false;
        GameManager.instance.ChangeTeamAt(idx, targetTeam);
        if (Network.isServer && NetworkManager.instance != null) {
            NetworkManager.instance.GetComponent<NetworkView>().RPC("O", RPCMode.Others, idx, (int)targetTeam);
            GameManager.instance.SendChangeViewID2(idx);
        }
        return true;
    }

    /// <summary>
    /// Counts every existing slot; the vote-kick majority is computed from this total.
    /// </summary>
    private int CountOnlinePlayers() {
        if (GameManager.instance == null || GameManager.instance.players == null) return 0;
        int n = 0;
        for (int i = 0; i < GameManager.instance.players.Length; i++) {
            CPlayer pl = GameManager.instance.players[i];
            if (pl != null && pl.exist) n++;
        }
        return n;
    }

    /// <summary>
    /// Returns a slot index, -1 when nothing matches, or -2 when a match is ambiguous. The lookup
    /// tries, in order: a numeric id with an optional leading '#', then NormalizeNickKey matching,
    /// then FoldStylizedText matching. Each text pass prefers an exact match, then a single prefix
    /// match, then a single substring match. Example: "#3" returns 3 if slot 3 exists. "ab" against
    /// the nicks "abc" and "abd" gives two prefix hits and returns -2.
    /// </summary>
    private int ResolvePlayerIndex(string query) {
        if (string.IsNullOrEmpty(query) || GameManager.instance == null || GameManager.instance.players == null) return -1;
        string q = query.Trim();
        if (string.IsNullOrEmpty(q)) return -1;
        
        int id;
        string hashVal = q.StartsWith("#") ? q.Substring(1) : q;
        // A number that is out of range or points to an empty slot does not fail here; it falls
        // through to nick matching, so a nick containing digits can still be found.
        if (int.TryParse(hashVal, NumberStyles.Integer, CultureInfo.InvariantCulture, out id) && id >= 0 && id < GameManager.instance.players.Length) {
            CPlayer pById = GameManager.instance.players[id];
            if (pById != null && pById.exist) return id;
        }

        string keyQ = NormalizeNickKey(q);
        if (!string.IsNullOrEmpty(keyQ)) {
            int exG = -1, pfG = -1, pfCnt = 0, ctG = -1, ctCnt = 0;
            for (int i = 0; i < GameManager.instance.players.Length; i++) {
                CPlayer pl = GameManager.instance.players[i];
                if (pl == null || !pl.exist) continue;
                string k = NormalizeNickKey(pl.nick);
                // An exact match ends the scan immediately and wins over any prefix hits counted
                // earlier. Prefix hits are also counted as substring hits, but the substring
                // counts are only read when there were no prefix hits.
                if (k == keyQ) { exG = i; break; }
                if (k.StartsWith(keyQ)) { pfG = i; pfCnt++; }
                if (k.IndexOf(keyQ, StringComparison.Ordinal) >= 0) { ctG = i; ctCnt++; }
            }
            if (exG >= 0) return exG;
            if (pfCnt == 1) return pfG;
            if (pfCnt > 1) return -2;
            if (ctCnt == 1) return ctG;
            if (ctCnt > 1) return -2;
        }

        // The folded pass is reached only when the normalized pass found nothing or produced an
        // empty key.
        string foldedQ = FoldStylizedText(q);
        if (!string.IsNullOrEmpty(foldedQ)) {
            int exF = -1, pfF = -1, pfFCnt = 0, ctF = -1, ctFCnt = 0;
            for (int i = 0; i < GameManager.instance.players.Length; i++) {
                CPlayer pl = GameManager.instance.players[i];
                if (pl == null || !pl.exist) continue;
                string nF = FoldStylizedText(pl.nick);
                if (string.IsNullOrEmpty(nF)) continue;
                if (nF == foldedQ) { exF = i; break; }
                if (nF.StartsWith(foldedQ)) { pfF = i; pfFCnt++; }
                if (nF.IndexOf(foldedQ, StringComparison.Ordinal) >= 0) { ctF = i; ctFCnt++; }
            }
            if (exF >= 0) return exF;
            if (pfFCnt == 1) return pfF;
            if (pfFCnt > 1) return -2;
            if (ctFCnt == 1) return ctF;
            if (ctFCnt > 1) return -2;
        }
        return -1;
    }

    /// <summary>
    /// Clears only the tracked flags; positions and times are re-seeded when a slot is next
    /// tracked.
    /// </summary>
    private void ResetAfkTracking() {
        if (afkTracked == null) return;
        for (int i = 0; i < afkTracked.Length; i++) afkTracked[i] = false;
    }

    /// <summary>
    /// Call once per frame on the host. The arrays are reallocated whenever the player array
    /// outgrows them, which discards all timers. Outside live play (paused, after a goal, at centre
    /// or after the game) tracking is reset, so idle time counts only uninterrupted play since the
    /// last restart.
    /// </summary>
    private void UpdateAfkTracking() {
        if (GameManager.instance == null || GameManager.instance.players == null) return;
        int total = GameManager.instance.players.Length;
        if (afkTracked == null || afkTracked.Length < total) {
            afkLastPos = new Vector3[total];
            afkLastMoveTime = new float[total];
            afkTracked = new bool[total];
        }
        if (GameManager.instance.gameStatus != GameStatus.Play || GameManager.instance.isAfterGame || GameManager.instance.isPaused || GameManager.instance.isAfterGoal || GameManager.instance.isAtCenter) {
            ResetAfkTracking();
            return;
        }
        // Uses real time, so idle durations are unaffected by Time.timeScale or pauses.
        float now = Time.realtimeSinceStartup;
        for (int i = 0; i < total; i++) {
            CPlayer pl = GameManager.instance.players[i];
            // Spectators, empty slots and players without a spawned object are untracked, so
            // joining a team starts a fresh timer.
            if (pl == null || !pl.exist || pl.@object == null || ((int)pl.team != (int)Team.Red && (int)pl.team != (int)Team.Blue)) {
                afkTracked[i] = false;
                continue;
            }
            Vector3 pos = pl.@object.transform.position;
            if (!afkTracked[i]) {
                afkLastPos[i] = pos;
                afkLastMoveTime[i] = now;
                afkTracked[i] = true;
            } else {
                // Activity means moving more than 0.08 units from the last recorded spot, or
                // having jumpStatus or fireStatus set. Small drift below that threshold
                // accumulates against the stored position rather than resetting it.
                if (Vector3.Distance(pos, afkLastPos[i]) > 0.08f || pl.jumpStatus || pl.fireStatus) {
                    afkLastPos[i] = pos;
                    afkLastMoveTime[i] = now;
                }
            }
        }
    }

    /// <summary>
    /// The target is excluded from the eligible count, and the required count is a strict majority
    /// of the eligible voters, with a minimum of 2. Example: 6 online gives 5 eligible and requires
    /// 5/2+1 = 3. With 2 online there is 1 eligible, 2 are required, and the vote ends as rejected
    /// on the next update.
    /// </summary>
    private int GetKickVoteRequiredCount(out int eligibleCount) {
        int online = CountOnlinePlayers();
        eligibleCount = Mathf.Max(0, online - 1);
        return Mathf.Max(2, (eligibleCount / 2) + 1);
    }

    /// <summary>
    /// With markCooldown set, the time is stamped for the 180-second cooldown that StartKickVote
    /// checks.
    /// </summary>
    private void ResetActiveVote(bool markCooldown) {
        voteActive = false;
        voteTargetIndex = -1;
        voteTargetNick = string.Empty;
        voteTargetDisplay = string.Empty;
        voteExpiresAt = -10f;
        if (voteYesVoters != null) voteYesVoters.Clear();
        if (voteNoVoters != null) voteNoVoters.Clear();
        if (markCooldown) lastVoteEndedTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Re-evaluates the open vote every frame. A target index below 1 is treated as invalid, so
    /// slot 0 is never a target. A slot now held by someone whose normalized nick differs from the
    /// stored key is treated as the target having left.
    /// </summary>
    private void UpdateActiveVote() {
        if (!voteActive) return;
        if (GameManager.instance == null || GameManager.instance.players == null || voteTargetIndex < 1 || voteTargetIndex >= GameManager.instance.players.Length) {
            ResetActiveVote(true);
            return;
        }
        CPlayer pl = GameManager.instance.players[voteTargetIndex];
        if (pl == null || !pl.exist || NormalizeNickKey(pl.nick) != voteTargetNick) {
            string nname = voteTargetDisplay;
            ResetActiveVote(true);
            SendChatSystemLine(string.Format("^4[VOTEKICK] ^0Głosowanie zakończone — ^4{0} ^0opuścił pokój.", nname));
            return;
        }
        PruneDisconnectedVoteEntries();
        int eligible;
        int required = GetKickVoteRequiredCount(out eligible);
        int yesCount = voteYesVoters != null ? voteYesVoters.Count : 0;
        int noCount = voteNoVoters != null ? voteNoVoters.Count : 0;
        // A yes majority is checked before the failure rules, so reaching the required count
        // always kicks, even if every eligible voter has already voted.
        if (yesCount >= required) { ExecuteKickVote(); return; }
        // The vote fails when no votes reach the required count, when the voters not yet voting no
        // can no longer supply it, or when all eligible voters have voted. Example: 5 eligible and
        // 3 required; after 2 yes and 2 no, 5-2 = 3 is still reachable, but a third no leaves 2 <
        // 3 and the vote ends.
        bool fail = noCount >= required || (eligible - noCount) < required || (eligible > 0 && (yesCount + noCount) >= eligible);
        if (fail) {
            string targ = voteTargetDisplay;
            ResetActiveVote(true);
            SendChatSystemLine(string.Format("^1[VOTEKICK] ^0Głosowanie zakończone — odrzucono wyrzucenie ^4{0} ^0(^2{1} ZA ^0/ ^1{2} PRZECIW^0).", targ, yesCount, noCount));
            return;
        }
        // The timeout is checked last, so a vote decided on its final frame reports its result
        // rather than a timeout.
        if (Time.realtimeSinceStartup >= voteExpiresAt) {
            string targ = voteTargetDisplay;
            ResetActiveVote(true);
            SendChatSystemLine(string.Format("^1[VOTEKICK] ^0Czas minął — ^4{0} ^0zostaje ({1}/{2} głosów).", targ, yesCount, required));
        }
    }

    /// <summary>
    /// A second start against the same target counts as a yes vote from the starter; a start
    /// against a different target only sends the starter a private notice. The cooldown is 180
    /// seconds minus the time since the last vote ended, rounded up. Example: 12.3 seconds left is
    /// shown as 13.
    /// </summary>
    private void StartKickVote(int starterIdx, int targetIdx, CPlayer target) {
        if (voteActive) {
            if (voteTargetIndex == targetIdx) {
                CastKickVote(starterIdx, true);
            } else {
                SendPrivateSystemLine(starterIdx, string.Format("^4[VOTEKICK] ^0Trwa już głosowanie na ^1{0} ^0— wpisz ^2!tak ^0lub ^1!nie^0.", voteTargetDisplay));
            }
            return;
        }
        float cooldownRemain = 180f - (Time.realtimeSinceStartup - lastVoteEndedTime);
        if (cooldownRemain > 0f) {
            int rSeconds = Mathf.CeilToInt(cooldownRemain);
            SendPrivateSystemLine(starterIdx, string.Format("^4[VOTEKICK] ^0Cooldown 3 min — odczekaj jeszcze ^4{0} ^0przed kolejnym głosowaniem.", FormatCooldownSec(rSeconds)));
            return;
        }
        voteActive = true;
        voteTargetIndex = targetIdx;
        // The normalized nick is kept so that UpdateActiveVote and ExecuteKickVote can detect the
        // slot being reused by someone else; the raw nick is kept only for display.
        voteTargetNick = NormalizeNickKey(target.nick);
        voteTargetDisplay = "^0" + (target.nick ?? string.Empty) + "^0";
        voteExpiresAt = Time.realtimeSinceStartup + 30f;
        // The lists are reused across votes once created, and cleared here so that no votes from
        // the last round carry over.
        if (voteYesVoters == null) voteYesVoters = new List<int>(); else voteYesVoters.Clear();
        if (voteNoVoters == null) voteNoVoters = new List<int>(); else voteNoVoters.Clear();
        // The starter's own yes is counted at once; the vote then runs for 30 seconds from
        // voteExpiresAt.
        voteYesVoters.Add(starterIdx);
        int eligible;
        int required = GetKickVoteRequiredCount(out eligible);
        string kickerNick = GameManager.instance.players[starterIdx].nick;
        if (voteYesVoters.Count >= required) {
            ExecuteKickVote();
            return;
        }
        SendChatSystemLine(string.Format("^4[VOTEKICK] ^0{0}^0 chce wyrzucić ^1{1} ^0(^4{2}/{3}^0 — większość kończy głosowanie) — wpisz ^2!tak ^0lub ^1!nie ^0(30s)", kickerNick, voteTargetDisplay, voteYesVoters.Count, required));
    }

    /// <summary>
    /// The target cannot vote, and a voter already on either list is ignored, so the first vote
    /// stands and cannot be changed.
    /// </summary>
    private void CastKickVote(int voterIdx, bool isYes) {
        if (!voteActive || voterIdx == voteTargetIndex) return;
        if (voteYesVoters == null) voteYesVoters = new List<int>();
        if (voteNoVoters == null) voteNoVoters = new List<int>();
        if (voteYesVoters.Contains(voterIdx) || voteNoVoters.Contains(voterIdx)) return;
        if (isYes) voteYesVoters.Add(voterIdx); else voteNoVoters.Add(voterIdx);
        PruneDisconnectedVoteEntries();
        int eligible;
        int required = GetKickVoteRequiredCount(out eligible);
        int yesCount = voteYesVoters.Count;
        int noCount = voteNoVoters.Count;
        if (yesCount >= required) { ExecuteKickVote(); return; }
        bool fail = noCount >= required || (eligible - noCount) < required || (eligible > 0 && (yesCount + noCount) >= eligible);
        if (fail) {
            string targ = voteTargetDisplay;
            ResetActiveVote(true);
            SendChatSystemLine(string.Format("^1[VOTEKICK] ^0Głosowanie zakończone — odrzucono wyrzucenie ^4{0} ^0(^2{1} ZA ^0/ ^1{2} PRZECIW^0).", targ, yesCount, noCount));
            return;
        }
        // Posts the running tally only when the vote is still open after this ballot.
        SendChatSystemLine(string.Format("^4[VOTEKICK] ^0{0}: ^2{1}/{2} ZA ^0| ^1{3} PRZECIW ^0(!tak / !nie)", voteTargetDisplay, yesCount, required, noCount));
    }

    /// <summary>
    /// Copies the target fields before ResetActiveVote clears them; the cooldown starts whether or
    /// not a kick follows. The kick happens only if the slot still holds the same normalized nick
    /// and that player is not an admin. Otherwise the vote ends without any message.
    /// </summary>
    private void ExecuteKickVote() {
        int targIdx = voteTargetIndex;
        string targNick = voteTargetNick;
        string targDisplay = voteTargetDisplay;
        ResetActiveVote(true);
        if (GameManager.instance == null || GameManager.instance.players == null) return;
        if (targIdx >= 1 && targIdx < GameManager.instance.players.Length) {
            CPlayer pl = GameManager.instance.players[targIdx];
            if (pl != null && pl.exist && !pl.isAdmin && NormalizeNickKey(pl.nick) == targNick) {
                SendChatSystemLine(string.Format("^2[VOTEKICK] ^0Przegłosowano wyrzucenie: ^1{0}^0!", targDisplay));
                GameManager.instance.KickAt(targIdx);
            }
        }
    }

    /// <summary>
    /// Toggles the sender's ready state during warmup or after a game; the command is refused
    /// during live play and for spectators. The list is pruned first of slots that are out of
    /// range, empty or no longer on a team, so stale entries cannot count toward the start.
    /// </summary>
    private void HandleReadyCommand(int senderIndex, CPlayer sender) {
        if (GameManager.instance.gameStatus == GameStatus.Play && !GameManager.instance.isAfterGame) {
            SendChatSystemLine("^4[READY] ^0Mecz już trwa — ^2!ready ^0działa na rozgrzewce lub po meczu.");
            return;
        }
        if ((int)sender.team != (int)Team.Red && (int)sender.team != (int)Team.Blue) {
            SendChatSystemLine("^4[READY] ^0Wejdź najpierw do drużyny ^1RED ^0lub ^3BLUE^0.");
            return;
        }
        if (readyPlayers == null) readyPlayers = new List<int>();
        for (int i = readyPlayers.Count - 1; i >= 0; i--) {
            int idx = readyPlayers[i];
            if (idx < 0 || idx >= GameManager.instance.players.Length) {
                readyPlayers.RemoveAt(i);
                continue;
            }
            CPlayer pl = GameManager.instance.players[idx];
            if (pl == null || !pl.exist || ((int)pl.team != (int)Team.Red && (int)pl.team != (int)Team.Blue)) {
                readyPlayers.RemoveAt(i);
            }
        }
        bool isReadyNow;
        if (readyPlayers.Contains(senderIndex)) {
            readyPlayers.Remove(senderIndex);
            isReadyNow = false;
        } else {
            readyPlayers.Add(senderIndex);
            isReadyNow = true;
        }
        int redOnline = 0, blueOnline = 0;
        for (int i = 0; i < GameManager.instance.players.Length; i++) {
            CPlayer pl = GameManager.instance.players[i];
            if (pl == null || !pl.exist) continue;
            if ((int)pl.team == (int)Team.Red) redOnline++;
            else if ((int)pl.team == (int)Team.Blue) blueOnline++;
        }
        int playersInTeams = redOnline + blueOnline;
        // The match starts only when both teams have at least one player and the ready list covers
        // every team player. Every pruned entry is a team player, so this means all of them are
        // ready.
        if (redOnline >= 1 && blueOnline >= 1 && playersInTeams >= 2 && readyPlayers.Count >= playersInTeams) {
            readyPlayers.Clear();
            SendChatSystemLine("^2[READY] ^0Wszyscy gotowi! Startujemy mecz!");
            int limitScore = GameManager.instance.scoreLimit;
            int limitTime = GameManager.instance.timeLimit;
            int menuLimitScore, menuLimitTime;
            // Nonzero menu limits replace the game's current ones. If both are still zero or
            // negative, tournament limits apply when tourneyState is 2 with an active match, and
            // otherwise the default is 3 goals with no time limit. Example: menu 0/0 and game 0/0
            // give 3/0.
            if (TryReadMenuGameLimits(out menuLimitScore, out menuLimitTime)) {
                if (menuLimitScore > 0 || menuLimitTime > 0) {
                    limitScore = menuLimitScore;
                    limitTime = menuLimitTime;
                }
            }
            if (limitScore <= 0 && limitTime <= 0) {
                if (tourneyState == 2 && tourneyActiveMatchIdx >= 0) {
                    GetTourneyMatchLimits(out limitScore, out limitTime);
                } else {
                    limitScore = 3;
                    limitTime = 0;
                }
            }
            BeginCountdownPhase(limitScore, limitTime);
            return;
        }
        string actionWord = isReadyNow ? "^2gotowy" : "^1anulował gotowość";
        string extraInfo = (redOnline == 0 || blueOnline == 0) ? " (potrzeba graczy w obu drużynach)" : " — reszta wpisuje ^2!ready";
        SendChatSystemLine(string.Format("^4[READY] ^0{0}^0 {1} ^0(^4{2}/{3}^0){4}", sender.nick, actionWord, readyPlayers.Count, playersInTeams, extraInfo));
    }

    /// <summary>
    /// Reads the data built by UpdateAfkTracking and acts only on tracked team players. A player
    /// idle for 30 seconds or more is moved to spectators, and one idle from 15 up to 30 seconds is
    /// only listed. Example: 31.7 seconds idle means a move, reported as 31s.
    /// </summary>
    private void HandleAfkCheckCommand() {
        if (GameManager.instance.gameStatus != GameStatus.Play || GameManager.instance.isAfterGame || GameManager.instance.isPaused) {
            SendChatSystemLine("^4[AFK] ^0!afkcheck działa w trakcie aktywnego meczu.");
            return;
        }
        // Null arrays mean tracking never ran, so no one has a measured idle time and everyone is
        // reported active.
        if (afkTracked == null) {
            SendChatSystemLine("^2[AFK] ^0Wszyscy grający są aktywni!");
            return;
        }
        float now = Time.realtimeSinceStartup;
        StringBuilder sbMoved = new StringBuilder();
        StringBuilder sbIdle = new StringBuilder();
        int movedCount = 0;
        int idleCount = 0;
        // Bounded by both lengths in case the player array grew after the arrays were last sized.
        int n = Mathf.Min(GameManager.instance.players.Length, afkTracked.Length);
        for (int i = 0; i < n; i++) {
            CPlayer pl = GameManager.instance.players[i];
            if (pl == null || !pl.exist || ((int)pl.team != (int)Team.Red && (int)pl.team != (int)Team.Blue) || !afkTracked[i]) continue;
            float idleSec = now - afkLastMoveTime[i];
            if (idleSec >= 30f) {
                // A player is listed only when the move succeeded; on a client
                // MovePlayerToTeamServer refuses, so no one is reported as moved.
                if (MovePlayerToTeamServer(i, Team.Spec)) {
                    // Untracking restarts the player's timer cleanly if they rejoin a team.
                    afkTracked[i] = false;
                    if (movedCount > 0) sbMoved.Append("^0, ");
                    sbMoved.AppendFormat("^0{0}^0 (^4{1}s^0)", pl.nick ?? string.Empty, Mathf.FloorToInt(idleSec));
                    movedCount++;
                }
            } else if (idleSec >= 15f) {
                if (idleCount > 0) sbIdle.Append("^0, ");
                sbIdle.AppendFormat("^0{0}^0 (^4{1}s^0)", pl.nick ?? string.Empty, Mathf.FloorToInt(idleSec));
                idleCount++;
            }
        }
        if (movedCount > 0) SendChatSystemLine("^1[AFK] ^0Przeniesiono na Spec za bezczynność: " + sbMoved.ToString());
        if (idleCount > 0) SendChatSystemLine("^4[AFK] ^0Bez ruchu (zrzut na Spec od 30s): " + sbIdle.ToString());
        if (movedCount == 0 && idleCount == 0) SendChatSystemLine("^2[AFK] ^0Wszyscy grający są aktywni!");
    }

    /// <summary>
    /// Each team keeps its own forfeit list, pruned of slots that left or changed team before the
    /// sender is added. Repeating !ff is idempotent, and AchNoteFfCommand fires only on the first
    /// addition. The forfeit needs every existing member of the sender's team, not a majority.
    /// </summary>
    private void HandleForfeitCommand(int senderIndex, CPlayer sender) {
        if (GameManager.instance.gameStatus != GameStatus.Play || GameManager.instance.isAfterGame) {
            SendChatSystemLine("^4[FF] ^0!ff działa tylko w trakcie trwającego meczu.");
            return;
        }
        if ((int)sender.team != (int)Team.Red && (int)sender.team != (int)Team.Blue) {
            SendChatSystemLine("^4[FF] ^0Tylko grający w drużynie RED lub BLUE mogą wpisać !ff.");
            return;
        }
        bool isRedTeam = (int)sender.team == (int)Team.Red;
        if (ffRedVoters == null) ffRedVoters = new List<int>();
        if (ffBlueVoters == null) ffBlueVoters = new List<int>();
        List<int> votesList = isRedTeam ? ffRedVoters : ffBlueVoters;
        Team senderTeam = sender.team;
        for (int i = votesList.Count - 1; i >= 0; i--) {
            int voterIdx = votesList[i];
            if (voterIdx < 0 || voterIdx >= GameManager.instance.players.Length) {
                votesList.RemoveAt(i);
            } else {
                CPlayer voter = GameManager.instance.players[voterIdx];
                if (voter == null || !voter.exist || (int)voter.team != (int)senderTeam) {
                    votesList.RemoveAt(i);
                }
            }
        }
        bool wasAdded = !votesList.Contains(senderIndex);
        if (wasAdded) votesList.Add(senderIndex);
        if (wasAdded) AchNoteFfCommand(senderIndex);
        int activeTeamCount = 0;
        for (int i = 0; i < GameManager.instance.players.Length; i++) {
            CPlayer pl = GameManager.instance.players[i];
            if (pl != null && pl.exist && (int)pl.team == (int)senderTeam) activeTeamCount++;
        }
        string teamTag = isRedTeam ? "^1RED" : "^3BLUE";
        string osTeamTag = isRedTeam ? "^3BLUE" : "^1RED";
        // On success both teams' lists are cleared, so a half-finished vote on the other side does
        // not carry into the next match.
        if (activeTeamCount > 0 && votesList.Count >= activeTeamCount) {
            ffRedVoters.Clear();
            ffBlueVoters.Clear();
            if (isRedTeam) {
                // The opponent's score is raised only if it is not already ahead. It goes to
                // scoreLimit when a positive limit is above the forfeiting team's score, and
                // otherwise to that score plus one. Example: red forfeits at 2:1 with a limit of
                // 5, so blue becomes 5; with no limit, blue becomes 3.
                if (GameManager.instance.scoreBlue <= GameManager.instance.scoreRed) {
                    int newBlue = (GameManager.instance.scoreLimit > 0 && GameManager.instance.scoreLimit > GameManager.instance.scoreRed) ? GameManager.instance.scoreLimit : GameManager.instance.scoreRed + 1;
                    GameManager.instance.scoreBlue = newBlue;
                }
            } else {
                if (GameManager.instance.scoreRed <= GameManager.instance.scoreBlue) {
                    int newRed = (GameManager.instance.scoreLimit > 0 && GameManager.instance.scoreLimit > GameManager.instance.scoreBlue) ? GameManager.instance.scoreLimit : GameManager.instance.scoreBlue + 1;
                    GameManager.instance.scoreRed = newRed;
                }
            }
            // The end-of-game flags are set and the scores synced before EndGame, and the chat
            // line after it reports the final score.
            GameManager.instance.isAfterGame = true;
            GameManager.instance.isAfterGoal = false;
            GameManager.instance.isAtCenter = false;
            GameManager.instance.SyncScores();
            lastEndWasFF = true;
            EndGame();
            SendChatSystemLine(string.Format("^1[FF] ^0Drużyna {0} ^0poddała mecz! Zwycięstwo: {1} ^0({2}:{3}).", teamTag, osTeamTag, GameManager.instance.scoreRed, GameManager.instance.scoreBlue));
            return;
        }
        // Reached while the team is not yet unanimous; shows how many of the team's current
        // members have voted.
        SendChatSystemLine(string.Format("^4[FF] {0} ^0chce poddać mecz (^4{1}/{2}^0) — reszta drużyny wpisuje ^1!ff", teamTag, votesList.Count, activeTeamCount));
    }
}
