// Hosting and joining as users do: two start-program processes, each with its own data folder,
// sharing a master server list (their own TMPDIR); frames keep to real time while networked.
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

// Both host rooms on the game's port: one class at a time.
[Collection("Hosting")]
public class NetworkTests
{
	// Runs the host's script, then, once its room is registered, the joiner's; returns both outputs.
	static (string host, string joiner) HostAndJoin(string[] host, string[] joiner, string hostData = null)
	{
		string tmp = StartProgram.NewDataFolder();
		Task<string> hosting = StartProgram.Start(hostData ?? StartProgram.NewDataFolder(), string.Join("\n", host) + "\n", null, tmp);
		string list = Path.Combine(tmp, "legacy-masterserver");
		for (int i = 0; i < 300 && !(Directory.Exists(list) && Directory.GetFiles(list, "*.host").Length > 0); i++) Thread.Sleep(100);
		string joined = StartProgram.Start(StartProgram.NewDataFolder(), string.Join("\n", joiner) + "\n", null, tmp).Result;
		return (hosting.Result, joined);
	}

	static readonly string[] createRoom =
	{
		"type * Gospodarz", "click + MAINMENUROOMLISTBUTTONCREATEROOM", "type * Sala testowa", "type \"\" tajne",
		"click ►", "click BUTTONCREATE ▶", "frames 60", "click OK",
	};

	static readonly string[] joinRoom = { "frames 120", "click \"\"", "click \"\"", "type passwordField tajne", "click BUTTONOK ▶" };

	// Host a room; join it (wrong password, then right); chat both ways; the host gives the joiner
	// admin rights, whose Random reaches the server; the joiner leaves, rejoins, is kicked, rejoins
	// and is banned. The players' lists, chats and messages on both sides.
	[Fact]
	public void HostJoinChatLeaveKickAndBan()
	{
		var host = new List<string>(createRoom)
		{
			"frames 300", "key Escape", "screen", "click ⚙", "click Nadaj uprawnienia Admina", "key Escape", "key Return", "type message witaj gosciu", "key Return",
			"frames 300", "key Escape", "click ⚙", "click Wyrzuć (Kick)",
			"frames 300", "click ⚙", "click Zbanuj (Ban)", "frames 60", "screen",
		};
		var joiner = new List<string> { "type * Gosc", "frames 120", "screen", "click \"\"", "click \"\"", "type passwordField zle", "click BUTTONOK ▶", "frames 60", "screen", "click OK" };
		joiner.AddRange(joinRoom[3..]);
		joiner.AddRange(new[] { "frames 60", "click OK", "key Return", "type message czesc hoscie", "key Return", "frames 300", "key Escape", "screen", "click Random", "frames 30", "click Wyjdź", "click Wyjdź", "frames 60", "screen" });
		joiner.AddRange(joinRoom);
		joiner.AddRange(new[] { "frames 600", "screen", "click ✕  OK  -  WRÓĆ DO MENU" });
		joiner.AddRange(joinRoom);
		joiner.AddRange(new[] { "frames 600", "screen" });
		(string hostOutput, string joinerOutput) = HostAndJoin(host.ToArray(), joiner.ToArray());
		List<string> h = StartProgram.Screens(hostOutput), j = StartProgram.Screens(joinerOutput);
		// The room on the list: name, players of the size, lock; the wrong password's error.
		Assert.Contains("[Label] Sala testowa\n[Label] 1/10\n[Label] 🔒", j[0]);
		Assert.Contains("MainMenuJoinRoomInvalidPassword", j[1]);
		// In the match: the host on Red (slot 0), the joiner a spectator, in both lists; settings,
		// time and both chat lines on both sides.
		foreach (string s in new[] { h[0], j[2] })
			Assert.Contains("[Label] CZERWONI\n[Label] 1 gracz\n[Label] Gospodarz", s);
		Assert.Contains("[Label] OBSERWATORZY\n[Label] 1 gracz\n[Label] Gosc", h[0]);
		Assert.Contains("[Label] OBSERWATORZY\n[Label] 1 gracz\n[Label] Gosc", j[2]);
		Assert.Contains("Gosc<color=#FFFFFF>: </color>czesc hoscie", h[0]);
		Assert.Contains("Gosc<color=#FFFFFF>: </color>czesc hoscie\n", j[2]);
		Assert.Contains("Gospodarz<color=#FFFFFF>: </color>witaj gosciu", j[2]);
		Assert.Contains("[Label] Stadion:\n[Label] Classic", j[2]);
		Assert.Contains("[Label] Czas gry: 00:0", j[2]);
		// The host made the joiner an admin; the joiner's Random put it on a team through the server.
		Assert.Contains("Gosc<color=#FFFF00> is now an admin</color>", j[2]);
		Assert.Contains("Gosc<color=#FFFFFF> LabelWasMovedTo </color>", h[1]);
		// Leaving is back in the lobby; kick and ban messages; the host's chat and freed slot.
		Assert.Contains("[Label] MAINMENUROOMLISTHEADERROOMNAME", j[3]);
		Assert.Contains("You were kicked.", j[4]);
		Assert.Contains("You have been banned.", j[5]);
		Assert.Contains("Gosc<color=#FFFFFF> LabelHasDisconnected</color>", h[1]);
		Assert.Contains("Gosc<color=#FFFFFF> LabelWasKicked</color>", h[1]);
		Assert.Contains("[Label] OBSERWATORZY\n[Label] 0 graczy", h[1]);
	}

