/// <summary>
/// Match phases: None (0), Warmup, Play and Countdown (3).
/// </summary>
[System.Serializable]
public enum GameStatus
{
	None,
	Warmup,
	Play,
	Countdown
}
