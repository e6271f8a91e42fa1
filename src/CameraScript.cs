/*
 * Moves the match camera in each LateUpdate. It eases a ground-level point toward the ball for
 * spectators. For players it eases toward a blend of hero and ball, plus a slowly smoothed share
 * of the hero's velocity. The point is then lifted to the configured camera height, and the
 * current stadium's name decides the clamp. Lerp factors are multiplied by GameManager.delta*60,
 * so each is the share moved per 60 Hz frame.
 */
using UnityEngine;

[System.Serializable]
public class CameraScript : MonoBehaviour {
	
	public GameObject hero;
	public bool isSpectator;
	public Vector3 cameraVelocity;
	public Vector3 cameraPrevVelocity;
	/// <summary>
	/// Smoothed ground-plane point kept between frames, because LateUpdate resets
	/// transform.position before rebuilding it from this.
	/// </summary>
	public Vector3 realPosition;

	public virtual void  LateUpdate (){
		transform.position = Vector3.zero;
		float x;
		Vector3 vector;
		if (isSpectator) {
			// Spectators move 3% of the way to the ball per 60 Hz frame; with no ball the point
			// stays put.
			if (GameManager.instance.ballObject) realPosition = Vector3.Lerp(new Vector3(realPosition.x,0,realPosition.z),new Vector3(GameManager.instance.ballObject.transform.position.x,0,GameManager.instance.ballObject.transform.position.z),0.03f*GameManager.instance.delta*60);
		} else if (GameManager.instance.ballObject && Camera.main) {
			// Two-step pull: toward the hero, then toward a target 45% of the way to the ball. For
			// example, with point and hero at z=0 and the ball at z=10, the target is 4.5 and one
			// 60 Hz frame moves to 0.225.
			realPosition = Vector3.Lerp(new Vector3(realPosition.x,0,realPosition.z),new Vector3(hero.transform.position.x,0,hero.transform.position.z),0.05f*GameManager.instance.delta*60);
			Vector3 target = Vector3.Lerp(new Vector3(realPosition.x,0,realPosition.z),new Vector3(GameManager.instance.ballObject.transform.position.x,0,GameManager.instance.ballObject.transform.position.z),0.45f);
			realPosition = Vector3.Lerp(new Vector3(realPosition.x,0,realPosition.z),target,0.05f*GameManager.instance.delta*60);

			// The velocity lead changes only 0.1% per 60 Hz frame toward the hero's velocity; half
			// of it, times delta, is then added, so the camera creeps ahead in the hero's running
			// direction.
			cameraVelocity = Vector3.Lerp(cameraPrevVelocity,hero.GetComponent<Rigidbody>().velocity,0.001f*GameManager.instance.delta*60);
			cameraPrevVelocity = cameraVelocity;	
			realPosition+=cameraVelocity*0.5f*GameManager.instance.delta;
		}
		transform.position = realPosition;
		x = StaticVariables.cameraHight;
		vector = transform.position;	
		vector.y = x;	
		transform.position = vector;

		// Clamping runs only for a valid stadium index; an unlisted stadium keeps the free
		// position.
		if (GameManager.instance.currentStadiumIndex>=0 && StaticVariables.stadiums!=null && GameManager.instance.currentStadiumIndex<StaticVariables.stadiums.Length) {
			string currentStadiumName = StaticVariables.stadiums[GameManager.instance.currentStadiumIndex];
			// These fields are framed whole, so the camera is fixed at the centre, moved to x=-0.8
			// on the volleyball courts.
			if (currentStadiumName=="Small" || currentStadiumName=="Small Hall" || currentStadiumName=="Small Snow" || currentStadiumName=="Small Beach" || currentStadiumName=="Tennis" || currentStadiumName=="Classic" || currentStadiumName=="Classic Hall" || currentStadiumName=="Classic Snow" || currentStadiumName=="Classic Beach" || currentStadiumName=="Volleyball"  || currentStadiumName=="Volleyball Small"  || currentStadiumName=="Dark Classic XL" || currentStadiumName=="Rounded" || currentStadiumName=="Rounded Hall" || currentStadiumName=="Rounded Snow" || currentStadiumName=="Rounded Beach") {
				Vector3 vector12 = transform.position;
				vector12.x = (currentStadiumName=="Volleyball" || currentStadiumName=="Volleyball Small")?-0.8f:0;	
				vector12.z = 0;	
				transform.position = vector12;	
				return;
			} else if (currentStadiumName=="Big" || currentStadiumName=="Big Hall" || currentStadiumName=="Big Snow" || currentStadiumName=="Big Beach" || currentStadiumName=="Darts") {
				Vector3 vector13 = transform.position;
				vector13.x = 0;	
				vector13.z=Mathf.Clamp(vector13.z,-10.5f,10.5f);
				transform.position = vector13;
				return;
			} else if (currentStadiumName=="Grey Beach") {
				Vector3 vector14 = transform.position;
				vector14.x = 0;	
				vector14.z=Mathf.Clamp(vector14.z,-10.5f,10.5f);
				transform.position = vector14;
				return;
			} else if (currentStadiumName=="Dark Big XL") {
				Vector3 vector15 = transform.position;
				vector15.x = 0;	
				vector15.z=Mathf.Clamp(vector15.z,-10.5f,10.5f);
				transform.position = vector15;
				return;
			} else if (currentStadiumName=="Huge" || currentStadiumName=="Huge Hall" || currentStadiumName=="Huge Snow" || currentStadiumName=="Huge Beach") {
				Vector3 vector2 = transform.position;
				vector2.x = 0;
				vector2.z=Mathf.Clamp(vector2.z,-14.7f,14.7f);
				transform.position = vector2;
				return;
			} else if (currentStadiumName=="Hockey") {
				Vector3 vector3 = transform.position;
				vector3.x = Mathf.Clamp(vector3.x,-3,3);
				vector3.z=Mathf.Clamp(vector3.z,-8.5f,8.5f);
				transform.position = vector3;
				return;
			} else if (currentStadiumName=="Real Football") {
				Vector3 vector4 = transform.position;
				vector4.x = Mathf.Clamp(vector4.x,-9.5f,9.5f);
				vector4.z=Mathf.Clamp(vector4.z,-16.0f,16.0f);
				transform.position = vector4;
				return;
			}
		}
	}

	public virtual void  Main (){
	}

}
