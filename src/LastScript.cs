/*
 * On clients only, advances NetworkManager's msec clock by the frame delta in milliseconds,
 * wrapping it at 20000.
 */
using System;
using UnityEngine;

[Serializable]
public class LastScript : MonoBehaviour
{
	public virtual void LateUpdate()
	{
		if (Network.isClient)
		{
			NetworkManager.instance.msec += GameManager.instance.delta * 1000f;
			if (NetworkManager.instance.msec >= 20000)
				NetworkManager.instance.msec -= 20000;
		}
	}

	public virtual void Main()
	{
	}
}
