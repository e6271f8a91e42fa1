/*
 * Watches a touchline. Under the same conditions as the goal lines, a ball crossing it starts an
 * OutWaiting restart for the team that did not touch it last. The throw spot is fixed to this
 * line's x and kept within the field's length.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

/// <summary>The real stadium out.</summary>
[Serializable]
public class RealStadiumOut : MonoBehaviour
{

/// <summary>The bool isLeft.</summary>
public bool isLeft;

public RealStadiumOut() {}

public virtual void OnTriggerEnter(Collider other)
{
if (GameManager.instance
        && !Network.isClient
        && !ReplayManager.instance.isPlaying
        && (other.gameObject==GameManager.instance.ballObject && GameManager.instance.realStadiumState==RealStadiumState.NormalPlay && !GameManager.instance.isAfterGame && !GameManager.instance.isAfterGoal && GameManager.instance.gameStatus==GameStatus.Play))
    {
        StartCoroutine(GameManager.instance.ChangeRealStadiumState(RealStadiumState.OutWaiting, !GameManager.instance.lastTouchRed));
        GameManager.instance.realStadiumStateBallPosition = other.transform.position;
        // A z beyond ±28.6 is moved to the nearest end: z = -30 becomes -1, then -1 × 28.6 =
        // -28.6; a z within range, including exactly ±28.6, is kept.
        if (!(Mathf.Abs(GameManager.instance.realStadiumStateBallPosition.z)<=28.6f))
        {
            if (GameManager.instance.realStadiumStateBallPosition.z<0)
            {
                GameManager.instance.realStadiumStateBallPosition.z = -1;
            }
            else
            {
                GameManager.instance.realStadiumStateBallPosition.z = 1;
            }
            GameManager.instance.realStadiumStateBallPosition.z *= 28.6f;
        }
        // isLeft sets the spot onto this line, at x = -14 or 14.
        if (isLeft)
        {
            GameManager.instance.realStadiumStateBallPosition.x = -14;
        }
        else
        {
            GameManager.instance.realStadiumStateBallPosition.x = 14;
        }
        GameManager.instance.realStatetimer = 0;
    }
}

public virtual void OnTriggerStay(Collider other)
{
OnTriggerEnter(other);
}

public virtual void Main()
{
}
}
