// The match and its chat on the real components in this process, where a test needs to read the
// game's state.
using UnityEngine;
using Xunit;
using static StartProgram;

[Collection("Engine")]
public class MatchInProcessTests
{
	// Opening the menu puts the keyboard focus in the chat field, and a new chat line brings it back;
	// the letter shortcuts wait while a message is typed there.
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
		// A letter shortcut (B, the ball picker) works with the field empty, not while typing.
		Engine.KeyDown(KeyCode.B);
		Frames(2);
		Assert.Contains("Zmiana Piłki", GuiScreen.Text);
		Press("✕");
		GuiScreen.Type("message", "abc");
		Frames(2);
		Engine.KeyDown(KeyCode.B);
		Frames(2);
		Assert.DoesNotContain("Zmiana Piłki", GuiScreen.Text);
	}

	// As a server (on a free port), a goal for Red touched last by a Blue player is an own goal:
	// the chat thanks that player.
	[Fact]
	public void AnOwnGoalIsAnnouncedWithThanksToTheScorer()
	{
		LoadScene("GamePlay");
		Network.InitializeServer(4, 0, false);
		try
		{
			Press("OK", "Escape", "Rozpocznij Mecz", "Escape");
			Frames(300);
			GameManager gm = GameManager.instance;
			gm.lastTouchPlayerRedName = "";
			gm.lastTouchPlayerBlueName = "Ala";
			gm.StartCoroutine(gm.OnGoalScored(Team.Red));
			Frames(2);
			Assert.Contains("CZERWONY GOL! Rywale dziękują graczowi: Ala (sam.!", StatsJobTests.Chat());
		}
		finally
		{
			Network.Disconnect();
			Frames(2);
		}
	}

	// Hosting alone: Space lifts the hero off the ground (up is -x here) and it lands again.
	[Fact]
	public void SpaceMakesTheHeroJumpAndLand()
	{
		LoadScene("GamePlay");
		Press("OK");
		Frames(60);
		Transform hero = GameManager.instance.players[0].@object.transform;
		float ground = hero.position.x;
		Engine.Hold(KeyCode.Space);
		Frames(15);
		float top = hero.position.x;
		Engine.Release(KeyCode.Space);
		Frames(120);
		Assert.True(top < ground - 0.3f, top + " vs " + ground);
		Assert.InRange(hero.position.x, ground - 0.05f, ground + 0.05f);
	}
}
