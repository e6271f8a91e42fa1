/*
 * Defines a plain snapshot of one body's motion and hero movement state with a timestamp, and a
 * container that preallocates 70 snapshots so no entry is null after construction.
 */
using UnityEngine;

#pragma warning disable 0219

[System.Serializable]
public class CRigidbodyState
{
	public Vector3 position;
	public Quaternion rotation;
	public Vector3 velocity;
	public Vector3 angularVelocity;
	public float speedHorizontal;
	public float speedVertical;
	public Vector3 knockBack;
	public float kickWaitTimer;
	public bool canJump;
	public bool canIncreaseJump;
	public double timestamp;
}


[System.Serializable]
public class CEnemyRigidbodyState
{
	public CRigidbodyState[] rigidbodyState;

	public CEnemyRigidbodyState()
	{
		rigidbodyState = new CRigidbodyState[70];

		for (var i = 0; i < rigidbodyState.Length; i++)
			rigidbodyState[i] = new CRigidbodyState();
	}
}
