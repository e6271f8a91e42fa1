/*
 * Drives one player character in the ball game. HeroInput writes the input fields each frame.
 * FixedUpdate turns them into per-axis speeds, gravity, jumps and knockback, writes the rigidbody
 * velocity, and ends by calling ServiceUpdate, which handles the held kick and calls
 * KickNowServer. Collision callbacks also kick on ball contact, bounce one ball type, cap speed
 * against the blocker and detect ground through CanJumpDetection. Sideways running is on z and up
 * is negative x, so speedVertical goes into velocity.x with its sign flipped.
 */
using System;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;

public class HeroController : MonoBehaviour {

[Header ("Refencje")]
public GameObject cameraObject;
public GameObject heroModelObject;

public NetworkView networkView2;

[Header ("Status Gracza")]
public bool isClientOnServer;

[NonSerialized]
public int inputHorizontal;
[NonSerialized]
public int inputVertical;
[NonSerialized]
public float inputMouseX;
[NonSerialized]
public float inputMouseY;
[NonSerialized]
public ButtonState inputJump;
[NonSerialized]
public ButtonState inputFire;

[NonSerialized]
public float rotationY;

[NonSerialized]
public bool useRotationY;

/// <summary>
/// Caps and rates in units per second. The caps are scaled by the tennis-ball and adaptive
/// multipliers in FixedUpdate, and acceleration and deceleration are per-second changes of
/// speedHorizontal.
/// </summary>
float speedHorizontalMax = 6.0f;
float speedVerticalMax = 10.0f;
float acceleration = 30.0f;
float deceleration = 20.0f;

/// <summary>
/// Added to StaticVariables.kickCurvePowerMax in Awake to form the curve clamp used in
/// KickNowServer.
/// </summary>
float kickCurvePowerBottomEdge = 15f;

[NonSerialized]
public bool canKick;

/// <summary>
/// CanJumpDetection sets this during collision callbacks, and every FixedUpdate clears it at the
/// end, so it is true only when the previous physics step touched ground below the model.
/// </summary>
[NonSerialized]
public bool canJump;
/// <summary>
/// True while a held jump may still add upward speed. It ends on release, after maxJumpDistance of
/// travel, or when the hero drops below the start.
/// </summary>
[NonSerialized]
public bool canIncreaseJump;

/// <summary>
/// Jump boost stops once the hero has moved this far along x from jumpStartY. jumpPower is added to
/// speedVertical per second while boosting.
/// </summary>
float maxJumpDistance = 1f;
float jumpPower = 50f;

/// <summary>
/// Seconds since the last kick; it must reach StaticVariables.kickWaitTime before KickNowServer
/// applies another kick.
/// </summary>
[NonSerialized]
public float kickWaitTimer;

private float kickPower;
private float kickPowerMax;
private float kickCurvePower;
private float kickCurvePowerMax;
private float kickPowerIncrease;

/// <summary>
/// Push added on top of the movement speeds. It decays by 5% each FixedUpdate and is zeroed while
/// fire is held or once it is nearly spent.
/// </summary>
[NonSerialized]
public Vector3 knockBack;

private float maxJumpTime = 0.25f;

/// <summary>
/// Holds the x position at jump start, since x is the vertical axis here.
/// </summary>
float jumpStartY;

private float baseRotationX;
private float baseCameraY;
Quaternion defaultCameraRotation;

private Rigidbody _rb;
private Transform _heroModelTransform;

[NonSerialized]
public Vector2 clientDirection;

[NonSerialized]
public float heroDistanceError;

/// <summary>
/// Sideways speed along z and upward speed along negative x. Both persist between steps and are
/// rebuilt in FixedUpdate from input, gravity and knockback.
/// </summary>
[NonSerialized]
public float speedHorizontal;
[NonSerialized]
public float speedVertical;

/// <summary>
/// Refilled by ground contact and used up by the single extra air jump in game mode 5.
/// </summary>
bool canDoubleJump;

/// <summary>
/// Jump input of the previous step, so air jumps need a fresh press rather than a held button.
/// </summary>
bool wasJumpPressed;

/// <summary>
/// Seconds spent with almost no x velocity in game mode 7; at two seconds the hero is launched
/// upward.
/// </summary>
float lavaTimer;

/// <summary>
/// Cache for GetCachedPlayerEntry. It is valid only while the manager, the players array and the
/// entry at this index stay unchanged.
/// </summary>
[NonSerialized]
int cachedPlayerIndex = -1;

[NonSerialized]
GameManager cachedGameManager;

[NonSerialized]
CPlayer[] cachedPlayerArray;

[NonSerialized]
CPlayer cachedPlayerEntry;

public void Awake() {
    _rb = GetComponent<Rigidbody>();
    if (heroModelObject != null)
        _heroModelTransform = heroModelObject.transform;
    // The curve limit includes kickCurvePowerBottomEdge, and kickPowerIncrease is twice the
    // maximum power.
    kickPowerMax = StaticVariables.kickPowerMax;
    kickCurvePowerMax = StaticVariables.kickCurvePowerMax + kickCurvePowerBottomEdge;
    kickPowerIncrease = kickPowerMax*2f;
}

public void Start() {
    // The camera's starting height and rotation are kept so ResetCamera can restore them.
    if (cameraObject) {
        baseRotationX = cameraObject.transform.localEulerAngles.x;
        baseCameraY = cameraObject.transform.localPosition.y;
        defaultCameraRotation = cameraObject.transform.localRotation;
    }
}

/// <summary>
/// Called at the end of FixedUpdate, so Time.deltaTime is the fixed step and kickWaitTimer counts
/// physics time.
/// </summary>
public void ServiceUpdate() {
    // if fire
    kickWaitTimer += Time.deltaTime;
    // Holding fire sets full power at once, and a release or no input sets it to zero. If both
    // flags arrive in the same step, endKick wins.
    bool startKick = (inputFire & ButtonState.Down) != 0 || (inputFire & ButtonState.Pressed) > 0;
    bool endKick = (inputFire & ButtonState.Up) != 0 || inputFire == ButtonState.None;
    if (startKick) {
        kickPower = kickPowerMax;
    }
    if (endKick) {
        kickPower = 0;
    }
    // Power is published to GameManager only while a kick is held, so the last nonzero values stay
    // there after release.
    if (kickPower > 0) {
        GameManager.instance.kickPower = kickPower;
        GameManager.instance.kickCurvePower = kickCurvePower;
    }

    // kicking
    if (GameManager.instance != null && GameManager.instance.currentGameMode == 9 && startKick && GameManager.instance.ballObject != null) {
        // In game mode 9, fire pulls the ball instead of kicking it. toBall points from the ball
        // to the player, so when the ball is between 0.6 and 3.5 units away horizontally its
        // velocity is blended toward 10 units per second in that direction.
        Vector3 toBall = _rb.position - GameManager.instance.ballObject.transform.position;
        toBall.y = 0;
        if (toBall.magnitude < 3.5f && toBall.magnitude > 0.6f) {
            Rigidbody ballRb = GameManager.instance.ballObject.GetComponent<Rigidbody>();
            if (ballRb != null)
                ballRb.velocity = Vector3.Lerp(ballRb.velocity, toBall.normalized * 10f, Time.deltaTime * 12f);
        }
    } else {
        // In every other case a kick is tried each step with the range check on; KickNowServer
        // does nothing while power is zero or the cooldown runs.
        KickNowServer(kickPower, kickCurvePower, true);
    }
    // reducing my speed if kicking
    if (startKick) {
        // While fire is held, running faster than the kick speed limit is damped each step. The
        // factor is 0.94 only when speedHorizontal is more than one unit above the limit in the
        // positive direction, otherwise 0.89, then speed is floored at the limit with its old
        // sign; e.g. a limit of 4 and a speed of 6 give 5.64.
        if (_rb.velocity.magnitude > StaticVariables.playerSpeedWithKick && Mathf.Abs(speedHorizontal) > StaticVariables.playerSpeedWithKick) {
            speedHorizontal *= speedHorizontal > StaticVariables.playerSpeedWithKick + 1f ? 0.94f : 0.89f;
            if (Mathf.Abs(speedHorizontal) < StaticVariables.playerSpeedWithKick)
                speedHorizontal = StaticVariables.playerSpeedWithKick * (speedHorizontal <= 0 ? -1 : 1);
        }
    }
}

public void FixedUpdate() {
    // A tennis ball raises top speed by half, triples acceleration and deceleration, and disables
    // knockback below.
    bool isTennisBall = GameManager.instance.currentBallIndex >= 0 && StaticVariables.balls[GameManager.instance.currentBallIndex] == "Tennis Ball";
    float playerSpeedMaxMultipler = isTennisBall ? 1.5f : 1f;
    float accelerationMultipler = isTennisBall ? 3f : 1f;
    float decelerationMultipler = isTennisBall ? 3f : 1f;

    GameManager gameManager = GameManager.instance;
    // Game mode 8 helps the trailing side. scoreDiff is the opponent's score minus the player's
    // own, each goal behind adds 10% to speed and acceleration up to 3 goals, and each goal ahead
    // removes 10% up to 2. E.g. trailing 1-4 gives 1.3, leading 5-0 gives 0.8, and a player on
    // neither team keeps 1.
    if (gameManager != null && gameManager.currentGameMode == 8) {
        if (gameManager.players != null) {
            CPlayer myPlayerEntry = GetCachedPlayerEntry(gameManager);
            if (myPlayerEntry != null) {
                int scoreDiff = 0;
                if (myPlayerEntry.team == Team.Red) {
                    scoreDiff = gameManager.scoreBlue - gameManager.scoreRed;
                } else if (myPlayerEntry.team == Team.Blue) {
                    scoreDiff = gameManager.scoreRed - gameManager.scoreBlue;
                }
                float adaptiveMultiplier = 1f;
                if (scoreDiff > 0) {
                    adaptiveMultiplier = 1f + Mathf.Min(scoreDiff, 3) * 0.1f;
                } else if (scoreDiff < 0) {
                    adaptiveMultiplier = 1f - Mathf.Min(-scoreDiff, 2) * 0.1f;
                }
                playerSpeedMaxMultipler *= adaptiveMultiplier;
                accelerationMultipler *= adaptiveMultiplier;
            }
        }
    }

    // Near-zero rigidbody speed on an axis means something stopped the hero there, so the stored
    // speed is dropped; the upward speed is not dropped while canJump is set.
    if (Mathf.Abs(_rb.velocity.z) < 0.001f) {
        speedHorizontal = 0;
    }
    if (Mathf.Abs(_rb.velocity.x) < 0.001f && !canJump) {
        speedVertical = 0;
    }

    // Input is reduced to -1, 0 or 1, so any nonzero value counts as full input.
    inputHorizontal = inputHorizontal > 0 ? 1 : inputHorizontal < 0 ? -1 : 0;
    inputVertical = inputVertical > 0 ? 1 : inputVertical < 0 ? -1 : 0;

    // Pressing against the current direction first halves the speed. From near rest a 0.2 nudge is
    // added, then acceleration is applied and capped; e.g. from rest at a 0.02 s step this gives
    // 0.2 + 30 * 0.02 = 0.8.
    if (inputHorizontal != 0) {
        if (inputHorizontal > 0) {
            if (speedHorizontal < 0) {
                speedHorizontal *= 0.5f;
            }
            if (speedHorizontal <= 0 && speedHorizontal > -0.2f) {
                speedHorizontal += 0.2f;
            }
            speedHorizontal += acceleration * accelerationMultipler * Time.deltaTime;
            if (speedHorizontal > speedHorizontalMax * playerSpeedMaxMultipler) {
                speedHorizontal = speedHorizontalMax * playerSpeedMaxMultipler;
            }
        } else {
            if (speedHorizontal > 0) {
                speedHorizontal *= 0.5f;
            }
            if (speedHorizontal >= 0 && speedHorizontal < 0.2f) {
                speedHorizontal -= 0.2f;
            }
            speedHorizontal -= acceleration * accelerationMultipler * Time.deltaTime;
            if(speedHorizontal < -speedHorizontalMax * playerSpeedMaxMultipler) {
                speedHorizontal = -speedHorizontalMax * playerSpeedMaxMultipler;
            }
        }
    } else {
        // Without input the speed slides to zero at 20 per second, slowed to 4 per second once it
        // is below 1.
        float decelerationExtraMultipler = Mathf.Abs(speedHorizontal) < 1f ? 0.2f : 1f;
        speedHorizontal = Mathf.MoveTowards(speedHorizontal, 0, deceleration * decelerationMultipler * Time.deltaTime * decelerationExtraMultipler);
    }

    // Gravity and the lava launch are skipped while a replay plays. Game mode 8 applies gravity
    // twice per step.
    if (!ReplayManager.instance.isPlaying) {
        speedVertical -= StaticVariables.gravity * StaticVariables.heroGravityFactor * Time.deltaTime;
        if (GameManager.instance != null && GameManager.instance.currentGameMode == 8) {
            speedVertical -= StaticVariables.gravity * StaticVariables.heroGravityFactor * Time.deltaTime;
        }

        // In game mode 7 outside warmup, two seconds with x velocity under 0.05 set speedVertical
        // to 8, launching the hero upward. Any movement, or another mode, resets the timer.
        if (GameManager.instance != null && GameManager.instance.currentGameMode == 7 && !GameManager.instance.isWarmup) {
            if (Mathf.Abs(_rb.velocity.x) < 0.05f) {
                lavaTimer += Time.deltaTime;
                if (lavaTimer >= 2)  {
                    speedVertical = 8;
                    lavaTimer = 0;
                }
            } else {
                lavaTimer = 0;
            }
        } else {
            lavaTimer = 0;
        }
    }
    
    // Vertical speed is clamped to plus or minus 10 times the speed multiplier. Both speeds then
    // become the rigidbody velocity with y fixed at 0.
    speedVertical = Mathf.Clamp(speedVertical, -speedVerticalMax * playerSpeedMaxMultipler, speedVerticalMax * playerSpeedMaxMultipler);
    _rb.velocity = new Vector3(-speedVertical, 0, speedHorizontal);

    //knockback
    if (isTennisBall)
        knockBack = Vector3.zero;
    // Knockback fades geometrically: after 20 steps about 36% remains, since 0.95^20 is about
    // 0.36.
    knockBack *= 0.95f;

    if ((inputFire & ButtonState.Down) != 0 || (inputFire & ButtonState.Pressed) != 0 || knockBack.sqrMagnitude < 0.0001f)
        knockBack = Vector3.zero;

    // Knockback on an axis is added only while that axis has no input and its speed is under 1.
    // Otherwise that component is discarded, so steering cancels it.
    if (inputHorizontal == 0 && Mathf.Abs(speedHorizontal) < 1f) {
        Vector3 velocity = _rb.velocity;
        velocity.z += knockBack.z;
        _rb.velocity = velocity;
    } else {
        knockBack.z = 0;
    }

    if (inputVertical == 0 && Mathf.Abs(speedVertical) < 1f) {
        Vector3 velocity = _rb.velocity;
        velocity.x += knockBack.x;
        _rb.velocity = velocity;
    }  else {
        knockBack.x = 0;
    }

    //we dont want to add more speed
    if (speedVertical > 0 && -knockBack.x > speedVertical)
        speedVertical = -knockBack.x;
    else if (speedVertical < 0 && -knockBack.x < speedVertical)
        speedVertical = -knockBack.x;

    // When knockback pushes further in the direction the stored speed already has, the speed is
    // raised to match it; e.g. speedHorizontal 0.5 with knockBack.z 2 becomes 2.
    if (speedHorizontal > 0 && knockBack.z > speedHorizontal)
        speedHorizontal = knockBack.z;
    else if (speedHorizontal < 0 && knockBack.z < speedHorizontal)
        speedHorizontal = knockBack.z;

    // Both a fresh press and a held button count, so the jump logic runs on every step of a hold.
    bool jumpDown = (inputJump & ButtonState.Down) != 0 || (inputJump & ButtonState.Pressed) > 0;

    // A grounded press starts a boosted jump and records the start height on x.
    if (canJump && !canIncreaseJump && jumpDown) {
        canIncreaseJump = true;
        jumpStartY = _rb.position.x;
    } else if (GameManager.instance != null && GameManager.instance.currentGameMode == 5 && !canJump && !canIncreaseJump && canDoubleJump && jumpDown && !wasJumpPressed) {
        // Game mode 5 allows one air jump per ground contact and mode 6 allows any number, each
        // needing a fresh press. Both start at speed 4 and then boost like a ground jump.
        canDoubleJump = false;
        canIncreaseJump = true;
        jumpStartY = _rb.position.x;
        speedVertical = 4;
    } else if (GameManager.instance != null && GameManager.instance.currentGameMode == 6 && !canJump && !canIncreaseJump && jumpDown && !wasJumpPressed) {
        canIncreaseJump = true;
        jumpStartY = _rb.position.x;
        speedVertical = 4;
    }

    // While boosting, speed is at least 1.5 and grows by jumpPower per second; e.g. 0.02 s steps
    // add 1 per step.
    if (canIncreaseJump && jumpDown) {
        //force the first bounce unconditionally 
        if (speedVertical < 1.5f) 
            speedVertical = 1.5f;
        
        //additional upward force will only be added if button press is long enough:
        speedVertical += jumpPower * Time.deltaTime;
    
        // Boost ends once the change in x reaches maxJumpDistance, or once the hero has fallen
        // below the start; canJump is cleared as well.
        if (Mathf.Abs(_rb.position.x - jumpStartY) >= maxJumpDistance || _rb.position.x > jumpStartY) {
            canIncreaseJump = false;
            canJump = false;
        }
    }

    // Releasing jump ends the boost at once, so a short tap gives a short jump.
    if ((inputJump & ButtonState.Up) != 0 || inputJump == ButtonState.None)
        canIncreaseJump = false;

    // canJump is cleared every step, and collision callbacks after this step set it again if
    // ground is still touched.
    wasJumpPressed = jumpDown;
    canJump = false;


    // Kick handling runs last, so its slowdown of speedHorizontal reaches the rigidbody only on
    // the next step.
    ServiceUpdate();
}

/// <summary>
/// Restores the camera height and local rotation saved in Start, leaving its local x and z as they
/// are.
/// </summary>
public void ResetCamera() {
    if (cameraObject) {
        Vector3 camLocalPos = cameraObject.transform.localPosition;
        camLocalPos.y = baseCameraY;
        cameraObject.transform.localPosition = camLocalPos;
        cameraObject.transform.localRotation = defaultCameraRotation;
    }
}

/// <summary>
/// Applies a kick to the ball nearest the hero model. ServiceUpdate calls it every step with check
/// true, and ball collisions call it with check false, which skips GameManager.CanKick. Only
/// whether kickPower is zero matters, since any nonzero value becomes kickPowerMax.
/// </summary>
public void KickNowServer(float kickPower, float kickCurvePower, bool check) {

    // Ball index 80 is never kicked; ApplyCandyRebound handles its contacts instead.
    if (GameManager.instance != null && GameManager.instance.currentBallIndex == 80) {
        canKick = false;
        return;
    }

    // A client kicks locally only when kick prediction is enabled and the prediction state is
    // positive.
    if (Network.isClient && !StaticVariables.clientKickPrediction)
        return;
    if (Network.isClient && PredictionManager.instance.currentRigidbodyState <= 0)
        return;

    float baseKickPower = 0f;
    bool isTennisBall = GameManager.instance.currentBallIndex >= 0 && StaticVariables.balls[GameManager.instance.currentBallIndex] == "Tennis Ball";
    
    //Прямой удар для Tennis и Volleyball
    bool isVolleyball = GameManager.instance.currentStadiumIndex >= 0 && (StaticVariables.stadiums[GameManager.instance.currentStadiumIndex] == "Volleyball" || StaticVariables.stadiums[GameManager.instance.currentStadiumIndex] == "Volleyball Small");
    // Tennis balls and the volleyball stadiums always kick at full power with 2 extra base power,
    // even when fire is not held.
    if (isTennisBall || isVolleyball) {
        kickPower = kickPowerMax;
        baseKickPower = 2.0f;
    }

    if (kickPower != 0) 
        kickPower = kickPowerMax;

    canKick = !check || GameManager.instance.CanKick(_heroModelTransform != null ? _heroModelTransform.position : transform.position, null);
    if (canKick && kickPower > 0 && !GameManager.instance.isPaused &&
        kickWaitTimer >= StaticVariables.kickWaitTime) {



        // Picks whichever of the main ball and the extra balls is closest to the model, measuring
        // from this transform when there is no model; null entries are skipped.
        Vector3 playerPos = _heroModelTransform != null ? _heroModelTransform.position : transform.position;
        GameObject ballObject = GameManager.instance.ballObject;
        float nearestDistance = ballObject != null ? Vector3.Distance(ballObject.transform.position, playerPos) : float.MaxValue;

        if (GameManager.instance.extraBalls != null) {
            for (int i = 0; i < GameManager.instance.extraBalls.Count; i++) {
                GameObject candidate = GameManager.instance.extraBalls[i];
                if (candidate == null)
                    continue;
                float distanceToPlayer = Vector3.Distance(candidate.transform.position, playerPos);
                if (distanceToPlayer < nearestDistance) {
                    nearestDistance = distanceToPlayer;
                    ballObject = candidate;
                }
            }
        }

        if (ballObject == null)
            return;

        Rigidbody ballRigidbody = ballObject.GetComponent<Rigidbody>();
        if (ballRigidbody == null)
            return;

        // The cooldown restarts here, before the kinematic check below, so a client attempt on a
        // kinematic ball still spends it.
        kickWaitTimer = 0;

        if (Network.isClient && ballRigidbody.isKinematic)
            return;

        kickPower = Mathf.Min(kickPower, kickPowerMax);
        kickCurvePower = Mathf.Clamp(kickCurvePower, -kickCurvePowerMax, kickCurvePowerMax);
        
        // get direction to kick
        Vector3 direction = (ballRigidbody.position - new Vector3(_rb.position.x, ballRigidbody.position.y, _rb.position.z)).normalized;
        // Game mode 10 turns the kick by a random angle of up to 25 degrees either way around the
        // up vector.
        if (GameManager.instance != null && GameManager.instance.currentGameMode == 10) {
            direction = Quaternion.AngleAxis(UnityEngine.Random.Range(-25f, 25f), Vector3.up) * direction;
        }
        // calculate power from player speed and direction
        float dotPlayer = Vector3.Angle(_rb.velocity, direction);
        // The run-up bonus is 1.2 times player speed, scaled by how closely the velocity points
        // along the kick. E.g. speed 5 straight at the ball gives 6, at 90 degrees gives 3, and
        // running away gives 0.
        float playerSpeed = _rb.velocity.magnitude;
        dotPlayer = Mathf.Max(0, (1 - (dotPlayer / 180)) * playerSpeed * 1.2f);

        // add force to kickObject
        float kickMultipler = 1f;
        // Every named ball gets a multiplier of 5, and for all but the two pucks the run-up bonus
        // is also cut to 65%. With no ball index set, the multiplier stays 1.
        if (GameManager.instance.currentBallIndex >= 0) {
            if (StaticVariables.balls[GameManager.instance.currentBallIndex] == "Puck" ||
                StaticVariables.balls[GameManager.instance.currentBallIndex] == "Fire Puck") {
                kickMultipler *= 5f;
            } else {
                kickMultipler *= 5f;
                dotPlayer *= 0.65f;
            }
        }

        // Force grows with power and run-up and shrinks with ball mass; e.g. power 10, run-up 3.9
        // and mass 10 give 13.9 * 5 / 1 = 69.5 of added speed along the direction.
        float kickForce = (kickPower + baseKickPower + dotPlayer) * kickMultipler / (ballRigidbody.mass * 0.1f);
        
        ballRigidbody.velocity += direction * kickForce;
        float velocity = ballRigidbody.velocity.magnitude;
        // If the ball still moves slower than power plus base, for example because it was moving
        // toward the hero, the shortfall is added along the kick direction. Spin is then cleared.
        if (velocity < kickPower + baseKickPower) ballRigidbody.velocity += direction * ((kickPower + baseKickPower - velocity) * kickMultipler / (ballRigidbody.mass * 0.1f));
        ballRigidbody.angularVelocity = Vector3.zero;
        
        //sound and net
        float pitch = 1f - UnityEngine.Random.Range (0f, 0.2f);
        // Pitch ranges from 0.8 to 1. The server or a single-player game plays the sound, and the
        // server sends RPC U with code 1 to the others.
        if (!Network.isClient) AudioManager.instance.PlaySound(AudioManager.instance.soundBallKick, ballObject.transform.position, pitch);
        if (Network.isServer) NetworkManager.instance.GetComponent< NetworkView >().RPC("U", RPCMode.Others, (int)1, ballObject.transform.position, pitch);

        // The first kick after a kickoff clears isAtCenter, tells clients through RPC AA, hides
        // the blocker and resyncs score and time.
        if (GameManager.instance.isAtCenter) {
            GameManager.instance.isAtCenter = false;
            if (Network.isServer) NetworkManager.instance.GetComponent< NetworkView >().RPC("AA", RPCMode.Others, GameManager.instance.isAtCenter);
            if (GameManager.instance.blocker)
                GameManager.instance.blocker.SetActive(false);
            GameManager.instance.SyncScores();
            GameManager.instance.SyncTime();
        }

        // The kicker's entry is found by its object. The last-touch name is stored per team, and
        // touch and kick stats count only for Red or Blue.
        for (int i = 0; i < GameManager.instance.players.Length; i++) {
            if (GameManager.instance.players[i].@object == gameObject) {
                Team team = GameManager.instance.players[i].team;

                if (team == Team.Red)
                    GameManager.instance.lastTouchPlayerRedName = GameManager.instance.players[i].nick;
                else
                if (team == Team.Blue)
                    GameManager.instance.lastTouchPlayerBlueName = GameManager.instance.players[i].nick;

                if (team == Team.Red || team == Team.Blue) {
                    StatsManager.instance.AddBallTouchPlayerIndex(i);
                    StatsManager.instance.AddBallKickPlayerIndex(i);
                }

                break;
            }
        }
    }
}

/// <summary>
/// Touching any ball kicks it without the range check, or bounces it with ApplyCandyRebound for
/// ball index 80. Ground contact is checked for every collision.
/// </summary>
public void OnCollisionEnter(Collision collision) {
    if (collision.gameObject == GameManager.instance.ballObject || GameManager.instance.extraBalls != null && GameManager.instance.extraBalls.Contains(collision.gameObject))
        if (GameManager.instance != null && GameManager.instance.currentBallIndex == 80)
            ApplyCandyRebound(collision);
        else
            KickNowServer(kickPower, kickCurvePower, false);

    CanJumpDetection(collision);
}

/// <summary>
/// Repeats the ball kick for as long as contact lasts, except that ball index 80 gets no repeated
/// rebound. Contact with the blocker caps speed at 2.5.
/// </summary>
public void OnCollisionStay(Collision collision) {
    if (collision.gameObject == GameManager.instance.ballObject || GameManager.instance.extraBalls != null && GameManager.instance.extraBalls.Contains(collision.gameObject)) {
        if (GameManager.instance == null || GameManager.instance.currentBallIndex != 80)
            KickNowServer(kickPower, kickCurvePower, false);
    } else if (collision.gameObject == GameManager.instance.blocker && collision.contacts.Length > 0) {
        // Uses only the first contact. On z, speed toward a contact more than 0.1 to that side is
        // capped at 2.5, and on x, speedVertical is tested against the contact's x side the same
        // way.
        Vector3 contactPoint = collision.contacts[0].point;
        Vector3 posi = transform.position;
        if (contactPoint.z > posi.z + 0.1f && speedHorizontal > 2.5f) {
            speedHorizontal = 2.5f;
        }
        if (contactPoint.z < posi.z - 0.1f && speedHorizontal < -2.5f) {
            speedHorizontal = -2.5f;
        }
        if (contactPoint.x > posi.x + 0.1f && speedVertical < -2.5f) {
            speedVertical = -2.5f;
        }
        if (contactPoint.x < posi.x - 0.1f && speedVertical > 2.5f) {
            speedVertical = 2.5f;
        }
    }

    CanJumpDetection (collision);
}

/// <summary>
/// Marks the hero grounded when a contact normal points mostly toward negative x, which is up here,
/// and the contact lies no more than 0.03 above the model position. This also refills the mode 5
/// air jump.
/// </summary>
public void CanJumpDetection(Collision collision) {
    if (_heroModelTransform == null)
        return;

    for (int i = 0; i < collision.contacts.Length; i++) {
        if (collision.contacts[i].normal.x < -0.5f && collision.contacts[i].point.x + 0.03f >= _heroModelTransform.position.x ) {
            canJump = true;
            canDoubleJump = true;
            break;
        }
    }
}

/// <summary>
/// Pushes ball index 80 away along the line between the two centres of mass, using the first
/// contact normal when the centres coincide. Only a closing speed above 0.25 counts, and the push
/// is 75% of it, clamped to 0.5..8, as an instant velocity change; e.g. closing at 4 gives 3, at
/// 0.5 gives 0.5, at 20 gives 8.
/// </summary>
private void ApplyCandyRebound(Collision collision) {
    if (GameManager.instance == null || GameManager.instance.currentBallIndex != 80 || _rb == null || collision == null || collision.gameObject == null)
        return;

    if (Network.isClient && (!StaticVariables.clientKickPrediction || PredictionManager.instance == null || PredictionManager.instance.currentRigidbodyState <= 0))
        return;

    Rigidbody ballRigidbody = collision.gameObject.GetComponent<Rigidbody>();
    if (ballRigidbody == null || ballRigidbody.isKinematic)
        return;

    Vector3 direction = ballRigidbody.worldCenterOfMass - _rb.worldCenterOfMass;
    if (direction.sqrMagnitude < 0.0001f) {
        if (collision.contacts == null || collision.contacts.Length == 0)
            return;

        direction = collision.contacts[0].normal;
    }

    direction.Normalize();

    float relativeSpeed = Vector3.Dot(_rb.velocity - ballRigidbody.velocity, direction);
    if (relativeSpeed <= 0.25f)
        return;

    float reboundImpulse = Mathf.Clamp(relativeSpeed * 0.75f, 0.5f, 8f);
    ballRigidbody.AddForce(direction * reboundImpulse, ForceMode.VelocityChange);
}

/// <summary>
/// Returns this hero's CPlayer entry from a cached index. The cache is reused only while the
/// manager, the players array reference and the entry are unchanged and the entry still exists and
/// owns this object. Otherwise the array is rescanned and the first match cached, and a null
/// manager or array clears the cache.
/// </summary>
private CPlayer GetCachedPlayerEntry(GameManager game) {
    if (game == null || game.players == null) {
        cachedGameManager = null;
        cachedPlayerArray = null;
        cachedPlayerEntry = null;
        cachedPlayerIndex = -1;
        return null;
    }

    if (cachedGameManager == game && cachedPlayerArray == game.players && cachedPlayerIndex >= 0 && cachedPlayerIndex < game.players.Length) {
        CPlayer entry = game.players[cachedPlayerIndex];
        if (entry == cachedPlayerEntry && entry != null && entry.exist && entry.@object == gameObject)
            return entry;
    }

    cachedGameManager = game;
    cachedPlayerArray = game.players;
    cachedPlayerEntry = null;
    cachedPlayerIndex = -1;

    for (int i = 0; i < game.players.Length; i++) {
        CPlayer entry = game.players[i];
        if (entry != null && entry.exist && entry.@object == gameObject) {
            cachedPlayerEntry = entry;
            cachedPlayerIndex = i;
            return entry;
        }
    }

    return null;
}
}
