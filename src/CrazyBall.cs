/*
 * Scales this object every physics step by how far the ball is from the red goal, comparing
 * coordinates by absolute value.
 */
using UnityEngine;

[System.Serializable]
public class CrazyBall : MonoBehaviour {
	private float maxBallSize = 5;
	private float minBallSize = 1;

	public virtual void FixedUpdate() {
		if (GameManager.instance.ballObject) {
			Vector3 maxBallDistance=GameManager.instance.goalRed.transform.position;
			maxBallDistance.x=Mathf.Abs(maxBallDistance.x);
			maxBallDistance.y=Mathf.Abs(maxBallDistance.y);
			maxBallDistance.z=Mathf.Abs(maxBallDistance.z);
			
			Vector3 currentBallDistance=GameManager.instance.ballObject.transform.position;
			currentBallDistance.x=Mathf.Abs(currentBallDistance.x);
			currentBallDistance.y=Mathf.Abs(currentBallDistance.y);
			currentBallDistance.z=Mathf.Abs(currentBallDistance.z);
			
			// Distance between absolute ball and absolute goal positions, over the goal's distance
			// from the origin, times 5. For example, with the goal at (0,0,20), a ball at the
			// origin gives 5 and a ball at z=±12 gives 2; the result is then kept within 1..5.
			float curBallSize=Vector3.Distance(maxBallDistance,currentBallDistance)/maxBallDistance.magnitude*maxBallSize;
			
			if (curBallSize>maxBallSize) curBallSize=maxBallSize;
			if (curBallSize<minBallSize) curBallSize=minBallSize;
			
			this.transform.localScale=new Vector3(curBallSize,curBallSize,curBallSize);
		}
	}

	public virtual void  Main ()
	{
	}

}
