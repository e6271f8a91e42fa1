/*
 * Runs match flow, physics tweaks and on-screen overlays for one part of the game manager, sharing
 * its state flags and timers (isAtCenter, isAfterGoal, isAfterGame, isOvertime, time) across the
 * update methods. The host or offline instance owns every state change: when a timer expires it
 * calls StartNewGame locally, then sends the same parameters to others through the "K" RPC and
 * resyncs scores and time. Cosmetic item choices go the same way: a client calls
 * RequestSetCurrentItemForPlayer, the server validates in SetCurrentItemForPlayer, broadcasts "A2"
 * and records a replay entry. The IMGUI helpers only read player and ball positions and draw them.
 */
using System;
using UnityEngine;

public partial class GameManager : MonoBehaviour
{
	/// <summary>
	/// Snaps every matching player inside the horizontal circle out to its rim, keeping the
	/// player's height. Example: center (0,0,0), radius 2, player at x=1, z=0 gives rp=1, so the
	/// player moves to x=2. A player exactly at the center gets a zero direction, and
	/// Vector3.normalized of zero is zero, so that player stays at the center. Team.None affects
	/// all teams.
	/// </summary>
	public virtual void Shield(Vector3 center, float radius, Team team, bool corr)
	{
		// The tennis ball switches the push-out off entirely.
		if(instance.currentBallIndex >= 0 && StaticVariables.balls[instance.currentBallIndex] == "Tennis Ball")
			return;

		for(int i = 0; i < players.Length; i++)
			if(players[i].exist && players[i].@object)
				if(team == Team.None || players[i].team == team)
				{
					Vector3 posPlayer = players[i].@object.transform.position;

					float dx = posPlayer.x - center.x;
					float dz = posPlayer.z - center.z;

					float rp = Mathf.Sqrt(dx * dx + dz * dz);

					if(rp < radius)
					{
						Vector3 vp = new Vector3(dx, 0, dz);

						// The direction is changed only for players deeper than 0.3 inside the
						// circle and only when corr is set. Shallow overlaps always go straight
						// outward.
						if(radius - rp > 0.3f && corr)
						{
							// During throw-ins and corners the x push is turned to the side
							// opposite the sign of the ball's x. Example: ball at x=5 and player
							// offset dx=+1 means the player is pushed toward negative x instead.
							if(realStadiumState == RealStadiumState.Out || realStadiumState == RealStadiumState.Corner)
							{
								if(instance.realStadiumStateBallPosition.x > 0)
								{
									if(vp.x > 0)
										vp.x *= -1;
								}
								else if(instance.realStadiumStateBallPosition.x < 0)
								{
									if(vp.x < 0)
										vp.x *= -1;
								}
							}

							// For corners the same sign flip is also applied along z, so the push
							// leads back toward the pitch on both axes.
							if(realStadiumState == RealStadiumState.Corner)
							{
								if(instance.realStadiumStateBallPosition.z > 0)
								{
									if(vp.z > 0)
										vp.z *= -1;
								}
								else if(instance.realStadiumStateBallPosition.z < 0)
								{
									if(vp.z < 0)
										vp.z *= -1;
								}
							}
						}

						Vector3 v = vp.normalized * radius;

						posPlayer.x = center.x + v.x;
						posPlayer.z = center.z + v.z;

						players[i].@object.transform.position = posPlayer;
					}
				}
	}

	public virtual int HexToNumber(char h)
	{
		// Returns 0–15 for a hex digit in either case, for example 'c' gives 12, and -1 for any
		// other character.
		if(h >= '0' && h <= '9') return h - '0';
		if(h >= 'A' && h <= 'F') return h - 'A' + 10;
		if(h >= 'a' && h <= 'f') return h - 'a' + 10;
		return -1;
	}

	/// <summary>
	/// Builds a shirt color set from a single color: middle is the normalized color, low and high
	/// a darker and a lighter shade of it.
	/// </summary>
	public virtual CShirtColorSet ColorToCShirtColorSet(Color c)
	{
		// first normalize the color
		CShirtColorSet s = new CShirtColorSet();

		float max;

		max = Mathf.Max(c.r, Mathf.Max(c.g, c.b));

		// Pure black has no hue to scale, so it becomes a gray at the lower bound.
		if(c.r == 0 && c.g == 0 && c.b == 0)
		{
			c.b = c.g = c.r = 0.16470589f;
			max = 0.16470589f;
		}

		float f;

		// max color
		if(max < 0.16470589f)
		{
			f = max / 0.16470589f;
			c /= f;
			max = 0.16470589f;
		}
		else if(max > 0.83137256f)
		{
			f = max / 0.83137256f;
			c /= f;
			max = 0.83137256f;
		}

		s.middleColor = c;

		// Low is 42/255 darker and high 43/255 lighter at the brightest channel. Example: max 0.5
		// gives factors 0.6706 and 1.3373, so (0.5, 0.25, 0) has low (0.335, 0.168, 0).
		f = (max - 0.16470589f) / max;
		s.lowColor = s.middleColor * f;
		f = (max + 0.16862746f) / max;
		s.highColor = s.middleColor * f;

		s.lowColor.a = 1;
		// Unity's Color division and multiplication also scale alpha, so every alpha is reset to
		// fully opaque.
		s.middleColor.a = 1;
		s.highColor.a = 1;

		return s;
	}

