/*
 * Keeps readable copies of the team textures, orders player indices for the ranking tables, builds
 * the IMGUI styles and row helpers for the stats screens, and folds a finished match into room and
 * career tables. RecordMatchToSession does most of the work. It rejects replays, early endings and
 * one-sided matches, then merges every CStatPlayer entry with the same normalized nick into one
 * MatchPlayerAgg. It picks the best player by rating and then by points, and passes the result to
 * room, career, history, random-mode and betting/tournament steps. The shared
 * matchRecordedInSession flag means each match is applied once. The style builders run lazily and
 * copy GUI.skin, so they belong in OnGUI code.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class StatsManager : MonoBehaviour {

	public virtual void CacheTextures(bool statusCheck) {
		// With statusCheck false the copies are always rebuilt; otherwise only when status is 2 or
		// 0. A missing source clears its cached copy to null.
		if(!statusCheck || status == 2 || status == 0) {
			if(redTexture) {
				// The copy uses RGB24 with mipmaps, so any alpha in the source is dropped; the
				// source must be a readable Texture2D.
				Texture2D redTex = new Texture2D(redTexture.width, redTexture.height, TextureFormat.RGB24, true);
				redTex.SetPixels((redTexture as Texture2D).GetPixels(0, 0, redTex.width, redTex.height));
				redTex.Apply();
				redTextureCached = redTex;
			} else
				redTextureCached = null;
			
			if(blueTexture) {
				Texture2D blueTex = new Texture2D(blueTexture.width, blueTexture.height, TextureFormat.RGB24, true);
				blueTex.SetPixels((blueTexture as Texture2D).GetPixels(0, 0, blueTex.width, blueTex.height));
				blueTex.Apply();
				blueTextureCached = blueTex;
			} else
				blueTextureCached = null;			
		}
	}
	
	/// <summary>
	/// Sorts the player indices in a[l..r] in descending order of bestPoints (best true) or goals,
	/// using Shell sort over a fixed gap list; gaps larger than the range are skipped because i
	/// starts past r.
	/// </summary>
	public virtual void ShellsortRanking(int[] a, int l, int r, bool best) {
		// choose your increments:
		int[] inc = new int[] {1391376, 463792, 198768, 86961, 33936, 13776, 4592, 1968, 861, 336, 112, 48, 21, 7, 3, 1};
	 
		// do the sort:
		for (int n = 0; n < 16; n++) {
			int s = inc[n];
			for (int i = l + s; i <= r; i++) {
				int j;
				// temp holds a player index, not a score; the comparison looks the score up
				// through statPlayers.
				int temp = a[i];
				
				j = i;
				if(best) {
					// A strict less-than shifts only lower scores rightward, so higher scores end
					// first. For goals 1,3,2 at indices 0,1,2, the gap-1 pass gives the order
					// 1,2,0.
					while ((j >= s) && ((statPlayers[a[j - s]] as CStatPlayer).bestPoints < (statPlayers[temp] as CStatPlayer).bestPoints)) {
						a[j] = a[j - s];
						j -= s;
					}
				} else {
					while ((j >= s) && ((statPlayers[a[j - s]] as CStatPlayer).goals < (statPlayers[temp] as CStatPlayer).goals)) {
						a[j] = a[j - s];
						j -= s;
					}
				}
				
				// Drops the held index into the gap opened by the shifts.
				a[j] = temp;
			}
		}
	}

	public virtual void Main(){

	}

	// ==========================================================
	// Helper methods for Premium Stats Dashboard styling
	// ==========================================================
	private static Texture2D StMakeTex(int w, int h, Color c) {
		// Fills all w*h pixels with one colour and makes an RGBA32 texture without mipmaps, so
		// translucent colours keep their alpha; IMGUI stretches these tiny textures as
		// backgrounds.
		Color[] pix = new Color[w * h];
		for (int i = 0; i < pix.Length; i++) pix[i] = c;
		Texture2D t = new Texture2D(w, h, TextureFormat.RGBA32, false);
		t.SetPixels(pix);
		t.Apply();
		return t;
	}

	private void InitStatsPremiumStyles() {
		// Rebuilds when the flag is unset or the modal style was lost; each rebuild allocates new
		// textures.
		if (stStylesReady && stStyleModal != null) return;

		stTexBg = StMakeTex(4, 4, new Color(0.06f, 0.07f, 0.10f, 0.97f));
		stTexPanel = StMakeTex(4, 4, new Color(0.10f, 0.12f, 0.16f, 0.92f));
		stTexGlow = StMakeTex(4, 4, new Color(0.15f, 0.55f, 0.95f, 0.35f));
		stTexPrimary = StMakeTex(4, 4, new Color(0.10f, 0.55f, 0.95f, 1.0f));
		stTexSecondary = StMakeTex(4, 4, new Color(0.18f, 0.20f, 0.26f, 1.0f));
		stTexGold = StMakeTex(4, 4, new Color(0.95f, 0.76f, 0.18f, 1.0f));

		// Copying the skin's box keeps its default font and states; only the background, border
		// and padding change.
		stStyleModal = new GUIStyle(GUI.skin.box);
		stStyleModal.normal.background = stTexBg;
		stStyleModal.border = new RectOffset(8, 8, 8, 8);
		stStyleModal.padding = new RectOffset(12, 12, 12, 12);

		stStylePanel = new GUIStyle(GUI.skin.box);
		stStylePanel.normal.background = stTexPanel;
		stStylePanel.border = new RectOffset(6, 6, 6, 6);
		stStylePanel.padding = new RectOffset(10, 10, 8, 8);

		stStyleHeader = new GUIStyle(GUI.skin.label);
		stStyleHeader.fontSize = 22;
		stStyleHeader.fontStyle = FontStyle.Bold;
		stStyleHeader.alignment = TextAnchor.MiddleCenter;
		stStyleHeader.normal.textColor = new Color(0.85f, 0.95f, 1.0f);

		stBtnPrimary = new GUIStyle(GUI.skin.button);
		stBtnPrimary.normal.background = stTexPrimary;
		// Normal, hover and active share one texture, so buttons change only their text colour on
		// hover.
		stBtnPrimary.hover.background = stTexPrimary;
		stBtnPrimary.active.background = stTexPrimary;
		stBtnPrimary.fontStyle = FontStyle.Bold;
		stBtnPrimary.fontSize = 13;
		stBtnPrimary.normal.textColor = Color.white;
		stBtnPrimary.hover.textColor = Color.white;
		stBtnPrimary.alignment = TextAnchor.MiddleCenter;

		stBtnSecondary = new GUIStyle(GUI.skin.button);
		stBtnSecondary.normal.background = stTexSecondary;
		stBtnSecondary.hover.background = stTexSecondary;
		stBtnSecondary.active.background = stTexSecondary;
		stBtnSecondary.fontStyle = FontStyle.Bold;
		stBtnSecondary.fontSize = 13;
		stBtnSecondary.normal.textColor = new Color(0.85f, 0.9f, 0.95f);
		stBtnSecondary.hover.textColor = Color.white;
		stBtnSecondary.alignment = TextAnchor.MiddleCenter;

		// Copies stBtnSecondary, so it must be created after that style and differs from it only
		// in padding.
		stBtnNarrow = new GUIStyle(stBtnSecondary);
		stBtnNarrow.padding = new RectOffset(4, 4, 2, 2);

		stBtnGoldCal = new GUIStyle(GUI.skin.button);
		stBtnGoldCal.normal.background = stTexGold;
		stBtnGoldCal.hover.background = stTexGold;
		stBtnGoldCal.active.background = stTexGold;
		stBtnGoldCal.fontStyle = FontStyle.Bold;
		stBtnGoldCal.fontSize = 12;
		// Rich text lets callers colour parts of the button label with tags.
		stBtnGoldCal.richText = true;
		stBtnGoldCal.normal.textColor = new Color(0.06f, 0.09f, 0.16f);
		stBtnGoldCal.hover.textColor = Color.white;
		stBtnGoldCal.alignment = TextAnchor.MiddleCenter;

		stStylesReady = true;
	}

	private void DrawStatsDimmer() {
		// Tints the white texture to 72% black over the whole screen; restoring GUI.color keeps
		// later controls untinted.
		Color oldColor = GUI.color;
		GUI.color = new Color(0.0f, 0.0f, 0.0f, 0.72f);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);
		GUI.color = oldColor;
	}

	// ==========================================================
	// Formatowanie czasu i czyste etykiety GUILayout (bez TextArea)
	// ==========================================================

	private string FormatTimeMMSS(float t) {
		// Both parts truncate: 125.7 gives minutes 2 and seconds 5, printed "02:05"; 100 minutes
		// or more print with three digits.
		int minutes = (int)(t / 60f);
		int seconds = (int)(t - (minutes * 60));
		return String.Format("{0:00}:{1:00}", minutes, seconds);
	}

	private GUIStyle WhiteLabel(int size, FontStyle fs, TextAnchor align) {
		// Allocates a fresh style on each call, with white rich-text labels.
		GUIStyle st = new GUIStyle(GUI.skin.label);
		st.fontSize = size;
		st.fontStyle = fs;
		st.alignment = align;
		st.richText = true;
		st.normal.textColor = Color.white;
		return st;
	}

	private void DrawCompareRow(string label, string left, string right, GUIStyle lab) {
		GUILayout.BeginHorizontal();
		// Left value in a fixed 70px column, the label stretching in the middle, and the right
		// value right-aligned in 70px; the centre and right columns use altered copies of lab.
		GUILayout.Label(left, lab, GUILayout.Width(70));
		GUILayout.Label(label, new GUIStyle(lab){alignment = TextAnchor.MiddleCenter}, GUILayout.ExpandWidth(true));
		GUILayout.Label(right, new GUIStyle(lab){alignment = TextAnchor.MiddleRight}, GUILayout.Width(70));
		GUILayout.EndHorizontal();
	}

	private void DrawPlayerStatLine(string label, string value, GUIStyle lab) {
		GUILayout.BeginHorizontal();
		GUILayout.Label(label, lab, GUILayout.Width(160));
		GUILayout.FlexibleSpace();
		// The value is wrapped in cyan bold tags, which render only if lab has richText on;
		// FlexibleSpace pushes it to the right edge.
		GUILayout.Label("<color=#00E5FF><b>"+value+"</b></color>", lab);
		GUILayout.EndHorizontal();
		GUILayout.Space(2);
	}

	private void CopyStatsToClipboard() {
		string copyText = BuildMatchDiscordClipboardText();
		CopyToClipboardWithToast(copyText, "✓ Skopiowano statystyki meczu (Discord)!");
	}

	public static string NormalizeNickKey(string nick) {
		// Null or empty nicks give an empty key, which callers treat as a nick to skip.
		if (String.IsNullOrEmpty(nick)) return String.Empty;
		// Trimming and lowercasing make nicks that differ only in case or outer spaces share one
		// key.
		return StaticVariables.ColorsToHTML(nick, true).Trim().ToLowerInvariant();
	}

	public virtual void ResetRoomStats() {
		// Existing containers are cleared rather than replaced, so other holders of them see the
		// reset; career tables are untouched.
		if (roomStatsMap == null) roomStatsMap = new Dictionary<string, RoomPlayerStats>(); else roomStatsMap.Clear();
		if (roomStatsList == null) roomStatsList = new List<RoomPlayerStats>(); else roomStatsList.Clear();
		roomMatchesPlayed = 0;
		roomStatsScroll = Vector2.zero;
		roomCompareScroll = Vector2.zero;
		roomCardScroll = Vector2.zero;
		roomBalanceScroll = Vector2.zero;
		// Sub-view 4 survives a reset; any other view goes back to 0.
		if (roomSubView != 4) roomSubView = 0;
		roomCardFromCareer = false;
		roomSelectedPlayerKey = String.Empty;
		roomCompareKeyA = String.Empty;
		roomCompareKeyB = String.Empty;
	}

	public virtual void RecordMatchToSession() {
		// Once set, the flag blocks re-recording. The replay, empty-player and empty-aggregate
		// exits leave it unset, so a later call can still record.
		if (matchRecordedInSession) return;
		if (ReplayManager.instance != null && ReplayManager.instance.isPlaying) return;
		if (statPlayers == null || statPlayers.length == 0) {
			SendChatSystemLine("^4[STATY-DIAG] ^0Brak graczy w statystykach meczu - nie ma czego zapisac. Zglos to hostowi.");
			return;
		}

		// lastEndWasFF is cleared on every call that gets this far.
		bool finished = IsMatchNaturallyFinished(redScore, blueScore);
		lastEndWasFF = false;
		// A manually ended match is marked as handled so it is never retried. A non-client unlocks
		// betting, clears bets and reports one case: tournament match, then bets, then plain.
		if (!finished) {
			if (!Network.isClient) {
				SendChatSystemLine(
					"^4[STATY-DIAG] ^0Mecz uznany za recznie zakonczony - NIE zapisano. scoreLimit=" +
					(GameManager.instance != null ? GameManager.instance.scoreLimit : -1) + " timeLimit=" +
					(GameManager.instance != null ? GameManager.instance.timeLimit : -1) + " czas=" +
					time.ToString("0") + "s wynik=" + redScore + ":" + blueScore);
			}
			matchRecordedInSession = true;
			if (!Network.isClient) {
				typerBettingLocked = false;
				bool bhadBets = (currentMatchBets != null && currentMatchBets.Count > 0);
				if (bhadBets) currentMatchBets.Clear();
				if (tourneyState == 2 && tourneyActiveMatchIdx >= 0) {
					SendChatSystemLine("^1[TURNIEJ] ^0Mecz zakończony ręcznie przed limitem — wynik NIE został zaliczony do drabinki ani Typera!");
				} else if (bhadBets) {
					SendChatSystemLine("^4[TYPER] ^0Mecz zakończony ręcznie przed limitem — wynik nie został zaliczony, kupony anulowane.");
				} else {
					SendChatSystemLine("^4[STATY] ^0Mecz zakończony ręcznie przed limitem — wynik nie został zaliczony.");
				}
				BroadcastTyperTournamentState();
			}
			return;
		}

		if (roomStatsMap == null) roomStatsMap = new Dictionary<string, RoomPlayerStats>();
		if (roomStatsList == null) roomStatsList = new List<RoomPlayerStats>();
		if (careerStatsMap == null) careerStatsMap = new Dictionary<string, RoomPlayerStats>();
		if (careerStatsList == null) careerStatsList = new List<RoomPlayerStats>();

		// Runs CountStats first unless rankingsDone is already set.
		if (!rankingsDone) CountStats();

		// One aggregate per normalized nick; several CStatPlayer entries with the same key are
		// summed into one.
		Dictionary<string, MatchPlayerAgg> matchAgg = new Dictionary<string, MatchPlayerAgg>();
		for (int i = 0; i < statPlayers.length; i++) {
			CStatPlayer cp = statPlayers[i] as CStatPlayer;
			if (cp == null) continue;
			string nickKey = NormalizeNickKey(cp.nick);
			if (String.IsNullOrEmpty(nickKey)) continue;

			MatchPlayerAgg agg;
			if (!matchAgg.TryGetValue(nickKey, out agg)) {
				agg = new MatchPlayerAgg();
				agg.nick = cp.nick;
				agg.countryCode = cp.countryCode;
				agg.flagTexture = cp.flagTexture;
				agg.mainTeam = cp.team;
				agg.mainTeamTime = -1f;
				matchAgg[nickKey] = agg;
			}
			// The last entry's nick wins, and country and flag take the last non-empty value.
			agg.nick = cp.nick;
			if (!String.IsNullOrEmpty(cp.countryCode)) agg.countryCode = cp.countryCode;
			if (cp.flagTexture != null) agg.flagTexture = cp.flagTexture;
			// The main team is the team of the entry with the most time, and the later entry wins
			// ties. For 200s on Red then 300s on Blue it is Blue; the initial -1 lets the first
			// entry always set it.
			if (cp.time >= agg.mainTeamTime) {
				agg.mainTeamTime = cp.time;
				agg.mainTeam = cp.team;
			}
			agg.goals += cp.goals;
			agg.assists += cp.assists;
			agg.ownGoals += cp.ownGoals;
			agg.kicks += cp.kicks;
			agg.accurateKicks += cp.accurateKicks;
			agg.ballSteals += cp.ballSteals;
			agg.ballLosses += cp.ballLosses;
			agg.ballReceptions += cp.ballReceptions;
			agg.possessionTime += cp.possessionTime;
			agg.distance += cp.distance;
			agg.playTime += cp.time;
			agg.points += cp.bestPoints;
			// The rating is weighted by time, and entries of 0.1s or less weigh 1. Ratings 7 over
			// 300s and 5 over 100s average (2100+500)/400 = 6.5.
			float w = cp.time > 0.1f ? cp.time : 1.0f;
			agg.ratingWeightedSum += ComputeMatchRating(cp) * w;
			agg.ratingWeight += w;
		}

		// No usable nick was found, so nothing is recorded and the flag stays unset.
		if (matchAgg.Count == 0) return;

		int redCount = 0;
		int blueCount = 0;
		foreach (var kvTeam in matchAgg) {
			if (kvTeam.Value.mainTeam == Team.Red) redCount++; else if (kvTeam.Value.mainTeam == Team.Blue) blueCount++;
		}
		// Each side needs at least one player whose main team it is; otherwise the match is marked
		// handled but not saved.
		if (redCount == 0 || blueCount == 0) {
			matchRecordedInSession = true;
			if (!Network.isClient) {
				SendChatSystemLine("^4[STATY] ^0Mecz bez przeciwnika – wynik nie został zapisany.");
			}
			return;
		}

		string bestKey = String.Empty;
		float bestRating = -1.0f;
		float bestPoints = -999999.0f;
		foreach (var kvRating in matchAgg) {
			MatchPlayerAgg stRating = kvRating.Value;
			stRating.matchRating = stRating.ratingWeight > 0 ? stRating.ratingWeightedSum / stRating.ratingWeight : 6.0f;
			// matchPoints = goals*10 + assists*6 + rating*0.5; 2 goals, 1 assist and rating 7.0
			// give 20+6+3.5 = 29.5.
			stRating.matchPoints = stRating.goals * 10 + stRating.assists * 6 + stRating.matchRating * 0.5f;
		}
		foreach (var kv in matchAgg) {
			MatchPlayerAgg st = kv.Value;
			st.matchRating = st.ratingWeight > 0 ? st.ratingWeightedSum / st.ratingWeight : 6.0f;
			// A rating more than 0.005 above the best wins outright; within 0.005 the higher
			// summed bestPoints wins. Ratings 7.003 with 40 points and 7.000 with 30 points pick
			// the 40.
			if (st.matchRating > bestRating + 0.005f || (Mathf.Abs(st.matchRating - bestRating) <= 0.005f && st.points > bestPoints)) {
				bestRating = st.matchRating;
				bestPoints = st.points;
				bestKey = kv.Key;
			}
		}

		// Room tables take the match first, then career entries are merged by nick and the room
		// match count rises.
		ApplyMatchToCollection(matchAgg, bestKey, roomStatsMap, roomStatsList);
		MergeCareerEntriesByNick();
		roomMatchesPlayed++;

		float mvpPts = 0;
		string keyLocal = NormalizeLocalKey();
		MatchPlayerAgg aggLocal;
		// When the local player is not in the match, 0 is compared against the stored best.
		if (!String.IsNullOrEmpty(keyLocal) && matchAgg.TryGetValue(keyLocal, out aggLocal)) {
			mvpPts = aggLocal.matchPoints;
		}
		if (mvpPts > localProfileBestPoints) {
			localProfileBestPoints = mvpPts;
		}

		// Set before the later steps, so a failure there cannot cause the match to be applied
		// twice.
		matchRecordedInSession = true;
		SortStatsList(roomStatsList);
		RecordMatchToPersonalHistory(matchAgg, bestKey);

		// Random mode: serwer zapisuje patch z wynikiem meczu i konczy tryb.
		if (Network.isServer)
		{
			// The server stores a score payload due 3 seconds later on the real-time clock, then
			// ends the random mode.
			if (randomPendingMatch || IsRandomyModeActive())
			{
				randomPatchPayload = "RND2|" + redScore + "|" + blueScore;
				randomPatchAt = Time.realtimeSinceStartup + 3.0f;
				RandomyEndMode();
			}
		}

		// Career is synced from the profile before it is sorted (RecordMatchToPersonalHistory has
		// already added the tournament totals).
		SyncProfileIntoCareerList();
		SortStatsList(careerStatsList);

		if (!Network.isClient && hostAutoAnnounce) AnnounceMatchSummaryToChat(matchAgg, bestKey);

		// Only a host or server settles betting and tournaments; winnerName is the best player's
		// display nick, or empty when no best key exists.
		if (!Network.isClient) {
			string winnerName = String.Empty;
			MatchPlayerAgg aggW;
			if (!String.IsNullOrEmpty(bestKey) && matchAgg.TryGetValue(bestKey, out aggW)) winnerName = aggW.nick;
			OnMatchFinishedTyperAndTourney(redScore, blueScore, bestKey, winnerName, matchAgg);
		}
	}

	private void SortRoomStats() {
		// Both lists use the same sort, so a column change reorders room and career tables
		// together.
		SortStatsList(roomStatsList);
		SortStatsList(careerStatsList);
	}

	private void InitRoomStatsStyles() {
		// If any one of these fields is null, every texture and style below is recreated.
		if (rmHdrBtnStyle != null && rmRowOddTex != null && rmToastStyle != null && rmBarWinTex != null && rmChartGoldTex != null && rmBadgeStyle != null) return;
		rmHeaderTex = StMakeTex(2, 2, new Color(0.11f, 0.22f, 0.34f, 0.95f));
		rmRowOddTex = StMakeTex(2, 2, new Color(0.11f, 0.13f, 0.18f, 0.92f));
		rmRowEvenTex = StMakeTex(2, 2, new Color(0.08f, 0.10f, 0.14f, 0.92f));

		rmNickHoverTex = StMakeTex(2, 2, new Color(0.16f, 0.36f, 0.56f, 0.55f));
		rmCardBoxTex = StMakeTex(2, 2, new Color(0.10f, 0.13f, 0.19f, 0.95f));
		rmKpiBoxTex = StMakeTex(2, 2, new Color(0.12f, 0.17f, 0.26f, 0.96f));
		rmToastTex = StMakeTex(2, 2, new Color(0.05f, 0.48f, 0.36f, 0.96f));

		// Paski i słupki wykresów
		rmBarBgTex = StMakeTex(2, 2, new Color(0.15f, 0.18f, 0.25f, 1.0f));
		rmBarLeftTex = StMakeTex(2, 2, new Color(0.18f, 0.7f, 0.96f, 1.0f)); // Niebieski
		rmBarRightTex = StMakeTex(2, 2, new Color(0.95f, 0.42f, 0.48f, 1.0f)); // Czerwony
		rmBarWinTex = StMakeTex(2, 2, new Color(0.14f, 0.80f, 0.54f, 1.0f)); // Zwycięski = Zielony
		rmChartGoldTex = StMakeTex(2, 2, new Color(0.96f, 0.76f, 0.18f, 1.0f)); // Złoty
		rmChartGridTex = StMakeTex(2, 2, new Color(0.32f, 0.40f, 0.52f, 0.45f)); // Biało/szare tło pasków
		rmBadgeBgTex = StMakeTex(2, 2, new Color(0.16f, 0.24f, 0.36f, 0.96f));

		// A bare style without the skin gives a plain background strip with no font defaults.
		rmHdrBoxStyle = new GUIStyle();
		rmHdrBoxStyle.normal.background = rmHeaderTex;
		rmHdrBoxStyle.padding = new RectOffset(4, 4, 0, 0);

		rmHdrBtnStyle = new GUIStyle(GUI.skin.label);
		rmHdrBtnStyle.fontSize = 11;
		rmHdrBtnStyle.fontStyle = FontStyle.Bold;
		rmHdrBtnStyle.alignment = TextAnchor.MiddleCenter;
		rmHdrBtnStyle.richText = true;
		rmHdrBtnStyle.normal.textColor = new Color(0.75f, 0.92f, 1.0f, 1.0f);
		rmHdrBtnStyle.hover.textColor = Color.white;

		rmCellLeftStyle = new GUIStyle(GUI.skin.label);
		rmCellLeftStyle.fontSize = 12;
		rmCellLeftStyle.alignment = TextAnchor.MiddleLeft;
		rmCellLeftStyle.richText = true;
		rmCellLeftStyle.normal.textColor = Color.white;

		rmCellCenterStyle = new GUIStyle(GUI.skin.label);
		rmCellCenterStyle.fontSize = 12;
		rmCellCenterStyle.alignment = TextAnchor.MiddleCenter;
		rmCellCenterStyle.richText = true;
		rmCellCenterStyle.normal.textColor = Color.white;

		rmCellRightStyle = new GUIStyle(GUI.skin.label);
		rmCellRightStyle.fontSize = 12;
		rmCellRightStyle.alignment = TextAnchor.MiddleRight;
		rmCellRightStyle.richText = true;
		rmCellRightStyle.normal.textColor = Color.white;

		rmSmallCenterStyle = new GUIStyle(GUI.skin.label);
		rmSmallCenterStyle.fontSize = 10;
		rmSmallCenterStyle.alignment = TextAnchor.MiddleCenter;
		rmSmallCenterStyle.richText = true;
		rmSmallCenterStyle.normal.textColor = new Color(0.82f, 0.88f, 0.96f, 1.0f);

		rmNickBtnStyle = new GUIStyle(GUI.skin.label);
		rmNickBtnStyle.fontSize = 12;
		rmNickBtnStyle.alignment = TextAnchor.MiddleLeft;
		rmNickBtnStyle.richText = true;
		rmNickBtnStyle.normal.textColor = Color.white;
		// The hover background makes nick labels read as clickable.
		rmNickBtnStyle.hover.background = rmNickHoverTex;
		rmNickBtnStyle.hover.textColor = new Color(0.75f, 0.96f, 1.0f, 1.0f);
		rmNickBtnStyle.padding = new RectOffset(3, 3, 0, 0);

		rmRowOddStyle = new GUIStyle();
		rmRowOddStyle.normal.background = rmRowOddTex;
		rmRowOddStyle.padding = new RectOffset(4, 4, 2, 2);
		rmRowEvenStyle = new GUIStyle();
		rmRowEvenStyle.normal.background = rmRowEvenTex;
		rmRowEvenStyle.padding = new RectOffset(4, 4, 2, 2);

		rmCardBoxStyle = new GUIStyle();
		rmCardBoxStyle.normal.background = rmCardBoxTex;
		rmCardBoxStyle.padding = new RectOffset(9, 9, 7, 7);

		rmKpiBoxStyle = new GUIStyle();
		rmKpiBoxStyle.normal.background = rmKpiBoxTex;
		rmKpiBoxStyle.padding = new RectOffset(6, 6, 5, 5);

		rmBadgeStyle = new GUIStyle(GUI.skin.box);
		rmBadgeStyle.normal.background = rmBadgeBgTex;
		rmBadgeStyle.fontSize = 11;
		rmBadgeStyle.fontStyle = FontStyle.Bold;
		rmBadgeStyle.alignment = TextAnchor.MiddleCenter;
		rmBadgeStyle.richText = true;
		rmBadgeStyle.normal.textColor = Color.white;
		rmBadgeStyle.padding = new RectOffset(8, 8, 3, 3);
		rmBadgeStyle.margin = new RectOffset(2, 4, 2, 2);

		rmToastStyle = new GUIStyle(GUI.skin.box);
		rmToastStyle.normal.background = rmToastTex;
		rmToastStyle.fontSize = 13;
		rmToastStyle.fontStyle = FontStyle.Bold;
		rmToastStyle.alignment = TextAnchor.MiddleCenter;
		rmToastStyle.richText = true;
		rmToastStyle.normal.textColor = Color.white;
		rmToastStyle.padding = new RectOffset(14, 14, 6, 6);
	}

	// Klikalny nagłówek z oznaczeniem aktywnej kolumny (▲/▼)
	private void DrawSortHeaderButton(string title, int colIndex, float width) {
		string mark = "";
		// The cyan ▼ marks descending order on the active column, and ▲ marks ascending.
		if (roomSortColumn == colIndex) mark = roomSortDesc ? "<color=#00E5FF>▼</color>" : "<color=#00E5FF>▲</color>";
		if (GUILayout.Button(title + mark, rmHdrBtnStyle, GUILayout.Width(width), GUILayout.Height(26f))) {
			// Clicking the active column flips its direction; a new column starts descending, and
			// both lists are re-sorted at once.
			if (roomSortColumn == colIndex) roomSortDesc = !roomSortDesc;
			else { roomSortColumn = colIndex; roomSortDesc = true; }
			SortRoomStats();
		}
	}
}
