/*
 * Hides a goal's net and makes its metal posts see-through while the tracked player stands in the
 * goal mouth and the main camera is on the far side of that goal. Each frame, Update finds the
 * tracked position and refreshes the cached post materials through EnsureCachedMaterials. It then
 * tests the goal chosen by goalRed, and brings back the visible net and opaque metal whenever the
 * test fails or nobody is tracked. The goal transforms, metal objects and both metal templates all
 * come from GameManager.instance.
 */
using UnityEngine;

public class HockeyGoalNet : MonoBehaviour
{
	/// <summary>
	/// Chooses which goal this component tests and which post material it swaps; the net that hides
	/// is always this object's own renderer.
	/// </summary>
	public bool goalRed;
	private Renderer _ownRenderer;
	private Material _redMaterial;
	private Material _blueMaterial;
	/// <summary>
	/// Cache keys: the metal GameObjects the cached materials were read from, compared by reference
	/// to detect a change on GameManager.
	/// </summary>
	private GameObject _redMetalCacheKey;
	private GameObject _blueMetalCacheKey;

	public virtual void Update()
	{
		if (GameManager.instance.localPlayer == null)
			return;
		// Tracked position: the local player when playing live, otherwise the followed player. It
		// stays at the origin when neither applies, and the guard before the goal test then skips
		// the test.
		Vector3 vector = new Vector3(0f, 0f, 0f);
		if (GameManager.instance.localPlayer.team != Team.Spec && !ReplayManager.instance.isPlaying)
			vector = GameManager.instance.localPlayer.@object.transform.position;
		else if (GameManager.instance.localPlayer.team == Team.Spec || ReplayManager.instance.isPlaying)
		{
			if (GameManager.instance.followPlayer && GameManager.instance.followNumber >= 0)
				vector = GameManager.instance.players[GameManager.instance.followNumber].@object.transform.position;
		}
		if (_ownRenderer == null)
			_ownRenderer = GetComponent<Renderer>();
		EnsureCachedMaterials();
		if (goalRed)
		{
			if (GameManager.instance.localPlayer.team != Team.Spec && !ReplayManager.instance.isPlaying || (GameManager.instance.localPlayer.team == Team.Spec || ReplayManager.instance.isPlaying) && (GameManager.instance.followPlayer && GameManager.instance.followNumber >= 0))
			{
				// Example: red goal at z = 40, camera at z = 38, player at (0.5, 0.3, 39). Since
				// 39 > 37.8, 0.3 < 1.4 and |0.5| < 2, the net hides and the posts turn
				// transparent.
				if (Camera.main.transform.position.z < GameManager.instance.goalRed.transform.position.z && vector.z > GameManager.instance.goalRed.transform.position.z - 2.2f && vector.y < 1.4f && Mathf.Abs(vector.x) < 2f)
				{
					_ownRenderer.enabled = false;
					if (GameManager.instance.goalMetalRed && _redMaterial != null)
					{
						// The post material takes both the properties and the shader of the
						// transparent template.
						_redMaterial.CopyPropertiesFromMaterial(GameManager.instance.goalMetalTransparentMaterial);
						_redMaterial.shader = GameManager.instance.goalMetalTransparentMaterial.shader;
					}
				}
				else
				{
					_ownRenderer.enabled = true;
					if (GameManager.instance.goalMetalRed && _redMaterial != null)
					{
						_redMaterial.CopyPropertiesFromMaterial(GameManager.instance.goalMetalMaterial);
						_redMaterial.shader = GameManager.instance.goalMetalMaterial.shader;
					}
				}
			}
			else
			{
				// No tracked player, so the net is always shown and the posts kept opaque.
				_ownRenderer.enabled = true;
				if (GameManager.instance.goalMetalRed && _redMaterial != null)
				{
					_redMaterial.CopyPropertiesFromMaterial(GameManager.instance.goalMetalMaterial);
					_redMaterial.shader = GameManager.instance.goalMetalMaterial.shader;
				}
			}
			// Copying from a template can overwrite the colours, so the tint is reapplied every
			// frame after the swap.
			if (!GameManager.instance.goalMetalRed || !(_redMaterial != null))
				return;
			_redMaterial.SetColor("_Color", new Color(0.8f, 0.1f, 0.1f));
			_redMaterial.SetColor("_SpecColor", new Color(0.8f, 0.1f, 0.1f));
		}
		else
		{
			if (GameManager.instance.localPlayer.team != Team.Spec && !ReplayManager.instance.isPlaying || (GameManager.instance.localPlayer.team == Team.Spec || ReplayManager.instance.isPlaying) && (GameManager.instance.followPlayer && GameManager.instance.followNumber >= 0))
			{
				// Mirror of the red test: the camera must sit at greater z than the blue goal, and
				// the player within 2.2 units of it toward negative z.
				if (Camera.main.transform.position.z > GameManager.instance.goalBlue.transform.position.z && vector.z < GameManager.instance.goalBlue.transform.position.z + 2.2f && vector.y < 1.4f && Mathf.Abs(vector.x) < 2f)
				{
					_ownRenderer.enabled = false;
					if (GameManager.instance.goalMetalBlue && _blueMaterial != null)
					{
						_blueMaterial.CopyPropertiesFromMaterial(GameManager.instance.goalMetalTransparentMaterial);
						_blueMaterial.shader = GameManager.instance.goalMetalTransparentMaterial.shader;
					}
				}
				else
				{
					_ownRenderer.enabled = true;
					if (GameManager.instance.goalMetalBlue && _blueMaterial != null)
					{
						_blueMaterial.CopyPropertiesFromMaterial(GameManager.instance.goalMetalMaterial);
						_blueMaterial.shader = GameManager.instance.goalMetalMaterial.shader;
					}
				}
			}
			else
			{
				_ownRenderer.enabled = true;
				if (GameManager.instance.goalMetalBlue && _blueMaterial != null)
				{
					_blueMaterial.CopyPropertiesFromMaterial(GameManager.instance.goalMetalMaterial);
					_blueMaterial.shader = GameManager.instance.goalMetalMaterial.shader;
				}
			}
			// Reapplies the tint after each copy, as for the red posts.
			if (GameManager.instance.goalMetalBlue && _blueMaterial != null)
			{
				_blueMaterial.SetColor("_Color", new Color(0.8f, 0.1f, 0.1f));
				_blueMaterial.SetColor("_SpecColor", new Color(0.8f, 0.1f, 0.1f));
			}
		}
	}

