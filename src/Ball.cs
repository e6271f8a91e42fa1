/*
 * Marks a ball object and names its trigger child, which the hit-sound triggers compare with.
 */
using UnityEngine;

[System.Serializable]
public class Ball : MonoBehaviour
{
	public GameObject ballTrigger;
}
