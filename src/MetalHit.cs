/*
 * On any peer that is not a client, and only while no replay is playing, plays a metal-hit sound
 * when the ball's trigger leaves this collider. The volume follows the ball's speed. A server also
 * sends the sound to the other peers by RPC, so they play it too.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;


[Serializable]
public class MetalHit : MonoBehaviour
{
    public virtual void OnTriggerExit(Collider other)
    {
        if (!Network.isClient)
        {
            if (!(bool)ReplayManager.instance || !ReplayManager.instance.isPlaying)
            {
                if (other.gameObject == ((GameManager.instance.ballObject.GetComponent("Ball") as Ball).ballTrigger))
                {
                    float vol;
                    vol = default(float);
                    // Volume is the speed divided by 10, minus a 0.2 dead zone, and capped at 1. A
                    // speed of 7 gives 0.7 - 0.2 = 0.5. Any speed below 2 gives 0, and nothing is
                    // played or sent.
                    vol = GameManager.instance.ballObject.GetComponent<Rigidbody>().velocity.magnitude / 10;
                    if (!(vol >= 0.2f))
                    {
                        vol = 0;
                    }
                    else
                    {
                        vol -= 0.2f;
                    }

                    if (!(vol <= 1))
                    {
                        vol = 1;
                    }

                    if (!(vol <= 0))
                    {
                        AudioManager.instance.PlaySound(AudioManager.instance.soundMetalHit, other.gameObject.transform.position, vol);
                        if (Network.isServer)
                        {
                            NetworkManager.instance.GetComponent<NetworkView>().RPC("U", RPCMode.Others, 0, other.gameObject.transform.position, vol);
                        }
                    }
                }
            }
        }
    }
}
