/*
 * Holds inspector links from a hero model trigger to its hero, model and controller.
 */
using System;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;

[Serializable]
public class HeroModelTrigger : MonoBehaviour {

public GameObject heroObject;
public GameObject heroModelObject;

public HeroController heroControllerScript;
}
