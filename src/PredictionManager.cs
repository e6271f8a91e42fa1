/*
 * Records and rewinds client-side physics so that server corrections can be replayed within one
 * rendered frame. Other code stores corrected and "direct" states through the Prepare methods. The
 * step counter starts each frame at -1, so the frame's first FixedUpdate is step 0 and the second
 * is step 1. Step 0 writes the direct states onto the ball, the local player and the other
 * Red/Blue players. Step 1 snapshots the result into the direct records, applies the corrected
 * states, and starts a new history at slot 0 with timestamp 0. Each later step appends one slot,
 * and Update adds a final recording step and resets the counter.
 */
using System;
using UnityEngine;

[Serializable]
public class PredictionManager : MonoBehaviour
{
	/// <summary>
	/// The first instance to run Awake claims this, and later instances never replace it.
	/// </summary>
	[NonSerialized]
	public static PredictionManager instance;

	/// <summary>
	/// Holds the last value passed to SetTimeScale, including one that was not applied because the
	/// game was paused.
	/// </summary>
	[NonSerialized]
	public float predictedTimeScale;

	/// <summary>
	/// Capacity of the ball and local-player histories. Awake reads it once, so changing it later
	/// resizes nothing. It is NonSerialized, so the constructor's 70 is not overridden from the
	/// inspector.
	/// </summary>
	[NonSerialized]
	public int rigidbodyStatesCount;

	/// <summary>
	/// Number of history slots filled since the current history began. Each recording step sets it
	/// to the step counter, so after step n it covers slots 0 to n-1. FindOlderStateNumber searches
	/// only these slots.
	/// </summary>
	[NonSerialized]
	public int validRigidbodyStates;

	/// <summary>
	/// Number of leading ball entries that step 1 copies into prevBallRigidbodyStates. Nothing in
	/// this class assigns it.
	/// </summary>
	[NonSerialized]
	public int prevValidRigidbodyStates;

	/// <summary>
	/// The Update calls reset this to -1. Step 0 gives 0, step 1 gives 1, and step n writes history
	/// slot n-1. The guard at the start of FixedUpdate keeps it from passing the history length.
	/// </summary>
	[NonSerialized]
	public int currentRigidbodyState;

	/// <summary>
	/// Ball history for the current run of steps. Slot i holds the state recorded at step i+1, with
	/// a timestamp of i times the fixed step.
	/// </summary>
	[NonSerialized]
	public CRigidbodyState[] ballRigidbodyStates;

	/// <summary>
	/// Ball state captured at step 1, after one physics step run from the direct ball state and
	/// before the corrected state is applied.
	/// </summary>
	[NonSerialized]
	public CRigidbodyState ballDirectRigidbodyStates;

	/// <summary>
	/// Copy of the ball history taken at step 1, before slot 0 is overwritten.
	/// </summary>
	[NonSerialized]
	public CRigidbodyState[] prevBallRigidbodyStates;

	[NonSerialized]
	public CRigidbodyState[] playerRigidbodyStates;

	[NonSerialized]
	public CRigidbodyState playerDirectRigidbodyStates;

	/// <summary>
	/// One history per player slot, indexed like GameManager.players and written at the same slot
	/// numbers as the ball and player histories.
	/// </summary>
	[NonSerialized]
	public CEnemyRigidbodyState[] enemyRigidbodyStates;

	/// <summary>
	/// Per-slot enemy snapshots taken at step 1. Only position, velocity, movement fields and
	/// timestamp are written.
	/// </summary>
	[NonSerialized]
	public CRigidbodyState[] enemyDirectRigidbodyStates;

	[NonSerialized]
	public float simulationStartReceivedMsec;

	/// <summary>
	/// The corrected ball state applied at step 1. No flag marks it as new, so the last stored
	/// values are applied at step 1 of every frame while the ball is not kinematic.
	/// </summary>
	private Vector3 prepareRigidbodyBallPosition;

	private Quaternion prepareRigidbodyBallRotation;

	private Vector3 prepareRigidbodyBallVelocity;

	private Vector3 prepareRigidbodyBallAngularVelocity;

	/// <summary>
	/// The ball state applied at step 0. Like the corrected ball state, it is reapplied every frame
	/// until replaced.
	/// </summary>
	private Vector3 prepareDirectRigidbodyBallPosition;

	private Quaternion prepareDirectRigidbodyBallRotation;

	private Vector3 prepareDirectRigidbodyBallVelocity;

