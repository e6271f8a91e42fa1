/// <summary>
/// Repeats MenuGameState's first two values and adds Options (2) and Credits (3).
/// </summary>
public enum MenuGameState__0
{
	Main,
	Disconnected,
	Options,
	Credits
}
