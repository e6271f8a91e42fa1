// The network job's part of the GamePlay scene: the spectators' state stream.
using UnityEngine;

public static partial class Scenes
{
	// Both spectator prefabs carry a NetworkView with a spectator NetworkView2: the server's writes
	// the spectator stream, the joiner's reads it once RPC M gives it the id (GameManager.ChangeViewID2).
	// Called by BuildGamePlay once the prefabs are made.
	static void SpectatorViews(GameManager gm)
	{
		foreach (GameObject spec in new[] { gm.heroSpecPrefab, gm.heroServerSpecPrefab })
		{
			if (spec.GetComponent<NetworkView>() == null) spec.AddComponent<NetworkView>();
			NetworkView2 view2 = spec.AddComponent<NetworkView2>();
			view2.isSpectator = true;
			view2.heroObject = spec;
		}
	}
}
