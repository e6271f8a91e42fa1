/*
 * Plays a wood-impact sound when the ball enters this trigger, with volume scaled by the ball's
 * speed, and the server sends it on to the other peers. Clients and replay playback skip it, so
 * each impact sounds once, at its source.
 */
using UnityEngine;

//we attach this to wood floors and stuff when we hit balls into them at high speed, so we add more sounds effects when the ball hits "wood" surfaces

public class WoodFloorHit : MonoBehaviour 
{
	void OnTriggerEnter(Collider other)
	{
		//ignore if we're a client because this event is sent over and played there via an RPC - but also catch events that are CAUSED BY an RPC (so we don't seem them twice)
		if (!Network.isClient)
		if (!ReplayManager.instance || !ReplayManager.instance.isPlaying)//as above, ignore these events during replay playback to avoid duplication (because the replay system is intended to be serversided too)
      	if (other.gameObject == ( GameManager.instance.ballObject.GetComponent("Ball") as Ball ).ballTrigger)
      	{
      		float speed = 0;
      		// Volume is a tenth of the ball's speed: a speed of 8 gives 0.8, and the step below
      		// lowers it to 0.6.
      		speed = GameManager.instance.ballObject.GetComponent<Rigidbody>().velocity.magnitude / 10;
      		
      		if (speed >= 0.2f)//do a little error correction so the audio doesn't the very quiet too often (network lag might affect lower speed impacts, so higher speed impacts would take less % damage)
			{
				speed -= 0.2f;
			}
			else
				speed = 0;
			
			// The cap keeps volume at most 1, which a ball speed of 12 reaches.
			if (speed > 1)
				speed = 1;
			
			if (speed > 0)
			{
				AudioManager.instance.PlaySound(AudioManager.instance.soundWoodFloorHit, other.gameObject.transform.position, speed);//sound is sent with the trigger, not the rigidbody
			
				if (Network.isServer)
	    		{
		    		NetworkManager.instance.GetComponent<NetworkView>().RPC("U", RPCMode.Others, 8, other.gameObject.transform.position, speed);
		    	}
		    }
      	}
	}

}