	/// <summary>
	/// Squared RGB distance with alpha ignored. It is 0 for equal colors and at most 3 for colors
	/// in the 0–1 range. No square root is taken because the value is only good for comparing.
	/// </summary>
	public virtual float GetColorDiff(Color c1, Color c2)
	{
		float dr = c1.r - c2.r;
		float dg = c1.g - c2.g;
		float db = c1.b - c2.b;

		return dr * dr + dg * dg + db * db;
	}

	public virtual void SetCurrentItemForPlayer(int pi, int it, int sn)
	{
		// Indices outside the maximum player count are ignored silently.
		if(pi < 0 || pi >= StaticVariables.maxPlayersMax)
			return;

		if(!Network.isServer)
		{
			players[pi].currentItem = it;
			players[pi].currentShirtNumber = sn;
		}

		if(Network.isServer)
		{
			// On the server, item ids above 1 that are past the end of the shop's item list are
			// rejected before anything is broadcast or recorded.
			if(it > 1 && (it < 2 || it >= ShopManager.instance.items.Length))
			{
				return;
			}

			players[pi].currentItem = it;
			players[pi].currentShirtNumber = sn;

			// Before broadcasting, an item the player doesn't own is sent as 0. A shirt number is
			// sent as 0 when it is above 99 or when the player lacks the shirt-number item. Values
			// 0 and 1 for the item, and numbers below 1, pass through unchanged.
			int cit = (it > 1 && (it < 2 || !players[pi].itemsAvailable[it]))? 0: it;
			int csn = (sn >= 1 && (sn < 1 || sn > 99 || !players[pi].itemsAvailable[StaticVariables.shirtNumberID]))? 0: sn;

			NetworkManager.instance.GetComponent<NetworkView>().RPC("A2", RPCMode.Others, pi, cit, csn);

			// Replay function 24 stores the same cleaned triple that the other peers receive, so
			// playback matches what clients saw.
			if(ReplayManager.instance.isRecording)
			{
				CReplayFunc f = new CReplayFunc(24);

				f.@params.Add(pi); f.@params.Add(cit); f.@params.Add(csn);

				ReplayManager.instance.AddReplayFunc(f);
			}
		}
		else
		{
			// On a client the replay records the values as they arrived, without the server-side
			// ownership checks.
			if(ReplayManager.instance.isRecording)
			{
				CReplayFunc f = new CReplayFunc(24);

				f.@params.Add(pi); f.@params.Add(it); f.@params.Add(sn);

				ReplayManager.instance.AddReplayFunc(f);
			}
		}
	}

	public virtual void RequestSetCurrentItemForPlayer(int it, int sn)
	{
		// A client only asks the server, which applies the change and relays it. A host or offline
		// game applies it directly to the local player.
		if(Network.isClient)
		{
			NetworkManager.instance.GetComponent<NetworkView>().RPC("RequestSetCurrentItemForPlayer", RPCMode.Server, it, sn);
		}
		else
		{
			SetCurrentItemForPlayer(localPlayerIndex, it, sn);
		}
	}

	public virtual void Main()
	{
	}

	private void DrawSpeedButton(string label, float speed)
	{
		GUILayout.BeginVertical();

		GUILayout.FlexibleSpace();

		// An asterisk marks the speed currently in use. The float is compared exactly, which works
		// because playingSpeed is assigned from these same values.
		if(GUILayout.Button(new GUIContent((ReplayManager.instance.playingSpeed == speed)? label + "*": label), GUILayout.Width(35), GUILayout.Height(35)))
			ReplayManager.instance.playingSpeed = speed;

		GUILayout.FlexibleSpace();

		GUILayout.EndVertical();
	}

