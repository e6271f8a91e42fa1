// The Lobby scene's builder.
using UnityEngine;

public static partial class Scenes
{
	static void BuildLobby()
	{
	}
}
