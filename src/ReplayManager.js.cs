/*
 * Records a running match into bytes and plays such bytes back by driving the game's own managers.
 * While recording, positions are sampled at recordRate per second into a frames stream. Discrete
 * events such as roster, scores, chat, stats and shirts go into a separate functions stream, each
 * stamped with the frame count at which it happened, and StopRecording joins a 13-byte header and
 * both streams. Playback splits a file back into the two streams. Each tick first executes every
 * function stamped with the current frame, then decodes one frame into NetworkManager's buffered
 * states. Seeking re-runs frames in winding mode, and goal jumps scan the functions stream for
 * score rises.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

/// <summary>
/// A script componet which is attached to ReplayManager gameobject. It is the heart of the replay feature. It records and plays the replays.
/// </summary>
[Serializable]
public class ReplayManager : MonoBehaviour
{
	/// <summary>
	/// Frames per second, used both to pace sampling while recording and to pace frame reads during
	/// playback. It is not written into the file, so playback assumes the same rate. At 20 one
	/// frame spans 0.05 s, and goal jumps rewind 3 × 20 = 60 frames.
	/// </summary>
	[NonSerialized]
	public int recordRate;

	[NonSerialized]
	public bool isRecording;

	[NonSerialized]
	public bool isPlaying;

	/// <summary>
	/// While recording, this is the number of frames written so far, which also stamps each
	/// function record. During playback it is the index of the next frame to decode, compared
	/// against those stamps.
	/// </summary>
	[NonSerialized]
	public uint currentFrame;

	/// <summary>
	/// Frame count read from a loaded file's header; it holds 1 until a replay is loaded.
	/// </summary>
	[NonSerialized]
	public uint framesCount;

	[NonSerialized]
	public bool isPaused;

	[NonSerialized]
	public bool isPlayEnded;

	/// <summary>
	/// Set while GoToFrame fast-forwards: PlayingService then skips its timer and advances exactly
	/// one frame per call, and chat records are read but not shown.
	/// </summary>
	[NonSerialized]
	public bool isWinding;

	/// <summary>
	/// Recording buffer of the functions stream, held as a list of small byte[] chunks that
	/// StopRecording flattens; null outside recording.
	/// </summary>
	[NonSerialized]
	public Array replayFuncsBytesArray;

	/// <summary>
	/// Flat functions stream of a loaded replay, consumed in order through replayFuncsBytesIndex.
	/// </summary>
	[NonSerialized]
	public byte[] replayFuncsBytes;

	[NonSerialized]
	public uint replayFuncsBytesIndex;

	/// <summary>
	/// Recording buffer of the frames stream, one chunk per encoded value.
	/// </summary>
	[NonSerialized]
	public Array replayFramesBytesArray;

	/// <summary>
	/// Flat frames stream of a loaded replay. replayFramesBytesIndex moves forward by one whole
	/// frame per decoded frame and returns to 0 on a backward seek.
	/// </summary>
	[NonSerialized]
	public byte[] replayFramesBytes;

	[NonSerialized]
	public uint replayFramesBytesIndex;

	/// <summary>
	/// Local player created for playback with team ReplaySpec; GoToFrame repositions its object
	/// when a seek changes stadium.
	/// </summary>
	[NonSerialized]
	public CPlayer playerSpectator;

	/// <summary>
	/// Multiplies Time.deltaTime in PlayingService, so 2 makes the 0.05 s period elapse twice as
	/// fast; still at most one frame is read per Update.
	/// </summary>
	[NonSerialized]
	public float playingSpeed;

	/// <summary>
	/// Download used by LoadReplayFromWeb; isWwwLoading is true from its start until it finishes.
	/// </summary>
	[NonSerialized]
	public WWW wwwReplay;

	[NonSerialized]
	public bool isWwwLoading;

	/// <summary>
	/// Shirt codes reapplied by GoToFrame after every seek, red for this field and blue for the
	/// next.
	/// </summary>
	[NonSerialized]
	public string lastRedShirtCode;

	[NonSerialized]
	public string lastBlueShirtCode;

	/// <summary>
	/// Complete replay file produced by StopRecording outside the web player; replaced on each
	/// stop.
	/// </summary>
	[NonSerialized]
	public byte[] saveBytes;

	/// <summary>
	/// Singleton set by the first Awake; later copies destroy their game object.
	/// </summary>
	[NonSerialized]
	public static ReplayManager instance;

	/// <summary>
	/// Seconds accumulated toward the next frame. It is shared by recording, which adds real time,
	/// and playback, which adds scaled frame time, and is reset by StartRecording and LoadReplay.
	/// </summary>
	private double timer;

	/// <summary>
	/// Real time of the previous RecordingService call, so each call adds only the real time
	/// elapsed since then, independent of Time.timeScale.
	/// </summary>
	private double lastRealTimeSinceStartup;

	/// <summary>
	/// Format version read from the loaded file. FunctionExecution and BuildReplayGoalFrames use it
	/// to pick record layouts: version 1 has a shorter func 0, and version 3 and up add a field to
	/// func 18.
	/// </summary>
	[NonSerialized]
	public int replayVersion;

	/// <summary>
	/// True once the current match in Play status has been dealt with by AutomaticRecordingService,
	/// whether or not recording began; cleared whenever the game leaves Play.
	/// </summary>
	[NonSerialized]
	private bool autoRecordMatchHandled;

	/// <summary>
	/// Stats status seen on the previous Update, used to catch the change from 2 to 1; -1 when not
	/// recording.
	/// </summary>
	[NonSerialized]
	private int lastObservedStatsStatus = -1;

	/// <summary>
	/// Scorer name and scores as last seen by CaptureScorerName. The -1 scores mean none seen yet,
	/// so the first check after StartRecording always counts as a score change.
	/// </summary>
	[NonSerialized]
	private string lastRecordedScorerName = string.Empty;

	[NonSerialized]
	private int lastRecordedScoreRed = -1;

	[NonSerialized]
	private int lastRecordedScoreBlue = -1;

	/// <summary>
	/// Defaults to 20 frames per second, a 0.05 s frame period, and a frame count of 1.
	/// </summary>
	public ReplayManager()
	{
		this.recordRate = 20;
		this.framesCount = 1u;
		this.playingSpeed = 1f;
		this.lastRedShirtCode = string.Empty;
		this.lastBlueShirtCode = string.Empty;
	}

	/// <summary>
	/// Keeps one instance across scene loads. The PlayerPrefs flag makes the off default for
	/// auto-recording apply only once: the first run writes autoRecordReplays as 0 and marks it
	/// done, so a later choice by the user is not overwritten.
	/// </summary>
	public virtual void Awake()
	{
		if (!instance)
		{
			instance = this;
		}
		else
		{
			UnityEngine.Object.Destroy(gameObject);
		}
		UnityEngine.Object.DontDestroyOnLoad(gameObject);
		if (PlayerPrefs.GetInt("autoRecordReplaysDefaultOffApplied", 0) == 0)
		{
			PlayerPrefs.SetInt("autoRecordReplays", 0);
			PlayerPrefs.SetInt("autoRecordReplaysDefaultOffApplied", 1);
			PlayerPrefs.Save();
		}
	}

	public virtual void Start()
	{
	}

	/// <summary>
	/// During playback, physics gravity is zeroed and the time scale follows pause, 0 when paused.
	/// PlayingService runs only when unpaused. The three recording helpers run every frame and
	/// return early themselves when they do not apply.
	/// </summary>
	public virtual void Update()
	{
		if (isPlaying)
		{
			Physics.gravity = Vector3.zero;
			if (isPaused)
			{
				Time.timeScale = 0f;
			}
			else
			{
				Time.timeScale = 1f;
			}
		}
		if (!isPaused)
		{
			PlayingService();
		}
		AutomaticRecordingService();
		CaptureScorerName();
		CaptureFinalStatsOnMatchEnd();
	}

	/// <summary>
	/// LateUpdate runs after every Update of the frame, so records logged by the helpers in this
	/// frame's Update carry the same frame number as the positions sampled here and are applied
	/// before them on playback.
	/// </summary>
	public virtual void LateUpdate()
	{
		RecordingService();
	}

	public virtual void RecordingService()
	{
		if (isRecording)
		{
			// Elapsed real time is used, so recording keeps its pace whatever the time scale is.
			timer += Time.realtimeSinceStartup - lastRealTimeSinceStartup;
			if (timer >= 1f / (float)recordRate)
			{
				// One period is consumed per call. If a whole extra period is still owed, the
				// backlog is dropped rather than caught up, since only one frame is written per
				// call. For example, at 20 fps a 0.12 s hitch leaves 0.12 - 0.05 = 0.07, still at
				// least 0.05, so the timer becomes 0.
				timer -= 1f / (float)recordRate;
				if (timer >= 1f / (float)recordRate)
				{
					timer = 0.0;
				}
				// Players are counted first so the frame state can be sized. Only slots that
				// exist, have a game object and are on Red or Blue take part. Playback selects
				// players with the same test, in slot order, to know how many 5-byte entries each
				// frame holds.
				int playersCount = 0;
				for (int i = 0; i < GameManager.instance.players.Length; i++)
				{
					if (GameManager.instance.players[i].exist && GameManager.instance.players[i].@object && (GameManager.instance.players[i].team == Team.Red || GameManager.instance.players[i].team == Team.Blue))
					{
						playersCount++;
					}
				}
				CReplayFrameState cReplayFrameState = new CReplayFrameState(playersCount);
				int stateIndex = 0;
				// The second pass fills entries in ascending slot order, the order PlayingService
				// reads them back.
				for (int i = 0; i < GameManager.instance.players.Length && stateIndex < playersCount; i++)
				{
					if (GameManager.instance.players[i].exist && GameManager.instance.players[i].@object && (GameManager.instance.players[i].team == Team.Red || GameManager.instance.players[i].team == Team.Blue))
					{
						cReplayFrameState.players[stateIndex].position = GameManager.instance.players[i].@object.transform.position;
						cReplayFrameState.players[stateIndex].rotationY = GameManager.instance.players[i].@object.transform.rotation.eulerAngles.y;
						cReplayFrameState.players[stateIndex].kickStatus = GameManager.instance.players[i].fireStatus;
						stateIndex++;
					}
				}
				cReplayFrameState.ballPosition = GameManager.instance.ballObject.transform.position;
				cReplayFrameState.ballRotation = GameManager.instance.ballObject.transform.rotation;
				// While stats are running (status 2), every frame also logs a stats snapshot,
				// stamped with the number of the frame about to be written.
				if (StatsManager.instance != null && StatsManager.instance.status == 2)
				{
					RecordStatsSnapshot();
				}
				AddFrameState(cReplayFrameState);
			}
			// Updated only while recording; StartRecording resets it so the first interval is
			// measured from the start.
			lastRealTimeSinceStartup = Time.realtimeSinceStartup;
		}
	}

	public virtual void StartRecording()
	{
		// Restarting first finalizes the previous recording, so its bytes reach saveBytes or the
		// page.
		if (isRecording)
		{
			StopRecording();
		}
		// Recording is refused during playback.
		if (!isPlaying)
		{
			isRecording = true;
			replayFuncsBytesArray = new Array();
			replayFramesBytesArray = new Array();
			lastRecordedScorerName = string.Empty;
			lastRecordedScoreRed = -1;
			lastRecordedScoreBlue = -1;
			// Every record below is stamped with frame 0, so playback applies this full initial
			// snapshot before reading the first frame.
			currentFrame = 0u;
			// The initial snapshot goes in this order: server name (9), match setup (0), score
			// state (5), clock (6), each existing player (1 and 24), both shirt codes (11), then
			// stats when running. FunctionExecution reads each parameter by the width its runtime
			// type gives here, so changing a parameter's type changes the file layout.
			CReplayFunc replayFunc = new CReplayFunc(9);
			replayFunc.@params.Add(StaticVariables.connectedServerName);
			AddReplayFunc(replayFunc);
			CReplayFunc replayFunc2 = new CReplayFunc(0);
			replayFunc2.@params.Add(GameManager.instance.currentBallIndex);
			replayFunc2.@params.Add(GameManager.instance.currentStadiumIndex);
			replayFunc2.@params.Add(GameManager.instance.scoreLimit);
			replayFunc2.@params.Add(GameManager.instance.timeLimit);
			// Enum values are narrowed so they take a single byte in the record.
			replayFunc2.@params.Add(Convert.ToByte(GameManager.instance.gameStatus));
			replayFunc2.@params.Add(GameManager.instance.countdownTimer);
			AddReplayFunc(replayFunc2);
			CReplayFunc replayFunc3 = new CReplayFunc(5);
			replayFunc3.@params.Add(GameManager.instance.scoreRed);
			replayFunc3.@params.Add(GameManager.instance.scoreBlue);
			replayFunc3.@params.Add(GameManager.instance.isAfterGoal);
			replayFunc3.@params.Add(GameManager.instance.isAtCenter);
			replayFunc3.@params.Add(GameManager.instance.isAfterGame);
			replayFunc3.@params.Add(GameManager.instance.isOvertime);
			replayFunc3.@params.Add(GameManager.instance.lastGoalRed);
			AddReplayFunc(replayFunc3);
			CReplayFunc replayFunc4 = new CReplayFunc(6);
			replayFunc4.@params.Add(GameManager.instance.time);
			AddReplayFunc(replayFunc4);
			// Every existing slot is recorded with its own index, spectators included, so playback
			// rebuilds the roster at the same indices.
			for (int i = 0; i < GameManager.instance.players.Length; i++)
			{
				CPlayer cPlayer = GameManager.instance.players[i];
				if (cPlayer.exist)
				{
					CReplayFunc replayFunc5 = new CReplayFunc(1);
					replayFunc5.@params.Add(Convert.ToByte(i));
					replayFunc5.@params.Add(Convert.ToByte(cPlayer.team));
					replayFunc5.@params.Add(cPlayer.nick);
					replayFunc5.@params.Add(cPlayer.countryCode);
					replayFunc5.@params.Add(cPlayer.isAdmin);
					AddReplayFunc(replayFunc5);
					CReplayFunc replayFunc6 = new CReplayFunc(24);
					// Here the index stays an int and takes four bytes, unlike in func 1; func
					// 24's reader expects 4 + 4 + 4 bytes.
					replayFunc6.@params.Add(i);
					replayFunc6.@params.Add(cPlayer.currentItem);
					replayFunc6.@params.Add(cPlayer.currentShirtNumber);
					instance.AddReplayFunc(replayFunc6);
				}
			}
			// The bool selects red (true) or blue (false).
			CReplayFunc replayFunc7 = new CReplayFunc(11);
			replayFunc7.@params.Add(true);
			replayFunc7.@params.Add(GameManager.instance.teamRedShirtCode);
			AddReplayFunc(replayFunc7);
			CReplayFunc replayFunc8 = new CReplayFunc(11);
			replayFunc8.@params.Add(false);
			replayFunc8.@params.Add(GameManager.instance.teamBlueShirtCode);
			AddReplayFunc(replayFunc8);
			// If stats are already running, their player list, goal times and a snapshot are
			// written, so playback starts with the same stats. lastObservedStatsStatus is set so
			// that a later end of stats is detected.
			if (StatsManager.instance.status == 2)
			{
				CReplayFunc replayFunc9 = new CReplayFunc(14);
				AddReplayFunc(replayFunc9);
				for (int j = 0; j < StatsManager.instance.statPlayers.length; j++)
				{
					CStatPlayer cStatPlayer = StatsManager.instance.statPlayers[j] as CStatPlayer;
					CReplayFunc replayFunc10 = new CReplayFunc(16);
					replayFunc10.@params.Add(cStatPlayer.nick);
					replayFunc10.@params.Add(cStatPlayer.countryCode);
					replayFunc10.@params.Add(Convert.ToByte(cStatPlayer.team));
					replayFunc10.@params.Add(Convert.ToByte(cStatPlayer.playerIndex));
					AddReplayFunc(replayFunc10);
				}
				for (int k = 0; k < StatsManager.instance.goalTimes.length; k++)
				{
					CReplayFunc replayFunc11 = new CReplayFunc(17);
					// The goal index is narrowed to short, which func 17's reader takes as two
					// bytes.
					replayFunc11.@params.Add(Convert.ToInt16((StatsManager.instance.goalTimes[k] as CGoalTime).index));
					replayFunc11.@params.Add((StatsManager.instance.goalTimes[k] as CGoalTime).time);
					AddReplayFunc(replayFunc11);
				}
				RecordStatsSnapshot();
				lastObservedStatsStatus = StatsManager.instance.status;
			}
			timer = 0.0;
			lastRealTimeSinceStartup = Time.realtimeSinceStartup;
		}
	}

	public virtual void StopRecording()
	{
		if (isRecording)
		{
			isRecording = false;
			int totalLength = 0;
			int writeIndex = 0;
			// The header is built in hex-like text and converted back, giving 13 bytes. These are
			// 'hgr' at one byte per character, a 2-byte version, a 4-byte frame count from
			// currentFrame, and a 4-byte functions length that LoadReplay uses to split the
			// streams.
			string header = string.Empty;
			header += StringToHexLikeString("hgr", false);
			header += BytesToHexLikeString(BitConverter.GetBytes(Convert.ToUInt16(StaticVariables.replayVersion)));
			header += BytesToHexLikeString(BitConverter.GetBytes(Convert.ToUInt32(currentFrame)));
			header += BytesToHexLikeString(BitConverter.GetBytes(Convert.ToUInt32(CountArrayBytes(replayFuncsBytesArray))));
			byte[] headerBytes = HexLikeStringToBytes(header);
			int headerEnd = totalLength + headerBytes.Length;
			byte[] funcsBytes = ArrayBytesToBytes(replayFuncsBytesArray);
			int funcsEnd = headerEnd + funcsBytes.Length;
			byte[] framesBytes = ArrayBytesToBytes(replayFramesBytesArray);
			// The output is the header, then the functions stream, then the frames stream. The
			// frames stream has no length field and runs to the end of the file.
			byte[] replayBytes = new byte[funcsEnd + framesBytes.Length];
			for (int i = 0; i < headerBytes.Length; i++)
			{
				replayBytes[writeIndex++] = headerBytes[i];
			}
			for (int j = 0; j < funcsBytes.Length; j++)
			{
				replayBytes[writeIndex++] = funcsBytes[j];
			}
			for (int k = 0; k < framesBytes.Length; k++)
			{
				replayBytes[writeIndex++] = framesBytes[k];
			}
			// In the web player the bytes go to the host page as hex-like text through
			// Application.ExternalCall; elsewhere they are kept in saveBytes.
			if (Application.isWebPlayer)
			{
				string value = BytesToHexLikeString(replayBytes);
				Application.ExternalCall("SetReplayBytesToFlash", value);
			}
			else
			{
				saveBytes = replayBytes;
			}
			((CollectionBase)replayFuncsBytesArray).Clear();
			// The chunk lists are dropped here, so AddReplayFunc and AddFrameState need a new
			// StartRecording before they are used again.
			replayFuncsBytesArray = null;
			((CollectionBase)replayFramesBytesArray).Clear();
			replayFramesBytesArray = null;
		}
	}

	public virtual void AddReplayFunc(CReplayFunc replayFunc)
	{
		// Each record starts with the current frame number as a 4-byte uint and the one-byte id.
		// The parameters follow in order with no separators or type tags, so the reader must know
		// the layout for each id.
		byte[] value = BitConverter.GetBytes(Convert.ToUInt32(currentFrame));
		replayFuncsBytesArray.Add(value);
		value = new byte[1]
		{
			replayFunc.id
		};
		replayFuncsBytesArray.Add(value);
		if (replayFunc.@params == null)
		{
			return;
		}
		for (int i = 0; i < replayFunc.@params.length; i++)
		{
			// Width follows the parameter's runtime type: byte and bool take one byte, short and
			// ushort two, int and uint four, and float and double four as a float. A value of any
			// other type adds no bytes at all.
			Type paramType = replayFunc.@params[i].GetType();
			if (RuntimeServices.EqualityOperator(paramType, typeof(byte)) || RuntimeServices.EqualityOperator(paramType, typeof(bool)))
			{
				value = new byte[1]
				{
					Convert.ToByte(replayFunc.@params[i])
				};
				replayFuncsBytesArray.Add(value);
			}
			else if (RuntimeServices.EqualityOperator(paramType, typeof(short)))
			{
				value = BitConverter.GetBytes(Convert.ToInt16(replayFunc.@params[i]));
				replayFuncsBytesArray.Add(value);
			}
			else if (RuntimeServices.EqualityOperator(paramType, typeof(ushort)))
			{
				value = BitConverter.GetBytes(Convert.ToUInt16(replayFunc.@params[i]));
				replayFuncsBytesArray.Add(value);
			}
			else if (RuntimeServices.EqualityOperator(paramType, typeof(int)))
			{
				value = BitConverter.GetBytes(Convert.ToInt32(replayFunc.@params[i]));
				replayFuncsBytesArray.Add(value);
			}
			else if (RuntimeServices.EqualityOperator(paramType, typeof(uint)))
			{
				value = BitConverter.GetBytes(Convert.ToUInt32(replayFunc.@params[i]));
				replayFuncsBytesArray.Add(value);
			}
			else if (RuntimeServices.EqualityOperator(paramType, typeof(float)) || RuntimeServices.EqualityOperator(paramType, typeof(double)))
			{
				// Doubles are narrowed to float and lose precision.
				value = BitConverter.GetBytes(Convert.ToSingle(replayFunc.@params[i]));
				replayFuncsBytesArray.Add(value);
			}
			else if (RuntimeServices.EqualityOperator(paramType, typeof(string)))
			{
				// A string is a 2-byte character count followed by two bytes per character, high
				// byte first. For "Ab" that is count 2, then 0, 65, 0, 98. The body is skipped for
				// an empty string because HexLikeStringToBytes returns null for text under two
				// letters.
				value = BitConverter.GetBytes(Convert.ToUInt16(Convert.ToString(replayFunc.@params[i]).Length));
				replayFuncsBytesArray.Add(value);
				if (Convert.ToString(replayFunc.@params[i]).Length > 0)
				{
					replayFuncsBytesArray.Add(HexLikeStringToBytes(StringToHexLikeString(replayFunc.@params[i] as string, true)));
				}
			}
		}
	}

	public virtual void AddFrameState(CReplayFrameState replayFrameState)
	{
		// Each player takes five bytes: x and z as two characters each from FloatTo2Chars (parts 0
		// and 1), then the kick status, which PlayingService reads back as one byte. Height and
		// rotation are not written. The ball adds eight bytes: x and z as two characters each, and
		// its four rotation components as one character each. With 4 players a frame is 4 × 5 + 8
		// = 28 bytes.
		for (int i = 0; i < replayFrameState.players.Length; i++)
		{
			char c = StaticVariables.FloatTo2Chars(replayFrameState.players[i].position.x, 0);
			// Only the low 8 bits of each char survive the cast to byte.
			byte[] value = new byte[1]
			{
				(byte)c
			};
			replayFramesBytesArray.Add(value);
			c = StaticVariables.FloatTo2Chars(replayFrameState.players[i].position.x, 1);
			value = new byte[1]
			{
				(byte)c
			};
			replayFramesBytesArray.Add(value);
			c = StaticVariables.FloatTo2Chars(replayFrameState.players[i].position.z, 0);
			value = new byte[1]
			{
				(byte)c
			};
			replayFramesBytesArray.Add(value);
			c = StaticVariables.FloatTo2Chars(replayFrameState.players[i].position.z, 1);
			value = new byte[1]
			{
				(byte)c
			};
			replayFramesBytesArray.Add(value);
			value = BitConverter.GetBytes(replayFrameState.players[i].kickStatus);
			replayFramesBytesArray.Add(value);
		}
		char c2 = StaticVariables.FloatTo2Chars(replayFrameState.ballPosition.x, 0);
		byte[] value2 = new byte[1]
		{
			(byte)c2
		};
		replayFramesBytesArray.Add(value2);
		c2 = StaticVariables.FloatTo2Chars(replayFrameState.ballPosition.x, 1);
		value2 = new byte[1]
		{
			(byte)c2
		};
		replayFramesBytesArray.Add(value2);
		c2 = StaticVariables.FloatTo2Chars(replayFrameState.ballPosition.z, 0);
		value2 = new byte[1]
		{
			(byte)c2
		};
		replayFramesBytesArray.Add(value2);
		c2 = StaticVariables.FloatTo2Chars(replayFrameState.ballPosition.z, 1);
		value2 = new byte[1]
		{
			(byte)c2
		};
		replayFramesBytesArray.Add(value2);
		c2 = StaticVariables.FloatTo1Char(replayFrameState.ballRotation.x);
		value2 = new byte[1]
		{
			(byte)c2
		};
		replayFramesBytesArray.Add(value2);
		c2 = StaticVariables.FloatTo1Char(replayFrameState.ballRotation.y);
		value2 = new byte[1]
		{
			(byte)c2
		};
		replayFramesBytesArray.Add(value2);
		c2 = StaticVariables.FloatTo1Char(replayFrameState.ballRotation.z);
		value2 = new byte[1]
		{
			(byte)c2
		};
		replayFramesBytesArray.Add(value2);
		c2 = StaticVariables.FloatTo1Char(replayFrameState.ballRotation.w);
		value2 = new byte[1]
		{
			(byte)c2
		};
		replayFramesBytesArray.Add(value2);
		// Counting here keeps currentFrame equal to the number of frames in the stream, which
		// StopRecording writes as the frame count.
		currentFrame = (uint)(currentFrame + 1);
	}

	/// <summary>
	/// Takes a replay in hex-like text, the form StopRecording hands to the web page, and decodes
	/// it through the coroutine.
	/// </summary>
	public virtual void LoadReplay(string bytesStr)
	{
		StartCoroutine(LoadReplay(bytesStr, null));
	}

	public virtual void PlayingService()
	{
		if (!isPlaying)
		{
			return;
		}
		// In normal play, scaled frame time is added and at most one frame is read per call. While
		// winding, the timer is left alone and every call reads one frame, which is how GoToFrame
		// fast-forwards.
		if (!isWinding)
		{
			timer += Time.deltaTime * playingSpeed;
		}
		if (!isWinding && timer < 1f / (float)recordRate)
		{
			return;
		}
		// The same backlog rule as in recording applies: after one period is used, any extra whole
		// period is dropped.
		if (!isWinding)
		{
			timer -= 1f / (float)recordRate;
			if (timer >= 1f / (float)recordRate)
			{
				timer = 0.0;
			}
		}
		// Every function record stamped with currentFrame is applied before the frame bytes are
		// read, since these records can add, remove or move players and so change the frame's
		// size. Stamps never decrease, so the loop stops at the first later stamp.
		while (replayFuncsBytesIndex + 4 <= (ulong)replayFuncsBytes.LongLength && BitConverter.ToUInt32(replayFuncsBytes, (int)replayFuncsBytesIndex) == currentFrame)
		{
			replayFuncsBytesIndex += 4u;
			// A stamp with nothing after it ends the loop, with the index left past the stamp.
			if (replayFuncsBytesIndex >= (ulong)replayFuncsBytes.LongLength)
			{
				break;
			}
			byte funcID = replayFuncsBytes[(int)replayFuncsBytesIndex];
			replayFuncsBytesIndex++;
			// A record that runs past the buffer throws ArgumentException from BitConverter,
			// ArgumentOutOfRangeException from ReadStringFromBytes, or IndexOutOfRangeException
			// from indexing. In each case the index jumps to the end, so no further function
			// records are applied while frames keep playing.
			try
			{
				FunctionExecution(funcID);
			}
			catch (ArgumentException)
			{
				replayFuncsBytesIndex = (uint)replayFuncsBytes.Length;
				break;
			}
			catch (IndexOutOfRangeException)
			{
				replayFuncsBytesIndex = (uint)replayFuncsBytes.Length;
				break;
			}
		}
		// Frame size is derived from the live roster with the same test the recorder used: 8 ball
		// bytes plus 5 per active player, so 6 players give 38.
		int frameSize = 8;
		for (int j = 0; j < StaticVariables.maxPlayersMax; j++)
		{
			if (GameManager.instance.players[j].exist && GameManager.instance.players[j].@object && (GameManager.instance.players[j].team == Team.Red || GameManager.instance.players[j].team == Team.Blue))
			{
				frameSize += 5;
			}
		}
		// A partial or missing frame marks the end: the main menu opens, the cursor is released
		// and playback pauses with isPlayEnded set. currentFrame does not advance, so unpausing
		// repeats this check.
		if ((ulong)replayFramesBytesIndex + (ulong)frameSize > (ulong)replayFramesBytes.LongLength)
		{
			GameManager.instance.SetMenu(true, MenuGameState.Main);
			Screen.lockCursor = false;
			isPaused = true;
			isPlayEnded = true;
		}
		else
		{
			// bufferedStates is used as a history with the newest entry at index 0. Every entry
			// shifts one place toward the end, the oldest is discarded, and the decoded frame is
			// written into index 0.
			CState[] replayPlayerStates = NetworkManager.instance.bufferedStates;
			for (int stateIndex = replayPlayerStates.Length - 1; stateIndex > 0; stateIndex--)
			{
				replayPlayerStates[stateIndex].timestamp = replayPlayerStates[stateIndex - 1].timestamp;
				replayPlayerStates[stateIndex].ballPosition = replayPlayerStates[stateIndex - 1].ballPosition;
				replayPlayerStates[stateIndex].ballRotation = replayPlayerStates[stateIndex - 1].ballRotation;
				for (int i = 0; i < StaticVariables.maxPlayersMax; i++)
				{
					replayPlayerStates[stateIndex].players[i].position = replayPlayerStates[stateIndex - 1].players[i].position;
					replayPlayerStates[stateIndex].players[i].rotationY = replayPlayerStates[stateIndex - 1].players[i].rotationY;
					replayPlayerStates[stateIndex].players[i].fireStatus = replayPlayerStates[stateIndex - 1].players[i].fireStatus;
				}
			}
			for (int j = 0; j < StaticVariables.maxPlayersMax; j++)
			{
				if (GameManager.instance.players[j].exist && GameManager.instance.players[j].@object && (GameManager.instance.players[j].team == Team.Red || GameManager.instance.players[j].team == Team.Blue))
				{
					// Height is not recorded, so players are placed at heroHeight.
					replayPlayerStates[0].players[j].position.y = StaticVariables.heroHeight;
					char firstChar = (char)replayFramesBytes[(int)replayFramesBytesIndex];
					char secondChar = (char)replayFramesBytes[(int)replayFramesBytesIndex + 1];
					replayPlayerStates[0].players[j].position.x = StaticVariables.Char2ToFloat(firstChar, secondChar);
					firstChar = (char)replayFramesBytes[(int)replayFramesBytesIndex + 2];
					secondChar = (char)replayFramesBytes[(int)replayFramesBytesIndex + 3];
					replayPlayerStates[0].players[j].position.z = StaticVariables.Char2ToFloat(firstChar, secondChar);
					replayFramesBytesIndex += 4u;
					// Rotation is not in the frame bytes, so every player gets a fixed yaw of -90.
					replayPlayerStates[0].players[j].rotationY = -90f;
					replayPlayerStates[0].players[j].fireStatus = BitConverter.ToBoolean(replayFramesBytes, (int)replayFramesBytesIndex);
					replayFramesBytesIndex++;
				}
			}
			replayPlayerStates[0].timestamp = Time.time;
			// Ball height comes from the current ball: the two puck balls use hockeyPuckHeight and
			// all others ballHeight. A negative ball index also gets ballHeight.
			if (GameManager.instance.currentBallIndex >= 0 && (StaticVariables.balls[GameManager.instance.currentBallIndex] == "Puck" || StaticVariables.balls[GameManager.instance.currentBallIndex] == "Fire Puck"))
			{
				replayPlayerStates[0].ballPosition.y = StaticVariables.hockeyPuckHeight;
			}
			else
			{
				replayPlayerStates[0].ballPosition.y = StaticVariables.ballHeight;
			}
			char ballChar1 = (char)replayFramesBytes[(int)replayFramesBytesIndex];
			char ballChar2 = (char)replayFramesBytes[(int)replayFramesBytesIndex + 1];
			replayPlayerStates[0].ballPosition.x = StaticVariables.Char2ToFloat(ballChar1, ballChar2);
			ballChar1 = (char)replayFramesBytes[(int)replayFramesBytesIndex + 2];
			ballChar2 = (char)replayFramesBytes[(int)replayFramesBytesIndex + 3];
			replayPlayerStates[0].ballPosition.z = StaticVariables.Char2ToFloat(ballChar1, ballChar2);
			replayFramesBytesIndex += 4u;
			ballChar1 = (char)replayFramesBytes[(int)replayFramesBytesIndex];
			replayPlayerStates[0].ballRotation.x = StaticVariables.Char1ToFloat(ballChar1);
			ballChar1 = (char)replayFramesBytes[(int)replayFramesBytesIndex + 1];
			replayPlayerStates[0].ballRotation.y = StaticVariables.Char1ToFloat(ballChar1);
			ballChar1 = (char)replayFramesBytes[(int)replayFramesBytesIndex + 2];
			replayPlayerStates[0].ballRotation.z = StaticVariables.Char1ToFloat(ballChar1);
			ballChar1 = (char)replayFramesBytes[(int)replayFramesBytesIndex + 3];
			replayPlayerStates[0].ballRotation.w = StaticVariables.Char1ToFloat(ballChar1);
			replayFramesBytesIndex += 4u;
			currentFrame++;
			// This counts the filled history entries, capped at the buffer length; GoToFrame
			// resets it to 1 and LoadReplay to 0.
			NetworkManager.instance.validStateCount = Mathf.Min(NetworkManager.instance.validStateCount + 1, replayPlayerStates.Length);
		}
	}

	/// <summary>
	/// Decodes the parameters of one function record from replayFuncsBytesIndex and applies them
	/// through the game managers. Each branch reads its fields in the order and widths
	/// AddReplayFunc wrote them and moves the index past them. BuildReplayGoalFrames keeps a
	/// matching size for each id, so a layout change must be made in all three places. Player
	/// indices are checked before use, but their fields are always read so the index stays aligned.
	/// An unknown id reads nothing.
	/// </summary>
	public virtual void FunctionExecution(byte funcID)
	{
		if (funcID == 1)
		{
			byte playerId = replayFuncsBytes[(int)replayFuncsBytesIndex];
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
			byte team = replayFuncsBytes[(int)replayFuncsBytesIndex];
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
			string nick = ReadStringFromBytes(replayFuncsBytes, replayFuncsBytesIndex);
			// A string takes 2 + 2 × length bytes, so a 5-character nick takes 12.
			replayFuncsBytesIndex = (uint)((long)replayFuncsBytesIndex + (2 + nick.Length * 2));
			string countryCode = ReadStringFromBytes(replayFuncsBytes, replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)((long)replayFuncsBytesIndex + (2 + countryCode.Length * 2));
			bool isAdmin = Convert.ToBoolean(replayFuncsBytes[(int)replayFuncsBytesIndex]);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
			if (playerId < GameManager.instance.players.Length)
			{
				GameManager.instance.AddPlayerToListAt(playerId, (Team)team, nick, countryCode, isAdmin, default(UnityEngine.NetworkPlayer));
			}
		}
		else if (funcID == 0)
		{
			// Version 1 records lack the first int, which StartRecording fills with the ball
			// index, so the record is 17 bytes instead of 21 and 0 is passed in its place.
			if (replayVersion == 1)
			{
				int stadiumIndex = BitConverter.ToInt32(replayFuncsBytes, (int)replayFuncsBytesIndex);
				replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 4);
				int scoreLimit = BitConverter.ToInt32(replayFuncsBytes, (int)replayFuncsBytesIndex);
				replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 4);
				int timeLimit = BitConverter.ToInt32(replayFuncsBytes, (int)replayFuncsBytesIndex);
				replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 4);
				byte gameStatus = replayFuncsBytes[(int)replayFuncsBytesIndex];
				replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
				float countdownTimer = BitConverter.ToSingle(replayFuncsBytes, (int)replayFuncsBytesIndex);
				replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 4);
				GameManager.instance.StartNewGame(0, stadiumIndex, scoreLimit, timeLimit, (GameStatus)gameStatus, countdownTimer);
			}
			else
			{
				int id = BitConverter.ToInt32(replayFuncsBytes, (int)replayFuncsBytesIndex);
				replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 4);
				int nextStadiumIndex = BitConverter.ToInt32(replayFuncsBytes, (int)replayFuncsBytesIndex);
				replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 4);
				int scoreLimit = BitConverter.ToInt32(replayFuncsBytes, (int)replayFuncsBytesIndex);
				replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 4);
				int timeLimit = BitConverter.ToInt32(replayFuncsBytes, (int)replayFuncsBytesIndex);
				replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 4);
				byte gameStatus = replayFuncsBytes[(int)replayFuncsBytesIndex];
				replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
				float countdownTimer = BitConverter.ToSingle(replayFuncsBytes, (int)replayFuncsBytesIndex);
				replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 4);
				GameManager.instance.StartNewGame(id, nextStadiumIndex, scoreLimit, timeLimit, (GameStatus)gameStatus, countdownTimer);
			}
		}
		else if (funcID == 2)
		{
			byte playerId = replayFuncsBytes[(int)replayFuncsBytesIndex];
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
			if (playerId < GameManager.instance.players.Length)
			{
				GameManager.instance.RemovePlayerFromListAt(playerId);
			}
		}
		else if (funcID == 3)
		{
			byte playerId = replayFuncsBytes[(int)replayFuncsBytesIndex];
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
			byte team = replayFuncsBytes[(int)replayFuncsBytesIndex];
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
			if (playerId < GameManager.instance.players.Length)
			{
				GameManager.instance.ChangeTeamAt(playerId, (Team)team);
			}
		}
		else if (funcID == 4)
		{
			byte playerId = replayFuncsBytes[(int)replayFuncsBytesIndex];
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
			string nick = ReadStringFromBytes(replayFuncsBytes, replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)((long)replayFuncsBytesIndex + (2 + nick.Length * 2));
			string countryCode = ReadStringFromBytes(replayFuncsBytes, replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)((long)replayFuncsBytesIndex + (2 + countryCode.Length * 2));
			if (playerId < GameManager.instance.players.Length)
			{
				GameManager.instance.ChangeNickAt(playerId, nick, countryCode);
			}
		}
		else if (funcID == 5)
		{
			int scoreRed = BitConverter.ToInt32(replayFuncsBytes, (int)replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 4);
			int scoreBlue = BitConverter.ToInt32(replayFuncsBytes, (int)replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 4);
			bool isAfterGoal = Convert.ToBoolean(replayFuncsBytes[(int)replayFuncsBytesIndex]);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
			bool isAtCenter = Convert.ToBoolean(replayFuncsBytes[(int)replayFuncsBytesIndex]);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
			bool isAfterGame = Convert.ToBoolean(replayFuncsBytes[(int)replayFuncsBytesIndex]);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
			bool isOvertime = Convert.ToBoolean(replayFuncsBytes[(int)replayFuncsBytesIndex]);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
			bool isLastGoalRed = Convert.ToBoolean(replayFuncsBytes[(int)replayFuncsBytesIndex]);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
			NetworkManager.instance.S(scoreRed, scoreBlue, isAfterGoal, isAtCenter, isAfterGame, isOvertime, isLastGoalRed, default(UnityEngine.NetworkMessageInfo));
		}
		else if (funcID == 6)
		{
			float time = BitConverter.ToSingle(replayFuncsBytes, (int)replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 4);
			NetworkManager.instance.T(time, default(UnityEngine.NetworkMessageInfo));
		}
		else if (funcID == 7)
		{
			string nick = ReadStringFromBytes(replayFuncsBytes, replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)((long)replayFuncsBytesIndex + (2 + nick.Length * 2));
			string message = ReadStringFromBytes(replayFuncsBytes, replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)((long)replayFuncsBytesIndex + (2 + message.Length * 2));
			bool isAdmin = Convert.ToBoolean(replayFuncsBytes[(int)replayFuncsBytesIndex]);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
			// Chat lines are read but not shown while winding, so a seek does not replay past
			// messages into the chat.
			if (!isWinding)
			{
				GameManager.instance.AddToChat(nick, message, isAdmin, false, false);
			}
		}
		else if (funcID == 8)
		{
			byte indexAsScore = replayFuncsBytes[(int)replayFuncsBytesIndex];
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
			Vector3 position;
			position = default(Vector3);
			position.x = BitConverter.ToSingle(replayFuncsBytes, (int)replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 4);
			position.y = BitConverter.ToSingle(replayFuncsBytes, (int)replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 4);
			position.z = BitConverter.ToSingle(replayFuncsBytes, (int)replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 4);
			float orientation = BitConverter.ToSingle(replayFuncsBytes, (int)replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 4);
			NetworkManager.instance.U(indexAsScore, position, orientation);
		}
		else if (funcID == 9)
		{
			string connectedServerName = ReadStringFromBytes(replayFuncsBytes, replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)((long)replayFuncsBytesIndex + (2 + connectedServerName.Length * 2));
			StaticVariables.connectedServerName = connectedServerName;
		}
		else if (funcID == 10)
		{
			string scorerName = ReadStringFromBytes(replayFuncsBytes, replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)((long)replayFuncsBytesIndex + (2 + scorerName.Length * 2));
			GameManager.instance.scorerName = scorerName;
		}
		else if (funcID == 11)
		{
			bool isRedTeam = Convert.ToBoolean(replayFuncsBytes[(int)replayFuncsBytesIndex]);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
			string shirtCode = ReadStringFromBytes(replayFuncsBytes, replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)((long)replayFuncsBytesIndex + (2 + shirtCode.Length * 2));
			shirtCode = StaticVariables.CipherCode(shirtCode);
			if (isRedTeam) lastRedShirtCode = shirtCode; else lastBlueShirtCode = shirtCode;
			StartCoroutine(GameManager.instance.LoadTeamShirtsFromWebAndSetThem(isRedTeam, shirtCode, 0));
		}
		else if (funcID == 12)
		{
			bool active = Convert.ToBoolean(replayFuncsBytes[(int)replayFuncsBytesIndex]);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
			int teamColor = BitConverter.ToInt32(replayFuncsBytes, (int)replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 4);
			GameManager.instance.ChangeFloorHot(active, teamColor);
		}
		else if (funcID == 13)
		{
			bool active = Convert.ToBoolean(replayFuncsBytes[(int)replayFuncsBytesIndex]);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
			float countdown = BitConverter.ToSingle(replayFuncsBytes, (int)replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 4);
			GameManager.instance.SetPause(active, countdown);
		}
		else if (funcID == 14)
		{
			StatsManager.instance.StartNewGame();
		}
		else if (funcID == 15)
		{
			int scoreRed = BitConverter.ToInt32(replayFuncsBytes, (int)replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 4);
			int scoreBlue = BitConverter.ToInt32(replayFuncsBytes, (int)replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 4);
			StatsManager.instance.StatsEndGame(scoreRed, scoreBlue);
		}
		else if (funcID == 16)
		{
			string nick = ReadStringFromBytes(replayFuncsBytes, replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)((long)replayFuncsBytesIndex + (2 + nick.Length * 2));
			string countryCode = ReadStringFromBytes(replayFuncsBytes, replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)((long)replayFuncsBytesIndex + (2 + countryCode.Length * 2));
			byte team = replayFuncsBytes[(int)replayFuncsBytesIndex];
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
			byte playerIndex = replayFuncsBytes[(int)replayFuncsBytesIndex];
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
			StatsManager.instance.AddStatPlayer(nick, countryCode, (Team)team, playerIndex);
		}
		else if (funcID == 17)
		{
			short index = BitConverter.ToInt16(replayFuncsBytes, (int)replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 2);
			float time = BitConverter.ToSingle(replayFuncsBytes, (int)replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 4);
			StatsManager.instance.AddGoalTime(index, time);
		}
		else if (funcID == 18)
		{
			byte statPlayerIndex = replayFuncsBytes[(int)replayFuncsBytesIndex];
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
			ushort goals = BitConverter.ToUInt16(replayFuncsBytes, (int)replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 2);
			ushort assists = BitConverter.ToUInt16(replayFuncsBytes, (int)replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 2);
			ushort kicks = BitConverter.ToUInt16(replayFuncsBytes, (int)replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 2);
			ushort accurateKicks = BitConverter.ToUInt16(replayFuncsBytes, (int)replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 2);
			ushort ballSteals = BitConverter.ToUInt16(replayFuncsBytes, (int)replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 2);
			ushort ballLosses = BitConverter.ToUInt16(replayFuncsBytes, (int)replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 2);
			float possessionTime = BitConverter.ToSingle(replayFuncsBytes, (int)replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 4);
			float distance = BitConverter.ToSingle(replayFuncsBytes, (int)replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 4);
			float time = BitConverter.ToSingle(replayFuncsBytes, (int)replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 4);
			ushort ballReceptions = 0;
			// Version 3 and later append ballReceptions; older files leave it 0.
			if (replayVersion >= 3)
			{
				ballReceptions = BitConverter.ToUInt16(replayFuncsBytes, (int)replayFuncsBytesIndex);
				replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 2);
			}
			StatsManager.instance.SyncStatPlayer(statPlayerIndex, goals, assists, kicks, accurateKicks, ballSteals, ballLosses, possessionTime, distance, time, ballReceptions);
		}
		else if (funcID == 19)
		{
			float possessionTimeRedZone = BitConverter.ToSingle(replayFuncsBytes, (int)replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 4);
			float possessionTimeBlueZone = BitConverter.ToSingle(replayFuncsBytes, (int)replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 4);
			float time = BitConverter.ToSingle(replayFuncsBytes, (int)replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 4);
			StatsManager.instance.SyncOverallStats(possessionTimeRedZone, possessionTimeBlueZone, time);
		}
		else if (funcID == 20)
		{
			byte day = replayFuncsBytes[(int)replayFuncsBytesIndex];
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
			byte month = replayFuncsBytes[(int)replayFuncsBytesIndex];
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
			byte year = replayFuncsBytes[(int)replayFuncsBytesIndex];
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
			byte hour = replayFuncsBytes[(int)replayFuncsBytesIndex];
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
			byte minute = replayFuncsBytes[(int)replayFuncsBytesIndex];
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
			StatsManager.instance.SetEndDateInReplay(day, month, year, hour, minute);
		}
		else if (funcID == 21)
		{
			byte statPlayerId = replayFuncsBytes[(int)replayFuncsBytesIndex];
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
			StatsManager.instance.StatPlayerEnd(statPlayerId);
		}
		else if (funcID == 22)
		{
			byte statPlayerId = replayFuncsBytes[(int)replayFuncsBytesIndex];
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
			bool isPlaying = Convert.ToBoolean(replayFuncsBytes[(int)replayFuncsBytesIndex]);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
			StatsManager.instance.SetIsPlaying(statPlayerId, isPlaying);
		}
		else if (funcID == 23)
		{
			byte stadiumState = replayFuncsBytes[(int)replayFuncsBytesIndex];
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
			bool zeroGravity = Convert.ToBoolean(replayFuncsBytes[(int)replayFuncsBytesIndex]);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 1);
			StartCoroutine(GameManager.instance.ChangeRealStadiumState((RealStadiumState)stadiumState, zeroGravity));
		}
		else if (funcID == 24)
		{
			// Unlike func 1, the player index here is a 4-byte int, narrowed to byte after
			// reading.
			byte playerId = (byte)BitConverter.ToInt32(replayFuncsBytes, (int)replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 4);
			int item = BitConverter.ToInt32(replayFuncsBytes, (int)replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 4);
			int currentShirtNumber = BitConverter.ToInt32(replayFuncsBytes, (int)replayFuncsBytesIndex);
			replayFuncsBytesIndex = (uint)(replayFuncsBytesIndex + 4);
			if (playerId < GameManager.instance.players.Length)
			{
				GameManager.instance.SetCurrentItemForPlayer(playerId, item, currentShirtNumber);
			}
		}
	}

	public virtual void GoToFrame(uint frame)
	{
		// The follow target, starting frame and stadium are saved before winding, since
		// re-applying records may change them.
		int followNumber = GameManager.instance.followNumber;
		uint startFrame = currentFrame;
		int currentStadiumIndex = GameManager.instance.currentStadiumIndex;
		isPlayEnded = false;
		// A backward seek cannot undo applied records. The world is emptied instead (chat, game
		// status, stadium, all players, stats) and both read positions return to 0 to replay from
		// the start. A forward seek continues from the current position.
		if (frame < currentFrame)
		{
			GameManager.instance.ClearChat();
			GameManager.instance.gameStatus = GameStatus.None;
			GameManager.instance.currentStadiumIndex = -1;
			for (int i = 0; i < GameManager.instance.players.Length; i++)
			{
				GameManager.instance.RemovePlayerFromListAt(i);
			}
			((CollectionBase)StatsManager.instance.statPlayers).Clear();
			((CollectionBase)StatsManager.instance.goalTimes).Clear();
			StatsManager.instance.status = 0;
			StatsManager.instance.rankingsDone = false;
			replayFuncsBytesIndex = 0u;
			replayFramesBytesIndex = 0u;
			startFrame = 0u;
		}
		isWinding = true;
		currentFrame = startFrame;
		// Each call reads one frame, so the loop runs frame - startFrame times and leaves
		// currentFrame equal to frame unless the data ends first. Going from frame 100 back to 40
		// means a reset followed by 40 calls.
		for (uint frameIndex = startFrame; frameIndex < frame; frameIndex = (uint)(frameIndex + 1))
		{
			PlayingService();
		}
		isWinding = false;
		// Shirts are reloaded once, after winding, from lastRedShirtCode and lastBlueShirtCode.
		StartCoroutine(GameManager.instance.LoadTeamShirtsFromWebAndSetThem(true, lastRedShirtCode, 0));
		StartCoroutine(GameManager.instance.LoadTeamShirtsFromWebAndSetThem(false, lastBlueShirtCode, 0));
		// Only the newest buffered state counts as filled after a jump, so entries from before it
		// are not counted.
		NetworkManager.instance.validStateCount = 1;
		// If the seek changed stadium, the spectator is put back at (0, 2, 0) with no rotation.
		if (currentStadiumIndex != GameManager.instance.currentStadiumIndex)
		{
			if (playerSpectator != null && (bool)playerSpectator.@object)
			{
				playerSpectator.@object.transform.position = new Vector3(0f, 2f, 0f);
				playerSpectator.@object.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
			}
		}
		GameManager.instance.goTimer = 999f;
		// If a player was being followed, the saved index is written back and stepped forward and
		// then back once. This re-runs follow selection against the roster the seek produced.
		if (GameManager.instance.followPlayer && GameManager.instance.followNumber >= 0)
		{
			GameManager.instance.followNumber = followNumber;
			GameManager.instance.FollowNext();
			GameManager.instance.FollowPrev();
		}
	}

	public virtual void SetPause(bool pause)
	{
		isPaused = pause;
	}

	/// <summary>
	/// Reads a string in the layout AddReplayFunc writes: a 2-byte count in machine byte order,
	/// then each character as two bytes, high byte first. It throws ArgumentOutOfRangeException
	/// when the count or characters run past the array, and it moves no index; callers advance by 2
	/// + 2 × length. On a little-endian platform the bytes 2, 0, 0, 72, 0, 105 give "Hi".
	/// </summary>
	public virtual string ReadStringFromBytes(byte[] bytes, uint bytesIndex)
	{
		if ((ulong)bytesIndex + 2uL > (ulong)bytes.LongLength)
		{
			throw new ArgumentOutOfRangeException("bytesIndex");
		}
		uint length = BitConverter.ToUInt16(bytes, (int)bytesIndex);
		if ((ulong)bytesIndex + 2uL + (ulong)length * 2uL > (ulong)bytes.LongLength)
		{
			throw new ArgumentOutOfRangeException("bytesIndex");
		}
		string result = string.Empty;
		for (int i = 0; i < length * 2; i += 2)
		{
			result += Convert.ToChar(bytes[(int)(bytesIndex + 2 + i)] * 256 + bytes[(int)(bytesIndex + 2 + i + 1)]).ToString();
		}
		return result;
	}

	/// <summary>
	/// Turns each byte into two letters from 'A' to 'P', high nibble first, so the text is twice as
	/// long as the input. 0 becomes "AA", 60 becomes "DM" and 255 becomes "PP".
	/// </summary>
	public virtual string BytesToHexLikeString(byte[] bytes)
	{
		string result = string.Empty;
		for (int i = 0; i < bytes.Length; i++)
		{
			result += Convert.ToChar(bytes[i] / 16 + 65).ToString();
			result += Convert.ToChar(bytes[i] % 16 + 65).ToString();
		}
		return result;
	}

	/// <summary>
	/// Encodes text in the same letter form. With useUnicode each character gives its high byte and
	/// then its low byte, four letters per character. Without it only the low byte is kept, two
	/// letters per character, so characters above 255 lose their high byte. 'A' (65) gives "EB"
	/// without and "AAEB" with.
	/// </summary>
	public virtual string StringToHexLikeString(string strNormal, bool useUnicode)
	{
		string result = string.Empty;
		for (int i = 0; i < strNormal.Length; i++)
		{
			if (useUnicode)
			{
				uint highByte = (uint)(Convert.ToUInt16(strNormal[i]) / 256);
				result += Convert.ToChar(Convert.ToByte(highByte) / 16 + 65).ToString();
				result += Convert.ToChar(Convert.ToByte(highByte) % 16 + 65).ToString();
			}
			uint lowByte = (uint)(Convert.ToUInt16(strNormal[i]) % 256);
			result += Convert.ToChar(Convert.ToByte(lowByte) / 16 + 65).ToString();
			result += Convert.ToChar(Convert.ToByte(lowByte) % 16 + 65).ToString();
		}
		return result;
	}

	/// <summary>
	/// Reverses BytesToHexLikeString one letter pair at a time: "DM" gives 3 × 16 + 12 = 60. Text
	/// shorter than two letters yields null, and a trailing odd letter is ignored, so "DMA" gives a
	/// single byte.
	/// </summary>
	public virtual byte[] HexLikeStringToBytes(string str)
	{
		if (str.Length < 2)
		{
			return null;
		}
		byte[] result = new byte[str.Length / 2];
		for (int i = 0; i < str.Length - 1; i += 2)
		{
			int value = 0;
			value = (int)((decimal)value + (Convert.ToDecimal(Convert.ToByte(str[i])) - new decimal(65)) * new decimal(16));
			value = (int)((decimal)value + (Convert.ToDecimal(Convert.ToByte(str[i + 1])) - new decimal(65)));
			result[i / 2] = (byte)value;
		}
		return result;
	}

	/// <summary>
	/// Totals the lengths of the byte[] entries; entries of any other type, and nulls, count as
	/// zero.
	/// </summary>
	public virtual int CountArrayBytes(Array arr)
	{
		int count = 0;
		for (int i = 0; i < arr.length; i++)
		{
			byte[] bytes = arr[i] as byte[];
			if (bytes != null)
			{
				count += bytes.Length;
			}
		}
		return count;
	}

	/// <summary>
	/// Concatenates the byte[] entries in list order, skipping exactly the entries CountArrayBytes
	/// skips, so the result is filled to its end.
	/// </summary>
	public virtual byte[] ArrayBytesToBytes(Array arr)
	{
		byte[] result = new byte[CountArrayBytes(arr)];
		int writeIndex = 0;
		for (int i = 0; i < arr.length; i++)
		{
			byte[] bytes = arr[i] as byte[];
			if (bytes != null)
			{
				for (int j = 0; j < bytes.Length; j++)
				{
					result[writeIndex++] = bytes[j];
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Reports a failed load in the server list menu when one exists and calls the page's ShowDiv
	/// function with divLoad and 0. It also ends the playback that LoadReplay had begun.
	/// </summary>
	private void ShowReplayLoadError(string message)
	{
		if ((bool)MenuServerList.instance)
		{
			MenuServerList.instance.roomLinkGUID = string.Empty;
			MenuServerList.instance.errorMessage = message;
			MenuServerList.instance.menuState = MenuState.Error;
		}
		Application.ExternalCall("ShowDiv", "divLoad", 0);
		isPlaying = false;
	}

	/// <summary>
	/// Jumps to recordRate × 3 frames before the latest goal whose target lies before the current
	/// frame, so the play leading up to it is shown. At 20 fps, with goals at 500 and 900 and
	/// currentFrame 700, the targets are 440 and 840, so it seeks to 440. Returns false when not
	/// playing, while winding, or when no goal qualifies.
	/// </summary>
	public bool GoToPreviousGoal()
	{
		if (!isPlaying || isWinding)
		{
			return false;
		}
		System.Collections.Generic.List<uint> goalFrames = BuildReplayGoalFrames();
		uint rewindFrames = (uint)((recordRate > 0) ? (recordRate * 3) : 0);
		for (int i = goalFrames.Count - 1; i >= 0; i--)
		{
			// A goal closer to the start than the rewind clamps to frame 0, so a goal at frame 40
			// targets 0.
			uint targetFrame = (uint)((goalFrames[i] > rewindFrames) ? ((int)goalFrames[i] - (int)rewindFrames) : 0);
			if (targetFrame < currentFrame)
			{
				isPlayEnded = false;
				GoToFrame(targetFrame);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Works like GoToPreviousGoal but seeks to the first goal target strictly after the current
	/// frame. At frame 700 with targets 440 and 840 it seeks to 840.
	/// </summary>
	public bool GoToNextGoal()
	{
		if (!isPlaying || isWinding)
		{
			return false;
		}
		System.Collections.Generic.List<uint> goalFrames = BuildReplayGoalFrames();
		uint rewindFrames = (uint)((recordRate > 0) ? (recordRate * 3) : 0);
		for (int i = 0; i < goalFrames.Count; i++)
		{
			uint targetFrame = (uint)((goalFrames[i] > rewindFrames) ? ((int)goalFrames[i] - (int)rewindFrames) : 0);
			if (targetFrame > currentFrame)
			{
				isPlayEnded = false;
				GoToFrame(targetFrame);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Walks the whole functions stream without executing anything, stepping by a fixed or
	/// string-based size for each id and tracking the scores carried by func 5. A frame counts as a
	/// goal when, against the previous func 5, neither score fell and one rose, the after-goal flag
	/// is set, the frame is not 0 and it is not already the last entry. So 1-0 then 2-0 with the
	/// flag adds the frame, while 2-0 then 0-0 adds nothing.
	/// </summary>
	private System.Collections.Generic.List<uint> BuildReplayGoalFrames()
	{
		System.Collections.Generic.List<uint> goalFrames = new System.Collections.Generic.List<uint>();
		byte[] bytes = replayFuncsBytes;
		if (bytes == null)
		{
			return goalFrames;
		}
		int i = 0;
		bool hasPreviousScore = false;
		int previousScoreRed = 0;
		int previousScoreBlue = 0;
		// A record needs at least its 4 stamp bytes and 1 id byte.
		while (i + 5 <= bytes.Length)
		{
			uint frame = BitConverter.ToUInt32(bytes, i);
			i += 4;
			byte funcID = bytes[i];
			i++;
			switch (funcID)
			{
			case 0:
				// These sizes must match FunctionExecution: 17 or 21 bytes for func 0, 25 or 27
				// for func 18, and strings measured by SkipReplayStringInBytes.
				i += ((replayVersion == 1) ? 17 : 21);
				break;
			case 1:
				i += 2;
				i = SkipReplayStringInBytes(bytes, i);
				i = SkipReplayStringInBytes(bytes, i);
				i++;
				break;
			case 2:
				i++;
				break;
			case 3:
				i += 2;
				break;
			case 4:
				i++;
				i = SkipReplayStringInBytes(bytes, i);
				i = SkipReplayStringInBytes(bytes, i);
				break;
			case 5:
				// A truncated score record moves i past the end, so the scan stops.
				if (i + 13 > bytes.Length)
				{
					i = bytes.Length + 1;
					break;
				}
				int scoreRed = BitConverter.ToInt32(bytes, i);
				int scoreBlue = BitConverter.ToInt32(bytes, i + 4);
				// The first func 5 only sets the baseline scores.
				if (hasPreviousScore)
				{
					bool scoreDecreased = scoreRed < previousScoreRed || scoreBlue < previousScoreBlue;
					bool scoreIncreased = scoreRed > previousScoreRed || scoreBlue > previousScoreBlue;
					bool isAfterGoal = Convert.ToBoolean(bytes[i + 8]);
					if (frame > 0 && !scoreDecreased && scoreIncreased && isAfterGoal && (goalFrames.Count == 0 || goalFrames[goalFrames.Count - 1] != frame))
					{
						goalFrames.Add(frame);
					}
				}
				previousScoreRed = scoreRed;
				previousScoreBlue = scoreBlue;
				hasPreviousScore = true;
				i += 13;
				break;
			case 6:
				i += 4;
				break;
			case 7:
				i = SkipReplayStringInBytes(bytes, i);
				i = SkipReplayStringInBytes(bytes, i);
				i++;
				break;
			case 8:
				i += 17;
				break;
			case 9:
			case 10:
				i = SkipReplayStringInBytes(bytes, i);
				break;
			case 11:
				i++;
				i = SkipReplayStringInBytes(bytes, i);
				break;
			case 12:
			case 13:
				i += 5;
				break;
			case 15:
				i += 8;
				break;
			case 16:
				i = SkipReplayStringInBytes(bytes, i);
				i = SkipReplayStringInBytes(bytes, i);
				i += 2;
				break;
			case 17:
				i += 6;
				break;
			case 18:
				i += ((replayVersion >= 3) ? 27 : 25);
				break;
			case 19:
				i += 12;
				break;
			case 20:
				i += 5;
				break;
			case 21:
				i++;
				break;
			case 22:
				i += 2;
				break;
			case 23:
				i += 2;
				break;
			case 24:
				i += 12;
				break;
			case 14:
				break;
			// An unknown id has no known size, so scanning stops and the goals found so far are
			// returned.
			default:
				return goalFrames;
			}
			// An i beyond the length is the overflow marker set by SkipReplayStringInBytes or the
			// func 5 check.
			if (i > bytes.Length)
			{
				break;
			}
		}
		return goalFrames;
	}

	/// <summary>
	/// Returns the index just past a length-prefixed string. It returns data.Length + 1 when the
	/// prefix or body would run past the array, a value the caller treats as the end. At index 10,
	/// a count of 3 gives 10 + 2 + 6 = 18.
	/// </summary>
	private int SkipReplayStringInBytes(byte[] data, int index)
	{
		if (data == null || index < 0 || index + 2 > data.Length)
		{
			return (data == null) ? 0 : (data.Length + 1);
		}
		int length = BitConverter.ToUInt16(data, index);
		long nextIndex = (long)index + 2L + (long)length * 2L;
		if (nextIndex > data.Length)
		{
			return data.Length + 1;
		}
		return (int)nextIndex;
	}

	/// <summary>
	/// Seeks to the rewound target of the goal with the given 1-based number, so 2 picks the second
	/// entry of BuildReplayGoalFrames. Returns false for numbers below 1 or above the goal count,
	/// and true without seeking when already at the target.
	/// </summary>
	public bool GoToGoalNumber(int goalNumber)
	{
		if (!isPlaying || isWinding || goalNumber < 1)
		{
			return false;
		}
		System.Collections.Generic.List<uint> goalFrames = BuildReplayGoalFrames();
		if (goalNumber > goalFrames.Count)
		{
			return false;
		}
		uint rewindFrames = (uint)((recordRate > 0) ? (recordRate * 3) : 0);
		uint goalFrame = goalFrames[goalNumber - 1];
		uint targetFrame = (uint)((goalFrame > rewindFrames) ? ((int)goalFrame - (int)rewindFrames) : 0);
		if (targetFrame == currentFrame)
		{
			return true;
		}
		isPlayEnded = false;
		GoToFrame(targetFrame);
		return true;
	}

	/// <summary>
	/// Starts at most one recording per match, when the game is in Play outside warmup and the
	/// autoRecordReplays preference is on. Leaving Play clears autoRecordMatchHandled, so the next
	/// match is considered again. With the preference off the match is marked handled at once, so
	/// turning it on mid-match waits for the next match. Until every player slot is non-null, the
	/// ball exists and stats are running, it retries on later Updates without marking the match
	/// handled.
	/// </summary>
	private void AutomaticRecordingService()
	{
		GameManager gameManager = GameManager.instance;
		if (gameManager == null || isPlaying)
		{
			return;
		}
		if (gameManager.gameStatus != GameStatus.Play)
		{
			autoRecordMatchHandled = false;
			return;
		}
		if (gameManager.isWarmup || autoRecordMatchHandled)
		{
			return;
		}
		if (PlayerPrefs.GetInt("autoRecordReplays", 0) == 0)
		{
			autoRecordMatchHandled = true;
			return;
		}
		if (gameManager.players == null || gameManager.players.Length == 0 || gameManager.ballObject == null || StatsManager.instance == null || StatsManager.instance.status != 2)
		{
			return;
		}
		for (int i = 0; i < gameManager.players.Length; i++)
		{
			if (gameManager.players[i] == null)
			{
				return;
			}
		}
		// A recording already running is left alone and counts for this match.
		if (isRecording)
		{
			autoRecordMatchHandled = true;
			return;
		}
		StartRecording();
		autoRecordMatchHandled = isRecording;
	}

	/// <summary>
	/// Adds one last stats snapshot when the stats status goes from 2 to 1 while recording, since
	/// RecordingService snapshots only while the status is 2. Outside recording the observed status
	/// is reset to -1, so a change that happened before recording started is not acted on.
	/// </summary>
	private void CaptureFinalStatsOnMatchEnd()
	{
		if (!isRecording || isPlaying || StatsManager.instance == null)
		{
			lastObservedStatsStatus = -1;
			return;
		}
		int status = StatsManager.instance.status;
		if (lastObservedStatsStatus == 2 && status == 1)
		{
			RecordStatsSnapshot();
		}
		lastObservedStatsStatus = status;
	}

	/// <summary>
	/// Writes func 18 for each stat player, identified by its position in statPlayers, followed by
	/// one func 19 with zone possession and total time. Counters are narrowed to ushort and the
	/// floats take four bytes each, which makes 27 bytes per func 18 as version 3 reads it. Does
	/// nothing unless recording.
	/// </summary>
	private void RecordStatsSnapshot()
	{
		StatsManager statsManager = StatsManager.instance;
		if (statsManager == null || !isRecording)
		{
			return;
		}
		for (int i = 0; i < statsManager.statPlayers.length; i++)
		{
			CStatPlayer cStatPlayer = statsManager.statPlayers[i] as CStatPlayer;
			if (cStatPlayer != null)
			{
				CReplayFunc replayFunc = new CReplayFunc(18);
				replayFunc.@params.Add(Convert.ToByte(i));
				replayFunc.@params.Add(Convert.ToUInt16(cStatPlayer.goals));
				replayFunc.@params.Add(Convert.ToUInt16(cStatPlayer.assists));
				replayFunc.@params.Add(Convert.ToUInt16(cStatPlayer.kicks));
				replayFunc.@params.Add(Convert.ToUInt16(cStatPlayer.accurateKicks));
				replayFunc.@params.Add(Convert.ToUInt16(cStatPlayer.ballSteals));
				replayFunc.@params.Add(Convert.ToUInt16(cStatPlayer.ballLosses));
				replayFunc.@params.Add(cStatPlayer.possessionTime);
				replayFunc.@params.Add(cStatPlayer.distance);
				replayFunc.@params.Add(cStatPlayer.time);
				replayFunc.@params.Add(Convert.ToUInt16(cStatPlayer.ballReceptions));
				AddReplayFunc(replayFunc);
			}
		}
		CReplayFunc replayFunc2 = new CReplayFunc(19);
		replayFunc2.@params.Add(statsManager.possessionTimeRedZone);
		replayFunc2.@params.Add(statsManager.possessionTimeBlueZone);
		replayFunc2.@params.Add(statsManager.time);
		AddReplayFunc(replayFunc2);
	}

	/// <summary>
	/// Logs func 10 when the game's scorer name is non-empty and either differs from the last one
	/// seen or the score has changed, so the same player scoring twice is still logged. The last
	/// name and scores are updated on every call. They are reset when not recording, so the first
	/// call of a recording compares against -1 scores.
	/// </summary>
	private void CaptureScorerName()
	{
		if (!isRecording || isPlaying || GameManager.instance == null)
		{
			lastRecordedScorerName = string.Empty;
			lastRecordedScoreRed = -1;
			lastRecordedScoreBlue = -1;
			return;
		}
		string scorerName = GameManager.instance.scorerName;
		bool scoreChanged = GameManager.instance.scoreRed != lastRecordedScoreRed || GameManager.instance.scoreBlue != lastRecordedScoreBlue;
		if (!string.IsNullOrEmpty(scorerName) && (scorerName != lastRecordedScorerName || scoreChanged))
		{
			CReplayFunc replayFunc = new CReplayFunc(10);
			replayFunc.@params.Add(scorerName);
			AddReplayFunc(replayFunc);
		}
		lastRecordedScorerName = scorerName;
		lastRecordedScoreRed = GameManager.instance.scoreRed;
		lastRecordedScoreBlue = GameManager.instance.scoreBlue;
	}

	public virtual IEnumerator LoadReplayFromDisk(string filePath)
	{
		WWW www = new WWW("file://" + filePath);
		yield return www;
		StartCoroutine(LoadReplay(string.Empty, www.bytes));
	}

	public virtual IEnumerator LoadReplay(string bytesStr, byte[] newBytes)
	{
		if ((bool)MenuServerList.instance)
		{
			MenuServerList.instance.ShowReplayLoadingScreen();
		}
		// Yielding once lets a frame render with the loading screen before the work below.
		yield return null;
		// Playback state is set before validation; ShowReplayLoadError clears isPlaying again on
		// failure.
		isPlaying = true;
		timer = 0.0;
		isPaused = false;
		isPlayEnded = false;
		isWinding = false;
		currentFrame = 0u;
		byte[] bytes = (newBytes != null) ? newBytes : HexLikeStringToBytes(bytesStr);
		// 13 bytes is the header size: 3 magic, 2 version, 4 frame count and 4 functions length.
		if (bytes == null || bytes.Length < 13)
		{
			ShowReplayLoadError("It is not a replay or the file is broken.");
			yield break;
		}
		if (bytes[0] != (byte)'h' || bytes[1] != (byte)'g' || bytes[2] != (byte)'r')
		{
			ShowReplayLoadError("It is not a replay or the file is broken.");
			yield break;
		}
		replayVersion = BitConverter.ToInt16(bytes, 3);
		// A version is refused only when it differs from StaticVariables.replayVersion and is
		// above 3, so versions up to 3 are always accepted.
		if (replayVersion != StaticVariables.replayVersion && replayVersion > 3)
		{
			ShowReplayLoadError("Wrong version!");
			yield break;
		}
		framesCount = BitConverter.ToUInt32(bytes, 5);
		uint funcsLength = BitConverter.ToUInt32(bytes, 9);
		// The functions length must fit in the bytes after the header; whatever follows the
		// functions stream is taken as frames.
		if (funcsLength > (uint)(bytes.Length - 13))
		{
			ShowReplayLoadError("It is not a replay or the file is broken.");
			yield break;
		}
		replayFuncsBytes = new byte[(int)funcsLength];
		Buffer.BlockCopy(bytes, 13, replayFuncsBytes, 0, replayFuncsBytes.Length);
		replayFuncsBytesIndex = 0u;
		int framesOffset = 13 + replayFuncsBytes.Length;
		int framesLength = bytes.Length - framesOffset;
		replayFramesBytes = new byte[framesLength];
		Buffer.BlockCopy(bytes, framesOffset, replayFramesBytes, 0, framesLength);
		replayFramesBytesIndex = 0u;
		// The GamePlay scene is loaded and one frame is awaited, so the spectator and manager
		// settings below apply in the new scene. This instance survives the load through
		// DontDestroyOnLoad.
		Application.LoadLevel("GamePlay");
		yield return null;
		playerSpectator = new CPlayer();
		playerSpectator.SetTeam(Team.ReplaySpec);
		GameManager.instance.localPlayer = playerSpectator;
		// No buffered states are filled yet; PlayingService counts them up as frames are read.
		NetworkManager.instance.validStateCount = 0;
		GameManager.instance.isAutoLook = true;
	}

	/// <summary>
	/// Downloads a replay from the given link, ignoring empty or one-character links. It records a
	/// share link built from StaticVariables.domain and the link, then passes the downloaded bytes
	/// to LoadReplay. An exception while starting the load is shown as a load error.
	/// </summary>
	public virtual IEnumerator LoadReplayFromWeb(string link)
	{
		if (string.IsNullOrEmpty(link) || link.Length <= 1)
		{
			yield break;
		}
		wwwReplay = new WWW(link);
		isWwwLoading = true;
		yield return wwwReplay;
		try
		{
			isWwwLoading = false;
			StaticVariables.replayLink = StaticVariables.domain + "/?replay=" + link;
			StartCoroutine(LoadReplay(string.Empty, wwwReplay.bytes));
		}
		catch (Exception)
		{
			ShowReplayLoadError("Replay file can not be loaded.");
		}
	}

	public virtual IEnumerator TestLoadReplayFromDisk()
	{
		WWW www = new WWW("file:////fileserver.example/Replays/2014_07_14-14_06_26.b2r");
		yield return www;
		StartCoroutine(LoadReplay(string.Empty, www.bytes));
	}
}