	private Vector3 prepareDirectRigidbodyBallAngularVelocity;

	/// <summary>
	/// The corrected local-player state applied at step 1. Rotation is kept as a Y angle only.
	/// </summary>
	private Vector3 prepareRigidbodyPlayerPosition;

	private float prepareRigidbodyPlayerRotationY;

	private Vector3 prepareRigidbodyPlayerVelocity;

	/// <summary>
	/// Set by PrepareRigidbodyPlayer and cleared at step 1, so a corrected player state is applied
	/// at most once.
	/// </summary>
	private bool prepareRigidbodyPlayer;

	private float prepareSpeedHorizontal;

	private float prepareSpeedVertical;

	private Vector3 prepareKnockBack;

	private float prepareKickWaitTimer;

	private bool prepareCanJump;

	private bool prepareCanIncreaseJump;

	private Vector3 prepareDirectRigidbodyPlayerPosition;

	private float prepareDirectRigidbodyPlayerRotationY;

	private Vector3 prepareDirectRigidbodyPlayerVelocity;

	/// <summary>
	/// The same one-shot flag for the direct player state, consumed at step 0.
	/// </summary>
	private bool prepareDirectRigidbodyPlayer;

	private float prepareDirectSpeedHorizontal;

	private float prepareDirectSpeedVertical;

	private Vector3 prepareDirectKnockBack;

	private float prepareDirectKickWaitTimer;

	private bool prepareDirectCanJump;

	private bool prepareDirectCanIncreaseJump;

	/// <summary>
	/// Prepared enemy values indexed by player slot and sized to StaticVariables.maxPlayersMax in
	/// Awake. They have no flag and are reapplied every frame.
	/// </summary>
	private Vector3[] prepareRigidbodyEnemyPosition;

	private Vector3[] prepareRigidbodyEnemyVelocity;

	private float[] prepareEnemySpeedHorizontal;

	private float[] prepareEnemySpeedVertical;

	private Vector3[] prepareEnemyKnockBack;

	private float[] prepareEnemyKickWaitTimer;

	private bool[] prepareEnemyCanJump;

	private bool[] prepareEnemyCanIncreaseJump;

	private Vector3[] prepareDirectRigidbodyEnemyPosition;

	private Vector3[] prepareDirectRigidbodyEnemyVelocity;

	private float[] prepareDirectEnemySpeedHorizontal;

	private float[] prepareDirectEnemySpeedVertical;

	private Vector3[] prepareDirectEnemyKnockBack;

	private float[] prepareDirectEnemyKickWaitTimer;

	private bool[] prepareDirectEnemyCanJump;

	private bool[] prepareDirectEnemyCanIncreaseJump;

	public PredictionManager()
	{
		// 1 means normal speed until SetTimeScale is called.
		this.predictedTimeScale = 1f;
		// Set in the constructor so the value is in place before Awake sizes the arrays with it.
		this.rigidbodyStatesCount = 70;
	}

	static PredictionManager()
	{
	}

