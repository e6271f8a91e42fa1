/*
 * Holds one game-state snapshot: a timestamp, the ball's pose and velocities, a short msec stamp
 * and a full-state flag. The constructor fills the player array, sized to
 * StaticVariables.maxPlayersMax, so no slot is null.
 */
using System;
using UnityEngine;


[Serializable]
public class CState
{
    public CState()
    {
        players = new CHeroPlayer[StaticVariables.maxPlayersMax];
        for (int i = 0; i < players.Length; i++)
            players[i] = new CHeroPlayer();
    }

    public double timestamp;
    public Vector3 ballPosition;
    public Quaternion ballRotation;
    public float ballVelocityX;
    public float ballVelocityZ;
    public Vector3 ballAngularVelocity;
    public CHeroPlayer[] players;
    public short msec;
    public bool fullState;
}
