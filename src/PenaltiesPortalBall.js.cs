/*
 * On the host and outside replays, moves any layer 8 object entering this trigger to target's
 * position.
 */
using UnityEngine;
using System;

[Serializable]
public class PenaltiesPortalBall : MonoBehaviour
{
	public GameObject target;

	public virtual void OnTriggerEnter(Collider other)
	{

		if (!Network.isClient && !ReplayManager.instance.isPlaying && other.gameObject.layer == 8)
		{
			other.gameObject.transform.position = target.transform.position;
			// Kinematic bodies are only moved; non-kinematic ones also lose their rotation,
			// velocity and spin.
			if (other.gameObject.GetComponent<Rigidbody>() && !other.gameObject.GetComponent<Rigidbody>().isKinematic)
			{
				other.gameObject.transform.rotation = Quaternion.identity;
				other.gameObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
				other.gameObject.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
			}
		}

	}
}
