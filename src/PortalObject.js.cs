/*
 * Teleports objects entering this trigger to target and plays the teleport sound at both ends; on
 * the server, it also sends RPC "U" to the other peers once for each of those two positions.
 */
using UnityEngine;
using System;

[Serializable]
public class PortalObject : MonoBehaviour
{
	public GameObject target;
	public bool velocityZero;

	public virtual void OnTriggerEnter(Collider other)
	{

		// && binds tighter than ||, so layer 10 objects pass even on clients or during replays,
		// while all others need the host outside a replay.
		if (!Network.isClient && !ReplayManager.instance.isPlaying || other.gameObject.layer == 10)
		{
			if (other.gameObject.layer == 12)
			{
				// For layer 12, the HeroSimpleCollider's heroObject is moved instead of the
				// collider's own object.
				var heroObj = (other.gameObject.GetComponent("HeroSimpleCollider") as HeroSimpleCollider).heroObject;
				heroObj.transform.position = target.transform.position;
			}
			else
				other.gameObject.transform.position = target.transform.position;


			// For layers other than 12, the object has already been moved, so this sound plays at
			// target's position.
			AudioManager.instance.PlaySound(AudioManager.instance.soundTeleport , other.gameObject.transform.position, 1.0f);
			AudioManager.instance.PlaySound(AudioManager.instance.soundTeleport , gameObject.transform.position, 1.0f);

			if (Network.isServer)
			{
				NetworkManager.instance.GetComponent<NetworkView>().RPC("U" , RPCMode.Others , 4 , other.gameObject.transform.position , 1.0f);
				NetworkManager.instance.GetComponent<NetworkView>().RPC("U" , RPCMode.Others , 4 , gameObject.transform.position , 1.0f);
			}
		}

	}
}
