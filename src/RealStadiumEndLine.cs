/*
 * Watches a goal line. When the ball crosses it during normal play, outside a replay and not on a
 * network client, it starts a corner or goal-kick wait for the team that did not touch the ball
 * last. It also moves the stored restart spot to the matching corner or goal-area point. isRed
 * marks this as red's line.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

/// <summary>The real stadium end line.</summary>
[Serializable]
public class RealStadiumEndLine : MonoBehaviour
{

/// <summary>The bool isRed.</summary>
public bool isRed;

public RealStadiumEndLine() {}

public virtual void OnTriggerEnter(Collider other)
{
// Every condition must hold: not a client, not replaying, the collider is the ball, the state is
// NormalPlay, the game and the goal aftermath are over, and the status is Play. Once the state
// leaves NormalPlay, this check stops repeated calls from awarding the restart again.
if (GameManager.instance
        && !Network.isClient
        && !ReplayManager.instance.isPlaying
        && (other.gameObject==GameManager.instance.ballObject && GameManager.instance.realStadiumState==RealStadiumState.NormalPlay && !GameManager.instance.isAfterGame && !GameManager.instance.isAfterGoal && GameManager.instance.gameStatus==GameStatus.Play))
    {
        // If the team that owns this line touched the ball last, it put the ball over its own line
        // and the result is a corner; otherwise it is a goal kick. Either way the restart goes to
        // !lastTouchRed.
        if (System.Convert.ToBoolean(isRed) == System.Convert.ToBoolean(GameManager.instance.lastTouchRed))
        {
            StartCoroutine(GameManager.instance.ChangeRealStadiumState(RealStadiumState.CornerWaiting, !GameManager.instance.lastTouchRed));
        }
        else
        {
            StartCoroutine(GameManager.instance.ChangeRealStadiumState(RealStadiumState.GoalKickWaiting, !GameManager.instance.lastTouchRed));
        }
        // The ball's position is copied first, so y is kept and only x and z are moved to fixed
        // spots.
        GameManager.instance.realStadiumStateBallPosition = other.transform.position;
        // This reads the state after the coroutine above has run up to its first yield.
        if (GameManager.instance.realStadiumState==RealStadiumState.CornerWaiting)
        {
            // Corner spot: x is ±13.6 by the side the ball went out, and z is ±28.8 by end,
            // negative for red; a ball leaving at x=-5 over red's line gives (-13.6, y, -28.8).
            if (other.transform.position.x<=0)
            {
                GameManager.instance.realStadiumStateBallPosition.x = -13.6f;
            }
            else
            {
                GameManager.instance.realStadiumStateBallPosition.x = 13.6f;
            }
            if (isRed)
            {
                GameManager.instance.realStadiumStateBallPosition.z = -28.8f;
            }
            else
            {
                GameManager.instance.realStadiumStateBallPosition.z = 28.8f;
            }
        }
        else
        {
            // Goal-kick spot: x is ±3.85 and z is ±22.7, chosen by the same rules.
            if (other.transform.position.x<=0)
            {
                GameManager.instance.realStadiumStateBallPosition.x = -3.85f;
            }
            else
            {
                GameManager.instance.realStadiumStateBallPosition.x = 3.85f;
            }
            if (isRed)
            {
                GameManager.instance.realStadiumStateBallPosition.z = -22.7f;
            }
            else
            {
                GameManager.instance.realStadiumStateBallPosition.z = 22.7f;
            }
        }
        // Restarts the shared state timer from zero for the new restart.
        GameManager.instance.realStatetimer = 0;
    }
}

public virtual void OnTriggerStay(Collider other)
{
// Repeats the check every frame the ball stays inside, so a ball already in the trigger when play
// returns to NormalPlay still causes a restart.
OnTriggerEnter(other);
}

public virtual void Main()
{
}
}
