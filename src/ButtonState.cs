/// <summary>
/// Button phases with distinct bit values 1, 2 and 4.
/// </summary>
[System.Serializable]
public enum ButtonState
{
	None = 0,
	Up = 1,
	Down = 2,
	Pressed = 4
}
