/*
 * Shows this floor marker only while the linked goal's volleyBallCounter is nonzero, and checks
 * this every physics step.
 */
using UnityEngine;

[System.Serializable]
public class FloorHot : MonoBehaviour {
	public GameObject goal;
	private Goal goalScript;

	/// <summary>
	/// The Goal component is cached once here, so goal must be assigned before play starts.
	/// </summary>
	public virtual void Start() {
		goalScript = goal.GetComponent("Goal") as Goal;
	}

	public virtual void FixedUpdate() {
		if (goalScript.volleyBallCounter==0) this.GetComponent<Renderer>().enabled = false; else this.GetComponent<Renderer>().enabled = true;
	}

	public virtual void  Main ()
	{
	}

}
