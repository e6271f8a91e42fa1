/*
 * Shows a pointer at the screen edge, aimed at the assigned hero or otherwise at the ball,
 * whenever that target is off screen. Awake hides it and caches the hero model's renderer.
 * LateUpdate, which runs after movement, tints the pointer, clamps the target's screen position
 * inside a border and turns the pointer toward the target.
 */
using UnityEngine;

[System.Serializable]
public class Triangle : MonoBehaviour {
	public GameObject heroObject;
	private Renderer heroRenderer;

	public virtual void Awake() {
		GetComponent<Renderer>().enabled = false;
		if (heroObject) {
			// Requires heroObject to carry a Hero component whose heroModelObject has a Renderer.
			heroRenderer = ((Hero)heroObject.GetComponent("Hero")).heroModelObject.GetComponent<Renderer>();
		}
	}

	public virtual void LateUpdate() {
		GameObject targetObject = null;
		if (heroObject) {
			targetObject = heroObject;
			// Copies the hero model's first material colour every frame, so the pointer follows
			// colour changes.
			GetComponent<Renderer>().material.color = heroRenderer.materials[0].color;
		} else {
			targetObject = GameManager.instance.ballObject;
		}
		if (targetObject && Camera.main) {
			Vector3 triangleTargetPosition = Camera.main.WorldToScreenPoint(targetObject.transform.position);
			Rect pixelRect = Camera.main.pixelRect;
			float border = 30.0f;
			// grany kamery + dla tych aren nie ma strzalek na stadionie
			if (pixelRect.Contains(triangleTargetPosition) || StaticVariables.stadiums[GameManager.instance.currentStadiumIndex] == "Classic" || StaticVariables.stadiums[GameManager.instance.currentStadiumIndex] == "Classic Hall" || StaticVariables.stadiums[GameManager.instance.currentStadiumIndex] == "Classic Snow" || StaticVariables.stadiums[GameManager.instance.currentStadiumIndex] == "Classic Beach" || StaticVariables.stadiums[GameManager.instance.currentStadiumIndex] == "Volleyball" || StaticVariables.stadiums[GameManager.instance.currentStadiumIndex] == "Volleyball Small") {
				// Hidden while the target is inside the camera rectangle, or on any of the listed
				// stadiums.
				GetComponent<Renderer>().enabled = false;
			} else {
				float xPos = 0.0f;
				float yPos = 0.0f;
				xPos = triangleTargetPosition.x;
				yPos = triangleTargetPosition.y;
				// Keeps the point 30 pixels inside the view. For a 1920 by 1080 rect at the
				// origin, a target at x 2500 and y -200 is placed at 1890, 30.
				if (xPos > pixelRect.x + pixelRect.width - border) { xPos = pixelRect.x + pixelRect.width - border; }
				if (xPos < pixelRect.x + border) { xPos = pixelRect.x + border; }
				if (yPos > pixelRect.y + pixelRect.height - border) { yPos = pixelRect.y + pixelRect.height - border; }
				if (yPos < pixelRect.y + border) { yPos = pixelRect.y + border; }
				// On the first frame it becomes visible, the pointer snaps into place instead of
				// sliding in from where it was hidden. Later frames ease by 0.3 × delta × 60,
				// which is 0.3 when delta is 1/60.
				if (!GetComponent<Renderer>().enabled) {
					gameObject.transform.position = Camera.main.ScreenToWorldPoint(new Vector3(xPos, yPos, 0));
				} else {
					gameObject.transform.position = Vector3.Lerp(gameObject.transform.position, Camera.main.ScreenToWorldPoint(new Vector3(xPos, yPos, 0)), 0.3f * GameManager.instance.delta * 60);
				}
				// Hero pointers sit at height 0.04, and the ball pointer at 0.08.
				if (heroObject) {
					gameObject.transform.position = new Vector3(gameObject.transform.position.x, 0.04f, gameObject.transform.position.z);
				} else {
					gameObject.transform.position = new Vector3(gameObject.transform.position.x, 0.08f, gameObject.transform.position.z);
				}
				// Looks at the target at the pointer's own height, so only the yaw follows the
				// target; the X angle is then fixed at 270.
				gameObject.transform.LookAt(new Vector3(targetObject.transform.position.x, gameObject.transform.position.y, targetObject.transform.position.z));
				gameObject.transform.eulerAngles = new Vector3(270, gameObject.transform.eulerAngles.y, gameObject.transform.eulerAngles.z);
				// Enabled last, so the next frame eases instead of snapping.
				GetComponent<Renderer>().enabled = true;
			}
		} else {
			GetComponent<Renderer>().enabled = false;
		}
	}
}
