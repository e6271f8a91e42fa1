/*
 * Moves registered SimpleRigidbody objects with a kinematic sweep-and-bounce step in place of the
 * physics engine. Each body owns its velocity. Simulate sweeps each body along its velocity, stops
 * 0.1 units short of a hit and reflects the velocity off the surface normal. A body whose hit is a
 * trigger SimpleRigidbody passes through instead and gets an OnCollisionEnter message.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public  class SimpleCollisions : MonoBehaviour
{
	[System.NonSerialized]
	public UnityScript.Lang.Array simpleRigidbodies;
	[System.NonSerialized]
	public static SimpleCollisions instance;

    public virtual void Awake()
	{
		if (!instance)
		{
			instance = this;
		}
		// Created on every instance, but bodies register only through the static instance.
		simpleRigidbodies = new UnityScript.Lang.Array();
	}
	
    public virtual void AddSimpleRigidbody(SimpleRigidbody simpleRigidbody)
	{
		// Made kinematic and solid, so the physics engine never moves it and sweeps from other
		// bodies can hit it.
		simpleRigidbody.GetComponent<Rigidbody>().isKinematic = true;
		simpleRigidbody.GetComponent<Collider>().isTrigger = false;
		simpleRigidbodies.Add(simpleRigidbody);
	}
	
    public virtual void Simulate(float time)
	{
		float currentTime = 0;
		float maxTime;
		maxTime = default(float);
		Vector3 velocity;
		velocity = default(Vector3);
		Vector3 dir;
		dir = default(Vector3);
		RaycastHit hit;
		hit = default(RaycastHit);
		Vector3 globalCollisiomNormal;
		globalCollisiomNormal = default(Vector3);
		while (time > currentTime)
		{
			// Splits time into steps of at most fixedDeltaTime. With time 0.05 and a step of 0.02,
			// it runs 0.02, 0.02 and 0.01. FixedUpdate passes exactly one step.
			if (time - currentTime < Time.fixedDeltaTime)
				maxTime = time - currentTime;
			else
				maxTime = Time.fixedDeltaTime;
			for (int i = 0; i < simpleRigidbodies.length; i++)
			{
				SimpleRigidbody simpleRigidbody = simpleRigidbodies[i] as SimpleRigidbody;
				// Destroyed bodies are dropped, and i is stepped back so the next body isn't
				// skipped.
				if (!simpleRigidbody)
				{
					simpleRigidbodies.RemoveAt(i);
					i--;
					continue;
				}
				velocity = simpleRigidbody.velocity;
				dir = velocity.normalized;
				globalCollisiomNormal = Vector3.zero;
				// Sweeps only as far as this step's travel, velocity magnitude × maxTime.
				if (simpleRigidbody.GetComponent<Rigidbody>().SweepTest(velocity, out hit, velocity.magnitude * maxTime))
				{
					SimpleRigidbody sr = hit.transform.GetComponent("SimpleRigidbody") as SimpleRigidbody;
					// Hitting a trigger body moves the full step through it and sends an empty
					// Collision.
					if (sr && sr.isTrigger)
					{
						Collision collisionInfo = new Collision();
						simpleRigidbody.GetComponent<Rigidbody>().SendMessage("OnCollisionEnter", collisionInfo, SendMessageOptions.DontRequireReceiver);
						simpleRigidbody.GetComponent<Rigidbody>().MovePosition(simpleRigidbody.GetComponent<Rigidbody>().position + velocity * maxTime);
					}
					else
					{
						// Backs off 0.1 units from the contact and bounces the velocity off the
						// hit normal.
						simpleRigidbody.GetComponent<Rigidbody>().MovePosition(simpleRigidbody.GetComponent<Rigidbody>().position + dir * (hit.distance - 0.1f));
						velocity = Vector3.Reflect(velocity, hit.normal);
					}
					// A solid body that hits another registered body with a rigidbody also
					// reflects that body's velocity.
					if (!simpleRigidbody.isTrigger && hit.rigidbody && sr)
						sr.velocity = Vector3.Reflect(sr.velocity, hit.normal);
				}
				else
				{
					simpleRigidbody.GetComponent<Rigidbody>().MovePosition(simpleRigidbody.GetComponent<Rigidbody>().position + velocity * maxTime);
				}
				simpleRigidbody.velocity = velocity;
			}
			currentTime += maxTime;
		}
	}
	
    public virtual void FixedUpdate()
	{
		Simulate(Time.fixedDeltaTime);
	}
	
    public virtual void Main()
	{
	
	}
}
