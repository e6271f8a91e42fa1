/// <summary>
/// Two top-level menu states: Main is 0, Disconnected is 1.
/// </summary>
[System.Serializable]
public enum MenuGameState
{
	Main,
	Disconnected
}
