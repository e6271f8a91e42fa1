/*
 * Holds one chat line's text, which starts empty, and a float timer.
 */
using System;
using UnityEngine;


[Serializable]
public class CGameChatLine
{
    public CGameChatLine() => str = string.Empty;
    public float timer;
    public string str;
}
