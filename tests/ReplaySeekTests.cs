// A replay played back on the real components in this process: the recorded hero's positions and
// the team shirts after a seek.
using System.IO;
using UnityEngine;
using Xunit;
using static StartProgram;

[Collection("Engine")]
public class ReplaySeekTests
{
	// Hosting alone with a red shirt code, a recording in which the hero stands, then runs, is saved,
	// opened from the lobby and played: the hero stands where it stood while the viewer holds an
	// arrow key, then runs where it ran (the playback starts some 10 frames after the click); a
	// click on the bar seeks back, and Red keeps the recorded code. Paused with P and left, the
	// replay holds no later match: a room hosted next counts down to JAZDA!.
	[Fact]
	public void PlaybackMovesTheRecordedHeroAndASeekKeepsTheShirtCode()
	{
		StartProgram.LoadScene("GamePlay");
		string file = Path.Combine(Engine.DataFolder, "shirts.hgr");
		GameManager.instance.teamRedShirtCode = "AB12";
		Press("OK", "Escape", "Nagraj", "Escape");
		Frames(60);
		float standing = HeroZ();
		Engine.Hold(KeyCode.LeftArrow);
		Frames(60);
		float running = HeroZ();
		Frames(60);
		Engine.Release(KeyCode.LeftArrow);
		Frames(20);
		Press("Escape", "Nagrywanie włączone", "Zapisz");
		GuiScreen.Type("UniFileBrowserPath", file);
		Press("ButtonSave");
		Engine.LoadScene("MenuServerList");
		Press("► BUTTONOPENREPLAY");
		GuiScreen.Type("UniFileBrowserPath", file);
		Press("ButtonOpen");
		Engine.Hold(KeyCode.LeftArrow);
		Frames(40);
		Engine.Release(KeyCode.LeftArrow);
		Assert.Equal(standing, HeroZ(), 0.2f);
		Frames(90);
		Assert.Equal(running, HeroZ(), 0.2f);
		Assert.Equal("AB12", GameManager.instance.teamRedShirtCode);
		Press("Escape");
		uint before = ReplayManager.instance.currentFrame;
		Engine.MouseMove(400, 17);
		Engine.MouseClick(0);
		Frames(2);
		Assert.True(ReplayManager.instance.currentFrame < before);
		Assert.Equal("AB12", GameManager.instance.teamRedShirtCode);
		Engine.KeyDown(KeyCode.P);
		Frames(2);
		Assert.True(ReplayManager.instance.isPaused);
		Press("Wyjdź", "Wyjdź");
		Assert.False(ReplayManager.instance.isPlaying);
		StartProgram.LoadScene("GamePlay");
		Press("OK", "Escape", "Rozpocznij Mecz", "Escape");
		for (int i = 0; i < 400 && !GuiScreen.Text.Contains("JAZDA!"); i++) Frames(1);
		Assert.Contains("JAZDA!", GuiScreen.Text);
	}

	static float HeroZ()
	{
		return GameManager.instance.players[0].@object.transform.position.z;
	}
}
