/// <summary>
/// Set-piece phases: each kick type has a waiting state before it.
/// </summary>
[System.Serializable]
public enum RealStadiumState
{
	NormalPlay,
	GoalKickWaiting,
	GoalKick,
	OutWaiting,
	Out,
	CornerWaiting,
	Corner,
	// Named only by NetworkManager.A1; nothing sets them.
	ChangeGoalClosed,
	ChangeGoalOpened,
	ChangeToFirstSeason
}