	// The host opens cup signups (the joiner's F7 window shows them), drags the joiner's row (first
	// spectator) onto the Blue list and starts the match; the joiner runs right: its distance on the
	// host's R overlay. The host leaves: back in
	// the lobby, its room is gone, and the joiner sees the room closed.
	[Fact]
	public void TeamChangeInputAndHostLeaving()
	{
		string[] host = { "click + MAINMENUROOMLISTBUTTONCREATEROOM", "click BUTTONCREATE ▶", "frames 60", "click OK",
			"key Return", "type message !cup 1v", "key Return", "frames 300", "key Escape", "drag 631 610 1048 420", "screen", "click Rozpocznij Mecz", "key Escape",
			"frames 600", "hold R", "frames 2", "screen", "release R", "frames 300", "key Escape", "click Wyjdź", "click Wyjdź", "frames 60", "screen" };
		string[] joiner = { "frames 120", "click \"\"", "click \"\"", "frames 60", "click OK", "key F7", "screen", "key F7", "hold RightArrow", "frames 700",
			"release RightArrow", "frames 600", "screen" };
		(string hostOutput, string joinerOutput) = HostAndJoin(host, joiner);
		List<string> h = StartProgram.Screens(hostOutput), j = StartProgram.Screens(joinerOutput);
		Assert.Contains("[Label] OBSERWATORZY\n[Label] 0 graczy\n[Label] - brak graczy -\n[Label] NIEBIESCY\n[Label] 1 gracz", h[0]);
		// Red's distance (the host stands) then Blue's.
		string ran = @"StatsDistance\n(.*\n)*\[Label\] 0\.00 km\n\[Label\] (0\.0[1-9]|0\.[1-9][0-9]|[1-9]\.[0-9]{2}) km\n";
		Assert.Matches(ran, h[1]);
		Assert.Contains("[Label] MAINMENUROOMLISTHEADERROOMNAME", h[2]);
		Assert.Contains("[Button] Turniej 1v1 [Zapisy]", j[0]);
		Assert.Contains("The room has been closed.", j[1]);
	}

