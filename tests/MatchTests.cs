// The match in GamePlay, played as a user does through the start program.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

public class MatchTests
{
	// Hosting alone: warm-up HUD, the menu's start button and countdown, then running left with the
	// kick held scores in the blue goal for Red (banner, kick-off reset) and again reaches the goal
	// limit of 2: Red wins, with no exception on the way.
	[Fact]
	public void KickingTheBallIntoTheBlueGoalWinsAtTheScoreLimit()
	{
		string run = StartProgram.Run(StartProgram.NewDataFolder(), string.Join("\n", StartProgram.WinTwoNil) + "\nscreen\nquit", "GamePlay");
		Assert.Contains("WARMUP", run);
		Assert.Contains("ROZPOCZYNANIE ZA", run);
		Assert.Contains("JAZDA!", run);
		Assert.Contains("RED GOAL!", run);
		Assert.Contains("RED WON", run);
		Assert.DoesNotContain("[Exception]", run);
	}

	// P pauses and resumes (countdown); a 1-minute limit on a draw goes to overtime, and a goal in
	// overtime ends the match with the winner and the man of the match.
	[Fact]
	public void PauseAndTheTimeLimitWithOvertimeEndTheMatch()
	{
		string run = StartProgram.Run(StartProgram.NewDataFolder(), string.Join("\n",
			"click OK", "key Escape", "click arrowRight#2", "click Rozpocznij Mecz", "key Escape", "frames 250",
			"key P", "frames 60", "key P", "frames 250", "hold LeftArrow", "frames 100", "release LeftArrow", "frames 3650",
			"hold LeftArrow", "hold LeftControl", "frames 150", "release LeftArrow", "release LeftControl", "frames 300",
			"hold LeftArrow", "hold LeftControl", "frames 300", "screen", "quit"), "GamePlay");
		Assert.Contains("PAUZA", run);
		Assert.Contains("DOGRYWKA", run);
		Assert.Contains("RED WON", run);
		Assert.Contains("ZAWODNIK MECZU", run);
		Assert.DoesNotContain("[Exception]", run);
	}

	// Mods (a second ball, Bomb mode), admin reset and pause in play, then stopping the match and
	// picking a stadium and a ball: the match restarts in warm-up on them.
	[Fact]
	public void ModsAdminPauseAndPickersRestartInWarmUp()
	{
		string run = StartProgram.Run(StartProgram.NewDataFolder(), string.Join("\n",
			"click OK", "key Escape", "click Modyfikacje rozgrywki", "click +#2", "click Bomba", "click ✕  ZAMKNIJ",
			"click Rozpocznij Mecz", "frames 200", "click Reset", "click Pauza", "frames 5", "click Przerwij Mecz",
			"click ...", "click \"\"#10", "click Zastosuj", "click ...#2", "click \"\"#3", "click Zastosuj", "frames 5", "screen", "quit"), "GamePlay");
		Assert.Contains("Tykająca Bomba", run);
		Assert.Contains("PAUZA", run);
		string after = run.Substring(run.LastIndexOf("> click Zastosuj"));
		Assert.Contains("[Label] Stadion:\n[Label] Volleyball", after);
		Assert.Contains("[Label] Piłka:\n[Label] Ball 03", after);
		Assert.Contains("WARMUP", after);
		Assert.DoesNotContain("[Exception]", run);
	}

	// Hosting a room alone: "Zamień drużyny" moves the host from Red to Blue, auto-admin goes on;
	// the menu's windows: help (FAQ), the World Cup draw, the match-settings randomizer
	// (limits), anti-lag (a slider), the stadium and ball randomizer and the name banner style
	// (kept in PlayerPrefs).
	[Fact]
	public void SwapTeamsAndTheMenuWindows()
	{
		string data = StartProgram.NewDataFolder();
		List<string> s = StartProgram.Screens(StartProgram.Run(data, string.Join("\n",
			"click + MAINMENUROOMLISTBUTTONCREATEROOM", "click BUTTONCREATE ▶", "frames 60", "click OK", "key Escape",
			"click Zamień\\ndrużyny", "click Auto-Admin   OFF", "screen", "click Pomoc", "click FAQ", "screen", "click ✕ ZAMKNIJ",
			"click World Cup", "click Europa", "click LOSUJ z Europa", "click ✕",
			"click Losowanie Meczu", "click 🎲 Losuj Czas Trwania", "click 🎯 Losuj Max Goli", "click ✕", "click AntiLag", "type 5 3", "screen",
			"click ✕ ZAMKNIJ", "click Losuj", "click 🎯 Losuj boisko", "click ⚽ Losuj piłkę", "screen", "click ✕",
			"click Wzór banerów nicków", "click WYBIERZ#3", "screen", "quit")));
		Assert.Contains("[Label] CZERWONI\n[Label] 0 graczy", s[0]);
		Assert.Contains("[Label] NIEBIESCY\n[Label] 1 gracz", s[0]);
		Assert.Contains("Auto-Admin: </color><color=#00FF00>ON", s[0]);
		Assert.Contains("■ NAJCZĘŚCIEJ ZADAWANE PYTANIA", s[1]);
		Assert.Matches(@"Wylosowałeś \(Europa\): ""[^""]+""", s[2]);
		Assert.Matches(@"Limit goli:\n\[Label\] [0-9]+\n(.*\n){2}\[Label\] Limit czasu:\n\[Label\] [0-9]+\n", s[2]);
		Assert.Contains("Interpolation Reset Distance: 3.00", s[2]);
		Match drawn = Regex.Match(s[3], "Boisko: (.+)  Piłka: (.+)\n");
		Assert.Contains("[Label] Stadion:\n[Label] " + drawn.Groups[1].Value + "\n", s[3]);
		Assert.Contains("[Label] Piłka:\n[Label] " + drawn.Groups[2].Value + "\n", s[3]);
		Assert.Contains("[Label] 04  Belki świetlne\n  [Button] WYBRANY", s[4]);
		Assert.Contains("playerNameBannerStyle\t3", StartProgram.Prefs(data));
	}

