// StatsManager's jobs: the live overlays and the stats window as a user meets them in GamePlay,
// and the loaders that Awake runs, on the real component.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static StartProgram;
using static StatsRulesTests;

[Collection("Engine")]
public class StatsJobTests
{
	// Hosting alone: a match won 2:0; R, F and C show the summary, rankings and own card while
	// held; the stats window's copy button puts the match report on the clipboard with a toast.
	[Fact]
	public void OverlaysShowTheMatchAndCopyGoesToTheClipboard()
	{
		string run = StartProgram.Run(StartProgram.NewDataFolder(), string.Join("\n", StartProgram.WinTwoNil) + "\n" + string.Join("\n",
			"hold R", "frames 3", "screen", "release R", "hold F", "frames 3", "screen", "release F",
			"hold C", "frames 3", "screen", "release C", "frames 3",
			"key Escape", "click Statystyki", "click StatsCopyStats", "screen", "quit"), "GamePlay");
		Assert.DoesNotContain("[Exception]", run);
		Assert.Contains("LabelGoalLimit: 2", run);
		Assert.Contains("StatsBestPlayers", run);
		Assert.Contains("StatsGoals: 2", run);
		Assert.Contains("Skopiowano statystyki meczu (Discord)", run);
	}

	// Hosting alone after a match: each tab of the room panel and the history window answers its
	// click; "Szyfr" writes the plain export.
	[Fact]
	public void PanelViewsAndHistoryWindowAnswerClicks()
	{
		string data = StartProgram.NewDataFolder();
		string run = StartProgram.Run(data, string.Join("\n", StartProgram.WinTwoNil) + "\n" + string.Join("\n",
			"key Escape", "click Statystyki", "click Pokój", "click 1v1 / Porównanie", "click Balans", "click KARIERA", "click Szyfr",
			"click RANKING I OSIĄGNIĘCIA", "click Osiągnięcia", "click Turnieje", "click Randomy", "click STAT: POKÓJ",
			"click HISTORIA", "click Statystyki dnia", "quit"), "GamePlay");
		Assert.DoesNotContain("[Exception]", run);
		Assert.DoesNotContain("no control", run);
		foreach (string view in new[] { "SESJA POKOJU", "Potrzeba minimum 2 graczy", "AUTO-BALANCE DRUŻYN", "KARIERA (All-Time)", "RANKING ELO 1v1",
			"OSIĄGNIĘCIA   Odblokowane: 0/106", "CZYSTE KONTA 1V   0/10", "Brak rozegranych turniejów.", "HISTORIA RANDOMÓW", "HISTORIA POKOJU", "Brak meczów tego dnia" })
			Assert.Contains(view, run);
		Assert.True(File.Exists(Path.Combine(Directory.GetDirectories(data)[0], "CareerStats_odszyfrowane.tsv")));
	}

	// Hosting a room from the lobby, the host's own "!" lines run as commands: !k, !ha, !top, !toph,
	// !typer (the typer table, as the typer window advertises); a line no command takes is chat.
	[Fact]
	public void HostChatCommandsAnswerInTheChat()
	{
		var lines = new List<string> { "click + MAINMENUROOMLISTBUTTONCREATEROOM", "click BUTTONCREATE ▶", "frames 60", "click OK" };
		foreach (string c in new[] { "!k", "!ha", "!top", "!toph", "!typer", "!zzz test" }) lines.AddRange(new[] { "key Return", "type message " + c, "key Return", "frames 10" });
		lines.Add("quit");
		string run = StartProgram.Run(StartProgram.NewDataFolder(), string.Join("\n", lines));
		Assert.DoesNotContain("[Exception]", run);
		foreach (string reply in new[] { "!k - ta lista komend", "=== HEADADMIN ===", "=== TOP 10 SESJI POKOJU ===", "=== TOP 10 SESJA + HISTORIA ===", "Tabela jest pusta. Jako Obserwator przed meczem wpisz: ", ": !zzz test" })
			Assert.Contains(reply, run);
	}

