/// <summary>
/// Curve-kick control choices: Mouse or QE, each with a reversed variant.
/// </summary>
[System.Serializable]
public enum CurveMode
{
	Mouse,
	MouseReversed,
	QE,
	QEReversed
}