	// Volleyball: the serve drops the ball onto the net; running at it kicks it (touch counted) into
	// the blue half, and its landing there scores for Red.
	[Fact]
	public void TheVolleyballLandingOnTheBlueSideScoresForRed()
	{
		string run = StartProgram.Run(StartProgram.NewDataFolder(), string.Join("\n",
			"click OK", "key Escape", "click ...", "click \"\"#10", "click Zastosuj", "click Rozpocznij Mecz", "key Escape",
			"frames 250", "hold LeftArrow", "frames 200", "screen", "quit"), "GamePlay");
		Assert.Contains("RED GOAL!", run);
		Assert.DoesNotContain("[Exception]", run);
	}

	// Options (low textures under the lobby's key), a shirt preset and the shop's shirt number are
	// kept for the next start; the saved shirt code is applied at start and the number item stays locked.
	[Fact]
	public void OptionsShirtPresetsAndShopChoicesAreKept()
	{
		string data = StartProgram.NewDataFolder();
		string first = StartProgram.Run(data, string.Join("\n",
			"click OK", "key Escape", "click Opcje", "type \"\" ab12x", "click Włączone#4", "click Włączone#4", "click Wyłączone", "type 1#2 0.5", "click ✓ ZAPISZ",
			"click Opcje", "screen", "click Zapisane koszulki", "type \"\" Home", "type AB12 CD34", "click ZAPISZ", "click WRÓĆ DO OPCJI",
			"click 🛒 SHOP — podgląd skórek i numerów", "click arrowRight#3", "quit"), "GamePlay");
		string run = StartProgram.Run(data, string.Join("\n",
			"key Escape", "click Opcje", "frames 2", "screen", "click Zapisane koszulki", "click WYBIERZ",
			"click Opcje", "click 🛒 SHOP — podgląd skórek i numerów", "frames 2", "screen", "quit"), "GamePlay");
		Assert.Contains("TEAM SHIRTS CODE: AB12", run);
		Assert.Contains("[TextField] AB12", run);
		Assert.Contains("[Label] SFX\n  [Button] Wyłączone\n  [Label] Ambient\n  [Button] Wyłączone", StartProgram.Screens(first)[0]);
		Assert.Contains("[Label] SFX\n  [Button] Wyłączone\n  [Label] Ambient\n  [Button] Wyłączone", run);
		Assert.Contains("[Slider] 0.5\n  [Label] 50%", run);
		Assert.Contains("[Label] Tryb niskich tekstur\n  [Button] Włączone", run);
		Assert.Contains("modLowQuality\t1", StartProgram.Prefs(data));
		Assert.Contains("TEAM SHIRTS CODE: CD34", run);
		Assert.Contains("[Label] 11\n", run);
		Assert.Contains("ButtonUnlock", run);
		Assert.DoesNotContain("[Exception]", run);
	}

	// The match chat: Enter opens it and a line goes to the chat; /help lists the commands, /t
	// sends team chat, /sens sets the mouse sensitivity, /unbanall is refused offline, /clear empties
	// the menu's chat.
	[Fact]
	public void ChatLinesAndSlashCommands()
	{
		string run = StartProgram.Run(StartProgram.NewDataFolder(), string.Join("\n",
			"click OK", "key Return", "type message hello all", "key Return", "key Return", "type message /help",
			"key Return", "key Return", "type message /t hello team", "key Return", "key Return", "type message /sens 2",
			"key Return", "key Return", "type message /unbanall", "key Return", "frames 5", "screen",
			"key Return", "type message /clear", "key Return", "key Escape", "screen", "quit"), "GamePlay");
		Assert.Contains("hello all", run);
		Assert.Contains("-- HELP --", run);
		Assert.Contains("[Label] hello team", run);
		Assert.Contains("New sensitivity: 2", run);
		Assert.Contains("It works only on the server!", run);
		string cleared = StartProgram.Screens(run)[1];
		Assert.Contains("[TextArea chatHistory]", cleared);
		Assert.DoesNotContain("hello all", cleared);
		Assert.DoesNotContain("[Exception]", run);
	}
}
