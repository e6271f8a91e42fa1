/*
 * Plain data holders for replays. A frame state stores one CReplayHeroPlayer per playing player,
 * with position, Y rotation and a kick flag, plus the ball's position and rotation. CReplayFunc
 * pairs a byte id with a UnityScript Array of parameters.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

/// <summary>The c replay frame state.</summary>
[Serializable]
public class CReplayFrameState
{

/// <summary>The CReplayHeroPlayer[] players.</summary>
public CReplayHeroPlayer[] players;

/// <summary>The Vector3 ballPosition.</summary>
public Vector3 ballPosition;

/// <summary>The Quaternion ballRotation.</summary>
public Quaternion ballRotation;

/// <summary>
/// Fills every slot with a new player so no entry is null; a count of 0 gives an empty array, and a
/// negative count throws.
/// </summary>
public CReplayFrameState(int playingPlayersCount)
{
    players = new CReplayHeroPlayer[playingPlayersCount];
    for (int i = 0; i < players.Length; i++)
    {
        players[i] = new CReplayHeroPlayer();
    }
}
}

/// <summary>The c replay hero player.</summary>
[Serializable]
public class CReplayHeroPlayer
{

/// <summary>The Vector3 position.</summary>
public Vector3 position;

/// <summary>The float rotationY.</summary>
public float rotationY;

/// <summary>The bool kickStatus.</summary>
public bool kickStatus;

public CReplayHeroPlayer()
{
}
}

/// <summary>The c replay function.</summary>
[Serializable]
public class CReplayFunc
{

/// <summary>The byte id.</summary>
public byte id;

/// <summary>The UnityScript.Lang.Array params.</summary>
public UnityScript.Lang.Array @params;

public CReplayFunc(byte id)
{
    this.id = id;
    // The parameter list starts empty, never null.
    @params = new UnityScript.Lang.Array();
}
}
