/*
 * Totals each team's possession, distance and kicks from the players in statPlayers, then derives
 * per-player and per-team percentages, a performance score and two rankings that hold player
 * indices. CountStats must run before the rankings are read, and it sets rankingsDone once both
 * are filled. ShowStats switches the visible stats view. ShowStatPlayer draws one player row that
 * also acts as a button selecting that player.
 */
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;

public partial class StatsManager : MonoBehaviour {

	public virtual void CountStats () {
		// Every total is reset first, so calling CountStats again recomputes the figures instead
		// of adding to the previous ones.
		possessionTimeRed = 0f;
		possessionTimeBlue = 0f;

		distanceRed = 0f;
		distanceBlue = 0f;
		
		kicksRed = 0;
		kicksBlue = 0;
		
		accurateKicksRed = 0;
		accurateKicksBlue = 0;
		
		int i;
		for (i = 0; i < statPlayers.length; i++) {
			CStatPlayer player = statPlayers[i] as CStatPlayer;
			if (player.team == Team.Red) {
				possessionTimeRed += player.possessionTime;
				
				distanceRed += player.distance;
				
				kicksRed += player.kicks;

				accurateKicksRed += player.accurateKicks;
			} else if (player.team == Team.Blue) {
				possessionTimeBlue += player.possessionTime;
				
				distanceBlue += player.distance;
				
				kicksBlue += player.kicks;

				accurateKicksBlue += player.accurateKicks;
			}
			
			// With zero kicks the percentage is left at its previous value rather than dividing by
			// zero; 3 accurate out of 4 kicks gives 75.
			if (player.kicks > 0)
				player.accurateKicksPercentage = (int) Mathf.Round(player.accurateKicks / (player.kicks * 1.0f) * 100.0f);
			
			if (time > 0f) {
				player.possessionTimePercentage = (int) Mathf.Round(player.possessionTime / time * 100.0f);
				// Possession time can exceed the elapsed time, so the percentage is capped at 100.
				if (player.possessionTimePercentage > 100)
					player.possessionTimePercentage = 100;
			}

			// Possession seconds plus weighted events: 30 s possession, one goal and two accurate
			// kicks give 30 + 40 + 60 = 130.
			player.bestPoints = player.possessionTime + 
									player.ballSteals * 20 + 
									player.ballLosses * -20 + 
									player.assists * 20 + 
									player.goals * 40 + 
									player.accurateKicks * 30 + 
									player.ballReceptions * 20;
		}

		// These are the fallback values used when time is zero.
		possessionTimeRedPercentage = 50;
		
		possessionTimeRedZonePercentage = 33;
		possessionTimeBlueZonePercentage = 33;
		
		if (time > 0f) {
			possessionTimeRedPercentage = (int) Mathf.Round((float)(possessionTimeRed / time * 100.0));
			if (possessionTimeRedPercentage > 100)
				possessionTimeRedPercentage = 100;
			
			possessionTimeRedZonePercentage = (int) Mathf.Round(possessionTimeRedZone / time * 100.0f);
			if (possessionTimeRedZonePercentage > 100)
				possessionTimeRedZonePercentage = 100;

			possessionTimeBlueZonePercentage = (int) Mathf.Round(possessionTimeBlueZone / time * 100.0f);
			if (possessionTimeBlueZonePercentage > 100)
				possessionTimeBlueZonePercentage = 100;
		}
		
		if (kicksRed > 0)
			accurateKicksRedPercentage = (int) Mathf.Round(accurateKicksRed / (kicksRed * 1.0f) * 100.0f);
		
		if (kicksBlue > 0)
			accurateKicksBluePercentage = (int) Mathf.Round(accurateKicksBlue / (kicksBlue * 1.0f) * 100.0f);

		// Each array starts as the identity order 0..n-1 and is then sorted in place, so its
		// entries index into statPlayers.
		bestRanking = new int[statPlayers.length];
		
		goalRanking = new int[statPlayers.length];

		for (i = 0; i < statPlayers.length; i++) {
			bestRanking[i] = i;
			goalRanking[i] = i;
		}

		ShellsortRanking(bestRanking, 0, bestRanking.Length - 1, true);
		ShellsortRanking(goalRanking, 0, goalRanking.Length - 1, false);

		rankingsDone = true;
	}
	
	public virtual void ShowStats (int show) {
		// Only a nonzero view hides the typer window; the scroll positions are reset so the new
		// view opens at the top.
		if (show != 0) {
			showTyperWindow = false;
		}
		GameManager.instance.SetMenu(false, MenuGameState.Main);
		showStats = show;

		bestPlayersScrollPosition = Vector2.zero;
		goalsScrollPosition = Vector2.zero;
		goalTimesScrollPosition = Vector2.zero;
	}

	public virtual void ShowStatPlayer (Rect rect, CStatPlayer player) {
		GUILayout.BeginArea(rect);

		// The empty button is drawn first so the labels drawn afterwards overlay it; a click
		// searches for the player by reference and stores its index in showPlayer, leaving
		// showPlayer unchanged if there is no match.
		if (GUILayout.Button(new GUIContent(""), GUILayout.ExpandHeight(true))) {
			for (int i = 0; i < statPlayers.length; i++) {
				if ((object)(statPlayers[i] as CStatPlayer) == (object)player) {
					showPlayer = i;
					break;
				}
			}
		}

		GUILayout.EndArea();

		GUILayout.BeginArea(new Rect(rect.x + 10f, rect.y, rect.width - 20f, rect.height));

		GUILayout.BeginHorizontal();

		string style = "LabelPlayer";

		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		GUILayout.Label(new GUIContent(player.flagTexture), style);
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();

		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();
		GUILayout.Label(new GUIContent(StaticVariables.ColorsToHTML(player.nick, false)), style, GUILayout.Width(135f));
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();

		GUILayout.FlexibleSpace();

		GUILayout.BeginVertical();
		GUILayout.FlexibleSpace();

		string strTime = string.Empty;
		// For 125.7 seconds, min is 2 and sec is 5, which formats as "02:05".
		int min = (int) (player.time / 60.0f);
		int sec = (int) (player.time - (min*60.0f));
		if (min < 10)
			strTime += "0";
		strTime += min;
		strTime += ":";
		if (sec < 10)
			strTime += "0";
		strTime += sec;

		GUILayout.Label(strTime);
		
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		
		GUILayout.EndHorizontal();

		GUILayout.EndArea();
	}
}
