/*
 * On the server, advances every player's msec counter by the frame time in milliseconds and wraps
 * it at 20000.
 */
using UnityEngine;

[System.Serializable]
public class FirstScript : MonoBehaviour {

	public virtual void Update() {
		if (Network.isServer) {
			for (var i=0;i<GameManager.instance.players.Length;i++) {
				GameManager.instance.players[i].msec+=GameManager.instance.delta*1000;
				// Subtracting keeps the overshoot: 19990 plus 16.7 becomes 6.7.
				if (GameManager.instance.players[i].msec>=20000) GameManager.instance.players[i].msec-=20000;
			}			
		}
	}

	public virtual void  Main ()
	{
	}

}
