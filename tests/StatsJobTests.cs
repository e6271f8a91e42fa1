// StatsManager's jobs: the live overlays and the stats window as a user meets them in GamePlay,
// and the loaders that Awake runs, on the real component.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class StatsJobTests
{
	// Hosting alone: a match won 2:0; R, F and C show the summary, rankings and own card while
	// held; the stats window's copy button puts the match report on the clipboard with a toast.
	[Fact]
	public void OverlaysShowTheMatchAndCopyGoesToTheClipboard()
	{
		string run = StartProgram.Run(StartProgram.NewDataFolder(), string.Join("\n",
			"click OK", "key Escape", "click arrowRight", "click arrowRight", "click Rozpocznij Mecz", "key Escape",
			"frames 240", "hold LeftArrow", "hold LeftControl", "frames 180", "release LeftArrow", "release LeftControl",
			"frames 300", "hold LeftArrow", "hold LeftControl", "frames 240", "release LeftArrow", "release LeftControl", "frames 60",
			"hold R", "frames 3", "screen", "release R", "hold F", "frames 3", "screen", "release F",
			"hold C", "frames 3", "screen", "release C", "frames 3",
			"key Escape", "click Statystyki", "click StatsCopyStats", "screen", "quit"), "GamePlay");
		Assert.DoesNotContain("[Exception]", run);
		Assert.Contains("LabelGoalLimit: 2", run);
		Assert.Contains("StatsBestPlayers", run);
		Assert.Contains("StatsGoals: 2", run);
		Assert.Contains("Skopiowano statystyki meczu (Discord)", run);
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

	static StatsManager NewStats()
	{
		StatsManager.instance = null;
		StatsManager sm = new GameObject("stats").AddComponent<StatsManager>();
		if (StatsManager.instance != sm) sm.Awake();
		return sm;
	}

	static void Call(StatsManager sm, string name, params object[] args)
	{
		typeof(StatsManager).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(sm, args);
	}

	static T Field<T>(StatsManager sm, string name)
	{
		return (T)typeof(StatsManager).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(sm);
	}
}
