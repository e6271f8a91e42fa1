/*
 * Holds a slot's object and sprite for showing a shop item's icon, plus the item's icon and
 * availability flag.
 */
using UnityEngine;
using UnityEngine.Networking;

[System.Serializable]
public class CItemTemplate
{
	public GameObject @object;
	public SpriteRenderer spriteRenderer;
	public bool isActive;

	public void ChangeItem(int itemIndex)
	{
		// Indices below 2 or past the end of the shop's list show no icon.
		if (itemIndex >= 2 && itemIndex < ShopManager.instance.items.Length)
			spriteRenderer.sprite = ShopManager.instance.items[itemIndex].icon;
		else
			spriteRenderer.sprite = null;
	}

	public void SetActive(bool active)
	{
		if (isActive != active)
			@object.SetActiveRecursively(active);
		isActive = active;
	}
}
[System.Serializable]
public class CItem
{
	public Sprite icon;
	[System.NonSerialized]
	public bool available = false;
}
