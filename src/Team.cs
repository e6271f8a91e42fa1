/// <summary>
/// Sides a player can be on: Red is 0 and None is 4.
/// </summary>
[System.Serializable]
public enum Team
{
	Red,
	Blue,
	Spec,
	ReplaySpec,
	None
}
