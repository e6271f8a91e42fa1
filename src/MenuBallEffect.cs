/*
 * Keeps a menu ball rolling along the x axis. After a half-second start delay, a ball that has
 * nearly stopped is pushed at -11 on x. Every physics step its y and z velocity are zeroed, so it
 * never leaves that line.
 */
using System;
using UnityEngine;

[Serializable]
public class MenuBallEffect : MonoBehaviour
{
	public GameObject ballObject;
	private float timer;

	public virtual void FixedUpdate()
	{
		timer += Time.deltaTime;
		if (ballObject && timer > 0.5f)
		{
			if (ballObject.GetComponent<Rigidbody>().velocity.magnitude < 0.02f)
			{
				Vector3 velocity = ballObject.GetComponent<Rigidbody>().velocity;
				ballObject.GetComponent<Rigidbody>().velocity = new Vector3(-11f, velocity.y, velocity.z);
			}
		}
		Vector3 velocity2 = ballObject.GetComponent<Rigidbody>().velocity;
		ballObject.GetComponent<Rigidbody>().velocity = new Vector3(velocity2.x, velocity2.y, 0f);
		Vector3 velocity3 = ballObject.GetComponent<Rigidbody>().velocity;
		ballObject.GetComponent<Rigidbody>().velocity = new Vector3(velocity3.x, 0f, velocity3.z);
	}

	public virtual void Main()
	{
	}
}
