/*
 * Test helper: pressing J pushes this object's SimpleRigidbody away from the world origin with an
 * impulse of 6.
 */
using UnityEngine;

[System.Serializable]
public  class SphereTest : MonoBehaviour
{
	[System.NonSerialized]
	public SimpleRigidbody simpleRigidbody;
	
    public virtual void Start()
	{
		simpleRigidbody = this.GetComponent("SimpleRigidbody") as SimpleRigidbody;
	}
	
    public virtual void Update()
	{
		if (UnityEngine.Input.GetKeyDown(KeyCode.J))
		{
			simpleRigidbody.AddForceImpulseAtPosition(6, new Vector3(0, 0, 0));
		}
	}
	
    public virtual void Main()
	{
	
	}
}
