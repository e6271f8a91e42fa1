/*
 * Keeps the match state on this peer. StartNewGame moves between warmup, countdown and play, and
 * resets scores, stadium, ball and positions as each transition needs. The player-list methods
 * fill, clear and edit fixed slots in players, where exist marks a used slot. Most changes append
 * a numbered CReplayFunc with their arguments while ReplayManager is recording. Stats are changed
 * only when this peer is not a client and no replay is playing. Server branches push changes to
 * other peers through RPCs on NetworkManager's NetworkView, while clients only set the local
 * value.
 */
using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine;
using Open.Nat;

public partial class GameManager : MonoBehaviour
{
	/// <summary>
	/// Records the call for replays, then applies the new status. Scores and flags are reset only
	/// at kickoff (Countdown→Play) or game end (Play→Warmup). The stadium, ball and positions are
	/// reloaded for most other transitions.
	/// </summary>
	public virtual void StartNewGame(int ballIndex, int stadiumIndex, int scoreLimit, int timeLimit, GameStatus gameStatus, float countdownTimer)
	{
		int replayStadiumIndex;
		// Saved before this.gameStatus is overwritten, because every transition test below
		// compares the old status with the new one.
		GameStatus oldGameStatus = this.gameStatus;
		if (ReplayManager.instance != null && ReplayManager.instance.isRecording)
		{
			CReplayFunc f = new CReplayFunc(0);
			f.@params.Add(ballIndex);
            f.@params.Add(stadiumIndex);
            f.@params.Add(scoreLimit);
            f.@params.Add(timeLimit);
            // The status is stored as a byte. The six parameters are kept in the same order as the
            // method's arguments.
            f.@params.Add(Convert.ToByte(gameStatus));
            f.@params.Add(countdownTimer);
			ReplayManager.instance.AddReplayFunc(f);
		}
		// Read before ChangeStadium can change currentStadiumIndex, so FullReset can tell whether
		// the stadium really changed.
		replayStadiumIndex = currentStadiumIndex;
		this.gameStatus = gameStatus;
		this.scoreLimit = scoreLimit;
		this.timeLimit = timeLimit;
		isWarmup = gameStatus == GameStatus.Warmup;
		lastTouchPlayerBlueName = lastTouchPlayerRedName = scorerName = string.Empty;
		volleyballTouchBlueCounter = volleyballTouchRedCounter = 0;
		volleyballTouchRedTimer = volleyballTouchBlueTimer = 999;
		// Only kickoff and game end clear the score, time and pause state. For example, a
		// Play→Play call after a goal keeps scoreRed and scoreBlue.
		if ((oldGameStatus == GameStatus.Countdown && gameStatus == GameStatus.Play) ||
		(oldGameStatus == GameStatus.Play && gameStatus == GameStatus.Warmup))
		{
			// At game end, the stats game is closed on a non-client outside replay playback, and
			// the stats panel opens unless a menu is already showing.
			if (oldGameStatus == GameStatus.Play && gameStatus == GameStatus.Warmup)
			{
				if (!Network.isClient && ReplayManager.instance != null && !ReplayManager.instance.isPlaying && StatsManager.instance != null)
					StatsManager.instance.EndGame();
				if (!isMenuOpened && StatsManager.instance != null)
				{
					StatsManager.instance.ShowStats(1);
					StatsManager.instance.showPlayer = -2;
				}
			}
			if (oldGameStatus == GameStatus.Countdown && gameStatus == GameStatus.Play)
				lastGoalRed = false;
			// The blocker is hidden in warmup. Otherwise it is shown, rotated -90° about X.
			if ((bool)blocker)
			{
				if (gameStatus == GameStatus.Warmup)
					blocker.SetActiveRecursively(false);
				else
				{
					blocker.transform.rotation = Quaternion.Euler(-90f, 0f, 0f);
					blocker.SetActiveRecursively(true);
				}
			}
			showKickBar = false;
			isPaused = false;
			pauseCountdownTimer = 0f;
			goTimer = 0f;
			isAfterGoal = isAfterGame = false;
			isAtCenter = true;
			isOvertime = false;
			scoreBlue = scoreRed = 0;
			time = 0;
			realStadiumState = RealStadiumState.NormalPlay;
			// A stats game starts only at kickoff, and only on the non-client side outside replay
			// playback.
			if (!Network.isClient && ReplayManager.instance != null && !ReplayManager.instance.isPlaying &&
				oldGameStatus == GameStatus.Countdown && gameStatus == GameStatus.Play && StatsManager.instance != null)
				StatsManager.instance.StartNewGame();
		}
		// The countdownTimer argument is used only when entering Countdown and is ignored for
		// every other status.
		if (gameStatus == GameStatus.Countdown)
			this.countdownTimer = countdownTimer;
		// Skipped on entering Countdown and on Countdown→Warmup, unless the old status is None.
		// For example, Warmup→Countdown keeps the current stadium and ball, while Countdown→Play
		// reloads them.
		if (oldGameStatus == GameStatus.None || 
		(gameStatus != GameStatus.Countdown && (oldGameStatus != GameStatus.Countdown || gameStatus != GameStatus.Warmup)) ||
		(oldGameStatus == GameStatus.Warmup && gameStatus == GameStatus.Warmup))
		{
			// On clients and during replay playback, validStateCount is zeroed before the stadium
			// and ball are swapped.
			if (((Network.isClient || (ReplayManager.instance != null && ReplayManager.instance.isPlaying)) && NetworkManager.instance != null))
				NetworkManager.instance.validStateCount = 0;
			ChangeStadium(stadiumIndex);
			ChangeBall(ballIndex);
			if (Network.isServer)
				StaticVariables.RegisterServerAtMasterServer();

			// True unless this is a Warmup→Warmup call on the same stadium. Only that case leaves
			// the ball and players where they are.
			bool FullReset = (replayStadiumIndex != currentStadiumIndex || oldGameStatus != this.gameStatus || gameStatus != GameStatus.Warmup);

			if (FullReset)
			{
				PlaceBallAtStart();
				bool isVolleyballCourt = false;
				if (currentStadiumIndex >= 0 && StaticVariables.stadiums != null && currentStadiumIndex < StaticVariables.stadiums.Length)
				{
					string stadiumName = StaticVariables.stadiums[currentStadiumIndex];
					if (stadiumName == "Volleyball" || stadiumName == "Volleyball Small")
						isVolleyballCourt = true;
				}
				// Volleyball courts start the ball at x = -8 instead of the usual start point.
				if (isVolleyballCourt && ballObject != null)
					ballObject.transform.position = new Vector3(-8, StaticVariables.ballHeight, 0f);
				
				if (ballObject != null)
				{
					ballObject.transform.rotation = Quaternion.identity;
					if (NetworkManager.instance != null)
						NetworkManager.instance.SetAllBufferedStatesForBall(ballObject.transform.position, ballObject.transform.rotation);
					Rigidbody rigidbody = ballObject.GetComponent<Rigidbody>();
					bool isPlayingReplay = ReplayManager.instance != null && ReplayManager.instance.isPlaying;
					// Velocity is left alone for kinematic balls and during replay playback.
					if (rigidbody != null && !isPlayingReplay && !rigidbody.isKinematic)
					{
						rigidbody.velocity = Vector3.zero;
						rigidbody.angularVelocity = Vector3.zero;

						// Scores survive only on calls that are neither kickoff nor game end, such
						// as a restart after a goal. The ball then gets a z speed of 5 and is
						// flipped by side. Trace: lastGoalRed true gives +5 and false gives -5,
						// and a volleyball court flips the result once more.
						if (scoreRed > 0 || scoreBlue > 0)
						{
							rigidbody.velocity = new Vector3(rigidbody.velocity.x, rigidbody.velocity.y, 5.0f);
							if (!lastGoalRed)
								rigidbody.velocity = new Vector3(rigidbody.velocity.x, rigidbody.velocity.y, rigidbody.velocity.z * -1.0f);
							if (isVolleyballCourt)
								rigidbody.velocity = new Vector3(rigidbody.velocity.x, rigidbody.velocity.y, rigidbody.velocity.z * -1.0f);
						}
					}
				}
				// On clients, every red or blue player is snapped to the position held in
				// bufferedStates[0], facing -90°.
				if (Network.isClient && players != null && NetworkManager.instance != null &&
					NetworkManager.instance.bufferedStates != null && NetworkManager.instance.bufferedStates.Length > 0)
				{
					for (int i = 0; i < players.Length; i++)
						if (players[i] != null && players[i].exist && ((bool)players[i].@object))
							if (players[i].team == Team.Red || players[i].team == Team.Blue)
								NetworkManager.instance.SetAllBufferedStatesForPlayer(i, NetworkManager.instance.bufferedStates[0].players[i].position, -90f);
				}
			}
			// During replay playback, but not while winding, the spectator camera returns to (0,
			// 2, 0) on a full reset. This does not happen for Play→Play, Countdown→Play or
			// Play→Warmup.
			if (ReplayManager.instance != null && ReplayManager.instance.isPlaying && !ReplayManager.instance.isWinding &&
				((oldGameStatus != GameStatus.Play || gameStatus != GameStatus.Play) && (oldGameStatus != GameStatus.Countdown || gameStatus != GameStatus.Play) && 
				(oldGameStatus != GameStatus.Play || gameStatus != GameStatus.Warmup)) && FullReset && ReplayManager.instance.playerSpectator != null)
			{
				ReplayManager.instance.playerSpectator.@object.transform.position = new Vector3(0f, 2f, 0f);
				ReplayManager.instance.playerSpectator.@object.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
			}
			if (FullReset)
			{
				ResetPlayerPositions(oldGameStatus, gameStatus);
				ResetAllExtraBallsPositions();
			}
		}
	}

