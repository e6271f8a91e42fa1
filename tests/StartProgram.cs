// Runs the start program as a user does: its own process, a data folder and an input script.
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Xunit;

public static class StartProgram
{
	// Hosting alone in GamePlay: the goal limit set to 2, the match started, then running left with
	// the kick held until Red has scored twice (the countdown's GO shows after the first 190 frames).
	public static readonly string[] WinTwoNil =
	{
		"click OK", "key Escape", "click arrowRight", "click arrowRight", "click Rozpocznij Mecz", "key Escape",
		"frames 190", "frames 50", "hold LeftArrow", "hold LeftControl", "frames 180", "release LeftArrow", "release LeftControl",
		"frames 300", "hold LeftArrow", "hold LeftControl", "frames 240", "release LeftArrow", "release LeftControl", "frames 60",
	};

	// The texts printed by the script's `screen` commands, in order; the run must be free of
	// exceptions and errors, and every command must have found its control.
	public static List<string> Screens(string output)
	{
		Assert.DoesNotContain("[Exception]", output);
		Assert.DoesNotContain("[Error]", output);
		Assert.DoesNotContain("no control", output);
		Assert.DoesNotContain("no text field", output);
		string[] parts = output.Replace("\r", "").Split("> screen\n");
		var screens = new List<string>();
		for (int i = 1; i < parts.Length; i++) screens.Add(parts[i].Split("\n> ")[0]);
		return screens;
	}

	// In this process: a fresh data folder, then the scene loaded by the start program's builders
	// and its first three frames.
	public static void LoadScene(string name)
	{
		UnityEngine.Engine.DataFolder = NewDataFolder();
		if (!registered) Scenes.Register();
		registered = true;
		UnityEngine.Engine.LoadScene(name);
		Frames(3);
	}
	static bool registered;

	// In this process: runs n frames.
	public static void Frames(int n)
	{
		for (int i = 0; i < n; i++) UnityEngine.Engine.Frame();
	}

	// In this process: clicks each caption (or presses Escape), two frames apiece, as the start
	// program's script does; each must find its control.
	public static void Press(params string[] captions)
	{
		foreach (string caption in captions)
		{
			if (caption == "Escape") UnityEngine.Engine.KeyDown(UnityEngine.KeyCode.Escape);
			else UnityEngine.GuiScreen.Click(caption);
			Frames(2);
			Assert.Empty(UnityEngine.GuiScreen.Unmatched);
		}
	}

	// A fresh data folder for one test.
	public static string NewDataFolder()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	// The prefs a run left in its data folder, as the PlayerPrefs stand-in writes them.
	public static string Prefs(string data)
	{
		return File.ReadAllText(Path.Combine(data, "PlayerPrefs.txt"));
	}

	// Runs the program on the script; returns all it printed.
	public static string Run(string data, string script, string scene = null)
	{
		return Start(data, script, scene).Result;
	}

	// Starts the program on the script without waiting; the task gives all it printed. A tmp folder
	// (TMPDIR) keeps the master server's host list to the processes started with it.
	public static Task<string> Start(string data, string script, string scene = null, string tmp = null)
	{
		string file = Path.Combine(data, "script-" + Guid.NewGuid().ToString("N") + ".txt");
		File.WriteAllText(file, script);
		string dll = typeof(Program).Assembly.Location;
		var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
		foreach (string a in new[] { dll, "--data", data, "--script", file }) info.ArgumentList.Add(a);
		if (scene != null) { info.ArgumentList.Add("--scene"); info.ArgumentList.Add(scene); }
		if (tmp != null) info.Environment["TMPDIR"] = tmp;
		Process p = Process.Start(info);
		var err = p.StandardError.ReadToEndAsync();
		var output = p.StandardOutput.ReadToEndAsync();
		return Task.Run(() =>
		{
			using (p)
			{
				if (!p.WaitForExit(120000)) p.Kill(true);
				return output.Result + err.Result;
			}
		});
	}
}
