/*
 * Body driven by SimpleCollisions. It registers itself in Start unless dontAdd is set, and holds
 * the velocity that SimpleCollisions integrates.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public  class SimpleRigidbody : MonoBehaviour
{
	public bool dontAdd;
	public bool isTrigger;
	[System.NonSerialized]
	public Vector3 velocity;
	
    public virtual void Start()
	{
		// Needs SimpleCollisions.instance, which is set in Awake, to exist.
		if (!this.dontAdd)
		{
			SimpleCollisions.instance.AddSimpleRigidbody(this);
		}
	}
	
    /// <summary>
    /// Adds a velocity change pointing away from position with size power / mass. Power 6 with mass
    /// 2 adds 3 units/s.
    /// </summary>
    public virtual void AddForceImpulseAtPosition(float forceImpulsePower, Vector3 position)
	{
		this.velocity += (this.GetComponent<Rigidbody>().position - position).normalized * (forceImpulsePower / this.GetComponent<Rigidbody>().mass);
	}
	
    public virtual void OnCollisionEnter(Collision collisionInfo)
	{
		Debug.Log("AAAAAAAAA");
	}
	
    public virtual void Main()
	{
	
	}
}
