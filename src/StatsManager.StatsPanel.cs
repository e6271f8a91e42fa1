/*
 * Draws the modal stats panel, rates each player's match and saves the career file. The draw
 * method switches among ten sub-views through the roomSubView field. The tab buttons set that
 * field and reset the scroll or history fields that the sub-view uses. After a match,
 * ComputeMatchRating gives each player a 1 to 10 rating. ApplyMatchToCollection then adds the
 * match aggregates into a map and list pair. AnnounceMatchSummaryToChat posts highlights.
 * SaveCareerStats joins the TSV sections into one text, encrypts it and writes it next to a
 * backup. Helpers sanitise, parse and encode the text fields that file holds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public partial class StatsManager : MonoBehaviour
{
  /// <summary>
  /// Runs inside an IMGUI pass, so the whole panel is rebuilt and its buttons are tested on every
  /// OnGUI call. roomSubView codes: 0 session table, 1 player card, 2 compare, 3 balance, 4 career
  /// table, 5 tournaments, 6 ranking, 7 achievements, 8 career totals, 9 random history.
  /// </summary>
  private void DrawRoomSessionStats()
  {
    InitRoomStatsStyles();
    float panelW = 800f;
    // The 800x440 panel is centred horizontally. Its top sits 243 px above the screen centre, so
    // on a 1080 px tall screen top = 540 - 280 + 37 = 297.
    float left = (Screen.width * 0.5f) - (panelW * 0.5f);
    float panelH = 440f;
    float top = (Screen.height * 0.5f) - 280f + 37f;
    int roomCount = (roomStatsList != null) ? roomStatsList.Count : 0;
    int careerCount = (careerStatsList != null) ? careerStatsList.Count : 0;
    // The player card (1) uses the career pool when it was opened from the career tab, so
    // tableRowCount counts the list the card actually came from.
    bool showCareerTable = (roomSubView == 4) || (roomSubView == 8) || (roomSubView == 1 && roomCardFromCareer);
    int tableRowCount = showCareerTable ? careerCount : roomCount;
    // If the selected player is no longer in the pool, the card falls back to the table it came
    // from. Without this, DrawRoomPlayerCardView would have no record to draw.
    if (roomSubView == 1)
    {
      if (FindPlayerInPool(roomSelectedPlayerKey, roomCardFromCareer) == null)
        roomSubView = roomCardFromCareer ? 4 : 0;
    }

    // Each tab groups several sub-views, so the active tab stays highlighted while a sub-view
    // inside it is open.
    bool sessionTabActive = (roomSubView == 0 || roomSubView == 1 || roomSubView == 2 || roomSubView == 3);
    bool careerTabActive = (roomSubView == 4 || roomSubView == 8);
    bool communityTabActive = (roomSubView == 5 || roomSubView == 6 || roomSubView == 7 || roomSubView == 9);

    if (stStyleModal != null)
      GUI.Box(new Rect(left, top, panelW, panelH), GUIContent.none, stStyleModal);
    GUILayout.BeginArea(new Rect(left, top, panelW, panelH));

    GUILayout.Space(3f);
    GUILayout.BeginHorizontal(GUILayout.Height(26f));
    if (GUILayout.Button("STAT: POKÓJ", sessionTabActive ? stBtnPrimary : stBtnSecondary,
          GUILayout.Width(120f), GUILayout.Height(24f)))
    {
      // Returning to the session tab clears the career-origin flag and the history selection. A
      // card opened later then looks up the session pool.
      roomCardFromCareer = false;
      roomSubView = 0;
      historySelectedDay = 0;
      historySelectedMatchIdx = -1;
    }
    GUILayout.Space(4f);
    if (GUILayout.Button("KARIERA", careerTabActive ? stBtnPrimary : stBtnSecondary,
          GUILayout.Width(96f), GUILayout.Height(24f)))
    {
      // Unlike the session button, this one also leaves the per-day match view of the history.
      roomCardFromCareer = true;
      roomSubView = 4;
      historySelectedDay = 0;
      historySelectedMatchIdx = -1;
      historyDayMatchView = false;
    }
    GUILayout.Space(4f);
    if (GUILayout.Button("RANKING I OSIĄGNIĘCIA", communityTabActive ? stBtnPrimary : stBtnSecondary,
          GUILayout.Width(180f), GUILayout.Height(24f)))
    {
      // Opening the ranking clears any season preview and rewinds both scroll positions, so the
      // current season shows from the top.
      roomSubView = 6;
      SeasonPreviewClear();
      rankTableScroll = Vector2.zero;
      rankArchiveScroll = Vector2.zero;
    }
    GUILayout.FlexibleSpace();
    // The command and auto-announce toggles are hidden when Network.isClient is true, so only a
    // host or an unconnected instance can change them.
    if (!Network.isClient)
    {
      GUIStyle cmdStLocal = chatCommandsEnabled ? stBtnPrimary : stBtnSecondary;
      if (GUILayout.Button(chatCommandsEnabled ? "Cmd ON" : "Cmd OFF", cmdStLocal,
            GUILayout.Width(56f), GUILayout.Height(24f)))
      {
        chatCommandsEnabled = !chatCommandsEnabled;
        ShowStatsToast(chatCommandsEnabled ? "✓ Komendy (!ready, !afkcheck, !ff, !votekick, !bet, !typer, !turniej, !rnd): WŁĄCZONE" : "Komendy na czacie: WYŁĄCZONE", 2.5f);
      }
      GUILayout.Space(4f);
      GUIStyle autoStLocal = hostAutoAnnounce ? stBtnPrimary : stBtnSecondary;
      if (GUILayout.Button(hostAutoAnnounce ? "Auto ON" : "Auto OFF", autoStLocal,
            GUILayout.Width(60f), GUILayout.Height(24f)))
      {
        hostAutoAnnounce = !hostAutoAnnounce;
        ShowStatsToast(hostAutoAnnounce ? "✓ Auto-ogłoszenia MVP/serii na czat: WŁĄCZONE" : "Auto-ogłoszenia na czat: WYŁĄCZONE", 2.5f);
      }
      GUILayout.Space(4f);
    }
    if (roomSubView == 0 || roomSubView == 4)
    {
      // Uses -1 as the target when no GameManager exists yet. What SendTopTenToPlayer does with -1
      // is decided there.
      int localIdxTop = (GameManager.instance != null) ? GameManager.instance.localPlayerIndex : -1;
      if (GUILayout.Button("TOP CZAT", stBtnSecondary, GUILayout.Width(84f), GUILayout.Height(24f)))
      {
        SendTopTenToPlayer(localIdxTop, false);
        ShowStatsToast("✓ Wysłano TOP 10 sesji na czat", 2.0f);
      }
      GUILayout.Space(4f);
      if (GUILayout.Button("TOP H", stBtnSecondary, GUILayout.Width(60f), GUILayout.Height(24f)))
      {
        SendTopTenToPlayer(localIdxTop, true);
        ShowStatsToast("✓ Wysłano TOP 10 sesja + historia na czat", 2.0f);
      }
      GUILayout.Space(4f);
      if (GUILayout.Button("Resetuj", stBtnSecondary, GUILayout.Width(70f), GUILayout.Height(24f)))
      {
        ResetRoomStats();
        ShowStatsToast("✓ Zresetowano statystyki pokoju", 2.0f);
      }
      GUILayout.Space(4f);
    }
    GUILayout.EndHorizontal();

    GUILayout.BeginHorizontal(GUILayout.Height(24f));
    if (sessionTabActive || careerTabActive || communityTabActive)
    {
      if (sessionTabActive)
      {
        if (GUILayout.Button("Tabela sesji", roomSubView == 0 ? stBtnPrimary : stBtnSecondary,
              GUILayout.Width(96f), GUILayout.Height(22f)))
        {
          roomCardFromCareer = false;
          roomSubView = 0;
          historySelectedDay = 0;
          historySelectedMatchIdx = -1;
        }
        GUILayout.Space(4f);
        if (GUILayout.Button("1v1 / Porównanie", roomSubView == 2 ? stBtnPrimary : stBtnSecondary,
              GUILayout.Width(130f), GUILayout.Height(22f)))
        {
          // When the switch comes from a player card, that player becomes side A of the
          // comparison. EnsureCompareSelections then fills in whatever selection is still missing.
          if (roomSubView == 1 && !string.IsNullOrEmpty(roomSelectedPlayerKey))
            roomCompareKeyA = roomSelectedPlayerKey;
          EnsureCompareSelections(false);
          roomSubView = 2;
        }
        GUILayout.Space(4f);
        if (GUILayout.Button("Balans", roomSubView == 3 ? stBtnPrimary : stBtnSecondary,
              GUILayout.Width(64f), GUILayout.Height(22f)))
          roomSubView = 3;
      }
      else if (careerTabActive)
      {
        if (GUILayout.Button("Tabela kariery", roomSubView == 4 ? stBtnPrimary : stBtnSecondary,
              GUILayout.Width(104f), GUILayout.Height(22f)))
        {
          roomCardFromCareer = true;
          roomSubView = 4;
          historySelectedDay = 0;
          historySelectedMatchIdx = -1;
          historyDayMatchView = false;
        }
        // The totals sub-view is offered only when at least one career record exists.
        if (careerCount > 0)
        {
          GUILayout.Space(4f);
          if (GUILayout.Button("Całokształt", roomSubView == 8 ? stBtnPrimary : stBtnSecondary,
                GUILayout.Width(90f), GUILayout.Height(22f)))
          {
            roomCardFromCareer = true;
            roomSubView = 8;
            historySelectedDay = 0;
            historySelectedMatchIdx = -1;
            historyDayMatchView = false;
            careerSumScroll = Vector2.zero;
          }
        }
      }
      else
      {
        if (GUILayout.Button("Ranking", roomSubView == 6 ? stBtnPrimary : stBtnSecondary,
              GUILayout.Width(80f), GUILayout.Height(22f)))
        {
          roomSubView = 6;
          SeasonPreviewClear();
          rankTableScroll = Vector2.zero;
          rankArchiveScroll = Vector2.zero;
        }
        GUILayout.Space(4f);
        if (GUILayout.Button("Osiągnięcia", roomSubView == 7 ? stBtnPrimary : stBtnSecondary,
              GUILayout.Width(98f), GUILayout.Height(22f)))
          roomSubView = 7;
        GUILayout.Space(4f);
        if (GUILayout.Button("Turnieje", roomSubView == 5 ? stBtnPrimary : stBtnSecondary,
              GUILayout.Width(80f), GUILayout.Height(22f)))
          roomSubView = 5;
        GUILayout.Space(4f);
        if (GUILayout.Button("Randomy", roomSubView == 9 ? stBtnPrimary : stBtnSecondary,
              GUILayout.Width(84f), GUILayout.Height(22f)))
        {
          roomSubView = 9;
          randomHistoryScroll = Vector2.zero;
        }
      }
    }
    GUILayout.FlexibleSpace();
    GameManager gmAdm = GameManager.instance;
    // The admin label and the shortcut show only when the local player has the headadmin flag.
    if (gmAdm != null && gmAdm.localPlayer != null && gmAdm.localPlayer.headadmin)
    {
      GUILayout.Label("<color=#F87171><b>◆ HEADADMIN</b></color>", rmCellLeftStyle,
        GUILayout.Width(100f), GUILayout.Height(22f));
      GUILayout.Space(4f);
      if (GUILayout.Button("RANDOMY", stBtnPrimary, GUILayout.Width(88f), GUILayout.Height(24f)))
        OpenTyperWindow(2);
      GUILayout.Space(8f);
    }
    if (roomSubView == 0 || roomSubView == 4)
    {
      if (GUILayout.Button("HISTORIA", stBtnPrimary, GUILayout.Width(84f), GUILayout.Height(24f)))
      {
        showHistoryWindow = true;
        historyDayMatchView = false;
      }
      GUILayout.Space(8f);
    }
    // The chat TOP button needs a non-client instance and at least one row in the visible table.
    if (!Network.isClient && tableRowCount > 0)
    {
      if (roomSubView == 0 || roomSubView == 4)
      {
        if (GUILayout.Button("TOP czat", stBtnPrimary, GUILayout.Width(72f), GUILayout.Height(24f)))
          SendRoomTopToChat(showCareerTable);
        GUILayout.Space(4f);
      }
    }
    if (tableRowCount > 0 && roomSubView == 0)
    {
      if (GUILayout.Button("TXT", stBtnSecondary, GUILayout.Width(42f), GUILayout.Height(24f)))
        ExportSessionReportTxt(showCareerTable);
      GUILayout.Space(3f);
      if (GUILayout.Button("CSV", stBtnSecondary, GUILayout.Width(42f), GUILayout.Height(24f)))
        ExportSessionReportCsv(showCareerTable);
      GUILayout.Space(4f);
    }
    if (roomSubView == 4)
    {
      if (GUILayout.Button("Szyfr", stBtnNarrow, GUILayout.Width(52f), GUILayout.Height(24f)))
        ExportDecryptedCareerStats();
    }
    else if (roomSubView == 5)
    {
      // Clearing takes two clicks. The first click arms a 4 second window measured in
      // realtimeSinceStartup, which ignores timeScale. A second click inside that window deletes.
      // After the window ends, the button goes back to its narrow unarmed look.
      bool tourneyClearConfirm = Time.realtimeSinceStartup < tourneyResetConfirmUntil;
      int tourneyClearN = tourneyHistory != null ? tourneyHistory.Count : 0;
      if (GUILayout.Button(tourneyClearConfirm ? "Potwierdź!" : "Wyczyść",
            tourneyClearConfirm ? stBtnPrimary : stBtnNarrow,
            GUILayout.Width(tourneyClearConfirm ? 94f : 66f), GUILayout.Height(24f)))
      {
        if (tourneyClearConfirm)
        {
          ResetTourneyHistory();
          ShowStatsToast("✓ Wyczyszczono historię turniejów", 2.5f);
        }
        else
        {
          tourneyResetConfirmUntil = Time.realtimeSinceStartup + 4f;
          ShowStatsToast(string.Format("Kliknij ponownie w ciągu 4s, aby usunąć {0} turniejów z historii!", tourneyClearN), 3.5f);
        }
      }
    }
    else if (roomSubView == 6)
    {
      bool rankClearConfirm = Time.realtimeSinceStartup < rankResetConfirmUntil;
      // The count shown in the warning covers only the current season in the selected mode. That
      // is the scope ResetRankingHistory is given through rankMode.
      int rankClearN = SeasonMatchCountInMode(CurrentSeasonIndex(), rankMode);
      if (GUILayout.Button(rankClearConfirm ? "Potwierdź!" : "Wyczyść",
            rankClearConfirm ? stBtnPrimary : stBtnNarrow,
            GUILayout.Width(rankClearConfirm ? 94f : 66f), GUILayout.Height(24f)))
      {
        if (rankClearConfirm)
          ResetRankingHistory(rankMode);
        else
        {
          rankResetConfirmUntil = Time.realtimeSinceStartup + 4f;
          ShowStatsToast(string.Format("Kliknij ponownie w ciągu 4s, aby usunąć {0} meczów {1} z historii!",
            rankClearN, SeasonModeLabel(rankMode)), 3.5f);
        }
      }
    }
    GUILayout.EndHorizontal();
    GUILayout.Space(3f);
    // With panelH at 440, the body is 440 - 56 = 384 px. The 120 px floor applies only if the
    // panel shrinks below 176 px.
    const float footerReserve = 56f;
    float bodyH = panelH - footerReserve;
    if (bodyH < 120f)
      bodyH = 120f;
    GUILayout.BeginHorizontal(GUILayout.Height(bodyH));
    GUILayout.BeginVertical(GUILayout.Width(panelW), GUILayout.Height(bodyH));
    // Any code not listed here, including 0, draws the session table.
    if (roomSubView == 1)
      DrawRoomPlayerCardView(bodyH);
    else if (roomSubView == 2)
      DrawRoomCompareView(bodyH);
    else if (roomSubView == 3)
      DrawRoomBalanceView(bodyH);
    else if (roomSubView == 4)
      DrawRoomTableView(true, bodyH);
    else if (roomSubView == 5)
      DrawTourneyHistoryView(bodyH);
    else if (roomSubView == 6)
      DrawRankingView(bodyH);
    else if (roomSubView == 7)
      DrawAchievementsView(bodyH);
    else if (roomSubView == 8)
      DrawCareerTotalsView(bodyH);
    else if (roomSubView == 9)
      DrawRandomHistoryView(bodyH);
    else
      DrawRoomTableView(false, bodyH);
    GUILayout.EndVertical();
    GUILayout.EndHorizontal();

    GUILayout.EndArea();
  }

  private string BuildRoomStatsClipboardText()
  {
    return BuildStatsTableDiscordText(false);
  }

  /// <summary>
  /// Starts from 6.0 and adds or subtracts one term each for goals, assists, own goals, goals
  /// conceded, points pace, kick accuracy and steal balance, then clamps the sum to 1..10. A null
  /// player gets the neutral 6.0.
  /// </summary>
  public virtual float ComputeMatchRating(CStatPlayer sp)
  {
    if (sp == null) return 6.0f;
    float rating = 6.0f;


    int g = sp.goals;
    int a = sp.assists;
    int og = sp.ownGoals;

    // The first four goals give 0.55 each and every further goal gives 0.25. Five goals give
    // 4*0.55 + 0.25 = 2.45.
    int gPts = Mathf.Min(g, 4);
    int gPts2 = Mathf.Max(0, g - 4);
    rating += gPts * 0.55f + gPts2 * 0.25f;

    // Assists weigh more than goals: 0.85 each for the first four, then 0.4. Two assists give 1.7.
    int aPts = Mathf.Min(a, 4);
    int aPts2 = Mathf.Max(0, a - 4);
    rating += aPts * 0.85f + aPts2 * 0.4f;

    rating -= og * 0.8f;


    // Conceded goals are the opposing side's score from the redScore and blueScore fields. A
    // player on neither team concedes nothing.
    int concededTeamScore = 0;
    if (sp.team == Team.Red) concededTeamScore = blueScore;
    else if (sp.team == Team.Blue) concededTeamScore = redScore;

    // When the match lasted more than 10 s, the conceded penalty scales by the player's share of
    // the match time. Someone who played half the match takes half the penalty.
    float participationFactor = (time > 10f) ? Mathf.Clamp01(sp.time / time) : 1f;
    // The penalty is 0.28 per goal, capped at 1.9. At full participation, 3 goals cost 0.84 and 7
    // goals reach 1.96, which is capped to 1.9. A clean sheet adds 0.35 only when the player's
    // time reaches TourneyWalkoverGrace.
    if (concededTeamScore > 0)
      rating -= Mathf.Min(1.9f, concededTeamScore * 0.28f * participationFactor);
    else if (sp.time >= TourneyWalkoverGrace)
      rating += 0.35f;


    // Play time is divided by TourneyWalkoverGrace and floored at 0.75, so a very short stint
    // cannot inflate the pace. With a divisor result of 2 and bestPoints of 300, the pace is 150.
    // The factor is (150 - 100) / 100 = 0.5, which adds 0.675. The term is clamped to between -1.4
    // and +2.0.
    float minutes = Mathf.Max(sp.time / TourneyWalkoverGrace, 0.75f);
    float pointsPerMinute = sp.bestPoints / minutes;
    float ppmFactor = (pointsPerMinute - 100f) / 100f;
    rating += Mathf.Clamp(ppmFactor * 1.35f, -1.4f, 2.0f);


    // Accuracy counts only from five kicks, so a few lucky kicks cannot swing the rating. Seven
    // accurate out of ten gives (0.70 - 0.55) * 0.9 = +0.135, within ±0.45.
    if (sp.kicks >= 5)
    {
      float accuracy = (float)sp.accurateKicks / (float)sp.kicks;
      rating += Mathf.Clamp((accuracy - 0.55f) * 0.9f, -0.45f, 0.45f);
    }


    // Each net steal is worth 0.04, capped at ±0.45. For example, 8 steals and 3 losses add 0.2.
    rating += Mathf.Clamp((sp.ballSteals - sp.ballLosses) * 0.04f, -0.45f, 0.45f);

    return Mathf.Clamp(rating, 1.0f, 10.0f);
  }

  /// <summary>
  /// Clears career totals and caches and starts a new profile under the same key. It then writes
  /// the empty state to disk.
  /// </summary>
  private void ResetCareerStats()
  {
    if (careerStatsMap == null)
      careerStatsMap = new Dictionary<string, StatsManager.RoomPlayerStats>();
    else
      careerStatsMap.Clear();
    if (careerStatsList == null)
      careerStatsList = new List<StatsManager.RoomPlayerStats>();
    else
      careerStatsList.Clear();
    careerMatchesPlayed = 0;
    AchCacheClear();
    careerResetConfirmUntil = -10f;
    careerTamperDetected = false;
    // The new profile keeps the current key if one can be found. It tries the old profile's key
    // first, then localPlayerKey, then NormalizeLocalKey.
    PlayerProfile freshProf = new PlayerProfile();
    string pk = (localProfile != null) ? localProfile.key : string.Empty;
    if (string.IsNullOrEmpty(pk))
      pk = (localPlayerKey != null) ? localPlayerKey : string.Empty;
    if (string.IsNullOrEmpty(pk))
      pk = NormalizeLocalKey();
    freshProf.key = pk;
    localProfile = freshProf;
    localProfileBestPoints = 0f;
    RankCacheClear();
    // forceHistorySave lets SaveCareerStats skip both its tamper check and its empty-state guard,
    // so the reset really overwrites the file. It is switched off right after the two saves.
    forceHistorySave = true;
    SavePersonalData();
    SaveCareerStats();
    forceHistorySave = false;
    // A career card would point at a player who no longer exists, so the view returns to the empty
    // career table.
    if (roomCardFromCareer)
    {
      roomSelectedPlayerKey = string.Empty;
      roomSubView = 4;
    }
  }

  /// <summary>
  /// Adds one finished match to a totals collection. The map finds a player's record by key and the
  /// list keeps the display order, so new records go into both. The redScore and blueScore fields
  /// must already hold the final score, because wins, draws and losses are read from them.
  /// </summary>
  private void ApplyMatchToCollection(Dictionary<string, StatsManager.MatchPlayerAgg> matchMap, string mvpKey, Dictionary<string, StatsManager.RoomPlayerStats> targetMap, List<StatsManager.RoomPlayerStats> targetList)
  {
    foreach (KeyValuePair<string, StatsManager.MatchPlayerAgg> kv in matchMap)
    {
      string k = kv.Key;
      StatsManager.MatchPlayerAgg mpa = kv.Value;
      StatsManager.RoomPlayerStats rps;
      if (!targetMap.TryGetValue(k, out rps))
      {
        rps = new StatsManager.RoomPlayerStats();
        rps.key = k;
        rps.nick = mpa.nick;
        rps.countryCode = mpa.countryCode ?? string.Empty;
        rps.flagTexture = mpa.flagTexture;
        targetMap[k] = rps;
        targetList.Add(rps);
      }
      // The nick always takes the latest value. Country and flag are only replaced by non-empty
      // values, so a match without them keeps the known ones.
      rps.nick = mpa.nick;
      if (!string.IsNullOrEmpty(mpa.countryCode))
        rps.countryCode = mpa.countryCode;
      if (mpa.flagTexture != null)
        rps.flagTexture = mpa.flagTexture;
      rps.matches++;
      rps.goals += mpa.goals;
      rps.assists += mpa.assists;
      rps.ownGoals += mpa.ownGoals;
      rps.kicks += mpa.kicks;
      rps.accurateKicks += mpa.accurateKicks;
      rps.ballSteals += mpa.ballSteals;
      rps.ballLosses += mpa.ballLosses;
      rps.ballReceptions += mpa.ballReceptions;
      rps.possessionTime += mpa.possessionTime;
      rps.distance += mpa.distance;
      rps.playTime += mpa.playTime;
      // Match points are 10 per goal, 6 per assist and half the rating. For example, 2 goals, 1
      // assist and a 7.5 rating give 20 + 6 + 3.75 = 29.75. The value is written back onto the
      // match aggregate as well.
      mpa.matchPoints = mpa.goals * 10 + mpa.assists * 6 + mpa.matchRating * 0.5f;
      rps.totalPoints += mpa.matchPoints;
      rps.totalRating += mpa.matchRating;
      if (mpa.goals >= 3)
        rps.hatTricks++;
      if (mpa.goals > rps.bestMatchGoals)
        rps.bestMatchGoals = mpa.goals;
      if (mpa.matchRating > rps.bestMatchRating)
        rps.bestMatchRating = mpa.matchRating;
      if (mpa.points > rps.bestMatchPoints)
        rps.bestMatchPoints = mpa.points;
      bool won = false;
      bool lost = false;
      char outcome;
      // A draw and a loss both end the current win streak. Only a win extends it and may raise
      // bestWinStreak. The outcome character is stored in recentForm.
      if (redScore == blueScore)
      {
        rps.draws++;
        rps.currentWinStreak = 0;
        outcome = 'R';
      }
      else if ((mpa.mainTeam == Team.Red && redScore > blueScore) || (mpa.mainTeam == Team.Blue && blueScore > redScore))
      {
        rps.wins++;
        rps.currentWinStreak++;
        if (rps.currentWinStreak > rps.bestWinStreak)
          rps.bestWinStreak = rps.currentWinStreak;
        won = true;
        outcome = 'W';
      }
      else
      {
        rps.losses++;
        rps.currentWinStreak = 0;
        lost = true;
        outcome = 'P';
      }
      // recentForm keeps the last 5 outcomes and recentRatings the last 10 ratings. The oldest
      // entry is dropped from the front.
      if (rps.recentForm == null) rps.recentForm = new List<char>();
      rps.recentForm.Add(outcome);
      while (rps.recentForm.Count > 5)
        rps.recentForm.RemoveAt(0);
      if (rps.recentRatings == null) rps.recentRatings = new List<float>();
      rps.recentRatings.Add(mpa.matchRating);
      while (rps.recentRatings.Count > 10)
        rps.recentRatings.RemoveAt(0);
      if (!string.IsNullOrEmpty(mvpKey) && k == mvpKey)
        rps.mvps++;
      // Head-to-head counts cover only players on red or blue. Every other such player in the same
      // match becomes an ally on the same mainTeam and an opponent otherwise. A draw raises the
      // match count but neither the win nor the loss count.
      if (mpa.mainTeam == Team.Red || mpa.mainTeam == Team.Blue)
      {
        if (rps.allyMatches == null) rps.allyMatches = new Dictionary<string, int>();
        if (rps.allyWins == null) rps.allyWins = new Dictionary<string, int>();
        if (rps.oppMatches == null) rps.oppMatches = new Dictionary<string, int>();
        if (rps.oppWins == null) rps.oppWins = new Dictionary<string, int>();
        if (rps.oppLosses == null) rps.oppLosses = new Dictionary<string, int>();
        if (rps.knownNicks == null) rps.knownNicks = new Dictionary<string, string>();
        foreach (KeyValuePair<string, StatsManager.MatchPlayerAgg> kv2 in matchMap)
        {
          string k2 = kv2.Key;
          StatsManager.MatchPlayerAgg m2 = kv2.Value;
          if (k2 == k) continue;
          if (m2.mainTeam != Team.Red && m2.mainTeam != Team.Blue) continue;
          // The other player's latest nick is kept under their key, so head-to-head rows can be
          // labelled even when that player has no record of their own here.
          rps.knownNicks[k2] = m2.nick;
          if (m2.mainTeam == mpa.mainTeam)
          {
            int am;
            rps.allyMatches.TryGetValue(k2, out am);
            rps.allyMatches[k2] = am + 1;
            if (won)
            {
              int aw;
              rps.allyWins.TryGetValue(k2, out aw);
              rps.allyWins[k2] = aw + 1;
            }
          }
          else
          {
            int om;
            rps.oppMatches.TryGetValue(k2, out om);
            rps.oppMatches[k2] = om + 1;
            if (won)
            {
              int ow;
              rps.oppWins.TryGetValue(k2, out ow);
              rps.oppWins[k2] = ow + 1;
            }
            else if (lost)
            {
              int ol;
              rps.oppLosses.TryGetValue(k2, out ol);
              rps.oppLosses[k2] = ol + 1;
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Posts up to three lines: the MVP line, one hat-trick line and one win-streak line.
  /// </summary>
  private void AnnounceMatchSummaryToChat(Dictionary<string, StatsManager.MatchPlayerAgg> matchMap, string mvpKey)
  {
    if (matchMap == null || matchMap.Count == 0)
      return;
    StatsManager.MatchPlayerAgg mvpAgg;
    if (!string.IsNullOrEmpty(mvpKey) && matchMap.TryGetValue(mvpKey, out mvpAgg))
    {
      string mvpLine = string.Format("^4[MVP MECZU] ^0{0}^0 | ^2Ocena: {1:0.00} ^0| G:{2} A:{3} | {4} pkt", mvpAgg.nick, mvpAgg.matchRating, mvpAgg.goals, mvpAgg.assists, Mathf.RoundToInt(mvpAgg.points));
      SendChatSystemLine(mvpLine);
    }
    // Only the first player found with three or more goals is announced. The order follows the
    // dictionary's enumeration.
    foreach (KeyValuePair<string, StatsManager.MatchPlayerAgg> kv in matchMap)
    {
      if (kv.Value.goals >= 3)
      {
        SendChatSystemLine(string.Format("^2[HAT-TRICK!] ^0{0}^0 ustrzelił ^4{1} ^0goli w tym meczu!", kv.Value.nick, kv.Value.goals));
        break;
      }
    }
    StatsManager.RoomPlayerStats bestStreaker = null;
    // Reads currentWinStreak from the record FindRoomPlayerByKey returns. When that is the record
    // ApplyMatchToCollection updates, this must run after the match is applied, or the previous
    // streak is reported. The longest streak of at least 3 wins, and ties keep the first player
    // found.
    foreach (KeyValuePair<string, StatsManager.MatchPlayerAgg> kv2 in matchMap)
    {
      StatsManager.RoomPlayerStats rp = FindRoomPlayerByKey(kv2.Key);
      if (rp == null) continue;
      if (rp.currentWinStreak >= 3)
      {
        if (bestStreaker == null || rp.currentWinStreak > bestStreaker.currentWinStreak)
          bestStreaker = rp;
      }
    }
    if (bestStreaker != null)
      SendChatSystemLine(string.Format("^4[SERIA!] ^0{0}^0 ma już ^2{1} wygranych z rzędu^0!", bestStreaker.nick, bestStreaker.currentWinStreak));
  }

  /// <summary>
  /// Sorting uses the current column and direction fields. Null, empty or single-item lists are
  /// left untouched.
  /// </summary>
  private void SortStatsList(List<StatsManager.RoomPlayerStats> list)
  {
    if (list == null || list.Count <= 1)
      return;
    RoomStatsComparer comparison = new RoomStatsComparer();
    comparison.column = roomSortColumn;
    comparison.descending = roomSortDesc;
    list.Sort(comparison.Compare);
  }

  /// <summary>
  /// Prefers a stats folder next to the game's data folder. If creating it throws, it falls back to
  /// the same folder under persistentDataPath. If that fails too, it uses persistentDataPath
  /// itself, so callers always receive a path.
  /// </summary>
  private static string GetStatsDirectory()
  {
    try
    {
      DirectoryInfo parent = Directory.GetParent(Application.dataPath);
      string root = (parent != null) ? Path.Combine(parent.FullName, "HeadGoal2_Stats") : Path.Combine(Application.persistentDataPath, "HeadGoal2_Stats");
      if (!Directory.Exists(root))
        Directory.CreateDirectory(root);
      return root;
    }
    catch
    {
      try
      {
        string fb = Path.Combine(Application.persistentDataPath, "HeadGoal2_Stats");
        if (!Directory.Exists(fb))
          Directory.CreateDirectory(fb);
        return fb;
      }
      catch
      {
        return Application.persistentDataPath;
      }
    }
  }

  /// <summary>
  /// Tabs and line breaks become spaces, so a value cannot split a TSV field or row.
  /// </summary>
  private static string SanitizeTsv(string s)
  {
    if (string.IsNullOrEmpty(s)) return string.Empty;
    return s.Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
  }

  /// <summary>
  /// Builds semicolon-separated CSV. A value holding ';' or '"' is quoted with its quotes doubled:
  /// a"b becomes "a""b". Line breaks become spaces.
  /// </summary>
  private static string EscapeCsv(string s)
  {
    if (s == null) return string.Empty;
    string t = s.Replace("\r", " ").Replace("\n", " ");
    if (t.IndexOf(';') >= 0 || t.IndexOf('"') >= 0)
      return "\"" + t.Replace("\"", "\"\"") + "\"";
    return t;
  }

  /// <summary>
  /// Parses with the invariant culture, so saved files read the same under any system locale. Null
  /// or bad text returns defVal.
  /// </summary>
  private static int ParseIntSafe(string s, int defVal)
  {
    System.Globalization.CultureInfo inv = System.Globalization.CultureInfo.InvariantCulture;
    int v;
    if (!int.TryParse(s, System.Globalization.NumberStyles.Integer, inv, out v))
      return defVal;
    return v;
  }

  /// <summary>
  /// The invariant culture always reads '.' as the decimal point, so "1.5" gives 1.5 on a locale
  /// that uses commas.
  /// </summary>
  private static float ParseFloatSafe(string s, float defVal)
  {
    System.Globalization.CultureInfo inv = System.Globalization.CultureInfo.InvariantCulture;
    float v;
    if (!float.TryParse(s, System.Globalization.NumberStyles.Float, inv, out v))
      return defVal;
    return v;
  }

  /// <summary>
  /// The Base64 output holds only letters, digits, '+', '/' and '=', so any key fits in one TSV
  /// field. Empty input gives an empty string.
  /// </summary>
  private static string EncodeH2HKey(string s)
  {
    if (string.IsNullOrEmpty(s)) return string.Empty;
    try
    {
      return Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
    }
    catch
    {
      return string.Empty;
    }
  }

  /// <summary>
  /// Malformed Base64 gives an empty string instead of an exception.
  /// </summary>
  private static string DecodeH2HKey(string s)
  {
    if (string.IsNullOrEmpty(s)) return string.Empty;
    try
    {
      return Encoding.UTF8.GetString(Convert.FromBase64String(s));
    }
    catch
    {
      return string.Empty;
    }
  }

  /// <summary>
  /// Builds the career file from the career table, then appends history, tournament,
  /// typer-leaderboard and achievement sections. It backs up the old file, encrypts the text and
  /// overwrites the file. Every exception is swallowed, so a failed save leaves the earlier file
  /// and gives no error.
  /// </summary>
  private void SaveCareerStats()
  {
    // While tampering is flagged, only a forced save may overwrite the file.
    if (careerTamperDetected && !forceHistorySave)
      return;
    try
    {
      string root = GetStatsDirectory();
      string path = Path.Combine(root, "CareerStats.dat");
      string tsv = BuildCareerTsvContent();
      // The history section is filtered by the local key. The key comes from NormalizeLocalKey, or
      // from localPlayerKey when that is empty.
      string localKeyCur = NormalizeLocalKey();
      if (string.IsNullOrEmpty(localKeyCur))
        localKeyCur = (localPlayerKey != null) ? localPlayerKey : string.Empty;
      string histExport = BuildHistoryExportForCareerFile(localKeyCur);
      if (!string.IsNullOrEmpty(histExport))
        tsv += histExport;
      string tourneyExport = BuildTourneyHistoryExport();
      if (!string.IsNullOrEmpty(tourneyExport))
        tsv += tourneyExport;
      string typerExport = BuildTyperLeaderboardExport();
      if (!string.IsNullOrEmpty(typerExport))
        tsv += typerExport;
      string achExport = BuildAchievementsExport();
      if (!string.IsNullOrEmpty(achExport))
        tsv += achExport;

      // When every in-memory source is empty and the save is not forced, an existing file larger
      // than 64 bytes is left as it is. This stops an empty state from wiping saved data. If the
      // size check throws, the save goes ahead.
      if ((careerStatsList == null || careerStatsList.Count == 0)
        && (matchHistory == null || matchHistory.Count == 0)
        && (tourneyHistory == null || tourneyHistory.Count == 0)
        && (typerLeaderboard == null || typerLeaderboard.Count == 0)
        && (achFloor == null || achFloor.Count == 0)
        && achZeroSerial <= 0L
        && ffCommandCount <= 0 && !forceHistorySave && File.Exists(path))
      {
        try
        {
          FileInfo ghostChk = new FileInfo(path);
          if (ghostChk.Length > 64L)
            return;
        }
        catch
        {
        }
      }

      // The backup is taken before the overwrite, so it holds the previous contents.
      BackupCareerFile(root);
      string wire = EncryptCareerPayload(tsv);
      File.WriteAllText(path, wire, Encoding.UTF8);
      // A successful write clears the tamper flag, so later unforced saves work again. The
      // tournament and random files are written only after the main file succeeds.
      careerTamperDetected = false;
      SaveTourneyStatsFile();
      SaveRandomStatsFile();

      // A plain CareerStats.tsv left in the folder is deleted. Failure to delete it is ignored.
      string oldLegacy = Path.Combine(root, "CareerStats.tsv");
      if (File.Exists(oldLegacy))
      {
        try
        {
          File.Delete(oldLegacy);
        }
        catch
        {
        }
      }
    }
    catch
    {
    }
  }
}
