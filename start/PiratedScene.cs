// The Pirated scene's builder: the notice and its skin.
using UnityEngine;

public static partial class Scenes
{
	static void BuildPirated()
	{
		Make("Pirated", typeof(Pirated));
	}
}
