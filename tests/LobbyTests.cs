// The lobby's jobs as a user does them: the start program on the MenuServerList scene, driven by
// a script; each `screen` command's text is checked.
using System.Collections.Generic;
using Xunit;

public class LobbyTests
{
	static string Run(string data, params string[] lines)
	{
		return StartProgram.Run(data, string.Join("\n", lines) + "\n");
	}

	[Fact]
	public void RoomListFiltersSideWindowsReplayDialogAndQuit()
	{
		string output = Run(StartProgram.NewDataFolder(),
			"screen",
			"click SPORTNAMESOCCER", "click SPORTNAMEVOLLEYBALL", "click MAINMENUROOMLISTTABMODEALLMODES",
			"click ⟳ MAINMENUROOMLISTBUTTONREFRESH",
			"click 📋  CO NOWEGO ●", "screen", "click ZAMKNIJ",
			"click 📜  HISTORIA (pokoje / turnieje)", "screen", "click TURNIEJE", "screen", "click ZAMKNIJ",
			"click 🎯  TYPER", "screen", "click ZAMKNIJ",
			"click ⌨  KOMENDY", "screen", "click ZAMKNIJ",
			"click ► BUTTONOPENREPLAY", "screen", "click ButtonCancel",
			"click ✕ BUTTONEXIT", "screen");
		List<string> s = StartProgram.Screens(output);
		Assert.Contains("[Label] MAINMENUROOMLISTHEADERROOMNAME\n[Label] MAINMENUROOMLISTHEADERPLAYERS", s[0]);
		Assert.Contains("SERWERÓW", s[0]);
		Assert.Contains("[Label] • Przywrócenie formatu kopiowania statystyk do fabrycznych", s[1]);
		Assert.Contains("Brak zapisanych pokoi", s[2]);
		Assert.Contains("[Label] JAK DZIAŁA TURNIEJ", s[3]);
		Assert.Contains("[Label] • !bet clear — anulowanie swojego zakładu", s[4]);
		Assert.Contains("[Label] !votekick <nick|#id>\n[Label] głosowanie za wyrzuceniem gracza", s[5]);
		Assert.Contains("[Window] ButtonOpenReplay", s[6]);
		// Quitting ends the run: the last `screen` is never read.
		Assert.Equal(7, s.Count);
		Assert.DoesNotContain("\n> ", output.Substring(output.IndexOf("> click ✕ BUTTONEXIT")));
	}

	[Fact]
	public void ProfileOptionsAndRoomFormAreKeptAfterRestart()
	{
		string data = StartProgram.NewDataFolder();
		string first = Run(data,
			"type * Kowal^1ski", "type \"\" pl", "type 1 1.5", "click Polish",
			"click 📋  CO NOWEGO ●", "click ZAMKNIJ",
			// Options: low textures on, Anti-Lag off, Ambient off, volume, shirt code, saved; then names off, cancelled.
			"click ⚙  OPCJE", "click WYŁ.", "click WŁ.#4", "click WŁ.#5", "type 1 0.25", "type \"\" abcd", "click ✓ ZAPISZ",
			"click ⚙  OPCJE", "click WŁ.#3", "click ✕ ANULUJ",
			// The room form: name, password, size up in steps of 2 to the limit 12.
			"click + MAINMENUROOMLISTBUTTONCREATEROOM", "type * Moja sala", "type \"\" tajne",
			"click ►", "click ►", "click ►", "screen", "click BUTTONCANCEL");
		Assert.Contains("[TextField] Moja sala\n[Label] MAINMENUCREATEROOMPASSWORD\n[TextField] tajne", StartProgram.Screens(first)[0]);
		Assert.Contains("[Label] 12\n[Button] ►", StartProgram.Screens(first)[0]);

		List<string> s = StartProgram.Screens(Run(data,
			"click ⚙  OPCJE", "screen", "click ✕ ANULUJ", "click + MAINMENUROOMLISTBUTTONCREATEROOM", "screen"));
		Assert.Contains("[TextField] Kowal^1ski\n[Label] podgląd: Kowalski", s[0]);
		Assert.Contains("[TextField] PL", s[0]);
		Assert.Contains("[Label] JASNOŚĆ: 150%\n[Slider] 1.5", s[0]);
		Assert.Contains("[SelectionGrid] English | [Polish] |", s[0]);
		Assert.Contains("[Button] 📋  CO NOWEGO\n", s[0]);
		Assert.Contains("[Label] Kod koszulek:\n[TextField] ABCD", s[0]);
		Assert.Contains("[Label] Tryb niskich tekstur\n[Button] WŁ.", s[0]);
		Assert.Contains("[Label] Anti-Lag\n[Button] WYŁ.", s[0]);
		Assert.Contains("[Label] Pokaż nicki graczy\n[Button] WŁ.", s[0]);
		Assert.Contains("[Label] Ambient\n[Button] WYŁ.", s[0]);
		Assert.Contains("[Slider] 0.25\n[Label] 25%", s[0]);
		// The room's name and size are kept, its password is not.
		Assert.Contains("[TextField] Moja sala\n[Label] MAINMENUCREATEROOMPASSWORD\n[TextField]\n", s[1]);
		Assert.Contains("[Label] 12", s[1]);
	}

