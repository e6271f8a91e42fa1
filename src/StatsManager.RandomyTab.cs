/*
 * Draws the Randomy tab of the stats panel and runs a weighted draw of Red/Blue line-ups, plus the
 * room history window and its per-day totals table. A roll runs on the host. It takes every
 * existing player slot and weights each one by whether its nick already has matches in
 * roomStatsList. It then picks without putting back, shuffles, splits the picks in half, restarts
 * the game in warm-up with a goal or time limit and sends the unpicked to spectators at once. The
 * picked players are only marked in randomAssignStage and are moved a tenth of a second later by
 * UpdateRandomyTeamAssign, which must keep being called until randomRollAt drops back to -1. The
 * history part filters matchHistory for random matches and draws the day totals that
 * BuildDayAggregates returns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class StatsManager : MonoBehaviour
{
    // ====================================================================
    // Okno RANDOMY: losuje sklady RED/BLUE z graczy w pokoju, z priorytetem
    // (kto nie gral ma wieksza szanse). Limity: 1v1 = 8 goli, 2v2/3v3 = 3 minuty.
    // Losowanie: Host lub Headadmin (zleca hostowi). Po losowaniu uruchamia warmup.
    // ====================================================================

    private const int RANDOMY_DEFAULT_GOALS = 8;   // 1v1: do 8 goli
    /// <summary>
    /// The two limits exclude each other: a 1v1 roll sets goals to 8 and time to 0, while a 2v2 or
    /// 3v3 roll sets time to 3 and goals to 0.
    /// </summary>
    private const int RANDOMY_DEFAULT_TIME = 3;    // 2v2/3v3: 3 minuty czasu gry

    /// <summary>
    /// Body of the Randomy tab, drawn inside one vertical group of height bodyH. Every exit path
    /// must reach EndVertical, and GUI.enabled must be put back to its old value before the method
    /// returns.
    /// </summary>
    private void DrawRandomyTab(float innerW, float bodyH)
    {
        // Akcje wymagajace hosta (RPC): prawdziwy host LUB headadmin (i wtedy wysylamy zlecenie).
        bool iAmHost = !Network.isClient;
        // iAmHost is also true with no network running, because Network.isClient is then false, so
        // an offline game counts as host.
        bool iAmHeadadmin = GameManager.instance != null && GameManager.instance.localPlayer != null &&
                            GameManager.instance.localPlayer.headadmin;
        bool canRoll = iAmHost || iAmHeadadmin;

        // Okno RANDOMY jest dostepne jako podglad. Same losowanie i start randomow
        // wymagaja Host albo Headadmin.

        GUILayout.BeginVertical(GUILayout.Height(bodyH));
        GUILayout.Label("<color=#FBBF24><b>RANDOMY</b></color>  <color=#94A3B8>— losowe sklady, czyste fer.</color>", rmCellLeftStyle, GUILayout.Height(22f));
        if (iAmHeadadmin && !iAmHost) GUILayout.Label("<color=#F87171><b>◆ HEADADMIN</b></color>  <color=#94A3B8>— losowanie zleca hostowi.</color>", rmCellLeftStyle, GUILayout.Height(18f));

        // The early return happens before GUI.enabled is touched, so it only has to close the
        // vertical group.
        if (!canRoll)
        {
            GUILayout.Space(8f);
            GUILayout.Label("<color=#FF6B6B>Losowanie robi Host lub Headadmin. Ta zakladka jest tylko podgladem.</color>", rmCellLeftStyle, GUILayout.Height(22f));
            GUILayout.EndVertical();
            return;
        }

        // Blokada w trakcie turnieju.
        // Po skonczeniu turnieju Randomy znow sa dostepne.
        bool tyBlocked = (tourneyState == 1 || tourneyState == 2);
        // The old GUI.enabled is saved so the end of the method can restore it rather than force
        // it to true. If a caller had already disabled the GUI, it stays disabled.
        bool prevEnabled = GUI.enabled;
        if (tyBlocked)
        {
            GUILayout.Space(6f);
            GUILayout.Label("<color=#F87171><b>🔒 Turniej trwa — okno RANDOMY jest zablokowane do jego końca.</b></color>", rmCellLeftStyle, GUILayout.Height(22f));
            GUI.enabled = false;
        }

        GUILayout.Space(6f);
        GUILayout.Label("<color=#38BDF8><b>FORMAT</b></color>", rmCellLeftStyle, GUILayout.Height(20f));
        GUILayout.BeginHorizontal();
        // Sizes 1 to 3 map straight to randomTeamSize. Picking one also runs
        // ApplyRandomyFormatLimits, so the limits follow the format at once.
        for (int fi = 1; fi <= 3; fi++)
        {
            bool sel = (randomTeamSize == fi);
            if (GUILayout.Button(fi + "v" + fi, sel ? tyBtnGold : stBtnSecondary, GUILayout.Width(64f), GUILayout.Height(28f)))
            {
                randomTeamSize = fi;
                ApplyRandomyFormatLimits();
            }
            GUILayout.Space(4f);
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        // Players needed for one roll, e.g. 3v3 gives 6. It is compared with the available count
        // in the label below.
        int need = randomTeamSize * 2;
        // 1v1 = 8 goli, 2v2/3v3 = 3 minuty (czas gry)
        string limHint = randomTeamSize <= 1 ? "8 goli" : "3 minuty";

        GUILayout.Space(6f);
        GUIStyle pbtn = randomPriority ? stBtnPrimary : stBtnSecondary;
        if (GUILayout.Button(randomPriority ? "Priorytet: TAK" : "Priorytet: NIE", pbtn, GUILayout.Width(140f), GUILayout.Height(26f)))
        {
            randomPriority = !randomPriority;
            ShowStatsToast(randomPriority ? "✓ Priorytet: kto nie grał, ma większą szansę" : "Priorytet wyłączony: wszyscy równo", 2.5f);
        }
        GUILayout.Label(randomPriority
            ? "  <color=#94A3B8>Kto nie grał — pełna szansa. Kto grał — mała szansa, ale nadal może wypaść.</color>"
            : "  <color=#94A3B8>Wszyscy mają równe szanse.</color>", rmCellLeftStyle, GUILayout.Height(18f));

        // ---- podglad dostepnych (live) ----
        List<int> avail = RandomyCollectAvailable();
        GUILayout.Space(8f);
        GUILayout.Label(string.Format("<color=#38BDF8><b>DOSTĘPNI</b></color>  <color=#94A3B8>— losujemy z graczy, którzy NIE grali (Obserwatorzy). Potrzeba {0}, dostępnych {1}.</color>", need, avail.Count), rmCellLeftStyle, GUILayout.Height(20f));
        for (int i = 0; i < avail.Count; i++)
        {
            // avail holds slot indexes, not players, so the player is looked up again. A slot that
            // has gone null since the list was built is skipped.
            CPlayer cp = GameManager.instance.players[avail[i]];
            if (cp == null) continue;
            string nm = StripColors(cp.nick); if (string.IsNullOrEmpty(nm)) nm = "?";
            GUILayout.Label("  <color=#34D399>•</color> " + nm, rmCellLeftStyle, GUILayout.Height(18f));
        }
        if (avail.Count == 0) GUILayout.Label("  <color=#94A3B8>brak — wszyscy obecnie grają.</color>", rmCellLeftStyle, GUILayout.Height(18f));

        // ---- ostatnie losowanie (przypomnienie) ----
        if (randomLastRed > 0 || randomLastBlue > 0)
        {
            GUILayout.Space(8f);
            GUILayout.Label(string.Format("<color=#FBBF24><b>OSTATNIE LOSOWANIE</b></color>  <color=#94A3B8>({0} vs {1})</color>", randomLastRed, randomLastBlue), rmCellLeftStyle, GUILayout.Height(20f));
            int r = 0, b = 0;
            for (int i = 0; i < GameManager.instance.players.Length; i++)
            {
                CPlayer cp = GameManager.instance.players[i];
                if (cp == null || !cp.exist) continue;
                string nm = StripColors(cp.nick); if (string.IsNullOrEmpty(nm)) nm = "?";
                if (cp.team == Team.Red && r < randomLastRed) { GUILayout.Label("  <color=#F87171><b>RED</b></color>  " + nm, rmCellLeftStyle, GUILayout.Height(18f)); r++; }
                else if (cp.team == Team.Blue && b < randomLastBlue) { GUILayout.Label("  <color=#60A5FA><b>BLUE</b></color> " + nm, rmCellLeftStyle, GUILayout.Height(18f)); b++; }
            }
        }

        // ---- zwyciestwa RED/BLUE ----
        DrawRandomyMatchControls();

        // ---- duzy przycisk losuj + (host) koniec ----
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        // The button is live for a host and for a headadmin client. RandomyRoll itself decides
        // whether to roll here or send a request.
        if (GUILayout.Button("🎲  KLIKNIJ LOSUJ  🎲", tyBtnGold, GUILayout.Height(44f), GUILayout.ExpandWidth(true))) RandomyRoll();
        // Only a running server sees the end button. Offline play and headadmin clients do not.
        if (IsRandomyModeActive() && Network.isServer)
        {
            GUILayout.Space(8f);
            if (GUILayout.Button("■ Zakończ randomy", tyBtnDanger, GUILayout.Width(170f), GUILayout.Height(44f))) RandomyEndMode();
        }
        GUILayout.EndHorizontal();
        GUILayout.Space(4f);
        GUILayout.Label("<color=#64748B>Priorytet: Obserwatorzy (nie grali). Gdy brakuje — gracze z RED/BLUE, ale bez zwycięzców (Win Stay). Limit: " + limHint + ".</color>", rmSmallCenterStyle, GUILayout.Height(18f));

        // ---- diagnostyka RPC (zeby szybko bylo widac czy wiadomosc dochodzi) ----
        int roomCount = 0;
        // Counts random records across the whole history, for the diagnostic line only.
        if (matchHistory != null) for (int i = 0; i < matchHistory.Count; i++) { MatchRecord rc = matchHistory[i]; if (rc != null && rc.isRandom) roomCount++; }
        // The latch shows ARM while randomArmedUntil is still ahead of the real-time clock.
        GUILayout.Label("<color=#475569>DBG " + (Network.isServer ? "HOST" : (Network.isClient ? "KLIENT" : "OFF")) +
                        " · tryb: " + (IsRandomyModeActive() ? "ON" : "off") +
                        " · pending: " + (randomPendingMatch ? "tak" : "nie") +
                        " · latch: " + (randomArmedUntil > Time.realtimeSinceStartup ? "ARM" : "-") +
                        " · RND rx: " + rndRxCount + " [" + rndRxLast + "]" +
                        " · randomów w historii: " + roomCount + "</color>", rmSmallCenterStyle, GUILayout.Height(16f));

        // Odblokuj GUI po bloku TY (zeby reszta okna nie zostala zablokowana).
        if (tyBlocked) GUI.enabled = prevEnabled;

        GUILayout.EndVertical();
    }

    // ----------------- LOSOWANIE SKLADU -----------------

    private List<int> RandomyCollectAvailable()
    {
        // Returns slot indexes of every non-null, existing player in array order. It returns an
        // empty list when the game manager or its player array is missing, so callers never get
        // null.
        List<int> l = new List<int>();
        if (GameManager.instance == null || GameManager.instance.players == null) return l;
        for (int i = 0; i < GameManager.instance.players.Length; i++)
        {
            CPlayer cp = GameManager.instance.players[i];
            if (cp != null && cp.exist) l.Add(i);
        }
        return l;
    }

    /// <summary>Losuje sklad RED/BLUE — robi to host; headadmin-klient wysyla prosbe do hosta.</summary>
    private void RandomyRoll()
    {
        // On a client nothing is rolled locally. A headadmin sends a chat RPC to the server
        // carrying a marker plus the team size. Any other client just returns.
        if (Network.isClient)
        {
            if (GameManager.instance != null && GameManager.instance.localPlayer != null && GameManager.instance.localPlayer.headadmin &&
                NetworkManager.instance != null)
            {
                NetworkManager.instance.GetComponent<NetworkView>().RPC("AddToChatAtServer", RPCMode.Server,
                    "__RANDOMY_ROLL__" + randomTeamSize, false, Network.player);
                ShowStatsToast("✓ Prośba o losowanie wysłana do hosta", 2.5f);
            }
            return;
        }

        // From here on only a host or an offline game runs the roll.
        if (GameManager.instance == null || GameManager.instance.players == null) return;

        // Blokada w trakcie turnieju.
        if (tourneyState == 1 || tourneyState == 2)
        {
            ShowStatsToast("Turniej trwa — RANDOMY zablokowane do jego końca.", 3f);
            return;
        }

        int need = randomTeamSize * 2;

        List<int> avail = RandomyCollectAvailable();
        // Example: 2v2 needs 4; with 3 players present the roll stops with a toast and no state
        // has changed yet.
        if (avail.Count < need) { ShowStatsToast(string.Format("Za mało graczy: potrzeba {0}, obecnych {1}.", need, avail.Count), 3f); return; }

        // losowanie WAGOWE bez zwracania
        List<float> weights = new List<float>();
        // Weights line up index for index with avail, and the copies below are trimmed together,
        // so pool[i] always goes with w[i].
        for (int i = 0; i < avail.Count; i++) weights.Add(RandomyWeight(avail[i]));
        List<int> chosen = new List<int>();
        {
            List<int> pool = new List<int>(avail);
            List<float> w = new List<float>(weights);
            // Draw without putting back: each pick is removed from pool and w, so nobody can be
            // chosen twice. The loop also stops if the pool runs dry.
            while (chosen.Count < need && pool.Count > 0)
            {
                int pick = RandomyPickWeighted(pool, w);
                // RandomyPickWeighted returns -1 only when the remaining weights sum to zero or
                // less, e.g. all remaining slots turned null. The pick then falls back to a
                // uniform index.
                if (pick < 0) pick = UnityEngine.Random.Range(0, pool.Count); // wszystko wagowo 0 — losuj rownomiernie
                chosen.Add(pool[pick]);
                pool.RemoveAt(pick);
                w.RemoveAt(pick);
            }
        }
        // Reached only if the pool ran out before need picks. It cannot happen when avail.Count >=
        // need, since every pass adds one player.
        if (chosen.Count < need) { ShowStatsToast("Nie udało się wylosować składu — spróbuj ponownie.", 3f); return; }

        // przetasuj wylosowanych (Fisher–Yates), zeby druzyna nie zalezala od kolejnosci
        for (int i = chosen.Count - 1; i > 0; i--) { int k = UnityEngine.Random.Range(0, i + 1); int t = chosen[i]; chosen[i] = chosen[k]; chosen[k] = t; }

        // Etap 0 = niewylosowani (trafia do obserwatorow),
        // Etap 1 = wylosowani, ktorych za moment przerzucimy na RED/BLUE, Etap 2 = przeniesieni.
        int maxPi = GameManager.instance.players.Length;
        // The three arrays are reallocated only when missing or shorter than the player array. All
        // of them are reset below either way, so no marks carry over from an earlier roll.
        if (randomAssignStage == null || randomAssignStage.Length < maxPi) { randomAssignStage = new int[maxPi]; randomAssignRed = new bool[maxPi]; randomAssignBlue = new bool[maxPi]; }
        for (int i = 0; i < maxPi; i++) { randomAssignStage[i] = 0; randomAssignRed[i] = false; randomAssignBlue[i] = false; }

        // need is always even, so half is exact: e.g. 6 picks give shuffled positions 0–2 to Red
        // and 3–5 to Blue.
        int half = chosen.Count / 2;
        for (int i = 0; i < chosen.Count; i++)
        {
            if (i < half) randomAssignRed[chosen[i]] = true; else randomAssignBlue[chosen[i]] = true;
        }
        randomLastRed = half;
        randomLastBlue = chosen.Count - half;

        // ---- KROK 1: limity i restart gry w WarmUp ----
        // Limity Randomow ustawiamy jawnie: 1v1 = gole, 2v2/3v3 = czas.
        int rGoals = randomTeamSize <= 1 ? RANDOMY_DEFAULT_GOALS : 0;
        int rTime = randomTeamSize <= 1 ? 0 : RANDOMY_DEFAULT_TIME;

        // Te same wartosci zapisujemy w menu limitow przed StartNewGame.
        randomMenuScoreLimit = rGoals;
        randomMenuTimeLimit = rTime;
        randomMenuLimitsInit = true;

        // The limits are written to these fields before StartNewGame and again after it. That way
        // both this class and GameManager hold the Randomy values whatever the restart leaves
        // behind.
        scoreLimit = (byte)rGoals;
        timeLimit = (byte)rTime;
        GameManager.instance.scoreLimit = rGoals;
        GameManager.instance.timeLimit = rTime;
        ScheduleDefaultMenuLimits(rGoals, rTime);
        GameManager.instance.StartNewGame(GameManager.instance.currentBallIndex, GameManager.instance.currentStadiumIndex, rGoals, rTime, GameStatus.Warmup, 0f);
        GameManager.instance.scoreLimit = rGoals;
        GameManager.instance.timeLimit = rTime;
        scoreLimit = (byte)rGoals;
        timeLimit = (byte)rTime;

        // Broadcasts go out only from a running server. In an offline game only the local state
        // changes.
        if (Network.isServer && NetworkManager.instance != null)
        {
            NetworkManager.instance.GetComponent<NetworkView>().RPC("K",
                RPCMode.Others, GameManager.instance.currentBallIndex, GameManager.instance.currentStadiumIndex,
                rGoals, rTime, (int)GameStatus.Warmup, 0f);
            NetworkManager.instance.GetComponent<NetworkView>().RPC("RandomyLimits",
                RPCMode.Others, rGoals, rTime, 1); // 1 = Warmup
            // rozeslij aktualny stan turnieju
            BroadcastTyperTournamentState();
        }

        // Stage 1 is set only after the restart, and randomRollAt arms UpdateRandomyTeamAssign.
        // The chosen players' moves are therefore held back until 0.10 s after the new game has
        // started.
        for (int i = 0; i < maxPi; i++) if (randomAssignRed[i] || randomAssignBlue[i]) randomAssignStage[i] = 1;
        randomRollAt = Time.realtimeSinceStartup + 0.10f; // mala pauza, zeby start gry zdazyl sie ustalic

        // przygotuj listy nickow (do wyswietlenia na czacie)
        string rnames = string.Empty, bnames = string.Empty;
        for (int i = 0; i < chosen.Count; i++)
        {
            CPlayer c = GameManager.instance.players[chosen[i]];
            // A slot that went null still gets a placeholder name so the chat line keeps its
            // count.
            string nm = StripColors(c != null ? c.nick : string.Empty); if (string.IsNullOrEmpty(nm)) nm = "?";
            if (randomAssignRed[chosen[i]]) rnames = (rnames.Length == 0 ? nm : rnames + ", " + nm); else bnames = (bnames.Length == 0 ? nm : bnames + ", " + nm);
        }

        // ---- KROK 2: niewylosowani -> Spectator. ----
        for (int i = 0; i < maxPi; i++)
        {
            if (randomAssignStage[i] != 0) continue;
            CPlayer cp = GameManager.instance.players[i];
            if (cp != null && cp.exist && cp.team != Team.Spec) MovePlayerToTeamServer(i, Team.Spec);
        }

        // Tryb randomow aktywny.
        randomModeActive = true;
        randomModeSince = Time.realtimeSinceStartup;
        randomPendingMatch = true; // czeka na wynik meczu randomowego
        // Host rozsyla klientom informacje o trybie randomow i stanie turnieju.
        BroadcastRandomyModeToClients();
        BroadcastTyperTournamentState();
        ShowStatsToast("🎲 Wylosowano: RED [" + rnames + "] vs BLUE [" + bnames + "]", 4f);
        SendChatSystemLine(string.Format("^6[RANDOMY {0}v{0}] ^1RED: ^0{1}  ^2vs  ^3BLUE: ^0{2} ^0(Limit: {3})", randomTeamSize, rnames, bnames, randomTeamSize <= 1 ? "8 goli" : "3 min"));
    }

    /// <summary>
    /// Po krotkiej pauzie od losowania przerzuca wylosowanych (etap 1)
    /// na ich druzyny RED/BLUE. Tylko host.
    /// </summary>
    private void UpdateRandomyTeamAssign()
    {
        // randomRollAt at zero or below means nothing is pending, so the common case exits at
        // once.
        if (randomRollAt <= 0f) return;
        if (Network.isClient) return;
        if (GameManager.instance == null || GameManager.instance.players == null) return;
        // If any array is missing the pending move is dropped by setting randomRollAt to -1,
        // rather than retried.
        if (randomAssignStage == null || randomAssignRed == null || randomAssignBlue == null)
        {
            // Brak tablic przydzialu — przerwij.
            randomRollAt = -1f;
            return;
        }
        if (Time.realtimeSinceStartup < randomRollAt) return;

        // Bounded by both lengths, so a player array that grew after the roll cannot index past
        // the stage array.
        int max = Mathf.Min(GameManager.instance.players.Length, randomAssignStage.Length);
        bool anyLeft = false;
        for (int i = 0; i < max; i++)
        {
            if (randomAssignStage[i] != 1) continue;
            CPlayer cp = GameManager.instance.players[i];
            // A picked player who left is set back to stage 0 and is not moved, so one missing
            // player never blocks the rest.
            if (cp == null || !cp.exist) { randomAssignStage[i] = 0; continue; }
            // A stage-1 slot that is not marked Red goes to Blue, which is right only because
            // stage 1 is set solely for slots with a Red or Blue mark.
            Team target = randomAssignRed[i] ? Team.Red : Team.Blue;
            if (cp.team != target) MovePlayerToTeamServer(i, target);
            randomAssignStage[i] = 2;
        }

        // zostal ktos jeszcze w etapie 1? jesli tak — sprawdzaj dalej
        for (int i = 0; i < max; i++) if (randomAssignStage[i] == 1) { anyLeft = true; break; }
        if (!anyLeft) randomRollAt = -1f;
    }

    /// <summary>Waga: kto nie grał = pełna szansa (1.0), kto grał = mała szansa (0.15).</summary>
    private float RandomyWeight(int idx)
    {
        // With priority off everyone weighs 1, so the draw is uniform.
        if (!randomPriority) return 1f;
        CPlayer cp = GameManager.instance.players[idx];
        if (cp == null) return 0f;
        // Example: three fresh players and one who played weigh 1, 1, 1 and 0.15. The one who
        // played is the first pick with chance 0.15 / 3.15, about 4.8%.
        if (!RandomyPlayedLast(cp)) return 1f;
        return 0.15f;
    }

    private bool RandomyPlayedLast(CPlayer cp)
    {
        // An empty or missing roomStatsList makes everyone count as not having played, so everyone
        // gets full weight.
        if (cp == null || roomStatsList == null || roomStatsList.Count == 0) return false;
        string k = NormalizeNickKey(cp.nick);
        if (string.IsNullOrEmpty(k)) return false;
        for (int i = 0; i < roomStatsList.Count; i++)
        {
            RoomPlayerStats rs = roomStatsList[i];
            // The first entry whose key matches the normalised nick decides the result. An entry
            // with zero matches counts as not played.
            if (rs != null && !string.IsNullOrEmpty(rs.key) && rs.key == k) return rs.matches > 0;
        }
        return false;
    }

    /// <summary>Losuje indeks z puli zgodnie z wagami (weighted roulette). Zwraca -1, gdy suma wag jest zerowa.</summary>
    private int RandomyPickWeighted(List<int> pool, List<float> weights)
    {
        float total = 0f;
        for (int i = 0; i < weights.Count; i++) total += weights[i];
        if (total <= 0f) return -1;
        // Roulette: r lies in [0, total) and the first running sum that reaches r wins. Example:
        // weights 1, 0.15, 1 give total 2.15, and r = 1.075 passes 1, then 1.15, so index 1 is
        // returned.
        float r = UnityEngine.Random.value * total;
        float acc = 0f;
        for (int i = 0; i < pool.Count; i++)
        {
            acc += weights[i];
            if (r <= acc) return i;
        }
        // Reached only if float rounding leaves r above the last running sum, in which case the
        // last index is used.
        return pool.Count - 1;
    }

    // ----------------- HISTORIA POKOJU -----------------

    public void OpenRoomStats(int tab)
    {
        // showPlayer -3 is the value this view sets before opening the room history. Tab 1 opens
        // sub-view 4 with the career flag set; any other tab gives sub-view 0.
        showPlayer = -3;
        if (tab == 1)
        {
            roomCardFromCareer = true;
            roomSubView = 4;
        }
        else
        {
            roomCardFromCareer = false;
            roomSubView = 0;
        }
        // The selected day, match and match view are cleared each time, so the history opens fresh
        // and not on an earlier selection.
        historySelectedDay = 0;
        historySelectedMatchIdx = -1;
        historyDayMatchView = false;
    }

    private void DrawHistoryWindow()
    {
        InitStatsPremiumStyles();
        InitRoomStatsStyles();
        DrawStatsDimmer();

        // The window keeps a 12 px margin per side on small screens: on 800×600 it becomes 776×576
        // placed at 12,12, and above 904×724 it stays 880×700.
        float winW = Mathf.Min(880f, Screen.width - 24f);
        float winH = Mathf.Min(700f, Screen.height - 24f);
        float winX = (Screen.width - winW) * 0.5f;
        float winY = (Screen.height - winH) * 0.5f;
        GUI.Box(new Rect(winX, winY, winW, winH), string.Empty, stStyleModal);

        // ---- naglowek z zakladkami ----
        GUILayout.BeginArea(new Rect(winX + SeasonEloKMin, winY + 8f, winW - 24f, 32f));
        GUILayout.BeginHorizontal(GUILayout.Height(30f));
        GUILayout.Label("<size=15><color=#38BDF8><b>HISTORIA POKOJU</b></color></size>", rmCellLeftStyle, GUILayout.Height(28f));
        GUILayout.Space(10f);
        if (GUILayout.Button("Pokój", historyWindowTab == 0 ? stBtnPrimary : stBtnSecondary, GUILayout.Width(72f), GUILayout.Height(24f))) historyWindowTab = 0;
        GUILayout.Space(4f);
        if (GUILayout.Button("Randomy", historyWindowTab == 1 ? stBtnPrimary : stBtnSecondary, GUILayout.Width(84f), GUILayout.Height(24f)))
        {
            // Switching to Randomy also resets that list's scroll position to the top.
            historyWindowTab = 1;
            randomHistoryScroll = Vector2.zero;
        }
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("✕ Zamknij", stBtnSecondary, GUILayout.Width(92f), GUILayout.Height(26f))) showHistoryWindow = false;
        GUILayout.EndHorizontal();
        GUILayout.EndArea();

        // ---- tresc ----
        float pad = SeasonEloKMin;
        // The 48 px left out covers the 44 px header band plus a small gap. The day view later
        // gets a further 34 px less for the calendar row above it.
        float bodyH = winH - 48f - pad;
        GUILayout.BeginArea(new Rect(winX + pad, winY + 44f, winW - pad * 2f, bodyH));
        if (historyWindowTab == 1)
        {
            DrawRandomHistoryView(bodyH);
        }
        else
        {
            DrawHistoryCalendar();
            GUILayout.Space(2f);
            DrawHistoryDayView(bodyH - 34f);
        }
        GUILayout.EndArea();

        // The toast is drawn last so it sits above the window contents.
        DrawStatsToast();
    }

    private int AchCountRandomMatches(string myKey)
    {
        if (string.IsNullOrEmpty(myKey) || matchHistory == null) return 0;
        int count = 0;
        for (int i = 0; i < matchHistory.Count; i++)
        {
            MatchRecord rec = matchHistory[i];
            if (rec == null || !rec.isRandom) continue;
            // When achZeroSerial is set, records with a serial at or below it are ignored, so only
            // later random matches count.
            if (achZeroSerial > 0L && AchRecSerial(rec) <= achZeroSerial) continue;
            // A match counts once if the key matches either the record's player list or a view
            // nick.
            if (rec.IndexOfPlayer(myKey) >= 0 || AchIndexOfViewNick(rec, myKey) >= 0) count++;
        }
        return count;
    }

    private int CountRandomMatchesTotal()
    {
        if (matchHistory == null) return 0;
        int count = 0;
        for (int i = 0; i < matchHistory.Count; i++)
        {
            MatchRecord rec = matchHistory[i];
            if (rec != null && rec.isRandom) count++;
        }
        return count;
    }

    /// <summary>Mecze randomowe, od najnowszego.</summary>
    private List<MatchRecord> GetRandomMatches()
    {
        List<MatchRecord> list = new List<MatchRecord>();
        if (matchHistory == null) return list;
        for (int i = 0; i < matchHistory.Count; i++)
        {
            MatchRecord rec = matchHistory[i];
            if (rec != null && rec.isRandom) list.Add(rec);
        }
        // Reversing turns matchHistory's order around. Going by the summary above, that gives
        // newest first.
        list.Reverse();
        return list;
    }

    private void DrawHistoryDayStatsOnly(List<MatchRecord> matches, float availHeight)
    {
        // An empty or null list shows a centred message in place of an empty table.
        if (matches == null || matches.Count == 0)
        {
            GUILayout.FlexibleSpace();
            GUILayout.Label("<color=#94A3B8>Brak meczów tego dnia — nie ma czego podsumować.</color>", rmCellCenterStyle);
            GUILayout.FlexibleSpace();
            return;
        }
        DrawDayAggregateTable(matches, availHeight, 0f);
    }

    private void DrawDayAggregateTable(List<MatchRecord> matches, float availHeight, float listHeightUsed)
    {
        // Totals for the header line are summed from the per-player rows, so they match the table
        // below.
        List<DayPlayerAgg> aggs = BuildDayAggregates(matches);
        int totalMvps = 0;
        int totalGoals = 0;
        for (int i = 0; i < aggs.Count; i++)
        {
            totalMvps += aggs[i].mvps;
            totalGoals += aggs[i].goals;
        }

        GUILayout.Label("<color=#38BDF8><b>STATYSTYKI DNIA</b></color>  <color=#94A3B8>— suma wszystkich meczów tego dnia: mecze, W-R-P, liga, MVP, gole, asysty, odbiory, ocena.</color>", rmCellLeftStyle, GUILayout.Height(18f));
        GUILayout.Label("<color=#94A3B8>Gracze: <b>" + aggs.Count + "</b>  | Gole: <b>" + totalGoals + "</b>  | MVP: <b>" + totalMvps + "</b>  | <color=#64748B>kliknij mecz na liście = pełna tabela tego meczu</color></color>", rmSmallCenterStyle, GUILayout.Height(16f));
        GUILayout.Space(2f);

        // ---- naglowek tabeli ----
        GUILayout.BeginHorizontal(rmHdrBoxStyle, GUILayout.Height(24f));
        GUILayout.Label("#", rmHdrBtnStyle, GUILayout.Width(24f), GUILayout.Height(22f));
        GUILayout.Label("Gracz", rmHdrBtnStyle, GUILayout.Width(170f), GUILayout.Height(22f));
        DrawHistoryDaySortHeader("M", 2, 38f);
        DrawHistoryDaySortHeader("W-R-P", 3, 66f);
        DrawHistoryDaySortHeader("Liga", 18, 48f);
        DrawHistoryDaySortHeader("MVP", 6, 44f);
        DrawHistoryDaySortHeader("Gole", 7, 44f);
        DrawHistoryDaySortHeader("Asyst", 8, 48f);
        DrawHistoryDaySortHeader("Odbiory", 13, TourneyWalkoverGrace);
        DrawHistoryDaySortHeader("Ocena", 19, TourneyWalkoverGrace);
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        // ---- wiersze ----
        float tableH = Mathf.Max(88f, listHeightUsed <= 0f ? availHeight - 96f : availHeight - listHeightUsed - 150f);
        historyDayTableScroll = GUILayout.BeginScrollView(historyDayTableScroll, false, true, GUILayout.Height(tableH - 6f));
        for (int i = 0; i < aggs.Count; i++)
        {
            DayPlayerAgg agg = aggs[i];
            // The local player's row always uses the odd-row style, whatever its position.
            bool isMe = IsLocalPlayerKey(agg.key);
            GUILayout.BeginHorizontal(isMe ? rmRowOddStyle : (i % 2 == 0 ? rmRowEvenStyle : rmRowOddStyle), GUILayout.Height(24f));

            // Rows come in the order BuildDayAggregates returns, and the first three positions get
            // gold, silver and bronze colours.
            string pos = (i + 1).ToString();
            if (i == 0) pos = "<color=#FFD700><b>1</b></color>";
            else if (i == 1) pos = "<color=#E2E8F0><b>2</b></color>";
            else if (i == 2) pos = "<color=#F59E0B><b>3</b></color>";
            GUILayout.Label(pos, rmCellCenterStyle, GUILayout.Width(24f), GUILayout.Height(22f));

            Texture flag = GetCachedFlag(agg.countryCode);
            // A blank 20 px space keeps the columns lined up when a country has no flag.
            if (flag != null) GUILayout.Label(new GUIContent(flag), rmCellCenterStyle, GUILayout.Width(20f), GUILayout.Height(22f));
            else GUILayout.Space(20f);

            string nickText = (isMe ? "<color=#FDE047><b>★ </b></color>" : string.Empty) + StripColors(agg.nick).Replace("<", "<<") + (isMe ? " <color=#94A3B8>(Ty)</color>" : string.Empty);
            // Clicking the nick opens that player's day card by key, not by nick.
            if (GUILayout.Button(nickText, rmNickBtnStyle, GUILayout.Width(150f), GUILayout.Height(22f))) OpenDayPlayerCard(agg.key);

            GUILayout.Label(agg.matches.ToString(), rmCellCenterStyle, GUILayout.Width(38f), GUILayout.Height(22f));
            GUILayout.Label(string.Format("<color=#34D399>{0}</color>-<color=#CBD5E1>{1}</color>-<color=#F87171>{2}</color>", agg.wins, agg.draws, agg.losses), rmCellCenterStyle, GUILayout.Width(66f), GUILayout.Height(22f));
            GUILayout.Label(string.Format("<color=#38BDF8><b>{0}</b></color>", agg.LeaguePoints), rmCellCenterStyle, GUILayout.Width(48f), GUILayout.Height(22f));
            GUILayout.Label(agg.mvps > 0 ? "<color=#FFD700><b>" + agg.mvps + "</b></color>" : "<color=#64748B>0</color>", rmCellCenterStyle, GUILayout.Width(44f), GUILayout.Height(22f));
            GUILayout.Label(agg.goals.ToString(), rmCellCenterStyle, GUILayout.Width(44f), GUILayout.Height(22f));
            GUILayout.Label(agg.assists.ToString(), rmCellCenterStyle, GUILayout.Width(48f), GUILayout.Height(22f));
            GUILayout.Label(agg.ballSteals.ToString(), rmCellCenterStyle, GUILayout.Width(TourneyWalkoverGrace), GUILayout.Height(22f));

            float rating = agg.AvgRating;
            // Rating colour bands: 8 and above green, 6 up to 8 amber, below 6 red, e.g. 7.5 is
            // shown amber.
            string ratingColor = rating >= 8f ? "#10B981" : (rating >= 6f ? "#FBBF24" : "#F43F5E");
            GUILayout.Label("<color=" + ratingColor + "><b>" + rating.ToString("0.00") + "</b></color>", rmCellCenterStyle, GUILayout.Width(TourneyWalkoverGrace), GUILayout.Height(22f));

            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
        }
        GUILayout.EndScrollView();

        GUILayout.Label("<color=#94A3B8>Liga = +3 Wygrana, +1 Remis, +1 MVP  |  ★ = Ty  |  Kliknij pozycję na liście meczów, aby zobaczyć pełną tabelę tego meczu.</color>", rmSmallCenterStyle, GUILayout.Height(16f));
    }
}
