/*
 * On the host, each physics step puts the ball back on the penalty spot with no motion once it has
 * nearly stopped anywhere else.
 */
using UnityEngine;
using System;

[Serializable]
public class PenaltiesBallLowVelocity : MonoBehaviour
{


	public virtual void FixedUpdate()
	{

		if (!Network.isClient && GameManager.instance.ballObject && GameManager.instance.ballObject.GetComponent<Rigidbody>())
		{
			var vel = GameManager.instance.ballObject.GetComponent<Rigidbody>().velocity;
			var angular = GameManager.instance.ballObject.GetComponent<Rigidbody>().angularVelocity;

			// Resets only when the ball is more than 0.5 from the spot, its speed is at most 0.5
			// and its spin is at most 0.8. For example, a still ball at z 20 is about 5.4 away and
			// is moved back, while one resting on the spot is left alone.
			if (Vector3.Distance(new Vector3(0 , StaticVariables.ballHeight , 25.37f) , GameManager.instance.ballObject.transform.position) > 0.5f)
			if (vel.magnitude <= 0.5f)
			if (angular.magnitude <= 0.8f)
			{
				GameManager.instance.ballObject.transform.position = new Vector3(0 , StaticVariables.ballHeight , 25.37f);
				GameManager.instance.ballObject.transform.rotation = Quaternion.identity;
				GameManager.instance.ballObject.GetComponent<Rigidbody>().velocity = Vector3.zero;
				GameManager.instance.ballObject.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
			}
		}

	}
}
