/// <summary>
/// Menu screens and dialogs; ServerList is 0, SaveReplayDialog is 11.
/// </summary>
[System.Serializable]
public enum MenuState
{
	ServerList,
	CreateRoom,
	EnterPassword,
	Connecting,
	Error,
	PlayerName,
	LinkConnecting,
	SaveReplayConfirmation,
	ReplayLoading,
	GameLoading,
	OpenReplayDialog,
	SaveReplayDialog
}
