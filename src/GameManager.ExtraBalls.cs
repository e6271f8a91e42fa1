/*
 * Runs extra balls on clients, and scores goals they enter on the server only. On the client, the
 * ball follows server snapshots while prediction is idle, and uses a rewind-and-blend scheme tied
 * to the prediction loop when it runs. Server state arrives through SetNetworkTarget. The
 * prediction loop calls the static OnPrediction hooks (Step0, Step1 and Record per step, then
 * FinishFrame), and each hook fans out to the detector on every extra ball. A shirt code change
 * loads two team textures, falls back to a local image, applies the result to that team's hero
 * models, and on the server relays the code to clients. Banner colours, overlay text styles and
 * chat caches are small helpers alongside.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class GameManager : MonoBehaviour
{
	/// <summary>
	/// Attached to each extra ball. srv* holds the last server snapshot, prep* is the base the body
	/// is reset to before re-simulated steps, prepDirect* is the drawn pose carried into the next
	/// frame's first step, and visual* is what is actually drawn.
	/// </summary>
	public class ExtraBallGoalDetector : MonoBehaviour
	{
		public static float lastSyncTime = 0.0f;
		/// <summary>
		/// One recorded pose per prediction slot, read in FinishFrame with the timestamp
		/// PredictionManager keeps in playerRigidbodyStates at the same index.
		/// </summary>
		private CRigidbodyState[] states;
		/// <summary>
		/// Result of the step that began at the drawn pose, captured in Step1 and used by
		/// FinishFrame when the rewind path is not taken.
		/// </summary>
		private CRigidbodyState directState;
		private Vector3 srvPos, prepPos, prepDirectPos, visualPos, visualVel, visualAngVel;
		private Quaternion srvRot = Quaternion.identity, prepRot = Quaternion.identity;
		private Vector3 prepVel;
		private Vector3 prepAngVel;
		private Quaternion prepDirectRot = Quaternion.identity, visualRot = Quaternion.identity;
		private Vector3 prepDirectVel;
		private Vector3 prepDirectAngVel;
		private Vector3 srvVel;
		private Vector3 srvAngVel;
		private double srvTimestamp;
		private bool hasServerState;
		/// <summary>
		/// Raised by SetNetworkTarget and cleared once the snapshot has been copied into prep*, so
		/// each snapshot re-seeds the base once.
		/// </summary>
		private bool hasNewServerState;
		/// <summary>
		/// Network time that FinishFrame subtracts from Network.time to get the target time matched
		/// against slot timestamps.
		/// </summary>
		private double rewindAnchorTime;
		private Rigidbody _rb;
		/// <summary>
		/// Clients return at once, so goals are decided only on the server or offline. A goal is
		/// the trigger being the goal object or any child of it. The red goal scores for Blue and
		/// the blue goal for Red. No goal counts while isAfterGoal or isAfterGame is set, or while
		/// the game is not in Play.
		/// </summary>
		void OnTriggerEnter(Collider other)
		{
			if (Network.isClient)
				return;
			if (GameManager.instance == null || !other.isTrigger)
				return;
			if (GameManager.instance.isAfterGoal || GameManager.instance.isAfterGame || GameManager.instance.gameStatus != GameStatus.Play)
				return;
			if (GameManager.instance.goalRed != null && (((other.gameObject == GameManager.instance.goalRed) || (other.transform.IsChildOf (GameManager.instance.goalRed.transform)))))
			{
				GameManager.instance.StartCoroutine(GameManager.instance.OnGoalScored(Team.Blue));
				return;
			}
			if (GameManager.instance.goalBlue != null && (((other.gameObject == GameManager.instance.goalBlue) || (other.transform.IsChildOf (GameManager.instance.goalBlue.transform)))))
			{
				GameManager.instance.StartCoroutine(GameManager.instance.OnGoalScored(Team.Red));
				return;
			}
		}

		/// <summary>
		/// Client fallback for when prediction is not running. The body is made kinematic with zero
		/// velocity, and the transform eases toward the server pose. Every prep* and prepDirect*
		/// value is also kept equal to the snapshot, so when prediction starts, Step0 and Step1
		/// begin from the current pose.
		/// </summary>
		void Update()
		{
			if (!Network.isClient || !hasServerState || GameManager.instance == null)
				return;
			EnsureInit();

			// While prediction runs, FinishFrame sets the transform; here the body is only made
			// dynamic so physics can move it.
			if (IsPredictionActive())
			{
				if (_rb != null && _rb.isKinematic)
					_rb.isKinematic = false;
				return;
			}

			if (_rb != null && !_rb.isKinematic)
			{
				_rb.velocity = Vector3.zero;
				_rb.angularVelocity = Vector3.zero;
				_rb.isKinematic = true;
			}

			bool isPuck = IsPuck();
			Vector3 targetPos = srvPos;
			// Height is forced to the fixed ball or puck height, and a puck never rotates.
			targetPos.y = isPuck ? StaticVariables.hockeyPuckHeight : StaticVariables.ballHeight;
			Quaternion targetRot = isPuck ? Quaternion.identity : srvRot;
			// Snaps when more than 4 units away, but only if the anti-lag reset setting is
			// positive; otherwise it eases.
			if (StaticVariables.antiLagResetDistanceBall > 0.0f && (Vector3.Distance(transform.position, targetPos) > 4.0f)) {
				visualPos = targetPos;
				visualRot = targetRot;
			}
			else {
				float dt = Mathf.Clamp(GameManager.instance.delta, 0.001f, 0.1f);
				float lerpSpeed = 25f;
				// Frame-rate-independent smoothing. With dt 0.016 the factor is 1 - e^-0.4 ≈ 0.33,
				// so about a third of the gap closes per frame; at the 0.1 clamp it is about 0.92.
				float lerpT = 1f - Mathf.Exp(-lerpSpeed * dt);
				visualPos = Vector3.Lerp(transform.position, targetPos, lerpT);
				visualRot = Quaternion.Slerp(transform.rotation, targetRot, lerpT);
			}
			visualPos.y = targetPos.y;
			visualVel = srvVel;
			visualAngVel = srvAngVel;
			prepPos = targetPos; prepRot = targetRot;
			prepVel = srvVel; prepAngVel = srvAngVel;
			prepDirectPos = visualPos;
			prepDirectRot = visualRot;
			prepDirectVel = srvVel;
			prepDirectAngVel = srvAngVel;
			// Anchor follows the snapshot time and the snapshot is marked consumed.
			rewindAnchorTime = srvTimestamp;
			hasNewServerState = false;
			transform.position = visualPos;
			transform.rotation = visualRot;
		}

		/// <summary>
		/// Fetches the Rigidbody on demand and allocates the pose buffer on the first call only.
		/// The buffer size comes from PredictionManager's rigidbodyStatesCount when positive,
		/// otherwise 70.
		/// </summary>
		void EnsureInit()
		{
			if (_rb == null)
				_rb = GetComponent<Rigidbody>();
			if (states == null) {
				int count = (PredictionManager.instance != null && PredictionManager.instance.rigidbodyStatesCount > 0) ? PredictionManager.instance.rigidbodyStatesCount : 70;
				states = new CRigidbodyState[count];
				for (int i = 0; i < states.Length; i++) states[i] = new CRigidbodyState();
				directState = new CRigidbodyState();
			}
		}

		/// <summary>
		/// True when the current ball name is one of the two puck names; a negative
		/// currentBallIndex counts as not a puck.
		/// </summary>
		static bool IsPuck()
		{
			if (GameManager.instance != null && GameManager.instance.currentBallIndex >= 0)
				return StaticVariables.balls[GameManager.instance.currentBallIndex] == "Puck" ||
					StaticVariables.balls[GameManager.instance.currentBallIndex] == "Fire Puck";
			return false;
		}

		/// <summary>
		/// Active only for a client whose local player exists, has an object and is not a
		/// spectator, with no replay playing, the game not paused, and more than one valid network
		/// state.
		/// </summary>
		static bool IsPredictionActive()
		{
			return Network.isClient &&
				GameManager.instance != null &&
				NetworkManager.instance != null &&
				PredictionManager.instance != null &&
				(ReplayManager.instance == null || !ReplayManager.instance.isPlaying) &&
				GameManager.instance.localPlayer != null &&
				GameManager.instance.localPlayer.team != Team.Spec &&
				GameManager.instance.localPlayer.@object != null &&
				!GameManager.instance.isPaused &&
				(NetworkManager.instance.validStateCount > 1);
		}

		/// <summary>
		/// Vertical velocity is dropped and height fixed, and a puck loses rotation and spin. The
		/// first snapshot seeds every pose set and moves the transform straight there with no
		/// easing. Later snapshots only update srv* and raise hasNewServerState.
		/// </summary>
		public void SetNetworkTarget(Vector3 pos, Quaternion rot, Vector3 vel, Vector3 angVel, double timestamp)
		{
			EnsureInit();
			bool isPuck = IsPuck();
			pos.y = isPuck ? StaticVariables.hockeyPuckHeight : StaticVariables.ballHeight;
			vel.y = 0f;
			if (isPuck) { rot = Quaternion.identity; angVel = Vector3.zero; }
			srvPos = pos; srvRot = rot;
			srvVel = vel; srvAngVel = angVel;
			srvTimestamp = timestamp;
			hasNewServerState = true;
			if (!hasServerState)
			{
				hasServerState = true;
				visualPos = pos; visualRot = rot;
				visualVel = vel; visualAngVel = angVel;
				prepPos = pos; prepRot = rot;
				prepVel = vel; prepAngVel = angVel;
				prepDirectPos = pos;
				prepDirectRot = rot;
				prepDirectVel = vel;
				prepDirectAngVel = angVel;
				rewindAnchorTime = timestamp;
				transform.position = pos; transform.rotation = rot;
				if (_rb != null && !_rb.isKinematic)
				{
					_rb.velocity = vel;
					_rb.angularVelocity = angVel;
				}
			}
		}

		/// <summary>
		/// Static hooks for the prediction loop; each looks up the detector on every non-null extra
		/// ball and forwards the call. Step0, Step1 and Record do nothing until that ball has had a
		/// snapshot.
		/// </summary>
		public static void OnPredictionStep0()
		{
			if (GameManager.instance == null || GameManager.instance.extraBalls == null) return;
			for (int i = 0; i < GameManager.instance.extraBalls.Count; i++)
			{
				GameObject ball = GameManager.instance.extraBalls[i];
				if (ball != null)
				{
					var det = ball.GetComponent<ExtraBallGoalDetector>();
					if (det != null) det.Step0();
				}
			}
		}

		public static void OnPredictionStep1()
		{
			if (GameManager.instance == null || GameManager.instance.extraBalls == null) return;
			for (int i = 0; i < GameManager.instance.extraBalls.Count; i++)
			{
				GameObject ball = GameManager.instance.extraBalls[i];
				if (ball != null)
				{
					var det = ball.GetComponent<ExtraBallGoalDetector>();
					if (det != null) det.Step1();
				}
			}
		}

		public static void OnPredictionRecord(int idx)
		{
			if (GameManager.instance == null || GameManager.instance.extraBalls == null) return;
			for (int i = 0; i < GameManager.instance.extraBalls.Count; i++)
			{
				GameObject ball = GameManager.instance.extraBalls[i];
				if (ball != null)
				{
					var det = ball.GetComponent<ExtraBallGoalDetector>();
					if (det != null) det.Record(idx);
				}
			}
		}

		/// <summary>
		/// FinishFrame itself returns early unless prediction is active, so these calls are
		/// harmless outside prediction.
		/// </summary>
		public static void OnPredictionFinishFrame(bool ranPhysics)
		{
			if (GameManager.instance == null || GameManager.instance.extraBalls == null) return;
			for (int i = 0; i < GameManager.instance.extraBalls.Count; i++)
			{
				GameObject ball = GameManager.instance.extraBalls[i];
				if (ball != null)
				{
					var det = ball.GetComponent<ExtraBallGoalDetector>();
					if (det != null) det.FinishFrame(ranPhysics);
				}
			}
		}

		/// <summary>
		/// Puts the body at the carried-over drawn pose and makes it dynamic, so the next physics
		/// step advances it from where it was last drawn.
		/// </summary>
		private void Step0()
		{
			EnsureInit();
			if (!hasServerState || _rb == null) return;
			if (_rb.isKinematic) _rb.isKinematic = false;
			transform.position = prepDirectPos;
			transform.rotation = prepDirectRot;
			_rb.velocity = prepDirectVel;
			_rb.angularVelocity = prepDirectAngVel;
		}

		/// <summary>
		/// Saves the outcome of the step begun in Step0 into directState. It then resets the body
		/// to the prep* base, so the following steps re-simulate from the server or rewound pose.
		/// </summary>
		private void Step1()
		{
			EnsureInit();
			if (!hasServerState || _rb == null) return;
			directState.position = transform.position;
			directState.rotation = transform.rotation;
			directState.velocity = _rb.velocity;
			directState.angularVelocity = _rb.angularVelocity;
			if (_rb.isKinematic) _rb.isKinematic = false;
			transform.position = prepPos;
			transform.rotation = prepRot;
			_rb.velocity = prepVel;
			_rb.angularVelocity = prepAngVel;
		}

		/// <summary>
		/// Stores the post-step pose into slot idx; indices outside the buffer are ignored.
		/// </summary>
		private void Record(int idx)
		{
			EnsureInit();
			if (!hasServerState || _rb == null || idx < 0 || idx >= states.Length) return;
			states[idx].position = transform.position;
			states[idx].rotation = transform.rotation;
			states[idx].velocity = _rb.velocity;
			states[idx].angularVelocity = _rb.angularVelocity;
		}

		/// <summary>
		/// Picks the drawn pose after the prediction loop. With no physics this frame, or no
		/// recorded slots, the ball simply extrapolates along visualVel. Otherwise it either
		/// interpolates recorded slots at the target time (rewind) or follows directState (direct).
		/// It then updates prep* for the next frame and copies the drawn pose into prepDirect* for
		/// Step0.
		/// </summary>
		private void FinishFrame(bool ranPhysics)
		{
			EnsureInit();
			if (!IsPredictionActive() || !hasServerState || _rb == null)
				return;

			bool isPuck = IsPuck();
			float targetHeight = isPuck ? StaticVariables.hockeyPuckHeight : StaticVariables.ballHeight;
			float dt = Mathf.Clamp(GameManager.instance.delta, 0.001f, 0.1f);

			if (!ranPhysics || PredictionManager.instance.validRigidbodyStates <= 0)
			{
				visualPos += visualVel * dt;
				visualPos.y = targetHeight;
				transform.position = visualPos;
				transform.rotation = isPuck ? Quaternion.identity : visualRot;
				prepDirectPos = visualPos;
				return;
			}

			// Highest slot usable, bounded by both the valid state count and the buffer length.
			int newestIdx = Mathf.Min(PredictionManager.instance.validRigidbodyStates - 1, states.Length - 1);
			// Time since the anchor, clamped to 0..0.4 s. For example, anchor 10.0 and
			// Network.time 10.25 give 0.25.
			double targetTime = Network.time - rewindAnchorTime;
			if (targetTime < 0.0) targetTime = 0.0;
			if (targetTime > 0.4) targetTime = 0.4;

			double newestTs = PredictionManager.instance.playerRigidbodyStates[newestIdx].timestamp;
			// Rewind only when recorded slots reach near the target time. With fixedDeltaTime
			// 0.02, the newest slot may trail the target by up to 0.03 s.
			bool useRewind = newestTs >= targetTime - Time.fixedDeltaTime * 1.5;

			if (useRewind)
			{
				// Brackets targetTime between two slots. At the newest slot both indices are
				// equal, which yields lerpT 0.
				int olderIdx = PredictionManager.instance.FindOlderStateNumber(targetTime);
				if (olderIdx > newestIdx) olderIdx = newestIdx;
				int newerIdx = Mathf.Min(olderIdx + 1, newestIdx);

				double olderTs = PredictionManager.instance.playerRigidbodyStates[olderIdx].timestamp;
				double newerTs = PredictionManager.instance.playerRigidbodyStates[newerIdx].timestamp;
				// Example: olderTs 0.20, newerTs 0.22 and targetTime 0.21 give lerpT 0.5.
				// Timestamps within 0.0001 give 0, avoiding a near-zero divisor.
				float lerpT = (newerTs - olderTs > 0.0001) ? Mathf.Clamp01((float)((targetTime - olderTs) / (newerTs - olderTs))) : 0f;

				Vector3 rewindTargetPos = Vector3.Lerp(states[olderIdx].position, states[newerIdx].position, lerpT);
				rewindTargetPos.y = targetHeight;

				Quaternion rewindTargetRot = isPuck ? Quaternion.identity
					: Quaternion.Slerp(states[olderIdx].rotation, states[newerIdx].rotation, lerpT);

				Vector3 rewindTargetVel = states[newerIdx].velocity;
				rewindTargetVel.y = 0f;

				Vector3 rewindTargetAngVel = isPuck ? Vector3.zero : states[newerIdx].angularVelocity;

				float dist = Vector3.Distance(visualPos, rewindTargetPos);

				// With the reset setting positive, the ball snaps when off by at least that
				// distance or by more than 3.5 units. Otherwise it advances by velocity and then
				// closes the gap; with dt 0.016 the factor 1 - e^-0.32 ≈ 0.27 per frame.
				if (StaticVariables.antiLagResetDistanceBall > 0.0f)
				{
					if (dist >= StaticVariables.antiLagResetDistanceBall || dist > 3.5f)
						visualPos = rewindTargetPos;
					else
					{
						visualPos += rewindTargetVel * dt;
						visualPos = Vector3.Lerp(visualPos, rewindTargetPos, 1f - Mathf.Exp(-20f * dt));
					}
				}
				else
				{
					visualPos += rewindTargetVel * dt;
					visualPos = Vector3.Lerp(visualPos, rewindTargetPos, 1f - Mathf.Exp(-20f * dt));
				}

				visualPos.y = targetHeight;
				visualRot = isPuck ? Quaternion.identity : Quaternion.Slerp(visualRot, rewindTargetRot, 1f - Mathf.Exp(-20f * dt));
				visualVel = rewindTargetVel;
				visualAngVel = rewindTargetAngVel;

				// A fresh snapshot replaces the base and anchor. Otherwise the base becomes the
				// older slot's pose, and its timestamp is added to the anchor.
				if (hasNewServerState)
				{
					prepPos = srvPos;
					prepRot = srvRot;
					prepVel = srvVel;
					prepAngVel = srvAngVel;
					rewindAnchorTime = srvTimestamp;
					hasNewServerState = false;
				}
				else
				{
					prepPos = states[olderIdx].position;
					prepPos.y = targetHeight;
					prepRot = isPuck ? Quaternion.identity : states[olderIdx].rotation;
					prepVel = states[olderIdx].velocity;
					prepVel.y = 0f;
					prepAngVel = isPuck ? Vector3.zero : states[olderIdx].angularVelocity;
					rewindAnchorTime += olderTs;
				}
			}
			else
			{
				// Direct path: if the stepped velocity differs from the drawn one by more than 0.5
				// units/s (squared 0.25), the ball jumps halfway to the stepped position and
				// adopts that velocity; otherwise it keeps extrapolating.
				Vector3 directVel = directState.velocity;
				directVel.y = 0f;
				if ((directVel - visualVel).sqrMagnitude > 0.25f) {
					visualPos = Vector3.Lerp(visualPos, directState.position, 0.5f);
					visualVel = directVel;
				} else {
					visualPos += visualVel * dt;
				}
				visualPos.y = targetHeight;

				if (hasNewServerState)
				{
					prepPos = srvPos;
					prepRot = srvRot;
					prepVel = srvVel;
					prepAngVel = srvAngVel;
					rewindAnchorTime = srvTimestamp;
					hasNewServerState = false;
				}
				else if (newestIdx > 0)
				{
					prepPos = states[newestIdx].position;
					prepPos.y = targetHeight;
					prepRot = isPuck ? Quaternion.identity : states[newestIdx].rotation;
					prepVel = states[newestIdx].velocity;
					prepVel.y = 0f;
					prepAngVel = isPuck ? Vector3.zero : states[newestIdx].angularVelocity;
					rewindAnchorTime += newestTs;
				}
			}

			transform.position = visualPos;
			transform.rotation = isPuck ? Quaternion.identity : visualRot;
			if (!_rb.isKinematic)
			{
				_rb.velocity = visualVel;
				_rb.angularVelocity = visualAngVel;
			}
			// These become the starting pose for Step0 on the next frame.
			prepDirectPos = visualPos;
			prepDirectRot = visualRot;
			prepDirectVel = visualVel;
			prepDirectAngVel = visualAngVel;
		}
	}

	// Neon / glow palette — saturated, high luminance so name reads on busy backgrounds
	public static Color GetNameBannerStyleColor(int style)
	{
		// Negative styles clamp to 0; 20 and above fall to the default green.
		switch (Mathf.Clamp(style, 0, 20))
		{
			case 0: return new Color(0.35f, 0.78f, 1f, 1f);
			case 1: return new Color(0.25f, 0.95f, 0.88f, 1f);
			case 2: return new Color(0.45f, 0.68f, 1f, 1f);
			case 3: return new Color(0.3f, 0.9f, 1f, 1f);
			case 4: return new Color(0.65f, 0.85f, 1f, 1f);
			case 5: return new Color(0.85f, 0.45f, 1f, 1f);
			case 6: return new Color(0.95f, 0.4f, 0.8f, 1f);
			case 7: return new Color(0.7f, 0.5f, 1f, 1f);
			case 8: return new Color(1f, 0.45f, 0.8f, 1f);
			case 9: return new Color(0.75f, 0.65f, 1f, 1f);
			case 10: return new Color(0.3f, 1f, 0.75f, 1f);
			case 11: return new Color(0.25f, 0.9f, 0.65f, 1f);
			case 12: return new Color(0.4f, 1f, 0.55f, 1f);
			case 13: return new Color(0.6f, 0.95f, 0.4f, 1f);
			case 14: return new Color(0.25f, 0.85f, 0.9f, 1f);
			case 15: return new Color(1f, 0.55f, 0.3f, 1f);
			case 16: return new Color(1f, 0.42f, 0.28f, 1f);
			case 17: return new Color(1f, 0.68f, 0.28f, 1f);
			case 18: return new Color(1f, 0.4f, 0.48f, 1f);
			case 19: return new Color(1f, 0.75f, 0.35f, 1f);
			default: return new Color(0.15f, 0.95f, 0.32f, 1f);
		}
	}

	/// <summary>
	/// Remembers a model's original shared materials the first time it is seen, keyed by object, so
	/// shirt changes can be undone. Later calls for the same object keep the first entry.
	/// </summary>
	private void CacheDefaultHeroShirtMaterials(GameObject hm)
	{
		if (!hm)
			return;
		Renderer mr = hm.GetComponent<Renderer>();
		if (mr == null)
			return;
		if (defaultHeroShirtMaterials == null)
			defaultHeroShirtMaterials = new Dictionary<GameObject, Material[]>();
		if (!defaultHeroShirtMaterials.ContainsKey(hm))
			defaultHeroShirtMaterials.Add(hm, mr.sharedMaterials);
	}

	/// <summary>
	/// Puts the cached materials back; a model never cached is left as it is.
	/// </summary>
	private void RestoreDefaultHeroShirtMaterials(GameObject hm)
	{
		if (!hm)
			return;
		Renderer mr = hm.GetComponent<Renderer>();
		if (mr == null || defaultHeroShirtMaterials == null)
			return;
		Material[] defMats;
		if (defaultHeroShirtMaterials.TryGetValue(hm, out defMats) && defMats != null)
			mr.sharedMaterials = defMats;
	}

	/// <summary>
	/// Returns the trimmed shirt code shared by every existing team member. It returns empty when
	/// the team has nobody, when any two codes differ, or when the shared code is blank. Codes "
	/// ab" and "ab" agree after trimming; "ab" and "AB" do not, since the comparison is ordinal.
	/// </summary>
	string GetTeamConsensusShirtCode(Team team)
	{
		bool gotAny = false;
		string consensus = string.Empty;
		if (players == null)
			return string.Empty;
		for (int i = 0; i < players.Length; i++)
		{
			CPlayer p = players[i];
			if (p == null || !p.exist || p.team != team)
				continue;
			string c = (p.teamShirtsCode ?? "").Trim();
			if (!gotAny)
			{
				gotAny = true;
				consensus = c;
			}
			else if (!string.Equals(consensus, c, StringComparison.Ordinal))
				return string.Empty;
		}
		if (!gotAny || string.IsNullOrEmpty(consensus))
			return string.Empty;
		return consensus;
	}

	/// <summary>
	/// Applies teamShirtsCode to one team. An empty code clears that team's textures, restores
	/// default materials and, on the server, tells clients to clear. Otherwise it downloads two
	/// images, pairs them, falls back to a local file, applies the result to each member's hero
	/// model, and on the server sends a clear followed by the code.
	/// </summary>
	IEnumerator TeamChangeShirts(bool red)
	{
		teamShirtsCode = (teamShirtsCode ?? "").Trim();
		if (red) teamRedShirtCode = teamShirtsCode; else teamBlueShirtCode = teamShirtsCode;
		if (string.IsNullOrEmpty(teamShirtsCode)) {
			if (red) { teamRedShirtTexture1 = null; teamRedShirtTexture2 = null; teamRedShirtColorsDone = false; teamRedShirtFirstSet = false; }
			else { teamBlueShirtTexture1 = null; teamBlueShirtTexture2 = null; teamBlueShirtColorsDone = false; teamBlueShirtFirstSet = false; }
			if (players != null)
			{
				for (int i = 0; i < players.Length; i++)
				{
					CPlayer p = players[i];
					if (p == null || !p.exist || p.@object == null)
						continue;
					if (red ? p.team != Team.Red : p.team != Team.Blue)
						continue;
					GameObject hm = p.@object;
					// The shirt target is the Hero's model object when set, else a child named
					// heroModel, else the player object itself.
					Hero h = hm.GetComponent("Hero") as Hero;
					if (h != null && h.heroModelObject != null)
						hm = h.heroModelObject;
					else
					{
						Transform hmt = hm.transform.Find("heroModel");
						if (hmt != null)
							hm = hmt.gameObject;
					}
					RestoreDefaultHeroShirtMaterials(hm);
				}
			}
			if (Network.isServer && NetworkManager.instance != null)
			{
				NetworkView nv = NetworkManager.instance.GetComponent<NetworkView>();
				if (nv != null)
					nv.RPC("B", RPCMode.Others, new object[] { red ? 0 : 1, string.Empty, 2 });
			}
			ChangeColumnsColor(red);
			yield break;
		}
		string dmns = "https://shirts.example";
		try {
			if (!string.IsNullOrEmpty(StaticVariables.domain3D)) dmns = StaticVariables.domain3D;
		} catch {}
		// Drops a trailing slash so the joined path has a single separator.
		if (dmns.EndsWith("/")) dmns = dmns.Substring(0, dmns.Length - 1);
		string url = dmns + "/teams_/uploads/" + teamShirtsCode + "_1.png";
		var urlT = dmns + "/teams_/uploads/" + teamShirtsCode + "_2.png";
		Texture2D tex1 = null;
		Texture2D tex2 = null;
		WWW w = new WWW(url);
		yield return w;
		// A download counts only with no error and a texture wider than 8 pixels.
		tex1 = ShirtTexture(w);
		if (tex1 != null) tex1.wrapMode = TextureWrapMode.Repeat;
		WWW w2 = new WWW(urlT);
		yield return w2;
		tex2 = ShirtTexture(w2);
		if (tex2 != null) tex2.wrapMode = TextureWrapMode.Repeat;
		// If only one image loaded, it serves as both.
		if (tex2 == null && tex1 != null) tex2 = tex1;
		if (tex1 == null && tex2 != null) tex1 = tex2;
		// With neither online image, red.png or blue.png in a CustomShirts folder beside the data
		// folder is tried. If that fails too, the coroutine stops, and the team's earlier textures
		// stay as they were.
		if (tex1 == null) {
			string custUri = "file://" + Application.dataPath + "/../CustomShirts/" + (red ? "red.png" : "blue.png");
			WWW ld = new WWW(custUri);
			yield return ld;
			tex1 = tex2 = ShirtTexture(ld);
			if (tex1 != null) tex1.wrapMode = TextureWrapMode.Repeat;
			ld = null;
		}
		if (tex1 == null) yield break;
		if (red) {
			teamRedShirtTexture1 = tex1; teamRedShirtTexture2 = tex2;
			teamRedShirtColorsDone = true; teamRedShirtFirstSet = true;
		} else {
			teamBlueShirtTexture1 = tex1; teamBlueShirtTexture2 = tex2;
			teamBlueShirtColorsDone = true; teamBlueShirtFirstSet = false;
		}
		if (players != null)
		{
			for (int i = 0; i < players.Length; i++)
			{
				if (players [i] != null && players [i].exist && players [i].@object != null
					&& ((red && players [i].team == Team.Red) || (!red && players [i].team == Team.Blue))) {
					GameObject go = players [i].@object;
					Hero h = go.GetComponent("Hero") as Hero;
					if (h != null && h.heroModelObject != null)
						go = h.heroModelObject;
					else {
						Transform m = go.transform.Find("heroModel");
						if (m != null) go = m.gameObject;
					}
					ChangeHeroShirt (go, red);
				}
			}
		}
		if (Network.isServer && NetworkManager.instance != null) {
			NetworkView nv = NetworkManager.instance.GetComponent<NetworkView>();
			if (nv != null) {
				int ti = red ? 0 : 1;
				nv.RPC("B", RPCMode.Others, new object[] { ti, string.Empty, 2 });
				// Clients receive the clear message first, then the new code half a second later.
				yield return new WaitForSeconds(0.5f);
				nv.RPC("B", RPCMode.Others, new object[] { ti, teamShirtsCode, red ? 1 : 2 });
			}
			nv = null;
		}
		ChangeColumnsColor(red);
		yield break;
	}

	/// <summary>
	/// Rebuilds the overlay label styles only when GUI.skin changes or the styles are missing. Each
	/// shadow style copies its main style with black text.
	/// </summary>
	private void EnsureGoldRushGuiStyles()
	{
		if (goldRushGuiSkin == GUI.skin && goldRushActiveStyle != null)
			return;
		goldRushGuiSkin = GUI.skin;
		goldRushActiveStyle = new GUIStyle(GUI.skin.label);
		goldRushActiveStyle.fontSize = 32;
		goldRushActiveStyle.fontStyle = FontStyle.Bold;
		goldRushActiveStyle.alignment = TextAnchor.MiddleCenter;
		goldRushActiveStyle.normal.textColor = Color.yellow;
		goldRushActiveShadowStyle = new GUIStyle(goldRushActiveStyle);
		goldRushActiveShadowStyle.normal.textColor = Color.black;
		goldRushEndStyle = new GUIStyle(GUI.skin.label);
		goldRushEndStyle.fontSize = 28;
		goldRushEndStyle.fontStyle = FontStyle.Bold;
		goldRushEndStyle.alignment = TextAnchor.MiddleCenter;
		goldRushEndStyle.normal.textColor = Color.white;
		goldRushEndShadowStyle = new GUIStyle(goldRushEndStyle);
		goldRushEndShadowStyle.normal.textColor = Color.black;
	}

	/// <summary>
	/// Keeps the three per-line chat caches the same length as gameChatLines. When the length
	/// changes, all three are reallocated and their contents discarded.
	/// </summary>
	private void EnsureGameChatColorCache()
	{
		if (gameChatLines == null)
			return;
		if (chatLineSourceCache == null || chatLineSourceCache.Length != gameChatLines.Length)
		{
			chatLineSourceCache = new string[gameChatLines.Length];
			chatLineColoredCache = new string[gameChatLines.Length];
			chatLinePlainCache = new string[gameChatLines.Length];
		}
	}
}
