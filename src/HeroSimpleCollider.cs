/*
 * Links a simple collider object back to the hero object that owns it.
 */
using System;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;

[Serializable]
public class HeroSimpleCollider : MonoBehaviour {

public GameObject heroObject;
}
