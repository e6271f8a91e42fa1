/*
 * Plays a fence-hit sound when the ball's trigger leaves this collider, louder with ball speed,
 * and the server relays it to other peers.
 */
using UnityEngine;

[System.Serializable]
public class FenceHit : MonoBehaviour {

	public virtual void OnTriggerExit( Collider other  ) {
		// Only a server or offline game reacts, never during replay playback; clients receive it
		// through the RPC below.
		if (!Network.isClient) if (!ReplayManager.instance || !ReplayManager.instance.isPlaying) if (other.gameObject==(GameManager.instance.ballObject.GetComponent("Ball") as Ball).ballTrigger) {
			float volume;
			// Speed is divided by 10, reduced by 0.2 and capped at 1: 5 m/s gives 0.3, 2 m/s or
			// less is silent, and 12 m/s or more is full volume.
			volume=GameManager.instance.ballObject.GetComponent<Rigidbody>().velocity.magnitude/ 10;
			if (volume>=0.2f) volume-=0.2f; else volume=0;
			if (volume>1) volume=1;
			if (volume>0) {
				AudioManager.instance.PlaySound(AudioManager.instance.soundFenceHit,(other).gameObject.transform.position,volume);
				if (Network.isServer) NetworkManager.instance.GetComponent<NetworkView>().RPC("U",RPCMode.Others,2,(other).gameObject.transform.position,volume);
			}
		}
	}

	public virtual void  Main ()
	{
	}

}
