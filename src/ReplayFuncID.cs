/// <summary>
/// Replay event identifiers, numbered implicitly from StartNewGame (0) to SetCurrentItemForPlayer
/// (24). Inserting or reordering members changes the number of every later entry.
/// </summary>
[System.Serializable]
public enum ReplayFuncID
{
	StartNewGame,
	AddPlayerToList,
	RemovePlayerFromList,
	ChangePlayerTeam,
	ChangePlayerNick,
	SyncScores,
	SyncTime,
	AddToChat,
	PlaySound,
	SetServerName,
	SetScorerName,
	ChangeTeamShirts,
	ChangeFloorHot,
	SetPause,
	StatsStartNewGame,
	StatsEndGame,
	AddStatPlayer,
	AddStatGoalTime,
	SyncStatPlayer,
	SyncOverallStats,
	SetEndDateInReplay,
	StatPlayerEnd,
	SetIsPlaying,
	ChangeRealStadiumState,
	SetCurrentItemForPlayer
}
