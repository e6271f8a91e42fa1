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
				float num = -11f;
				Vector3 velocity = ballObject.GetComponent<Rigidbody>().velocity;
				ballObject.GetComponent<Rigidbody>().velocity = velocity = new Vector3(num, velocity.y, velocity.z);
			}
		}
		float num2 = 0f;
		Vector3 velocity2 = ballObject.GetComponent<Rigidbody>().velocity;
		ballObject.GetComponent<Rigidbody>().velocity = velocity2 = new Vector3(velocity2.x, velocity2.y, num2);
		float num3 = 0f;
		Vector3 velocity3 = ballObject.GetComponent<Rigidbody>().velocity;
		ballObject.GetComponent<Rigidbody>().velocity = velocity3 = new Vector3(velocity3.x, num3, velocity3.z);
	}

	public virtual void Main()
	{
	}
}
