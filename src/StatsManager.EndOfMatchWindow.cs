/*
 * Draws the end-of-match statistics window with Unity's immediate-mode GUI. Each call rebuilds the
 * whole layout, and only fields such as showPlayer and the scroll positions carry over between
 * calls. showPlayer selects the body: -3 shows room and career stats, -2 the match summary, -1 the
 * rankings, and 0 or more a card for that entry of statPlayers. The arrows and tab buttons only
 * change that value, and the next pass draws the new view. Clickable ranking rows are drawn twice,
 * first as blank buttons and then as labels on the same rows, so a click anywhere on a row opens
 * that player's card.
 */
using System;
using System.IO.Compression;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using UnityEngine.SceneManagement;

public partial class StatsManager : MonoBehaviour
{
	/// <summary>
	/// Draws one pass of the window: the frame, then the body chosen by showPlayer, then the shared
	/// navigation and action row, then the toast. A showPlayer below -3 or past the last player
	/// draws no body, but the navigation still shows, so the arrows can bring the value back into
	/// range.
	/// </summary>
	public virtual void StatsMenu()
	{
		// Style setup runs before any drawing that reads the st* styles and textures, such as
		// stTexGlow and stStyleModal.
		InitStatsPremiumStyles();
		DrawStatsDimmer();

		float w = 860f;
		float h = 600f;
		// The window is centred on the screen: on a 1920x1080 screen it starts at x = (1920 - 860)
		// / 2 = 530 and y = (1080 - 600) / 2 = 240.
		Rect rect = new Rect((Screen.width - w) * 0.5f, (Screen.height - h) * 0.5f, w, h);

		// Draw soft tech outer glow ring
		GUI.DrawTexture(new Rect(rect.x - 10f, rect.y - 10f, w + 20f, h + 20f), stTexGlow);

		// Main modal body
		GUI.Box(rect, string.Empty, stStyleModal);

		// Accent glowing line at top of window
		GUI.Box(new Rect(rect.x, rect.y, w, 2f), string.Empty, stBtnPrimary);

		GUIStyle styleHeader = stStyleHeader;
		GUIStyle stylePanel = stStylePanel;
		GUIStyle btnPrimary = stBtnPrimary;
		GUIStyle btnSecondary = stBtnSecondary;

		WhiteLabel(13, FontStyle.Normal, TextAnchor.UpperLeft);
		WhiteLabel(13, FontStyle.Bold, TextAnchor.UpperCenter);
		WhiteLabel(28, FontStyle.Bold, TextAnchor.UpperCenter);
		WhiteLabel(14, FontStyle.Bold, TextAnchor.UpperLeft);

		string text = string.Empty;
		CStatPlayer cStatPlayer = null;
		for (int i = 0; i < 1; i++)
		{
			// WINDOW BACKGROUND DIMMING
			GUI.Box(new Rect((Screen.width * 0.5f) - 400 - 10, (Screen.height * 0.5f) - 280 - 10, 820, 580), string.Empty);
		}
		// The match summary shows team crests, the score, match details, team totals, the top
		// three players, zone possession and both rosters.
		if (showPlayer == -2)
		{
			// Each crest is drawn only when its cached texture exists, because a missing or
			// destroyed Unity object tests false.
			if (redTextureCached)
				GUI.DrawTexture(new Rect(Screen.width * 0.5f - 215f - 128f, Screen.height * 0.5f - 260f, 128, 128), redTextureCached);
			if (blueTextureCached)
				GUI.DrawTexture(new Rect(Screen.width * 0.5f + 215f, Screen.height * 0.5f - 260f, 128, 128), blueTextureCached);

			// The score sits in a 200-pixel strip above the details box. Flexible spaces push the
			// red score left, the colon to the middle and the blue score right.
			GUILayout.BeginArea(new Rect((Screen.width * 0.5f) - 100, (Screen.height * 0.5f) - 240, 200, 50));
			GUILayout.BeginHorizontal();
			GUILayout.Label(redScore.ToString(), "LabelBigWhite");
			GUILayout.FlexibleSpace();
			GUILayout.Label(":", "LabelBigWhite");
			GUILayout.FlexibleSpace();
			GUILayout.Label(blueScore.ToString(), "LabelBigWhite");
			GUILayout.EndHorizontal();
			GUILayout.EndArea();

			GUI.Box(new Rect((Screen.width * 0.5f) - 150, (Screen.height * 0.5f) - 190, 300, 310), string.Empty);
			GUILayout.BeginArea(new Rect((Screen.width * 0.5f) - 150, (Screen.height * 0.5f) - 190, 300, 300));
			GUILayout.Space(2);
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			// status picks the header line. A status of 1 shows a translated label with a
			// timestamp built from day, month, year, hour and minutes, 2 shows another translated
			// label, and any other value shows dashes. Each part below 10 gets a leading zero, and
			// year is stored as an offset that is added to 2012.
			if (status == 1)
				GUILayout.Label(StaticVariables.ColorsToHTML("^2" + GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(479) + " ^0- ^4" + (day < 10 ? "0" : string.Empty) + day + "." + (month < 10 ? "0" : string.Empty) + month + "." + (year + 2012) + " " + (hour < 10 ? "0" : string.Empty) + hour + ":" + (minutes < 10 ? "0" : string.Empty) + minutes, false));
			else if (status == 2)
				GUILayout.Label(StaticVariables.ColorsToHTML("^4" + GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(480), false));
			else
				GUILayout.Label(StaticVariables.ColorsToHTML("---", false));
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			string t = string.Empty;
			// Formats the match clock as mm : ss. For time = 125.7, i1 = (int)(125.7 / 60) = 2 and
			// i2 = 125 - 120 = 5, which gives "02 : 05". A time of 100 minutes or more prints
			// three minute digits.
			int i1 = (int)(time/60);	// minutes
			int i2 = ((int)time-i1*60);	// seconds
			if (i1 < 10)
				t += "0";
			t += i1;
			t += " : ";
			if (i2 < 10)
				t += "0";
			t += i2;
			GUILayout.Label(GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(481) + ": " + t);
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.Space(5);
				// stadiumIndex and ballIndex are cast to int and used directly as indexes into
				// StaticVariables.stadiums and StaticVariables.balls, so each must lie within its
				// array.
				GUILayout.Label(GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(219) + ": " + StaticVariables.stadiums[(int)stadiumIndex]);
			GUILayout.FlexibleSpace();
			GUILayout.Label(GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(209)+ ": " + timeLimit);
			GUILayout.Space(5);
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.Space(5);
				GUILayout.Label(GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(210) + ": " + StaticVariables.balls[(int)ballIndex]);
			GUILayout.FlexibleSpace();
			GUILayout.Label(GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(208)+ ": " + scoreLimit);
			GUILayout.Space(5);
			GUILayout.EndHorizontal();
			GUILayout.Space(30);
			GUILayout.EndArea();

			// This area and the next cover the same rectangle. This one centres the four
			// translated stat names, one per row. The next puts the red value at the left and the
			// blue value at the right of the same rows, so each name sits between the two teams'
			// numbers.
			GUILayout.BeginArea(new Rect((Screen.width * 0.5f) - 150, (Screen.height * 0.5f) - 80, 300, 310));
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(482));
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(483));
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(484));
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(488));
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.EndArea();

			GUILayout.BeginArea(new Rect((Screen.width * 0.5f) - 150, (Screen.height * 0.5f) - 80, 300, 310));
			GUILayout.BeginHorizontal();
			GUILayout.Space(20);
			GUILayout.Label(string.Empty + kicksRed);
			GUILayout.FlexibleSpace();
			GUILayout.Label(string.Empty + kicksBlue);
			GUILayout.Space(20);
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.Space(20);
			// A team with no kicks shows "---" in place of an accuracy percentage.
			GUILayout.Label(string.Empty + (kicksRed == 0 ? "---" : accurateKicksRedPercentage + "%"));
			GUILayout.FlexibleSpace();
			GUILayout.Label(string.Empty + (kicksBlue == 0 ? "---" : accurateKicksBluePercentage + "%"));
			GUILayout.Space(20);
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.Space(20);
			// Only the red possession share is stored, and blue is shown as its complement, so a
			// red share of 57 shows blue as 43.
			GUILayout.Label(string.Empty + possessionTimeRedPercentage + "%");
			GUILayout.FlexibleSpace();
			GUILayout.Label(string.Empty + (100 - possessionTimeRedPercentage) + "%");
			GUILayout.Space(20);
			GUILayout.EndHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.Space(20);
			// Distance is kept in metres and shown in kilometres with two decimals, so 2345 prints
			// as 2.35 km.
			GUILayout.Label(string.Empty + ((double)distanceRed / 1000d).ToString("f2") + " km");
			GUILayout.FlexibleSpace();
			GUILayout.Label(string.Empty + ((double)distanceBlue / 1000d).ToString("f2") + " km");
			GUILayout.Space(20);
			GUILayout.EndHorizontal();
			GUILayout.EndArea();

			// This is the first pass of the top-three list. It draws an empty button per row, 27
			// pixels high on a 29-pixel pitch, lined up with the labels drawn below. The buttons
			// are laid down before the labels so the text renders over them.
			if (rankingsDone)
			{
				for (int i = 0; i < bestRanking.Length && i < 3; i++)
				{
					cStatPlayer = statPlayers[bestRanking[i]] as CStatPlayer;

					GUILayout.BeginArea(new Rect((Screen.width * 0.5f) - 145f - 4 + 2, Screen.height * 0.5f + 30f - 1f + (i * 29), 294, 27));
					if (GUILayout.Button(new GUIContent(string.Empty), GUILayout.ExpandHeight(true)))
					{
						// Finds the first statPlayers index whose entry equals the row's player
						// and selects it. Every clickable row in the rankings views repeats this
						// same lookup.
						for (int j = 0; j < statPlayers.length; j++)
							if (statPlayers[j] as CStatPlayer == cStatPlayer)
							{
								showPlayer = j;
								break;
							}
					}
					GUILayout.EndArea();
				}
			}

			// The second pass draws the labels for the same rows: a medal icon by rank, the team
			// crest, "n. nick" and the rounded best-points score. Its loop bound must match the
			// button pass, or the rows and their click targets drift apart.
			GUILayout.BeginArea(new Rect((Screen.width * 0.5f) - 145 + 2, Screen.height * 0.5f + 30f, 286, 470));

			if (rankingsDone)
			{
				for (int i = 0; i < bestRanking.Length && i < 3; i++)
				{
					cStatPlayer = statPlayers[bestRanking[i]] as CStatPlayer;
					GUILayout.BeginHorizontal();

					if (i == 0)
						GUILayout.Label(new GUIContent(GameManager.instance.starGold, string.Empty), GUILayout.Width(25f), GUILayout.Height(25f));
					else if (i == 1)
						GUILayout.Label(new GUIContent(GameManager.instance.starSilver, string.Empty), GUILayout.Width(25f), GUILayout.Height(25f));
					else if (i == 2)
						GUILayout.Label(new GUIContent(GameManager.instance.starBronze, string.Empty), GUILayout.Width(25f), GUILayout.Height(25f));
					// A player whose team is neither Red nor Blue gets no crest, so the name
					// starts further left in that row.
					if (cStatPlayer.team == Team.Red)
					{
						if (redTextureCached)
							GUILayout.Label(new GUIContent(redTextureCached), GUILayout.Width(25f), GUILayout.Height(25f));
					}
					else if (cStatPlayer.team == Team.Blue)
					{
						if (blueTextureCached)
							GUILayout.Label(new GUIContent(blueTextureCached), GUILayout.Width(25f), GUILayout.Height(25f));
					}
					GUILayout.Label((i + 1) + ". " + StaticVariables.ColorsToHTML(cStatPlayer.nick, false), GUILayout.Width(170f));
					GUILayout.FlexibleSpace();
					GUILayout.Label(string.Empty + ((int)Mathf.Round(cStatPlayer.bestPoints)));
					GUILayout.EndHorizontal();
				}
			}
			GUILayout.EndArea();

			// Draws the field picture with three possession shares over it: red zone on the left,
			// blue zone on the right, and the middle zone as what is left of 100. For example, red
			// 30 and blue 25 leave 45 for the middle.
			GUI.DrawTexture(new Rect(Screen.width * 0.5f - 72f, Screen.height * 0.5f + 127f, 143, 110), GameManager.instance.statsField);

			GUILayout.BeginArea(new Rect(Screen.width * 0.5f - 102f, Screen.height * 0.5f + 127f + 42f, 100f, 50f));
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(possessionTimeRedZonePercentage + "%");
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
			GUILayout.BeginArea(new Rect(Screen.width * 0.5f - 50f, Screen.height * 0.5f + 127f + 42f, 100f, 50f));
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label((100 - (possessionTimeRedZonePercentage + possessionTimeBlueZonePercentage)) + "%");
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
			GUILayout.BeginArea(new Rect(Screen.width * 0.5f + 2f, Screen.height * 0.5f + 127f + 42f, 100f, 50f));
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.Label(possessionTimeBlueZonePercentage + "%");
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.EndArea();

			// Red players stack down the left column and blue players down the right. Each column
			// has its own row counter, so neither column has gaps, and players on any other team
			// are skipped.
			int red = 0;
			int blu = 0;
			for (int i = 0; i < statPlayers.length; i++)
			{
				cStatPlayer = statPlayers[i] as CStatPlayer;
				if (cStatPlayer.team == Team.Red)
				{
					ShowStatPlayer(new Rect((Screen.width * 0.5f) - 400f + 5f, Screen.height * 0.5f - 125f + 1f + (red * 29), 230, 27), cStatPlayer);
					red++;
				}
				else if (cStatPlayer.team == Team.Blue)
				{
					ShowStatPlayer(new Rect((Screen.width * 0.5f) + 400f - 5f - 230f, Screen.height * 0.5f - 125f + 1f + (blu * 29), 230, 27), cStatPlayer);
					blu++;
				}
			}
		}
		else if (showPlayer == -1)
		{
			// The rankings view puts best players on the left, scorers top right and goal times
			// bottom right. Each list sits in a vertical scroll view whose position field persists
			// between calls.
			GUI.Label(new Rect((Screen.width * 0.5f) - 370, (Screen.height * 0.5f) - 180 - 50, 320, 40), GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(490), "LabelBigWhiteSmaller");
			GUI.Box(new Rect((Screen.width * 0.5f) - 370 - 5, (Screen.height * 0.5f) - 180, 330, 415), string.Empty);
			GUILayout.BeginArea(new Rect((Screen.width * 0.5f) - 370 - 3, (Screen.height * 0.5f) - 180 - 50, 345, 460));
			GUILayout.Space(51);
			if (rankingsDone)
			{
				// Unlike the summary, this list is not capped at three. Every entry of bestRanking
				// gets a row, and the scroll view handles the overflow.
				bestPlayersScrollPosition = GUILayout.BeginScrollView(bestPlayersScrollPosition, false, true);
				for (int i = 0; i < bestRanking.Length; i++)
				{
					cStatPlayer = statPlayers[bestRanking[i]] as CStatPlayer;
					GUILayout.BeginArea(new Rect(0, 2 + (i * 29), 326, 27));
					if (GUILayout.Button(new GUIContent(string.Empty), GUILayout.ExpandHeight(true)))
					{
						for (int j = 0; j < statPlayers.length; j++)
							if (statPlayers[j] as CStatPlayer == cStatPlayer)
							{
								showPlayer = j;
								break;
							}
					}
					GUILayout.EndArea();
				}
				for (int i = 0; i < bestRanking.Length; i++)
				{
					cStatPlayer = statPlayers[bestRanking[i]] as CStatPlayer;
					GUILayout.BeginHorizontal();
					if (i == 0)
						GUILayout.Label(new GUIContent(GameManager.instance.starGold), GUILayout.Width(25f), GUILayout.Height(25f));
					else if (i == 1)
						GUILayout.Label(new GUIContent(GameManager.instance.starSilver), GUILayout.Width(25f), GUILayout.Height(25f));
					else if (i == 2)
						GUILayout.Label(new GUIContent(GameManager.instance.starBronze), GUILayout.Width(25f), GUILayout.Height(25f));
					if (cStatPlayer.team == Team.Red)
					{
						if (redTextureCached)
							GUILayout.Label(new GUIContent(redTextureCached), GUILayout.Width(25f), GUILayout.Height(25f));
					}
					else if (cStatPlayer.team == Team.Blue)
					{
						if (blueTextureCached)
							GUILayout.Label(new GUIContent(blueTextureCached), GUILayout.Width(25f), GUILayout.Height(25f));
					}
					GUILayout.Label((i + 1) + ". " + StaticVariables.ColorsToHTML(cStatPlayer.nick, false), GUILayout.Width(190));
					GUILayout.FlexibleSpace();
					GUILayout.Label(string.Empty + ((int)Mathf.Round(cStatPlayer.bestPoints)));
					GUILayout.Space(5);
					GUILayout.EndHorizontal();
				}
				GUILayout.EndScrollView();
			}
			GUILayout.EndArea();

			GUI.Label(new Rect((Screen.width * 0.5f) - 370 + 415, (Screen.height * 0.5f) - 180 - 50, 320, 40), GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(491), "LabelBigWhiteSmaller");
			GUI.Box(new Rect((Screen.width * 0.5f) - 370 - 5 + 415, (Screen.height * 0.5f) - 180, 330, 295), string.Empty);
			GUILayout.BeginArea(new Rect((Screen.width * 0.5f) - 370 + 415 - 3, (Screen.height * 0.5f) - 180 - 50, 345, 340));
			GUILayout.Space(51);
			if (rankingsDone)
			{
				goalsScrollPosition = GUILayout.BeginScrollView(goalsScrollPosition, false, true);
				int j = 0;
				// The scorer list skips players with no goals, so j counts only the rows shown and
				// gives both the button offset and the printed rank. Both passes must filter the
				// same way to keep rows and click targets aligned. goalRanking entries are indexes
				// into statPlayers.
				for (int i = 0; i < goalRanking.Length; i++)
				{
					cStatPlayer = statPlayers[goalRanking[i]] as CStatPlayer;
					if (cStatPlayer.goals > 0)
					{
						GUILayout.BeginArea(new Rect(0, 2 + (j * 29), 326, 27));
						if (GUILayout.Button(new GUIContent(string.Empty), GUILayout.ExpandHeight(true)))
						{
							for (int k = 0; k < statPlayers.length; k++)
								if (statPlayers[k] as CStatPlayer == cStatPlayer)
								{
									showPlayer = k;
									break;
								}
						}
						GUILayout.EndArea();
						j++;
					}
				}
				j = 0;
				for (int i = 0; i < goalRanking.Length; i++)
				{
					cStatPlayer = statPlayers[goalRanking[i]] as CStatPlayer;
					if (cStatPlayer.goals > 0)
					{
						GUILayout.BeginHorizontal();
						if (cStatPlayer.team == Team.Red)
						{
							if (redTextureCached)
								GUILayout.Label(new GUIContent(redTextureCached), GUILayout.Width(25f), GUILayout.Height(25f));
						}
						else if (cStatPlayer.team == Team.Blue)
						{
							if (blueTextureCached)
								GUILayout.Label(new GUIContent(blueTextureCached), GUILayout.Width(25f), GUILayout.Height(25f));
						}
						GUILayout.Label((j+1) + ". " + StaticVariables.ColorsToHTML(cStatPlayer.nick, false), GUILayout.Width(190));
						GUILayout.FlexibleSpace();
						GUILayout.Label(string.Empty + ((int)Mathf.Round(cStatPlayer.goals)));
						GUILayout.Space(5);
						GUILayout.EndHorizontal();

						j++;
					}
				}
				GUILayout.EndScrollView();
			}
			GUILayout.EndArea();

			GUI.Box(new Rect((Screen.width * 0.5f) - 370 - 5 + 415, (Screen.height * 0.5f) + 120f, 330, 115), string.Empty);
			GUILayout.BeginArea(new Rect((Screen.width * 0.5f) - 370 + 415 - 3, (Screen.height * 0.5f) + 120f - 50, 345, 160));
			GUILayout.Space(51);
			if (rankingsDone)
			{
				goalTimesScrollPosition = GUILayout.BeginScrollView(goalTimesScrollPosition, false, true);
				// The goal timeline gets one row per goalTimes entry, and an index of 0 or more
				// names a player in statPlayers. When the index is out of range, cStatPlayer keeps
				// the previous row's player, so the click is gated by the same range check.
				for (int i = 0; i < goalTimes.length; i++)
				{
					int index = (goalTimes[i] as CGoalTime).index;
					if (index >= 0 && index < statPlayers.length)
						cStatPlayer = statPlayers[index] as CStatPlayer;
					GUILayout.BeginArea(new Rect(0, 2 + (i*29), 326, 27));
					if (GUILayout.Button(new GUIContent(string.Empty), GUILayout.ExpandHeight(true)) && index >= 0 && index < statPlayers.length)
					{
						for (int j = 0; j < statPlayers.length; j++)
							if (statPlayers[j] as CStatPlayer == cStatPlayer)
							{
								showPlayer = j;
								break;
							}
					}
					GUILayout.EndArea();
				}
				for (int i = 0; i < goalTimes.length; i++)
				{
					int index = (goalTimes[i] as CGoalTime).index;
					if (index >= 0 && index < statPlayers.length)
						cStatPlayer = statPlayers[index] as CStatPlayer;
					GUILayout.BeginHorizontal();
					// An index out of range shows translated string 493 in place of a nick, with
					// the red crest for -1, the blue crest for -2 and no crest for any other
					// value.
					if (index >= 0 && index < statPlayers.length)
					{
						if (cStatPlayer.team == Team.Red)
						{
							if (redTextureCached)
								GUILayout.Label(new GUIContent(redTextureCached), GUILayout.Width(25f), GUILayout.Height(25f));
						}
						else if (cStatPlayer.team == Team.Blue)
						{
							if (blueTextureCached)
								GUILayout.Label(new GUIContent(blueTextureCached), GUILayout.Width(25f), GUILayout.Height(25f));
						}
					}
					else if (index == -1)
					{
						if (redTextureCached)
							GUILayout.Label(new GUIContent(redTextureCached), GUILayout.Width(25f), GUILayout.Height(25f));
					}
					else if (index == -2)
					{
						if (blueTextureCached)
							GUILayout.Label(new GUIContent(blueTextureCached), GUILayout.Width(25f), GUILayout.Height(25f));
					}
					string t = string.Empty;
					// Formats the goal time as mm:ss in the same way as the match clock, so 61.2
					// seconds prints as "01:01".
					int i1 = (int)((goalTimes[i] as CGoalTime).time/60);   // minutes
					int i2 = (int)((goalTimes[i] as CGoalTime).time - i1*60);  // seconds
					if (i1 < 10)
						t += "0";
					t += i1;
					t += ":";
					if (i2 < 10)
						t += "0";
					t += i2;
					if (index >= 0 && index < statPlayers.length)
						GUILayout.Label(StaticVariables.ColorsToHTML(cStatPlayer.nick, false), GUILayout.Width(190));
					else
						GUILayout.Label(StaticVariables.ColorsToHTML("^0" + GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(493), false), GUILayout.Width(190));
					GUILayout.FlexibleSpace();
					GUILayout.Label(string.Empty + t);
					GUILayout.Space(5);
					GUILayout.EndHorizontal();
				}
				GUILayout.EndScrollView();
			}
			GUILayout.EndArea();
		}
		else if (showPlayer == -3)
		{
			// The room session and career views are drawn entirely by DrawRoomSessionStats.
			DrawRoomSessionStats();
		}
		else if (showPlayer >= 0 && showPlayer < statPlayers.length)
		{
			// The player card for statPlayers[showPlayer] shows a crest by team, then nationality
			// with flag, play time, rating and the player's totals.
			cStatPlayer = statPlayers[showPlayer] as CStatPlayer;
			if (cStatPlayer.team == Team.Red)
			{
				if (redTextureCached)
					GUI.DrawTexture(new Rect(Screen.width * 0.5f - 64f, Screen.height * 0.5f - 230f, 128, 128), redTextureCached);
			}
			else if (cStatPlayer.team == Team.Blue)
			{
				if (blueTextureCached)
					GUI.DrawTexture(new Rect(Screen.width * 0.5f - 64f, Screen.height * 0.5f - 230f, 128, 128), blueTextureCached);
			}

			GUI.Box(new Rect((Screen.width * 0.5f) - 100 - 5, (Screen.height * 0.5f) - 90 - 5, 210, 330), string.Empty);

			GUILayout.BeginArea(new Rect((Screen.width * 0.5f) - 100, (Screen.height * 0.5f) - 90, 200, 325));
			string notPlaying = string.Empty;
			// When status is 2, a player who is no longer playing gets a translated marker in
			// parentheses after the country code. Otherwise nothing is appended.
			if (status == 2)
				if (cStatPlayer.isPlaying)
					notPlaying = StaticVariables.ColorsToHTML(string.Empty, false);
				else
					notPlaying = StaticVariables.ColorsToHTML(" ^0(^1" + GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(489) + "^0)", false);
			GUILayout.BeginHorizontal();
			GUILayout.Label(GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(248) + ": ");
			GUILayout.Label(new GUIContent(" " + cStatPlayer.countryCode.ToUpper() + notPlaying, cStatPlayer.flagTexture));
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			string t = string.Empty;
			int i1 = (int)(cStatPlayer.time/60);   // minutes
			int i2 = ((int)cStatPlayer.time - i1*60);	// seconds
			if (i1 < 10)
				t += "0";
			t += i1;
			t += ":";
			if (i2 < 10)
				t += "0";
			t += i2;
			GUILayout.Label(GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(496) + ": " + t);
			// Match rating — kolorowa etykieta wg skali
			float mr = ComputeMatchRating(cStatPlayer);
			// The rating from ComputeMatchRating is coloured in three bands: 8 and above, 6 up to
			// 8, and below 6. For example, 7.25 takes the middle colour.
			string mrColor = mr >= 8f ? "#10B981" : (mr >= 6f ? "#FBBF24" : "#F43F5E");
			GUILayout.Label(string.Format("Ocena: <color={0}><b>{1:0.00}</b></color>", mrColor, mr));
			GUILayout.Label("Samobóje: " + cStatPlayer.ownGoals);
			GUILayout.Label(GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(491) + ": " + cStatPlayer.goals);
			GUILayout.Label(GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(492) + ": " + cStatPlayer.assists);
			GUILayout.Label(GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(482) + ": " + cStatPlayer.kicks);
			GUILayout.Label(GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(483) + ": " + (cStatPlayer.kicks == 0 ? "---" : cStatPlayer.accurateKicksPercentage + "%"));
			GUILayout.Label(GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(485) + ": " + cStatPlayer.ballReceptions);
			GUILayout.Label(GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(486) + ": " + cStatPlayer.ballSteals);
			GUILayout.Label(GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(487) + ": " + cStatPlayer.ballLosses);
			// The possession share is replaced by "---" when the match time is zero or less.
			GUILayout.Label(GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(484) + ": " + (time <= 0f ? "---" : cStatPlayer.possessionTimePercentage + "%"));
			GUILayout.Label(GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(488) + ": " + (cStatPlayer.distance/1000f).ToString("f2") + " km");
			// idPos is the player's zero-based place in bestRanking and is shown as place + 1
			// after the points. It stays -1 and prints "-" when rankings are not ready or the
			// player is not ranked.
			int idPos = -1;
			if (rankingsDone)
			{
				for (int i = 0; i < bestRanking.Length; i++)
					if (showPlayer == bestRanking[i])
					{
						idPos = i;
						break;
					}
			}
			GUILayout.Label(GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(497) + ": " + ((int)Mathf.Round(cStatPlayer.bestPoints)) + " (" + (idPos < 0 ? "-" : (idPos + 1).ToString()) + ")");
			GUILayout.EndArea();
		}

		// The navigation and action row is shared by every view and laid over the whole 800x560
		// inner area. The title and arrows sit at the top, and the flexible space pushes the
		// action buttons to the bottom.
		GUILayout.BeginArea(new Rect((Screen.width * 0.5f) - 400, (Screen.height * 0.5f) - 280, 800, 560));

		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		string t2 = string.Empty;
		CStatPlayer cStatPlayer2 = null;
		// The title follows the view. Room views use fixed texts chosen by roomSubView and
		// roomCardFromCareer, the summary and rankings use translated strings 498 and 500, and a
		// player card shows the nick.
		if (showPlayer == -3)
			if (roomSubView == 4 || (roomSubView == 1 && roomCardFromCareer))
				t2 = "Kariera (All-Time)";
			else if (roomSubView == 3)
				t2 = "Auto-Balance drużyn";
			else
				t2 = "Statystyki pokoju";
		else if (showPlayer == -2)
			t2 = GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(498);
		else if (showPlayer == -1)
			t2 = GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(500);
		else if (showPlayer >= 0 && showPlayer < statPlayers.length)
		{
			cStatPlayer2 = statPlayers[showPlayer] as CStatPlayer;
			t2 = StaticVariables.ColorsToHTML(cStatPlayer2.nick, false);
		}
		else
			t2 = string.Empty;
		// The arrows step showPlayer through -3, -2, -1 and then every player index, wrapping at
		// both ends. With 4 players, left from -3 goes to 3 and right from 3 goes to -3. With no
		// players, the cycle is just -3, -2, -1.
		if (GUILayout.Button(GameManager.instance.arrowLeft, GUILayout.Width(35f), GUILayout.Height(35f)))
		{
			showPlayer--;
			if (showPlayer < -3)
				showPlayer = statPlayers.length - 1;
		}
		// The title is drawn as a button, but its click result is not used, so it serves only as a
		// caption between the arrows.
		GUILayout.Button(t2, GUILayout.Width(250f), GUILayout.Height(35f));
		if (GUILayout.Button(GameManager.instance.arrowRight, GUILayout.Width(35f), GUILayout.Height(35f)))
		{
			showPlayer++;
			if (showPlayer > statPlayers.length - 1)
				showPlayer = -3;
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();

		GUILayout.FlexibleSpace();

		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		// These tabs jump straight to the summary (-2) or the rankings (-1). The room and
		// tournament buttons hand off to OpenRoomStats and OpenTyperWindow.
		if (GUILayout.Button(GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(498), GUILayout.Height(35f)))
			showPlayer = -2;
		if (GUILayout.Button(GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(500), GUILayout.Height(35f)))
			showPlayer = -1;
		// Room / Typer tabs
		if (GUILayout.Button("Pokój", GUILayout.Height(35f)))
			OpenRoomStats(0);
		if (GUILayout.Button("Typer / Turniej", GUILayout.Height(35f)))
			OpenTyperWindow(0);
		// Jumps to the card of the local player. While spectating or during a replay, it uses the
		// followed player instead when following is on and followNumber is not negative. The scan
		// runs from the last entry down, so if several entries share the playerIndex the lowest
		// one wins. With no match, or a negative index, showPlayer is unchanged.
		if (GUILayout.Button(GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(501), GUILayout.Height(35f)))
		{
			int idPlayer = -2;
			int i = GameManager.instance.localPlayerIndex;
			if (GameManager.instance.localPlayer.team == Team.Spec || ReplayManager.instance.isPlaying)
				if (GameManager.instance.followPlayer && GameManager.instance.followNumber >= 0)
					i = GameManager.instance.followNumber;
			if (i >= 0)
			{
				for (int i1 = statPlayers.length-1; i1 >= 0; i1--)
				{
					CStatPlayer cStatPlayer1 = statPlayers[i1] as CStatPlayer;
					if (idPlayer == -2 || cStatPlayer1.isPlaying)
						if (cStatPlayer1.playerIndex == i)
							showPlayer = i1;
				}
			}
		}

		// The whole copy block runs only on a click, because the test on showPlayer and its else
		// form the body of this button's if. Room views copy text chosen by roomSubView, and every
		// other view copies the text from BuildMatchDiscordClipboardText.
		if (GUILayout.Button(GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(502), GUILayout.Height(35f)))
		if (showPlayer == -3)
		{
			// Room session stats — pojedyncza karta gracza, porównanie lub tabela.
			if (roomSubView == 1)
			{
				// Copying a player card falls back to the full table when the selected key is not
				// found in the pool.
				StatsManager.RoomPlayerStats rp = FindPlayerInPool(roomSelectedPlayerKey, roomCardFromCareer);
				if (rp != null)
					CopyToClipboardWithToast(BuildRoomPlayerDiscordText(rp, roomCardFromCareer), "\u2713 Skopiowano kartę gracza (Discord)!");
				else
					CopyToClipboardWithToast(BuildStatsTableDiscordText(roomCardFromCareer), "\u2713 Skopiowano tabelę (Discord)!");
			}
			else if (roomSubView == 2)
			{
				// Compare selections are settled before both players are looked up. If either
				// player is missing, the table is copied instead.
				EnsureCompareSelections(roomCardFromCareer);
				StatsManager.RoomPlayerStats pA = FindPlayerInPool(roomCompareKeyA, roomCardFromCareer);
				StatsManager.RoomPlayerStats pB = FindPlayerInPool(roomCompareKeyB, roomCardFromCareer);
				if (pA != null && pB != null)
					CopyToClipboardWithToast(BuildRoomCompareDiscordText(pA, pB), "\u2713 Skopiowano porównanie 1v1 (Discord)!");
				else
					CopyToClipboardWithToast(BuildStatsTableDiscordText(roomCardFromCareer), "\u2713 Skopiowano tabelę (Discord)!");
			}
			else if (roomSubView == 3)
			{
				// The balance is solved again on every click from freshly collected candidates,
				// with balanceIncludeSpec passed in.
				System.Collections.Generic.List<StatsManager.BalanceEntry> cand = CollectBalanceCandidates(balanceIncludeSpec);
				System.Collections.Generic.List<StatsManager.BalanceEntry> optR, optB;
				SolveOptimalBalance(cand, out optR, out optB);
				CopyToClipboardWithToast(BuildBalanceDiscordText(optR, optB), "\u2713 Skopiowano propozycję balansu (Discord)!");
			}
			else if (roomSubView == 4)
				CopyToClipboardWithToast(BuildStatsTableDiscordText(true), "\u2713 Skopiowano tabelę kariery (Discord)!");
			else if (roomSubView == 5)
				CopyToClipboardWithToast(BuildTourneyHistoryText(), "\u2713 Skopiowano historię turniejów!");
			else if (roomSubView == 6)
				CopyToClipboardWithToast(BuildSeasonRankingText(), "\u2713 Skopiowano ranking!");
			else if (roomSubView == 7)
				CopyToClipboardWithToast(BuildAchievementsText(), "\u2713 Skopiowano osiągnięcia!");
			else if (roomSubView == 8)
				CopyToClipboardWithToast(BuildCareerTotalsText(), "\u2713 Skopiowano Całokształt!");
			else if (roomSubView == 9)
				CopyToClipboardWithToast(BuildRandomHistoryText(), "\u2713 Skopiowano historię randomów!");
			else
				CopyToClipboardWithToast(BuildStatsTableDiscordText(false), "\u2713 Skopiowano tabelę pokoju (Discord)!");
		}
		else
			CopyToClipboardWithToast(BuildMatchDiscordClipboardText(), "\u2713 Skopiowano statystyki meczu (Discord)!");

		// Translated button 148 calls ShowStats(0).
		if (GUILayout.Button(GameSystem.BaseMonoSingleton<GameSystem.TranslationSystem>.inst.GetString(148), GUILayout.Height(35f)))
			ShowStats(0);
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		GUILayout.EndArea();

		// Toast overlay renders on top of everything (incl. modal backdrop)
		DrawStatsToast();
	}
}