	// The history window: with no day picked it shows today; "<" shows the month before, whose
	// day with a match opens it.
	[Fact]
	public void TheHistoryCalendarOpensADayOfTheMonthBefore()
	{
		StartProgram.LoadScene("GamePlay");
		StatsManager sm = StatsManager.instance;
		DateTime today = DateTime.Now, before = today.AddMonths(-1);
		var record = new StatsManager.MatchRecord { id = "old", day = 15, month = before.Month, year = before.Year - 2012, hour = 14, minute = 5, redScore = 2, roomName = "Sala", mvpNick = "" };
		foreach (FieldInfo f in typeof(StatsManager.MatchRecord).GetFields())
			if (f.FieldType.IsArray) f.SetValue(record, Array.CreateInstance(f.FieldType.GetElementType(), 0));
		Field<List<StatsManager.MatchRecord>>(sm, "matchHistory").Add(record);
		Call(sm, "RebuildHistoryBuckets");
		Press("OK", "Escape", "Statystyki", "Pokój", "HISTORIA", "Historia: dziś   ▼", "<");
		Assert.Contains("Dzień " + today.ToString("dd.MM.yyyy") + "  | Mecze: 0", GuiScreen.Text);
		Press("15 x1");
		Assert.Contains("Dzień 15." + before.ToString("MM.yyyy") + "  | Mecze: 1", GuiScreen.Text);
	}

	// TourneyStats.dat has no reader but LoadLocalStatsFiles, which Awake now runs after the career
	// file: a saved tournament comes back in the next start.
	[Fact]
	public void SavedTournamentFileIsLoadedAtTheNextStart()
	{
		string root = Path.Combine(Path.GetTempPath(), "statsjob_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(root);
		Engine.DataFolder = root;
		try
		{
			StatsManager sm = NewStats();
			var entry = new StatsManager.TourneyHistoryEntry { id = "t1", day = 1, month = 1, year = 2025, teamSize = 1, totalRounds = 1, championName = "ala", runnerUpName = "ola", roomName = "room" };
			entry.matches = new List<StatsManager.TourneyHistoryMatch>();
			entry.placements = new List<StatsManager.TourneyPlacement>();
			Field<List<StatsManager.TourneyHistoryEntry>>(sm, "tourneyHistory").Add(entry);
			Call(sm, "SaveTourneyStatsFile");
			Assert.True(File.Exists(Path.Combine(StatsRulesTests.StatsFolder, "TourneyStats.dat")));
			sm = NewStats();
			Assert.Contains(Field<List<StatsManager.TourneyHistoryEntry>>(sm, "tourneyHistory"), e => e.id == "t1" && e.championName == "ala");
		}
		finally
		{
			StatsManager.instance = null;
			try { Directory.Delete(root, true); } catch { }
		}
	}

	// The match on the pitch ended with this score: the typer and the cup are told, as at a match's
	// end (no player stats, no best player).
	static void Result(StatsManager sm, int red, int blue)
	{
		object map = Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(typeof(string), typeof(StatsManager).GetNestedType("MatchPlayerAgg", BindingFlags.NonPublic)));
		Call(sm, "OnMatchFinishedTyperAndTourney", red, blue, "", "", map);
	}

	// The host opens a 1v1 cup, the players in these slots join it (a second apart) and the host
	// starts it.
	static void StartCup(StatsManager sm, params int[] slots)
	{
		Say(sm, 0, "!cup 1v");
		foreach (int slot in slots) { Say(sm, slot, "!join"); Frames(60); }
		Say(sm, 0, "!cup start");
	}