	/// <summary>
	/// Uses the first slot whose exist is false and returns its index, or -1 when every slot is
	/// used.
	/// </summary>
	public virtual int AddPlayerToList(Team team, string nick, string countryCode, bool isAdmin, NetworkPlayer np)
	{
		for (int i = 0; i < players.Length; i++)
			if (!players[i].exist)
			{
				AddPlayerToListAt(i, team, nick, countryCode, isAdmin, np);
				return i;
			}
		return -1;
	}

	/// <summary>
	/// Overwrites the slot whether it is in use or not. A running server with autoAdmin grants
	/// admin to everyone who joins.
	/// </summary>
	public virtual bool AddPlayerToListAt(int i, Team team, string nick, string countryCode, bool isAdmin, NetworkPlayer np)
	{
		if ((i < 0) || (i >= players.Length))
			return false;
		if (Network.isServer && autoAdmin)
			isAdmin = true;
		CPlayer player = players[i];
		player.teamShirtsCode = string.Empty;
		player.networkPlayer = np;
		player.nick = nick;
		player.isAdmin = isAdmin;
		player.SetTeam(team);
		player.exist = true;
		player.wasKicked = false;
		player.banned = false;
		player.flagTexture = null;
		player.SetFlag(countryCode);
		// Uses replay code 1 and stores index, team, nick, country and admin flag in that order.
		if (ReplayManager.instance.isRecording)
		{
			CReplayFunc f = new CReplayFunc(1);
			f.@params.Add(Convert.ToByte(i));
			f.@params.Add(Convert.ToByte(team));
			f.@params.Add(nick);
			f.@params.Add(countryCode);
			f.@params.Add(isAdmin);
			ReplayManager.instance.AddReplayFunc(f);
		}
		if ((!Network.isClient) && (!ReplayManager.instance.isPlaying))
            StatsManager.instance.AddStatPlayer(nick, countryCode, team, i);
		// The first slot that carries this machine's Network.player becomes localPlayer. It falls
		// back to the stored country flag when none was given.
		if (localPlayer == null && player.networkPlayer == Network.player)
		{
			localPlayer = instance.players[i];
			localPlayerIndex = i;
			if (string.IsNullOrEmpty(countryCode))
				player.SetFlag(StaticVariables.countryCode);
			// The stored banner style is clamped to 0..20, so a saved 25 becomes 20.
			int style = Mathf.Clamp(PlayerPrefs.GetInt("playerNameBannerStyle", 0), 0, 20);
			player.nameBannerStyle = style;
			if (NetworkManager.instance != null)
				NetworkManager.instance.SetLocalNameBannerStyle(style);
		}
		return true;
	}

