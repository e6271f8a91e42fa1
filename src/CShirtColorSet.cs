/*
 * Groups a low, middle and high color as one serializable shirt color set.
 */
using System;
using UnityEngine;


[Serializable]
public class CShirtColorSet
{
    public Color lowColor;
    public Color middleColor;
    public Color highColor;
}