	// Names, sound and ambient switched off, low textures on and the volume set in the lobby's
	// options hold in the match's options too; saving those keeps the lobby's language and window scale.
	[Fact]
	public void LobbyOptionsReachTheMatch()
	{
		string data = StartProgram.NewDataFolder();
		List<string> s = StartProgram.Screens(Run(data, "click Polish", "click ⚙  OPCJE", "click WŁ.#2",
			"click WŁ.#3", "click WŁ.#3", "click WYŁ.", "type 1#2 0.25", "click 60%", "click ✓ ZAPISZ",
			"click + MAINMENUROOMLISTBUTTONCREATEROOM", "click BUTTONCREATE ▶", "frames 60", "click OK",
			"key Escape", "click Opcje", "screen", "click ✓ ZAPISZ", "click Wyjdź", "click Wyjdź", "frames 30", "screen"));
		Assert.Contains("[Label] Tryb niskich tekstur\n  [Button] Włączone", s[0]);
		Assert.Contains("[Label] Pokaż nicki graczy\n  [Button] Wyłączone", s[0]);
		Assert.Contains("[Label] SFX\n  [Button] Wyłączone\n  [Label] Ambient\n  [Button] Wyłączone", s[0]);
		Assert.Contains("[Slider] 0.25\n  [Label] 25%", s[0]);
		Assert.Contains("[SelectionGrid] English | [Polish] |", s[1]);
		Assert.Contains("windowScale\t60", StartProgram.Prefs(data));
	}

	[Fact]
	public void NickPresetsAndFontSetTheNick()
	{
		// The empty flag field comes first, so the window's empty field is the second.
		List<string> s = StartProgram.Screens(Run(StartProgram.NewDataFolder(),
			"type * Kowalski", "click + zapisz obecny nick",
			"click ★ MOJE NICKI  ▼", "type \"\"#2 Nowak", "click DODAJ", "click Nowak", "screen",
			"click ✦ CZCIONKA", "type \"\"#2 abc1", "screen", "click ✓ UŻYJ TERAZ",
			"click ★ MOJE NICKI  ▼", "screen"));
		Assert.Contains("[TextField] Nowak\n[Label] podgląd: Nowak", s[0]);
		Assert.DoesNotContain("MOJE NICKI\n", s[0]);
		Assert.Contains("[Label] ᴀʙᴄ¹\n[Label] zapisane jako: ᴀʙᴄ¹", s[1]);
		Assert.Contains("[TextField] ᴀʙᴄ¹", s[2]);
		Assert.Contains("[Button] ✓ ᴀʙᴄ¹\n[Button] ✕\n[Button] Nowak\n[Button] ✕\n[Button] Kowalski", s[2]);
	}
}