	/// <summary>
	/// Matches on networkPlayer alone, without checking exist, and removes only the first matching
	/// slot.
	/// </summary>
	public virtual int RemovePlayerFromList(NetworkPlayer np)
	{
		for (int i = 0; i < players.Length; i++)
			if (players[i].networkPlayer == np)
		{
			RemovePlayerFromListAt(i);
			return i;
		}
		return -1;
	}

	/// <summary>
	/// Frees the slot so AddPlayerToList can reuse it. It destroys the player's object, clears
	/// identity and flags, and drops every shop item.
	/// </summary>
	public virtual bool RemovePlayerFromListAt(int i)
	{
		if ((i < 0) || (i >= players.Length))
			return false;
		CPlayer player = players[i];
		if ((bool)player.@object)
			Destroy(player.@object);
		player.@object = null;
		// A default NetworkPlayer replaces the old one, so later lookups by the leaving player's
		// NetworkPlayer miss this slot.
		player.networkPlayer = new NetworkPlayer();
		player.exist = false;
		player.wasKicked = false;
		player.banned = false;
		player.flagTexture = null;
		player.SetTeam(Team.None);
		for (int j = 0; j < ShopManager.instance.items.Length; j++)
			instance.players[i].itemsAvailable[j] = false;
		// Uses replay code 2, with only the slot index.
		if (ReplayManager.instance.isRecording)
		{
			CReplayFunc f = new CReplayFunc(2);
			f.@params.Add(Convert.ToByte(i));
			ReplayManager.instance.AddReplayFunc(f);
		}
		if ((!Network.isClient) && (!ReplayManager.instance.isPlaying))
			StatsManager.instance.StatPlayerEnd(i);
		return true;
	}

