/*
 * Plays a water-splash sound when the ball or a hero crosses this trigger, with volume scaled by
 * the mover's speed, and the server relays it to other peers by RPC. Clients and replay playback
 * skip the handler, so each splash is produced once, at its source.
 */
using UnityEngine;

//we attach this to trigger colliders that destroy balls in 2v2 mode (the sides under the goals that prevent the ball from bouncing off the walls and into space)
//this gives the ball a little visual appeal if they get deep under the goal as they are knocked away, and a splash sound when they hit the water - avoid an annoying thud

public class WaterSplashSound : MonoBehaviour 
{	
	void OnTriggerEnter(Collider other)
	{
		// Entering also runs the exit handler, so one pass through the trigger can splash twice.
		OnTriggerExit(other);
	}
	
	void OnTriggerExit(Collider other)
	{
		//ignore if we're a client because this event is sent over and played there via an RPC - but also catch events that are CAUSED BY an RPC (so we don't seem them twice)
		if (!Network.isClient)
		if (!ReplayManager.instance || !ReplayManager.instance.isPlaying)//as above, ignore these events during replay playback to avoid duplication (because the replay system is intended to be serversided too)
		{
			float speed = 0.0f;
			GameObject hero;
			
			if (other.gameObject == ( GameManager.instance.ballObject.GetComponent("Ball") as Ball ).ballTrigger)//hit the ball itself
      		{
      			speed = GameManager.instance.ballObject.GetComponent<Rigidbody>().velocity.magnitude / 10;
      		}
      		else if (other.gameObject.layer == 12)//hit a hero
      		{
      			hero = (other.gameObject.GetComponent("HeroSimpleCollider") as HeroSimpleCollider).heroObject;
      			speed = hero.GetComponent<Rigidbody>().velocity.magnitude / 10;
      		}
      		
      		// Volume is a tenth of the speed, less 0.2 and capped at 1. A speed of 7 gives 0.5, a
      		// speed of 15 is capped at 1, and 2 or less stays silent. Colliders that are neither
      		// the ball nor on layer 12 keep a speed of 0.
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
				AudioManager.instance.PlaySound(AudioManager.instance.soundWaterSplash, other.gameObject.transform.position, speed);//sound is sent with the trigger, not the rigidbody
			
				if (Network.isServer)
	    		{
		    		NetworkManager.instance.GetComponent<NetworkView>().RPC("U", RPCMode.Others, 5, other.gameObject.transform.position, speed);
		    	}
			}
      	}
	}
	
}
