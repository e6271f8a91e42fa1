/*
 * Shows shirt numbers on text meshes. ShirtNumber polls its player's current number each frame and
 * rewrites its meshes only when that number changes, blanking any value outside 1..99.
 * CShirtNumber is a serializable holder whose number and visibility its caller sets directly.
 */
using UnityEngine;
using UnityEngine.Networking;

[System.Serializable]
public class ShirtNumber : MonoBehaviour
{
	public TextMesh[] textMeshes;
	[System.NonSerialized]
	public int parentPlayerIndex = -1;
	private int lastSetNumber = -1;
	void Update()
	{
		if (parentPlayerIndex >= 0 && GameManager.instance &&
			GameManager.instance.players[parentPlayerIndex].currentShirtNumber != lastSetNumber)
		{
			if (GameManager.instance.players[parentPlayerIndex].currentShirtNumber >= 1 &&
			GameManager.instance.players[parentPlayerIndex].currentShirtNumber <= 99)
			{
				for (int i = 0; i < textMeshes.Length; i++)
					textMeshes[i].text = GameManager.instance.players[parentPlayerIndex].currentShirtNumber.ToString();
			}
			else
			{
				for (int i = 0; i < textMeshes.Length; i++)
					textMeshes[i].text = string.Empty;
			}
			lastSetNumber = GameManager.instance.players[parentPlayerIndex].currentShirtNumber;
		}
	}
}
[System.Serializable]
public class CShirtNumber
{
	public GameObject @object;
	public TextMesh[] textMeshes;
	public bool isActive;
	public void ChangeNumber(int number)
	{
		for (int i = 0; i < textMeshes.Length; i++)
			if (number <= 0)
				textMeshes[i].text = string.Empty;
			else
				textMeshes[i].text = number.ToString();
	}

	public void SetActive(bool active)
	{
		// The hierarchy is touched only on a change, so isActive must start out matching the
		// object's real state.
		if (isActive != active)
			@object.SetActiveRecursively(active);
		isActive = active;
	}
}
