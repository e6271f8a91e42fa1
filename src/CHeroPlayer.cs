/*
 * Holds one hero's physics and input state for a snapshot. Horizontal input is kept in the same
 * two-bool form that is sent over the network.
 */
using System;
using UnityEngine;


[Serializable]
public class CHeroPlayer
{
    public Vector3 position;
    public float rotationY;
    public bool jumpStatus;
    public bool fireStatus;
    public float speedHorizontal;
    public float speedVertical;
    public bool inputHorizontalB;
    public bool inputHorizontalValue;
    public float knockBackX;
    public float knockBackZ;
    public float kickWaitTimer;
    public bool canJump;
    public bool canIncreaseJump;
}