	public virtual void Awake()
	{
		// Keeps the first registered instance. A later component still allocates its own buffers
		// below.
		if (!(bool)PredictionManager.instance)
		{
			PredictionManager.instance = this;
		}
		// Every slot is filled with an object up front, so FixedUpdate can write fields into slots
		// without checking for null.
		this.ballRigidbodyStates = new CRigidbodyState[this.rigidbodyStatesCount];
		for (int i = 0; i < this.ballRigidbodyStates.Length; i++)
		{
			this.ballRigidbodyStates[i] = new CRigidbodyState();
		}
		this.prevBallRigidbodyStates = new CRigidbodyState[this.rigidbodyStatesCount];
		for (int j = 0; j < this.prevBallRigidbodyStates.Length; j++)
		{
			this.prevBallRigidbodyStates[j] = new CRigidbodyState();
		}
		this.playerRigidbodyStates = new CRigidbodyState[this.rigidbodyStatesCount];
		for (int k = 0; k < this.playerRigidbodyStates.Length; k++)
		{
			this.playerRigidbodyStates[k] = new CRigidbodyState();
		}
		this.playerDirectRigidbodyStates = new CRigidbodyState();
		this.ballDirectRigidbodyStates = new CRigidbodyState();
		// Enemy buffers are indexed by player slot, so GameManager.players must be no longer than
		// StaticVariables.maxPlayersMax, or the loops below index past them.
		this.enemyRigidbodyStates = new CEnemyRigidbodyState[StaticVariables.maxPlayersMax];
		for (int l = 0; l < this.enemyRigidbodyStates.Length; l++)
		{
			this.enemyRigidbodyStates[l] = new CEnemyRigidbodyState();
		}
		this.enemyDirectRigidbodyStates = new CRigidbodyState[StaticVariables.maxPlayersMax];
		for (int m = 0; m < this.enemyDirectRigidbodyStates.Length; m++)
		{
			this.enemyDirectRigidbodyStates[m] = new CRigidbodyState();
		}
		this.prepareRigidbodyEnemyPosition = new Vector3[StaticVariables.maxPlayersMax];
		this.prepareRigidbodyEnemyVelocity = new Vector3[StaticVariables.maxPlayersMax];
		this.prepareEnemySpeedHorizontal = new float[StaticVariables.maxPlayersMax];
		this.prepareEnemySpeedVertical = new float[StaticVariables.maxPlayersMax];
		this.prepareEnemyKnockBack = new Vector3[StaticVariables.maxPlayersMax];
		this.prepareEnemyKickWaitTimer = new float[StaticVariables.maxPlayersMax];
		this.prepareEnemyCanJump = new bool[StaticVariables.maxPlayersMax];
		this.prepareEnemyCanIncreaseJump = new bool[StaticVariables.maxPlayersMax];
		this.prepareDirectRigidbodyEnemyPosition = new Vector3[StaticVariables.maxPlayersMax];
		this.prepareDirectRigidbodyEnemyVelocity = new Vector3[StaticVariables.maxPlayersMax];
		this.prepareDirectEnemySpeedHorizontal = new float[StaticVariables.maxPlayersMax];
		this.prepareDirectEnemySpeedVertical = new float[StaticVariables.maxPlayersMax];
		this.prepareDirectEnemyKnockBack = new Vector3[StaticVariables.maxPlayersMax];
		this.prepareDirectEnemyKickWaitTimer = new float[StaticVariables.maxPlayersMax];
		this.prepareDirectEnemyCanJump = new bool[StaticVariables.maxPlayersMax];
		this.prepareDirectEnemyCanIncreaseJump = new bool[StaticVariables.maxPlayersMax];
	}

