// The replay part of the GamePlay scene: the replay bar's art at a size that a click can hit
// (a click on the bar seeks to the mouse's place along it; blank 2x2 art is too small).
using UnityEngine;

public static partial class Scenes
{
	// To be called by BuildGamePlay once the GameManager is made.
	static void AddReplayObjects(GameManager gm)
	{
		gm.replayBarBlack = new Texture2D(600, 20) { name = "replayBarBlack" };
		gm.replayBar = new Texture2D(600, 20) { name = "replayBar" };
	}
}