	/// <summary>
	/// Unlike FindPlayer below, this counts only used slots.
	/// </summary>
	public virtual int FindPlayerIndex(NetworkPlayer np)
	{
		for (int i = 0; i < players.Length; i++)
			if (players[i].exist && (players[i].networkPlayer == np))
				return i;
		return -1;
	}

	/// <summary>
	/// Returns the first slot with this NetworkPlayer, even when exist is false.
	/// </summary>
	public virtual CPlayer FindPlayer(NetworkPlayer np)
	{
		for (int i = 0; i < players.Length; i++)
			if (players[i].networkPlayer == np)
				return players[i];
		return null;
	}

	/// <summary>
	/// Moves the matching player's object onto the given view ID in group 10 and enables it. It
	/// returns the slot even when the object has no NetworkView.
	/// </summary>
	public virtual int ChangeViewID(NetworkPlayer np, NetworkViewID id)
	{
		for (int i = 0; i < players.Length; i++)
		{
			CPlayer player = players[i];
			if ((player.exist) && ((bool)player.@object) && (player.networkPlayer == np))
			{
				NetworkView networkView = player.@object.GetComponent<NetworkView>();
				if ((bool)networkView)
				{
					networkView.viewID = id;
					networkView.enabled = true;
					networkView.group = 10;
					ServerOnlyScopeNewViewID(i);
				}
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Assigns the ID to the local player's second view, taken from HeroController.networkView2 or
	/// else from the NetworkView2 component. It returns true even if no NetworkView was found.
	/// </summary>
	public virtual bool ChangeViewID2(NetworkViewID id)
	{
		if ((localPlayer == null) || (!localPlayer.exist) || (!(bool)localPlayer.@object))
			return false;
		HeroController heroController = localPlayer.@object.GetComponent("HeroController") as HeroController;
		NetworkView networkView = heroController ? heroController.networkView2.GetComponent<NetworkView>() : ((localPlayer.@object.GetComponent("NetworkView2") as NetworkView2).GetComponent<NetworkView>());
		if ((bool)networkView)
		{
			networkView.viewID = id;
			networkView.enabled = true;
		}
		return true;
	}

	/// <summary>
	/// Runs only on the server, for slots above 0 that do not belong to the server's own player and
	/// have a spawned object.
	/// </summary>
	public virtual void SendChangeViewID2(int i)
	{
		if ((!Network.isServer) || (i <= 0) || (players[i].networkPlayer == Network.player) || (!(bool)players[i].@object))
			return;
		HeroController heroController = players[i].@object.GetComponent("HeroController") as HeroController;
		NetworkView networkView = heroController ? heroController.networkView2.GetComponent<NetworkView>() : players[i].@object.GetComponent<NetworkView>();
		if (!networkView)
			return;
		// A freshly allocated ID is scoped to that player and sent only to them in RPC "M".
		networkView.viewID = Network.AllocateViewID();
		networkView.SetScope(players[i].networkPlayer, true);
		networkView.enabled = true;
		NetworkManager.instance.GetComponent<NetworkView>().RPC("M", players[i].networkPlayer, networkView.viewID);
	}

	public virtual int ChangeNick(NetworkPlayer np, string nick, string cc)
	{
		for (int i = 0; i < players.Length; i++)
			if (players[i].exist && players[i].networkPlayer == np)
		{
			ChangeNickAt(i, nick, cc);
			return i;
		}
		return -1;
	}

	/// <summary>
	/// The first nick given to a slot with an empty nick counts as joining, and the server
	/// announces it in chat.
	/// </summary>
	public virtual bool ChangeNickAt(int i, string nick, string cc)
	{
		if ((i < 0) || (i >= players.Length) || (!players[i].exist))
			return false;
		if (players[i].nick == string.Empty && Network.isServer)
			AddCommandToChatAtServer(nick + "^0 " + GetTranslationEnglish(226, "dolaczyl do gry"));
		players[i].nick = nick;
		players[i].SetFlag(cc);
		// Uses replay code 4, with index, nick and country code.
		if (ReplayManager.instance.isRecording)
		{
			CReplayFunc f = new CReplayFunc(4);
			f.@params.Add(Convert.ToByte(i));
			f.@params.Add(nick);
			f.@params.Add(cc);
			ReplayManager.instance.AddReplayFunc(f);
		}
		return true;
	}

	/// <summary>
	/// When the team is unchanged, nothing is recorded or restarted, yet the method still returns
	/// true.
	/// </summary>
	public virtual bool ChangeTeamAt(int i, Team team)
	{
		if ((i < 0) || (i >= players.Length) || (!players[i].exist))
			return false;
		if (players[i].team != team)
		{
			players[i].SetTeam(team);
			if (ReplayManager.instance.isRecording)
			{
				CReplayFunc f = new CReplayFunc(3);
				f.@params.Add(Convert.ToByte(i));
				f.@params.Add(Convert.ToByte(team));
				ReplayManager.instance.AddReplayFunc(f);
			}
			// Ends the player's stats record and opens a new one only for Red or Blue, so
			// spectators are not tracked.
			if ((!Network.isClient) && (!ReplayManager.instance.isPlaying))
			{
                StatsManager.instance.StatPlayerEnd(i);
				if ((team == Team.Red) || (team == Team.Blue))
                    StatsManager.instance.AddStatPlayer(players[i].nick, players[i].countryCode, team, i);
			}
		}
		return true;
	}

	/// <summary>
	/// Sends every player to Spec and broadcasts RPC "O" with the value 2. RandomPlayer uses the
	/// same RPC with 0 for Red and 1 for Blue.
	/// </summary>
	public virtual void ResetPlayers()
	{
		for (int i = 0; i < players.Length; i++)
			if (players[i].exist)
			{
				ChangeTeamAt(i, Team.Spec);
				NetworkManager.instance.GetComponent<NetworkView>().RPC("O", RPCMode.Others, i, 2);
				SendChangeViewID2(i);
			}
	}

	/// <summary>
	/// Moves one random spectator to the smaller team and picks a side at random when the teams are
	/// tied. Example: 3 red and 2 blue sends the spectator to Blue (1).
	/// </summary>
	public virtual void RandomPlayer()
	{
		int numberOfRedPlayers = 0;
		int numberOfBluePlayers = 0;
		List<CPlayer> specPlayers = new List<CPlayer>();
		for (int i = 0; i < players.Length; i++)
			if (players[i].exist)
				if (players[i].team == Team.Red)
					numberOfRedPlayers++;
				else if (players[i].team == Team.Blue)
					numberOfBluePlayers++;
				else if (players[i].team == Team.Spec)
					specPlayers.Add(players[i]);
		if (specPlayers.Count == 0)
			return;
		int r = UnityEngine.Random.Range(0, specPlayers.Count);
		int specPlayerIndex = FindPlayerIndex(specPlayers[r].networkPlayer);
		// Random.Range(0, 2) over ints excludes the maximum, so it yields 0 or 1.
		int newTeam = (numberOfRedPlayers < numberOfBluePlayers) ? 0 : ((numberOfBluePlayers < numberOfRedPlayers) ? 1 : UnityEngine.Random.Range(0, 2));
		ChangeTeamAt(specPlayerIndex, newTeam == 0 ? Team.Red : Team.Blue);
		NetworkManager.instance.GetComponent<NetworkView>().RPC("O", RPCMode.Others, specPlayerIndex, newTeam);
		SendChangeViewID2(specPlayerIndex);
	}

	public virtual bool ChangeAdminRightsAt(int i, bool isAdmin)
	{
		if ((i < 0) || (i >= players.Length) || (!players[i].exist))
			return false;
		// The server keeps headadmin only while admin is granted, announces the change in chat,
		// and broadcasts RPC "Q" with index, admin and headadmin.
		if (Network.isServer)
		{
			players[i].isAdmin = isAdmin;
			// Read before any clearing, so a revoked headadmin still gets the headadmin wording.
			bool hadAdminRights = players[i].headadmin;
			if (!isAdmin)
				players[i].headadmin = false;
			// Picks one of four chat lines. Revoking a headadmin turns "is no longer an admin"
			// into "is no longer an headadmin" through Replace.
			string message = (isAdmin && players[i].headadmin) ? players[i].nick + "^4 " + GetTranslationEnglish(414, "is now an admin").Replace("admin", "headadmin") :
				((!isAdmin & hadAdminRights) ? players[i].nick + "^0 " + GetTranslationEnglish(415, "is no longer an admin").Replace("admin", "headadmin") :
					(isAdmin ? players[i].nick + "^4 " + GetTranslationEnglish(414, "is now an admin") :
						players[i].nick + "^0 " + GetTranslationEnglish(415, "is no longer an admin")));
			AddCommandToChatAtServer(message);
			NetworkManager.instance.GetComponent<NetworkView>().RPC("Q", RPCMode.Others, i, isAdmin, players[i].headadmin);
		}
		else if (Network.isClient)
			players[i].isAdmin = isAdmin;
		return true;
	}

	/// <summary>
	/// Only the server acts: it sends RPC "V" to the player, then closes the connection. Clients
	/// get true without any effect.
	/// </summary>
	public virtual bool KickAt(int i)
	{
		if ((i < 0) || (i >= players.Length) || (!players[i].exist))
			return false;
		if (Network.isServer)
		{
			NetworkManager.instance.GetComponent<NetworkView>().RPC("V", players[i].networkPlayer);
			Network.CloseConnection(players[i].networkPlayer, true);
			players[i].wasKicked = true;
		}
		return true;
	}

	public virtual bool BanAt(int i)
	{
		if ((i < 0) || (i >= players.Length) || (!players[i].exist))
			return false;
		if (Network.isServer)
		{
			// The IP address is added to banList before the RPC "W" and the disconnect.
			banList.Add(players[i].networkPlayer.ipAddress);
			NetworkManager.instance.GetComponent<NetworkView>().RPC("W", players[i].networkPlayer);
			Network.CloseConnection(players[i].networkPlayer, true);
			players[i].banned = true;
		}
		return true;
	}

	/// <summary>
	/// The prefab is rebuilt only when the index changes. Indices 8, 9 and 10 reuse prefabs 0, 1
	/// and 5 with changes.
	/// </summary>
	public virtual void ChangeStadium(int index)
	{
		if (index != currentStadiumIndex)
		{
			if ((bool)currentStadiumObject)
			{
				Destroy(currentStadiumObject);
				currentStadiumObject = null;
			}
			currentStadiumIndex = index;
			((MenuGame)menuObject.GetComponent("MenuGame")).pickedStadium = currentStadiumIndex;
			int stadiumPrefabArrayIndex = index;
			if (index == 8) stadiumPrefabArrayIndex = 0;
			else if (index == 9) stadiumPrefabArrayIndex = 1;
			else if (index == 10) stadiumPrefabArrayIndex = 5;
			currentStadiumObject = (GameObject)Instantiate(stadiumPrefabs[stadiumPrefabArrayIndex], Vector3.zero, Quaternion.identity);
			// Goals, columns and blocker are all taken from the new stadium's Stadium component,
			// so other code always sees the current stadium.
			goalRed = ((Stadium)currentStadiumObject.GetComponent("Stadium")).goalRed;
			goalBlue = ((Stadium)currentStadiumObject.GetComponent("Stadium")).goalBlue;
			columnRedLeft = ((Stadium)currentStadiumObject.GetComponent("Stadium")).columnRedLeft;
			columnRedRight = ((Stadium)currentStadiumObject.GetComponent("Stadium")).columnRedRight;
			columnBlueLeft = ((Stadium)currentStadiumObject.GetComponent("Stadium")).columnBlueLeft;
			columnBlueRight = ((Stadium)currentStadiumObject.GetComponent("Stadium")).columnBlueRight;
			goalMetalRed = ((Goal)goalRed.GetComponent("Goal")).goalMetalObject;
			goalMetalBlue = ((Goal)goalBlue.GetComponent("Goal")).goalMetalObject;
			blocker = ((Stadium)currentStadiumObject.GetComponent("Stadium")).blocker;
			if (blocker)
				blocker.SetActiveRecursively(false);
			AudioManager.instance.ambient.clip = ((Stadium)currentStadiumObject.GetComponent("Stadium")).ambient;
			AudioManager.instance.PlayAmbient();
			// Index 8 stretches the container 1.4× on X and pushes both goals outward. Trace:
			// goals at x = ±10 end at -14 and +14.
			if (index == 8) 
			{
				GameObject stadiumContainer = ((Stadium)currentStadiumObject.GetComponent("Stadium")).stadiumContainer;
				if (stadiumContainer != null)
					stadiumContainer.transform.localScale = new Vector3(1.4f, 1f, 1f);
				if (goalRed != null)
					goalRed.transform.position = new Vector3(-Mathf.Abs(goalRed.transform.position.x) * 1.4f, goalRed.transform.position.y, goalRed.transform.position.z);
				if (goalBlue != null)
					goalBlue.transform.position = new Vector3(Mathf.Abs(goalBlue.transform.position.x) * 1.4f, goalBlue.transform.position.y, goalBlue.transform.position.z);
				SetDarkAtmosphere(0.35f);
			}
			else if (index == 9) 
			{
				GameObject stadiumContainer = ((Stadium)currentStadiumObject.GetComponent("Stadium")).stadiumContainer;
				if (stadiumContainer != null)
					stadiumContainer.transform.localScale = new Vector3(1.5f, 1f, 1f);
				if (goalRed != null)
					goalRed.transform.position = new Vector3(-Mathf.Abs(goalRed.transform.position.x) * 1.5f, goalRed.transform.position.y, goalRed.transform.position.z);
				if (goalBlue != null)
					goalBlue.transform.position = new Vector3(Mathf.Abs(goalBlue.transform.position.x) * 1.5f, goalBlue.transform.position.y, goalBlue.transform.position.z);
				SetDarkAtmosphere(0.22f);
			}
			else if (index == 10)
			{
				SetGreyAtmosphere();
			}
		}
		// The container's rotation is reset on every call, even when the stadium did not change.
		if ((bool)currentStadiumObject) 
		{
			GameObject stadiumContainer = ((Stadium)currentStadiumObject.GetComponent("Stadium")).stadiumContainer;
			if ((bool)stadiumContainer)
				stadiumContainer.transform.rotation = Quaternion.identity;
		}
		ChangeColumnsColor(false);
		ChangeColumnsColor(true);
		// isRealFootball is recomputed on every call from the stadium name.
		if (currentStadiumIndex >= 0 && StaticVariables.stadiums[currentStadiumIndex] == "Real Football")
			isRealFootball = true;
		else
			isRealFootball = false;
	}

	/// <summary>
	/// The ball is rebuilt when the index changes or none exists. The new ball keeps the old ball's
	/// position and velocities but starts at identity rotation.
	/// </summary>
	public virtual void ChangeBall(int index)
	{
		if ((index != currentBallIndex) || (ballObject == null))
		{
			Vector3 spawnPosition = Vector3.zero;
			Quaternion spawnRotation = Quaternion.identity;
			Vector3 velocity = Vector3.zero, angularVelocity = Vector3.zero;
			if ((bool)ballObject)
			{
				spawnPosition = ballObject.transform.position;
				Rigidbody rigidbody = ballObject.GetComponent<Rigidbody>();
				if (rigidbody != null)
				{			
					velocity = rigidbody.velocity;
					angularVelocity = rigidbody.angularVelocity;
				}
				Destroy(ballObject);
				ballObject = null;
			}
			currentBallIndex = index;
			if (menuObject != null)
			{
				MenuGame menuGame = (MenuGame)menuObject.GetComponent("MenuGame");
				if (menuGame != null)
					menuGame.pickedBall = currentBallIndex;
			}
			// Indices 42..84 are built by DodawanePilkiHeadGoal. Other indices use a prefab
			// clamped to the array. Example: index 100 with 40 prefabs uses prefab 39.
			if (currentBallIndex >= 42 && currentBallIndex <= 84)
				ballObject = DodawanePilkiHeadGoal(currentBallIndex, spawnPosition);
			else if (ballPrefabs != null && ballPrefabs.Length > 0)
			{
				int arrayIndex = Mathf.Clamp(index, 0, ballPrefabs.Length - 1);
				ballObject = (GameObject)Instantiate(ballPrefabs[arrayIndex], spawnPosition, spawnRotation);
			}
			if (ballObject != null)
			{
				Rigidbody rigidbody = ballObject.GetComponent<Rigidbody>();
				if (rigidbody != null)
				{
					rigidbody.velocity = velocity;
					rigidbody.angularVelocity = angularVelocity;
				}
			}			
		}
		// The height is set on every call. Pucks use hockeyPuckHeight and every other ball uses
		// ballHeight.
		float ballHeightValue = StaticVariables.ballHeight;
		bool isHockeyPuck = (currentBallIndex >= 0 && StaticVariables.balls != null && currentBallIndex < StaticVariables.balls.Length &&
			(StaticVariables.balls[currentBallIndex] == "Puck" || StaticVariables.balls[currentBallIndex] == "Fire Puck"));
		if (isHockeyPuck)
			ballHeightValue = StaticVariables.hockeyPuckHeight;
		if (ballObject != null)
		{
			ballObject.transform.position = new Vector3(ballObject.transform.position.x, ballHeightValue, ballObject.transform.position.z);
			// A puck loses its ConstantForce and has Y position and X/Z rotation frozen. It stays
			// at one height and turns only about Y.
			if (isHockeyPuck)
			{
				ConstantForce constantForce = ballObject.GetComponent<ConstantForce>();
				if (constantForce != null)
					Destroy(constantForce);
				Rigidbody partRigidbody = ballObject.GetComponent<Rigidbody>();
				if (partRigidbody != null)
				{
					partRigidbody.constraints |= RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
					partRigidbody.centerOfMass = Vector3.zero;
				}
			}
			// Stadium 9 swaps each renderer's shader for Sprites/Default and keeps its main
			// texture. It also sets up one point light on the ball root, which is reconfigured
			// once per renderer.
			if (currentStadiumIndex == 9) 
			{
				Shader simpleShader = Shader.Find("Sprites/Default");
				foreach (Renderer renderer in ballObject.GetComponentsInChildren<Renderer>()) {
					if (renderer != null && renderer.material != null) {
						Texture tempMainTexture = renderer.material.mainTexture;
						if (simpleShader != null)
							renderer.material.shader = simpleShader;
						if (tempMainTexture != null)
							renderer.material.mainTexture = tempMainTexture;

						Light light = ballObject.GetComponent<Light>();
						if (light == null)
							light = ballObject.gameObject.AddComponent<Light>();
						light.enabled = true;
						light.type = LightType.Point;
						light.range = 6.5f;
						light.intensity = 5f;
						light.color = new Color(0.2f, 0.8f, 1f);
					}
				}
			}
		}
	}

	/// <summary>
	/// Like ChangeNick, this updates only used slots and returns the slot index, or -1.
	/// </summary>
	public virtual int ChangeTeamShirtsCode(NetworkPlayer np, string code)
	{
		for (int i = 0; i < players.Length; i++)
			if (players[i].exist && players[i].networkPlayer == np)
			{
				ChangeTeamShirtsCodeAt(i, code);
				return i;
			}
		return -1;
	}

	public virtual bool ChangeTeamShirtsCodeAt(int i, string code)
	{
		if (players == null || i < 0 || i >= players.Length || players[i] == null || !players[i].exist)
			return false;
		// A null code is treated as empty, and whitespace is trimmed before storing.
		players[i].teamShirtsCode = (code ?? "").Trim();
		Debug.Log("TEAM SHIRTS CODE: " + players[i].teamShirtsCode + "; index: " + i);
		// Passing 0 makes DetectTeamShirtsChange load shirts for any team whose agreed code
		// changed.
		DetectTeamShirtsChange(0);
		return true;
	}

	/// <summary>
	/// Compares each team's agreed code with the stored one. A detectOnlyForTeam of 1 or 2 only
	/// reports whether either team differs and loads nothing. Any other value starts a load
	/// coroutine for each team that differs and returns true.
	/// </summary>
	public virtual bool DetectTeamShirtsChange(int detectOnlyForTeam)
	{
		string nextRedShirtCode = GetTeamConsensusShirtCode(Team.Red);
		string nextBlueShirtCode = GetTeamConsensusShirtCode(Team.Blue);
		bool redShirtCodeChanged = !string.Equals(nextRedShirtCode, teamRedShirtCode ?? "", StringComparison.Ordinal);
		bool blueShirtCodeChanged = !string.Equals(nextBlueShirtCode, teamBlueShirtCode ?? "", StringComparison.Ordinal);
		bool changedAny = redShirtCodeChanged || blueShirtCodeChanged;
		if (detectOnlyForTeam == 1 || detectOnlyForTeam == 2)
			return changedAny;
		if (redShirtCodeChanged)
			StartCoroutine(LoadTeamShirtsFromWebAndSetThem(true, nextRedShirtCode, 0));
		if (blueShirtCodeChanged)
			StartCoroutine(LoadTeamShirtsFromWebAndSetThem(false, nextBlueShirtCode, 0));
		return true;
	}

	public virtual void ChangeHeroShirt(GameObject hm, bool red)
	{
		if (!hm)
			return;
		// The default materials are cached before any team shirt is applied. The red flag chooses
		// the red shirt set, otherwise the blue one is used.
		CacheDefaultHeroShirtMaterials(hm);
		if (red)
			SetHeroShirt(hm, teamRedShirtFirstSet, teamRedShirtTexture1, teamRedShirtTexture2,
				teamRedShirtColor1, teamRedShirtColor2, teamRedShirtColorsDone, true);
		else
			SetHeroShirt(hm, teamBlueShirtFirstSet, teamBlueShirtTexture1, teamBlueShirtTexture2,
				teamBlueShirtColor1, teamBlueShirtColor2, teamBlueShirtColorsDone, false);
	}
}
