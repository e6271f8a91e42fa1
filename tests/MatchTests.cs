// The match in GamePlay, played as a user does through the start program.
using Xunit;

public class MatchTests
{
	// Hosting alone: warm-up HUD, the menu's start button and countdown, then running left with the
	// kick held scores in the blue goal for Red (banner, kick-off reset) and again reaches the goal
	// limit of 2: Red wins, with no exception on the way.
	[Fact]
	public void KickingTheBallIntoTheBlueGoalWinsAtTheScoreLimit()
	{
		string run = StartProgram.Run(StartProgram.NewDataFolder(), string.Join("\n",
			"click OK", "key Escape", "click arrowRight", "click arrowRight", "click Rozpocznij Mecz", "key Escape",
			"frames 190", "frames 50", "hold LeftArrow", "hold LeftControl", "frames 180", "release LeftArrow", "release LeftControl",
			"frames 300", "screen", "hold LeftArrow", "hold LeftControl", "frames 240", "screen", "quit"), "GamePlay");
		Assert.Contains("WARMUP", run);
		Assert.Contains("ROZPOCZYNANIE ZA", run);
		Assert.Contains("JAZDA!", run);
		Assert.Contains("RED GOAL!", run);
		Assert.Contains("RED WON", run);
		Assert.DoesNotContain("[Exception]", run);
	}

	// The match chat: Enter opens it, a line goes to the chat and /help lists the commands.
	[Fact]
	public void ChatLinesAndSlashHelpShowInTheMatch()
	{
		string run = StartProgram.Run(StartProgram.NewDataFolder(), string.Join("\n",
			"click OK", "key Return", "type message hello all", "key Return", "frames 10",
			"key Return", "type message /help", "key Return", "frames 10", "screen", "quit"), "GamePlay");
		Assert.Contains("hello all", run);
		Assert.Contains("-- HELP --", run);
		Assert.DoesNotContain("[Exception]", run);
	}
}
