/*
 * One entry of the client's input history: the four wire bools and the packet's wrapping msec
 * stamp.
 */
using System;
using UnityEngine;


[Serializable]
public class CHeroInputState
{
    public bool inputHorizontalB;
    public bool inputHorizontalValue;
    public bool inputJumpBool;
    public bool inputFireBool;
    public short msec;
}
