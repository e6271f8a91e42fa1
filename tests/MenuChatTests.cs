// The in-match menu's chat field, on the real components in this process.
using UnityEngine;
using Xunit;
using static StartProgram;

[Collection("Engine")]
public class MenuChatTests
{
	// Opening the menu puts the keyboard focus in the chat field, and a new chat line brings it back.
	[Fact]
	public void TheMenuFocusesTheChatField()
	{
		LoadScene("GamePlay");
		Press("OK", "Escape");
		Assert.Equal("message", GUI.GetNameOfFocusedControl());
		GUI.FocusControl("");
		GameManager.instance.AddToChat("hello", "Ala", false, false, false);
		Frames(2);
		Assert.Equal("message", GUI.GetNameOfFocusedControl());
	}
}
