/*
 * Runs the per-match glue for the host, the clients and replay playback. Score, time, pause and
 * floor-counter changes are sent from the server to the other peers over NetworkManager's
 * NetworkView RPCs, and while ReplayManager is recording they are also logged as replay functions
 * so playback can re-apply them. Chat text goes through ParseChatService, which either handles a
 * slash command locally or routes the message to the server (or straight into the local chat when
 * offline). AddToChat intercepts reserved sender names that carry control values. The rest is
 * IMGUI drawing for the chat, the help window and the replay bar, plus options saved to
 * PlayerPrefs, kick-range checks and the timed state machine of real-stadium play.
 */
using UnityEngine;

public partial class GameManager : MonoBehaviour
{
	public virtual void ChangeColumnsColor(bool red)
	{
// Stadium index 9 skips the shirt colours entirely and darkens the goals instead.
if (currentStadiumIndex == 9)
		{
			MakeGoalsDark();
			return;
		}
CShirtColorSet teamLeftSet;
CShirtColorSet teamRightSet;
CShirtColorSet teamLeftSwitchSet;
		// Both columns on one side get the same set: its low colour goes to _Color and its high
		// colour to _SpecColor. The team's ...ShirtFirstSet flag picks which of its two shirt
		// colours is used.
		if (red)
		{
			teamLeftSet = ColorToCShirtColorSet(teamRedShirtColor1);
			teamRightSet = ColorToCShirtColorSet(teamRedShirtColor2);
			// The red colour sets are converted before this check, but if either red column is
			// missing nothing is painted.
			if (columnRedLeft == null || columnRedRight == null)
			{
				return;
			}
			if (teamRedShirtFirstSet)
			{
				teamLeftSwitchSet = teamLeftSet;
			}
			else
			{
				teamLeftSwitchSet = teamRightSet;
			}
			columnRedLeft.GetComponent<Renderer>().materials[0].SetColor("_Color", teamLeftSwitchSet.lowColor);
			columnRedLeft.GetComponent<Renderer>().materials[0].SetColor("_SpecColor", teamLeftSwitchSet.highColor);
			columnRedRight.GetComponent<Renderer>().materials[0].SetColor("_Color", teamLeftSwitchSet.lowColor);
			columnRedRight.GetComponent<Renderer>().materials[0].SetColor("_SpecColor", teamLeftSwitchSet.highColor);
		}
		else
		{
			CShirtColorSet teamLeftSet_ = ColorToCShirtColorSet(teamBlueShirtColor1);
			CShirtColorSet teamRightSet_ = ColorToCShirtColorSet(teamBlueShirtColor2);
			// The blue side uses the same rules as the red one, but only paints when both blue
			// columns exist.
			if (columnBlueLeft != null && columnBlueRight != null)
			{
				CShirtColorSet teamLeftSwitchSet_;
				if (teamBlueShirtFirstSet)
				{
					teamLeftSwitchSet_ = teamLeftSet_;
				}
				else
				{
					teamLeftSwitchSet_ = teamRightSet_;
				}
				columnBlueLeft.GetComponent<Renderer>().materials[0].SetColor("_Color", teamLeftSwitchSet_.lowColor);
				columnBlueLeft.GetComponent<Renderer>().materials[0].SetColor("_SpecColor", teamLeftSwitchSet_.highColor);
				columnBlueRight.GetComponent<Renderer>().materials[0].SetColor("_Color", teamLeftSwitchSet_.lowColor);
				columnBlueRight.GetComponent<Renderer>().materials[0].SetColor("_SpecColor", teamLeftSwitchSet_.highColor);
			}
		}
	}
	public virtual void  SyncScores()
	{
		// Passes a default NetworkPlayer with one = false, so the player argument is ignored and
		// the scores go to every other peer.
		SyncScores(new NetworkPlayer(), false);
	}
	public virtual void  SyncScores(NetworkPlayer player, bool one)
	{
		if (Network.isServer)
		{
// The order of these seven values is the argument order of the "S" RPC, so receivers depend on it.
object[] scores = {scoreRed, scoreBlue, isAfterGoal, isAtCenter, isAfterGame, isOvertime, lastGoalRed};
			if (one)
			{
				NetworkManager.instance.GetComponent<NetworkView>().RPC("S", player, scores);
			}
			else
			{
				NetworkManager.instance.GetComponent<NetworkView>().RPC("S", RPCMode.Others, scores);
			}
		}
		// Recording happens on every peer, not only the server, so a client's replay also captures
		// the scores it receives.
		if (ReplayManager.instance.isRecording) RecordScoreState();
	}
	public virtual void  SyncTime()
	{
		// A default NetworkPlayer with one = false broadcasts to all others, as in SyncScores.
		SyncTime(new NetworkPlayer(), false);
	}
	public virtual void  SyncTime(NetworkPlayer player, bool one)
	{
		if (Network.isServer)
		{
object[] times = {time};
			if (one)
			{
				NetworkManager.instance.GetComponent<NetworkView>().RPC("T", player, times);
			}
			else
			{
				NetworkManager.instance.GetComponent<NetworkView>().RPC("T", RPCMode.Others, times);
			}
		}
		// Logs the current time as a SetTime replay function so playback restores the clock at
		// this point.
		if (ReplayManager.instance.isRecording) 
		{
CReplayFunc replayFunc = new CReplayFunc((byte) ReplayFuncID.SyncTime);
replayFunc.@params.Add(time);
			ReplayManager.instance.AddReplayFunc(replayFunc);
		}
	}
	public virtual void  AddToChat(string m, string n, bool t, bool c, bool s)
{
	// Reserved sender names carry an integer in m and never reach the visible chat. If m does not
	// parse, the message is dropped silently. For example, n "__BALL_COUNT__" with m "3" calls
	// SetBallCountClient(3).
	if (n == "__BALL_COUNT__") { int cnt; if (int.TryParse(m, out cnt)) SetBallCountClient(cnt); return; }
	if (n == "__BALL_COUNT_SET__") { int cnt2; if (int.TryParse(m, out cnt2)) ApplyBallCountLocally(cnt2); return; }
	if (n == "__GAME_MODE__") { int gm; if (int.TryParse(m, out gm)) ApplyGameModeLocally(gm); return; }
	((MenuGame)menuObject.GetComponent("MenuGame")).AddToChat(m, n, t, c, s);
}
	public virtual void  SetPause(bool p, float ct)
	{
		// Outside active play, or after the game has ended, the call is ignored entirely: no state
		// change, no broadcast and no replay entry.
		if (gameStatus == GameStatus.Play && !isAfterGame)
		{
			isPaused = p;
			pauseCountdownTimer = ct;
			if (Network.isServer)
			{
				// Sends "Z" with the same flag and countdown so clients mirror the pause and its
				// timer.
				NetworkManager.instance.GetComponent<NetworkView>().RPC("Z", RPCMode.Others, new object[] {p, ct});
			}
			if (ReplayManager.instance.isRecording)
			{
CReplayFunc replayFunc = new CReplayFunc((byte) ReplayFuncID.SetPause);
replayFunc.@params.Add(p);
replayFunc.@params.Add(ct);
				ReplayManager.instance.AddReplayFunc(replayFunc);
			}
		}
	}
	public virtual void  SetMenu(bool open, MenuGameState st)
	{
		// The menu state is set before the object is activated, so MenuGame already sees the new
		// state when it turns on.
		isMenuOpened = open;
		((MenuGame)menuObject.GetComponent("MenuGame")).menuState = st;
		menuObject.SetActiveRecursively(open);
	}
	public virtual float ClampAngle(float a, float mn, float mx)
	{
		// Wraps only once before clamping. For example, -370 becomes -10 and is then clamped to
		// [mn, mx], while -800 only reaches -440 and then clamps to mn.
		if (a < -360) a += 360;
		if (a > 360) a -= 360;
		return Mathf.Clamp(a, mn, mx);
	}
	/// <summary>
	/// Server only: hides the networked object of player i from every other existing player j. Slot
	/// 0 is never involved on either side, and a player is never hidden from itself.
	/// </summary>
	public virtual void  ServerOnlyScopeNewViewID(int i)
	{
		if (! Network.isServer)
			return;
		for (int j = 0; j < players.Length; j++)
		{
			if (players[i].exist && players[i].@object != null && players[i].@object.GetComponent<NetworkView>() != null && players[j].exist && i != j && i != 0 && j != 0)
			{
				players[i].@object.GetComponent<NetworkView>().SetScope(instance.players[j].networkPlayer, false);
			}
		}
	}
	/// <summary>
	/// The reverse of ServerOnlyScopeNewViewID: hides every other player's networked object from
	/// the newly connected player i, again leaving slot 0 and i itself out.
	/// </summary>
	public virtual void  ServerOnlyScopeNewConnection(int i)
	{
		if (!Network.isServer)
			return;
		for (int j = 0; j < players.Length; j++)
		{
			if (players[j].exist && players[j].@object != null && players[j].@object.GetComponent<NetworkView>() != null && players[i].exist && i != j && i != 0 && j != 0)
			{
				players[j].@object.GetComponent<NetworkView>().SetScope(players[i].networkPlayer, false);
			}
		}
	}
	/// <summary>
	/// Each value falls back to the given default when no preference has been stored yet.
	/// </summary>
	public virtual void  LoadOptions()
	{
		instance.mouseSpeed = PlayerPrefs.GetFloat("mouseSpeed", StaticVariables.defaultMouseSpeed);
		invertMouseY = PlayerPrefs.GetInt("invertMouseY", 0) == 1;
		AudioManager.instance.SetSoundState(PlayerPrefs.GetInt("soundEnabled", 1) == 1);
		AudioManager.instance.SetAmbientState(PlayerPrefs.GetInt("ambientEnabled", 1) == 1);
		playerNamesEnabled = PlayerPrefs.GetInt("playerNamesEnabled_", 1) == 1;
		is30FPSOn = PlayerPrefs.GetInt("is30FPSOn", 0) == 1;
		aaLevel = PlayerPrefs.GetInt("aaLevel", 4);
		curveMode = (CurveMode) PlayerPrefs.GetInt("curveMode", (int) CurveMode.QE);
		instance.teamShirtsCode = PlayerPrefs.GetString("teamShirtsCode", string.Empty);
		// The raw stored index, including -1 when nothing was saved, is kept on TranslationManager
		// before the fallback below is applied.
		TranslationManager.instance.languageIndexLoadedFromPrefab = PlayerPrefs.GetInt("languageIndex3", -1);
		SetLanguageIndex(TranslationManager.instance.languageIndexLoadedFromPrefab);
		// -1 means no language has been chosen, so the first language, index 0, is used.
		if (GetLanguageIndex() == -1)
		{
			SetLanguageIndex(0);
		}
		miniMapEnabled = PlayerPrefs.GetInt("miniMapEnabled", 0) == 1;
		screenShakeEnabled = PlayerPrefs.GetInt("screenShakeEnabled", 1) == 1;
	}
	/// <summary>
	/// Writes every option back under the same keys LoadOptions reads. The shirts code is then also
	/// pushed to the match.
	/// </summary>
	public virtual void  SaveOptions()
	{
		PlayerPrefs.SetFloat("mouseSpeed", instance.mouseSpeed);
		PlayerPrefs.SetInt("invertMouseY", (instance.invertMouseY) ? 1 : 0);
		PlayerPrefs.SetInt("soundEnabled", (AudioManager.soundEnabled) ? 1 : 0);
		PlayerPrefs.SetInt("ambientEnabled", (AudioManager.ambientEnabled) ? 1 : 0);
		PlayerPrefs.SetInt("playerNamesEnabled_", (instance.playerNamesEnabled) ? 1 : 0);
		PlayerPrefs.SetInt("is30FPSOn", (is30FPSOn) ? 1 : 0);
		PlayerPrefs.SetInt("aaLevel", aaLevel);
		PlayerPrefs.SetInt("curveMode", (int) curveMode);
		PlayerPrefs.SetString("teamShirtsCode", teamShirtsCode);
		PlayerPrefs.SetInt("languageIndex3", GameSystem.TranslationSystem.inst.languageIndex);
		PlayerPrefs.SetInt("giantMode", (giantMode) ? 1 : 0);
		PlayerPrefs.SetInt("turboMode", (turboMode) ? 1 : 0);
		PlayerPrefs.SetInt("miniMapEnabled", (miniMapEnabled) ? 1 : 0);
		PlayerPrefs.SetInt("screenShakeEnabled", (screenShakeEnabled) ? 1 : 0);
		// A client sends the ciphered shirts code to the server via the "Y" RPC. The server
		// applies it directly to slot 0. Offline, only the preference is saved.
		if (Network.isClient)
		{
			NetworkManager.instance.GetComponent<NetworkView>().RPC("Y", RPCMode.Server, new object[]{StaticVariables.CipherCode(teamShirtsCode)});
			return;
		}
		if (Network.isServer) ChangeTeamShirtsCodeAt(0, StaticVariables.CipherCode(teamShirtsCode));
	}
	public virtual void  GameChatInput(Rect r)
	{
		GUI.Box(r, string.Empty);
		GUILayout.BeginArea(new Rect(r.x + 4, r.y, r.width - 8, r.height));
		// Submission is handled before the clearing check below. Reversing the order would wipe
		// the text before it is sent.
		if (Event.current.type == EventType.KeyDown)
		{
			if ((int) Event.current.keyCode == 271 || Event.current.keyCode == KeyCode.Return)
			{
				// Only submits when the text field named "message" has focus and is non-empty, so
				// Enter pressed elsewhere does not send.
				if (GUI.GetNameOfFocusedControl() == "message" && gameChatInput != string.Empty)
				{
					ParseChatService(gameChatInput);
					gameChatInput = string.Empty;
					isGameChatOpened = false;
				}
			}
		}
		// Enter, Escape or Tab all close the chat and drop the text, and so does holding Return.
		// After a submit this just confirms the reset.
		if (Input.GetKey(KeyCode.Return) || Input.GetKey(KeyCode.KeypadEnter) || (Event.current.type == EventType.KeyDown && ((int) Event.current.keyCode == 271 || Event.current.keyCode == KeyCode.Return || Event.current.keyCode == KeyCode.Escape || Event.current.keyCode == KeyCode.Tab)))
		{
			gameChatInput = string.Empty;
			isGameChatOpened = false;
		}
		GUI.SetNextControlName("message");
		// The text is capped at StaticVariables.chatLengthMax characters.
		gameChatInput = GUILayout.TextField(gameChatInput, StaticVariables.chatLengthMax, "GameChatInput");
		GUILayout.EndArea();
		// The focus request stays pending until a Repaint event has run, so it survives the Layout
		// pass that comes first.
		if (setMessageFieldFocus)
		{
			GUI.FocusControl("message");
			if (Event.current.type.Equals(EventType.Repaint))
			{
				setMessageFieldFocus = false;
			}
			// When the field was pre-filled with the team prefix, the caret and selection are
			// moved to the end. Typing then appends to "/t " rather than replacing it.
			if (gameChatInput == "/t ")
			{
				TextEditor editor = (TextEditor) GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl);
				editor.cursorIndex = editor.content.text.Length;
				editor.selectIndex = editor.content.text.Length;
			}
		}
	}
	/// <summary>
	/// Writes s into the first empty slot. If every slot is full, the final slot is reached while
	/// occupied, ShiftChatLines makes room, and the new line takes the last slot. Its visibility
	/// timer starts at zero.
	/// </summary>
	public virtual void  AddGameChatLine(string s)
{
	for (int i = 0; i < gameChatLines.Length; i++)
	{
		if (gameChatLines[i].str == string.Empty || i == gameChatLines.Length - 1)
		{
			if (gameChatLines[i].str != string.Empty && i == gameChatLines.Length - 1)
			{
				ShiftChatLines();
			}
			gameChatLines[i].str = s;
			gameChatLines[i].timer = 0;
			break;
		}
	}
}
	/// <summary>
	/// Each non-empty line ages by the frame delta. A line past gameChatVisibleTime is cleared,
	/// every later line moves up one slot with its timer, and the last slot is emptied, so lines
	/// stay packed from index 0.
	/// </summary>
	public virtual void  GameChatOutputService()
{
	for (int i = 0; i < gameChatLines.Length; i++)
	{
		if (gameChatLines[i].str != string.Empty) gameChatLines[i].timer += instance.delta;
		if (gameChatLines[i].timer >= StaticVariables.gameChatVisibleTime)
		{
			gameChatLines[i].str = string.Empty;
			gameChatLines[i].timer = 0;
			for (int j = i; j < gameChatLines.Length - 1; j++)
			{
				gameChatLines[j].str = gameChatLines[j + 1].str;
				gameChatLines[j].timer = gameChatLines[j + 1].timer;
				if (j == gameChatLines.Length - 2)
				{
					gameChatLines[j + 1].str = string.Empty;
					gameChatLines[j + 1].timer = 0;
				}
			}
		}
	}
}
	public virtual void  GameChatOutputGUI(Rect r)
{
	// Chat output is hidden while the menu is open or the stats screen is shown.
	if (isMenuOpened || StatsManager.instance.showStats != 0) return;
	// The black style is drawn first and the white style second, so the white text sits on top of
	// the black.
	DrawChatLines(r, "GameChatOutputBlack", true, 5, 1);
	DrawChatLines(r, "GameChatOutputWhite", false, 4, 0);
}
	public virtual void  AddCommandToChatAtServer(string m)
	{
		// Shown locally with the s flag set, and the server relays the same text as an "R" RPC
		// with an empty name to every other peer.
		AddToChat(m, string.Empty, false, false, true);
		if (Network.isServer)
		{
			NetworkManager.instance.GetComponent<NetworkView>().RPC("R", RPCMode.Others, new object[]{m, string.Empty, false});
		}
	}
	/// <summary>
	/// clear decides whether the text is sent as a chat message. It stays true for ordinary text
	/// and for "/team" and "/t" messages, and every other slash command, known or unknown, sets it
	/// to false.
	/// </summary>
	public virtual void  ParseChatService(string chat)
{
	bool clear = true;
	bool teamChat = false;
	if (chat.Length > 0 && chat[0] == '/')
	{
		// Commands are matched on a lowercased copy, while a team message is cut from the original
		// chat so its letter case is kept.
		string chatl = chat.ToLower();
		if (chatl == "/help")
		{
			AddToChat("-- HELP --", string.Empty, false, false, false);
			AddToChat("/clear /c - clear the chat", string.Empty, false, false, false);
			AddToChat("/team /t - send the message to the players from your team", string.Empty, false, false, false);
			AddToChat("/unbanall - removes all bans from the room", string.Empty, false, false, false);
			clear = false;
		}
		else if (chatl == "/clear" || chatl == "/c")
		{
			ClearChat();
			clear = false;
		}
		else if (chatl.StartsWith("/sensitivity") || chatl.StartsWith("/sens"))
		{
			string value = chatl.StartsWith("/sensitivity") ? chatl.Substring(12) : chatl.Substring(5);
			bool inputsuccess = false;
			float nm = 0;
			try
			{
				nm = float.Parse(value);
			}
			catch
			{
				// inputsuccess is set only when parsing fails. So a bare "/sens", or text that is
				// not a number, reports the current sensitivity instead of changing it.
				inputsuccess = true;
			}
			if (inputsuccess)
			{
				AddToChat("Current sensitivity: " + instance.mouseSpeed, string.Empty, false, false, false);
			}
			else
			{
				// Values outside the configured minimum and maximum are rejected with a message.
				// An accepted value is saved right away through SaveOptions.
				if (nm >= StaticVariables.minSensitivity && nm <= StaticVariables.maxSensitivity)
				{
					mouseSpeed = nm;
					SaveOptions();
					AddToChat("New sensitivity: " + instance.mouseSpeed, string.Empty, false, false, false);
				}
				else
				{
					AddToChat("You can use sensitivity between " + StaticVariables.minSensitivity + " and " + StaticVariables.maxSensitivity, string.Empty, false, false, false);
				}
			}
			clear = false;
		}
		else if (chatl.StartsWith("/team ") || chatl.StartsWith("/t "))
		{
			// "/t hi" leaves "hi" as the message and marks it team-only. A bare "/t " leaves an
			// empty message, which is not sent.
			string rest = chatl.StartsWith("/team ") ? chat.Substring(6) : chat.Substring(3);
			if (rest == string.Empty) clear = false;
			teamChat = true;
			chat = rest;
		}
		else if (chatl == "/unbanall")
		{
			// Only the server holds a ban list, so on a client the command just prints a notice.
			if (Network.isServer)
			{
				banList.Clear();
				AddToChat("Done! Ban list is empty now!", string.Empty, false, false, false);
			}
			else
			{
				AddToChat("It works only on the server!", string.Empty, false, false, false);
			}
			clear = false;
		}
		else
		{
			clear = false;
		}
	}
	// During replay playback nothing typed is ever sent.
	if (ReplayManager.instance.isPlaying) clear = false;
	if (clear)
	{
		if (Network.isClient)
		{
			// A client asks the server to post the message and passes its own NetworkPlayer so the
			// server knows the sender. The server calls the same handler directly.
			NetworkManager.instance.GetComponent<NetworkView>().RPC("AddToChatAtServer", RPCMode.Server, new object[]{chat, teamChat, Network.player});
		}
		else if (Network.isServer)
		{
			NetworkManager.instance.AddToChatAtServer(chat, teamChat, Network.player, default(NetworkMessageInfo));
		}
		// Offline there is no server to route through, so the message is shown locally under the
		// local player's nick, or an empty nick if there is none.
		if (!Network.isClient && !Network.isServer)
		{
			string nick = instance.localPlayer != null ? instance.localPlayer.nick : string.Empty;
			AddToChat(chat, nick, teamChat, true, true);
		}
	}
}
	public virtual void  ClearChat()
	{
	((MenuGame)menuObject.GetComponent("MenuGame")).ClearChat();
	}
	/// <summary>
	/// Returns true when the nearest ball, the main one or any extra ball, is within the kick
	/// distance plus 0.5. That reach is 1.02 normally and 1.17 on the two volleyball stadiums.
	/// </summary>
	public virtual bool  CanKick(Vector3 heroModelPosition, HeroController heroController)
	{
		float kickDistance = 0.52f;
		if (StaticVariables.stadiums[instance.currentStadiumIndex] == "Volleyball" || StaticVariables.stadiums[instance.currentStadiumIndex] == "Volleyball Small")
		{
			kickDistance = 0.67f;
		}
		// With no main ball the start distance is float.MaxValue, so only an extra ball can allow
		// a kick.
		float d = ballObject != null ? Vector3.Distance(ballObject.transform.position, heroModelPosition) : float.MaxValue;
		if (extraBalls != null)
		{
			for (int i = 0; i < extraBalls.Count; i++)
			{
				if (extraBalls[i] != null)
				{
					float dd = Vector3.Distance(extraBalls[i].transform.position, heroModelPosition);
					if (dd < d) d = dd;
				}
			}
		}
		return d < kickDistance + 0.5f;
	}
	public virtual void  SetGoalTransparent(bool redGoal, bool transparent)
	{
		// During the after-goal or after-game phase, a new random blink colour is chosen each time
		// 0.2 s of delta has built up across calls.
		if (isAfterGoal || isAfterGame)
		{
			blinkingGoalTimer += instance.delta;
			if (blinkingGoalTimer > 0.2f)
			{
				blinkingGoalTimer = 0;
				blinkingColor = new Color(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f));
			}
		}
		GameObject goalMetal_ = redGoal ? goalMetalRed : goalMetalBlue;
		if (goalMetal_ == null) return;
		if (currentStadiumIndex >= 0)
		{
			// Chooses one of four goal materials, from the transparent flag and the mini-goal
			// flag. Both properties and shader are copied so the renderer really switches look.
			Material goalMaterial = transparent ? isGoalMini ? instance.goalMiniMetalTransparentMaterial : instance.goalMetalTransparentMaterial : isGoalMini ? instance.goalMiniMetalMaterial : instance.goalMetalMaterial;
			goalMetal_.GetComponent<Renderer>().materials[0].CopyPropertiesFromMaterial(goalMaterial);
			goalMetal_.GetComponent<Renderer>().materials[0].shader = goalMaterial.shader;
		}
		if (instance.currentStadiumIndex >= 0)
		{
			string currentStadium = StaticVariables.stadiums[instance.currentStadiumIndex];
			// On the snow stadiums the goal metal is tinted red, or the blinking colour after a
			// goal or at game end.
			if (currentStadium == "Snow Small" || currentStadium == "Snow Classic" || currentStadium == "Snow Big" || currentStadium == "Snow Huge" || currentStadium == "Snow Tennis" || currentStadium == "Snow C Tennis")
			{
				Color metalColor;
				if (isAfterGoal || isAfterGame)
				{
					metalColor = blinkingColor;
				}
				else
				{
					metalColor = Color.red;
				}
				goalMetal_.GetComponent<Renderer>().materials[0].SetColor("_Color", metalColor);
				goalMetal_.GetComponent<Renderer>().materials[0].SetColor("_SpecColor", metalColor);
			}
		}
	}
	public virtual void  HideSaveReplayConfirmation()
	{
		((MenuGame)menuObject.GetComponent("MenuGame")).saveReplayConfirmation = false;
	}
	public virtual void  ReplayBarButtons()
{
	// Keyboard shortcuts during playback: 1 to 5 set the speeds 0.25, 0.5, 1, 2 and 5, and P
	// toggles pause. If playback has ended, P restarts it from frame 0 unpaused.
	if (ReplayManager.instance.isPlaying)
	{
		if (Event.current.type.Equals(EventType.KeyUp))
		{
			if (Input.GetKeyUp(KeyCode.Alpha1)) ReplayManager.instance.playingSpeed = 0.25f;
			if (Input.GetKeyUp(KeyCode.Alpha2)) ReplayManager.instance.playingSpeed = 0.5f;
			if (Input.GetKeyUp(KeyCode.Alpha3)) ReplayManager.instance.playingSpeed = 1;
			if (Input.GetKeyUp(KeyCode.Alpha4)) ReplayManager.instance.playingSpeed = 2;
			if (Input.GetKeyUp(KeyCode.Alpha5)) ReplayManager.instance.playingSpeed = 5;
			if (Input.GetKeyUp(KeyCode.P))
			{
				if (ReplayManager.instance.isPlayEnded)
				{
					ReplayManager.instance.isPlayEnded = false;
					ReplayManager.instance.isPaused = false;
					ReplayManager.instance.GoToFrame(0);
				}
				else
				{
					ReplayManager.instance.SetPause(!ReplayManager.instance.isPaused);
				}
			}
		}
	}
	// The bar and its controls are drawn only while the menu is open during playback.
	if (!isMenuOpened || !ReplayManager.instance.isPlaying) return;
	// The played fraction of the replay. Frame 750 of 3000 gives 0.25.
	float currentPosition = ReplayManager.instance.currentFrame / (1.0f * ReplayManager.instance.framesCount);
	Rect replayBarBlackRect = new Rect(Screen.width * 0.5f + 30 - replayBarBlack.width * 0.5f, Screen.height - replayBarBlack.height - 7, replayBarBlack.width, replayBarBlack.height);
	if (Event.current.type.Equals(EventType.Repaint))
	{
		Graphics.DrawTexture(replayBarBlackRect, replayBarBlack);
		Graphics.DrawTexture(new Rect(Screen.width * 0.5f + 30 - kickBarFrameTexture.width * 0.5f, Screen.height - kickBarFrameTexture.height - 2, kickBarFrameTexture.width, kickBarFrameTexture.height), kickBarFrameTexture);
		// The fill texture is drawn at currentPosition of its width, with matching texture
		// coordinates, so it is cropped rather than squashed.
		Graphics.DrawTexture(new Rect(Screen.width * 0.5f + 30 - replayBar.width * 0.5f, Screen.height - replayBar.height - 7, replayBar.width * currentPosition, replayBar.height), replayBar, new Rect(0, 0, currentPosition, 1), 0, 0, 0, 0);
	}
	// Frames are converted to seconds through recordRate. With 1500 frames at a rate of 25 that is
	// 60 s, shown as 01:00.
	float currentTimeSecs = ((float) ReplayManager.instance.currentFrame) / (1.0f * ReplayManager.instance.recordRate);
	float totalTimeSecs = ((float) ReplayManager.instance.framesCount) / (1.0f * ReplayManager.instance.recordRate);
	int currentMinutes = (int) (currentTimeSecs / 60);
    int currentSeconds = (int) (currentTimeSecs - (currentMinutes * 60));
	int totalMinutes = (int) (totalTimeSecs / 60);
    int totalSeconds = (int) (totalTimeSecs - (totalMinutes * 60));
	string timeStr = string.Format("{0:00}:{1:00} / {2:00}:{3:00}", currentMinutes, currentSeconds, totalMinutes, totalSeconds);
	GUILayout.BeginArea(new Rect(Screen.width * 0.5f + 30 - replayBarBlack.width * 0.5f, Screen.height - replayBarBlack.height - 1, replayBarBlack.width, replayBarBlack.height));
	GUILayout.BeginHorizontal();
	GUILayout.FlexibleSpace();
	GUILayout.Label(timeStr);
	GUILayout.FlexibleSpace();
	GUILayout.EndHorizontal();
	GUILayout.EndArea();
	// The goal-jump controls sit to the right of the bar and are pushed back on screen if they
	// would overflow either edge.
	Rect goalWindowRect = new Rect(replayBarBlackRect.x + replayBarBlackRect.width + 5, Screen.height - 72, 130, 45);
	if (goalWindowRect.x + goalWindowRect.width > Screen.width)
		goalWindowRect.x = Screen.width - goalWindowRect.width;
	if (goalWindowRect.x < 0)
		goalWindowRect.x = 0;
	// The mouse y is flipped into GUI coordinates so it can be tested against GUI rects. Only x is
	// used for the seek position, and x is the same in both spaces.
	Vector2 mousePos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
	// A release over the bar, but not over the goal controls, seeks. Clicking half-way with 3000
	// frames jumps to frame 1500.
	if (Input.GetMouseButtonUp(0) && replayBarBlackRect.Contains(mousePos) && !goalWindowRect.Contains(mousePos))
	{
		float position = (Input.mousePosition.x - replayBarBlackRect.x) / replayBarBlackRect.width;
		ReplayManager.instance.GoToFrame((uint) (position * ReplayManager.instance.framesCount));
	}
	GUILayout.BeginArea(new Rect(Screen.width * 0.5f - 430, Screen.height - 52, 295, 55));
	GUILayout.BeginHorizontal();
	GUILayout.FlexibleSpace();
	DrawSpeedButton("1/4", 0.25f);
	GUILayout.Space(5);
	DrawSpeedButton("1/2", 0.5f);
	GUILayout.Space(5);
	DrawSpeedButton("1", 1);
	GUILayout.Space(5);
	DrawSpeedButton("2", 2);
	GUILayout.Space(5);
	DrawSpeedButton("5", 5);
	GUILayout.Space(25);
	// The button shows the play icon while paused and the pause icon while playing. It uses the
	// same ended-restart rule as the P key.
	if (GUILayout.Button(new GUIContent(string.Empty, ReplayManager.instance.isPaused ? instance.replayPlay : instance.replayPause), GUILayout.Width(45), GUILayout.Height(45)))
	{
		if (ReplayManager.instance.isPlayEnded)
		{
			ReplayManager.instance.isPlayEnded = false;
			ReplayManager.instance.isPaused = false;
			ReplayManager.instance.GoToFrame(0);
		}
		else
		{
			ReplayManager.instance.SetPause(!ReplayManager.instance.isPaused);
		}
	}
	GUILayout.EndHorizontal();
	GUILayout.EndArea();
	GUI.SetNextControlName("ReplayGoalNumberInput");
	replayGoalNumberInput = GUI.TextField(new Rect(goalWindowRect.x, goalWindowRect.y + 5, 35, 35), replayGoalNumberInput);
	if (GUI.Button(new Rect(goalWindowRect.x + 40, goalWindowRect.y + 5, 50, 35), new GUIContent("GOAL", "Przejdź do podanego numeru gola")))
	{
		int goalNumber;
		// The typed goal number is used only if it parses as an integer. Otherwise the click does
		// nothing.
		if (int.TryParse(replayGoalNumberInput, out goalNumber))
		{
			ReplayManager.instance.GoToGoalNumber(goalNumber);
		}
	}
	if (GUI.Button(new Rect(goalWindowRect.x + 95, goalWindowRect.y + 5, 35, 35), new GUIContent(">", "Następny gol"))) ReplayManager.instance.GoToNextGoal();
}
	public virtual void  FollowNext()
	{
		// Passing true cycles forward and false cycles backward.
		FollowCycle(true);
	}
	public virtual void  FollowPrev()
	{
		FollowCycle(false);
	}
	public virtual void  FirstHelpWindow()
	{
		// This box extends 20 px beyond every screen edge so it covers the whole view behind the
		// window.
		GUI.Box(new Rect(-20, -20, Screen.width + 40, Screen.height + 40), string.Empty);
		GUI.Box(new Rect(Screen.width * 0.5f - 410, Screen.height * 0.5f - 225, 820, 450), string.Empty);
		GUILayout.BeginArea(new Rect(Screen.width * 0.5f - 400, Screen.height * 0.5f - 215, 800, 430));
		GUILayout.Label("Welcome to Head Goal!", "LabelTitle");
		GUILayout.Space(10);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label(instance.helpControl);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.Space(15);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (GUILayout.Button("OK", GUILayout.Height(30), GUILayout.Width(200)))
		{
			// Closing the help also closes the menu and resets it to its main state.
			showFirstHelp = false;
			SetMenu(false, MenuGameState.Main);
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}
	public virtual void  ChangeFloorHot(bool team, int count)
	{
		// true updates the red goal's Goal counter and false the blue goal's. A missing goal is
		// skipped, but the change is still recorded and broadcast.
		if (team)
		{
			if (goalRed) ((Goal) goalRed.GetComponent("Goal")).volleyBallCounter = count;
		}
		else
		{
			if (goalBlue) ((Goal) goalBlue.GetComponent("Goal")).volleyBallCounter = count;
		}
		if (ReplayManager.instance.isRecording)
		{
CReplayFunc replayFunc = new CReplayFunc((byte) ReplayFuncID.ChangeFloorHot);
replayFunc.@params.Add(team);
replayFunc.@params.Add(count);
			ReplayManager.instance.AddReplayFunc(replayFunc);
		}
		if (Network.isServer)
		{
			// The bool is sent to the other peers as 1 or 0 through the "ChangeFloorHot" RPC.
			NetworkManager.instance.GetComponent<NetworkView>().RPC("ChangeFloorHot", RPCMode.Others, new object[]{team ? 1 : 0, count});
		}
	}
	public virtual void  RealStadiumFixedUpdate()
{
	// The waiting-state timers run only on the host or offline, during live play that is not a
	// replay and not after a goal or game. Clients follow the state they are sent.
	if (instance && ! Network.isClient && ! ReplayManager.instance.isPlaying && ! instance.isAfterGame && ! instance.isAfterGoal && instance.gameStatus == GameStatus.Play)
	{
		realStatetimer += Time.deltaTime;
		bool isTennis = instance.currentBallIndex >= 0 && StaticVariables.balls[instance.currentBallIndex] == "Tennis Ball";
		// When a waiting state's time has run out, play resumes in the matching state, and with
		// the tennis ball it resumes in Bounce instead. The ball is placed again for the restart.
		if (realStadiumState == RealStadiumState.OutWaiting && realStatetimer >= StaticVariables.outWaitingTime)
		{
			realStatetimer = 0;
			StartCoroutine(ChangeRealStadiumState(isTennis ? RealStadiumState.NormalPlay : RealStadiumState.Out, realStadiumStateRed));
			ResetBallAtRealStadiumPos();
		}
		else if (realStadiumState == RealStadiumState.CornerWaiting && realStatetimer >= StaticVariables.cornerWaitingTime)
		{
			realStatetimer = 0;
			StartCoroutine(ChangeRealStadiumState(isTennis ? RealStadiumState.NormalPlay : RealStadiumState.Corner, realStadiumStateRed));
			ResetBallAtRealStadiumPos();
		}
		else if (realStadiumState == RealStadiumState.GoalKickWaiting && realStatetimer >= StaticVariables.goalKickWaitingTime)
		{
			realStatetimer = 0;
			StartCoroutine(ChangeRealStadiumState(isTennis ? RealStadiumState.NormalPlay : RealStadiumState.GoalKick, realStadiumStateRed));
			ResetBallAtRealStadiumPos();
		}
		// While an out, corner or goal kick is pending, a shield of ballShieldRadius around the
		// ball is applied for the side set by realStadiumStateRed.
		if (realStadiumState == RealStadiumState.Out || realStadiumState == RealStadiumState.Corner || realStadiumState == RealStadiumState.GoalKick)
		{
			if (ballObject) Shield(ballObject.transform.position, StaticVariables.ballShieldRadius, realStadiumStateRed ? Team.Red : Team.Blue, true);
		}
	}
	// Clients apply the same shield locally from the synced state, so the restart area is kept
	// clear on their side too.
	if (Network.isClient)
	{
		if (realStadiumState == RealStadiumState.Out || realStadiumState == RealStadiumState.Corner || realStadiumState == RealStadiumState.GoalKick)
		{
			if (ballObject) Shield(ballObject.transform.position, StaticVariables.ballShieldRadius, realStadiumStateRed ? Team.Red : Team.Blue, true);
		}
	}
}
}