	// The host moves the joiner to Blue and wins 2:0 by kicking the ball into the blue goal. The
	// joiner sees the ball's speed from the server's state, the goal announced in the chat and,
	// holding R, the host's match stats (score, end, best player) from the sync RPCs; "Przegrani
	// schodzą" sends the joiner to the spectators; the host's session exports to TXT and CSV,
	// compares the two players and shows the host's card (its rival); its career and history hold
	// the match, and later starts with the same data folder show them again (the match's table, the
	// day's table sorted by goals, the 1v1 ranking), until the career is reset. The host's
	// program ends without leaving: the joiner sees the connection lost.
	[Fact]
	public void AMatchPlayedToTheEndIsSavedAndShownAgain()
	{
		string data = StartProgram.NewDataFolder();
		string[] career = { "key Escape", "click Statystyki", "click Pokój", "click KARIERA", "screen" };
		var host = new List<string>(createRoom) { "frames 600", "key Escape", "drag 631 610 1048 420" };
		host.AddRange(StartProgram.WinTwoNil[2..^3]);
		host.AddRange(new[] { "key Escape", "click Przegrani\\nschodzą", "key Escape", "release LeftArrow", "release LeftControl", "frames 30" });
		host.AddRange(career[..3]);
		host.AddRange(new[] { "click TXT", "click CSV", "click 1v1 / Porównanie", "screen", "click Tabela sesji", "click ● Gospodarz", "screen", "click KARIERA", "screen", "click HISTORIA", "screen" });
		var joiner = new List<string>(joinRoom) { "frames 60", "click OK" };
		for (int i = 0; i < 80; i++) joiner.Add(i == 50 ? "hold R" : "frames 20");
		joiner.AddRange(new[] { "release R", "frames 900", "screen" });
		(string hostOutput, string joinerOutput) = HostAndJoin(host.ToArray(), joiner.ToArray(), data);
		List<string> h = StartProgram.Screens(hostOutput);
		string played = h[2];
		string listed = Regex.Match(h[3], @"\[Button\] ([0-9]{2}:[0-9]{2})   2 : 0  ★ 2G").Groups[1].Value + "   2 : 0";
		List<string> history = StartProgram.Screens(StartProgram.Run(data, string.Join("\n", career[..3]) + "\nclick HISTORIA\nclick " + listed
			+ "\nscreen\nclick Statystyki dnia\nclick Gole\nclick Gole▼\nscreen\nclick ✕ Zamknij\nclick RANKING I OSIĄGNIĘCIA\nscreen\n", "GamePlay"));
		Assert.Contains("JAK WYGLĄDAŁ POKÓJ  Sala testowa  |  wygrali Czerwoni  | MVP: Gospodarz", history[0]);
		// The day's table sorted by goals, ascending: the joiner (no goal) above the host.
		Assert.Matches(@"\[Button\] Gole▲\n(.*\n)*\[Button\] Player[0-9]+\n(.*\n)*\[Button\] Gospodarz\n", history[1]);
		// The month's 1v1 ranking: the winner's Elo up, the loser's down.
		Assert.Contains("RANKING ELO 1v1 (offline)", history[2]);
		Assert.Matches(@"Graczy: 2   Mecze: 1\n(.*\n)*\[Label\] 🥇 Gospodarz\n\[Label\] 4\n\[Label\] 1020\n(.*\n)*\[Label\] 980\n", history[2]);
		List<string> again = StartProgram.Screens(StartProgram.Run(data, string.Join("\n", career) + "\nclick Wyczyść Karierę\nclick Potwierdź reset!\nscreen\n", "GamePlay"));
		foreach (string s in new[] { played, again[0] })
			Assert.Matches(@"KARIERA \(All-Time\)   Mecze: 1(.*\n)*.*Gospodarz\n\[Label\] 1\n\[Label\] 1-0-0\n", s);
		Assert.Contains("KARIERA (All-Time)   Mecze: 0", again[1]);
		Assert.Matches("Wynik kategorii:  Gospodarz  [0-9]+ : 0  Player[0-9]+\n", h[0]);
		Assert.Matches("Ulubiony rywal: Player[0-9]+ — 1W w 1M\n", h[1]);
		Assert.Contains("Przeniesiono 1 graczy z przegranej drużyny niebieskiej do obserwatorów.", hostOutput);
		string stats = Directory.GetDirectories(data)[0];
		Assert.Contains("Gospodarz", File.ReadAllText(Directory.GetFiles(stats, "Raport_Sesji_*.txt")[0]));
		Assert.Matches("\n2;Player[0-9]+;;1;0;0;1;", File.ReadAllText(Directory.GetFiles(stats, "Raport_Sesji_*.csv")[0]));
		Assert.Matches(@"\[Label\] [1-9][0-9]* km/h\n", joinerOutput);
		Assert.Contains("[Label] CZERWONY GOL! (Gospodarz) - ", joinerOutput);
		Assert.Contains("[Label] 2\n[Label] :\n[Label] 0\n[Label] StatsGameEnded", joinerOutput);
		Assert.Matches(@"StatsGameEnded(.*\n)*\[Label\] 1\. Gospodarz\n", joinerOutput);
		Assert.Contains("Connection has been lost.", StartProgram.Screens(joinerOutput)[0]);
	}
}
