/*
 * Holds the data types behind career, daily, tournament, season and achievement statistics, plus
 * the server code that pushes live match stats to clients. Career profiles round-trip as one
 * tab-separated line per player. Serialize writes the columns in a fixed order and Parse reads
 * them back by column index, so the two must change together. InitStatsForNewPlayer sends the
 * whole current match state to one joining client. SyncStats rebroadcasts per-player stats and
 * zone possession to every other connection. Both send only from the server, through the
 * NetworkView on NetworkManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public partial class StatsManager : MonoBehaviour {
	public partial class PlayerProfile {
		/// <summary>
		/// Produces one newline-terminated line: column 0 is the literal S, 1 to 3 are the text
		/// fields, 4 to 27 are counters and totals, and 28 is the recent-form string. Numbers use
		/// the invariant culture, so a comma-decimal locale cannot change the separator and break
		/// Parse.
		/// </summary>
		public string Serialize() {
			StringBuilder form = new StringBuilder();
			// A null recentForm yields an empty last column rather than an exception. Every
			// character is written as-is, though Parse keeps only W, R and P.
			if (recentForm != null) {
				for (int i = 0; i < recentForm.Count; i++) {
					form.Append(recentForm[i]);
				}
			}
			IFormatProvider ci = CultureInfo.InvariantCulture;
			StringBuilder line = new StringBuilder();
			line.Append("S\t");
			line.Append(SanitizeMatchField(key)).Append('\t');
			line.Append(SanitizeMatchField(nick)).Append('\t');
			line.Append(SanitizeMatchField(countryCode)).Append('\t');
			line.Append((matches).ToString(ci)).Append('\t');
			line.Append((wins).ToString(ci)).Append('\t');
			line.Append((draws).ToString(ci)).Append('\t');
			line.Append((losses).ToString(ci)).Append('\t');
			line.Append((mvps).ToString(ci)).Append('\t');
			line.Append((goals).ToString(ci)).Append('\t');
			line.Append((assists).ToString(ci)).Append('\t');
			line.Append((ownGoals).ToString(ci)).Append('\t');
			line.Append((kicks).ToString(ci)).Append('\t');
			line.Append((accurateKicks).ToString(ci)).Append('\t');
			line.Append((ballSteals).ToString(ci)).Append('\t');
			line.Append((ballLosses).ToString(ci)).Append('\t');
			line.Append((ballReceptions).ToString(ci)).Append('\t');
			// The 0.## format rounds to at most two decimals and drops trailing zeros, so 12.345
			// is written as 12.35 and 3.0 as 3. Any further precision is lost on each save.
			line.Append(possessionTime.ToString("0.##", ci)).Append('\t');
			line.Append(distance.ToString("0.##", ci)).Append('\t');
			line.Append(playTime.ToString("0.##", ci)).Append('\t');
			line.Append((hatTricks).ToString(ci)).Append('\t');
			line.Append((bestMatchGoals).ToString(ci)).Append('\t');
			// Ratings use fixed formats instead: 7.5 becomes 7.50 here, and a totalRating of 41.2
			// becomes 41.200.
			line.Append(bestMatchRating.ToString("0.00", ci)).Append('\t');
			line.Append(bestMatchPoints.ToString("0.##", ci)).Append('\t');
			line.Append((currentWinStreak).ToString(ci)).Append('\t');
			line.Append((bestWinStreak).ToString(ci)).Append('\t');
			line.Append(totalRating.ToString("0.000", ci)).Append('\t');
			line.Append(totalPoints.ToString("0.##", ci)).Append('\t');
			line.Append(form.ToString()).AppendLine();
			return line.ToString();
		}
		/// <summary>
		/// Expects a line already split on tabs, with column 0 left unchecked. Columns 1 to 3 are
		/// read directly. Every later column goes through Col and the Safe parsers, with 0 as the
		/// fallback value.
		/// </summary>
		public static PlayerProfile Parse(string[] cols) {
			// Null or fewer than four columns returns null, so callers must check the result.
			if (cols == null || cols.Length < 4) { return null; }
			PlayerProfile p = new PlayerProfile();
			p.key = cols[1];
			p.nick = cols[2];
			p.countryCode = cols[3];
			p.matches = ParseIntSafe(Col(cols, 4), 0);
			p.wins = ParseIntSafe(Col(cols, 5), 0);
			p.draws = ParseIntSafe(Col(cols, 6), 0);
			p.losses = ParseIntSafe(Col(cols, 7), 0);
			p.mvps = ParseIntSafe(Col(cols, 8), 0);
			p.goals = ParseIntSafe(Col(cols, 9), 0);
			p.assists = ParseIntSafe(Col(cols, 10), 0);
			p.ownGoals = ParseIntSafe(Col(cols, 11), 0);
			p.kicks = ParseIntSafe(Col(cols, 12), 0);
			p.accurateKicks = ParseIntSafe(Col(cols, 13), 0);
			p.ballSteals = ParseIntSafe(Col(cols, 14), 0);
			p.ballLosses = ParseIntSafe(Col(cols, 15), 0);
			p.ballReceptions = ParseIntSafe(Col(cols, 16), 0);
			p.possessionTime = ParseFloatSafe(Col(cols, 17), 0.0f);
			p.distance = ParseFloatSafe(Col(cols, 18), 0.0f);
			p.playTime = ParseFloatSafe(Col(cols, 19), 0.0f);
			p.hatTricks = ParseIntSafe(Col(cols, 20), 0);
			p.bestMatchGoals = ParseIntSafe(Col(cols, 21), 0);
			p.bestMatchRating = ParseFloatSafe(Col(cols, 22), 0.0f);
			p.bestMatchPoints = ParseFloatSafe(Col(cols, 23), 0.0f);
			p.currentWinStreak = ParseIntSafe(Col(cols, 24), 0);
			p.bestWinStreak = ParseIntSafe(Col(cols, 25), 0);
			p.totalRating = ParseFloatSafe(Col(cols, 26), 0.0f);
			p.totalPoints = ParseFloatSafe(Col(cols, 27), 0.0f);
			string form = Col(cols, 28);
			// Only W, R and P characters are added; anything else in the form column is dropped.
			for (int i = 0; i < form.Length; i++) {
				char c = form[i];
				if (c == 'W' || c == 'R' || c == 'P') {
					p.recentForm.Add(c);
				}
			}
			return p;
		}
	}

	public class DayPlayerAgg {
		public string key = string.Empty;
		public string nick = string.Empty;
		public string countryCode = string.Empty;
		public int matches;
		public int wins;
		public int draws;
		public int losses;
		public int mvps;
		public int goals;
		public int assists;
		public int ownGoals;
		public int kicks;
		public int accurateKicks;
		public int ballSteals;
		public int ballLosses;
		public float possessionTime;
		public float distance;
		public float playTime;
		public float totalRating;
		public float rating;
		public string teamText = string.Empty;
		public float BallAccuracyPct { get { return kicks > 0 ? 100f * accurateKicks / kicks : 0f; } }
		public float AvgRating {
			get {
				// Zero or negative matches gives 0 instead of dividing by zero. Otherwise a
				// totalRating of 22.5 over 3 matches averages 7.5.
				if (matches <= 0) { return 0; }
				return totalRating / matches;
			}
		}
		public int LeaguePoints {
			// Three points per win, one per draw and one per MVP: 4 wins, 2 draws and 1 MVP give
			// 15.
			get { return wins * 3 + draws + mvps; }
		}
	}

	public class TourneyHistoryMatch {
		public int round;
		public string teamAName;
		public string teamBName;
		public int scoreA;
		public int scoreB;
		public string winnerName;
		public bool isWalkover;
		public bool isThirdPlace;
	}

	public class TourneyHistoryEntry {
		public string id;
		public int day;
		public int month;
		public int year;
		public int hour;
		public int minute;
		public int teamSize;
		public int totalRounds;
		public string championName;
		public string runnerUpName;
		public string thirdPlaceName;
		public string roomName;
		public List<TourneyHistoryMatch> matches;
		public List<TourneyPlacement> placements;
		public string FormatTag {
			// A teamSize of 3 gives 3v3.
			get { return teamSize + "v" + teamSize; }
		}

		/// <summary>
		/// Both lists start empty, never null, so entries can be added straight after construction.
		/// </summary>
		public TourneyHistoryEntry() {
			matches = new List<TourneyHistoryMatch>();
			placements = new List<TourneyPlacement>();
		}
	}

	public class TourneyPlacement {
		public string nick = string.Empty;
		public string teamName = string.Empty;
		/// <summary>
		/// Encodes the outcome: 4, 3 and 2 are first, second and third place, 1 means knocked out,
		/// and any other value is a plain participant. The three properties below all branch on it.
		/// </summary>
		public int result;
		/// <summary>
		/// -1 marks no round. It is read only when result is 1 and stageName is empty.
		/// </summary>
		public int roundOut = -1;
		public int teamId = -1;
		public string stageName = string.Empty;

		public string ResultLabel {
			get {
				if (result == 4) { return "1. MIEJSCE"; }
				if (result == 3) { return "2. MIEJSCE"; }
				if (result == 2) { return "3. MIEJSCE"; }
				if (result == 1) {
					// A stored stage name takes priority over the name TourneyRoundNameStatic
					// derives from roundOut.
					string roundName = !string.IsNullOrEmpty(stageName) ? stageName : TourneyRoundNameStatic(roundOut);
					return "odpadl w " + roundName;
				}
				return "uczestnik";
			}
		}

		public string ResultColor {
			get {
				if (result == 4) { return "#FDE047"; }
				if (result == 3) { return "#E2E8F0"; }
				if (result == 2) { return "#FB923C"; }
				// Knocked-out players and participants share this fallback colour, which is also
				// Achievement's default.
				return "#94A3B8";
			}
		}

		public string MedalIcon {
			get {
				if (result == 4) { return "🥇"; }
				if (result == 3) { return "🥈"; }
				if (result == 2) { return "🥉"; }
				return string.Empty;
			}
		}
	}
	public class SeasonPlayerStats {
		public string key = string.Empty;
		public string nick = string.Empty;
		public int matches;
		public int wins;
		public int draws;
		public int losses;
		public int mvps;
		public int goals;
		public int assists;
		/// <summary>
		/// Every new entry starts from SeasonBaseElo rather than 0.
		/// </summary>
		public int elo = SeasonBaseElo;
		public int streak;
		public int bestStreak;
		public int LeaguePoints {
			// Uses the same formula as DayPlayerAgg.LeaguePoints; changing only one makes the
			// daily and season tables disagree.
			get { return wins * 3 + draws + mvps; }
		}
	}

	public class SeasonArchiveEntry {
		public int seasonIdx;
		public string championNick;
		public int championPoints;
		public int championElo;
		public int matches;
		public int players;
		public int mode;
		public string SeasonLabel {
			get { return SeasonLabelOf(seasonIdx); }
		}
		public string ModeLabel {
			// Only modes 1 to 3 get a named label; 0 or any other value shows as ALL.
			get { return (mode >= 1 && mode <= 3) ? SeasonModeLabel(mode) : "ALL"; }
		}
		public string FullLabel {
			get { return SeasonLabel + " · " + ModeLabel; }
		}
	}
	public class Achievement {
		public string id = string.Empty;
		public string cat = string.Empty;
		public string name = string.Empty;
		public string desc = string.Empty;
		public string icon = string.Empty;
		public string col = "#94A3B8";
		public int tier;
		public int target;
		public int progress;
		public bool unlocked;
		public string tierLabel = string.Empty;

		public float Fraction {
			get {
				// A target of zero or below counts as complete, giving 1 rather than dividing by
				// zero.
				if (target <= 0) { return 1.0f; }
				// The result is clamped to 0..1: 7 of 20 gives 0.35, and 25 of 20 gives 1.
				float f = (float)progress / (float)target;
				if (f > 1.0f) { f = 1.0f; }
				if (f < 0.0f) { f = 0.0f; }
				return f;
			}
		}

		public string FullName {
			get {
				if (string.IsNullOrEmpty(tierLabel)) { return name; }
				return name + " " + tierLabel;
			}
		}
	}

	/// <summary>
	/// The only yield is yield break, so every send happens in the first step, when the coroutine
	/// is started. It runs only on the server while status is 1 or 2, and sends the current match
	/// state to the single player at index.
	/// </summary>
	public virtual IEnumerator InitStatsForNewPlayer(int index) {
		if (!Network.isServer) { yield break; }
		if (status != 1 && status != 2) { yield break; }
		if (index < 0 || index >= GameManager.instance.players.Length) { yield break; }
		CPlayer p = GameManager.instance.players[index];
		// Missing or non-existent slots are skipped, as is the slot owned by the server itself.
		if (p == null || !p.exist || p.networkPlayer == Network.player) { yield break; }
		NetworkPlayer target = p.networkPlayer;
		NetworkView nview = NetworkManager.instance.GetComponent<NetworkView>();
		// Messages go out in a fixed order: F, then H, J and C for each stat player, E for each
		// goal time, then D, and G only while status is 1.
		nview.RPC("F", target);
		for (int i = 0; i < statPlayers.length; i++) {
			CStatPlayer sp = statPlayers[i] as CStatPlayer;
			// Null slots are skipped but i still advances, so each sent index matches the position
			// in statPlayers.
			if (sp != null) {
				nview.RPC("H", target, sp.nick ?? string.Empty, sp.countryCode ?? string.Empty, (int)sp.team, sp.playerIndex);
				nview.RPC("J", target, i, sp.isPlaying ? 1 : 0);
				// The argument order must match the C call in SyncStats, since both use the same
				// RPC name.
				nview.RPC("C", target, i,
					(int)sp.goals, (int)sp.assists, (int)sp.kicks, (int)sp.accurateKicks,
					(int)sp.ballSteals, (int)sp.ballLosses,
					sp.possessionTime, sp.distance, sp.time, (int)sp.ballReceptions);
			}
		}
		for (int i = 0; i < goalTimes.length; i++) {
			CGoalTime gt = goalTimes[i] as CGoalTime;
			if (gt != null) { nview.RPC("E", target, gt.index, gt.time); }
		}
		nview.RPC("D", target, possessionTimeRedZone, possessionTimeBlueZone, time);
		if (status == 1) {
			nview.RPC("G", target, (int)redScore, (int)blueScore);
		}
	}

	/// <summary>
	/// Runs on every peer, but only the server sends; clients just toggle statSyncing. With slowly
	/// set, it waits 0.1 seconds after each non-null stat player, so ten players take about one
	/// second.
	/// </summary>
	public virtual IEnumerator SyncStats(bool slowly) {
		statSyncing = true;
		for (int i = 0; i < statPlayers.length; i++) {
			CStatPlayer sp = statPlayers[i] as CStatPlayer;
			// A null slot continues before the wait, so it adds no delay.
			if (sp == null) { continue; }
			if (Network.isServer) {
				NetworkManager.instance.GetComponent<NetworkView>().RPC(
					"C", RPCMode.Others, i,
					Convert.ToInt32(sp.goals),
					Convert.ToInt32(sp.assists),
					Convert.ToInt32(sp.kicks),
					Convert.ToInt32(sp.accurateKicks),
					Convert.ToInt32(sp.ballSteals),
					Convert.ToInt32(sp.ballLosses),
					sp.possessionTime,
					sp.distance,
					sp.time,
					Convert.ToInt32(sp.ballReceptions)
				);
			}
			if (slowly) {
				yield return new WaitForSeconds(0.1f);
			}
		}
		// Zone possession and match time are sent once, after all per-player messages.
		if (Network.isServer) {
			NetworkManager.instance.GetComponent<NetworkView>().RPC(
				"D",
				RPCMode.Others,
				possessionTimeRedZone, possessionTimeBlueZone, time
			);
		}
		// statSyncing is cleared only after the final send, so it stays true for the whole run.
		statSyncing = false;
	}
}