	// The host receives joined players' lines (slots 1-3) in the GamePlay scene built here.
	static StatsManager Room(out GameManager gm)
	{
		StartProgram.LoadScene("GamePlay");
		gm = GameManager.instance;
		string[] nicks = { "Host", "Ala", "Ola", "Ela" };
		for (int i = 0; i < nicks.Length; i++)
		{
			gm.players[i].exist = true;
			gm.players[i].nick = nicks[i];
			gm.players[i].team = Team.Spec;
		}
		return StatsManager.instance;
	}

	static void Say(StatsManager sm, int slot, string line)
	{
		Assert.True(sm.HandleChatCommand(slot, line, false), line);
	}

	// The menu's chat as plain text (colour tags removed).
	internal static string Chat()
	{
		return System.Text.RegularExpressions.Regex.Replace((string)typeof(MenuGame).GetField("chatTextArea", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(GameManager.instance.menuObject.GetComponent<MenuGame>()), "<[^>]*>", "");
	}

	// A kick vote carried by a second yes; a player's second command within 0.5 s is dropped;
	// with the commands switched off a "!" line is ordinary chat.
	[Fact]
	public void VotekickThrottleAndTheCommandsSwitch()
	{
		GameManager gm;
		StatsManager sm = Room(out gm);
		Say(sm, 1, "!votekick Ola");
		Say(sm, 3, "!tak");
		Assert.False(sm.HandleChatCommand(0, "!tak", false));
		Assert.Contains("Przegłosowano wyrzucenie: Ola!", Chat());
		Say(sm, 0, "!cup 1v");
		Say(sm, 1, "!join");
		Frames(60);
		Say(sm, 2, "!join");
		Say(sm, 2, "!leave");
		Assert.Equal(new[] { "ola" }, Signups(sm));
		SetField(sm, "chatCommandsEnabled", false);
		Assert.False(sm.HandleChatCommand(1, "!k", false));
	}

	// Typer and a two-team cup through chat: signups, bracket, the final staged on the pitch, a
	// spectator's bet; the result settles the bet (exact score 5, doubled in the final) and crowns the winner.
	[Fact]
	public void BetAndTwoTeamTournamentThroughChat()
	{
		GameManager gm;
		StatsManager sm = Room(out gm);
		StartCup(sm, 1, 2);
		Frames(300);
		Assert.Equal(new[] { Team.Red, Team.Blue }, new[] { gm.players[1].team, gm.players[2].team }.OrderBy(t => t));
		Say(sm, 3, "!bet 2-0");
		string red = gm.players[gm.players[1].team == Team.Red ? 1 : 2].nick;
		Result(sm, 2, 0);
		Assert.Equal(3, Field<int>(sm, "tourneyState"));
		Assert.Contains("MISTRZEM TURNIEJU ZOSTAJE: " + red, Chat());
		object row = Field<System.Collections.IList>(sm, "typerLeaderboard")[0];
		Assert.Equal(10, (int)row.GetType().GetField("points").GetValue(row));
	}

	// A four-team cup: a drawn semi-final counts nothing, the next result decides it; the losers play for third
	// place (drawn first, then decided the same way), then the winners meet in the final; the history keeps
	// the podium. Red wins each match.
	[Fact]
	public void FourTeamCupPlaysSemiFinalsFinalAndThirdPlace()
	{
		GameManager gm;
		StatsManager sm = Room(out gm);
		StartCup(sm, 0, 1, 2, 3);
		var winners = new List<string>();
		var losers = new List<string>();
		for (int played = 0; played < 4; played++)
		{
			Frames(300);
			winners.Add(gm.players.Take(4).Single(p => p.team == Team.Red).nick);
			losers.Add(gm.players.Take(4).Single(p => p.team == Team.Blue).nick);
			if (played == 0 || played == 2) Result(sm, 1, 1);
			Result(sm, 2, 0);
		}
		Assert.Contains("Remis (1:1)! Wymagana dogrywka", Chat());
		Assert.Contains("[TURNIEJ - 3. miejsce] Remis (1:1)!", Chat());
		Assert.Equal(new[] { losers[0], losers[1] }.OrderBy(n => n), new[] { winners[2], losers[2] }.OrderBy(n => n));
		Assert.Equal(new[] { winners[0], winners[1] }.OrderBy(n => n), new[] { winners[3], losers[3] }.OrderBy(n => n));
		Assert.Contains("3. miejsce: " + winners[2], Chat());
		Assert.Contains("MISTRZEM TURNIEJU ZOSTAJE: " + winners[3], Chat());
		var entry = Field<List<StatsManager.TourneyHistoryEntry>>(sm, "tourneyHistory").Last();
		Assert.Equal(new[] { winners[3], losers[3], winners[2] }, new[] { 4, 3, 2 }.Select(r => entry.placements.Single(p => p.result == r).nick));
	}

	// A two-team cup with the host in it, played to the cup's goal limit through the match itself:
	// the host's career counts the final once.
	[Fact]
	public void ACupFinalPlayedToItsLimitCountsOnceInTheCareer()
	{
		GameManager gm;
		StatsManager sm = Room(out gm);
		StartCup(sm, 0, 1);
		Frames(300);
		Press("OK", "Escape", "Rozpocznij Mecz", "Escape");
		Frames(300);
		for (int goal = 0; goal < gm.scoreLimit; goal++)
		{
			gm.StartCoroutine(gm.OnGoalScored(Team.Red));
			Frames(400);
		}
		Frames(600);
		Assert.Contains("MISTRZEM TURNIEJU ZOSTAJE: ", Chat());
		StatsManager.RoomPlayerStats host = Field<List<StatsManager.RoomPlayerStats>>(sm, "careerStatsList").Single(p => p.key == "host");
		Assert.Equal(new[] { 1, 1 }, new[] { host.tourneyMatches, host.tourneyFinals });
	}

	// "!ready" from every team player starts the match; "!ff" needs the whole team, then the other
	// side wins by a goal (no goal limit is set).
	[Fact]
	public void ReadyStartsTheMatchAndAWholeTeamsForfeitEndsIt()
	{
		GameManager gm;
		StatsManager sm = Room(out gm);
		Team[] teams = { Team.Red, Team.Blue, Team.Blue };
		for (int i = 1; i <= 3; i++) Call(sm, "MovePlayerToTeamServer", i, teams[i - 1]);
		Frames(10);
		Say(sm, 1, "!ready");
		Assert.Contains("Ala gotowy (1/3) — reszta wpisuje !ready", Chat());
		Say(sm, 2, "!ready");
		Say(sm, 3, "!ready");
		Assert.Contains("Wszyscy gotowi! Startujemy mecz!", Chat());
		Frames(400);
		Assert.Equal(GameStatus.Play, gm.gameStatus);
		Say(sm, 2, "!ff");
		Assert.Contains("BLUE chce poddać mecz (1/2)", Chat());
		Assert.Equal(0, gm.scoreRed);
		Say(sm, 3, "!ff");
		Assert.Contains("Drużyna BLUE poddała mecz! Zwycięstwo: RED (1:0).", Chat());
		Assert.True(gm.isAfterGame);
	}

	// "!pod" in warm-up passes the ball toward the host on the pitch; in play "!p" is refused outside
	// a cup or random teams; "!afkcheck" moves team players idle for 30 s to the spectators.
	[Fact]
	public void PassPauseVoteAndAfkCheck()
	{
		GameManager gm;
		StatsManager sm = Room(out gm);
		Team[] teams = { Team.Red, Team.Red, Team.Blue };
		for (int i = 0; i < 3; i++) Call(sm, "MovePlayerToTeamServer", i, teams[i]);
		Frames(10);
		Say(sm, 2, "!pod");
		Vector3 toHost = gm.players[0].@object.transform.position - gm.ballObject.transform.position;
		Assert.True(Vector3.Dot(gm.ballObject.GetComponent<Rigidbody>().velocity, toHost) > 0);
		Frames(100);
		for (int i = 0; i < 3; i++) Say(sm, i, "!ready");
		Frames(400);
		gm.isAtCenter = false; // as the first touch after the kick-off leaves it
		Say(sm, 0, "!p");
		Assert.Contains("Głosowanie o pauzę działa tylko w meczu turnieju albo randomów.", Chat());
		Say(sm, 1, "!afkcheck");
		Assert.Contains("Wszyscy grający są aktywni!", Chat());
		Frames(31 * 60);
		Say(sm, 2, "!afkcheck");
		Assert.Contains("Przeniesiono na Spec za bezczynność: ", Chat());
		Assert.Equal(Team.Spec, gm.players[2].team);
	}

	// The room panel's balance view with the spectators counted: "Wyślij na czat" proposes two teams
	// of two in the chat, "Zastosuj balans!" seats them.
	[Fact]
	public void BalanceProposesAndAppliesEvenTeams()
	{
		GameManager gm;
		StatsManager sm = Room(out gm);
		Press("OK", "Escape", "Statystyki", "Pokój", "Balans", "Ze spektatorami: NIE", "Wyślij na czat", "Zastosuj balans!");
		Assert.Contains("[PROPOZYCJA BALANSU] Siła: RED 12.0 vs BLUE 12.0 (różnica 0.00)", Chat());
		Assert.Equal(2, gm.players.Take(4).Count(p => p.team == Team.Red));
		Assert.Equal(2, gm.players.Take(4).Count(p => p.team == Team.Blue));
	}

	// Volleyball, hosting alone on Red: touches of one team count half a second apart; a fourth in
	// a row gives the point to the other team.
	[Fact]
	public void AFourthTouchInARowOnTheVolleyballCourtScoresForTheOtherTeam()
	{
		StartProgram.LoadScene("GamePlay");
		GameManager gm = GameManager.instance;
		Press("OK", "Escape", "...", "\"\"#10", "Zastosuj", "Rozpocznij Mecz", "Escape");
		Frames(250);
		for (int touch = 0; touch < 3; touch++)
		{
			StatsManager.instance.AddBallTouchPlayerIndex(0);
			StatsManager.instance.AddBallTouchPlayerIndex(0);
			Frames(40);
		}
		Assert.Equal(3, gm.volleyballTouchRedCounter);
		Assert.Equal(0, gm.scoreBlue);
		StatsManager.instance.AddBallTouchPlayerIndex(0);
		Frames(10);
		Assert.Equal(1, gm.scoreBlue);
	}

	// RANDOMY: the host's "!rnd 1v" draws two present players onto Red and Blue and locks the cup's
	// format buttons; "!rnd stop" ends it.
	[Fact]
	public void RandomTeamsRollSeatAndEnd()
	{
		GameManager gm;
		StatsManager sm = Room(out gm);
		Say(sm, 0, "!rnd 1v");
		Frames(300);
		Assert.Equal(2, gm.players.Take(4).Count(p => p.team != Team.Spec));
		Assert.Contains("[RANDOMY 1v1] RED: ", Chat());
		sm.OpenTyperWindow(1);
		Frames(2);
		UnityEngine.GuiScreen.Click("2v2");
		Frames(2);
		Assert.Equal("control with caption 2v2 is disabled", Assert.Single(UnityEngine.GuiScreen.Unmatched));
		Say(sm, 0, "!rnd stop");
		Assert.Contains("Tryb RANDOMY zakończony.", Chat());
		Assert.False(Field<bool>(sm, "randomModeActive"));
	}

	static string[] Signups(StatsManager sm)
	{
		var list = Field<System.Collections.IList>(sm, "tourneySignups");
		return list.Cast<object>().Select(o => (string)o.GetType().GetField("key").GetValue(o)).ToArray();
	}
}
