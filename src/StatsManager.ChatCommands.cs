/*
 * Routes chat text on the host. Messages that start with reserved markers are internal requests:
 * game mode, random-team roll and ball count need a head admin, while tournament history is open
 * to any player. These are handled before the normal path, where "!" commands are parsed,
 * throttled per sender for non-admins and dispatched to handlers. The host also keeps a list of
 * clients that sent the add-on hello. It packs betting and tournament state into a
 * newline-and-separator text payload and pushes it by RPC when a client registers and when the
 * state changes. Clients run a hello handshake with limited retries and rebuild their lists from
 * that payload. Private replies go either into the host's own chat or to one player by RPC.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using System.IO.Compression;
using System.Globalization;
using Object = UnityEngine.Object;
using NetworkPlayer = UnityEngine.NetworkPlayer;
using RPCMode = UnityEngine.RPCMode;

    // ==========================================
    // SYSTEM KOMEND CZATU (!podaj, !votekick, !ha)
    // ==========================================
    public partial class StatsManager : MonoBehaviour
    {        
        /// <summary>
        /// Returns true when the message is consumed, including commands that are silently
        /// throttled or rejected, and false when it should pass on as ordinary chat. Marker
        /// messages always return true, even when the sender check fails, so they never show as
        /// chat. Example: "!bet 2:1" gives cmd "bet" and cmdArg "2:1"; "!BET" gives cmd "bet" with
        /// an empty cmdArg.
        /// </summary>
        public virtual bool HandleChatCommand(int senderIndex, string message, bool teamOnly)
        {
            // === ANONSOWANIE PRZEZ HA: wewnetrzny RPC modu, nie prawdziwa komenda ===
            if (!string.IsNullOrEmpty(message) && message.StartsWith("__GAME_MODE__"))
            {
                // Only the host acts on a marker, and only for an in-range sender slot whose
                // player has headadmin; in every other case the message is swallowed and nothing
                // changes.
                if (Network.isServer && GameManager.instance != null && GameManager.instance.players != null &&
                    senderIndex >= 0 && senderIndex < GameManager.instance.players.Length)
                {
                    CPlayer emSender = GameManager.instance.players[senderIndex];
                    if (emSender != null && emSender.headadmin)
                    {
                        int modeVal;
                        // The number follows the marker directly; a non-numeric tail leaves the
                        // mode untouched.
                        if (int.TryParse(message.Substring("__GAME_MODE__".Length), out modeVal))
                            GameManager.instance.SetGameModeInt(modeVal);
                    }
                }
                return true;
            }

            if (!string.IsNullOrEmpty(message) && message.StartsWith("__RANDOMY_ROLL__"))
            {
                if (Network.isServer && GameManager.instance != null && GameManager.instance.players != null &&
                    senderIndex >= 0 && senderIndex < GameManager.instance.players.Length)
                {
                    CPlayer rrSender = GameManager.instance.players[senderIndex];
                    if (rrSender != null && rrSender.headadmin)
                    {
                        int ts;
                        // A team size that does not parse or lies outside 1..3 keeps the previous
                        // randomTeamSize, but the roll below still runs.
                        if (int.TryParse(message.Substring("__RANDOMY_ROLL__".Length), out ts) && ts >= 1 && ts <= 3)
                            randomTeamSize = ts;
                        RandomyRoll();
                    }
                }
                return true;
            }

            if (!string.IsNullOrEmpty(message) && message.StartsWith("__BALL_COUNT_SET__"))
            {
        if (Network.isServer && GameManager.instance != null && GameManager.instance.players != null &&
            senderIndex >= 0 && senderIndex < GameManager.instance.players.Length)
        {
                    CPlayer bcSender = GameManager.instance.players[senderIndex];
                    if (bcSender != null && bcSender.headadmin)
                    {
                        int bc;
                        // If the tail does not parse, SetBallCount is not called and the ball
                        // count stays as it was.
                        if (int.TryParse(message.Substring("__BALL_COUNT_SET__".Length), out bc))
                            GameManager.instance.SetBallCount(bc);
                    }
                }
                return true;
            }

            // === ZADANIE HISTORII TURNIEJOW ===
            // Moding klient nie widzi tourneyHistory (wewnetrzna lista hosta) — pyta host,
            // a host odpowiada RPC-ami CareerDataRPC na jego prywatne okno. Bramka: tylko
            // CPlayer.exist, zadnych flag admina (kazdy moding musi widziec swoja historie).
            if (!string.IsNullOrEmpty(message) && message.StartsWith("__SYNC_TOURNEYS__"))
            {
                if (Network.isServer && NetworkManager.instance != null && tourneyHistory != null &&
                    GameManager.instance != null && GameManager.instance.players != null &&
                    senderIndex >= 0 && senderIndex < GameManager.instance.players.Length)
                {
                    CPlayer syncSender = GameManager.instance.players[senderIndex];
                    if (syncSender != null && syncSender.exist)
                    {
                        NetworkView nv = NetworkManager.instance.GetComponent<NetworkView>();
                        // Sends at most the newest 20 entries, oldest first: with 7 entries start
                        // clamps to 0 and all 7 go out; with 25 it starts at index 5.
                        int start = tourneyHistory.Count - 20;
                        if (start < 0) start = 0;
                        for (int h = start; h < tourneyHistory.Count; h++)
                        {
                            TourneyHistoryEntry e = tourneyHistory[h];
                            if (e == null) continue;
                            // Null entries and entries that encode to an empty string are skipped,
                            // so the client may receive fewer than 20 RPCs.
                            string enc = EncodeTourneyHistoryEntry(e);
                            if (string.IsNullOrEmpty(enc)) continue;
                            // Each entry is its own RPC, addressed only to the requesting player's
                            // connection.
                            nv.RPC("CareerDataRPC", syncSender.networkPlayer, enc);
                        }
                    }
                }
                return true;
            }

            // === ZWYKLE KOMENDY Z !USERS ===
            if (Network.isClient || !chatCommandsEnabled || string.IsNullOrEmpty(message)) return false;
            if (GameManager.instance == null || GameManager.instance.players == null) return false;
            if (senderIndex < 0 || senderIndex >= GameManager.instance.players.Length) return false;

            CPlayer sender = GameManager.instance.players[senderIndex];
            if (sender == null || !sender.exist) return false;

            // Surrounding spaces are trimmed first, so " !r" still counts; a lone "!" fails the
            // length check.
            string trimmed = message.Trim();
            if (trimmed.Length < 2 || trimmed[0] != '!') return false;

            int spaceIndex = trimmed.IndexOf(' ');
            // The command word is the text between '!' and the first space, lower-cased with
            // invariant culture so the result does not depend on the machine's culture. spaceIndex
            // is always above 0 when a space exists, because index 0 holds '!'.
            string cmd = (spaceIndex > 0 ? trimmed.Substring(1, spaceIndex - 1) : trimmed.Substring(1)).ToLowerInvariant();
            string cmdArg = spaceIndex > 0 ? trimmed.Substring(spaceIndex + 1).Trim() : string.Empty;
            // Slot 0 is treated as the host. The host and head admins skip throttling, and some
            // handlers give them extra rights through this flag.
            bool senderIsHostOrAdmin = senderIndex == 0 || sender.headadmin;

            // === GŁOSOWANIE TAK/NIE dla !votekick ===
            if (cmd == "tak" || cmd == "yes" || cmd == "nie" || cmd == "no")
            {
                // Yes/no replies are consumed only while a kick vote runs; otherwise "!tak" falls
                // through as ordinary chat. Votes are checked before the whitelist and the
                // throttle, so they never start a cooldown.
                if (!voteActive) return false; // nothing to respond to.
                CastKickVote(senderIndex, cmd == "tak" || cmd == "yes");
                return true;
            }

            // Any word not on this whitelist returns false before throttling, so an unknown
            // "!word" shows as plain chat and does not start a cooldown.
            if (cmd != "votekick" && cmd != "ready" && cmd != "r" && cmd != "afkcheck" && cmd != "ff" && cmd != "bet" && cmd != "bets" && cmd != "typer" && cmd != "turniej" && cmd != "cup" && cmd != "headadmin" && cmd != "ha" && cmd != "top" && cmd != "toph" && cmd != "join" && cmd != "dolacz" && cmd != "leave" && cmd != "opusc" && cmd != "k" && cmd != "random" && cmd != "rnd" && cmd != "pod" && cmd != "podaj" && cmd != "p") return false;

            if (!senderIsHostOrAdmin)
            {
                if (cmdLastUseTime == null) cmdLastUseTime = new Dictionary<int, float>();
                // Bet, join and leave may repeat every 0.5 s, everything else every 1.5 s. The
                // time comes from realtimeSinceStartup, so timeScale does not affect it.
                float throttleSec = (cmd == "bet" || cmd == "join" || cmd == "dolacz" || cmd == "leave" || cmd == "opusc") ? 0.5f : 1.5f;
                float lastUse;
                if (cmdLastUseTime.TryGetValue(senderIndex, out lastUse))
                {
                    // Example with a 1.5 s window: a command at 10.0 s, then one at 11.0 s is
                    // dropped (1.0 < 1.5). The stored time is not refreshed on a drop, so a third
                    // at 11.6 s goes through.
                    if (Time.realtimeSinceStartup - lastUse < throttleSec) return true; // silently ignore spam
                }
                // The time is recorded before dispatch, so a command that later fails its own
                // checks still starts the cooldown.
                cmdLastUseTime[senderIndex] = Time.realtimeSinceStartup;
            }

            if (cmd == "k")
            {
                SendCommandListPrivate(senderIndex);
                return true;
            }
            if (cmd == "votekick")
            {
                if (string.IsNullOrEmpty(cmdArg)) { SendPrivateSystemLine(senderIndex, "^4[VOTEKICK] ^0Użycie: ^2!votekick <nick lub #id>"); return true; }
                // Counted with CountOnlinePlayers; below 3 people no vote is started.
                if (CountOnlinePlayers() < 3) { SendPrivateSystemLine(senderIndex, "^1[VOTEKICK] ^0Wymagane minimum 3 osoby w pokoju."); return true; }
                
                // ResolvePlayerIndex returns -2 for an ambiguous nick and another negative value
                // when nothing matches; both are checked before the index is used.
                int targetIdx = ResolvePlayerIndex(cmdArg);
                if (targetIdx == -2) { SendPrivateSystemLine(senderIndex, "^1[VOTEKICK] ^0Pasuje kilku graczy — wpisz dokładniejszy nick."); return true; }
                if (targetIdx < 0) { SendPrivateSystemLine(senderIndex, "^1[VOTEKICK] ^0Nie znaleziono gracza: " + cmdArg); return true; }
                if (targetIdx == senderIndex) { SendPrivateSystemLine(senderIndex, "^1[VOTEKICK] ^0Nie możesz głosować za wyrzuceniem siebie."); return true; }
                
                CPlayer target = GameManager.instance.players[targetIdx];
                // Slot 0 (the host) and any player with isAdmin cannot be voted out.
                if (targetIdx == 0 || target.isAdmin)
                {
                    SendPrivateSystemLine(senderIndex, "^1[VOTEKICK] ^0Nie można wyrzucić Hosta ani Admina!");
                    return true;
                }
                
                StartKickVote(senderIndex, targetIdx, target);
                return true;
            }

            // AFK tracking is refreshed before every remaining command, but not for !k or
            // !votekick, which return earlier.
            UpdateAfkTracking();
            if (cmd == "ready" || cmd == "r")
        {
            HandleReadyCommand(senderIndex, sender);
            return true;
        }
            if (cmd == "afkcheck")
        {
            HandleAfkCheckCommand();
            return true;
        }
            if (cmd == "ff")
        {
            HandleForfeitCommand(senderIndex, sender);
            return true;
        }
            if (cmd == "bet")
        {
            HandleBetCommand(senderIndex, sender, cmdArg);
            return true;
        }
            if (cmd == "bets" || cmd == "typer")
        {
            HandleTyperCommand(senderIndex, sender);
            return true;
        }
            if (cmd == "pod" || cmd == "podaj")
        {
            HandlePodajCommand(senderIndex, sender, cmdArg);
            return true;
        }
            if (cmd == "p")
        {
            HandlePauseCommand(senderIndex, sender, cmdArg);
            return true;
        }

            if (cmd == "cup")
        {
            // !cup uses the same tournament handler as !turniej, but its argument first passes
            // through NormalizeCupArg.
            HandleTurniejCommand(senderIndex, sender, NormalizeCupArg(cmdArg), senderIsHostOrAdmin);
            return true;
        }
            if (cmd == "ha")
        {
            // !ha only sends help text; head-admin changes go through !headadmin.
            SendHeadAdminHelp(senderIndex, sender);
            return true;
        }

            if (cmd == "turniej")
        {
            HandleTurniejCommand(senderIndex, sender, cmdArg, senderIsHostOrAdmin);
            return true;
        }

            if (cmd == "rnd" || cmd == "random")
        {
            HandleRandomyCommand(senderIndex, sender, cmdArg, senderIsHostOrAdmin);
            return true;
        }

            if (cmd == "headadmin")
        {
            HandleHeadAdminCommand(senderIndex, sender, cmdArg, senderIsHostOrAdmin);
            return true;
        }

            if (cmd == "top")
        {
            // !top and !toph call the same handler and differ only in the boolean flag.
            HandleTopCommand(senderIndex, false);
            return true;
        }

            if (cmd == "toph")
        {
            HandleTopCommand(senderIndex, true);
            return true;
        }

            if (cmd == "join" || cmd == "dolacz")
        {
            HandleJoinCommand(senderIndex, sender);
            return true;
        }

            if (cmd == "leave" || cmd == "opusc")
        {
            HandleLeaveCommand(senderIndex, sender);
            return true;
        }

            return false;
        }

        /// <summary>
        /// Tabs outside 0..2 fall back to tab 0. showStats is reset to 0 and the game menu is
        /// closed through SetMenu(false, Main) before the window is flagged visible.
        /// </summary>
        public virtual void OpenTyperWindow(int tab)
        {
            if (tab < 0 || tab > 2) tab = 0;
            typerWindowTab = tab;
            showStats = 0;
            showTyperWindow = true;
            if (GameManager.instance != null)
                GameManager.instance.SetMenu(false, MenuGameState.Main);
        }

        /// <summary>
        /// Reopening uses the stored typerWindowTab, so the window comes back on the tab it was
        /// last showing.
        /// </summary>
        public virtual void ToggleTyperWindow()
        {
            if (showTyperWindow)
            {
                CloseTyperWindow();
                return;
            }

            OpenTyperWindow(typerWindowTab);
        }

        public virtual void CloseTyperWindow()
        {
            showTyperWindow = false;
        }

        /// <summary>
        /// Slot 0 is the local host player, so its line goes straight into local chat. Any other
        /// slot gets RPC "R" sent only to that player's connection, and only when running as server
        /// with an existing player. Out-of-range slots and empty lines do nothing.
        /// </summary>
        private void SendPrivateSystemLine(int targetIndex, string line)
        {
            if (GameManager.instance == null || GameManager.instance.players == null || string.IsNullOrEmpty(line)) return;
            if (targetIndex < 0 || targetIndex >= GameManager.instance.players.Length) return;

            if (targetIndex == 0)
            {
                GameManager.instance.AddToChat(line, string.Empty, false, false, true);
                return;
            }

            if (Network.isServer && NetworkManager.instance != null)
            {
                CPlayer target = GameManager.instance.players[targetIndex];
                if (target != null && target.exist)
                    NetworkManager.instance.GetComponent<NetworkView>().RPC("R", target.networkPlayer, line, string.Empty, false);
            }
        }

        /// <summary>
        /// When this instance is not a client, the text is handled directly as coming from slot 0.
        /// A client sends it to the server through AddToChatAtServer, together with its own
        /// NetworkPlayer.
        /// </summary>
        private void SendLocalChatCommand(string cmdText)
        {
            if (string.IsNullOrEmpty(cmdText) || GameManager.instance == null) return;

            if (!Network.isClient)
            {
                HandleChatCommand(0, cmdText, false);
                return;
            }

            if (NetworkManager.instance != null)
                NetworkManager.instance.GetComponent<NetworkView>().RPC("AddToChatAtServer", RPCMode.Server, cmdText, false, Network.player);
        }
        
        /// <summary>
        /// Loads a flag texture from Resources under "Flags/" plus the code and caches the result.
        /// A missing asset is cached too, so TryGetValue then returns a null texture and the failed
        /// lookup is not repeated.
        /// </summary>
        private Texture GetCachedFlag(string countryCode)
        {
            if (string.IsNullOrEmpty(countryCode)) return null;
            if (flagTextureCache == null) flagTextureCache = new Dictionary<string, Texture>();
            Texture t; if (flagTextureCache.TryGetValue(countryCode, out t)) return t;
            t = (Texture)Resources.Load("Flags/" + countryCode, typeof(Texture));
            flagTextureCache[countryCode] = t; return t;
        }

        /// <summary>
        /// Host only. The player is added once to moddedClientPlayers; duplicates are found by a
        /// linear scan. The reply is sent on every call, even for a repeat registration, so a
        /// retried hello still gets a fresh copy.
        /// </summary>
        public virtual void RegisterModdedClient(NetworkPlayer player)
        {
            if (!Network.isServer) return;
            if (moddedClientPlayers == null) moddedClientPlayers = new List<NetworkPlayer>();
            
            bool exists = false;
            for (int i = 0; i < moddedClientPlayers.Count; i++)
            {
                if (moddedClientPlayers[i] == player)
                {
                    exists = true;
                    break;
                }
            }
            
            if (!exists) moddedClientPlayers.Add(player);

            if (NetworkManager.instance != null)
            {
                string payload = BuildTyperTournamentSyncPayload();
                NetworkView nv = NetworkManager.instance.GetComponent<NetworkView>();
                // The full state payload goes first, then up to the 10 newest history entries, one
                // RPC each, all addressed only to this player.
                nv.RPC("SyncTyperStateRPC", player, payload);
                
                // Wyślij również ostatnie 10 wpisów z historii turniejów!
                if (tourneyHistory != null && tourneyHistory.Count > 0)
                {
                    // Example: 15 history entries give start 5, so indices 5..14 are sent in
                    // order.
                    int start = tourneyHistory.Count - 10;
                    if (start < 0) start = 0;
                    for (int h = start; h < tourneyHistory.Count; h++)
                    {
                        TourneyHistoryEntry e = tourneyHistory[h];
                        if (e == null) continue;
                        string enc = EncodeTourneyHistoryEntry(e);
                        if (!string.IsNullOrEmpty(enc))
                        {
                            nv.RPC("CareerDataRPC", player, enc);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes every matching entry; the loop runs backwards so RemoveAt does not skip the
        /// element after a removed one.
        /// </summary>
        public virtual void OnServerPlayerDisconnected(NetworkPlayer player)
        {
            if (moddedClientPlayers == null) return;
            for (int i = moddedClientPlayers.Count - 1; i >= 0; i--)
            {
                if (moddedClientPlayers[i] == player) moddedClientPlayers.RemoveAt(i);
            }
        }

        /// <summary>
        /// When this instance is not a client, the handshake flags are reset so a later session as
        /// client starts over. As a client with a known local slot, the first call wipes synced
        /// state and sends ModTyperHelloRPC. Later calls resend the hello while no payload has
        /// arrived, at most twice.
        /// </summary>
        private void UpdateModTyperHandshake()
        {
            if (!Network.isClient)
            {
                if (sentModTyperHello)
                {
                    sentModTyperHello = false;
                    typerSyncReceived = false;
                    modTyperHelloRetryCount = 0;
                }
                return;
            }

            if (GameManager.instance == null || NetworkManager.instance == null || GameManager.instance.localPlayerIndex < 0) return;

            if (!sentModTyperHello)
            {
                // Local lists and flags are cleared before the hello, so nothing from an earlier
                // session stays on screen until the host's payload arrives.
                if (currentMatchBets != null) currentMatchBets.Clear();
                if (typerLeaderboard != null) typerLeaderboard.Clear();
                if (tourneySignups != null) tourneySignups.Clear();
                if (tourneyTeams != null) tourneyTeams.Clear();
                if (tourneyMatches != null) tourneyMatches.Clear();

                typerLastResultText = string.Empty;
                typerBettingLocked = false;
                tourneyState = 0;
                tourneyActiveMatchIdx = -1;
                tourneyChampionName = string.Empty;
                typerSyncReceived = false;

                sentModTyperHello = true;
                modTyperHelloRetryCount = 0;
                modTyperHelloRetryAt = Time.realtimeSinceStartup + 2.5f;
                NetworkManager.instance.GetComponent<NetworkView>().RPC("ModTyperHelloRPC", RPCMode.Server);
                return;
            }

            // Example: hello at 100.0 s, retries at 102.5 s and 105.5 s, then no more, even if no
            // payload came. typerSyncReceived is set by ApplyTyperTournamentSync.
            if (!typerSyncReceived && modTyperHelloRetryCount < 2 && Time.realtimeSinceStartup >= modTyperHelloRetryAt)
            {
                modTyperHelloRetryCount++;
                modTyperHelloRetryAt = Time.realtimeSinceStartup + 3f;
                NetworkManager.instance.GetComponent<NetworkView>().RPC("ModTyperHelloRPC", RPCMode.Server);
            }
        }

        /// <summary>
        /// Builds six newline-separated sections. The first is a '|' header of 14 fields starting
        /// with "V1"; the others hold bets, leaderboard, signups, teams and matches, with records
        /// split by ';' and fields by ','. Numbers use invariant culture and text fields go through
        /// EncodeH2HKey. ApplyTyperTournamentSync reads fields by position, so any change in order
        /// must be made in both methods.
        /// </summary>
        private string BuildTyperTournamentSyncPayload()
        {
            CultureInfo inv = CultureInfo.InvariantCulture;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("V1|");
            sb.Append(typerBettingLocked ? "1" : "0").Append('|');
            sb.Append(EncodeH2HKey(typerLastResultText)).Append('|');
            sb.Append(tourneyState.ToString(inv)).Append('|');
            sb.Append(tourneyTeamSize.ToString(inv)).Append('|');
            sb.Append(tourneyBalanceTeams ? "1" : "0").Append('|');
            sb.Append(tourneyTotalRounds.ToString(inv)).Append('|');
            sb.Append(tourneyActiveMatchIdx.ToString(inv)).Append('|');
            sb.Append(EncodeH2HKey(tourneyChampionName)).Append('|');
            sb.Append(typerMatchesSettled.ToString(inv)).Append('|');
            sb.Append(tourneyLimitSyncSeq.ToString(inv)).Append('|');
            sb.Append(tourneyDefaultScoreLim.ToString(inv)).Append('|');
            sb.Append(tourneyDefaultTimeLim.ToString(inv)).Append('|');
            // The header ends with '\n', and the bets, leaderboard, signup and team sections each
            // append their own newline. An empty list still leaves an empty section, so the
            // section count stays at six.
            sb.Append(IsRandomyModeActive() ? "1" : "0").Append('\n');

            if (currentMatchBets != null)
            {
                for (int i = 0; i < currentMatchBets.Count; i++)
                {
                    TyperBet bet = currentMatchBets[i];
                    if (i > 0) sb.Append(';');
                    sb.Append(EncodeH2HKey(bet.bettorKey)).Append(',');
                    sb.Append(EncodeH2HKey(bet.bettorNick)).Append(',');
                    sb.Append(bet.redScore.ToString(inv)).Append(',');
                    sb.Append(bet.blueScore.ToString(inv)).Append(',');
                    sb.Append(EncodeH2HKey(bet.mvpKey)).Append(',');
                    sb.Append(EncodeH2HKey(bet.mvpNick));
                }
            }
            sb.Append('\n');

            if (typerLeaderboard != null)
            {
                // Only the first 40 leaderboard entries are sent, in the list's current order.
                int max = Mathf.Min(typerLeaderboard.Count, 40);
                for (int i = 0; i < max; i++)
                {
                    TyperLeaderboardEntry entry = typerLeaderboard[i];
                    if (i > 0) sb.Append(';');
                    sb.Append(EncodeH2HKey(entry.key)).Append(',');
                    sb.Append(EncodeH2HKey(entry.nick)).Append(',');
                    sb.Append(entry.points.ToString(inv)).Append(',');
                    sb.Append(entry.exactHits.ToString(inv)).Append(',');
                    sb.Append(entry.winnerHits.ToString(inv)).Append(',');
                    sb.Append(entry.mvpHits.ToString(inv)).Append(',');
                    sb.Append(entry.totalBets.ToString(inv)).Append(',');
                    sb.Append(entry.currentStreak.ToString(inv)).Append(',');
                    sb.Append(entry.bestStreak.ToString(inv)).Append(',');
                    sb.Append(entry.lastDelta.ToString(inv));
                }
            }
            sb.Append('\n');

            if (tourneySignups != null)
            {
                for (int i = 0; i < tourneySignups.Count; i++)
                {
                    TourneySignup signup = tourneySignups[i];
                    if (i > 0) sb.Append(';');
                    sb.Append(EncodeH2HKey(signup.key)).Append(',');
                    sb.Append(EncodeH2HKey(signup.nick));
                }
            }
            sb.Append('\n');

            if (tourneyTeams != null)
            {
                for (int i = 0; i < tourneyTeams.Count; i++)
                {
                    TourneyTeam team = tourneyTeams[i];
                    if (i > 0) sb.Append(';');
                    sb.Append(team.id.ToString(inv)).Append(',');
                    sb.Append(EncodeH2HKey(team.name)).Append(',');
                    // Member keys and nicks are two parallel '~' lists; a team with no members
                    // gives two empty fields, which the reader skips.
                    for (int j = 0; j < team.memberKeys.Count; j++)
                    {
                        if (j > 0) sb.Append('~');
                        sb.Append(EncodeH2HKey(team.memberKeys[j]));
                    }
                    sb.Append(',');
                    for (int j = 0; j < team.memberNicks.Count; j++)
                    {
                        if (j > 0) sb.Append('~');
                        sb.Append(EncodeH2HKey(team.memberNicks[j]));
                    }
                }
            }
            sb.Append('\n');

            if (tourneyMatches != null)
            {
                for (int i = 0; i < tourneyMatches.Count; i++)
                {
                    TourneyMatch match = tourneyMatches[i];
                    if (i > 0) sb.Append(';');
                    sb.Append(match.id.ToString(inv)).Append(',');
                    sb.Append(match.round.ToString(inv)).Append(',');
                    sb.Append(match.slot.ToString(inv)).Append(',');
                    sb.Append(match.teamAId.ToString(inv)).Append(',');
                    sb.Append(match.teamBId.ToString(inv)).Append(',');
                    sb.Append(match.scoreA.ToString(inv)).Append(',');
                    sb.Append(match.scoreB.ToString(inv)).Append(',');
                    sb.Append(match.winnerTeamId.ToString(inv)).Append(',');
                    sb.Append(match.finished ? "1" : "0").Append(',');
                    sb.Append(match.isWalkover ? "1" : "0").Append(',');
                    sb.Append(match.isThirdPlace ? "1" : "0");
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Sends one payload to every registered client. Entries whose NetworkPlayer no longer maps
        /// to a player slot are removed during the reverse loop. Does nothing on clients or when no
        /// client is registered.
        /// </summary>
        private void BroadcastTyperTournamentState()
        {
            if (!Network.isServer || NetworkManager.instance == null || GameManager.instance == null) return;
            if (moddedClientPlayers == null || moddedClientPlayers.Count == 0) return;

            string payload = BuildTyperTournamentSyncPayload();
            NetworkView nv = NetworkManager.instance.GetComponent<NetworkView>();

            for (int i = moddedClientPlayers.Count - 1; i >= 0; i--)
            {
                NetworkPlayer np = moddedClientPlayers[i];
                int idx = GameManager.instance.FindPlayerIndex(np);
                if (idx < 0)
                {
                    moddedClientPlayers.RemoveAt(i);
                    continue;
                }
                nv.RPC("SyncTyperStateRPC", np, payload);
            }
        }

        /// <summary>
        /// Rebuilds client state from a host payload. A payload with fewer than six sections, fewer
        /// than 10 header fields or a first field other than "V1" is ignored completely. Any
        /// exception is swallowed, which leaves whatever was assigned before the throw, and
        /// typerSyncReceived is set only after a full pass.
        /// </summary>
        public virtual void ApplyTyperTournamentSync(string payload)
        {
            if (string.IsNullOrEmpty(payload)) return;

            try
            {
                string[] parts = payload.Split(new char[] { '\n' });
                if (parts.Length < 6) return;

                string[] fields = parts[0].Split(new char[] { '|' });
                if (fields.Length < 10 || fields[0] != "V1") return;

                typerBettingLocked = fields[1] == "1";
                typerLastResultText = DecodeH2HKey(fields[2]);
                tourneyState = ParseIntSafe(fields[3], 0);
                // Team size is clamped to 1..3: 5 becomes 3, and 0 becomes 1.
                tourneyTeamSize = Mathf.Clamp(ParseIntSafe(fields[4], 1), 1, 3);
                tourneyBalanceTeams = fields[5] == "1";
                tourneyTotalRounds = ParseIntSafe(fields[6], 0);
                tourneyActiveMatchIdx = ParseIntSafe(fields[7], -1);
                tourneyChampionName = DecodeH2HKey(fields[8]);
                typerMatchesSettled = ParseIntSafe(fields[9], 0);
                // The random-mode flag is read only when the header has all 14 fields. When it is
                // set, it marks a pending match and arms it for 900 s from now.
                if (fields.Length >= 14)
                {
                    bool serverRnd = fields[13] == "1";
                    randomModeActive = serverRnd;
                    if (serverRnd)
                    {
                        randomModeSince = Time.realtimeSinceStartup;
                        randomPendingMatch = true;
                        randomArmedUntil = Time.realtimeSinceStartup + 900f;
                    }
                    else if (!randomPendingMatch) randomModeActive = false;
                }
                if (fields.Length >= 13)
                {
                    int seq = ParseIntSafe(fields[10], 0);
                    int sl = ParseIntSafe(fields[11], 0);
                    int tl = ParseIntSafe(fields[12], 0);
                    // Limits apply once per sequence number. A repeated seq, seq 0, or both limits
                    // at 0 leaves the current limits alone, so a rebroadcast with the same seq
                    // does not overwrite limits changed locally since.
                    if (seq > 0 && seq != lastAppliedTourneyLimitSeq && (sl > 0 || tl > 0))
                    {
                        lastAppliedTourneyLimitSeq = seq;
                        tourneyDefaultScoreLim = sl;
                        tourneyDefaultTimeLim = tl;
                        if (GameManager.instance != null)
                        {
                            GameManager.instance.scoreLimit = sl;
                            GameManager.instance.timeLimit = tl;
                            // The byte casts keep only the low 8 bits of each value.
                            scoreLimit = (byte)sl;
                            timeLimit = (byte)tl;
                            lastSyncedClientMenuScore = sl;
                            lastSyncedClientMenuTime = tl;
                        }

                        ScheduleDefaultMenuLimits(sl, tl);
                    }
                }

                if (currentMatchBets == null) currentMatchBets = new List<TyperBet>();
                // Bets are replaced as a whole. Records with fewer than six fields are skipped,
                // including the single empty record produced by an empty section.
                currentMatchBets.Clear();
                string[] betParts = parts[1].Split(new char[] { ';' });
                for (int i = 0; i < betParts.Length; i++)
                {
                    string[] f = betParts[i].Split(new char[] { ',' });
                    if (f.Length < 6) continue;
                    TyperBet bet = new TyperBet();
                    bet.bettorKey = DecodeH2HKey(f[0]);
                    bet.bettorNick = DecodeH2HKey(f[1]);
                    bet.redScore = ParseIntSafe(f[2], 0);
                    bet.blueScore = ParseIntSafe(f[3], 0);
                    bet.mvpKey = DecodeH2HKey(f[4]);
                    bet.mvpNick = DecodeH2HKey(f[5]);
                    currentMatchBets.Add(bet);
                }

                // The leaderboard is parsed into a temporary list first, so the decision below can
                // look at the result before the live list is touched.
                List<TyperLeaderboardEntry> syncedTyperBoard = new List<TyperLeaderboardEntry>();

                string[] boardParts = parts[2].Split(new char[] { ';' });
                for (int i = 0; i < boardParts.Length; i++)
                {
                    string[] f = boardParts[i].Split(new char[] { ',' });
                    if (f.Length < 10) continue;
                    TyperLeaderboardEntry entry = new TyperLeaderboardEntry();
                    entry.key = DecodeH2HKey(f[0]);
                    entry.nick = DecodeH2HKey(f[1]);
                    entry.points = ParseIntSafe(f[2], 0);
                    entry.exactHits = ParseIntSafe(f[3], 0);
                    entry.winnerHits = ParseIntSafe(f[4], 0);
                    entry.mvpHits = ParseIntSafe(f[5], 0);
                    entry.totalBets = ParseIntSafe(f[6], 0);
                    entry.currentStreak = ParseIntSafe(f[7], 0);
                    entry.bestStreak = ParseIntSafe(f[8], 0);
                    entry.lastDelta = ParseIntSafe(f[9], 0);
                    syncedTyperBoard.Add(entry);
                }

                // The current leaderboard is kept only when the payload's board is empty, no sync
                // has been received since the hello, and a local board already has entries;
                // otherwise it is replaced entry by entry.
                if (!(syncedTyperBoard.Count == 0 && !typerSyncReceived
                    && syncedTyperBoard != null && typerLeaderboard != null && typerLeaderboard.Count > 0)) {
                    if (typerLeaderboard == null) typerLeaderboard = new List<TyperLeaderboardEntry>();
                    typerLeaderboard.Clear();
                    for (int i = 0; i < syncedTyperBoard.Count; i++) typerLeaderboard.Add(syncedTyperBoard[i]);
                }

                if (tourneySignups == null) tourneySignups = new List<TourneySignup>();
                tourneySignups.Clear();
                string[] signupParts = parts[3].Split(new char[] { ';' });
                for (int i = 0; i < signupParts.Length; i++)
                {
                    string[] f = signupParts[i].Split(new char[] { ',' });
                    if (f.Length < 2) continue;
                    TourneySignup signup = new TourneySignup();
                    signup.key = DecodeH2HKey(f[0]);
                    signup.nick = DecodeH2HKey(f[1]);
                    tourneySignups.Add(signup);
                }

                if (tourneyTeams == null) tourneyTeams = new List<TourneyTeam>();
                tourneyTeams.Clear();
                string[] teamParts = parts[4].Split(new char[] { ';' });
                for (int i = 0; i < teamParts.Length; i++)
                {
                    string[] f = teamParts[i].Split(new char[] { ',' });
                    if (f.Length < 4) continue;
                    TourneyTeam team = new TourneyTeam();
                    team.id = ParseIntSafe(f[0], 0);
                    team.name = DecodeH2HKey(f[1]);
                    
                    if (!string.IsNullOrEmpty(f[2]))
                    {
                        string[] keys = f[2].Split(new char[] { '~' });
                        for (int m = 0; m < keys.Length; m++) team.memberKeys.Add(DecodeH2HKey(keys[m]));
                    }
                    if (!string.IsNullOrEmpty(f[3]))
                    {
                        string[] nicks = f[3].Split(new char[] { '~' });
                        for (int m = 0; m < nicks.Length; m++) team.memberNicks.Add(DecodeH2HKey(nicks[m]));
                    }
                    tourneyTeams.Add(team);
                }

                if (tourneyMatches == null) tourneyMatches = new List<TourneyMatch>();
                tourneyMatches.Clear();
                string[] matchParts = parts[5].Split(new char[] { ';' });
                for (int i = 0; i < matchParts.Length; i++)
                {
                    string[] f = matchParts[i].Split(new char[] { ',' });
                    if (f.Length < 10) continue;
                    TourneyMatch match = new TourneyMatch();
                    // A missing match id falls back to the record's position i; team ids, scores
                    // and winner default to -1.
                    match.id = ParseIntSafe(f[0], i);
                    match.round = ParseIntSafe(f[1], 0);
                    match.slot = ParseIntSafe(f[2], 0);
                    match.teamAId = ParseIntSafe(f[3], -1);
                    match.teamBId = ParseIntSafe(f[4], -1);
                    match.scoreA = ParseIntSafe(f[5], -1);
                    match.scoreB = ParseIntSafe(f[6], -1);
                    match.winnerTeamId = ParseIntSafe(f[7], -1);
                    match.finished = f[8] == "1";
                    match.isWalkover = f[9] == "1";
                    // Records with only ten fields derive isThirdPlace from slot >= 9000.
                    match.isThirdPlace = f.Length >= 11 ? f[10] == "1" : match.slot >= 9000;
                    tourneyMatches.Add(match);
                }

                typerSyncReceived = true;
            }
            catch { }
        }

        /// <summary>
        /// Betting counts as closed while the lock flag is set, or whenever a match is in Play and
        /// not in after-game, so the check holds even before UpdateTyperLockState has run.
        /// </summary>
        private bool IsTyperBettingClosed()
        {
            if (typerBettingLocked) return true;
            if (GameManager.instance != null && GameManager.instance.gameStatus == GameStatus.Play && !GameManager.instance.isAfterGame) return true;
            return false;
        }

        /// <summary>
        /// Keeps typerBettingLocked in step with the play phase and prunes bets through
        /// PruneActivePlayerBets. It broadcasts only when the lock flips or pruning reports a
        /// change, so a call that changes nothing sends nothing.
        /// </summary>
        private void UpdateTyperLockState()
        {
            if (GameManager.instance == null) return;
            
            bool stateChanged = false;
            bool playPhase = GameManager.instance.gameStatus == GameStatus.Play && !GameManager.instance.isAfterGame;
            
            if (typerBettingLocked && !playPhase)
            {
                typerBettingLocked = false;
                stateChanged = true;
            }
            else if (!typerBettingLocked && playPhase)
            {
                typerBettingLocked = true;
                stateChanged = true;
            }
            
            if (PruneActivePlayerBets()) stateChanged = true;
            
            if (stateChanged)
            {
                BroadcastTyperTournamentState();
            }
        }

        /// <summary>
        /// Locks right away and always broadcasts, without waiting for the phase check in
        /// UpdateTyperLockState.
        /// </summary>
        private void OnTyperMatchStarted()
        {
            typerBettingLocked = true;
            PruneActivePlayerBets();
            BroadcastTyperTournamentState();
        }

        /// <summary>
        /// Compares NormalizeNickKey of each online player's nick with key and returns the first
        /// matching slot, or -1; key must already be in normalized form to match.
        /// </summary>
        private int FindOnlinePlayerIndexByKey(string key)
        {
            if (string.IsNullOrEmpty(key) || GameManager.instance == null || GameManager.instance.players == null) return -1;
            for (int i = 0; i < GameManager.instance.players.Length; i++)
            {
                CPlayer p = GameManager.instance.players[i];
                if (p != null && p.exist && NormalizeNickKey(p.nick) == key) return i;
            }
            return -1;
        }

        /// <summary>
        /// Finds an entry by key with a linear scan. A found entry gets its nick updated only when
        /// a non-empty nick is passed; a missing one is appended at the end with zeroed counters.
        /// </summary>
        private TyperLeaderboardEntry GetOrCreateTyperEntry(string key, string nick)
        {
            if (typerLeaderboard == null) typerLeaderboard = new List<TyperLeaderboardEntry>();

            for (int i = 0; i < typerLeaderboard.Count; i++)
            {
                if (typerLeaderboard[i].key == key)
                {
                    if (!string.IsNullOrEmpty(nick)) typerLeaderboard[i].nick = nick;
                    return typerLeaderboard[i];
                }
            }

            TyperLeaderboardEntry entry = new TyperLeaderboardEntry();
            entry.key = key;
            entry.nick = nick;
            typerLeaderboard.Add(entry);
            return entry;
        }
}
