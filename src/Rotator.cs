/*
 * Drives three small per-frame behaviours: one orbits its object around a fixed world point on the
 * vertical axis, one spins its object on each local axis at its own rate, and one damps the ball
 * while it touches this collider.
 */
using UnityEngine;
using UnityEngine.Networking;

[System.Serializable]
public class RotateCamera : MonoBehaviour
{
	public Vector3 centerPoint;

	public float speed;

	void Update()
	{
		transform.RotateAround(centerPoint, Vector3.up, speed * Time.deltaTime);
	}
}
[System.Serializable]
public class Rotator : MonoBehaviour
{
	public float rotationSpeedX;

	public float rotationSpeedY;

	public float rotationSpeedZ;

	private Transform cacheTransform;

	void Awake()
	{
		cacheTransform = transform;
	}

	void Update()
	{
		// Each rate is scaled by the frame time, so the spin is in degrees per second at any frame
		// rate.
		cacheTransform.Rotate(new Vector3(rotationSpeedX * Time.deltaTime, rotationSpeedY * Time.deltaTime, rotationSpeedZ * Time.deltaTime));
	}
}
[System.Serializable]
public class SandSlow : MonoBehaviour
{
	void OnCollisionEnter(Collision collisionInfo)
	{
		// Only a non-client with no replay playing alters the ball's physics.
		if (!Network.isClient && (!ReplayManager.instance || !ReplayManager.instance.isPlaying))
			if (collisionInfo.gameObject != null && collisionInfo.gameObject == GameManager.instance.ballObject)
				if (GameManager.instance.ballObject.GetComponent<Rigidbody>())
				{
					// At a deltaTime of 0.02 the divisor is 1.248, so speed falls to about 80%
					// each contact step.
					GameManager.instance.ballObject.GetComponent<Rigidbody>().velocity =
						GameManager.instance.ballObject.GetComponent<Rigidbody>().velocity / (62.4f * Time.deltaTime);
					GameManager.instance.ballObject.GetComponent<Rigidbody>().angularVelocity =
						GameManager.instance.ballObject.GetComponent<Rigidbody>().angularVelocity / (62.4f * Time.deltaTime);
				}
	}

	void OnCollisionStay(Collision collisionInfo)
	{
		OnCollisionEnter(collisionInfo);
	}
}
