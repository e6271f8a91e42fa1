// The start program: does the engine's part. It registers a builder for each scene, loads the
// first scene, runs frames and obeys an input script (a file, or stdin), one command a line:
//   frames N | click CAPTION | type NAME-OR-VALUE TEXT | key KEYCODE | hold KEYCODE | release KEYCODE
//   mouse X Y | drag X1 Y1 X2 Y2 | call OBJECT METHOD [ARG] | screen | quit
// Options: --data DIR  --scene NAME  --script FILE
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	static string lastScreen = "";

	public static int Main(string[] args)
	{
		string data = null, scene = "MenuServerList", script = null;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
				case "--data": data = args[i + 1]; break;
				case "--scene": scene = args[i + 1]; break;
				case "--script": script = args[i + 1]; break;
				default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
			}
		}
		if (data == null) data = Path.Combine(Directory.GetCurrentDirectory(), "data");
		Directory.CreateDirectory(data);
		Engine.DataFolder = Path.GetFullPath(data);
		Scenes.Register();
		Engine.LoadScene(scene);
		Step();
		ShowScreen();
		TextReader input = script != null ? new StreamReader(script) : Console.In;
		string line;
		while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			if (!Obey(line)) break;
			ShowScreen();
		}
		if (!Engine.QuitRequested) Application.Quit();
		return 0;
	}

	// Carries out one script line; false ends the run.
	static bool Obey(string line)
	{
		string[] words = line.Split(' ', 2);
		string rest = words.Length > 1 ? words[1] : "";
		switch (words[0])
		{
			case "frames":
				int n = int.Parse(rest);
				for (int i = 0; i < n && !Engine.QuitRequested; i++) Step();
				return true;
			case "click":
				GuiScreen.Click(rest.Replace("\\n", "\n"));
				break;
			case "type":
				string[] t = rest.Split(' ', 2);
				GuiScreen.Type(t[0], t.Length > 1 ? t[1] : "");
				break;
			case "key":
				Engine.KeyDown(Key(rest));
				break;
			case "hold":
				Engine.Hold(Key(rest));
				break;
			case "release":
				Engine.Release(Key(rest));
				break;
			case "mouse":
				string[] m = rest.Split(' ');
				Engine.MouseMove(float.Parse(m[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(m[1], System.Globalization.CultureInfo.InvariantCulture));
				Engine.MouseClick(0);
				break;
			case "drag":
				// Pressed at the first point one frame, moved to the second the next, released there.
				float[] d = Array.ConvertAll(rest.Split(' '), w => float.Parse(w, System.Globalization.CultureInfo.InvariantCulture));
				Engine.MouseMove(d[0], d[1]);
				Engine.MouseHold(0);
				Step();
				Engine.MouseMove(d[2], d[3]);
				Step();
				Engine.MouseRelease(0);
				break;
			case "call":
				string[] c = rest.Split(' ', 3);
				GameObject target = GameObject.Find(c[0]);
				if (target == null) Console.WriteLine("no object " + c[0]);
				else if (c.Length > 2) target.SendMessage(c[1], c[2]);
				else target.SendMessage(c[1]);
				break;
			case "screen":
				Console.WriteLine(GuiScreen.Text);
				lastScreen = GuiScreen.Text;
				return true;
			case "quit":
				return false;
			default:
				Console.WriteLine("unknown command " + words[0]);
				return true;
		}
		Step();
		Step();
		foreach (string miss in GuiScreen.Unmatched) Console.WriteLine(miss);
		return true;
	}

	// One frame; web downloads end in real time, so a frame first waits for them (at most 15 s),
	// which makes a run's result the same each time. While this process is a server or a client,
	// frames keep to real time (60 a second), so the peers' clocks go at the same pace.
	static void Step()
	{
		for (int waited = 0; Engine.DownloadsRunning > 0 && waited < 1500; waited++) System.Threading.Thread.Sleep(10);
		if (Network.peerType != NetworkPeerType.Disconnected)
		{
			int ahead = (int)(lastFrame.ElapsedMilliseconds - 1000 / 60);
			if (ahead < 0) System.Threading.Thread.Sleep(-ahead);
		}
		lastFrame.Restart();
		Engine.Frame();
	}

	static readonly System.Diagnostics.Stopwatch lastFrame = System.Diagnostics.Stopwatch.StartNew();

	static KeyCode Key(string name)
	{
		return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
	}

	// Prints the screen text when it changed since it was last printed.
	static void ShowScreen()
	{
		if (GuiScreen.Text == lastScreen) return;
		lastScreen = GuiScreen.Text;
		Console.WriteLine("---- screen ----");
		Console.WriteLine(lastScreen);
		Console.WriteLine("----------------");
	}
}
