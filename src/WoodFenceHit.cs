/*
 * Plays a wood-impact sound when the ball leaves this trigger, with volume taken from the ball's
 * speed, and the server relays it to other peers by RPC. Clients and replay playback skip it, so
 * only the source plays the impact.
 */
using UnityEngine;

//we attach this to wood fences and stuff when we hit balls into them at high speed, so we add more sounds effects when the ball hits "wood" surfaces

public class WoodFenceHit : MonoBehaviour 
{
	void OnTriggerExit(Collider other)
	{
		//ignore if we're a client because this event is sent over and played there via an RPC - but also catch events that are CAUSED BY an RPC (so we don't seem them twice)
		if (!Network.isClient)
		if (!ReplayManager.instance || !ReplayManager.instance.isPlaying)//as above, ignore these events during replay playback to avoid duplication (because the replay system is intended to be serversided too)
      	if (other.gameObject == ( GameManager.instance.ballObject.GetComponent("Ball") as Ball ).ballTrigger)
      	{
      		// Only the ball's own trigger gets here; heroes and other colliders make no sound.
      		float speed = 0;
      		speed = GameManager.instance.ballObject.GetComponent<Rigidbody>().velocity.magnitude / 10;
      		
      		// A ball speed of 12 or more gives full volume: 12/10 is 1.2, and minus 0.2 that is 1.
      		if (speed >= 0.2f)//do a little error correction so the audio doesn't the very quiet too often (network lag might affect lower speed impacts, so higher speed impacts would take less % damage)
			{
				speed -= 0.2f;
			}
			else
				speed = 0;
			
			if (speed > 1)
				speed = 1;
			
			if (speed > 0)
			{
				AudioManager.instance.PlaySound(AudioManager.instance.soundWoodFenceHit, other.gameObject.transform.position, speed);//sound is sent with the trigger, not the rigidbody
			
				if (Network.isServer)
	    		{
		    		// The RPC carries 7 along with the position and the volume.
		    		NetworkManager.instance.GetComponent<NetworkView>().RPC("U", RPCMode.Others, 7, other.gameObject.transform.position, speed);
		    	}
		    }
      	}
	}

}
