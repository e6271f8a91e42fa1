/*
 * Keeps a shadow object flat on the ground under a target, growing it and fading it as the target
 * rises. Awake caches the renderer and its material and snaps straight to the goal size and alpha.
 * LateUpdate then eases toward the goal each frame, after the target has moved. The target
 * transform is re-cached on every update, so reassigning targetObject at runtime takes effect.
 */
using UnityEngine;
using UnityEngine.Networking;

[System.Serializable]
public class Shadow : MonoBehaviour
{
	public GameObject targetObject;

	public float startShadowPositionY = 0.1f;

	public float minShadowSize = 0.3f;

	public float maxShadowSize = 5.0f;

	private Renderer shadowRenderer;
	private Material shadowMaterial;
	private GameObject cachedTargetObject;
	private Transform targetTransform;
	private Color baseColor;
	private float currentShadowSize;
	private float currentShadowAlpha;
	/// <summary>
	/// -1 lies outside the 0..1 alpha range, so the first update always writes the colour.
	/// </summary>
	private float lastAppliedAlpha = -1f;

	public float smoothSpeed = 10f;

	void Awake()
	{
		shadowRenderer = GetComponent<Renderer>();
		CacheTargetTransform();
		lastAppliedAlpha = -1f;
		transform.rotation = Quaternion.identity;
		if (shadowRenderer != null)
		{
			shadowMaterial = shadowRenderer.material;
			if (shadowMaterial != null)
				baseColor = shadowMaterial.color;
		}
		UpdateShadow(true);
	}

	void CacheTargetTransform()
	{
		// Comparing against the cached object refreshes the transform only when a different target
		// has been assigned.
		if (cachedTargetObject != targetObject)
		{
			cachedTargetObject = targetObject;
			targetTransform = targetObject != null ? targetObject.transform : null;
		}
	}

	void LateUpdate()
	{
		UpdateShadow(false);
	}

	void UpdateShadow(bool snapToTarget)
	{
		CacheTargetTransform();

		if (targetTransform == null)
		{
			if (shadowRenderer != null && shadowRenderer.enabled)
				shadowRenderer.enabled = false;
			return;
		}

		if (shadowRenderer != null && !shadowRenderer.enabled)
			shadowRenderer.enabled = true;

		Vector3 targetPosition = targetTransform.position;
		transform.position = new Vector3(targetPosition.x, startShadowPositionY, targetPosition.z);
		transform.rotation = Quaternion.identity;

		float goalHeight = Mathf.Max(0f, targetPosition.y - startShadowPositionY);
		float safeMinShadowSize = Mathf.Max(0f, minShadowSize);
		float safeMaxShadowSize = Mathf.Max(safeMinShadowSize, maxShadowSize);
		// For a target 5 units above startShadowPositionY with the defaults, the size is 0.3 +
		// 0.05 = 0.35 and the alpha is 0.5. At 10 units or more the shadow is fully transparent.
		float goalShadowSize = Mathf.Clamp(safeMinShadowSize + goalHeight * 0.01f, safeMinShadowSize, safeMaxShadowSize);
		float goalShadowAlpha = Mathf.Clamp01(1f - goalHeight * 0.1f);

		if (snapToTarget || smoothSpeed <= 0f)
		{
			currentShadowSize = goalShadowSize;
			currentShadowAlpha = goalShadowAlpha;
		}
		else
		{
			// Exponential smoothing keeps the approach speed the same at any frame rate. With
			// smoothSpeed 10 and deltaTime 0.02, each frame covers about 18% of the remaining gap.
			float smoothStep = 1f - Mathf.Exp(-smoothSpeed * Time.deltaTime);
			currentShadowSize = Mathf.Lerp(currentShadowSize, goalShadowSize, smoothStep);
			currentShadowAlpha = Mathf.Lerp(currentShadowAlpha, goalShadowAlpha, smoothStep);

			// Snapping within 0.001 ends the endless tiny lerp steps, so the scale and colour
			// writes below can be skipped.
			if (Mathf.Abs(currentShadowSize - goalShadowSize) < 0.001f)
				currentShadowSize = goalShadowSize;
			if (Mathf.Abs(currentShadowAlpha - goalShadowAlpha) < 0.001f)
				currentShadowAlpha = goalShadowAlpha;
		}

		Vector3 shadowScale = new Vector3(currentShadowSize, currentShadowSize, currentShadowSize);
		if ((transform.localScale - shadowScale).sqrMagnitude > 0.000001f)
			transform.localScale = shadowScale;

		if (shadowMaterial != null && Mathf.Abs(currentShadowAlpha - lastAppliedAlpha) > 0.001f)
		{
			Color newColor = baseColor;
			newColor.a = currentShadowAlpha;
			shadowMaterial.color = newColor;
			lastAppliedAlpha = currentShadowAlpha;
		}
	}

	void OnDestroy()
	{
		// Reading renderer.material made a copy owned by this object, so it is destroyed with it.
		if (shadowMaterial != null)
			Destroy(shadowMaterial);
	}
}