	public virtual void FixedUpdate()
	{
		// Only a client predicts. Nothing is recorded during replay playback, for a spectator,
		// without a spawned local player object, or while paused.
		if (Network.isClient)
		{
			if (!ReplayManager.instance.isPlaying)
			{
				if (!(GameManager.instance.localPlayer == null) && GameManager.instance.localPlayer.team != Team.Spec && (bool)GameManager.instance.localPlayer.@object && !GameManager.instance.isPaused)
				{
					// Advances to the next step of this frame. The first call after Update's reset
					// lands on 0.
					this.currentRigidbodyState++;
					// Once all slots are used (for example, the step that would write slot 70 with
					// capacity 70), the counter is restored and nothing is applied or recorded.
					// validRigidbodyStates then stays at the full count.
					if (this.currentRigidbodyState - 1 >= this.playerRigidbodyStates.Length)
					{
						this.currentRigidbodyState--;
						return;
					}
					CPlayer localPlayer = GameManager.instance.localPlayer;
					HeroController heroController = localPlayer.@object.GetComponent<HeroController>() as HeroController;
					GameObject ballObject = GameManager.instance.ballObject;
					CPlayer[] players = GameManager.instance.players;
					// Step 0 runs before the frame's first physics step and puts the direct states
					// in place for physics to advance.
					if (this.currentRigidbodyState == 0)
					{
						// The flag is cleared even if the player cannot take the state, so stale
						// data is not applied on a later frame.
						if (this.prepareDirectRigidbodyPlayer)
						{
							this.prepareDirectRigidbodyPlayer = false;
							if (localPlayer != null && localPlayer.exist && (bool)localPlayer.@object)
							{
								// Only Red or Blue players are moved, matching the team filter
								// used for the other players.
								if (localPlayer.team == Team.Red || localPlayer.team == Team.Blue)
								{
									localPlayer.@object.transform.position = this.prepareDirectRigidbodyPlayerPosition;
									localPlayer.@object.transform.rotation = Quaternion.Euler(0f, this.prepareDirectRigidbodyPlayerRotationY, 0f);
									localPlayer.@object.GetComponent<Rigidbody>().velocity = this.prepareDirectRigidbodyPlayerVelocity;
									heroController.speedHorizontal = this.prepareDirectSpeedHorizontal;
									heroController.speedVertical = this.prepareDirectSpeedVertical;
									heroController.knockBack = this.prepareDirectKnockBack;
									heroController.kickWaitTimer = this.prepareDirectKickWaitTimer;
									heroController.canJump = this.prepareDirectCanJump;
									heroController.canIncreaseJump = this.prepareDirectCanIncreaseJump;
								}
							}
						}
						if ((bool)ballObject)
						{
							// A kinematic ball is not moved by physics, so its pose is left alone.
							if (!ballObject.GetComponent<Rigidbody>().isKinematic)
							{
								ballObject.transform.position = this.prepareDirectRigidbodyBallPosition;
								ballObject.transform.rotation = this.prepareDirectRigidbodyBallRotation;
								ballObject.GetComponent<Rigidbody>().velocity = this.prepareDirectRigidbodyBallVelocity;
								ballObject.GetComponent<Rigidbody>().angularVelocity = this.prepareDirectRigidbodyBallAngularVelocity;
							}
						}
						GameManager.ExtraBallGoalDetector.OnPredictionStep0();
						// Restores every other existing Red/Blue player that has a Rigidbody. The
						// local player is skipped by comparing its networkPlayer to
						// Network.player.
						for (int l = 0; l < players.Length; l++)
						{
							if (!players[l].exist)
							{
								continue;
							}
							if (!players[l].@object)
							{
								continue;
							}
							if (!(bool)players[l].@object.GetComponent<Rigidbody>())
							{
								continue;
							}
							if (players[l].team != Team.Red && players[l].team != Team.Blue)
							{
								continue;
							}
							if (!(players[l].networkPlayer == Network.player))
							{
								players[l].@object.transform.position = this.prepareDirectRigidbodyEnemyPosition[l];
								players[l].@object.GetComponent<Rigidbody>().velocity = this.prepareDirectRigidbodyEnemyVelocity[l];
								HeroController heroController4 = players[l].@object.GetComponent<HeroController>() as HeroController;
								heroController4.speedHorizontal = this.prepareDirectEnemySpeedHorizontal[l];
								heroController4.speedVertical = this.prepareDirectEnemySpeedVertical[l];
								heroController4.knockBack = this.prepareDirectEnemyKnockBack[l];
								heroController4.kickWaitTimer = this.prepareDirectEnemyKickWaitTimer[l];
								heroController4.canJump = this.prepareDirectEnemyCanJump[l];
								heroController4.canIncreaseJump = this.prepareDirectEnemyCanIncreaseJump[l];
							}
						}
					}
					else if (this.currentRigidbodyState == 1)
					{
						// Step 1 runs after one physics step from the direct states. That result
						// is captured first, then replaced by the corrected states.
						if (localPlayer != null)
						{
							if (localPlayer.exist)
							{
								if ((bool)localPlayer.@object)
								{
									this.playerDirectRigidbodyStates.position = localPlayer.@object.transform.position;
									this.playerDirectRigidbodyStates.rotation = localPlayer.@object.transform.rotation;
									this.playerDirectRigidbodyStates.velocity = localPlayer.@object.GetComponent<Rigidbody>().velocity;
									this.playerDirectRigidbodyStates.angularVelocity = localPlayer.@object.GetComponent<Rigidbody>().angularVelocity;
									this.playerDirectRigidbodyStates.speedHorizontal = heroController.speedHorizontal;
									this.playerDirectRigidbodyStates.speedVertical = heroController.speedVertical;
									this.playerDirectRigidbodyStates.knockBack = heroController.knockBack;
									this.playerDirectRigidbodyStates.kickWaitTimer = heroController.kickWaitTimer;
									this.playerDirectRigidbodyStates.canJump = heroController.canJump;
									this.playerDirectRigidbodyStates.canIncreaseJump = heroController.canIncreaseJump;
									// A direct snapshot is one physics step past the state applied
									// at step 0, so its timestamp is one fixed step.
									this.playerDirectRigidbodyStates.timestamp = Time.fixedDeltaTime;
								}
							}
						}
						if ((bool)ballObject)
						{
							this.ballDirectRigidbodyStates.position = ballObject.transform.position;
							this.ballDirectRigidbodyStates.rotation = ballObject.transform.rotation;
							this.ballDirectRigidbodyStates.velocity = ballObject.GetComponent<Rigidbody>().velocity;
							this.ballDirectRigidbodyStates.angularVelocity = ballObject.GetComponent<Rigidbody>().angularVelocity;
							this.ballDirectRigidbodyStates.timestamp = Time.fixedDeltaTime;
						}
						// This copy must come before the recording block below, which overwrites
						// slot 0 in the same call.
						for (int i = 0; i < this.prevValidRigidbodyStates; i++)
						{
							this.prevBallRigidbodyStates[i].position = this.ballRigidbodyStates[i].position;
							this.prevBallRigidbodyStates[i].rotation = this.ballRigidbodyStates[i].rotation;
							this.prevBallRigidbodyStates[i].velocity = this.ballRigidbodyStates[i].velocity;
							this.prevBallRigidbodyStates[i].angularVelocity = this.ballRigidbodyStates[i].angularVelocity;
							this.prevBallRigidbodyStates[i].timestamp = this.ballRigidbodyStates[i].timestamp;
						}
						for (int j = 0; j < players.Length; j++)
						{
							if (!players[j].exist)
							{
								continue;
							}
							if (!players[j].@object)
							{
								continue;
							}
							if (!(bool)players[j].@object.GetComponent<Rigidbody>())
							{
								continue;
							}
							if (players[j].team != Team.Red && players[j].team != Team.Blue)
							{
								continue;
							}
							if (players[j].networkPlayer == Network.player)
							{
								continue;
							}
							// Other players are recorded without rotation or angular velocity, and
							// they are also restored without them.
							this.enemyDirectRigidbodyStates[j].position = players[j].@object.transform.position;
							this.enemyDirectRigidbodyStates[j].velocity = players[j].@object.GetComponent<Rigidbody>().velocity;
							this.enemyDirectRigidbodyStates[j].timestamp = Time.fixedDeltaTime;
							HeroController heroController2 = players[j].@object.GetComponent<HeroController>() as HeroController;
							this.enemyDirectRigidbodyStates[j].speedHorizontal = heroController2.speedHorizontal;
							this.enemyDirectRigidbodyStates[j].speedVertical = heroController2.speedVertical;
							this.enemyDirectRigidbodyStates[j].knockBack = heroController2.knockBack;
							this.enemyDirectRigidbodyStates[j].kickWaitTimer = heroController2.kickWaitTimer;
							this.enemyDirectRigidbodyStates[j].canJump = heroController2.canJump;
							this.enemyDirectRigidbodyStates[j].canIncreaseJump = heroController2.canIncreaseJump;
						}
						// Applies the corrected ball state stored by PrepareRigidbodyBall. It is
						// skipped if the ball is kinematic.
						if ((bool)ballObject)
						{
							if (!ballObject.GetComponent<Rigidbody>().isKinematic)
							{
								ballObject.transform.position = this.prepareRigidbodyBallPosition;
								ballObject.transform.rotation = this.prepareRigidbodyBallRotation;
								ballObject.GetComponent<Rigidbody>().velocity = this.prepareRigidbodyBallVelocity;
								ballObject.GetComponent<Rigidbody>().angularVelocity = this.prepareRigidbodyBallAngularVelocity;
							}
						}
						GameManager.ExtraBallGoalDetector.OnPredictionStep1();
						// A corrected player state is applied only when PrepareRigidbodyPlayer was
						// called since the last step 1.
						if (this.prepareRigidbodyPlayer)
						{
							this.prepareRigidbodyPlayer = false;
							if (localPlayer != null && localPlayer.exist && (bool)localPlayer.@object)
							{
								if (localPlayer.team == Team.Red || localPlayer.team == Team.Blue)
								{
									localPlayer.@object.transform.position = this.prepareRigidbodyPlayerPosition;
									localPlayer.@object.transform.rotation = Quaternion.Euler(0f, this.prepareRigidbodyPlayerRotationY, 0f);
									localPlayer.@object.GetComponent<Rigidbody>().velocity = this.prepareRigidbodyPlayerVelocity;
									heroController.speedHorizontal = this.prepareSpeedHorizontal;
									heroController.speedVertical = this.prepareSpeedVertical;
									heroController.knockBack = this.prepareKnockBack;
									heroController.kickWaitTimer = this.prepareKickWaitTimer;
									heroController.canJump = this.prepareCanJump;
									heroController.canIncreaseJump = this.prepareCanIncreaseJump;
								}
							}
						}
						// Applies the prepared corrected state to each other Red/Blue player,
						// using the same filters as the snapshot loop.
						for (int k = 0; k < players.Length; k++)
						{
							if (players[k].exist)
							{
								if ((bool)players[k].@object)
								{
									if ((bool)players[k].@object.GetComponent<Rigidbody>())
									{
										if (players[k].team != Team.Red && players[k].team != Team.Blue)
										{
											continue;
										}
										if (!(players[k].networkPlayer == Network.player))
										{
											players[k].@object.transform.position = this.prepareRigidbodyEnemyPosition[k];
											players[k].@object.GetComponent<Rigidbody>().velocity = this.prepareRigidbodyEnemyVelocity[k];
											HeroController heroController3 = players[k].@object.GetComponent<HeroController>() as HeroController;
											heroController3.speedHorizontal = this.prepareEnemySpeedHorizontal[k];
											heroController3.speedVertical = this.prepareEnemySpeedVertical[k];
											heroController3.knockBack = this.prepareEnemyKnockBack[k];
											heroController3.kickWaitTimer = this.prepareEnemyKickWaitTimer[k];
											heroController3.canJump = this.prepareEnemyCanJump[k];
											heroController3.canIncreaseJump = this.prepareEnemyCanIncreaseJump[k];
										}
									}
								}
							}
						}
					}
					// Recording starts at step 1, so slot 0 holds the state right after the
					// corrections. Each later step records after one more physics step.
					if (this.currentRigidbodyState >= 1)
					{
						if (this.currentRigidbodyState - 1 < this.rigidbodyStatesCount)
						{
							if ((bool)ballObject)
							{
								this.ballRigidbodyStates[this.currentRigidbodyState - 1].position = ballObject.transform.position;
								this.ballRigidbodyStates[this.currentRigidbodyState - 1].rotation = ballObject.transform.rotation;
								this.ballRigidbodyStates[this.currentRigidbodyState - 1].velocity = ballObject.GetComponent<Rigidbody>().velocity;
								this.ballRigidbodyStates[this.currentRigidbodyState - 1].angularVelocity = ballObject.GetComponent<Rigidbody>().angularVelocity;
								// Timestamps restart at 0 with each new history. With a fixed step
								// of 0.02, slots 0, 1 and 2 get 0, 0.02 and 0.04.
								if (this.currentRigidbodyState == 1)
								{
									this.ballRigidbodyStates[this.currentRigidbodyState - 1].timestamp = 0.0;
								}
								else
								{
									this.ballRigidbodyStates[this.currentRigidbodyState - 1].timestamp = this.ballRigidbodyStates[this.currentRigidbodyState - 2].timestamp + Time.fixedDeltaTime;
								}
							}
							// Passes the slot just written so other recorded data can use the same
							// index.
							GameManager.ExtraBallGoalDetector.OnPredictionRecord(this.currentRigidbodyState - 1);
							if (localPlayer != null)
							{
								if (localPlayer.exist)
								{
									if ((bool)localPlayer.@object)
									{
										this.playerRigidbodyStates[this.currentRigidbodyState - 1].position = localPlayer.@object.transform.position;
										this.playerRigidbodyStates[this.currentRigidbodyState - 1].rotation = localPlayer.@object.transform.rotation;
										this.playerRigidbodyStates[this.currentRigidbodyState - 1].velocity = localPlayer.@object.GetComponent<Rigidbody>().velocity;
										this.playerRigidbodyStates[this.currentRigidbodyState - 1].angularVelocity = localPlayer.@object.GetComponent<Rigidbody>().angularVelocity;
										this.playerRigidbodyStates[this.currentRigidbodyState - 1].speedHorizontal = heroController.speedHorizontal;
										this.playerRigidbodyStates[this.currentRigidbodyState - 1].speedVertical = heroController.speedVertical;
										this.playerRigidbodyStates[this.currentRigidbodyState - 1].knockBack = heroController.knockBack;
										this.playerRigidbodyStates[this.currentRigidbodyState - 1].kickWaitTimer = heroController.kickWaitTimer;
										this.playerRigidbodyStates[this.currentRigidbodyState - 1].canJump = heroController.canJump;
										this.playerRigidbodyStates[this.currentRigidbodyState - 1].canIncreaseJump = heroController.canIncreaseJump;
										// Player timestamps are built the same way as the ball's.
										// FindOlderStateNumber searches these player timestamps.
										if (this.currentRigidbodyState == 1)
										{
											this.playerRigidbodyStates[this.currentRigidbodyState - 1].timestamp = 0.0;
										}
										else
										{
											this.playerRigidbodyStates[this.currentRigidbodyState - 1].timestamp = this.playerRigidbodyStates[this.currentRigidbodyState - 2].timestamp + Time.fixedDeltaTime;
										}
									}
								}
							}
							// Records every other Red/Blue player into its own history at the same
							// slot as the ball and local player.
							for (int m = 0; m < players.Length; m++)
							{
								if (!players[m].exist)
								{
									continue;
								}
								if (!players[m].@object)
								{
									continue;
								}
								if (!(bool)players[m].@object.GetComponent<Rigidbody>())
								{
									continue;
								}
								if (players[m].team != Team.Red && players[m].team != Team.Blue)
								{
									continue;
								}
								if (players[m].networkPlayer == Network.player)
								{
									continue;
								}
								this.enemyRigidbodyStates[m].rigidbodyState[this.currentRigidbodyState - 1].position = players[m].@object.transform.position;
								this.enemyRigidbodyStates[m].rigidbodyState[this.currentRigidbodyState - 1].velocity = players[m].@object.GetComponent<Rigidbody>().velocity;
								HeroController heroController5 = players[m].@object.GetComponent<HeroController>() as HeroController;
								this.enemyRigidbodyStates[m].rigidbodyState[this.currentRigidbodyState - 1].speedHorizontal = heroController5.speedHorizontal;
								this.enemyRigidbodyStates[m].rigidbodyState[this.currentRigidbodyState - 1].speedVertical = heroController5.speedVertical;
								this.enemyRigidbodyStates[m].rigidbodyState[this.currentRigidbodyState - 1].knockBack = heroController5.knockBack;
								this.enemyRigidbodyStates[m].rigidbodyState[this.currentRigidbodyState - 1].kickWaitTimer = heroController5.kickWaitTimer;
								this.enemyRigidbodyStates[m].rigidbodyState[this.currentRigidbodyState - 1].canJump = heroController5.canJump;
								this.enemyRigidbodyStates[m].rigidbodyState[this.currentRigidbodyState - 1].canIncreaseJump = heroController5.canIncreaseJump;
							}
						}
					}
					// After step n this is n, the count of slots 0 to n-1. After step 0 it is 0,
					// which empties the history for lookups.
					this.validRigidbodyStates = this.currentRigidbodyState;
				}
			}
		}
	}

