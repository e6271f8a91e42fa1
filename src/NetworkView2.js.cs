/*
 * Serializes the host's ball and player state into a packed stream and, on clients, decodes it
 * into a reusable buffer of timestamped snapshots. The server writes each float as two chars via
 * StaticVariables.FloatTo2Chars, and the client must read exactly the same fields in the same
 * order, rebuilding them with Char2ToFloat. Decoded values are staged in
 * NetworkManager.instance.players and then copied into the newest slot of
 * NetworkManager.instance.bufferedStates. Awake and OnPlayerConnected take every connection out of
 * scope, and Update feeds the timer that throttles spectator writes.
 */
using UnityEngine;
using System;

[Serializable]
public class NetworkView2 : MonoBehaviour
{
	/// <summary>
	/// Compared by reference with each player's object on both ends: the matching player's msec is
	/// sent, its position is always written, and it is the one player whose horizontal input is
	/// left out.
	/// </summary>
	public GameObject heroObject;
	/// <summary>
	/// Switches the wire layout: spectator streams carry ball rotation instead of velocities, skip
	/// the speed, knock-back and input fields, always include positions and are throttled by
	/// specSendRateTime.
	/// </summary>
	public bool isSpectator;
	/// <summary>
	/// Last decoded ball values on a client. They persist between packets, so ballRotation changes
	/// only on spectator streams and the velocity fields only on non-spectator ones, and whatever
	/// they hold is buffered.
	/// </summary>
	[NonSerialized] public Vector3 ballPosition;
	[NonSerialized] public Quaternion ballRotation;
	[NonSerialized] public float ballVelocityX;
	[NonSerialized] public float ballVelocityZ;
	[NonSerialized] public Vector3 ballAngularVelocity;
	/// <summary>
	/// Minimum seconds between spectator writes; 0.05 allows at most about 20 per second.
	/// </summary>
	[NonSerialized] public float specSendRateTime = 0.05f;
	[NonSerialized] public float allSendRateTime;
	float specSendRateTimer;
	float allSendRateTimer;
	NetworkView _netView;

	public virtual void Awake()
	{
		_netView = GetComponent<NetworkView>();

		if (Network.isClient && _netView != null)
			_netView.enabled = false;

		// Every connection present at start is taken out of scope, so no player receives this
		// view's state until its scope is turned on.
		if (Network.isServer)
			ServerOnlyScopeNewViewID2();

		specSendRateTimer = 0;
		allSendRateTimer = 0;
	}

	public virtual void Update()
	{

		if (GameManager.instance == null)
			return;

		specSendRateTimer += GameManager.instance.delta;
		allSendRateTimer += GameManager.instance.delta;

	}

	public virtual void OnPlayerConnected( NetworkPlayer player)
	{

		// Players who join later are also put out of scope, as Awake does for the existing
		// connections.
		if (_netView != null)
			_netView.SetScope(player, false);

	}

