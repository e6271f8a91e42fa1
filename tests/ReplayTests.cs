// Replays, as a user makes and watches them through the start program.
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Both host rooms on the game's port: one class at a time.
[Collection("Hosting")]
public class ReplayTests
{
	// Hosting alone: auto-record starts with the match; cancelling the save prompt, then the file
	// dialog, writes nothing; the third recording is saved under the typed name in the default
	// folder (the data folder), which the dialog offers with a dated name.
	[Fact]
	public void RecordingAMatchSavesTheReplayFile()
	{
		string data = StartProgram.NewDataFolder();
		string run = StartProgram.Run(data, string.Join("\n",
			"click OK", "key Escape", "click Opcje", "click Wyłączone#4", "click ✓ ZAPISZ", "click arrowRight",
			"click Rozpocznij Mecz", "frames 240", "screen", "click Nagrywanie włączone", "click Anuluj",
			"click Nagraj", "frames 60", "click Nagrywanie włączone", "click Zapisz", "click ButtonCancel",
			"click Nagraj", "frames 60", "click Nagrywanie włączone", "click Zapisz", "screen",
			"type UniFileBrowserPath match.hgr", "click ButtonSave", "quit"), "GamePlay");
		Assert.Contains("[Button] Nagrywanie włączone", run);
		Assert.Matches(new Regex(@"\[TextField UniFileBrowserPath\] " + Regex.Escape(data) + @"/\d{4}_\d\d_\d\d-\d\d_\d\d_\d\d\.hgr"), run);
		Assert.Equal(new[] { "match.hgr" }, Directory.GetFiles(data, "*.hgr").Select(Path.GetFileName));
		Assert.StartsWith("hgr", File.ReadAllText(Path.Combine(data, "match.hgr")).Substring(0, 3));
		Assert.DoesNotContain("[Exception]", run);
	}

	// From the lobby: a hosted match recorded with a chat line and a goal is left while recording,
	// saved from the lobby's prompt, opened with the replay button and played back at speed 5 to its
	// end (chat, goal, score), the goal field seeks back before the goal, a click near the start
	// of the bar seeks there, and leaving
	// returns to the lobby, where a file that is not a replay gives the code's error.
	[Fact]
	public void OpeningASavedReplayPlaysTheMatchBack()
	{
		string data = StartProgram.NewDataFolder(), file = Path.Combine(data, "m.hgr"), bad = Path.Combine(data, "bad.hgr");
		File.WriteAllText(bad, "not a replay");
		string run = StartProgram.Run(data, string.Join("\n",
			"click + MAINMENUROOMLISTBUTTONCREATEROOM", "click BUTTONCREATE ▶", "frames 60", "click OK", "key Escape",
			"click arrowRight", "click arrowRight", "click Rozpocznij Mecz", "click Nagraj", "type message hello replay", "key Return",
			"key Escape", "frames 240", "hold LeftArrow", "hold LeftControl", "frames 180", "release LeftArrow",
			"release LeftControl", "frames 60", "key Escape", "click Wyjdź", "click Wyjdź", "frames 30", "screen",
			"click BUTTONSAVE", "type UniFileBrowserPath " + file, "click ButtonSave",
			"click ► BUTTONOPENREPLAY", "type UniFileBrowserPath " + file, "click ButtonOpen", "frames 30",
			"key Alpha5", "frames 200", "screen", "type ReplayGoalNumberInput 1", "click GOAL", "screen",
			"mouse 400 17", "screen", "click Wyjdź", "click Wyjdź", "frames 10",
			"click ► BUTTONOPENREPLAY", "type UniFileBrowserPath " + bad, "click ButtonOpen", "frames 10", "quit"));
		Assert.Contains("[Label] SaveReplayConfirmationDoYouWant", run);
		Assert.StartsWith("hgr", File.ReadAllText(file).Substring(0, 3));
		string end = run.Substring(run.IndexOf("> key Alpha5"));
		Assert.Contains("[Button] 5*", end);
		Match clock = Regex.Match(end, @"\[Label\] (\d\d:\d\d) / (\d\d:\d\d)");
		Assert.Equal(clock.Groups[2].Value, clock.Groups[1].Value);
		Assert.Contains(": </color>hello replay", end);
		Assert.Contains("[Label] 1\n[Label] -\n[Label] 0", end);
		string seek = end.Substring(end.IndexOf("> click GOAL"));
		Assert.DoesNotContain(clock.Value, seek.Substring(0, seek.IndexOf("> mouse")));
		Assert.Contains("[Label] 00:00 / " + clock.Groups[2].Value, seek.Substring(seek.IndexOf("> mouse")));
		Assert.Contains("[Label] It is not a replay or the file is broken.", end);
		Assert.DoesNotContain("[Exception]", run.Substring(0, run.IndexOf("> key Alpha5")));
	}
}