	public virtual void Update()
	{
		// True only if at least one FixedUpdate ran this frame and the counter was not reset
		// since.
		bool physicsStepRan = this.currentRigidbodyState != -1;
		if (physicsStepRan)
		{
			// One extra step records the state after the frame's last physics step. If only step 0
			// ran, this call becomes step 1 and applies the corrections.
			this.FixedUpdate();
		}
		GameManager.ExtraBallGoalDetector.OnPredictionFinishFrame(physicsStepRan);
		// Resets the counter so the next frame's first FixedUpdate is step 0 again.
		this.currentRigidbodyState = -1;
	}

	public virtual void LateUpdate()
	{
	}

	public virtual void SetTimeScale(float timeScale)
	{
		this.predictedTimeScale = timeScale;
		// While paused, the value is only stored and Time.timeScale is left unchanged.
		if (!GameManager.instance.isPaused)
		{
			Time.timeScale = this.predictedTimeScale;
		}
	}

	public virtual int FindOlderStateNumber(double timestamp)
	{
		// Walks from the newest slot down and returns the first slot whose timestamp is at or
		// before the argument, with slot 0 as the floor. For example, with a fixed step of 0.02
		// and 5 slots (0 to 0.08), 0.05 returns 2, 1.0 returns 4, and -1 returns 0.
		for (int slot = this.validRigidbodyStates - 1; slot >= 0; slot--)
		{
			if (this.playerRigidbodyStates[slot].timestamp <= timestamp || slot == 0)
			{
				return slot;
			}
		}
		// Reached only when no slots are valid, and returns 0 in that case.
		return Mathf.Max(0, this.validRigidbodyStates - 1);
	}