	public virtual void Main()
	{
	}

	/// <summary>
	/// Rereads a post material only when GameManager's metal object reference changes, since
	/// reading Renderer.materials creates per-renderer instances. A missing renderer or an empty
	/// material list leaves the cache null, which turns off the swaps in Update.
	/// </summary>
	private void EnsureCachedMaterials()
	{
		GameManager gameManager = GameManager.instance;
		if (gameManager == null)
			return;
		if (_redMetalCacheKey != gameManager.goalMetalRed)
		{
			_redMetalCacheKey = gameManager.goalMetalRed;
			_redMaterial = null;
			if (_redMetalCacheKey != null)
			{
				Renderer rendererComponent = _redMetalCacheKey.GetComponent<Renderer>();
				if (rendererComponent != null && rendererComponent.materials != null && rendererComponent.materials.Length > 0)
					_redMaterial = rendererComponent.materials[0];
			}
		}
		// The blue half uses early returns, so it must stay after the red half.
		if (_blueMetalCacheKey == gameManager.goalMetalBlue)
			return;
		_blueMetalCacheKey = gameManager.goalMetalBlue;
		_blueMaterial = null;
		if (_blueMetalCacheKey == null)
			return;
		Renderer rendererComponent2 = _blueMetalCacheKey.GetComponent<Renderer>();
		if (rendererComponent2 != null && rendererComponent2.materials != null && rendererComponent2.materials.Length > 0)
			_blueMaterial = rendererComponent2.materials[0];
	}
}
