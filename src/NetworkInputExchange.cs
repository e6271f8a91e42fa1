/*
 * Exchanges one hero's input over Unity's legacy network view. A client packs its input into four
 * bools and a wrapping msec stamp, records the packet in NetworkManager's shared input history,
 * then clears its pending input. The server applies each newer packet to the HeroController and
 * slowly pulls the matching player's msec clock toward the client's. During client prediction,
 * FixedUpdate uses PredictionManager's state index and timestamps to pick the history entry that
 * matches the state being re-simulated.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;


[Serializable]
public class NetworkInputExchange : MonoBehaviour
{
    /// <summary>
    /// This is the hero these inputs drive. Awake takes it from the same object when it is not
    /// assigned.
    /// </summary>
    public HeroController heroControllerScript;
    /// <summary>
    /// On the client, these fields hold pending input that is sent and then reset on each write. On
    /// the server, they hold the last values received.
    /// </summary>
    [NonSerialized]
    public int inputHorizontal;
    [NonSerialized]
    public int inputVertical;
    [NonSerialized]
    public float rotationY;
    [NonSerialized]
    public bool inputJump;
    [NonSerialized]
    public bool inputFire;
    [NonSerialized]
    public int inputHorizontalTmp;
    [NonSerialized]
    public bool inputFireTmp;
    [NonSerialized]
    public bool inputJumpTmp;
    /// <summary>
    /// Compact wire form of the horizontal input: inputHorizontalB says whether there is any
    /// horizontal input, and inputHorizontalValue gives its sign, true meaning positive.
    /// </summary>
    private bool inputJumpBool;
    private bool inputHorizontalB;
    private bool inputHorizontalValue;
    private bool inputFireBool;
    private Vector2 directionNormalized;
    /// <summary>
    /// The server's timestamp of the last accepted packet. -1 means none yet, so the first packet
    /// is always accepted.
    /// </summary>
    private double lastTimeStamp = -1;
    [NonSerialized]
    public float posX;
    [NonSerialized]
    public float posZ;
    /// <summary>
    /// Recent client-minus-server msec differences, newest at index 0. validDifferences counts the
    /// filled entries, up to 25.
    /// </summary>
    private float[] differences;
    private int validDifferences;
    public virtual void Awake()
    {
        if (heroControllerScript == null)
            heroControllerScript = GetComponent<HeroController>();
        differences = new float[25];
        validDifferences = 0;
        lastTimeStamp = -1;
    }

    public virtual void Start()
    {
        if (NetworkManager.instance != null)
            NetworkManager.instance.msec = 0;
    }

    public virtual void FixedUpdate()
    {
        if (GameManager.instance == null || NetworkManager.instance == null)
            return;

        // History is replayed only on a client that has a local player who is not spectating and
        // at least one recorded input.
        if (Network.isClient && (GameManager.instance.localPlayer != null && GameManager.instance.localPlayer.team != Team.Spec) && NetworkManager.instance.validHeroInputStateCount > 0 && heroControllerScript != null)
        {
            var heroInputStates = NetworkManager.instance.heroInputStates;
            // State index 0 applies the newest recorded input, which sits at the front of the
            // history.
            if (PredictionManager.instance.currentRigidbodyState == 0)
            {
                var i = 0;
                inputHorizontalB = heroInputStates[i].inputHorizontalB;
                inputHorizontalValue = heroInputStates[i].inputHorizontalValue;
                inputJumpBool = heroInputStates[i].inputJumpBool;
                inputFireBool = heroInputStates[i].inputFireBool;
                ConvertSimpleToInputTmp();
                heroControllerScript.inputHorizontal = inputHorizontalTmp;
                heroControllerScript.rotationY = -90;
                heroControllerScript.inputJump = ((inputJumpTmp != false) ? ButtonState.Pressed : ButtonState.None);
                heroControllerScript.inputFire = ((inputFireTmp != false) ? ButtonState.Pressed : ButtonState.None);
                heroControllerScript.useRotationY = true;
            }
            else if (PredictionManager.instance.currentRigidbodyState >= 1 && (PredictionManager.instance.currentRigidbodyState - 1) < PredictionManager.instance.playerRigidbodyStates.Length)
            {
                // diffReceived is how many msec the replayed state lies after the oldest recorded
                // input: simulation start minus the oldest stamp, plus that state's timestamp in
                // msec.
                var diffReceived = (short)PredictionManager.instance.simulationStartReceivedMsec;
                var diff = (short)0;
                if (NetworkManager.instance.validHeroInputStateCount > 0)
                {
                    short lastMsec = heroInputStates[NetworkManager.instance.validHeroInputStateCount - 1].msec;
                    diffReceived = (short)(PredictionManager.instance.simulationStartReceivedMsec - lastMsec);
                    diffReceived = (short)(diffReceived + PredictionManager.instance.playerRigidbodyStates[PredictionManager.instance.currentRigidbodyState - 1].timestamp * 1000);
                    // Stamps wrap at 20000, so a negative value is moved back into range. With a
                    // simulation start of 100, an oldest stamp of 19900 and a timestamp of 0, the
                    // result -19800 becomes 200.
                    if (diffReceived < 0)
                        diffReceived += 20000;
                }

                // Walks from newest to oldest and applies the first entry whose offset from the
                // oldest is at most diffReceived, which is the latest input issued no later than
                // the replayed moment. With stamps 300, 200, 100 and diffReceived 150, the offsets
                // are 200, 100 and 0, so the entry stamped 200 is used. The oldest entry is the
                // fallback.
                for (int i = 0; i < NetworkManager.instance.validHeroInputStateCount; i++)
                {
                    short lastMsec = heroInputStates[NetworkManager.instance.validHeroInputStateCount - 1].msec;
                    diff = (short)(heroInputStates[i].msec - lastMsec);
                    if (diff < 0)
                        diff += 20000;

                    if (diff <= diffReceived || i == NetworkManager.instance.validHeroInputStateCount - 1)
                    {
                        inputHorizontalB = heroInputStates[i].inputHorizontalB;
                        inputHorizontalValue = heroInputStates[i].inputHorizontalValue;
                        inputJumpBool = heroInputStates[i].inputJumpBool;
                        inputFireBool = heroInputStates[i].inputFireBool;
                        ConvertSimpleToInputTmp();
                        heroControllerScript.inputHorizontal = inputHorizontalTmp;
                        heroControllerScript.rotationY = -90;
                        heroControllerScript.inputJump = ((inputJumpTmp != false) ? ButtonState.Pressed : ButtonState.None);
                        heroControllerScript.inputFire = ((inputFireTmp != false) ? ButtonState.Pressed : ButtonState.None);
                        heroControllerScript.useRotationY = true;
                        return;
                    }
                }
            }
        }
    }

    public virtual void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
    {
        if (GameManager.instance == null || NetworkManager.instance == null)
            return;

        // Both ends serialize four bools and then a short stamp in the same order. Writer and
        // reader must change together.
        var msec = (short)0;
        var inputHorizontalB = false;
        var inputHorizontalValue = false;
        var inputFireBool = false;
        var inputJumpBool = false;
        if (stream.isWriting)
        {
            // On a non-client the write returns before serializing anything, so only clients send
            // input.
            if (!Network.isClient)
                return;

            rotationY = gameObject.transform.rotation.eulerAngles.y;
            // A zero direction is sent as inputHorizontalB false. Otherwise the sign goes in
            // inputHorizontalValue, so -1 is sent as (true, false) and 1 as (true, true).
            if (inputHorizontal == 0)
                inputHorizontalB = false;
            else
            {
                inputHorizontalB = true;
                inputHorizontalValue = inputHorizontal >= 0;
            }

            inputJumpBool = inputJump;
            inputFireBool = inputFire;
            stream.Serialize(ref inputHorizontalB);
            stream.Serialize(ref inputHorizontalValue);
            stream.Serialize(ref inputJumpBool);
            stream.Serialize(ref inputFireBool);
            msec = (short)NetworkManager.instance.msec;
            stream.Serialize(ref msec);
            // Input is recorded only when no replay is playing and the local player is missing or
            // not spectating.
            if (Network.isClient && !ReplayManager.instance.isPlaying)
            {
                if (GameManager.instance.localPlayer == null || GameManager.instance.localPlayer.team != Team.Spec)
                {
                    var heroInputStates = NetworkManager.instance.heroInputStates;
                    // Shifts every entry one slot older, dropping the oldest, then stores this
                    // packet at index 0. Fields are copied one by one, so no two slots share an
                    // object, and the valid count grows up to the array length.
                    for (int i = heroInputStates.Length - 1; i > 0; i--)
                    {
                        heroInputStates[i].inputHorizontalB = heroInputStates[i - 1].inputHorizontalB;
                        heroInputStates[i].inputHorizontalValue = heroInputStates[i - 1].inputHorizontalValue;
                        heroInputStates[i].inputJumpBool = heroInputStates[i - 1].inputJumpBool;
                        heroInputStates[i].inputFireBool = heroInputStates[i - 1].inputFireBool;
                        heroInputStates[i].msec = heroInputStates[i - 1].msec;
                    }

                    heroInputStates[0].inputHorizontalB = inputHorizontalB;
                    heroInputStates[0].inputHorizontalValue = inputHorizontalValue;
                    heroInputStates[0].inputJumpBool = inputJumpBool;
                    heroInputStates[0].inputFireBool = inputFireBool;
                    heroInputStates[0].msec = msec;
                    NetworkManager.instance.validHeroInputStateCount = Mathf.Min(NetworkManager.instance.validHeroInputStateCount + 1, heroInputStates.Length);
                }
            }

            // Clearing after each send means the next packet reports no input unless input is set
            // again before it.
            inputHorizontal = 0;
            inputJump = false;
            inputFire = false;
        }
        else if (stream.isReading)
        {
            if (Network.isServer)
            {
                // A packet older than the last accepted one is skipped unread, so late input
                // cannot override newer input.
                if (lastTimeStamp == -1 || info.timestamp >= lastTimeStamp)
                {
                    lastTimeStamp = info.timestamp;
                    stream.Serialize(ref inputHorizontalB);
                    stream.Serialize(ref inputHorizontalValue);
                    stream.Serialize(ref inputJumpBool);
                    stream.Serialize(ref inputFireBool);
                    stream.Serialize(ref msec);
                    if (heroControllerScript != null)
                    {
                        if (!inputHorizontalB)
                            inputHorizontal = 0;
                        else if (inputHorizontalValue)
                            inputHorizontal = 1;
                        else
                            inputHorizontal = -1;

                        inputJump = inputJumpBool;
                        inputFire = inputFireBool;
                        heroControllerScript.inputHorizontal = inputHorizontal;
                        // rotationY is not in the packet, so the server passes on whatever value
                        // this field already holds.
                        heroControllerScript.rotationY = rotationY;
                        heroControllerScript.inputJump = (inputJump != false) ? ButtonState.Pressed : ButtonState.None;
                        heroControllerScript.inputFire = (inputFire != false) ? ButtonState.Pressed : ButtonState.None;
                        heroControllerScript.useRotationY = true;
                        // Updates only the first existing player whose object is this one: its
                        // jump and fire status and its msec clock.
                        for (int i = 0; i < GameManager.instance.players.Length; i++)
                        {
                            var tmpPlayer = GameManager.instance.players[i];
                            if (tmpPlayer != null)
                            {
                                if (tmpPlayer.exist && tmpPlayer.@object == gameObject)
                                {
                                    tmpPlayer.jumpStatus = inputJump;
                                    tmpPlayer.fireStatus = inputFire;
                                    // The difference is unwrapped on the 20000 cycle: negative
                                    // values gain 20000, and values over 5000 count as negative. A
                                    // client stamp of 100 against 19950 gives 150. A stamp of
                                    // 19950 against 100 gives 19850, which becomes -150.
                                    float avg_msec_diff = (float)(msec - tmpPlayer.msec);
                                    if (avg_msec_diff < 0)
                                        avg_msec_diff += 20000;

                                    if (avg_msec_diff > 5000)
                                        avg_msec_diff = (20000 - avg_msec_diff) * -1;

                                    for (int j = differences.Length - 1; j > 0; j--)
                                        differences[j] = differences[j - 1];

                                    differences[0] = avg_msec_diff;
                                    validDifferences = Mathf.Min(validDifferences + 1, differences.Length);
                                    float msecAverageDifference = 0.0f;
                                    for (int j = 0; j < validDifferences; j++)
                                        msecAverageDifference += differences[j];

                                    msecAverageDifference /= validDifferences;
                                    // An average beyond 300 msec snaps the player's msec to the
                                    // client stamp and restarts the averaging. Otherwise 5 percent
                                    // of the average is added, so an average of 40 adds 2.
                                    if (Mathf.Abs(msecAverageDifference) > 300)
                                    {
                                        tmpPlayer.msec = msec;
                                        validDifferences = 0;
                                        break;
                                    }
                                    else
                                        tmpPlayer.msec += msecAverageDifference * 0.05f;

                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Turns the private compact bools into the -1, 0 or 1 direction and the jump and fire flags in
    /// the Tmp fields. FixedUpdate calls it after it loads one history entry.
    /// </summary>
    public virtual void ConvertSimpleToInputTmp()
    {
        if (!inputHorizontalB)
            inputHorizontalTmp = 0;
        else
        {
            if (inputHorizontalValue)
                inputHorizontalTmp = 1;
            else
                inputHorizontalTmp = -1;
        }

        inputJumpTmp = inputJumpBool;
        inputFireTmp = inputFireBool;
    }
}