	public virtual void PrepareRigidbodyBall(Vector3 position, Quaternion rotation, Vector3 velocity, Vector3 angularVelocity)
	{
		// Stores the corrected ball state until the next step 1. It stays in use for later frames
		// until replaced.
		this.prepareRigidbodyBallPosition = position;
		this.prepareRigidbodyBallRotation = rotation;
		this.prepareRigidbodyBallVelocity = velocity;
		this.prepareRigidbodyBallAngularVelocity = angularVelocity;
	}

	public virtual void PrepareDirectRigidbodyBall(Vector3 position, Quaternion rotation, Vector3 velocity, Vector3 angularVelocity)
	{
		// Stores the ball state for the next step 0. It stays in use for later frames until
		// replaced.
		this.prepareDirectRigidbodyBallPosition = position;
		this.prepareDirectRigidbodyBallRotation = rotation;
		this.prepareDirectRigidbodyBallVelocity = velocity;
		this.prepareDirectRigidbodyBallAngularVelocity = angularVelocity;
	}

	public virtual void PrepareRigidbodyPlayer(Vector3 position, float rotationY, Vector3 velocity, float speedHorizontal, float speedVertical, Vector3 knockBack, float kickWaitTimer, bool canJump, bool canIncreaseJump)
	{
		// Stores the corrected local-player state and arms the one-shot flag consumed at step 1. A
		// second call before then overwrites the first.
		this.prepareRigidbodyPlayerPosition = position;
		this.prepareRigidbodyPlayerRotationY = rotationY;
		this.prepareRigidbodyPlayerVelocity = velocity;
		this.prepareRigidbodyPlayer = true;
		this.prepareSpeedHorizontal = speedHorizontal;
		this.prepareSpeedVertical = speedVertical;
		this.prepareKnockBack = knockBack;
		this.prepareKickWaitTimer = kickWaitTimer;
		this.prepareCanJump = canJump;
		this.prepareCanIncreaseJump = canIncreaseJump;
	}

