/*
 * Applies the configured viewport rectangle to this object's camera once in Awake, so it draws
 * only into that part of the screen.
 */
using UnityEngine;

[System.Serializable]
public class CameraShirtsPreview : MonoBehaviour {

	public Rect cameraRect;

	public virtual void Awake() {
		GetComponent<Camera>().rect = cameraRect;
	}

	public virtual void  Main ()
	{
	}

}
