/// <summary>
/// What the chat field does with its text when it next gets focus; None when nothing is pending.
/// </summary>
[System.Serializable]
public enum MessageFocusState
{
	None,
	SelectAll,
	MoveCursorToEnd
}
