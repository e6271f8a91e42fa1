// A replay's team shirts after a seek, on the real components in this process.
using System.IO;
using UnityEngine;
using Xunit;
using static StartProgram;

[Collection("Engine")]
public class ReplaySeekTests
{
	// Hosting alone with a red shirt code, a recording is saved, opened from the lobby and played;
	// a click on the bar seeks back, and Red keeps the recorded code.
	[Fact]
	public void ASeekKeepsTheRecordedShirtCode()
	{
		StartProgram.LoadScene("GamePlay");
		string file = Path.Combine(Engine.DataFolder, "shirts.hgr");
		GameManager.instance.teamRedShirtCode = "AB12";
		Press("OK", "Escape", "Nagraj");
		Frames(120);
		Press("Nagrywanie włączone", "Zapisz");
		GuiScreen.Type("UniFileBrowserPath", file);
		Press("ButtonSave");
		Engine.LoadScene("MenuServerList");
		Press("► BUTTONOPENREPLAY");
		GuiScreen.Type("UniFileBrowserPath", file);
		Press("ButtonOpen");
		Frames(100);
		Assert.Equal("AB12", GameManager.instance.teamRedShirtCode);
		Press("Escape");
		uint before = ReplayManager.instance.currentFrame;
		Engine.MouseMove(400, 17);
		Engine.MouseClick(0);
		Frames(2);
		Assert.True(ReplayManager.instance.currentFrame < before);
		Assert.Equal("AB12", GameManager.instance.teamRedShirtCode);
		Press("Wyjdź", "Wyjdź");
		Assert.False(ReplayManager.instance.isPlaying);
	}
}