	private void ResetBallAtRealStadiumPos()
	{
		if(!ballObject)
			return;
			
		// Puts the ball back on the stored restart spot at rest and clears every player within 2
		// units of it. corr is false, so players are pushed straight outward with no side flip.
		// The ball is assumed to carry a Rigidbody.
		ballObject.transform.position = instance.realStadiumStateBallPosition;
		
		Rigidbody rb = ballObject.GetComponent<Rigidbody>();
		
		rb.velocity = Vector3.zero;
		rb.angularVelocity = Vector3.zero;
		
		Shield(ballObject.transform.position, 2, Team.None, false);
	}

	/// <summary>
	/// Looks up a string by id through reflection on the object returned by GetTS. Any exception, a
	/// missing object or a missing method all fall back to def. A non-string result comes back as
	/// null.
	/// </summary>
	static string GetTranslation(int id, string def) {
		try {
			Type t; object ts = GetTS(out t);
			if (ts != null) {
				System.Reflection.MethodInfo m = t.GetMethod("GetString", new Type[] { typeof(int) });
				if (m != null) return m.Invoke(ts, new object[] { id }) as string;
			}
		} catch {}
		return def;
	}

	static string GetTranslationEnglish(int id, string def) {
		try {
			Type t; object ts = GetTS(out t);
			if (ts != null) {
				System.Reflection.MethodInfo m = t.GetMethod("GetStringEnglish", new Type[] { typeof(int) });
				if (m != null) return m.Invoke(ts, new object[] { id }) as string;
			}
		} catch {}
		return def;
	}

