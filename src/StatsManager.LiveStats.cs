/*
 * Keeps live per-player and team statistics for the current match and shares them with other
 * peers. The host gathers the raw data. Touch and kick events push stat-row indexes into two
 * most-recent-first histories, which later decide steals, accurate kicks, goals and assists.
 * Per-frame timing adds up playing time, possession and distance, and CountStats runs once a
 * second. StartNewGame rebuilds the rows while status is 2. EndGame stamps the finish time, sets
 * status to 1 and records the match. Clients and replay playback only mirror values. Each change
 * is sent to clients by RPC and, while a replay is recording, added as a numbered replay function.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

public partial class StatsManager : MonoBehaviour
{
	/// <summary>
	/// Runs every frame on the host, on clients and during replay playback. The host branch drives
	/// match-control helpers. The client branch handles its handshake and menu limits. After that,
	/// every peer updates input, mirrored values and the stats overlay.
	/// </summary>
	public virtual void Update()
	{
		if (!Network.isClient)
		{
			// Client handshake flags are cleared once when this peer is not a client. The -1
			// values make the client's next limit comparison always see a change.
			if (sentModTyperHello)
			{
				sentModTyperHello = false;
				typerSyncReceived = false;
				modTyperHelloRetryCount = 0;
				lastAppliedTourneyLimitSeq = 0;
				lastSyncedClientMenuScore = -1;
				lastSyncedClientMenuTime = -1;
			}
			UpdateActiveVote();
			UpdateAfkTracking();
			UpdateTyperLockState();
			UpdateTourneyAutoStage();
			UpdateTourneyTeamAssign();
			UpdateRandomyTeamAssign();
			// While a random match is pending, the mode is rebroadcast every 2 seconds of real
			// time.
			if (randomPendingMatch && Time.realtimeSinceStartup >= randomRebroadcastAt)
			{
				randomRebroadcastAt = Time.realtimeSinceStartup + 2.0f;
				BroadcastRandomyModeToClients();
			}
			// This is a one-shot send. randomPatchAt is zeroed first so the payload goes out at
			// most once. Exceptions from the RPC are swallowed, and the payload is emptied whether
			// or not the send succeeded.
			if (randomPatchAt > 0.0f && Time.realtimeSinceStartup >= randomPatchAt && !string.IsNullOrEmpty(randomPatchPayload))
			{
				randomPatchAt = 0.0f;
				if (NetworkManager.instance != null)
				{
					try
					{
						NetworkManager.instance.GetComponent<NetworkView>().RPC("CareerDataRPC", RPCMode.Others, new object[] { randomPatchPayload });
					}
					catch
					{
					}
				}
				randomPatchPayload = string.Empty;
			}
			UpdateTourneyWalkover();
			UpdateAutoAdminMonitor();
		}
		else
		{
			lastAutoAdminInit = false;
			UpdateModTyperHandshake();
			// clientPatchUntil is a real-time deadline. Until it passes, TryPatchRandomRecord is
			// retried every frame. After it passes, the value drops back to 0 and the retries
			// stop.
			if (clientPatchUntil > 0.0f)
				if (Time.realtimeSinceStartup > clientPatchUntil)
					clientPatchUntil = 0.0f;
				else
					TryPatchRandomRecord(clientPatchA, clientPatchB);
			if (GameManager.instance != null)
			{
				int curScoreLimit = GameManager.instance.scoreLimit;
				int curTimeLimit = GameManager.instance.timeLimit;
				// New menu limits are scheduled only when they differ from the last ones synced
				// and at least one is positive. For example, a change from 5/0 to 5/10 schedules,
				// but a change to 0/0 is ignored and leaves the stored pair untouched.
				if (curScoreLimit != lastSyncedClientMenuScore || curTimeLimit != lastSyncedClientMenuTime)
					if (curScoreLimit > 0 || curTimeLimit > 0)
					{
						lastSyncedClientMenuScore = curScoreLimit;
						lastSyncedClientMenuTime = curTimeLimit;
						ScheduleDefaultMenuLimits(curScoreLimit, curTimeLimit);
					}
			}
		}
		UpdatePendingMenuLimits();
		// Personal data is loaded again whenever more than one second has passed since
		// lastPersonalDataResolveTime. The call that pushes the count past 15 sets the give-up
		// flag but still runs, so there are at most 16 deferred attempts.
		if (!deferredLoadGiveUp && !localPlayerKeyMatched && Time.realtimeSinceStartup - lastPersonalDataResolveTime > 1.0f)
		{
			deferredLoadAttempts++;
			if (deferredLoadAttempts > 15) deferredLoadGiveUp = true;
			TryLoadPersonalDataDeferred();
		}
		// F7 toggles the typer window only while connected (no disconnect message) and not
		// watching a replay.
		if (Input.GetKeyDown(KeyCode.F7) && GameManager.instance != null && GameManager.instance.disconnectedMessage == string.Empty && !ReplayManager.instance.isPlaying)
			ToggleTyperWindow();
		if (showTyperWindow && Input.GetKeyDown(KeyCode.Escape))
			CloseTyperWindow();
		if (showHistoryWindow && Input.GetKeyDown(KeyCode.Escape))
			showHistoryWindow = false;
		// While the typer window is open, the game menu is forced shut every frame.
		if (showTyperWindow && GameManager.instance != null && GameManager.instance.disconnectedMessage == string.Empty)
			GameManager.instance.SetMenu(false, MenuGameState.Main);
		// Match settings and scores are mirrored into compact fields. Byte and ushort casts are
		// unchecked, so a value of 300 stored in a byte becomes 44. Only the live host copies the
		// clock; clients and replays receive it through SyncOverallStats.
		if (status == 2 || status == 0)
		{
			scoreLimit = (byte)GameManager.instance.scoreLimit;
			timeLimit = (byte)GameManager.instance.timeLimit;
			stadiumIndex = (byte)GameManager.instance.currentStadiumIndex;
			ballIndex = (byte)GameManager.instance.currentBallIndex;
			if (!Network.isClient && !ReplayManager.instance.isPlaying)
				time = GameManager.instance.time;
			redScore = (ushort)GameManager.instance.scoreRed;
			blueScore = (ushort)GameManager.instance.scoreBlue;
		}
		// Distance is measured on the host in the ground (x, z) plane. During any stoppage
		// prevPositionDone is cleared, so the jump back to kickoff positions is never counted.
		if (!Network.isClient && !ReplayManager.instance.isPlaying && status == 2)
		{
			if (!GameManager.instance.isAfterGame && !GameManager.instance.isAfterGoal && GameManager.instance.gameStatus == GameStatus.Play && !GameManager.instance.isAtCenter)
			{
				for (int i = 0; i < statPlayers.length; i++)
				{
					CStatPlayer statPlayer = (CStatPlayer)statPlayers[i];
					if (statPlayer.isPlaying)
					{
						CPlayer player = GameManager.instance.players[statPlayer.playerIndex];
						if (player.exist && player.@object)
						{
							if (statPlayer.prevPositionDone)
								statPlayer.distance += Vector2.Distance(new Vector2(player.@object.transform.position.x, player.@object.transform.position.z), statPlayer.prevPosition);
							statPlayer.prevPosition = new Vector2(player.@object.transform.position.x, player.@object.transform.position.z);
							statPlayer.prevPositionDone = true;
						}
					}
				}
			}
			else
			{
				for (int j = 0; j < statPlayers.length; j++)
					((CStatPlayer)statPlayers[j]).prevPositionDone = false;
			}
		}
		// The timer also runs outside status 2, but CountStats fires only during a match, at most
		// once per second of game delta.
		countStatsTimer += GameManager.instance.delta;
		if (countStatsTimer >= 1.0f && status == 2)
		{
			countStatsTimer = 0.0f;
			CountStats();
		}
		// The whole key chain is skipped while the typer window is open, including the branch that
		// hides overlay mode 2. R and F open overlay mode 2 with showPlayer -2 or -1. C selects
		// one player's row. Releasing all three keys closes mode 2.
		if (!showTyperWindow)
		if (Input.GetKey(KeyCode.R))
		{
			if (showStats == 0 && !GameManager.instance.isMenuOpened)
			{
				ShowStats(2);
				showPlayer = -2;
			}
			// showPlayer is set again even when the overlay is already open, so switching keys
			// switches the view while it is held.
			showPlayer = -2;
		}
		else if (Input.GetKey(KeyCode.F))
		{
			if (showStats == 0 && !GameManager.instance.isMenuOpened)
			{
				ShowStats(2);
				showPlayer = -1;
			}
			showPlayer = -1;
		}
		else if (Input.GetKey(KeyCode.C))
		{
			showPlayer = -2;
			int localPlayerIndex = GameManager.instance.localPlayerIndex;
			// Spectators and replay viewers who follow a player see that player's row instead of
			// their own.
			if (GameManager.instance.localPlayer.team == Team.Spec || ReplayManager.instance.isPlaying)
				if (GameManager.instance.followPlayer && GameManager.instance.followNumber >= 0)
					localPlayerIndex = (int)GameManager.instance.followNumber;
			if (localPlayerIndex >= 0)
			{
				// The scan runs from the last row backwards. The first match is always taken, and
				// after that only playing rows may replace it. For example, if rows 4 (left) and 1
				// (playing) share the player index, row 1 wins. If neither row is playing, the
				// later row 4 is kept.
				for (int j = (int)(statPlayers.length - 1); j >= 0; j--)
				{
					CStatPlayer statPlayer = (CStatPlayer)statPlayers[j];
					if (showPlayer == -2 || statPlayer.isPlaying)
						if (statPlayer.playerIndex == localPlayerIndex)
							showPlayer = j;
				}
			}
			// The overlay opens only if a row was found. A player without a row gets nothing.
			if (showPlayer >= 0 && showStats == 0 && !GameManager.instance.isMenuOpened)
				ShowStats(2);
		}
		else if (showStats == 2)
			ShowStats(0);
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Tab))
			if (showStats == 1)
				ShowStats(0);
		// While any stats overlay is shown, the game menu is held closed.
		if (showStats != 0 && GameManager.instance.disconnectedMessage == string.Empty)
			GameManager.instance.SetMenu(false, MenuGameState.Main);
		if (Network.isServer && status == 2)
		{
			statSyncTimer += GameManager.instance.delta;
			// The server pushes stats every 2 seconds of game delta and skips while statSyncing is
			// set. StartNewGame primes the timer at 999, so the first push happens on the first
			// frame of a match.
			if (statSyncTimer >= 2.0f && !statSyncing)
			{
				statSyncTimer = 0.0f;
				StartCoroutine(SyncStats((bool)true));
			}
		}
	}

	/// <summary>
	/// Only one window is drawn per GUI pass, with priority typer, then history, then stats.
	/// </summary>
	public virtual void OnGUI()
	{
		GUI.skin = skin;
		if (showTyperWindow)
		{
			DrawTyperTournamentWindow();
			DrawStatsToast();
		}
		else if (showHistoryWindow)
		{
			DrawHistoryWindow();
		}
		else if (showStats != 0)
			StatsMenu();
	}

	/// <summary>
	/// Resets every per-match field and notifies clients and the replay. Status must become 2
	/// before the rows are rebuilt, because AddStatPlayer, AddGoalTime and SetIsPlaying ignore
	/// calls in any other status. Only the host builds rows from the current Red and Blue players.
	/// Clients clear theirs and receive rows through the same calls the host broadcasts.
	/// </summary>
	public virtual void StartNewGame()
	{
		if (Network.isServer)
			NetworkManager.instance.GetComponent<NetworkView>().RPC("F", RPCMode.Others, new object[0]);
		if (ReplayManager.instance.isRecording)
		{
			CReplayFunc replayFunc = new CReplayFunc(14);
			ReplayManager.instance.AddReplayFunc(replayFunc);
		}
		status = 2;
		time = 0.0f;
		countStatsTimer = 0.0f;
		// 999 makes Update start a stats sync on the first frame of the match.
		statSyncTimer = 999.0f;
		statSyncing = false;
		// These are neutral starting splits (even possession, one third per zone) so the overlay
		// has sensible values before stats are counted.
		possessionTimeRedPercentage = 50;
		accurateKicksRedPercentage = 0;
		accurateKicksBluePercentage = 0;
		possessionTimeRedZone = 0.0f;
		possessionTimeBlueZone = 0.0f;
		possessionTimeMiddleZone = 0.0f;
		possessionTimeRedZonePercentage = 33;
		possessionTimeBlueZonePercentage = 33;
		rankingsDone = false;
		matchRecordedInSession = false;
		lastEndWasFF = false;
		randomPendingMatch = false;
		
		if (Network.isServer)
			FlushHistoryToDisk();

		if (readyPlayers != null) readyPlayers.Clear();
		if (ffRedVoters != null) ffRedVoters.Clear();
		if (ffBlueVoters != null) ffBlueVoters.Clear();

		ResetAfkTracking();

		// Tournament staging is reset and the typer match start is signalled only on the host, and
		// only when play has actually begun.
		if (!Network.isClient && GameManager.instance != null
			&& GameManager.instance.gameStatus == GameStatus.Play)
		{
			tourneyPendingAutoStageIdx = -1;
			tourneyAutoStageAt = -1;
			OnTyperMatchStarted();
		}
		
		if (GameManager.instance != null && GameManager.instance.gameStatus == GameStatus.Play)
		{
			if (GameManager.instance.scoreLimit > 0 || GameManager.instance.timeLimit > 0)
			{
				scoreLimit = (byte)GameManager.instance.scoreLimit;
				timeLimit = (byte)GameManager.instance.timeLimit;
				// A client also marks these limits as already synced so that Update does not
				// schedule them a second time.
				if (Network.isClient)
				{
					lastSyncedClientMenuScore = GameManager.instance.scoreLimit;
					lastSyncedClientMenuTime = GameManager.instance.timeLimit;
					ScheduleDefaultMenuLimits(GameManager.instance.scoreLimit, GameManager.instance.timeLimit);
				}
			}
		}
		statPlayers.Clear();
		goalTimes.Clear();
		if (!Network.isClient && !ReplayManager.instance.isPlaying)
		{
			for (int i = 0; i < GameManager.instance.players.Length; i++)
				if (GameManager.instance.players[i].team == Team.Red || GameManager.instance.players[i].team == Team.Blue)
					AddStatPlayer(GameManager.instance.players[i].nick, GameManager.instance.players[i].countryCode, GameManager.instance.players[i].team, i);
			// Both histories are filled with -1, meaning "no entry". Every reader checks for -1
			// before indexing statPlayers.
			for (int j = 0; j < ballKickPlayerIndexes.Length; j++)
				ballKickPlayerIndexes[j] = -1;
			for (int j = 0; j < ballTouchPlayerIndexes.Length; j++)
				ballTouchPlayerIndexes[j] = -1;
		}
		CountStats();
		showPlayer = -2;
		CacheTextures((bool)false);
	}

	/// <summary>
	/// Update runs once more first, so the final scores, clock and distance are captured while
	/// status is still 2. The year is stored as an offset from 2012 so it fits in a byte. A
	/// networked server syncs, records and sends the final score to clients. A standalone host
	/// records locally. A client does nothing more here.
	/// </summary>
	public virtual void EndGame()
	{
		Update();
		DateTime localNow = NowLocal();
		day = (byte)localNow.Day;
		month = (byte)localNow.Month;
		year = (byte)(localNow.Year - 2012);
		hour = (byte)localNow.Hour;
		minutes = (byte)localNow.Minute;
		CountStats();
		status = 1;
		if (Network.isServer)
		{
			StartCoroutine(SyncStats((bool)false));
			StatsEndGame(redScore, blueScore);
			NetworkManager.instance.GetComponent<NetworkView>().RPC("G", RPCMode.Others, new object[]{Convert.ToInt32(redScore), Convert.ToInt32(blueScore)});
		}
		else if (!Network.isClient) RecordMatchToSession();
	}

	public virtual void StatsEndGame(int redScore, int blueScore)
	{
		// On clients and during replay, EndGame runs first. Its internal Update copies
		// GameManager's scores, so the host's scores are assigned afterwards to win.
		if (Network.isClient || ReplayManager.instance.isPlaying)
		{
			instance.EndGame();
			instance.redScore = (ushort)redScore;
			instance.blueScore = (ushort)blueScore;
		}
		RecordMatchToSession();
		// The final score and the end timestamp are stored as two separate replay functions, in
		// that order.
		if (ReplayManager.instance.isRecording)
		{
			CReplayFunc replayFunc = new CReplayFunc(15);
			replayFunc.@params.Add((object)redScore);
			replayFunc.@params.Add((object)blueScore);
			ReplayManager.instance.AddReplayFunc(replayFunc);
			replayFunc = new CReplayFunc(20);
			replayFunc.@params.Add((object)day);
			replayFunc.@params.Add((object)month);
			replayFunc.@params.Add((object)year);
			replayFunc.@params.Add((object)hour);
			replayFunc.@params.Add((object)minutes);
			ReplayManager.instance.AddReplayFunc(replayFunc);
		}
	}

	/// <summary>
	/// Restores the end timestamp from a replay so the date shown matches the recorded match.
	/// </summary>
	public virtual void SetEndDateInReplay(byte day, byte month, byte year, byte hour, byte minutes)
	{
		this.day = day;
		this.month = month;
		this.year = year;
		this.hour = hour;
		this.minutes = minutes;
	}

	/// <summary>
	/// Only Red and Blue players get rows, and only during a match. The row index in statPlayers is
	/// the key every later sync, end and goal-time message uses. Peers that do not build rows
	/// themselves add them in the order these calls arrive.
	/// </summary>
	public virtual void AddStatPlayer(string nick, string countryCode, Team team, int playerIndex)
	{
		if (status == 2 && (team == Team.Blue || team == Team.Red))
		{
			int foundIdxSearch = -1;
			// On the live host, a returning player is matched by nick, country and team to a row
			// that is not playing. That row is reused, so earlier stats carry on. SetIsPlaying
			// broadcasts and records the change.
			if (!Network.isClient && !ReplayManager.instance.isPlaying)
			{
				for (int i = 0; i < statPlayers.length; i++)
				{
					CStatPlayer statPlayer = (CStatPlayer)statPlayers[i];
					if (statPlayer.nick == nick && statPlayer.countryCode == countryCode && statPlayer.team == team && !statPlayer.isPlaying)
					{
						statPlayer.isPlaying = true;
						statPlayer.playerIndex = playerIndex;
						SetIsPlaying(i, (bool)true);
						foundIdxSearch = i;
						break;
					}
				}
			}
			// Only a brand-new row is announced by RPC and recorded in the replay. A reused row is
			// announced through SetIsPlaying instead.
			if (foundIdxSearch == -1)
			{
				CStatPlayer statPlayer = new CStatPlayer();
				statPlayer.isPlaying = true;
				statPlayer.nick = nick;
				statPlayer.countryCode = countryCode;
				statPlayer.team = team;
				statPlayer.playerIndex = playerIndex;
				// The flag texture is loaded from Resources under Flags/ plus the country code.
				statPlayer.flagTexture = (Texture)Resources.Load("Flags/" + countryCode, typeof(Texture));
				statPlayers.Add((object)statPlayer);
			}
			if (Network.isServer && foundIdxSearch == -1)
				NetworkManager.instance.GetComponent<NetworkView>().RPC("H", RPCMode.Others, new object[]{
					(string)nick, (string)countryCode, (int)UnityBuiltins.parseInt((int)team), (int)playerIndex
				});
			if (ReplayManager.instance.isRecording && foundIdxSearch == -1)
			{
				CReplayFunc replayFunc = new CReplayFunc(16);
				replayFunc.@params.Add((object)nick);
				replayFunc.@params.Add((object)countryCode);
				replayFunc.@params.Add((object)Convert.ToByte((object)(object)team));
				replayFunc.@params.Add((object)Convert.ToByte((int)playerIndex));
				ReplayManager.instance.AddReplayFunc(replayFunc);
			}
		}
	}

	/// <summary>
	/// Marks a row as no longer playing and publishes its final figures. On the live host, and in
	/// replays of version 2 or lower, index is a player index and is searched among playing rows.
	/// Everywhere else, index is already a row index and is bounds-checked.
	/// </summary>
	public virtual void StatPlayerEnd(int index)
	{
		CStatPlayer statPlayer = null;
		int rowIndex = 0;
		if ((!Network.isClient && !ReplayManager.instance.isPlaying) || (ReplayManager.instance.isPlaying && ReplayManager.instance.replayVersion <= 2))
		{
			rowIndex = 0;
			while (rowIndex < statPlayers.length)
			{
				statPlayer = (CStatPlayer)statPlayers[rowIndex];
				if (statPlayer.playerIndex == index && statPlayer.isPlaying)
				{
					statPlayer.isPlaying = false;
					break;
				}
				statPlayer = null;
				rowIndex++;
			}
		}
		else
		if (index >= 0 && index < instance.statPlayers.length)
		{
			statPlayer = (CStatPlayer)instance.statPlayers[index];
			statPlayer.isPlaying = false;
			rowIndex = index;
		}
		// The server sends the row index, then the full stat set. It also calls SyncStatPlayer
		// locally, which on the host only records the values into the replay.
		if (Network.isServer)
		{
			NetworkManager.instance.GetComponent<NetworkView>().RPC("I", RPCMode.Others, new object[]{
				rowIndex
			});
			if (statPlayer != null)
			{
				NetworkManager.instance.GetComponent<NetworkView>().RPC("C", RPCMode.Others, new object[]{
					rowIndex, (int)Convert.ToInt32(statPlayer.goals), (int)Convert.ToInt32(statPlayer.assists), (int)Convert.ToInt32(statPlayer.kicks), (int)Convert.ToInt32(statPlayer.accurateKicks), (int)Convert.ToInt32(statPlayer.ballSteals), (int)Convert.ToInt32(statPlayer.ballLosses), (float)statPlayer.possessionTime, (float)statPlayer.distance, (float)statPlayer.time, (int)Convert.ToInt32(statPlayer.ballReceptions)
				});
				SyncStatPlayer(rowIndex, Convert.ToInt32(statPlayer.goals), Convert.ToInt32(statPlayer.assists), Convert.ToInt32(statPlayer.kicks), Convert.ToInt32(statPlayer.accurateKicks), Convert.ToInt32(statPlayer.ballSteals), Convert.ToInt32(statPlayer.ballLosses), statPlayer.possessionTime, statPlayer.distance, statPlayer.time, Convert.ToInt32(statPlayer.ballReceptions));
			}
		}
		if (ReplayManager.instance.isRecording)
		{
			CReplayFunc replayFunc = new CReplayFunc(21);
			// Convert.ToByte throws OverflowException for values outside 0 to 255.
			replayFunc.@params.Add(Convert.ToByte(rowIndex));
			ReplayManager.instance.AddReplayFunc(replayFunc);
		}
	}

	/// <summary>
	/// Sets a row's playing flag only during a match. A bad index is skipped locally but is still
	/// broadcast and recorded. The RPC encodes the flag as 1 or 0.
	/// </summary>
	public virtual void SetIsPlaying(int index, bool isPlaying)
	{
		if (status == 2)
		{
			if (index >= 0 && index < instance.statPlayers.length)
				((CStatPlayer)instance.statPlayers[index]).isPlaying = isPlaying;
			if (Network.isServer)
				NetworkManager.instance.GetComponent<NetworkView>().RPC("J", RPCMode.Others, new object[]{
					(int)index, (object)(!isPlaying ? 0 : 1)
				});
			if (ReplayManager.instance.isRecording)
			{
				CReplayFunc replayFunc = new CReplayFunc(22);
				replayFunc.@params.Add((object)Convert.ToByte((int)index));
				replayFunc.@params.Add((object)Convert.ToBoolean(isPlaying ? 1 : 0));
				ReplayManager.instance.AddReplayFunc(replayFunc);
			}
		}
	}

	/// <summary>
	/// Applies values only on clients and during replay playback. The host never overwrites its own
	/// counters here and only records them. Counts are narrowed to ushort.
	/// </summary>
	public virtual void SyncStatPlayer(int index, int goals, int assists, int kicks, int accurateKicks, int ballSteals, int ballLosses, float possessionTime, float distance, float time, int ballReceptions)
	{
		if (Network.isClient || ReplayManager.instance.isPlaying)
			if (index >= 0 && index < instance.statPlayers.length)
			{
				CStatPlayer statPlayer = (CStatPlayer)instance.statPlayers[index];
				statPlayer.goals = (ushort)goals;
				statPlayer.assists = (ushort)assists;
				statPlayer.kicks = (ushort)kicks;
				statPlayer.accurateKicks = (ushort)accurateKicks;
				statPlayer.ballSteals = (ushort)ballSteals;
				statPlayer.ballLosses = (ushort)ballLosses;
				statPlayer.possessionTime = possessionTime;
				statPlayer.distance = distance;
				statPlayer.time = time;
				statPlayer.ballReceptions = (ushort)ballReceptions;
			}
		if (ReplayManager.instance.isRecording)
		{
			CReplayFunc replayFunc = new CReplayFunc(18);
			// The replay stores the index as a byte and the counts as UInt16. Convert throws
			// OverflowException for negative values or values above those ranges.
			replayFunc.@params.Add((object)Convert.ToByte(index));
			replayFunc.@params.Add((object)Convert.ToUInt16(goals));
			replayFunc.@params.Add((object)Convert.ToUInt16(assists));
			replayFunc.@params.Add((object)Convert.ToUInt16(kicks));
			replayFunc.@params.Add((object)Convert.ToUInt16(accurateKicks));
			replayFunc.@params.Add((object)Convert.ToUInt16(ballSteals));
			replayFunc.@params.Add((object)Convert.ToUInt16(ballLosses));
			replayFunc.@params.Add((object)possessionTime);
			replayFunc.@params.Add((object)distance);
			replayFunc.@params.Add((object)time);
			replayFunc.@params.Add((object)Convert.ToUInt16(ballReceptions));
			ReplayManager.instance.AddReplayFunc(replayFunc);
		}
	}

	/// <summary>
	/// Follows the same mirror-or-record pattern as SyncStatPlayer, for the team zone totals and
	/// the match clock.
	/// </summary>
	public virtual void SyncOverallStats(float possessionTimeRedZone, float possessionTimeBlueZone, float time)
	{
		if (Network.isClient || ReplayManager.instance.isPlaying)
		{
			instance.possessionTimeRedZone = possessionTimeRedZone;
			instance.possessionTimeBlueZone = possessionTimeBlueZone;
			instance.time = time;
		}
		if (ReplayManager.instance.isRecording)
		{
			CReplayFunc replayFunc = new CReplayFunc(19);
			replayFunc.@params.Add((object)possessionTimeRedZone);
			replayFunc.@params.Add((object)possessionTimeBlueZone);
			replayFunc.@params.Add((object)time);
			ReplayManager.instance.AddReplayFunc(replayFunc);
		}
	}

	/// <summary>
	/// Counts only on the live host during open play, not after a goal or the game and not while
	/// waiting for an out, corner or goal kick. A pending semi-kick for this player becomes a
	/// counted kick when they kick again.
	/// </summary>
	public virtual void AddBallKickPlayerIndex(int playerIndex)
	{
		if (!GameManager.instance.isAfterGame && !GameManager.instance.isAfterGoal && GameManager.instance.gameStatus == GameStatus.Play && GameManager.instance.realStadiumState != RealStadiumState.OutWaiting && GameManager.instance.realStadiumState != RealStadiumState.CornerWaiting && GameManager.instance.realStadiumState != RealStadiumState.GoalKickWaiting && !Network.isClient && !ReplayManager.instance.isPlaying && status == 2)
		{
			int index = -1;
			for (int i = 0; i < statPlayers.length; i++)
			{
				CStatPlayer statPlayer = (CStatPlayer)statPlayers[i];
				if (statPlayer.isPlaying && statPlayer.playerIndex == playerIndex)
				{
					index = i;
					if (statPlayer.semiKickDone) 
					{
						statPlayer.kicks++;
						statPlayer.semiKickDone = false;
					}
					break;
				}
			}
			// The kick history holds row indexes, most recent first, and is shifted only when the
			// kicker changes. For example, [2,5,-1] with a kick from row 7 becomes [7,2,5], while
			// a repeat kick from row 2 changes nothing.
			if (index >= 0 && index != ballKickPlayerIndexes[0])
			{
				for (int i = (int)(ballKickPlayerIndexes.Length - 1); i > 0; i--)
					ballKickPlayerIndexes[i] = ballKickPlayerIndexes[i - 1];
				ballKickPlayerIndexes[0] = index;
			}
		}
	}

	public virtual void AddBallTouchPlayerIndex(int playerIndex)
	{
		if (!GameManager.instance.isAfterGame && !GameManager.instance.isAfterGoal && GameManager.instance.gameStatus == GameStatus.Play && GameManager.instance.realStadiumState != RealStadiumState.OutWaiting && GameManager.instance.realStadiumState != RealStadiumState.CornerWaiting && GameManager.instance.realStadiumState != RealStadiumState.GoalKickWaiting && !Network.isClient && !ReplayManager.instance.isPlaying && status == 2)
		{
			int rowIndex = -1;
			CStatPlayer statPlayer = null;
			// data becomes true only when the toucher differs from the previous head of the
			// history. statPlayer is used below only when rowIndex is 0 or more, or when data is true,
			// and both mean the loop stopped on the matching row.
			bool data = false;
			for (int i = 0; i < statPlayers.length; i++)
			{
				statPlayer = (CStatPlayer)statPlayers[i];
				if (statPlayer.isPlaying && statPlayer.playerIndex == playerIndex)
				{
					rowIndex = i;
					break;
				}
			}
			if (rowIndex >= 0 && rowIndex != ballTouchPlayerIndexes[0])
			{
				for (int i = (int)(ballTouchPlayerIndexes.Length - 1); i > 0; i--)
					ballTouchPlayerIndexes[i] = ballTouchPlayerIndexes[i - 1];
				ballTouchPlayerIndexes[0] = rowIndex;
				data = true;
			}

			// The last-touch team always follows the head of the history, even when the same
			// player touches again.
			if (ballTouchPlayerIndexes[0] >= 0 && ballTouchPlayerIndexes[0] < statPlayers.length)
			{
				if (((CStatPlayer)statPlayers[ballTouchPlayerIndexes[0]]).team == Team.Red)
					GameManager.instance.lastTouchRed = true;
				else
					GameManager.instance.lastTouchRed = false;
				
				// In the volleyball stadiums, a touch counts toward its team's counter only after
				// that team's timer passes volleyballTouchInterval. A touch by one side resets the
				// other side's counter. More than 3 counted touches by one team gives the point to
				// the other team. For example, a fourth counted red touch scores for Blue.
				if (StaticVariables.stadiums[GameManager.instance.currentStadiumIndex] == "Volleyball" || StaticVariables.stadiums[GameManager.instance.currentStadiumIndex] == "Volleyball Small")
				{
					if (GameManager.instance.lastTouchRed)
					{
						if (GameManager.instance.volleyballTouchRedTimer > StaticVariables.volleyballTouchInterval)
						{
							GameManager.instance.volleyballTouchRedCounter++;
							GameManager.instance.volleyballTouchRedTimer = 0.0f;
							GameManager.instance.volleyballTouchBlueTimer = 0.0f;
						}
						GameManager.instance.volleyballTouchBlueCounter = 0;
					}
					else
					{
						if (GameManager.instance.volleyballTouchBlueTimer > StaticVariables.volleyballTouchInterval)
						{
							GameManager.instance.volleyballTouchBlueCounter++;
							GameManager.instance.volleyballTouchRedTimer = 0.0f;
							GameManager.instance.volleyballTouchBlueTimer = 0.0f;
						}
						GameManager.instance.volleyballTouchRedCounter = 0;
					}
					if (GameManager.instance.volleyballTouchRedCounter > 3)
					{
						GameManager.instance.volleyballTouchRedCounter = 0;
						GameManager.instance.volleyballTouchBlueCounter = 0;
						StartCoroutine(GameManager.instance.OnGoalScored(Team.Blue));
					}
					else if (GameManager.instance.volleyballTouchBlueCounter > 3)
					{
						GameManager.instance.volleyballTouchRedCounter = 0;
						GameManager.instance.volleyballTouchBlueCounter = 0;
						StartCoroutine(GameManager.instance.OnGoalScored(Team.Red));
					}
				}
			}

			// In real-football mode, any counted touch switches play back to normal.
			if (GameManager.instance.isRealFootball)
				StartCoroutine(GameManager.instance.ChangeRealStadiumState(RealStadiumState.NormalPlay, GameManager.instance.realStadiumStateRed));
			// The last kicker is judged at most once every 0.5 seconds of real time. A new
			// teammate's touch counts an accurate kick if none is pending yet. An opponent's touch
			// only marks the kick as finished. Either way, the pending semi-kick becomes a counted
			// kick on that player's next kick or at a goal.
			if (rowIndex >= 0 && ballKickPlayerIndexes[0] != -1)
			{
				CStatPlayer penultimateStatPlayer = (CStatPlayer)statPlayers[ballKickPlayerIndexes[0]];
				if (Time.realtimeSinceStartup - penultimateStatPlayer.accurateKickTime > 0.5)
				{
					if (statPlayer.team == penultimateStatPlayer.team)
					{
						if (statPlayer != penultimateStatPlayer && (bool)data && !penultimateStatPlayer.semiKickDone)
						{
							penultimateStatPlayer.accurateKicks++;
							penultimateStatPlayer.semiKickDone = true;
						}
					}
					else
						penultimateStatPlayer.semiKickDone = true;
					penultimateStatPlayer.accurateKickTime = Time.realtimeSinceStartup;
				}
			}
			// When the toucher changes, the new toucher is compared with the previous one. A
			// different team means a steal for the new toucher and a loss for the old one. A
			// different teammate means a reception.
			if ((bool)data && ballTouchPlayerIndexes[0] != -1 && ballTouchPlayerIndexes[1] != -1)
			{
				CStatPlayer lastStatPlayer = (CStatPlayer)statPlayers[ballTouchPlayerIndexes[1]];
				if (statPlayer.team != lastStatPlayer.team)
				{
					statPlayer.ballSteals++;
					lastStatPlayer.ballLosses++;
				}
				else if (statPlayer != lastStatPlayer) statPlayer.ballReceptions++;
			}
		}
	}

	/// <summary>
	/// Runs under the same open-play host guard as the touch handlers. It adds deltaTime to each
	/// playing row, and possession time goes to the most recent toucher.
	/// </summary>
	public virtual void IncreasePlayersTime(float deltaTime)
	{
		if (!GameManager.instance.isAfterGame && !GameManager.instance.isAfterGoal && GameManager.instance.gameStatus == GameStatus.Play && GameManager.instance.realStadiumState != RealStadiumState.OutWaiting && GameManager.instance.realStadiumState != RealStadiumState.CornerWaiting && GameManager.instance.realStadiumState != RealStadiumState.GoalKickWaiting && !Network.isClient && !ReplayManager.instance.isPlaying && status == 2)
		{
			for (int i = 0; i < statPlayers.length; i++)
			{
				CStatPlayer statPlayer = (CStatPlayer)statPlayers[i];
				if (statPlayer.isPlaying)
					statPlayer.time += (float)deltaTime;
			}
			if (ballTouchPlayerIndexes[0] != -1)
				((CStatPlayer)statPlayers[ballTouchPlayerIndexes[0]]).possessionTime = ((CStatPlayer)statPlayers[ballTouchPlayerIndexes[0]]).possessionTime + (float)deltaTime;
			if (GameManager.instance.ballObject && GameManager.instance.goalRed && GameManager.instance.goalBlue)
			{
				// Zones split at one third of each goal's z position. For example, with the red
				// goal at z -30 the line is -10, so a ball at z -12 counts toward the red zone.
				// Anything between the two lines counts toward the middle zone.
				if (GameManager.instance.ballObject.transform.position.z < GameManager.instance.goalRed.transform.position.z * 0.333f)
				{
					possessionTimeRedZone += (float)deltaTime;
				}
				else if (GameManager.instance.ballObject.transform.position.z > GameManager.instance.goalBlue.transform.position.z * 0.333f)
				{
					possessionTimeBlueZone += (float)deltaTime;
				}
				else
					possessionTimeMiddleZone += (float)deltaTime;
			}
		}
	}

	/// <summary>
	/// team is the side credited with the goal, and goals is added to the scorer's count. The
	/// scorer is the most recent toucher from that team. If there is none, the last toucher from
	/// the other team gets an own goal.
	/// </summary>
	public virtual void AddGoal(Team team, int goals)
	{
		if (!GameManager.instance.isAfterGame && !GameManager.instance.isAfterGoal && GameManager.instance.gameStatus == GameStatus.Play && GameManager.instance.realStadiumState != RealStadiumState.OutWaiting && GameManager.instance.realStadiumState != RealStadiumState.CornerWaiting && GameManager.instance.realStadiumState != RealStadiumState.GoalKickWaiting && !Network.isClient && !ReplayManager.instance.isPlaying)
		{
			int scorerRow = -1;
			CStatPlayer statPlayer = null;
			for (int i = 0; i < ballTouchPlayerIndexes.Length; i++)
				if (ballTouchPlayerIndexes[i] != -1 && ((CStatPlayer)statPlayers[ballTouchPlayerIndexes[i]]).team == team)
				{
					scorerRow = ballTouchPlayerIndexes[i];
					break;
				}
			if (scorerRow != -1)
			{
				statPlayer = (CStatPlayer)statPlayers[scorerRow];
				statPlayer.goals = (ushort)(statPlayer.goals + goals);
				// The assist goes to the first teammate other than the scorer within the four most
				// recent touches. For example, with history [4 red, 6 blue, 2 red] and a red goal,
				// row 4 scores and row 2 assists.
				for (int i = 0; i < ballTouchPlayerIndexes.Length; i++)
				{
					if (i >= 4)
					{
						break;
					}
					if (ballTouchPlayerIndexes[i] != -1)
					{
						CStatPlayer lastStatPlayer = (CStatPlayer)statPlayers[ballTouchPlayerIndexes[i]];
						if (statPlayer != lastStatPlayer && statPlayer.team == lastStatPlayer.team)
						{
							lastStatPlayer.assists++;
							break;
						}
					}
				}
			}
			else if (ballTouchPlayerIndexes[0] != -1)
			{
				CStatPlayer lastStatPlayer = (CStatPlayer)statPlayers[ballTouchPlayerIndexes[0]];
				if (lastStatPlayer != null && lastStatPlayer.team != team)
					lastStatPlayer.ownGoals = (ushort)(lastStatPlayer.ownGoals + goals);
			}
			if (ballKickPlayerIndexes[0] != - 1)
			{
				CStatPlayer penultimateStatPlayer = (CStatPlayer)statPlayers[ballKickPlayerIndexes[0]];
				if (penultimateStatPlayer != null && statPlayer == penultimateStatPlayer)
					penultimateStatPlayer.accurateKicks++;
			}
			// Every pending semi-kick, plus the last kick, becomes a counted kick. The scoring
			// shot is therefore counted even though no later touch followed it.
			for (int i = 0; i < statPlayers.length; i++)
			{
				CStatPlayer statPlayer2 = (CStatPlayer)statPlayers[i];
				if (statPlayer2 != null)
					if (statPlayer2.semiKickDone || (ballKickPlayerIndexes[0] != -1 && statPlayer2 == (CStatPlayer)statPlayers[ballKickPlayerIndexes[0]]))
					{
						statPlayer2.kicks++;
						statPlayer2.semiKickDone = false;
					}
			}
			// Both histories are cleared, so the next possession cannot inherit credit from before
			// the goal.
			for (int i = 0; i < ballKickPlayerIndexes.Length; i++)
				ballKickPlayerIndexes[i] = -1;
			for (int i = 0; i < ballTouchPlayerIndexes.Length; i++)
				ballTouchPlayerIndexes[i] = -1;
			// The timeline entry holds the scorer's row. If there is no scorer, it holds -1 for a
			// Red goal or -2 for a Blue goal, so the two teams stay distinguishable.
			if (scorerRow == -1 && team == Team.Blue)
				scorerRow = -2;
			AddGoalTime(scorerRow, time);
		}
	}

	/// <summary>
	/// Appends a goal marker only during a match, sends it to clients, and records it. The replay
	/// stores the index as Int16 so that -1 and -2 survive.
	/// </summary>
	public virtual void AddGoalTime(int index, float time)
	{
		if (status == 2)
		{
			CGoalTime goalTime = new CGoalTime();
			goalTime.index = index;
			goalTime.time = time;
			goalTimes.Add((object)goalTime);
			if (Network.isServer)
				NetworkManager.instance.GetComponent<NetworkView>().RPC("E", RPCMode.Others, new object[]{
					(int)index, (float)time
				});
			if (ReplayManager.instance.isRecording)
			{
				CReplayFunc replayFunc = new CReplayFunc(17);
				replayFunc.@params.Add((object)Convert.ToInt16((int)index));
				replayFunc.@params.Add((object)time);
				ReplayManager.instance.AddReplayFunc(replayFunc);
			}
		}
	}
}
