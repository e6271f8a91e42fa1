// Rules of the StatsManager members written for the build: table sorting, form strings, play
// style and the CareerStats.dat round trip with its tamper flag, run on the real component.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// Runs xUnit checks against a live StatsManager component, reaching its non-public members by
/// reflection through Call, Field and SetField. The constructor points the engine's data folder at
/// a new temporary directory, and Dispose clears the static instance and deletes that directory.
/// Because xUnit builds a new class instance per test, every test saves and loads the career file
/// in its own folder. The load tests call no load method, so reading the file has to happen inside
/// NewStats. The shared "Engine" collection keeps these tests from running in parallel with others
/// that touch the same static instance and data folder.
/// </summary>
[Collection("Engine")]
public class StatsRulesTests : IDisposable
{
    readonly string root;

    /// <summary>
    /// The GUID in "N" format adds 32 hex digits with no dashes, giving each test instance a fresh,
    /// empty folder.
    /// </summary>
    public StatsRulesTests()
    {
        // The stats folder is in the data folder.
        root = Path.Combine(Path.GetTempPath(), "statsrules_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(root);
        UnityEngine.Engine.DataFolder = root;
    }

    public void Dispose()
    {
        // Clearing the singleton here means the next test cannot pick up this test's component.
        StatsManager.instance = null;
        // A failed delete is swallowed so that cleanup can never fail a test.
        try { Directory.Delete(root, true); } catch { }
    }

    /// <summary>
    /// Asks the component itself for its private stats path, so the tests read the same file it
    /// writes.
    /// </summary>
    public static string StatsFolder { get { return (string)typeof(StatsManager).GetMethod("GetStatsDirectory", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null); } }

    string CareerFile { get { return Path.Combine(StatsFolder, "CareerStats.dat"); } }

    internal static StatsManager NewStats()
    {
        StatsManager.instance = null;
        StatsManager sm = new GameObject("stats").AddComponent<StatsManager>();
        // Awake is called by hand only when adding the component did not already set instance to
        // sm, so it never runs twice.
        if (StatsManager.instance != sm) sm.Awake();
        return sm;
    }

    internal static object Call(StatsManager sm, string name, params object[] args)
    {
        MethodInfo m = typeof(StatsManager).GetMethod(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
        // Static methods get a null target; any out or ref values are written back into args by
        // Invoke.
        return m.Invoke(m.IsStatic ? null : sm, args);
    }

    internal static T Field<T>(StatsManager sm, string name)
    {
        return (T)typeof(StatsManager).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(sm);
    }

    internal static void SetField(StatsManager sm, string name, object value)
    {
        typeof(StatsManager).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(sm, value);
    }

    /// <summary>
    /// Losses and rating are derived, so Player("a", 3, 1, 5, 0) gives 2 losses and a totalRating
    /// of 18.
    /// </summary>
    static StatsManager.RoomPlayerStats Player(string key, int matches, int wins, int goals, int mvps)
    {
        StatsManager.RoomPlayerStats p = new StatsManager.RoomPlayerStats();
        p.key = key; p.nick = key; p.matches = matches; p.wins = wins; p.losses = matches - wins;
        p.goals = goals; p.mvps = mvps; p.totalRating = 6f * matches;
        return p;
    }

    /// <summary>
    /// Joining the keys lets one string assert check a whole order.
    /// </summary>
    static string Keys(List<StatsManager.RoomPlayerStats> list)
    {
        StringBuilder sb = new StringBuilder();
        foreach (StatsManager.RoomPlayerStats p in list) sb.Append(p.key);
        return sb.ToString();
    }

    [Fact]
    public void TableSortsByHeaderColumnBothWaysAndBreaksTiesByLeaguePoints()
    {
        StatsManager sm = NewStats();
        // League points: a 3, b 9, c 6; goals: a 5, b 1, c 5.
        sm.roomStatsList = new List<StatsManager.RoomPlayerStats> { Player("a", 3, 1, 5, 0), Player("b", 3, 3, 1, 0), Player("c", 3, 2, 5, 0) };
        // Column 2 sorts by goals; a and c tie on 5, and c's 6 league points put it ahead of a's
        // 3, with b's single goal last.
        SetField(sm, "roomSortColumn", 2);
        SetField(sm, "roomSortDesc", true);
        Call(sm, "SortRoomStats");
        Assert.Equal("cab", Keys(sm.roomStatsList));
        SetField(sm, "roomSortDesc", false);
        Call(sm, "SortRoomStats");
        // Ascending puts b first, but the a/c tie still resolves c before a, so the league-point
        // tiebreak stays highest-first in both directions.
        Assert.Equal("bca", Keys(sm.roomStatsList));
        // The default column, league points, highest first.
        SetField(sm, "roomSortColumn", 7);
        SetField(sm, "roomSortDesc", true);
        Call(sm, "SortRoomStats");
        Assert.Equal("bca", Keys(sm.roomStatsList));
    }

    [Fact]
    public void FormStringsShowRecentResults()
    {
        StatsManager sm = NewStats();
        List<char> form = new List<char> { 'W', 'R', 'P' };
        Assert.Equal("WRP", Call(sm, "FormatFormPlain", form));
        Assert.Equal("-", Call(sm, "FormatFormPlain", new List<char>()));
        // Each letter is bolded in its own colour, and the letters are separated by single spaces.
        Assert.Equal("<color=#34D399><b>W</b></color> <color=#CBD5E1><b>R</b></color> <color=#F87171><b>P</b></color>", Call(sm, "FormatFormHTML", form));
        // The object cast passes one null argument; a bare null would be taken as the params array
        // itself.
        Assert.Contains("-", (string)Call(sm, "FormatFormHTML", (object)null));
    }

    [Fact]
    public void PlayStyleFollowsTheStrongestSide()
    {
        StatsManager sm = NewStats();
        // Slot 0 holds the player, slots 1 to 4 receive ints and slots 5 and 6 receive strings,
        // all read back after Invoke.
        object[] args = new object[] { Player("s", 4, 2, 12, 0), 0, 0, 0, 0, null, null };
        Call(sm, "ComputePlayStyle", args);
        Assert.Equal(100, args[1]);
        Assert.Equal("NAPASTNIK", args[5]);

        StatsManager.RoomPlayerStats d = Player("d", 4, 2, 0, 0);
        d.ballSteals = 40;
        args = new object[] { d, 0, 0, 0, 0, null, null };
        Call(sm, "ComputePlayStyle", args);
        Assert.Equal(100, args[3]);
        Assert.Equal("OBROŃCA", args[5]);

        // With zero matches, the style slot and the label fall back to 0 and NOWY.
        args = new object[] { Player("n", 0, 0, 0, 0), 0, 0, 0, 0, null, null };
        Call(sm, "ComputePlayStyle", args);
        Assert.Equal("NOWY", args[5]);
        Assert.Equal(0, args[1]);
    }

    StatsManager SaveOnePlayer()
    {
        StatsManager sm = NewStats();
        StatsManager.RoomPlayerStats p = Player("ala", 3, 2, 7, 1);
        p.nick = "Ala";
        p.recentForm.AddRange(new[] { 'W', 'P', 'W' });
        sm.careerStatsList.Add(p);
        // The player goes into both the list and the key map, so the saved state matches what the
        // component holds.
        sm.careerStatsMap[p.key] = p;
        sm.careerMatchesPlayed = 3;
        Call(sm, "SaveCareerStats");
        return sm;
    }

    // After "Wyczyść Osiągnięcia" the matches played later count again (records keep the year as
    // year - 2012, as EndGame stores it); the earlier ones do not.
    [Fact]
    public void AchievementResetCountsOnlyLaterMatches()
    {
        StatsManager sm = NewStats();
        // The reset runs before the records are added, so one record falls a day before it and one
        // a day after.
        Call(sm, "ResetAchievements");
        var history = Field<List<StatsManager.MatchRecord>>(sm, "matchHistory");
        history.Clear();
        foreach (DateTime when in new[] { DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1) })
        {
            StatsManager.MatchRecord r = new StatsManager.MatchRecord();
            r.year = when.Year - 2012; r.month = when.Month; r.day = when.Day; r.hour = when.Hour; r.minute = when.Minute;
            r.keys = new[] { "ala" }; r.teams = new[] { 0 }; r.goals = new[] { 1 }; r.redScore = 1;
            history.Add(r);
        }
        // AchBuildStats takes 14 arguments: slot 0 is the key, and slot 1 comes back as the number
        // of counted matches.
        object[] args = new object[14];
        args[0] = "ala";
        Call(sm, "AchBuildStats", args);
        Assert.Equal(1, (int)args[1]);
        // Both are 1v1 shutouts: the clean-sheet count takes the reset too.
        SetField(sm, "localPlayerKey", "ala");
        Assert.Equal(1, sm.BuildAchievements().Find(a => a.id == "clean1v_1").progress);
    }

    // Two career entries of one key under different nicks (after a rename) fold into one.
    [Fact]
    public void CareerEntriesOfOneKeyFoldIntoOne()
    {
        StatsManager sm = NewStats();
        StatsManager.RoomPlayerStats renamed = Player("ala", 2, 1, 3, 0);
        renamed.nick = "Ola";
        sm.careerStatsList.AddRange(new[] { Player("ala", 3, 2, 7, 1), renamed });
        // The entries share key "ala", so they merge despite different nicks and their matches add
        // up to 3 + 2 = 5.
        Call(sm, "MergeCareerEntriesByNick");
        Assert.Single(sm.careerStatsList);
        Assert.Equal(5, sm.careerStatsList[0].matches);
    }

    [Fact]
    public void CareerFileRoundTripsThroughSaveAndLoad()
    {
        SaveOnePlayer();
        Assert.True(File.Exists(CareerFile));
        Assert.StartsWith("HG2C2:", File.ReadAllText(CareerFile));

        // A second component reads the file written by the first during NewStats.
        StatsManager loaded = NewStats();
        Assert.False(Field<bool>(loaded, "careerTamperDetected"));
        Assert.Single(loaded.careerStatsList);
        StatsManager.RoomPlayerStats p = loaded.careerStatsList[0];
        Assert.Equal("Ala", p.nick);
        Assert.Equal(7, p.goals);
        Assert.Equal(7, p.LeaguePoints);
        Assert.Equal("WPW", new string(p.recentForm.ToArray()));
        Assert.Equal(3, loaded.careerMatchesPlayed);
    }

    [Fact]
    public void HandChangedCareerFileIsFlaggedNotLoadedAndNotOverwritten()
    {
        SaveOnePlayer();
        string text = File.ReadAllText(CareerFile);
        int at = text.Length / 2;
        // Swapping the middle character between 'A' and 'B' always changes exactly one character.
        string changed = text.Substring(0, at) + (text[at] == 'A' ? 'B' : 'A') + text.Substring(at + 1);
        File.WriteAllText(CareerFile, changed);

        StatsManager loaded = NewStats();
        Assert.True(Field<bool>(loaded, "careerTamperDetected"));
        Assert.Empty(loaded.careerStatsList);
        loaded.careerStatsList.Add(Player("ola", 1, 1, 1, 0));
        Call(loaded, "SaveCareerStats");
        // The file still holds the changed text, so a save after detection leaves it untouched.
        Assert.Equal(changed, File.ReadAllText(CareerFile));
    }
}
