/*
 * Applies the inspector's anisotropy level and filter mode to this renderer's main texture once,
 * at Start.
 */
using UnityEngine;

[System.Serializable]
public class TextureParamsChanger : MonoBehaviour {
	public int anisoLevel;
	public FilterMode filterMode;

	public virtual void Start() {
		GetComponent<Renderer>().material.mainTexture.anisoLevel = anisoLevel;
		GetComponent<Renderer>().material.mainTexture.filterMode = filterMode;
	}
}
