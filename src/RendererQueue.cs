/*
 * Sets this renderer's material render queue once at Start to the inspector value; the change goes
 * to this renderer's own material instance.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

/// <summary>The renderer queue.</summary>
[Serializable]
public class RendererQueue : MonoBehaviour
{

/// <summary>The int queue.</summary>
public int queue;

public RendererQueue() {}

public virtual void Start()
{
GetComponent<UnityEngine.Renderer>().material.renderQueue = queue;
}

public virtual void Main()
{
}
}
