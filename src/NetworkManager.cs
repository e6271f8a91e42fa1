/*
 * Buffers the server's world snapshots on clients and turns them into on-screen ball and player
 * positions each frame. It also hosts the RPC endpoints that the server and clients use for
 * joining, leaving, chat, scores, stats, shirts and admin requests. For a playing client, Update
 * blends PredictionManager's predicted histories toward the rendered objects and then reseeds both
 * prediction bodies from the newest snapshot. For spectators and replays it interpolates between
 * buffered snapshots with an adaptive delay, or extrapolates the ball once the delay runs out.
 * Server-side handlers change GameManager and then broadcast short-named RPCs. Most client-side
 * handlers act only when the sender is connections[0]. The SetAllBufferedStates methods pin the
 * buffers and the prediction state to a fixed pose so that nothing slides from stale data.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class NetworkManager : MonoBehaviour
{
    /// <summary>
    /// Number of filled entries in bufferedStates. Both client paths in Update need it above one,
    /// and a reset or disconnect sets it back to zero so old snapshots are ignored.
    /// </summary>
    [System.NonSerialized] public int validStateCount = 0;
    /// <summary>
    /// Received snapshots, with the newest at index 0 and the one before it at index 1;
    /// ShellsortStates orders by descending timestamp. Awake allocates 70 entries, but only the
    /// first validStateCount are read for interpolation.
    /// </summary>
    [System.NonSerialized] public CState[] bufferedStates;

    /// <summary>
    /// Seconds that the spectator or replay view runs behind the newest data. Update moves it by
    /// 0.005 per frame toward a target rather than jumping, so the playback speed never changes
    /// abruptly.
    /// </summary>
    [System.NonSerialized] public double interpolationBackTime = 0.10000000149011612f;
    /// <summary>
    /// Maximum number of seconds past the newest snapshot during which the ball is still
    /// extrapolated from its last two snapshots.
    /// </summary>
    private double extrapolationLimit = 0.5f;
    /// <summary>
    /// Shift register of the last 120 measured delays, each being Network.time minus the newest
    /// snapshot's timestamp. Index 0 holds the newest delay.
    /// </summary>
    private double[] bufferedInterpolationTimes;
    /// <summary>
    /// Count of valid delay samples, capped at the array length. It is at least one whenever the
    /// average is computed, so that division never divides by zero.
    /// </summary>
    private int validInterpolationTimes = 0;
    [System.NonSerialized] public CHeroPlayer[] players;
    private bool youWereKicked;
    private bool youWereBanned;
    /// <summary>
    /// Set by the first Awake that finds it null; any later NetworkManager keeps running but is
    /// never reachable through this field.
    /// </summary>
    [System.NonSerialized] public static NetworkManager instance;
    /// <summary>
    /// Scale for the ball rotation slerp. It is multiplied by Time.deltaTime*60, so at 60 fps the
    /// slerp covers half the remaining angle each frame.
    /// </summary>
    private double lerpFactor = 0.5f;
    private double maxFactor = 0.6499999761581421f;
    /// <summary>
    /// Newest snapshot timestamp seen on the previous Update. When it differs from
    /// bufferedStates[0].timestamp, a new snapshot has arrived this frame.
    /// </summary>
    [System.NonSerialized] public double lastTimeStamp = 0f;
    /// <summary>
    /// Separate marker for the extrapolation branch, so that the ball velocity is recomputed only
    /// once for each new snapshot. It starts at -1 so the first snapshot always triggers the
    /// computation.
    /// </summary>
    private double lastTimeStamp2 = -1f;
    private Vector3 ballVelocity = Vector3.zero;

    [System.NonSerialized] public int validHeroInputStateCount = 0;
    /// <summary>
    /// Local millisecond clock in the same wrap-around range of 20000 as the snapshot msec, so the
    /// difference between the two gives the age of a snapshot.
    /// </summary>
    [System.NonSerialized] public double msec;

    /// <summary>
    /// Snapshots with a timestamp below this value are ignored by both client paths. After a reset
    /// or disconnect it is placed 0.1 s ahead of Network.time, so that snapshots sent before the
    /// reset cannot be used.
    /// </summary>
    [System.NonSerialized] public double networkTimeValidTreshold = -1d;
    /// <summary>
    /// True from FixedUpdate until LateUpdate. During Update it therefore shows whether at least
    /// one physics step ran in this frame.
    /// </summary>
    [System.NonSerialized] public bool physicsThisFrame = false;
    /// <summary>
    /// Ensures that the freeze after a disconnect runs once; after that, Update does nothing on a
    /// disconnected client.
    /// </summary>
    private bool afterDisconnectedDone = false;
    /// <summary>
    /// The previous frame's interpLength. The value -1 means there is no usable previous value, and
    /// then the prediction blending in Update is skipped.
    /// </summary>
    private float prevInterpLength = -1f;
    /// <summary>
    /// Age in seconds of the newest snapshot relative to the local msec clock, clamped to
    /// interpLimit. It also sets the time scale handed to PredictionManager.
    /// </summary>
    [System.NonSerialized] public float interpLength = 0f;
    private float interpLimit = 1f;
    /// <summary>
    /// The ball position rendered last frame on a playing client. The disconnect freeze pins the
    /// ball there.
    /// </summary>
    [System.NonSerialized] public Vector3 prevBallPosition;
    [System.NonSerialized] public Vector3 prevHeroPosition;
    [System.NonSerialized] public Vector3 prevHeroVelocity;
    [System.NonSerialized] public Vector3 prevBallVelocity;
    [System.NonSerialized] public Vector3[] prevEnemyPosition;
    [System.NonSerialized] public float ballDistance = 0f;
    private float timer = 0f;
    private int counter = 0;
    private float usedFrameTime = 0f;
    private Vector3 debugPredictionPosition;
    private Vector3 debugDirectPosition;

    /// <summary>
    /// Stored local inputs, each with its own msec. A new snapshot may overwrite one entry with the
    /// inputs the server echoed back, and a reset of the local player clears them by setting
    /// validHeroInputStateCount to zero.
    /// </summary>
    [System.NonSerialized] public CHeroInputState[] heroInputStates;
    
    /// <summary>
    /// Builds all buffers once, with every slot pre-filled with an object, so that later code can
    /// write fields without null checks. Snapshot and input capacities are fixed, and the player
    /// arrays use StaticVariables.maxPlayersMax.
    /// </summary>
    void Awake()
    {
        if(NetworkManager.instance==null)
            NetworkManager.instance = this;

        // Puts this NetworkView in group 0. Start turns off group 10 traffic, which leaves this
        // group unaffected.
        GetComponent<NetworkView>().group = 0;
        bufferedStates = new CState[70];
        for(int i=0; i<bufferedStates.Length; i++)
            bufferedStates[i] = new CState();

        players = new CHeroPlayer[StaticVariables.maxPlayersMax];
        for(int i=0; i<players.Length; i++)
            players[i] = new CHeroPlayer();

        bufferedInterpolationTimes = new double[120];
        heroInputStates = new CHeroInputState[75];
        for(int i=0; i<heroInputStates.Length; i++)
            heroInputStates[i] = new CHeroInputState();

        prevEnemyPosition = new Vector3[StaticVariables.maxPlayersMax];

        afterDisconnectedDone = false;
    }
    
    /// <summary>
    /// Chooses the send rate for the peer's role. The server then stops sending group 10 messages,
    /// and a client stops receiving group 10 messages from its only connection, the server.
    /// </summary>
    void Start()
    {
        if(Network.isClient)
            Network.sendRate = (float)StaticVariables.clientSendRate;
        else
            Network.sendRate = (float)StaticVariables.serverSendRate;

        if(Network.isServer)
            Network.SetSendingEnabled(10, false);
        if(Network.isClient)
            Network.SetReceivingEnabled(Network.connections[0], 10, false);
    }
    
    /// <summary>
    /// FixedUpdate runs before Update in a frame with a physics step, so Update sees true exactly
    /// in those frames.
    /// </summary>
    void FixedUpdate()
    {
        physicsThisFrame = true;
    }

    /// <summary>
    /// Clearing the flag after Update keeps a frame without a physics step from seeing a stale
    /// true.
    /// </summary>
    void LateUpdate()
    {
        physicsThisFrame = false;
    }
    
    /// <summary>
    /// Runs one of three paths each frame. A disconnected client is frozen once and then skipped. A
    /// playing client blends predicted history into the rendered objects and reseeds prediction. A
    /// spectator or replay interpolates buffered snapshots. It finally stores interpLength for the
    /// next frame's history lookup.
    /// </summary>
    void Update()
    {
        // A non-empty disconnectedMessage marks a client as disconnected. Once the freeze has run,
        // the rest of Update is skipped for that client.
        if(!(!Network.isServer && GameManager.instance.disconnectedMessage!=string.Empty && afterDisconnectedDone))
        {
            // One-time freeze on disconnect. The ball is pinned to its last rendered position and
            // every Red or Blue player to the newest snapshot position, facing -90 degrees. The
            // freeze then sets the validity threshold ahead and drops the buffered snapshots.
            if(!Network.isServer && GameManager.instance.disconnectedMessage!=string.Empty && !afterDisconnectedDone)
            {
                if(GameManager.instance.ballObject!=null)
                    SetAllBufferedStatesForBall(prevBallPosition, GameManager.instance.ballObject.transform.rotation);

                for(int i=0; i<GameManager.instance.players.Length; i++)
                {
                    if(GameManager.instance.players[i].exist && GameManager.instance.players[i].@object!=null)
                    {
                        if(GameManager.instance.players[i].team==Team.Red || GameManager.instance.players[i].team==Team.Blue)
                            SetAllBufferedStatesForPlayer(i, bufferedStates[0].players[i].position, -90f);
                    }
                }

                networkTimeValidTreshold = Network.time + 0.10000000149011612f;
                validStateCount = 0;
                afterDisconnectedDone = true;
            }
            else
            {
                // A change in the newest timestamp means a snapshot arrived. usedFrameTime is then
                // reset, because the history consumed since the last snapshot starts again from
                // zero.
                bool newState;
                if(lastTimeStamp!=bufferedStates[0].timestamp)
                {
                    newState = true;
                    usedFrameTime = 0f;
                }
                else
                {
                    newState = false;
                }

                lastTimeStamp = bufferedStates[0].timestamp;

                // Prediction runs only for a connected client whose local player is on a team,
                // when the game is not paused, at least two snapshots are held and the newest is
                // past the validity threshold.
                if(Network.isClient && GameManager.instance.localPlayer!=null && GameManager.instance.localPlayer.team!=Team.Spec && !GameManager.instance.isPaused && validStateCount>1
                    && bufferedStates[0].timestamp>=networkTimeValidTreshold)
                {
                    // Limits a single frame's delta to one 60 Hz step, so that a slow frame cannot
                    // stack many physics steps on the prediction.
                    if(Network.isClient)
                        Time.maximumDeltaTime = 0.0166666f;

                    // Both clocks are brought into 0..19999 before subtracting. The snapshot value
                    // is written back as a short because that field is a short.
                    if(msec>=20000d)
                        msec -= 20000;
                    if(bufferedStates[0].msec>=20000)
                        bufferedStates[0].msec = ((short)(bufferedStates[0].msec - 20000));

                    // Converts the wrapped millisecond gap to seconds. Local 150 and snapshot
                    // 19900 give -19750, plus 20000 gives 250, which becomes 0.25 s. A gap over
                    // 5000 ms is treated as 0.
                    interpLength = (float)(msec - bufferedStates[0].msec);
                    if(interpLength<0f)
                        interpLength += 20000f;
                    if(interpLength>5000f)
                        interpLength = 0f;
                    interpLength *= 0.001f;

                    // Caps the lag at interpLimit (1 s), which also limits the time scale passed
                    // to PredictionManager at the end of this path.
                    if(interpLength>interpLimit)
                        interpLength = interpLimit;

                    // Uses the previous frame's lag, so the lag must have been measured last frame
                    // and the prediction history must hold at least one state.
                    if(prevInterpLength>=0 && PredictionManager.instance.validRigidbodyStates>0)
                    {
                        int state1 = PredictionManager.instance.validRigidbodyStates - 1;
                        int state2 = PredictionManager.instance.validRigidbodyStates - 1;
                        float delta = 0f;
                        float factor = 0f;

                        // Picks the stored state just older than prevInterpLength and its
                        // successor. The successor is clamped to the last valid index, so at the
                        // end of the history both refer to the same state.
                        state1 = PredictionManager.instance.FindOlderStateNumber(prevInterpLength);
                        state2 = Mathf.Min(state1 + 1, PredictionManager.instance.validRigidbodyStates - 1);

                        CRigidbodyState prevState = PredictionManager.instance.playerRigidbodyStates[state1];
                        CRigidbodyState nextState = PredictionManager.instance.playerRigidbodyStates[state2];
                        // The history timestamps are compared directly with prevInterpLength, so
                        // they are on that same seconds scale. States at 0.02 and 0.04 with
                        // prevInterpLength 0.03 give a factor of 0.5. When the gap is 0.0001 or
                        // less, the factor stays 0, which selects the older state. Nothing clamps
                        // the factor to 0..1.
                        delta = (float)(nextState.timestamp - prevState.timestamp);
                        factor = 0f;

                        if(delta>0.0001f)
                            factor = (float)((prevInterpLength - prevState.timestamp)/delta);

                        // No snapshot arrived this frame. The lag is measured again and then
                        // reduced by usedFrameTime, which grows by the older state's timestamp
                        // each frame. For example, a lag of 0.25 s minus 0.05 s used gives 0.20 s
                        // left to resimulate.
                        if(!newState)
                        {
                            interpLength = (float)(msec - bufferedStates[0].msec);
                            if(interpLength<0f)
                                interpLength += 20000f;
                            if(interpLength>5000f)
                                interpLength = 0f;
                            interpLength *= 0.001f;

                            usedFrameTime = (float)(usedFrameTime + prevState.timestamp);
                            interpLength -= usedFrameTime;

                            // A negative remainder is clamped to zero and logged, so the
                            // resimulation never runs backwards.
                            if(interpLength<0f)
                            {
                                interpLength = 0f;
                                Debug.Log("MINUS DZIWNE");
                            }
                            if(interpLength>interpLimit)
                                interpLength = interpLimit;
                        }

                        // The resimulation starts from the snapshot's msec. When no new snapshot
                        // arrived, the seconds already consumed are added, converted to
                        // milliseconds.
                        if(!newState)
                            PredictionManager.instance.simulationStartReceivedMsec = bufferedStates[0].msec + usedFrameTime * 1000f;
                        else
                            PredictionManager.instance.simulationStartReceivedMsec = bufferedStates[0].msec;
                        
                        if(GameManager.instance.ballObject!=null)
                        {
                            // The ball uses the same two history indices and factor as the local
                            // player, so both come from the same moment.
                            CRigidbodyState ballPrevState = PredictionManager.instance.ballRigidbodyStates[state1];
                            CRigidbodyState ballNextState = PredictionManager.instance.ballRigidbodyStates[state2];

                            Vector3 positionBall = Vector3.Lerp(ballPrevState.position, ballNextState.position, factor);
                            Quaternion rotationBall = Quaternion.Slerp(ballPrevState.rotation, ballNextState.rotation, factor);

                            debugPredictionPosition = positionBall;
                            debugDirectPosition = PredictionManager.instance.ballDirectRigidbodyStates.position;
                            // Measures how far the directly simulated ball is from the
                            // interpolated prediction. At or beyond antiLagResetDistanceBall the
                            // ball snaps. Below it, the ball closes a share of 36*delta of the gap
                            // each frame, about 60% at 60 fps.
                            ballDistance = Vector3.Distance(PredictionManager.instance.ballDirectRigidbodyStates.position, positionBall);
                            if(ballDistance>=StaticVariables.antiLagResetDistanceBall)
                            {
                                GameManager.instance.ballObject.transform.position = positionBall;
                            }
                            else
                            {
                                GameManager.instance.ballObject.transform.position = Vector3.Lerp(PredictionManager.instance.ballDirectRigidbodyStates.position, positionBall, 36f*GameManager.instance.delta);
                            }
                            // The rendered rotation always comes from the direct body. Ball types
                            // named "Puck" or "Fire Puck" are then forced upright, and that
                            // upright rotation is what seeds the direct body.
                            GameManager.instance.ballObject.transform.rotation = PredictionManager.instance.ballDirectRigidbodyStates.rotation;

                            Quaternion newRotationBall = new Quaternion();
                            if(GameManager.instance.currentBallIndex>=0
                                && (StaticVariables.balls[GameManager.instance.currentBallIndex]=="Puck" 
                                || StaticVariables.balls[GameManager.instance.currentBallIndex]=="Fire Puck"))
                            {
                                newRotationBall = Quaternion.identity;
                                GameManager.instance.ballObject.transform.rotation = newRotationBall;
                            }
                            else
                                newRotationBall = GameManager.instance.ballObject.transform.rotation;

                            // Seeds the directly simulated ball from what is now on screen, using
                            // the velocities of the newer history state.
                            PredictionManager.instance.PrepareDirectRigidbodyBall(GameManager.instance.ballObject.transform.position, 
                                newRotationBall, ballNextState.velocity, ballNextState.angularVelocity);

                            // Seeds the resimulated ball from the older history state, or from the
                            // new snapshot when one arrived. The snapshot's velocity is rebuilt
                            // from its X and Z parts with Y set to zero.
                            if(!newState)
                                PredictionManager.instance.PrepareRigidbodyBall(ballPrevState.position, PredictionManager.instance.ballDirectRigidbodyStates.rotation, 
                                    ballPrevState.velocity, ballPrevState.angularVelocity);
                            else
                                PredictionManager.instance.PrepareRigidbodyBall(bufferedStates[0].ballPosition, PredictionManager.instance.ballDirectRigidbodyStates.rotation, 
                                    new Vector3(bufferedStates[0].ballVelocityX, 0f, bufferedStates[0].ballVelocityZ), bufferedStates[0].ballAngularVelocity);

                            prevBallPosition = GameManager.instance.ballObject.transform.position;
                            prevBallVelocity = ballNextState.velocity;
                        }

                        // Only existing Red or Blue players with a spawned object take part.
                        // Spectators are left alone.
                        for(int i=0; i<GameManager.instance.players.Length; i++)
                        {
                            if(GameManager.instance.players[i].exist && GameManager.instance.players[i].@object!=null)
                            {
                                if(GameManager.instance.players[i].team==Team.Red || GameManager.instance.players[i].team==Team.Blue)
                                {
                                    HeroController heroController = GameManager.instance.players[i].@object.GetComponent<HeroController>();

                                    // The local player is reconciled against PredictionManager's
                                    // own player history. Every other player uses the per-index
                                    // enemy history.
                                    if(GameManager.instance.players[i].networkPlayer==Network.player)
                                    {
                                        prevState = PredictionManager.instance.playerRigidbodyStates[state1];
                                        nextState = PredictionManager.instance.playerRigidbodyStates[state2];
                                        // Interpolates the predicted history at the same factor as
                                        // the ball. The error distance is stored on HeroController
                                        // for other code to read.
                                        Vector3 position = Vector3.Lerp(prevState.position, nextState.position, factor);
                                        float dist = Vector3.Distance(PredictionManager.instance.playerDirectRigidbodyStates.position, position);
                                        heroController.heroDistanceError = dist;
                                        // At or beyond antiLagResetDistanceHero the hero snaps to
                                        // the prediction. Otherwise it is eased toward it.
                                        if(dist>=StaticVariables.antiLagResetDistanceHero)
                                        {
                                            GameManager.instance.players[i].@object.transform.position = position;
                                        }
                                        else
                                        {
                                            Vector3 pos2 = PredictionManager.instance.playerDirectRigidbodyStates.position;
                                            
                                            if(Network.isServer)
                                            {
                                                GameManager.instance.players[i].@object.transform.position = Vector3.Lerp(pos2, position, 18f*GameManager.instance.delta);
                                            }
                                            else
                                            {
                                                // A larger error speeds up convergence: the speed is
                                                // 18 + 12*dist, kept within 18..38. With dist 0.5
                                                // and delta 1/60, the speed is 24 and the factor is
                                                // 1-exp(-0.4), about 0.33, so the result does not
                                                // depend on the frame rate.
                                                float adaptiveSpeed = Mathf.Clamp(18f + dist * 12f, 18f, 38f);
                                                float adaptiveFactor = 1f - Mathf.Exp(-adaptiveSpeed * GameManager.instance.delta);
                                                GameManager.instance.players[i].@object.transform.position = Vector3.Lerp(pos2, position, adaptiveFactor);
                                            }
                                        }

                                        prevHeroPosition = GameManager.instance.players[i].@object.transform.position;
                                        prevHeroVelocity = nextState.velocity;

                                        // Seeds the direct player body at the rendered position
                                        // but keeps its own velocity, speeds, knockback and jump
                                        // flags. The kick wait is reset to 0.
                                        PredictionManager.instance.PrepareDirectRigidbodyPlayer(GameManager.instance.players[i].@object.transform.position, -90f, PredictionManager.instance.playerDirectRigidbodyStates.velocity, 
                                            PredictionManager.instance.playerDirectRigidbodyStates.speedHorizontal, PredictionManager.instance.playerDirectRigidbodyStates.speedVertical, 
                                            PredictionManager.instance.playerDirectRigidbodyStates.knockBack, 0f, PredictionManager.instance.playerDirectRigidbodyStates.canJump, 
                                            PredictionManager.instance.playerDirectRigidbodyStates.canIncreaseJump);

                                        // The resimulation seed comes from the older history
                                        // state, or from the new snapshot when one arrived. The
                                        // snapshot's knockback is rebuilt from X and Z.
                                        if(!newState)
                                        {
                                            PredictionManager.instance.PrepareRigidbodyPlayer(prevState.position, -90f, new Vector3(0.1f, 0f, 0.1f), prevState.speedHorizontal, 
                                                prevState.speedVertical, prevState.knockBack, prevState.kickWaitTimer, prevState.canJump, prevState.canIncreaseJump);
                                        }
                                        else
                                        {
                                            PredictionManager.instance.PrepareRigidbodyPlayer(bufferedStates[0].players[i].position, -90f, new Vector3(0.1f, 0f, 0.1f), 
                                                bufferedStates[0].players[i].speedHorizontal, bufferedStates[0].players[i].speedVertical, new Vector3(bufferedStates[0].players[i].knockBackX, 0f, bufferedStates[0].players[i].knockBackZ), 
                                                bufferedStates[0].players[i].kickWaitTimer, bufferedStates[0].players[i].canJump, bufferedStates[0].players[i].canIncreaseJump);
                                        }

                                        // When a new snapshot arrives, one stored local input is
                                        // replaced with what the server reports for this player.
                                        // firstN is the millisecond offset of the simulation start
                                        // from the last stored input, wrapped into 0..19999. For
                                        // example, a start of 50 with a last input at 19900 gives
                                        // -19850, which becomes 150.
                                        if(newState)
                                        {
                                            short firstN = (short)PredictionManager.instance.simulationStartReceivedMsec;
                                            // This local short hides the msec field for the rest
                                            // of the block.
                                            short msec = 0;
                                            if(instance.validHeroInputStateCount>0)
                                            {
                                                firstN = (short)(PredictionManager.instance.simulationStartReceivedMsec - heroInputStates[instance.validHeroInputStateCount-1].msec);
                                                if(firstN<0)
                                                    firstN += 20000;
                                            }

                                            // Walks the inputs in array order and overwrites only
                                            // the first one whose wrapped offset from the last
                                            // stored input is not later than firstN.
                                            for(int j=0; j<instance.validHeroInputStateCount; j++)
                                            {
                                                msec = (short)(heroInputStates[j].msec - heroInputStates[instance.validHeroInputStateCount-1].msec);
                                                if(msec<0)
                                                    msec += 20000;

                                                if(msec<=(short)firstN)
                                                {
                                                    heroInputStates[j].inputHorizontalB = bufferedStates[0].players[i].inputHorizontalB;
                                                    heroInputStates[j].inputHorizontalValue = bufferedStates[0].players[i].inputHorizontalValue;
                                                    heroInputStates[j].inputJumpBool = bufferedStates[0].players[i].jumpStatus;
                                                    heroInputStates[j].inputFireBool = bufferedStates[0].players[i].fireStatus;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Remote players on a playing client get the snapshot's
                                        // jump and fire flags directly, and their position is
                                        // eased from the enemy history. The easing uses a fixed
                                        // rate of 18*delta and snaps at antiLagResetDistanceEnemy.
                                        prevState = PredictionManager.instance.enemyRigidbodyStates[i].rigidbodyState[state1];
                                        nextState = PredictionManager.instance.enemyRigidbodyStates[i].rigidbodyState[state2];

                                        GameManager.instance.players[i].jumpStatus = bufferedStates[0].players[i].jumpStatus;
                                        GameManager.instance.players[i].fireStatus = bufferedStates[0].players[i].fireStatus;
                                        Vector3 position = Vector3.Lerp(prevState.position, nextState.position, factor);
                                        float dist = Vector3.Distance(PredictionManager.instance.enemyDirectRigidbodyStates[i].position, position);
                                        heroController.heroDistanceError = dist;
                                        if(dist>=StaticVariables.antiLagResetDistanceEnemy)
                                            GameManager.instance.players[i].@object.transform.position = position;
                                        else
                                            GameManager.instance.players[i].@object.transform.position = Vector3.Lerp(PredictionManager.instance.enemyDirectRigidbodyStates[i].position, position, 18f*GameManager.instance.delta);

                                        prevEnemyPosition[i] = GameManager.instance.players[i].@object.transform.position;

                                        // Same seeding pattern as for the local player: the direct
                                        // body starts from the rendered pose, and the resimulated
                                        // body starts from history or from the new snapshot.
                                        PredictionManager.instance.PrepareDirectRigidbodyEnemy(i, GameManager.instance.players[i].@object.transform.position, PredictionManager.instance.enemyDirectRigidbodyStates[i].velocity, 
                                            PredictionManager.instance.enemyDirectRigidbodyStates[i].speedHorizontal, PredictionManager.instance.enemyDirectRigidbodyStates[i].speedVertical, 
                                            PredictionManager.instance.enemyDirectRigidbodyStates[i].knockBack, 0f, PredictionManager.instance.enemyDirectRigidbodyStates[i].canJump, 
                                            PredictionManager.instance.enemyDirectRigidbodyStates[i].canIncreaseJump);

                                        if(!newState)
                                        {
                                            PredictionManager.instance.PrepareRigidbodyEnemy(i, prevState.position, new Vector3(0.1f, 0f, 0.1f), prevState.speedHorizontal, 
                                                prevState.speedVertical, prevState.knockBack, prevState.kickWaitTimer, prevState.canJump, prevState.canIncreaseJump);
                                        }
                                        else
                                        {
                                            PredictionManager.instance.PrepareRigidbodyEnemy(i, bufferedStates[0].players[i].position, new Vector3(0.1f, 0f, 0.1f), 
                                                bufferedStates[0].players[i].speedHorizontal, bufferedStates[0].players[i].speedVertical, new Vector3(bufferedStates[0].players[i].knockBackX, 0f, bufferedStates[0].players[i].knockBackZ), 
                                                bufferedStates[0].players[i].kickWaitTimer, bufferedStates[0].players[i].canJump, bufferedStates[0].players[i].canIncreaseJump);
                                        }

                                        // Feeds the server's view of this player's input into the
                                        // prediction helper. When inputHorizontalB is false the
                                        // input is 0. When it is true, inputHorizontalValue
                                        // chooses 1 or -1.
                                        HeroClientPredictionHelper heroClientPredictionHelper = GameManager.instance.players[i].@object.GetComponent<HeroClientPredictionHelper>();
                                        if(bufferedStates[0].players[i].inputHorizontalB)
                                        {
                                            if(bufferedStates[0].players[i].inputHorizontalValue)
                                                heroClientPredictionHelper.inputHorizontal = 1;
                                            else
                                                heroClientPredictionHelper.inputHorizontal = -1;
                                        }
                                        else
                                        {
                                            heroClientPredictionHelper.inputHorizontal = 0;
                                        }

                                        heroClientPredictionHelper.inputJumpBool = bufferedStates[0].players[i].jumpStatus;
                                        heroClientPredictionHelper.inputFireBool = bufferedStates[0].players[i].fireStatus;
                                    }
                                }
                            }
                        }
                    }

                    // Makes the time scale grow with the lag: 3 plus the number of fixed steps
                    // that fit in interpLength. For example, 0.1 s at a fixed step of 0.02 gives 3
                    // + 5 = 8.
                    PredictionManager.instance.SetTimeScale((int)(3 + interpLength / Time.fixedDeltaTime));
                }
                else
                {
                    // Outside the prediction path the previous lag is marked unusable.
                    prevInterpLength = -1f;
                }

                // && binds tighter than ||, so this path runs either for a client spectator
                // holding at least two valid snapshots past the threshold, or during any replay
                // that holds at least one snapshot.
                if(Network.isClient && GameManager.instance.localPlayer!=null && GameManager.instance.localPlayer.team==Team.Spec && validStateCount>1 
                    && bufferedStates[0].timestamp>=networkTimeValidTreshold || ReplayManager.instance.isPlaying && validStateCount>0)
                {
                    prevInterpLength = -1f;

                    // Spectating and replays use normal speed and allow longer frames, since no
                    // prediction depends on them.
                    PredictionManager.instance.SetTimeScale(1f);

                    Time.maximumDeltaTime = 0.1f;

                    if(Network.isClient || ReplayManager.instance.isPlaying)
                    {
                        double maxDiffTime = 0.0;

                        // Shifts the delay history down by one and stores the current delay at
                        // index 0. The oldest sample drops off the end.
                        for(int j=bufferedInterpolationTimes.Length-1; j>0; j--)
                            bufferedInterpolationTimes[j] = bufferedInterpolationTimes[j-1];
                        bufferedInterpolationTimes[0] = Network.time - bufferedStates[0].timestamp;

                        validInterpolationTimes = Mathf.Min(validInterpolationTimes+1, bufferedInterpolationTimes.Length);

                        // Live only. The target delay is the largest recent delay plus 0.01 s,
                        // clamped to StaticVariables' minimum and maximum interpolation times. For
                        // example, a maximum of 0.083 gives a target of 0.093; a current 0.1
                        // becomes 0.095 and then 0.093 on the next frames.
                        if(!ReplayManager.instance.isPlaying)
                        {
                            double averageTime = 0.0;
                            for(int i=0; i<validInterpolationTimes; i++)
                            {
                                if(bufferedInterpolationTimes[i]>maxDiffTime)
                                    maxDiffTime = bufferedInterpolationTimes[i];

                                averageTime += bufferedInterpolationTimes[i];
                            }
                            
                            averageTime /= validInterpolationTimes;

                            maxDiffTime += 0.009999999776482582f;

                            if(maxDiffTime>StaticVariables.maxInterpolationTime)
                                maxDiffTime = StaticVariables.maxInterpolationTime;
                            if(maxDiffTime<StaticVariables.minInterpolationTime)
                                maxDiffTime = StaticVariables.minInterpolationTime;

                            if(interpolationBackTime<maxDiffTime)
                            {
                                interpolationBackTime += 0.004999999888241291f;
                                if(interpolationBackTime>maxDiffTime)
                                    interpolationBackTime = maxDiffTime;
                            }
                            else if(interpolationBackTime>maxDiffTime)
                            {
                                interpolationBackTime -= 0.004999999888241291f;
                                if(interpolationBackTime<maxDiffTime)
                                    interpolationBackTime = maxDiffTime;
                            }
                        }

                        double interpolationTime = 0.0;
                        if(ReplayManager.instance.isPlaying)
                        {
                            // During a replay the delay target depends on playback speed: 0.1 s at
                            // 1x or faster, 0.15 s from 0.5x, otherwise 0.25 s. Replay snapshots
                            // are placed against Time.time, while live ones are placed against
                            // Network.time.
                            float maxInterBackTime = 0.0f;
                            if(ReplayManager.instance.playingSpeed>=1f)
                                maxInterBackTime = 0.1f;
                            else if(ReplayManager.instance.playingSpeed>=0.5f)
                                maxInterBackTime = 0.15f;
                            else
                                maxInterBackTime = 0.25f;

                            if(interpolationBackTime<maxInterBackTime)
                            {
                                interpolationBackTime += 0.004999999888241291f;
                                if(interpolationBackTime>maxInterBackTime)
                                    interpolationBackTime = maxInterBackTime;
                            }
                            else if(interpolationBackTime>maxInterBackTime)
                            {
                                interpolationBackTime -= 0.004999999888241291f;
                                if(interpolationBackTime<maxInterBackTime)
                                    interpolationBackTime = maxInterBackTime;
                            }

                            interpolationTime = Time.time - interpolationBackTime;
                        }
                        else
                        {                             
                            interpolationTime = Network.time - interpolationBackTime;
                        }

                        // When the newest snapshot is still ahead of the render time, the loop
                        // scans from newest to older for the first snapshot at or before that
                        // time, falling back to the oldest valid one.
                        if(bufferedStates[0].timestamp>interpolationTime)
                        {
                            for(int i=0; i<validStateCount; i++)
                            {
                                if(bufferedStates[i].timestamp<=interpolationTime || i==validStateCount-1)
                                {
                                    // rhs is the newer neighbour and lhs the older. t = (target -
                                    // lhs)/(rhs - lhs), so snapshots at 10.00 and 10.05 with a
                                    // target of 10.02 give t = 0.4. With a single snapshot both
                                    // are the same entry and t stays 0.
                                    CState rhs = bufferedStates[Mathf.Max(i-1, 0)];
                                    CState lhs = bufferedStates[i];

                                    double length = rhs.timestamp - lhs.timestamp;
                                    float t = 0.0f;
                                    float dot = 0f;
                                    
                                    if(length>0.0001f)
                                        t = (float)((interpolationTime - lhs.timestamp)/length);

                                    // The ball is placed directly only for replays and spectators.
                                    // Its rigidbody velocities are zeroed so that physics does not
                                    // move it away between frames.
                                    if(ReplayManager.instance.isPlaying || GameManager.instance.localPlayer!=null && GameManager.instance.localPlayer.team==Team.Spec)
                                    {
                                        GameManager.instance.ballObject.transform.position = Vector3.Lerp(lhs.ballPosition, rhs.ballPosition, t);
                                        GameManager.instance.ballObject.transform.rotation = Quaternion.Slerp(lhs.ballRotation, rhs.ballRotation, t);
                                        if(GameManager.instance.ballObject.GetComponent<Rigidbody>()!=null)
                                        {
                                            GameManager.instance.ballObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
                                            GameManager.instance.ballObject.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                                        }
                                    }

                                    for(int j=0; j<GameManager.instance.players.Length; j++)
                                    {
                                        if(GameManager.instance.players[j].exist && GameManager.instance.players[j].@object!=null)
                                        {
                                            if(GameManager.instance.players[j].team==Team.Red || GameManager.instance.players[j].team==Team.Blue)
                                            {
                                                // The local player's own object is never moved here.
                                                // Other players take their position from the
                                                // interpolation and their jump and fire flags from
                                                // the newer snapshot.
                                                if(GameManager.instance.players[j].networkPlayer!=Network.player)
                                                {
                                                    if(ReplayManager.instance.isPlaying || GameManager.instance.localPlayer!=null && GameManager.instance.localPlayer.team==Team.Spec)
                                                    {
                                                        GameManager.instance.players[j].@object.transform.position = Vector3.Lerp(lhs.players[j].position, rhs.players[j].position, t);
                                                        GameManager.instance.players[j].jumpStatus = rhs.players[j].jumpStatus;
                                                        GameManager.instance.players[j].fireStatus = rhs.players[j].fireStatus;

                                                        if(GameManager.instance.players[j].@object.GetComponent<Rigidbody>()!=null)
                                                        {
                                                            GameManager.instance.players[j].@object.GetComponent<Rigidbody>().velocity = Vector3.zero;
                                                            GameManager.instance.players[j].@object.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // Only the first matching pair is used, so each frame is
                                    // interpolated once.
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // The render time has passed the newest snapshot. Live play then
                            // extrapolates, but only for up to extrapolationLimit seconds and only
                            // with at least two snapshots.
                            if(!ReplayManager.instance.isPlaying)
                            {
                                if(validStateCount>=2 && (float)(interpolationTime-bufferedStates[0].timestamp) < extrapolationLimit)
                                {
                                    // The ball velocity is recomputed only when a new snapshot
                                    // arrives, as the position change divided by the time gap. A
                                    // change of 0.5 in X over 0.05 s gives 10 units/s. The
                                    // positive-gap check prevents division by zero.
                                    if(lastTimeStamp2!=bufferedStates[0].timestamp && bufferedStates[0].timestamp - bufferedStates[1].timestamp>0)
                                    {
                                        ballVelocity = bufferedStates[0].ballPosition - bufferedStates[1].ballPosition;
                                        ballVelocity /= (float)(bufferedStates[0].timestamp - bufferedStates[1].timestamp);
                                        GameManager.instance.ballObject.GetComponent<Rigidbody>().velocity = ballVelocity;
                                    }

                                    lastTimeStamp2 = bufferedStates[0].timestamp;

                                    if(GameManager.instance.ballObject.GetComponent<Rigidbody>()!=null)
                                        GameManager.instance.ballObject.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;

                                    Quaternion rotationStart = bufferedStates[1].ballRotation;
                                    Quaternion rotationEnd = bufferedStates[0].ballRotation;
                                    Quaternion rotationPredict = new Quaternion();
                                    double timeStart = bufferedStates[1].timestamp;
                                    double timeEnd = bufferedStates[0].timestamp;
                                    double timeFrame = interpolationTime;

                                    // Extrapolates the rotation by scaling the rotation between
                                    // the last two snapshots. timestep goes above 1 past the
                                    // newest snapshot; with snapshots at 10.00 and 10.05 and a
                                    // target of 10.075 it is 1.5, so a 40° turn becomes 60°.
                                    Quaternion difference = rotationEnd * Quaternion.Inverse(rotationStart);
                                    double timestep = (timeFrame-timeStart) / (timeEnd-timeStart);
                                    float angle = 0f;
                                    Vector3 axis;

                                    difference.ToAngleAxis(out angle, out axis);

                                    // ToAngleAxis returns 0..360, so larger angles are folded to
                                    // negative values. The extrapolated turn then goes the short
                                    // way round.
                                    if(angle>180f)
                                        angle -= 360f;

                                    angle = (float)((angle * timestep) % 360.0);
                                    rotationPredict = Quaternion.AngleAxis(angle, axis) * rotationStart;

                                    // The rotation eases toward the prediction instead of
                                    // snapping, which hides the step when a new snapshot changes
                                    // the prediction.
                                    GameManager.instance.ballObject.transform.rotation = Quaternion.Slerp(GameManager.instance.ballObject.transform.rotation, rotationPredict, (float)(lerpFactor*Time.deltaTime*60));
                                }
                            
                                // Spectators ease every other team player toward the newest
                                // snapshot, 0.3*dt*60 of the gap per frame, and face them at -90
                                // degrees yaw.
                                if(GameManager.instance.localPlayer!=null && GameManager.instance.localPlayer.team==Team.Spec)
                                {
                                    for(int j=0; j<GameManager.instance.players.Length; j++)
                                    {
                                        if(GameManager.instance.players[j].exist && GameManager.instance.players[j].@object!=null)
                                        {
                                            if(GameManager.instance.players[j].team==Team.Red || GameManager.instance.players[j].team==Team.Blue)
                                            {
                                                if(validStateCount>0 && GameManager.instance.players[j].networkPlayer!=Network.player)
                                                {
                                                    GameManager.instance.players[j].@object.transform.rotation = Quaternion.Euler(0f, -90f, 0f);
                                                    GameManager.instance.players[j].@object.transform.position = Vector3.Lerp(GameManager.instance.players[j].@object.transform.position, bufferedStates[0].players[j].position, 0.3f*Time.deltaTime*60);
                                                    GameManager.instance.players[j].jumpStatus = bufferedStates[0].players[j].jumpStatus;
                                                    GameManager.instance.players[j].fireStatus = bufferedStates[0].players[j].fireStatus;

                                                    if(GameManager.instance.ballObject.GetComponent<Rigidbody>()!=null)
                                                    {
                                                        GameManager.instance.ballObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
                                                        GameManager.instance.ballObject.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The next frame's history lookup and resimulation use this value.
            prevInterpLength = interpLength;
        }
    }
    
    /// <summary>
    /// Server callback. The leave message is written first, because the nick is read from the list
    /// entry that is removed next. The wording depends on whether the player was banned, kicked or
    /// simply left. If the removal returns a slot index, L tells the other peers to clear that
    /// slot.
    /// </summary>
    void OnPlayerDisconnected(NetworkPlayer player)
    {
        int index = GameManager.instance.FindPlayerIndex(player);
        if(index>=0)
        {
            if(GameManager.instance.players[index].banned)
                GameManager.instance.AddCommandToChatAtServer(GameManager.instance.players[index].nick + "^0 " + GameSystem.TranslationSystem.inst.GetStringEnglish(228));
            else if(GameManager.instance.players[index].wasKicked)
                GameManager.instance.AddCommandToChatAtServer(GameManager.instance.players[index].nick + "^0 " + GameSystem.TranslationSystem.inst.GetStringEnglish(229));
            else
                GameManager.instance.AddCommandToChatAtServer(GameManager.instance.players[index].nick + "^0 " + GameSystem.TranslationSystem.inst.GetStringEnglish(230));
        }

        int index2 = GameManager.instance.RemovePlayerFromList(player);
        if(index2>=0)
            GetComponent<NetworkView>().RPC("L", RPCMode.Others, index2);
    }

    /// <summary>
    /// Server coroutine for a new connection. A banned IP gets W, which sets the client's banned
    /// flag so its disconnect message says so, and is then disconnected. Otherwise the game
    /// settings and every existing player are sent first, one frame per player, and only then is
    /// the newcomer added as a spectator and announced.
    /// </summary>
    public IEnumerator OnPlayerConnected(NetworkPlayer player)
    {
        for(int i=0; i<GameManager.instance.banList.length; i++)
        {
            if(GameManager.instance.banList[i] as string == player.ipAddress)
            {
                instance.GetComponent<NetworkView>().RPC("W", player);
                Network.CloseConnection(player, true);
                yield break;
            }
        }

        GameManager.instance.SyncScores(player, true);
        GameManager.instance.SyncTime(player, true);
        // K makes the client start a new game with the server's current ball, stadium, limits,
        // status and countdown.
        GetComponent<NetworkView>().RPC("K", player, GameManager.instance.currentBallIndex, GameManager.instance.currentStadiumIndex, 
            GameManager.instance.scoreLimit, GameManager.instance.timeLimit, (int)GameManager.instance.gameStatus, GameManager.instance.countdownTimer);

        for(int i=0; i<GameManager.instance.players.Length; i++)
        {
            CPlayer existingPlayer = GameManager.instance.players[i];
            if(!existingPlayer.exist)
                continue;

            // Existing players are sent with an empty NetworkPlayer, so the newcomer learns their
            // slot and details but not their network identity.
            GetComponent<NetworkView>().RPC("A", player, i, (int)existingPlayer.team, existingPlayer.nick, existingPlayer.countryCode, existingPlayer.isAdmin, new NetworkPlayer());
            GetComponent<NetworkView>().RPC("SteamIDUpdate", player, i, existingPlayer.steamID);
            GetComponent<NetworkView>().RPC("NameBannerStyleUpdate", player, i, existingPlayer.nameBannerStyle);

            // An item above index 1 is replaced by 0 unless the player's availability array covers
            // that index and marks it true. Indices 0 and 1 pass unchecked.
            int itemIndex = existingPlayer.currentItem;
            if(itemIndex>1 && (existingPlayer.itemsAvailable==null || itemIndex>=existingPlayer.itemsAvailable.Length || !existingPlayer.itemsAvailable[itemIndex]))
                itemIndex = 0;

            // A shirt number is kept only when it is within 1..99 and the player owns the item at
            // StaticVariables.shirtNumberID. Otherwise 0 is sent.
            int shirtNumber = existingPlayer.currentShirtNumber;
            if(shirtNumber<1 || shirtNumber>99 || existingPlayer.itemsAvailable==null || StaticVariables.shirtNumberID>=existingPlayer.itemsAvailable.Length 
                || !existingPlayer.itemsAvailable[StaticVariables.shirtNumberID])
                shirtNumber = 0;

            instance.GetComponent<NetworkView>().RPC("A2", player, i, itemIndex, shirtNumber);
            yield return null;
        }

        // The yields above let frames pass, so the connection is checked again before a slot is
        // allocated for a player who may already have left.
        bool stillConnected = false;
        for(int i=0; i<Network.connections.Length; i++)
        {
            if(Network.connections[i]==player)
            {
                stillConnected = true;
                break;
            }
        }
        if(!stillConnected)
            yield break;

        // The newcomer starts as a spectator with an empty nick and country. ChangeNick fills
        // these in when the client sends them.
        int newIndex = GameManager.instance.AddPlayerToList(Team.Spec, string.Empty, string.Empty, false, player);
        CPlayer newPlayer = GameManager.instance.FindPlayer(player);

        if(newIndex>=0)
        {
            for(int i=0; i<GameManager.instance.players.Length; i++)
            {
                CPlayer otherPlayer = GameManager.instance.players[i];
                if(!otherPlayer.exist)
                    continue;

                // Only the newcomer receives its own NetworkPlayer in A. It then gets
                // SendChangeViewID2 for that slot. Other remote players receive an empty
                // NetworkPlayer, and the host's own slot is skipped.
                if(otherPlayer.networkPlayer==player)
                {
                    GetComponent<NetworkView>().RPC("A", player, newIndex, (int)newPlayer.team, newPlayer.nick, newPlayer.countryCode, newPlayer.isAdmin, player);
                    yield return null;
                    GameManager.instance.SendChangeViewID2(i);
                    yield return null;
                }
                else if(otherPlayer.networkPlayer!=Network.player)
                {
                    GetComponent<NetworkView>().RPC("A", otherPlayer.networkPlayer, newIndex, (int)newPlayer.team, newPlayer.nick, newPlayer.countryCode, newPlayer.isAdmin, new NetworkPlayer());
                    yield return null;
                }
            }
        }

        GameManager.instance.ServerOnlyScopeNewConnection(newIndex);
        // Shirt sets are sent as 1 or 2, depending on whether the team uses its first set.
        instance.GetComponent<NetworkView>().RPC("B", player, 0, GameManager.instance.teamRedShirtCode, GameManager.instance.teamRedShirtFirstSet ? 1 : 2);
        yield return null;

        instance.GetComponent<NetworkView>().RPC("B", player, 1, GameManager.instance.teamBlueShirtCode, GameManager.instance.teamBlueShirtFirstSet ? 1 : 2);
        instance.GetComponent<NetworkView>().RPC("Z", player, GameManager.instance.isPaused, GameManager.instance.pauseCountdownTimer);
        StartCoroutine(StatsManager.instance.InitStatsForNewPlayer(newIndex));
        if(GameManager.instance.isRealFootball)
            GetComponent<NetworkView>().RPC("A1", player, (int)GameManager.instance.realStadiumState, GameManager.instance.realStadiumStateRed);
    }

    /// <summary>
    /// Client coroutine. A voluntary leave returns to the server list after 0.3 s. In every other
    /// case it sets disconnectedMessage, which Update checks to freeze the scene. The message is
    /// chosen in this order: banned, kicked, closed by the server, lost.
    /// </summary>
    public IEnumerator OnDisconnectedFromServer(NetworkDisconnection mode)
    {
        StatsManager.instance.ShowStats(0);

        if(GameManager.instance.leave)
        {
            yield return new WaitForSeconds(0.3f);
            Application.LoadLevel("MenuServerList");
            yield break;
        }

        // After a ban the client rebuilds a local offline game and adds itself back as a
        // spectator, so the scene still has a valid local player.
        if(youWereBanned)
        {
            GameManager.instance.RemovePlayerFromListAt(GameManager.instance.localPlayerIndex);
            GameManager.instance.disconnectedMessage = "You have been banned.";
            GameManager.instance.StartNewGame(0, 0, 0, 0, GameStatus.Warmup, 0f);
            GameManager.instance.AddPlayerToList(Team.Spec, StaticVariables.nick, StaticVariables.countryCode, true, Network.player);
            StatsManager.instance.ShowStats(0);
        }
        else if(youWereKicked)
            GameManager.instance.disconnectedMessage = "You were kicked.";
        else if(mode==NetworkDisconnection.Disconnected)
            GameManager.instance.disconnectedMessage = "The room has been closed.";
        else
            GameManager.instance.disconnectedMessage = "Connection has been lost.";

        Screen.lockCursor = false;
        GameManager.instance.SetMenu(true, MenuGameState.Disconnected);
    }
    
    [RPC]
    void K(int ballIndex, int stadiumIndex, int scoreLimit, int timeLimit, int gameStatus, float countdownTimer, NetworkMessageInfo info)
    {
        // On a client, connections[0] is the server, so K ignores calls that do not come from the
        // server. The other client-side handlers in this class repeat the same check.
        if(info.sender!=Network.connections[0])
            return;

        GameManager.instance.StartNewGame(ballIndex, stadiumIndex, scoreLimit, timeLimit, (GameStatus)gameStatus, countdownTimer);
    }
    
    /// <summary>
    /// Appends a player entry received from the server. A, which uses an explicit slot index, is
    /// the form that OnPlayerConnected sends.
    /// </summary>
    [RPC]
    void AddPlayerToList(int team, string nick, string countryCode, bool isAdmin, NetworkPlayer networkPlayer, NetworkMessageInfo info)
    {
        if(info.sender!=Network.connections[0])
            return;

        GameManager.instance.AddPlayerToList((Team)team, nick, countryCode, isAdmin, networkPlayer);
    }
    
    [RPC]
    void A(int index, int team, string nick, string countryCode, bool isAdmin, NetworkPlayer networkPlayer, NetworkMessageInfo info)
    {
        if(info.sender!=Network.connections[0])
            return;

        GameManager.instance.AddPlayerToListAt(index, (Team)team, nick, countryCode, isAdmin, networkPlayer);
    }
    
    /// <summary>
    /// Clears the slot given by the server. OnPlayerDisconnected sends this with the index that
    /// RemovePlayerFromList returned.
    /// </summary>
    [RPC]
    void L(int index, NetworkMessageInfo info)
    {
        if(info.sender!=Network.connections[0])
            return;

        GameManager.instance.RemovePlayerFromListAt(index);
    }
    
    /// <summary>
    /// There is no sender check. The view ID is stored against the calling peer's own connection.
    /// </summary>
    [RPC]
    void ChangeViewID(NetworkViewID viewID, NetworkMessageInfo info)
    {
        GameManager.instance.ChangeViewID(info.sender, viewID);
    }
    
    [RPC]
    void M(NetworkViewID viewID, NetworkMessageInfo info)
    {
        if(info.sender!=Network.connections[0])
            return;

        GameManager.instance.ChangeViewID2(viewID);
    }
    
    /// <summary>
    /// Server side. If the sender has a slot, its steam ID is recorded and broadcast, and
    /// authorisation starts. N is then broadcast to the other peers with the index from ChangeNick.
    /// </summary>
    [RPC]
    void ChangeNick(string nick, string countryCode, string steamID, NetworkMessageInfo info)
    {
        int index = GameManager.instance.ChangeNick(info.sender, nick, countryCode);
        if(index>=0)
        {
            GameManager.instance.players[index].steamID = steamID;
            GetComponent<NetworkView>().RPC("SteamIDUpdate", RPCMode.Others, index, steamID);
            StartCoroutine(ShopManager.instance.ServerAuthPlayer(index));
        }
        GetComponent<NetworkView>().RPC("N", RPCMode.Others, index, nick, countryCode);
    }
    
    [RPC]
    void N(int index, string nick, string countryCode, NetworkMessageInfo info)
    {
        if(info.sender!=Network.connections[0])
            return;

        GameManager.instance.ChangeNickAt(index, nick, countryCode);
    }
    
    /// <summary>
    /// After a team change the player's buffered snapshots are reset to its current pose, so
    /// interpolation does not pull it back toward its old side.
    /// </summary>
    [RPC]
    void O(int index, int team, NetworkMessageInfo info)
    {
        if(info.sender!=Network.connections[0])
            return;

        GameManager.instance.ChangeTeamAt(index, (Team)team);

        if(GameManager.instance.players[index].@object!=null)
            SetAllBufferedStatesForPlayer(index, GameManager.instance.players[index].@object.transform.position, GameManager.instance.players[index].@object.transform.eulerAngles.y);
    }
    
    /// <summary>
    /// After players are reset on the server, every buffered snapshot for each player is pinned to
    /// that player's new pose. The threshold is moved 0.1 s ahead and the count cleared, so
    /// snapshots from before the reset are skipped.
    /// </summary>
    [RPC]
    void P(NetworkMessageInfo info)
    {
        if(info.sender!=Network.connections[0])
            return;

        GameManager.instance.ResetPlayers();

        for(int i=0; i<GameManager.instance.players.Length; i++)
        {
            if(GameManager.instance.players[i].exist && GameManager.instance.players[i].@object!=null)
                SetAllBufferedStatesForPlayer(i, GameManager.instance.players[i].@object.transform.position, GameManager.instance.players[i].@object.transform.eulerAngles.y);
        }

        networkTimeValidTreshold = Network.time + 0.10000000149011612f;
        validStateCount = 0;
    }
    
    [RPC]
    void Z(bool pause, float countdownTimer, NetworkMessageInfo info)
    {
        if(info.sender!=Network.connections[0])
            return;

        GameManager.instance.SetPause(pause, countdownTimer);
    }
    
    [RPC]
    void AA(bool isAtCenter, NetworkMessageInfo info)
    {
        if(info.sender!=Network.connections[0])
            return;

        GameManager.instance.isAtCenter = isAtCenter;
    }
    
    /// <summary>
    /// Admin requests look up the caller's slot from the connection. The request is applied only if
    /// that slot is an admin. This handler applies the new game locally and then broadcasts K.
    /// </summary>
    [RPC]
    void RequestStartNewGame(int ballIndex, int stadiumIndex, int scoreLimit, int timeLimit, int gameStatus, float countdownTimer, NetworkMessageInfo info)
    {
        int index = GameManager.instance.FindPlayerIndex(info.sender);
        if(GameManager.instance.players[index].isAdmin)
        {
            GameManager.instance.StartNewGame(ballIndex, stadiumIndex, scoreLimit, timeLimit, (GameStatus)gameStatus, countdownTimer);
            instance.GetComponent<NetworkView>().RPC("K", RPCMode.Others, ballIndex, stadiumIndex, scoreLimit, timeLimit, (int)gameStatus, countdownTimer);
        }
    }
    
    /// <summary>
    /// Applies the team change, broadcasts it with O and refreshes the view ID for that slot.
    /// </summary>
    [RPC]
    void RequestChangeTeamAt(int index, int team, NetworkMessageInfo info)
    {
        int index2 = GameManager.instance.FindPlayerIndex(info.sender);
        if(GameManager.instance.players[index2].isAdmin)
        {
            GameManager.instance.ChangeTeamAt(index, (Team)team);
            instance.GetComponent<NetworkView>().RPC("O", RPCMode.Others, index, (int)team);
            GameManager.instance.SendChangeViewID2(index);
        }
    }
    
    [RPC]
    void RequestChangeAdminRightsAt(int index, bool isAdmin, NetworkMessageInfo info)
    {
        int index2 = GameManager.instance.FindPlayerIndex(info.sender);
        if(GameManager.instance.players[index2].isAdmin)
            GameManager.instance.ChangeAdminRightsAt(index, isAdmin);
    }
    
    [RPC]
    void RequestKickAt(int index, NetworkMessageInfo info)
    {
        int index2 = GameManager.instance.FindPlayerIndex(info.sender);
        if(GameManager.instance.players[index2].isAdmin)
            GameManager.instance.KickAt(index);
    }
    
    [RPC]
    void RequestBanAt(int index, NetworkMessageInfo info)
    {
        int index2 = GameManager.instance.FindPlayerIndex(info.sender);
        if(GameManager.instance.players[index2].isAdmin)
            GameManager.instance.BanAt(index);
    }
    
    [RPC]
    void RequestResetPlayers(NetworkMessageInfo info)
    {
        int index2 = GameManager.instance.FindPlayerIndex(info.sender);
        if(GameManager.instance.players[index2].isAdmin)
            GameManager.instance.ResetPlayers();
    }
    
    [RPC]
    void RequestRandomPlayer(NetworkMessageInfo info)
    {
        int index2 = GameManager.instance.FindPlayerIndex(info.sender);
        if(GameManager.instance.players[index2].isAdmin)
            GameManager.instance.RandomPlayer();
    }
    
    /// <summary>
    /// A pause request calls SetPause(true, -1). In the other branch, the else belongs to the inner
    /// if, so countdownTimer stays 0 unless the game is paused. When the pause countdown is between
    /// 0 and pauseCountdownDuration, it becomes -1. SetPause is then called with true and that
    /// value.
    /// </summary>
    [RPC]
    void RequestSetPause(bool pause, NetworkMessageInfo info)
    {
        int index = GameManager.instance.FindPlayerIndex(info.sender);
        float countdownTimer = 0f;

        if(GameManager.instance.players[index].isAdmin)
        {
            if(pause)
            {
                GameManager.instance.SetPause(true, -1f);
            }
            else
            {
                if(GameManager.instance.isPaused)
                    if(GameManager.instance.pauseCountdownTimer>=0 && GameManager.instance.pauseCountdownTimer<StaticVariables.pauseCountdownDuration)
                        countdownTimer = -1f;
                    else
                        countdownTimer = 0f;
                GameManager.instance.SetPause(true, countdownTimer);
            }
        }
    }

    /// <summary>
    /// Messages from remote peers are always credited to the sender's own connection. The passed
    /// networkPlayer is used only when this peer calls itself.
    /// </summary>
    [RPC]
    public void AddToChatAtServer(string message, bool teamOnly, NetworkPlayer networkPlayer, NetworkMessageInfo info)
    {
        if(info.sender!=Network.player)
            networkPlayer = info.sender;

        CPlayer player = GameManager.instance.FindPlayer(networkPlayer);

        string trimmed = message == null ? string.Empty : message.TrimStart();
        // Text starting with "!" or "__" goes to StatsManager as a command, using the speaker's
        // slot index. If the handler accepts it, nothing is posted to chat. If it declines, or no
        // speaker slot matches, the text is posted as normal chat.
        bool slashCommand = trimmed.StartsWith("!") || trimmed.StartsWith("__");
        if(slashCommand)
        {
            StatsManager stats = FindObjectOfType(typeof(StatsManager)) as StatsManager;
            if(stats != null && GameManager.instance.players != null)
            {
                for(int i = 0; i < GameManager.instance.players.Length; i++)
                {
                    if(GameManager.instance.players[i] == player)
                    {
                        slashCommand = stats.HandleChatCommand(i, trimmed, teamOnly);
                        break;
                    }
                }
            }
            if(slashCommand)
                return;
        }

        if(player == null)
            return;

        // Team-only chat shows slot 0 locally if it is on the speaker's team. Every other existing
        // player from slot 1 up on that team, the speaker included, receives R.
        if(teamOnly)
        {
            if(GameManager.instance.players.Length > 0 && GameManager.instance.players[0].team == player.team)
                GameManager.instance.AddToChat(message, player.nick, teamOnly, false, true);

            for(int i = 1; i < GameManager.instance.players.Length; i++)
            {
                CPlayer otherPlayer = GameManager.instance.players[i];
                if(otherPlayer.exist && otherPlayer.team == player.team)
                    GetComponent<NetworkView>().RPC("R", otherPlayer.networkPlayer, message, player.nick, teamOnly);
            }
        }
        else
        {
            GameManager.instance.AddToChat(message, player.nick, teamOnly, false, true);
            GetComponent<NetworkView>().RPC("R", RPCMode.Others, message, player.nick, teamOnly);
        }
    }
    
    /// <summary>
    /// Displays a chat line relayed by the server.
    /// </summary>
    [RPC]
    void R(string message, string playerName, bool teamOnly, NetworkMessageInfo info)
    {
        if(info.sender!=Network.connections[0])
            return;

        GameManager.instance.AddToChat(message, playerName, teamOnly, false, true);
    }
    
    [RPC]
    public void S(int scoreRed, int scoreBlue, bool isAfterGoal, bool isAtCenter, bool isAfterGame, bool isOvertime, bool lastGoalRed, NetworkMessageInfo info)
    {
        // During replay playback the sender check is skipped, so recorded calls can be replayed.
        if(!ReplayManager.instance.isPlaying && info.sender!=Network.connections[0])
            return;

        GameManager.instance.scoreRed = scoreRed;
        GameManager.instance.scoreBlue = scoreBlue;
        GameManager.instance.isAfterGoal = isAfterGoal;
        GameManager.instance.isAtCenter = isAtCenter;
        GameManager.instance.isAfterGame = isAfterGame;
        GameManager.instance.lastGoalRed = lastGoalRed;
        GameManager.instance.isOvertime = isOvertime;

        // While recording, the same values are stored in a replay entry in call order, so playback
        // can call this method again.
        if(ReplayManager.instance.isRecording)
        {
            CReplayFunc replayFunc = new CReplayFunc((byte)ReplayFuncID.SyncScores);
            replayFunc.@params.Add((object)scoreRed);
            replayFunc.@params.Add((object)scoreBlue);
            replayFunc.@params.Add((object)isAfterGoal);
            replayFunc.@params.Add((object)isAtCenter);
            replayFunc.@params.Add((object)isAfterGame);
            replayFunc.@params.Add((object)isOvertime);
            replayFunc.@params.Add((object)lastGoalRed);
            ReplayManager.instance.AddReplayFunc(replayFunc);
        }
    }
    
    [RPC]
    public void T(float time, NetworkMessageInfo info)
    {
        if(!ReplayManager.instance.isPlaying && info.sender!=Network.connections[0])
            return;
        
        GameManager.instance.time = time;

        if(ReplayManager.instance.isRecording)
        {
            CReplayFunc replayFunc = new CReplayFunc((byte)ReplayFuncID.SyncTime);
            replayFunc.@params.Add((object)time);
            ReplayManager.instance.AddReplayFunc(replayFunc);
        }
    }
    
    /// <summary>
    /// There is no sender check. The id is matched against sound ids from two enums. An unknown id
    /// leaves clip null, and nothing plays.
    /// </summary>
    [RPC]
    public void U(int clipNr, Vector3 position, float volume)
    {
        AudioClip clip = null;
        if(clipNr==(int)AudioClipsLocal.MetalHit)
            clip = AudioManager.instance.soundMetalHit;
        else if(clipNr==(int)AudioClipsLocal.BallKick)
            clip = AudioManager.instance.soundBallKick;
        else if(clipNr==(int)AudioClipsLocal.FenceHit)
            clip = AudioManager.instance.soundFenceHit;
        else if(clipNr==(int)AudioClips.Whistle)
            clip = AudioManager.instance.soundWhistle;
        else if(clipNr==(int)AudioClips.Teleport)
            clip = AudioManager.instance.soundTeleport;
        else if(clipNr==(int)AudioClips.WaterSplash)
            clip = AudioManager.instance.soundWaterSplash;
        else if(clipNr==(int)AudioClips.Overtime)
            clip = AudioManager.instance.soundOvertime;
        else if(clipNr==(int)AudioClips.WoodFenceHit)
            clip = AudioManager.instance.soundWoodFenceHit;
        else if(clipNr==(int)AudioClips.WoodFloorHit)
            clip = AudioManager.instance.soundWoodFloorHit;
        else if(clipNr==(int)AudioClips.JingleBells)
            clip = AudioManager.instance.soundJingleBells;
        else if(clipNr==(int)AudioClips.Cheer)
            clip = AudioManager.instance.soundCheer;

        if(clip!=null)
            AudioManager.instance.PlaySound(clip, position, volume);
    }
    
    /// <summary>
    /// Only sets the flag. OnDisconnectedFromServer reads it later to choose the message.
    /// </summary>
    [RPC]
    void V(NetworkMessageInfo info)
    {
        if(info.sender!=Network.connections[0])
            return;

        youWereKicked = true;
    }
    
    [RPC]
    void W(NetworkMessageInfo info)
    {
        if(info.sender!=Network.connections[0])
            return;

        youWereBanned = true;
    }
    
    /// <summary>
    /// The scorer is recorded into a replay only when the name is non-empty.
    /// </summary>
    [RPC]
    void X(string nick, NetworkMessageInfo info)
    {
        if(info.sender!=Network.connections[0])
            return;

        GameManager.instance.scorerName = nick;

        if(ReplayManager.instance.isRecording)
        {
            if(GameManager.instance.scorerName!=string.Empty)
            {
                CReplayFunc replayFunc = new CReplayFunc((byte)ReplayFuncID.SetScorerName);
                replayFunc.@params.Add((object)GameManager.instance.scorerName);
                ReplayManager.instance.AddReplayFunc(replayFunc);
            }
        }
    }
    
    /// <summary>
    /// There is no sender check. The shirt code is stored against the calling peer.
    /// </summary>
    [RPC]
    void Y(string teamShirtsCode, NetworkMessageInfo info)
    {
        GameManager.instance.ChangeTeamShirtsCode(info.sender, teamShirtsCode);
    }
    
    /// <summary>
    /// Team 0 is red and any other value is blue.
    /// </summary>
    [RPC]
    void B(int team, string teamShirtsCode, int setNumber, NetworkMessageInfo info)
    {
        if(info.sender!=Network.connections[0])
            return;

        bool red = team==0;
        StartCoroutine(LoadTeamShirtsAndApplyLocalOverride(red, teamShirtsCode, setNumber));
    }

    /// <summary>
    /// A four-character local code saved in PlayerPrefs is tried first. If the saved status
    /// afterwards starts with the expected prefix, the local shirts stay. Otherwise the server's
    /// set is loaded instead.
    /// </summary>
    private IEnumerator LoadTeamShirtsAndApplyLocalOverride(bool red, string serverCode, int setNumber)
    {
        GameManager gameManager = GameManager.instance;
        if(gameManager==null)
            yield break;

        string codeKey = red ? "localRedShirtCode" : "localBlueShirtCode";
        string statusKey = red ? "localRedShirtStatus" : "localBlueShirtStatus";
        string localCode = PlayerPrefs.GetString(codeKey, string.Empty);

        if(!string.IsNullOrEmpty(localCode) && localCode.Length==4)
        {
            yield return StartCoroutine(gameManager.LoadLocalTeamShirtsFromWebAndSetThem(red, localCode));

            if(PlayerPrefs.GetString(statusKey, string.Empty).StartsWith("Załadowano"))
                yield break;
        }

        yield return StartCoroutine(gameManager.LoadTeamShirtsFromWebAndSetThem(red, serverCode, setNumber));
    }
    
    /// <summary>
    /// Team 0 maps to false and any other value to true.
    /// </summary>
    [RPC]
    void ChangeFloorHot(int team, int count, NetworkMessageInfo info)
    {
        if(info.sender!=Network.connections[0])
            return;

        GameManager.instance.ChangeFloorHot(team!=0, count);
    }
    
    [RPC]
    void F(NetworkMessageInfo info)
    {
        if(info.sender!=Network.connections[0])
            return;

        StatsManager.instance.StartNewGame();
    }
    
    [RPC]
    void G(int redScore, int blueScore, NetworkMessageInfo info)
    {
        if(info.sender!=Network.connections[0])
            return;
        
        StatsManager.instance.StatsEndGame(redScore, blueScore);
    }
    
    [RPC]
    void H(string nick, string countryCode, int team, int playerIndex, NetworkMessageInfo info)
    {
        if(info.sender!=Network.connections[0])
            return;

        StatsManager.instance.AddStatPlayer(nick, countryCode, (Team)team, playerIndex);
    }
    
    [RPC]
    void I(int index, NetworkMessageInfo info)
    {
        if(info.sender!=Network.connections[0])
            return;
        
        StatsManager.instance.StatPlayerEnd(index);
    }
    
    /// <summary>
    /// The playing state arrives as an int; any non-zero value counts as playing.
    /// </summary>
    [RPC]
    void J(int index, int isPlaying, NetworkMessageInfo info)
    {
        if(info.sender!=Network.connections[0])
            return;
        
        StatsManager.instance.SetIsPlaying(index, isPlaying!=0);
    }
    
    [RPC]
    void C(int index, int goals, int assists, int kicks, int accurateKicks, int ballSteals, int ballLosses, float possessionTime, float distance, float time, int ballReceptions, NetworkMessageInfo info)
    {
        if(info.sender!=Network.connections[0])
            return;
        
        StatsManager.instance.SyncStatPlayer(index, goals, assists, kicks, accurateKicks, ballSteals, ballLosses, possessionTime, distance, time, ballReceptions);
    }
    
    [RPC]
    void D(float possessionTimeRedZone, float possessionTimeBlueZone, float time, NetworkMessageInfo info)
    {
        if(info.sender!=Network.connections[0])
            return;
        
        StatsManager.instance.SyncOverallStats(possessionTimeRedZone, possessionTimeBlueZone, time);
    }
    
    [RPC]
    void E(int index, float time, NetworkMessageInfo info)
    {
        if(info.sender!=Network.connections[0])
            return;
        
        StatsManager.instance.AddGoalTime(index, time);
    }

    /// <summary>
    /// The stadium change runs as a coroutine. For the goal-closed, goal-opened and first-season
    /// states, Shield is also called at the ball's current position.
    /// </summary>
    [RPC]
    void A1(int newRealStadiumState, bool newRealStadiumStateRed, NetworkMessageInfo info)
    {
        if(info.sender!=Network.connections[0])
            return;

        StartCoroutine(GameManager.instance.ChangeRealStadiumState((RealStadiumState)newRealStadiumState, newRealStadiumStateRed));

        switch(newRealStadiumState)
        {
            case (int)RealStadiumState.ChangeGoalClosed:
            case (int)RealStadiumState.ChangeGoalOpened:
            case (int)RealStadiumState.ChangeToFirstSeason:
                
                GameManager.instance.Shield(GameManager.instance.ballObject.transform.position, 2f, Team.None, false);
                break;
        }
    }


    [RPC]
    void A2(int playerIndex, int itemIndex, int shirtNumber, NetworkMessageInfo info)
    {
        if(info.sender!=Network.connections[0])
            return;

        GameManager.instance.SetCurrentItemForPlayer(playerIndex, itemIndex, shirtNumber);
    }

    
    /// <summary>
    /// Server only. The slot comes from the caller's connection, so this handler changes only the
    /// sender's own slot.
    /// </summary>
    [RPC]
    void RequestSetCurrentItemForPlayer(int itemIndex, int shirtNumber, NetworkMessageInfo info)
    {
        if(Network.isServer)
        {
            int playerIndex = GameManager.instance.FindPlayerIndex(info.sender);
            GameManager.instance.SetCurrentItemForPlayer(playerIndex, itemIndex, shirtNumber);
        }
    }

    [RPC]
    void RequestAuth(NetworkMessageInfo info)
    {
        if(Network.isServer)
        {
            int playerIndex = GameManager.instance.FindPlayerIndex(info.sender);
            StartCoroutine(ShopManager.instance.ServerAuthPlayer(playerIndex));
        }
    }
    
    /// <summary>
    /// Clients and replays only. It writes a stationary pose for this player into every buffered
    /// snapshot, all 70 and not just the valid ones. A Red or Blue player with an object is then
    /// moved there, and the matching prediction history and direct body are filled and reseeded at
    /// rest.
    /// </summary>
    public void SetAllBufferedStatesForPlayer(int playerIndex, Vector3 position, float rotationY)
    {
        if(!Network.isServer || ReplayManager.instance.isPlaying)
        {
            for(int i = 0; i < bufferedStates.Length; i++)
            {
                // The range check protects only the snapshot loop; later accesses index
                // GameManager and PredictionManager arrays with playerIndex directly.
                if(playerIndex>=0 && playerIndex<bufferedStates[i].players.Length)
                {
                    bufferedStates[i].players[playerIndex].position = position;
                    bufferedStates[i].players[playerIndex].rotationY = rotationY;
                    bufferedStates[i].players[playerIndex].fireStatus = false;
                    bufferedStates[i].players[playerIndex].kickWaitTimer = 0f;
                    bufferedStates[i].players[playerIndex].speedHorizontal = 0f;
                    bufferedStates[i].players[playerIndex].knockBackX = 0f;
                    bufferedStates[i].players[playerIndex].knockBackZ = 0f;
                }
            }

            if(GameManager.instance.players[playerIndex].exist && GameManager.instance.players[playerIndex].@object!=null)
            {
                if(GameManager.instance.players[playerIndex].team==Team.Red || GameManager.instance.players[playerIndex].team==Team.Blue)
                {
                    GameManager.instance.players[playerIndex].@object.transform.position = bufferedStates[0].players[playerIndex].position;

                    // Remote players also get their rigidbody zeroed and the enemy history filled
                    // with the reset position. Both enemy bodies are reseeded with kickWaitTime
                    // and no jump.
                    if(GameManager.instance.players[playerIndex].networkPlayer!=Network.player)
                    {
                        GameManager.instance.players[playerIndex].@object.transform.rotation = Quaternion.Euler(0f, rotationY, 0f);
                        GameManager.instance.players[playerIndex].@object.transform.position = position;
                        
                        if(GameManager.instance.players[playerIndex].@object.GetComponent<Rigidbody>()!=null)
                        {
                            GameManager.instance.players[playerIndex].@object.GetComponent<Rigidbody>().velocity = Vector3.zero;
                            GameManager.instance.players[playerIndex].@object.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                        }

                        for(int i=0; i<PredictionManager.instance.enemyRigidbodyStates[playerIndex].rigidbodyState.Length; i++)
                        {
                            PredictionManager.instance.enemyRigidbodyStates[playerIndex].rigidbodyState[i].position = bufferedStates[0].players[playerIndex].position;
                            PredictionManager.instance.enemyRigidbodyStates[playerIndex].rigidbodyState[i].velocity = Vector3.zero;
                            PredictionManager.instance.enemyRigidbodyStates[playerIndex].rigidbodyState[i].angularVelocity = Vector3.zero;
                        }

                        PredictionManager.instance.enemyDirectRigidbodyStates[playerIndex].position = bufferedStates[0].players[playerIndex].position;
                        PredictionManager.instance.enemyDirectRigidbodyStates[playerIndex].velocity = Vector3.zero;
                        PredictionManager.instance.enemyDirectRigidbodyStates[playerIndex].angularVelocity = Vector3.zero;

                        PredictionManager.instance.PrepareRigidbodyEnemy(playerIndex, GameManager.instance.players[playerIndex].@object.transform.position, Vector3.zero, 
                            0f, 0f, Vector3.zero, StaticVariables.kickWaitTime, false, false);
                        PredictionManager.instance.PrepareDirectRigidbodyEnemy(playerIndex, GameManager.instance.players[playerIndex].@object.transform.position, 
                            Vector3.zero, 0f, 0f, Vector3.zero, StaticVariables.kickWaitTime, false, false);
                    }
                    else
                    {
                        // For the local player the stored input history is also cleared, so inputs
                        // from before the reset are not matched against new snapshots.
                        GameManager.instance.players[playerIndex].@object.transform.rotation = Quaternion.Euler(0f, rotationY, 0f);
                        GameManager.instance.players[playerIndex].@object.transform.position = position;

                        for(int i=0; i<PredictionManager.instance.playerRigidbodyStates.Length; i++)
                        {
                            PredictionManager.instance.playerRigidbodyStates[i].position = bufferedStates[0].players[playerIndex].position;
                            PredictionManager.instance.playerRigidbodyStates[i].velocity = Vector3.zero;
                            PredictionManager.instance.playerRigidbodyStates[i].angularVelocity = Vector3.zero;
                        }

                        PredictionManager.instance.playerDirectRigidbodyStates.position = bufferedStates[0].players[playerIndex].position;
                        PredictionManager.instance.playerDirectRigidbodyStates.velocity = Vector3.zero;
                        PredictionManager.instance.playerDirectRigidbodyStates.angularVelocity = Vector3.zero;

                        PredictionManager.instance.PrepareRigidbodyPlayer(GameManager.instance.players[playerIndex].@object.transform.position, -90f, Vector3.zero, 0f, 0f, Vector3.zero, StaticVariables.kickWaitTime, 
                            false, false);
                        PredictionManager.instance.PrepareDirectRigidbodyPlayer(GameManager.instance.players[playerIndex].@object.transform.position, -90f, Vector3.zero, 0f, 0f, Vector3.zero, StaticVariables.kickWaitTime, 
                            false, false);

                        validHeroInputStateCount = 0;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clients and replays only. Every buffered snapshot, the ball object, its rigidbody and every
    /// ball prediction state are set to this pose at rest, and both ball bodies are reseeded from
    /// the ball's transform.
    /// </summary>
    public void SetAllBufferedStatesForBall(Vector3 position, Quaternion rotation)
    {
        if(!Network.isServer || ReplayManager.instance.isPlaying)
        {
            for(int i = 0; i < bufferedStates.Length; i++)
            {
                bufferedStates[i].ballPosition = position;
                bufferedStates[i].ballRotation = rotation;
                bufferedStates[i].ballVelocityX = 0f;
                bufferedStates[i].ballVelocityZ = 0f;
                bufferedStates[i].ballAngularVelocity = Vector3.zero;
            }   

            if(GameManager.instance.ballObject!=null)
            {
                GameManager.instance.ballObject.transform.position = position;
                GameManager.instance.ballObject.transform.rotation = rotation;
                if(GameManager.instance.ballObject.GetComponent<Rigidbody>()!=null)
                {
                    GameManager.instance.ballObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
                    GameManager.instance.ballObject.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
                }
            }
   
            for(int i=0; i<PredictionManager.instance.ballRigidbodyStates.Length; i++)
            {
                PredictionManager.instance.ballRigidbodyStates[i].position = bufferedStates[0].ballPosition;
                PredictionManager.instance.ballRigidbodyStates[i].rotation = bufferedStates[0].ballRotation;
                PredictionManager.instance.ballRigidbodyStates[i].velocity = Vector3.zero;
                PredictionManager.instance.ballRigidbodyStates[i].angularVelocity = Vector3.zero;
            }
            PredictionManager.instance.ballDirectRigidbodyStates.position = bufferedStates[0].ballPosition;
            PredictionManager.instance.ballDirectRigidbodyStates.rotation = bufferedStates[0].ballRotation;
            PredictionManager.instance.ballDirectRigidbodyStates.velocity = Vector3.zero;
            PredictionManager.instance.ballDirectRigidbodyStates.angularVelocity = Vector3.zero;
              
            PredictionManager.instance.PrepareRigidbodyBall(GameManager.instance.ballObject.transform.position, GameManager.instance.ballObject.transform.rotation, 
                Vector3.zero, Vector3.zero);
            PredictionManager.instance.PrepareDirectRigidbodyBall(GameManager.instance.ballObject.transform.position, 
                GameManager.instance.ballObject.transform.rotation, Vector3.zero, Vector3.zero);

            // Clearing the count makes both client paths wait for new snapshots instead of
            // interpolating the overwritten ones.
            validStateCount = 0;
        }
    }
    
    public void SendRateChanger()
    {
    }

    /// <summary>
    /// Shell sort of a[l..r] inclusive by descending timestamp, which puts the newest snapshot
    /// first. Gaps larger than the range are skipped because l+h exceeds r. The final gap of 1 is a
    /// plain insertion sort.
    /// </summary>
    public void ShellsortStates(CState[] a, int l, int r)
    {
        int[] incs = new int[]{1391376, 463792, 198768, 86961, 33936, 13776, 4592, 1968, 861, 336, 112, 48, 21, 7, 3, 1};
        for(int k=0; k<16; k++)
        {
            int h = incs[k];
            for(int i=l+h; i<=r; i++)
            {
                CState v = a[i];
                int j = i;

                // Shifts an element right while its left neighbour at distance h is older. Equal
                // timestamps stop the shift, so their existing order is kept within that pass.
                while(j>=h && a[j-h].timestamp<v.timestamp)
                {
                    a[j] = a[j-h];
                    j -= h;
                }

                a[j] = v;
            }
        }
    }

    public void Main()
    {
    }

    /// <summary>
    /// Client side. It forwards the extra ball count from the server, but only when GameManager
    /// exists.
    /// </summary>
    [UnityEngine.RPC]
    public void SetExtraBallCountRPC(int count, UnityEngine.NetworkMessageInfo info) {
        if(info.sender != UnityEngine.Network.connections[0]) return;
        if((UnityEngine.Object)GameManager.instance != (UnityEngine.Object)null)
            GameManager.instance.SetBallCountClient(count);
    }

    [UnityEngine.RPC]
    public void SyncSendRate(float rate, UnityEngine.NetworkMessageInfo info) {
        if(info.sender != UnityEngine.Network.connections[0]) return;
        UnityEngine.Network.sendRate = rate;
    }

    /// <summary>
    /// Each of the two extra-ball slots is updated only if it exists and has an
    /// ExtraBallGoalDetector. Missing slots are skipped, and the other slot is still updated.
    /// </summary>
    [UnityEngine.RPC]
    public void SyncExtraBallsRPC(UnityEngine.Vector3 p1, UnityEngine.Quaternion r1,
                                  UnityEngine.Vector3 v1, UnityEngine.Vector3 av1,
                                  UnityEngine.Vector3 p2, UnityEngine.Quaternion r2,
                                  UnityEngine.Vector3 v2, UnityEngine.Vector3 av2,
                                  UnityEngine.NetworkMessageInfo info) {
        if(info.sender != UnityEngine.Network.connections[0]) return;
        if((UnityEngine.Object)GameManager.instance == (UnityEngine.Object)null) return;
        if(GameManager.instance.extraBalls == null) return;

        // info.timestamp is the sender-side send time (UnityEngine.Network.time at send).
        double senderTime = info.timestamp;

        if(GameManager.instance.extraBalls.Count >= 1 && GameManager.instance.extraBalls[0] != null) {
            GameManager.ExtraBallGoalDetector d = GameManager.instance.extraBalls[0]
                .GetComponent<GameManager.ExtraBallGoalDetector>();
            if(d != null) d.SetNetworkTarget(p1, r1, v1, av1, senderTime);
        }
        if(GameManager.instance.extraBalls.Count >= 2 && GameManager.instance.extraBalls[1] != null) {
            GameManager.ExtraBallGoalDetector d = GameManager.instance.extraBalls[1]
                .GetComponent<GameManager.ExtraBallGoalDetector>();
            if(d != null) d.SetNetworkTarget(p2, r2, v2, av2, senderTime);
        }
    }

    /// <summary>
    /// Client only. The index must be within range and name an existing player. Admin rights change
    /// through GameManager, and headadmin is set afterwards.
    /// </summary>
    [UnityEngine.RPC]
    public void Q(int index, bool isAdmin, bool headadmin, UnityEngine.NetworkMessageInfo info) {
        if(!UnityEngine.Network.isClient || UnityEngine.Network.connections.Length == 0) return;
        if(info.sender != UnityEngine.Network.connections[0]) return;
        GameManager local = GameManager.instance;
        if((UnityEngine.Object)local == (UnityEngine.Object)null || local.players == null) return;
        if(index < 0 || index >= local.players.Length || local.players[index] == null) return;
        if(!local.players[index].exist) return;
        local.ChangeAdminRightsAt(index, isAdmin);
        local.players[index].headadmin = headadmin;
    }

    /// <summary>
    /// Server only. The sender is registered only if it already holds a player slot.
    /// </summary>
    [UnityEngine.RPC]
    public void ModTyperHelloRPC(UnityEngine.NetworkMessageInfo info) {
        if(!UnityEngine.Network.isServer) return;
        if((UnityEngine.Object)StatsManager.instance == (UnityEngine.Object)null) return;
        if((UnityEngine.Object)GameManager.instance == (UnityEngine.Object)null) return;
        if(GameManager.instance.FindPlayerIndex(info.sender) < 0) return;

        StatsManager.instance.RegisterModdedClient(info.sender);
    }

    /// <summary>
    /// Client only. The payload string is passed to StatsManager unchanged.
    /// </summary>
    [UnityEngine.RPC]
    public void SyncTyperStateRPC(string payload, UnityEngine.NetworkMessageInfo info) {
        if(!UnityEngine.Network.isClient || UnityEngine.Network.connections.Length == 0) return;
        if(info.sender != UnityEngine.Network.connections[0]) return;
        if((UnityEngine.Object)StatsManager.instance == (UnityEngine.Object)null) return;

        StatsManager.instance.ApplyTyperTournamentSync(payload);
    }

    /// <summary>
    /// Same checks as SyncTyperStateRPC. The payload goes to the history handler.
    /// </summary>
    [UnityEngine.RPC]
    public void CareerDataRPC(string payload, UnityEngine.NetworkMessageInfo info) {
        if(!UnityEngine.Network.isClient || UnityEngine.Network.connections.Length == 0) return;
        if(info.sender != UnityEngine.Network.connections[0]) return;
        if((UnityEngine.Object)StatsManager.instance == (UnityEngine.Object)null) return;

        StatsManager.instance.ApplyTourneyHistoryPayload(payload);
    }

    /// <summary>
    /// Client only. It forwards the three limit values from the server to StatsManager.
    /// </summary>
    [UnityEngine.RPC]
    public void RandomyLimits(int scoreLimit, int timeLimit, int randomMode,
                              UnityEngine.NetworkMessageInfo info) {
        if(!UnityEngine.Network.isClient || UnityEngine.Network.connections.Length == 0) return;
        if(info.sender != UnityEngine.Network.connections[0]) return;
        if((UnityEngine.Object)StatsManager.instance == (UnityEngine.Object)null) return;

        StatsManager.instance.ApplyRandomyMenuLimits(scoreLimit, timeLimit, randomMode);
    }

    /// <summary>
    /// Accepts the update only from connections[0] and only for an in-range slot. A null ID is
    /// stored as an empty string.
    /// </summary>
    [UnityEngine.RPC]
    public void SteamIDUpdate(int index, string steamID, UnityEngine.NetworkMessageInfo info) {
        if(UnityEngine.Network.connections == null || UnityEngine.Network.connections.Length == 0) return;
        if(info.sender != UnityEngine.Network.connections[0]) return;
        GameManager local = GameManager.instance;
        if((UnityEngine.Object)local == (UnityEngine.Object)null || local.players == null) return;
        if(index < 0 || index >= local.players.Length) return;
        if(local.players[index] == null) return;
        local.players[index].steamID = steamID ?? string.Empty;
    }

    /// <summary>
    /// Clamps the style to 0..20 and applies it locally. The server broadcasts it with
    /// NameBannerStyleUpdate, while a client asks the server through RequestNameBannerStyle.
    /// </summary>
    public void SetLocalNameBannerStyle(int style) {
        style = UnityEngine.Mathf.Clamp(style, 0, 20);
        GameManager local = GameManager.instance;
        if((UnityEngine.Object)local == (UnityEngine.Object)null || local.players == null) return;
        int index = local.localPlayerIndex;
        if(index < 0 || index >= local.players.Length) return;
        if(local.players[index] == null) return;

        local.players[index].nameBannerStyle = style;

        if(UnityEngine.Network.isServer)
            GetComponent<NetworkView>().RPC("NameBannerStyleUpdate", RPCMode.Others, index, style);
        else if(UnityEngine.Network.isClient)
            GetComponent<NetworkView>().RPC("RequestNameBannerStyle", RPCMode.Server, style);
    }

    /// <summary>
    /// Server only. The style is clamped again, since the client value arrives unchecked. The
    /// sender's slot is found by scanning the existing players, and the result is broadcast to all
    /// other peers, the requester included.
    /// </summary>
    [UnityEngine.RPC]
    public void RequestNameBannerStyle(int style, UnityEngine.NetworkMessageInfo info) {
        if(!UnityEngine.Network.isServer) return;
        GameManager local = GameManager.instance;
        if((UnityEngine.Object)local == (UnityEngine.Object)null || local.players == null) return;
        style = UnityEngine.Mathf.Clamp(style, 0, 20);
        int playerIndex = -1;
        for(int i = 0; i < local.players.Length; i++) {
            CPlayer p = local.players[i];
            if(p != null && p.exist && p.networkPlayer == info.sender) { playerIndex = i; break; }
        }
        if(playerIndex < 0) return;
        local.players[playerIndex].nameBannerStyle = style;
        GetComponent<NetworkView>().RPC("NameBannerStyleUpdate", RPCMode.Others, playerIndex, style);
    }

    /// <summary>
    /// Only accepted from connections[0] and for an in-range slot. The style is clamped to 0..20
    /// once more before it is stored.
    /// </summary>
    [UnityEngine.RPC]
    public void NameBannerStyleUpdate(int index, int style, UnityEngine.NetworkMessageInfo info) {
        if(UnityEngine.Network.connections == null || UnityEngine.Network.connections.Length == 0) return;
        if(info.sender != UnityEngine.Network.connections[0]) return;
        GameManager local = GameManager.instance;
        if((UnityEngine.Object)local == (UnityEngine.Object)null || local.players == null) return;
        if(index < 0 || index >= local.players.Length) return;
        if(local.players[index] == null) return;
        local.players[index].nameBannerStyle = UnityEngine.Mathf.Clamp(style, 0, 20);
    }
}