	public virtual void PrepareDirectRigidbodyPlayer(Vector3 position, float rotationY, Vector3 velocity, float speedHorizontal, float speedVertical, Vector3 knockBack, float kickWaitTimer, bool canJump, bool canIncreaseJump)
	{
		// Stores the direct local-player state and arms the one-shot flag consumed at step 0.
		this.prepareDirectRigidbodyPlayerPosition = position;
		this.prepareDirectRigidbodyPlayerRotationY = rotationY;
		this.prepareDirectRigidbodyPlayerVelocity = velocity;
		this.prepareDirectRigidbodyPlayer = true;
		this.prepareDirectSpeedHorizontal = speedHorizontal;
		this.prepareDirectSpeedVertical = speedVertical;
		this.prepareDirectKnockBack = knockBack;
		this.prepareDirectKickWaitTimer = kickWaitTimer;
		this.prepareDirectCanJump = canJump;
		this.prepareDirectCanIncreaseJump = canIncreaseJump;
	}

	public virtual void PrepareRigidbodyEnemy(int index, Vector3 position, Vector3 velocity, float speedHorizontal, float speedVertical, Vector3 knockBack, float kickWaitTimer, bool canJump, bool canIncreaseJump)
	{
		// The index is a GameManager.players slot and must be below StaticVariables.maxPlayersMax.
		// The values are applied at step 1 of every frame until replaced.
		this.prepareRigidbodyEnemyPosition[index] = position;
		this.prepareRigidbodyEnemyVelocity[index] = velocity;
		this.prepareEnemySpeedHorizontal[index] = speedHorizontal;
		this.prepareEnemySpeedVertical[index] = speedVertical;
		this.prepareEnemyKnockBack[index] = knockBack;
		this.prepareEnemyKickWaitTimer[index] = kickWaitTimer;
		this.prepareEnemyCanJump[index] = canJump;
		this.prepareEnemyCanIncreaseJump[index] = canIncreaseJump;
	}

	public virtual void PrepareDirectRigidbodyEnemy(int index, Vector3 position, Vector3 velocity, float speedHorizontal, float speedVertical, Vector3 knockBack, float kickWaitTimer, bool canJump, bool canIncreaseJump)
	{
		// Same indexing as PrepareRigidbodyEnemy. The values are applied at step 0 of every frame
		// until replaced.
		this.prepareDirectRigidbodyEnemyPosition[index] = position;
		this.prepareDirectRigidbodyEnemyVelocity[index] = velocity;
		this.prepareDirectEnemySpeedHorizontal[index] = speedHorizontal;
		this.prepareDirectEnemySpeedVertical[index] = speedVertical;
		this.prepareDirectEnemyKnockBack[index] = knockBack;
		this.prepareDirectEnemyKickWaitTimer[index] = kickWaitTimer;
		this.prepareDirectEnemyCanJump[index] = canJump;
		this.prepareDirectEnemyCanIncreaseJump[index] = canIncreaseJump;
	}

	public virtual void Main()
	{
	}
}