	/// <summary>
	/// Reads languageIndex as a public instance field first, then as a property. On any failure it
	/// returns 0.
	/// </summary>
	static int GetLanguageIndex() {
		try {
			Type t; object ts = GetTS(out t);
			if (ts != null) {
				System.Reflection.FieldInfo f = t.GetField("languageIndex", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
				if (f != null) return (int)f.GetValue(ts);
				System.Reflection.PropertyInfo p = t.GetProperty("languageIndex", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
				if (p != null) return (int)p.GetValue(ts, null);
			}
		} catch {}
		return 0;
	}

	/// <summary>
	/// Writes languageIndex in the same order, field then property. If neither exists or an error
	/// occurs, nothing changes.
	/// </summary>
	static void SetLanguageIndex(int v) {
		try {
			Type t; object ts = GetTS(out t);
			if (ts != null) {
				System.Reflection.FieldInfo f = t.GetField("languageIndex", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
				if (f != null) f.SetValue(ts, v);
				else {
					System.Reflection.PropertyInfo p = t.GetProperty("languageIndex", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
					if (p != null) p.SetValue(ts, v, null);
				}
			}
		} catch {}
	}

	/// <summary>
	/// Draws a 160×100 overlay in the top-right corner during countdown and play, with a centre
	/// line, red and blue player dots and a ball dot.
	/// </summary>
	void DrawMiniMap(float w, float h)
 	{
 		if (!miniMapEnabled || players == null) return;
 		if (gameStatus != GameStatus.Play && gameStatus != GameStatus.Countdown) return;
 		
 		const float mw = 160f, mh = 100f;
 		float x = w - mw - 12f;
 		float y = h * 0.12f + 5f;
 		
 		GUI.color = new Color(0f, 0.35f, 0f, 0.55f);
 		GUI.DrawTexture(new Rect(x, y, mw, mh), Texture2D.whiteTexture);
 		
 		GUI.color = new Color(1f, 1f, 1f, 0.6f);
 		GUI.Box(new Rect(x - 1f, y - 1f, mw + 2f, mh + 2f), string.Empty);
 		
 		GUI.color = new Color(1f, 1f, 1f, 0.3f);
 		GUI.DrawTexture(new Rect(x + mw * 0.5f - 0.5f, y, 1f, mh), Texture2D.whiteTexture);
 		
 		float fw = 50f, fh = 30f;
 		const float hw = 25f, hh = 15f;
 		
 		for (int i = 0; i < players.Length; i++)
 		{
			CPlayer player = players[i];
 			if (player == null || !player.exist || !player.@object) continue;
			if (player.team != Team.Red && player.team != Team.Blue) continue;

 			Vector3 pos = player.@object.transform.position;
 			// World x in -15..15 maps across the width and world z in -25..25 maps down the
 			// height. Clamp01 pins anything outside to the border. Example: x=0 gives 0.5×160=80,
 			// the horizontal middle, and z=25 gives the bottom edge.
 			float px = x + Mathf.Clamp01((pos.x + hh) / fh) * mw;
 			float pz = y + Mathf.Clamp01((pos.z + hw) / fw) * mh;
 			
 			GUI.color = (player.team == Team.Red) ? Color.red : Color.blue;
 			GUI.DrawTexture(new Rect(px - 3f, pz - 3f, 6, 6), Texture2D.whiteTexture);
 		}
 		
 		if (ballObject != null)
 		{
 			Vector3 bp = ballObject.transform.position;
 			float bpx = x + Mathf.Clamp01((bp.x + hh) / fh) * mw;
 			float bpz = y + Mathf.Clamp01((bp.z + hw) / fw) * mh;
 			
 			GUI.color = Color.white;
 			// The ball is a 6-pixel white square with a 4-pixel black core, so it stands out from
 			// both team colors.
 			GUI.DrawTexture(new Rect(bpx - 3f, bpz - 3f, 6, 6), Texture2D.whiteTexture);
 			GUI.color = Color.black;
 			GUI.DrawTexture(new Rect(bpx - 2f, bpz - 2f, 4, 4), Texture2D.whiteTexture);
 		}
 		
 		// Resets the tint so GUI drawn after this isn't colored.
 		GUI.color = Color.white;
 	}

	// ========== MEME MODES ==========
	void ApplyMemeModes() {
		// Giant Mode is applied in Update loop
	}

	// ─── Meme Mode Toggles ──────────────

	public void ToggleSlipperyPitch(bool enable)
	{
		slipperyGrass = enable;

		// One new material is shared by every collider present in the scene. Turning the mode off
		// doesn't restore earlier materials: every collider gets the same 0.6 friction with
		// average combining.
		PhysicMaterial mat = new PhysicMaterial();
		mat.dynamicFriction = enable ? 0f : 0.6f;
		mat.staticFriction = enable ? 0f : 0.6f;
		mat.frictionCombine = enable ? PhysicMaterialCombine.Minimum : PhysicMaterialCombine.Average;

		foreach (Collider col in FindObjectsOfType<Collider>())
			col.material = mat;
		// Drag on every Rigidbody is set to 0 while slippery and to 0.1 otherwise.
		foreach (Rigidbody rb in FindObjectsOfType<Rigidbody>())
			rb.drag = enable ? 0f : 0.1f;

		Debug.Log("MURAWA: " + (enable ? "LÓD WŁĄCZONY!" : "NORMALNA"));
	}

	void PlaceBallAtStart()
	{
		// The penalties stadium puts the ball 25.37 along z instead of at the centre. Pucks use
		// their own resting height.
		bool isPenalties = (currentStadiumIndex >= 0 && StaticVariables.stadiums[currentStadiumIndex] == "Penalties");
		float ballHeight = (currentBallIndex >= 0 && (StaticVariables.balls[currentBallIndex] == "Puck" || StaticVariables.balls[currentBallIndex] == "Fire Puck"))
			? StaticVariables.hockeyPuckHeight : StaticVariables.ballHeight;
		float zOffset = (isPenalties ? 25.370f : 0f);
		ballObject.transform.position = new Vector3(0, ballHeight, zOffset);
	}

	void UpdateCountdown()
	{
		// The countdown freezes while a replay is paused and runs at replay speed during playback.
		if(!ReplayManager.instance.isPaused)
			countdownTimer += instance.delta * (ReplayManager.instance.isPlaying? ReplayManager.instance.playingSpeed: 1);

		// Only the host or an offline game starts the match, and never during replay playback. The
		// elapsed countdown is passed on, while others receive 2 and 0 for the same Play start.
		if(countdownTimer >= StaticVariables.countdownDuration &&  Network.isClient == false && !ReplayManager.instance.isPlaying)
		{
			StartNewGame(currentBallIndex, currentStadiumIndex, scoreLimit, timeLimit, GameStatus.Play, countdownTimer);

			if(Network.isServer)
			{
				NetworkManager.instance.GetComponent<NetworkView>().RPC("K", RPCMode.Others, currentBallIndex, currentStadiumIndex, scoreLimit, timeLimit, 2, 0.0f);
			}
		}
	}

	void UpdatePlay()
	{
		if(!ReplayManager.instance.isPaused)
		{
			// A negative pauseCountdownTimer means no unpause countdown is running.
			if(pauseCountdownTimer >= 0)
				if(!ReplayManager.instance.isPlaying)
					pauseCountdownTimer += instance.delta;
				else
					pauseCountdownTimer += instance.delta * ReplayManager.instance.playingSpeed;
		}

		if(isPaused && pauseCountdownTimer >= StaticVariables.pauseCountdownDuration)
		{
			// Clients wait for the host to lift the pause.
			if(!Network.isClient)
				SetPause(false, 0);
		}

		// goTimer counts up to goDuration and then stops. A negative value leaves it idle.
		if(goTimer >= 0 && goTimer < StaticVariables.goDuration)
			if(!ReplayManager.instance.isPaused)
				if(!ReplayManager.instance.isPlaying)
					goTimer += instance.delta;
				else
					goTimer += instance.delta * ReplayManager.instance.playingSpeed;

		// The kickoff blocker shows only at a centre restart outside warmup, turned 180 degrees
		// when red scored last.
		if(isAtCenter && !isWarmup)
		{
			if(blocker)
			{
				blocker.transform.rotation = Quaternion.Euler(-90, lastGoalRed? 180: 0, 0);

				blocker.SetActiveRecursively(true);
			}
		}
		else
		{
			if(blocker && blocker.active)
			{
				blocker.SetActiveRecursively(false);
			}
		}

		// Match transitions, time syncs and the time limit are decided only by the host or offline
		// game, outside replay playback.
		if(!Network.isClient && !ReplayManager.instance.isPlaying)
		{
			if(isAfterGame)
			{
				// These delays use real frame time, not the replay-scaled delta.
				afterGameTimer += Time.deltaTime;

				if(afterGameTimer >= StaticVariables.afterGameDuration)
				{
					isAfterGame = false;
					afterGameTimer = 0;

					// After a match ends the game returns to warmup. Others get status 1 and then
					// fresh scores and time.
					StartNewGame(currentBallIndex, currentStadiumIndex, scoreLimit, timeLimit, GameStatus.Warmup, 0);

					if(Network.isServer)
					{
						NetworkManager.instance.GetComponent<NetworkView>().RPC("K", RPCMode.Others, currentBallIndex, currentStadiumIndex, scoreLimit, timeLimit, 1, 0.0f);
					}

					SyncScores();

					SyncTime();
				}
			}
		
			if(isAfterGoal)
			{
				afterGoalTimer += Time.deltaTime;

				if(afterGoalTimer >= StaticVariables.afterGoalDuration)
				{
					isAfterGoal = false;
					afterGoalTimer = 0;

					// After a goal the game restarts in Play with isAtCenter set, which brings up
					// the blocker.
					isAtCenter = true;

					scorerName = lastTouchPlayerRedName = lastTouchPlayerBlueName = string.Empty;

					StartNewGame(currentBallIndex, currentStadiumIndex, scoreLimit, timeLimit, GameStatus.Play, 0);

					if(Network.isServer)
					{
						NetworkManager.instance.GetComponent<NetworkView>().RPC("K", RPCMode.Others, currentBallIndex, currentStadiumIndex, scoreLimit, timeLimit, 2, 0.0f);
					}

					SyncScores();

					SyncTime();
				}
			}


			if(isAtCenter && !isWarmup)
			{
				if(blocker)
				{
					blocker.transform.rotation = Quaternion.Euler(-90, lastGoalRed? 180: 0, 0);

					blocker.SetActiveRecursively(true);
				}
			}
			else
			{
				if(blocker && blocker.active)
				{
					blocker.SetActiveRecursively(false);
				}
			}

			timeSyncTimer += Time.deltaTime;

			if(timeSyncTimer >= StaticVariables.timeSyncRate)
			{
				timeSyncTimer = 0;

				SyncTime();
			}

			volleyballTouchRedTimer += Time.deltaTime;
			volleyballTouchBlueTimer += Time.deltaTime;

			// timeLimit is in minutes and time in seconds, so a limit of 3 ends the game after 180
			// s if one team leads. A tie starts overtime once. Because this check runs every
			// frame, the game then ends as soon as the scores differ.
			if(!isAfterGoal && !isAfterGame && !isAtCenter)
			{
				if(timeLimit > 0)
					if(time > timeLimit * 60)
						if(scoreRed != scoreBlue)
						{
							isAfterGame = true;
							afterGameTimer = 0;

							AudioManager.instance.PlaySound(AudioManager.instance.soundWhistle, Vector3.zero, 1);

							if(Network.isServer)
							{
								NetworkManager.instance.GetComponent<NetworkView>().RPC("U", RPCMode.Others, 3, Vector3.zero, 1.0f);
								string closingMsg = (scoreRed > scoreBlue)? "^1RED " + GetTranslationEnglish(225, "WON"): "^3BLUE " + GetTranslationEnglish(225, "WON");
								AddCommandToChatAtServer(closingMsg);
								StartCoroutine(AddToChatManOfTheMatch());
							}

							SyncScores();

							SyncTime();
							
							StatsManager.instance.EndGame();
						}
						else if(!isOvertime)
						{
							isOvertime = true;

							AudioManager.instance.PlaySound(AudioManager.instance.soundOvertime, Vector3.zero, 1);

							if(Network.isServer)
								NetworkManager.instance.GetComponent<NetworkView>().RPC("U", RPCMode.Others, 6, Vector3.zero, 1.0f);

							SyncScores();

							SyncTime();
						}
			}
		}
		
		// The clock runs only in open play and, in real-football mode, only while no throw-in or
		// corner is active. Live play adds to player stats, while replay playback advances the
		// clock only.
		if(!isAfterGoal && !isAfterGame && !isAtCenter && !ReplayManager.instance.isPaused)
			if(!isRealFootball || instance.realStadiumState == RealStadiumState.NormalPlay)
				if(!ReplayManager.instance.isPlaying)
				{
					if(!isPaused)
					{
						time += instance.delta;
						StatsManager.instance.IncreasePlayersTime(instance.delta);
					}
				}
				else
					time += Time.deltaTime * ReplayManager.instance.playingSpeed;

		// -----------------------
		// 🔥 КАСТОМНІ ПРИКОЛИ ГРАВЦІВ + ДИКИЙ ПЛАВАЮЧИЙ М'ЯЧ
		// -----------------------
		if (!isPaused && !ReplayManager.instance.isPlaying)
		{
			// ⬆️ GIANT MODE (візуальне збільшення м'яча та гравців)
			if (giantMode)
			{
				if (ballObject != null)
				{
					Rigidbody brb = ballObject.GetComponent<Rigidbody>();
					float strechAmount = 0f;
					if (brb != null && !brb.isKinematic)
					{
						// Squash and stretch grows with ball speed, capped at 0.4. Example: speed
						// 10 gives 0.2, so with base 2.2 the ball is 1.76 tall and 2.42 wide. A
						// kinematic ball gets the plain 2.2 scale.
						strechAmount = Mathf.Clamp(brb.velocity.magnitude * 0.02f, 0f, 0.4f);
					}
					float baseScale = 2.2f; 
					float newY = (1f - strechAmount) * baseScale;
					float newXZ = (1f + strechAmount * 0.5f) * baseScale;
					ballObject.transform.localScale = new Vector3(newXZ, newY, newXZ);
				}
				if (players != null)
				{
					for (int i = 0; i < players.Length; i++)
					{
						if (players[i] != null && players[i].exist && players[i].@object != null)
						{
							players[i].@object.transform.localScale = Vector3.one * 1.8f;
						}
					}
				}
			}
			else
			{
				// Normal scale for ball when GiantMode is off
				if (ballObject != null)
				{
					Rigidbody brb = ballObject.GetComponent<Rigidbody>();
					// A kinematic ball keeps whatever scale it had last.
					if (brb != null && !brb.isKinematic)
					{
						float strechAmount = Mathf.Clamp(brb.velocity.magnitude * 0.02f, 0f, 0.4f);
						float newY = (1f - strechAmount);
						float newXZ = (1f + strechAmount * 0.5f);
						ballObject.transform.localScale = new Vector3(newXZ, newY, newXZ);
					}
				}
				// Restore localScale for all players
				if (players != null)
				{
					for (int i = 0; i < players.Length; i++)
					{
						if (players[i] != null && players[i].exist && players[i].@object != null)
						{
							if (players[i].@object.transform.localScale != Vector3.one) {
								players[i].@object.transform.localScale = Vector3.one;
							}
						}
					}
				}
			}

			// 🌀 СПІН ГОЛОВИ (коли стоять на місці)
			if (players != null)
			{
				for (int i = 0; i < players.Length; i++)
				{
					if (players[i] != null && players[i].exist && players[i].@object != null)
					{
						if (players[i].team == Team.Red || players[i].team == Team.Blue)
						{
							Rigidbody rb = players[i].@object.GetComponent<Rigidbody>();
							if (rb != null)
							{
								// Nearly still red or blue players spin their "heroModel" child at
								// 180 degrees per second.
								if (rb.velocity.magnitude < 0.2f)
								{
									Transform headTransform = players[i].@object.transform.Find("heroModel");
									if (headTransform != null)
									{
										headTransform.Rotate(Vector3.up * 180 * Time.deltaTime, Space.Self);
									}
								}
							}
						}
					}
				}
			}

			// 🏉 РЕГБІ-РИКОШЕТ М'ЯЧА
			if (ballObject != null && players != null)
			{
				Rigidbody brb = ballObject.GetComponent<Rigidbody>();
				if (brb != null)
				{
					// A slow ball within 1.2 of any player has a 2% chance per player per frame of
					// popping up, with 5 upward and up to ±3 sideways. The break allows at most
					// one launch per frame, and because the chance applies per frame it happens
					// more often at higher frame rates.
					if (brb.velocity.magnitude < 1.5f)
					{
						for (int i = 0; i < players.Length; i++)
						{
							if (players[i] != null && players[i].exist && players[i].@object != null)
							{
								if (Vector3.Distance(ballObject.transform.position, players[i].@object.transform.position) < 1.2f)
								{
									float chance = UnityEngine.Random.value * 100;
									if (chance < 2f)
									{
										brb.velocity = new Vector3(
											UnityEngine.Random.Range(-3f, 3f),
											5f,
											UnityEngine.Random.Range(-3f, 3f)
										);
										break;
									}
								}
							}
						}
					}
				}
			}
		}
	}

	void UpdateBlocker()
	{
		// Has no host check, so it acts on any instance. With no blocker object it does nothing.
		if(isAtCenter && !isWarmup)
		{
			if(!blocker)
			{
				return;
			}
			blocker.transform.rotation = Quaternion.Euler(-90, lastGoalRed? 180: 0, 0);

			blocker.SetActiveRecursively(true);
		}
		else
		{
			if(blocker && blocker.active)
			{
				blocker.SetActiveRecursively(false);
			}
		}
	}

	void UpdateAfterGame()
	{
		// Contains no host or replay check, so callers must make sure it runs only where
		// transitions are decided.
		if(isAfterGame)
		{
			afterGameTimer += Time.deltaTime;
		
			if(afterGameTimer >= StaticVariables.afterGameDuration)
			{
				isAfterGame = false;
				afterGameTimer = 0;
			
				StartNewGame(currentBallIndex, currentStadiumIndex, scoreLimit, timeLimit, GameStatus.Warmup, 0);

				if(Network.isServer)
				{
					NetworkManager.instance.GetComponent<NetworkView>().RPC("K", RPCMode.Others, currentBallIndex, currentStadiumIndex, scoreLimit, timeLimit, 1, 0.0f);
				}

				SyncScores();
			
				SyncTime();
			}
		}
	}

	void UpdateAfterGoal()
	{
		if(isAfterGoal)
		{
			afterGoalTimer += Time.deltaTime;
		
			if(afterGoalTimer >= StaticVariables.afterGoalDuration)
			{
				isAfterGoal = false;
				afterGoalTimer = 0;
			
				isAtCenter = true;
			
				scorerName = lastTouchPlayerRedName = lastTouchPlayerBlueName = string.Empty;
			
				StartNewGame(currentBallIndex, currentStadiumIndex, scoreLimit, timeLimit, GameStatus.Play, 0);

				if(Network.isServer)
				{
					NetworkManager.instance.GetComponent<NetworkView>().RPC("K", RPCMode.Others, currentBallIndex, currentStadiumIndex, scoreLimit, timeLimit, 2, 0.0f);
				}

				SyncScores();
			
				SyncTime();
			}
		}
	}

	void CheckTimeLimit()
	{
		// Same end and overtime rules as the check in UpdatePlay, but with no host check of its
		// own.
		if(!isAfterGoal && !isAfterGame && !isAtCenter)
		{
			if(timeLimit > 0)
				if(time > timeLimit * 60)
					if(scoreRed != scoreBlue)
					{
						isAfterGame = true;
						afterGameTimer = 0;

						AudioManager.instance.PlaySound(AudioManager.instance.soundWhistle, Vector3.zero, 1);

						if(Network.isServer)
						{
							NetworkManager.instance.GetComponent<NetworkView>().RPC("U", RPCMode.Others, 3, Vector3.zero, 1.0f);
							string closingMsg = (scoreRed > scoreBlue)? "^1RED " + GetTranslationEnglish(225, "WON"): "^3BLUE " + GetTranslationEnglish(225, "WON");
							AddCommandToChatAtServer(closingMsg);
							StartCoroutine(AddToChatManOfTheMatch());
						}

						SyncScores();

						SyncTime();
						
						StatsManager.instance.EndGame();
					}
					else if(!isOvertime)
					{
						isOvertime = true;

						AudioManager.instance.PlaySound(AudioManager.instance.soundOvertime, Vector3.zero, 1);

						if(Network.isServer)
							NetworkManager.instance.GetComponent<NetworkView>().RPC("U", RPCMode.Others, 6, Vector3.zero, 1.0f);

						SyncScores();

						SyncTime();
					}
		}
	}

	void DrawPlayerNames(float h)
	{
		// Labels are drawn only on Repaint, so layout passes don't double the work. Camera.current
		// is valid only during rendering.
		if((object)Event.current == null || Event.current.type != EventType.Repaint) return;
		if(localPlayer == null || !localPlayer.@object || !playerNamesEnabled || players == null || isMenuOpened) return;

		Camera cam = Camera.current;
		if(!cam) return;

		bool checkHideNames = hideNamesTimer >= 0.1f;

		// Cache styles once to avoid per-frame GetStyle
		if((object)_nickWhiteStyle == null)
		{
			_nickWhiteStyle = new GUIStyle(skin.GetStyle("LabelPlayerNickWhite"));
			_nickBlackStyle = new GUIStyle(skin.GetStyle("LabelPlayerNickBlack"));
			_nickWhiteStyle.clipping = TextClipping.Clip;
			_nickBlackStyle.clipping = TextClipping.Clip;
			_nickWhiteStyle.wordWrap = false;
			_nickBlackStyle.wordWrap = false;
			_nickContent = new GUIContent();
		}

		// Holding LeftAlt or Keypad0 shows every name, overriding hiding.
		bool tabHeld = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.Keypad0);
		Color savedColor = GUI.color;

		for(int i = 0; i < players.Length; i++)
		{
			CPlayer p = players[i];
			if(p == null || !p.exist) continue;
			if(p.team != Team.Blue && p.team != Team.Red) continue;
			if(p == localPlayer || !p.@object) continue;

			// The anchor is shifted 0.6 along world x. Points behind the camera (z ≤ 0) are
			// skipped.
			Vector3 sp = cam.WorldToScreenPoint(p.@object.transform.position + new Vector3(0.6f, 0, 0));
			if(sp.z <= 0f) continue;

			string name = StaticVariables.ColorsToHTML(p.nick, true);

			_nickContent.text = name;
			GUIStyle nickW = _nickWhiteStyle;
			GUIStyle nickB = _nickBlackStyle;

			float renderedWidth = nickW.CalcSize(_nickContent).x;

			// Overlap tests run only every 0.1 s of hideNamesTimer. The result is kept in
			// p.hideName between checks, and the timer resets at the end.
			if(checkHideNames)
			{
				p.hideName = false;
				float halfW = Mathf.Min(40f, renderedWidth * 0.5f);
				float nameBoxH = 20f;
				// The test area is in screen space around the label, (min(80,w)+40) wide and 50
				// tall. Example: text width 60 gives halfW 30, so the area starts 50 px left of
				// the anchor and is 100 px wide. Any other red or blue player, or the ball, inside
				// it hides the name.
				Rect nameScreenRect = new Rect(sp.x - halfW - 20f, sp.y - nameBoxH - 15f, Mathf.Min(80f, renderedWidth) + 40f, 50f);

				for(int j = 0; j < players.Length; j++)
				{
					if(i == j) continue;
					CPlayer p2 = players[j];
					if(p2 == null || !p2.exist) continue;
					if(p2.team != Team.Blue && p2.team != Team.Red) continue;
					if(!p2.@object) continue;

					if(nameScreenRect.Contains(cam.WorldToScreenPoint(p2.@object.transform.position)))
					{
						p.hideName = true;
						break;
					}
				}

				if(!p.hideName && instance.ballObject)
					if(nameScreenRect.Contains(cam.WorldToScreenPoint(instance.ballObject.transform.position)))
						p.hideName = true;
			}

			if(!p.hideName || tabHeld)
			{
				const float boxW = 92f, boxH = 24f;
				// Screen y grows upward while GUI y grows downward, hence h - sp.y. The box is
				// kept at least 4 px inside the left and right edges.
				float sx = Mathf.Clamp(sp.x - boxW * 0.5f, 4f, Screen.width - boxW - 4f);
				float sy = h - sp.y - 3;

				Rect box = new Rect(sx, sy, boxW, boxH);
				Rect inner = new Rect(box.x + 6, box.y + 2, box.width - 12, box.height - 4);

				GUI.color = Color.white;

				// A black copy offset by 1 px sits behind the white text as a shadow.
				GUI.Label(new Rect(inner.x + 1, inner.y + 1, inner.width, inner.height), name, nickB);
				GUI.Label(inner, StaticVariables.ColorsToHTML(p.nick, false), nickW);
			}
		}

		GUI.color = savedColor;
		if(checkHideNames) hideNamesTimer = 0;
	}
	
	void DrawBigLabel(float x, float y, string txt, string style)
	{
		// The shadow style comes from GUI.skin on first use and is then cached. The label itself
		// uses the style name it is given.
		if(_bigLabelBlackStyle == null)
			_bigLabelBlackStyle = new GUIStyle(GUI.skin.GetStyle("LabelBigBlack"));
		GUI.Label(new Rect(x + 3, y + 3, 800, 50), txt, _bigLabelBlackStyle);
		GUI.Label(new Rect(x, y, 800, 50), txt, style);
	}
}
