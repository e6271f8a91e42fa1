/*
 * Applies the stadium's scene settings when it starts: gravity from StaticVariables.gravity on x
 * and -2 on y, plus the skybox and fog taken from its fields.
 */
using UnityEngine;

[System.Serializable]
public  class Stadium : MonoBehaviour
{
	public GameObject goalRed;
	public GameObject goalBlue;
	public GameObject blocker;
	public GameObject columnRedLeft;
	public GameObject columnRedRight;
	public GameObject columnBlueLeft;
	public GameObject columnBlueRight;
	public AudioClip ambient;
    public GameObject stadiumContainer;
    public Material skyBoxMaterial;
	public bool enableFog;
	public float fogDensity = 0.01f;
	public Color fogColor = new Color32(128, 128, 128, 128);
	
    public virtual void Start()
	{
		// Replaces the global gravity for all physics, not just this stadium's objects.
		Physics.gravity = new Vector3(StaticVariables.gravity, -2, 0);
		RenderSettings.skybox = skyBoxMaterial;
		RenderSettings.fog = enableFog;
        RenderSettings.fogDensity = fogDensity;
        RenderSettings.fogColor = fogColor;
	}
	
    public virtual void Main()
	{
	
	}
}