	public virtual void OnSerializeNetworkView( BitStream stream,  NetworkMessageInfo info)
	{

		if (GameManager.instance == null || NetworkManager.instance == null)
			return;

		char char1 = '\0';
		char char2 = '\0';

		var networkPlayers = NetworkManager.instance.players;

		if (networkPlayers == null || GameManager.instance.players == null)
			return;

		// The same index i is used on both player arrays, so the loops stop at the shorter one;
		// for example, lengths 10 and 8 give 8.
		var maxplayers = Mathf.Min(networkPlayers.Length, GameManager.instance.players.Length);

		var fullState = false;
		var sendKnockBack = false;
		var sendKickWaitTimer = false;


		// The stream has no tags or lengths. Every condition here (isSpectator, fullState, which
		// players exist on team 0 or Blue, and which one is heroObject) must evaluate the same
		// when reading, or every later field is read at the wrong offset.
		if (stream.isWriting)
		{
			if (!Network.isServer)
			{
				return;
			}

			if (GameManager.instance.ballObject == null)
				return;

			var ballRigidbody =  GameManager.instance.ballObject.GetComponent<Rigidbody>();

			if (!isSpectator && ballRigidbody == null)
				return;

			// For example, with specSendRateTime 0.05 and the timer at 0.07, the packet is sent
			// and 0.02 carries over; at 0.03 the method returns before writing anything.
			if (isSpectator)
			{
				if (specSendRateTimer < specSendRateTime)
					return;
				specSendRateTimer -= specSendRateTime;
				if (specSendRateTimer < 0)
					specSendRateTimer = 0;
				fullState = true;
			}
			else
				fullState = true;

			// This is the first field on the wire. Both branches above set it to true, so every
			// written packet includes all positions; the reader still branches on the flag.
			stream.Serialize( ref fullState);

			var ballPosition = GameManager.instance.ballObject.transform.position;
			// Ball x, then z, each as two chars (part 0, then part 1). Height is not sent because
			// the client derives it from the ball type.
			char1 = StaticVariables.FloatTo2Chars(ballPosition.x, 0);          stream.Serialize( ref char1);
			char1 = StaticVariables.FloatTo2Chars(ballPosition.x, 1);          stream.Serialize( ref char1);
			char1 = StaticVariables.FloatTo2Chars(ballPosition.z, 0);          stream.Serialize( ref char1);
			char1 = StaticVariables.FloatTo2Chars(ballPosition.z, 1);          stream.Serialize( ref char1);


			// Ball velocity x and z (no y) follow, then angular velocity x, y and z, each taking
			// two chars.
			if (!isSpectator)
			{
				var ballVelocity = ballRigidbody.velocity;
				var ballAngularVelocity = ballRigidbody.angularVelocity;
				char1 = StaticVariables.FloatTo2Chars(ballVelocity.x, 0);      stream.Serialize( ref char1);
				char1 = StaticVariables.FloatTo2Chars(ballVelocity.x, 1);      stream.Serialize( ref char1);
				char1 = StaticVariables.FloatTo2Chars(ballVelocity.z, 0);      stream.Serialize( ref char1);
				char1 = StaticVariables.FloatTo2Chars(ballVelocity.z, 1);      stream.Serialize( ref char1);

				char1 = StaticVariables.FloatTo2Chars(ballAngularVelocity.x, 0);   stream.Serialize( ref char1);
				char1 = StaticVariables.FloatTo2Chars(ballAngularVelocity.x, 1);   stream.Serialize( ref char1);
				char1 = StaticVariables.FloatTo2Chars(ballAngularVelocity.y, 0);   stream.Serialize( ref char1);
				char1 = StaticVariables.FloatTo2Chars(ballAngularVelocity.y, 1);   stream.Serialize( ref char1);
				char1 = StaticVariables.FloatTo2Chars(ballAngularVelocity.z, 0);   stream.Serialize( ref char1);
				char1 = StaticVariables.FloatTo2Chars(ballAngularVelocity.z, 1);   stream.Serialize( ref char1);
			}

			// Rotation is sent as four single chars in x, y, z, w order.
			if (isSpectator)
			{
				var ballRotation = GameManager.instance.ballObject.transform.rotation;
				char1 = StaticVariables.FloatTo1Char(ballRotation.x);              stream.Serialize( ref char1);
				char1 = StaticVariables.FloatTo1Char(ballRotation.y);              stream.Serialize( ref char1);
				char1 = StaticVariables.FloatTo1Char(ballRotation.z);              stream.Serialize( ref char1);
				char1 = StaticVariables.FloatTo1Char(ballRotation.w);              stream.Serialize( ref char1);
			}

			var short1 = (short)0;
			// Sends the msec of the player whose object is heroObject, truncated to short; 0 is
			// sent when no player matches.
			for (var i = 0; i < maxplayers; i++)
			{
				var player = GameManager.instance.players[i];

				if (player != null && player.exist && player.@object && player.@object == heroObject)
				{
					short1 = (short)player.msec;
					break;
				}
			}

			stream.Serialize( ref short1);

			for (var i = 0; i < maxplayers; i++)
			{
				var player = GameManager.instance.players[i];
				// Only existing players with an object on team 0 or Team.Blue are serialized; the
				// reading and buffering loops repeat the same filter.
				if (player != null && player.exist && player.@object)
				if (player.team == 0 || player.team == Team.Blue)
				{
					// The NetworkManager entry is refreshed from the live object first, so it
					// serves as the staging copy the stream serializes by ref.
					networkPlayers[i].position = player.@object.transform.position;
					networkPlayers[i].jumpStatus = player.jumpStatus;
					networkPlayers[i].fireStatus = player.fireStatus;


					// Position.

					if (player.@object == heroObject || fullState || isSpectator)
					{
						char1 = StaticVariables.FloatTo2Chars(networkPlayers[i].position.x, 0);                 stream.Serialize( ref char1);
						char1 = StaticVariables.FloatTo2Chars(networkPlayers[i].position.x, 1);                 stream.Serialize( ref char1);
						char1 = StaticVariables.FloatTo2Chars(networkPlayers[i].position.z, 0);                 stream.Serialize( ref char1);
						char1 = StaticVariables.FloatTo2Chars(networkPlayers[i].position.z, 1);                 stream.Serialize( ref char1);
						stream.Serialize( ref networkPlayers[i].jumpStatus);
						stream.Serialize( ref networkPlayers[i].fireStatus);
					}

					var controller = (HeroController)null;

					// Speed horizontal, speed vertical & knock back.
					if (!isSpectator)
					{
						// Without a HeroController, the values already held in networkPlayers[i]
						// are sent unchanged.
						controller = player.@object.GetComponent<HeroController>();
						if (controller != null)
						{
							networkPlayers[i].speedHorizontal = controller.speedHorizontal;
							networkPlayers[i].speedVertical = controller.speedVertical;
							networkPlayers[i].knockBackX = controller.knockBack.x;
							networkPlayers[i].knockBackZ = controller.knockBack.z;
							networkPlayers[i].kickWaitTimer = controller.kickWaitTimer;
							networkPlayers[i].canJump = controller.canJump;
							networkPlayers[i].canIncreaseJump = controller.canIncreaseJump;
						}

						char1 = StaticVariables.FloatTo2Chars(networkPlayers[i].speedHorizontal , 0);           stream.Serialize( ref char1);
						char1 = StaticVariables.FloatTo2Chars(networkPlayers[i].speedHorizontal , 1);           stream.Serialize( ref char1);
						char1 = StaticVariables.FloatTo2Chars(networkPlayers[i].speedVertical , 0);             stream.Serialize( ref char1);
						char1 = StaticVariables.FloatTo2Chars(networkPlayers[i].speedVertical , 1);             stream.Serialize( ref char1);

						// For example, knock-back (0.005, -0.02) sends the flag and both values,
						// while (0.005, 0.009) sends only a false flag and the client sets both to
						// 0.
						sendKnockBack = Mathf.Abs(networkPlayers[i].knockBackX) >= 0.01f || Mathf.Abs(networkPlayers[i].knockBackZ) >= 0.01f;
						stream.Serialize( ref sendKnockBack);
						if (sendKnockBack)
						{
							char1 = StaticVariables.FloatTo2Chars(networkPlayers[i].knockBackX , 0);                stream.Serialize( ref char1);
							char1 = StaticVariables.FloatTo2Chars(networkPlayers[i].knockBackX , 1);                stream.Serialize( ref char1);
							char1 = StaticVariables.FloatTo2Chars(networkPlayers[i].knockBackZ , 0);                stream.Serialize( ref char1);
							char1 = StaticVariables.FloatTo2Chars(networkPlayers[i].knockBackZ , 1);                stream.Serialize( ref char1);
						}

						// The timer is sent only while below kickWaitTime; after that, only the
						// false flag goes out.
						sendKickWaitTimer = networkPlayers[i].kickWaitTimer < StaticVariables.kickWaitTime;
						stream.Serialize( ref sendKickWaitTimer);
						if (sendKickWaitTimer)
						{
							char1 = StaticVariables.FloatTo2Chars(networkPlayers[i].kickWaitTimer , 0);           stream.Serialize( ref char1);
							char1 = StaticVariables.FloatTo2Chars(networkPlayers[i].kickWaitTimer , 1);           stream.Serialize( ref char1);
						}

						stream.Serialize( ref networkPlayers[i].canJump);
						stream.Serialize( ref networkPlayers[i].canIncreaseJump);
					}


					if (player.@object != heroObject && !isSpectator)
					{
						if (controller != null)
						{
							// Input is reduced to two bits: any non-zero input sets
							// inputHorizontalB, and only exactly 1 sets inputHorizontalValue, so
							// -1 encodes as (true, false).
							networkPlayers[i].inputHorizontalB = controller.inputHorizontal != 0;
							networkPlayers[i].inputHorizontalValue = controller.inputHorizontal == 1;
						}
						else
							networkPlayers[i].inputHorizontalB = false;
						stream.Serialize( ref networkPlayers[i].inputHorizontalB);
						if (networkPlayers[i].inputHorizontalB)
							stream.Serialize( ref networkPlayers[i].inputHorizontalValue);
					}
				}
			}
		}
		else if (stream.isReading && Network.isClient)
		{
			stream.Serialize( ref fullState);

			stream.Serialize( ref char1);     stream.Serialize( ref char2);     ballPosition.x = StaticVariables.Char2ToFloat(char1, char2);
			stream.Serialize( ref char1);     stream.Serialize( ref char2);     ballPosition.z = StaticVariables.Char2ToFloat(char1, char2);
			// A puck ball uses hockeyPuckHeight. Every other ball, and a negative
			// currentBallIndex, uses ballHeight.
			ballPosition.y = GameManager.instance.currentBallIndex >= 0 && (StaticVariables.balls[GameManager.instance.currentBallIndex] == "Puck" || StaticVariables.balls[GameManager.instance.currentBallIndex] == "Fire Puck") ? StaticVariables.hockeyPuckHeight : StaticVariables.ballHeight;

			if (!isSpectator)
			{
				stream.Serialize( ref char1);     stream.Serialize( ref char2);     ballVelocityX = StaticVariables.Char2ToFloat(char1, char2);
				stream.Serialize( ref char1);     stream.Serialize( ref char2);     ballVelocityZ = StaticVariables.Char2ToFloat(char1, char2);

				stream.Serialize( ref char1);     stream.Serialize( ref char2);     ballAngularVelocity.x = StaticVariables.Char2ToFloat(char1, char2);
				stream.Serialize( ref char1);     stream.Serialize( ref char2);     ballAngularVelocity.y = StaticVariables.Char2ToFloat(char1, char2);
				stream.Serialize( ref char1);     stream.Serialize( ref char2);     ballAngularVelocity.z = StaticVariables.Char2ToFloat(char1, char2);      
			}

			if (isSpectator)
			{
				stream.Serialize( ref char1);     ballRotation.x = StaticVariables.Char1ToFloat(char1);
				stream.Serialize( ref char1);     ballRotation.y = StaticVariables.Char1ToFloat(char1);
				stream.Serialize( ref char1);     ballRotation.z = StaticVariables.Char1ToFloat(char1);
				stream.Serialize( ref char1);     ballRotation.w = StaticVariables.Char1ToFloat(char1);
			}

			var short1 = (short)0;
			stream.Serialize( ref short1);


			for (var i = 0; i < maxplayers; i++)
			{
				var player = GameManager.instance.players[i];
				if (player != null && player.exist && player.@object)
				if (player.team == 0 || player.team == Team.Blue)
				{
					// Position.
					if (player.@object == heroObject || fullState || isSpectator)
					{
						stream.Serialize( ref char1);      stream.Serialize( ref char2);      networkPlayers[i].position.x = StaticVariables.Char2ToFloat(char1, char2);
						stream.Serialize( ref char1);      stream.Serialize( ref char2);      networkPlayers[i].position.z = StaticVariables.Char2ToFloat(char1, char2);
						// Height and facing are not on the wire; every received position gets
						// heroHeight and a rotationY of -90.
						networkPlayers[i].position.y = StaticVariables.heroHeight;
						networkPlayers[i].rotationY = -90;
						stream.Serialize( ref networkPlayers[i].jumpStatus);
						stream.Serialize( ref networkPlayers[i].fireStatus);
					}


					// Speed horizontal, speed vertical & knock back.
					if (!isSpectator)
					{
						stream.Serialize( ref char1);      stream.Serialize( ref char2);      networkPlayers[i].speedHorizontal = StaticVariables.Char2ToFloat(char1, char2);
						stream.Serialize( ref char1);      stream.Serialize( ref char2);      networkPlayers[i].speedVertical = StaticVariables.Char2ToFloat(char1, char2);

						stream.Serialize( ref sendKnockBack);
						if (sendKnockBack)
						{
							stream.Serialize( ref char1);      stream.Serialize( ref char2);      networkPlayers[i].knockBackX = StaticVariables.Char2ToFloat(char1, char2);
							stream.Serialize( ref char1);      stream.Serialize( ref char2);      networkPlayers[i].knockBackZ = StaticVariables.Char2ToFloat(char1, char2);
						}
						else
						{
							// A false flag means the host's knock-back was under 0.01 on both
							// axes, so it is taken as zero.
							networkPlayers[i].knockBackX = 0;
							networkPlayers[i].knockBackZ = 0;
						}

						stream.Serialize( ref sendKickWaitTimer);
						if (sendKickWaitTimer)
						{
							stream.Serialize( ref char1);      stream.Serialize( ref char2);      networkPlayers[i].kickWaitTimer = StaticVariables.Char2ToFloat(char1, char2);
						}
						else
							networkPlayers[i].kickWaitTimer = StaticVariables.kickWaitTime + 1;

						stream.Serialize( ref networkPlayers[i].canJump);
						stream.Serialize( ref networkPlayers[i].canIncreaseJump);
					}


					if (player.@object != heroObject && !isSpectator)
					{
						stream.Serialize( ref networkPlayers[i].inputHorizontalB);
						if (networkPlayers[i].inputHorizontalB)
							stream.Serialize( ref networkPlayers[i].inputHorizontalValue);
					}
				}
			}


			var bufferedStates = NetworkManager.instance.bufferedStates;

			if (bufferedStates == null || bufferedStates.Length == 0)
				return;

			// A bit hacky but better than creating a new object every time.
			var temporaryState = bufferedStates[bufferedStates.Length - 1];

			// Rotates the array by one: the last (oldest) object is reused as index 0 and the rest
			// move up, so index 0 is always the newest packet. For example, [A,B,C,D] becomes
			// [D,A,B,C] and D is overwritten.
			for (var i = bufferedStates.Length - 1; i > 0; i--)
				bufferedStates[i] = bufferedStates[i - 1];

			bufferedStates[0] = temporaryState;

			temporaryState.timestamp = info.timestamp;
			temporaryState.ballPosition = ballPosition;
			temporaryState.ballRotation = ballRotation;
			temporaryState.ballVelocityX = ballVelocityX;
			temporaryState.ballVelocityZ = ballVelocityZ;
			temporaryState.ballAngularVelocity = ballAngularVelocity;
			temporaryState.msec = short1;


			temporaryState.fullState = fullState;

			// Only players that pass the filter are copied; other slots keep whatever the reused
			// object held from an older packet.
			for (var i = 0; i < maxplayers; i++)
			{
				var player = GameManager.instance.players[i];
				if (player != null && player.exist && player.@object)
				if (player.team == 0 || player.team == Team.Blue)
				{
					var state = temporaryState.players[i];
					var networkState = networkPlayers[i];
					state.position = networkState.position;
					state.jumpStatus = networkState.jumpStatus;
					state.fireStatus = networkState.fireStatus;
					state.speedHorizontal = networkState.speedHorizontal;
					state.speedVertical = networkState.speedVertical;
					state.inputHorizontalB = networkState.inputHorizontalB;
					state.inputHorizontalValue = networkState.inputHorizontalValue;
					state.knockBackX = networkState.knockBackX;
					state.knockBackZ = networkState.knockBackZ;
					state.kickWaitTimer = networkState.kickWaitTimer;
					state.canJump = networkState.canJump;
					state.canIncreaseJump = networkState.canIncreaseJump;
				}
			}

			// validStateCount counts filled slots up to the buffer length, and only slots 0 to
			// validStateCount - 1 are passed to ShellsortStates.
			NetworkManager.instance.validStateCount = Mathf.Min(NetworkManager.instance.validStateCount + 1, bufferedStates.Length);
			NetworkManager.instance.ShellsortStates(bufferedStates, 0, NetworkManager.instance.validStateCount - 1);
		}
	}

	public virtual void ServerOnlyScopeNewViewID2()
	{

		if (Network.isServer && _netView != null)
		{
			for (var i = 0; i < Network.connections.Length; i++)
				_netView.SetScope(Network.connections[i], false);
		}

	}
}
