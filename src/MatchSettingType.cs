/// <summary>
/// Which match setting the menu's dice rolled last; None until the first roll.
/// </summary>
[System.Serializable]
public enum MatchSettingType
{
	None,
	Time,
	MaxGoal
}
