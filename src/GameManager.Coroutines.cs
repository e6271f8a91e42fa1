/*
 * Handles goal scoring in a coroutine that runs on every peer. It throws the players into the air,
 * adds one point, or two while the bonus mode is active, and picks the scorer from each team's
 * last toucher. It then either ends the match or starts the after-goal pause. Only the server
 * sends chat lines, sound and scorer RPCs, and score and time syncs. Other coroutines send shirts,
 * set the stadium state, cycle the ball colour, greet the player and download a team's two shirt
 * textures, reporting progress as PlayerPrefs strings.
 */
using UnityEngine;
using System.Collections;

public partial class GameManager : MonoBehaviour {

	public virtual IEnumerator AddScore(Team team){
		// The guard means goal triggers during the after-goal or after-game phase score nothing;
		// only the play state counts.
		if (!isAfterGoal && !isAfterGame && gameStatus == GameStatus.Play){
			afterGoalTimer = 0;
			isAtCenter = false;

			for (int a=0; a < players.Length; a++){
				if (players[a] != null && players[a].exist == true && players[a].@object != null){
					Rigidbody rigidbodyObject = players[a].@object.GetComponent(typeof(Rigidbody)) as Rigidbody;
					if (rigidbodyObject != null){
						// Each live player gets an upward speed of 22 with up to 10 units of
						// random sideways drift, plus a random impulse spin.
						rigidbodyObject.velocity = new Vector3(Random.Range(-10f, 10f),22,Random.Range(-10f, 10f));
						rigidbodyObject.AddTorque(Random.insideUnitSphere * 2000, ForceMode.Impulse);
					}
				}
			}

			if (!Network.isClient && !ReplayManager.instance.isPlaying){
				// Points are 2 in mode 2 while the bonus is active, matching the extra point added
				// below; this is read before that block clears the flag. Stats skip clients and
				// replay playback.
				int goalPoints = (currentGameMode == 2 && isGoldRushActive) ? 2 : 1;
				if (StatsManager.instance != null) StatsManager.instance.AddGoal(team, goalPoints);
			}

			if (team == Team.Red){
				scoreRed += 1;

				// --- ZASADA GORĄCZKI ZŁOTA ---
				if (currentGameMode == 2 && isGoldRushActive){
					scoreRed += 1; // DODATKOWY PUNKT
					AddCommandToChatAtServer("^3[GORĄCZKA ZŁOTA] EXTRA PUNKT DLA CZERWONYCH!");
					// Clearing the flag limits the bonus to one goal, and modeTimer gets a new
					// random 20–45 value. Example: Red at 3 scores with the bonus active and ends
					// at 5.
					isGoldRushActive = false;
					goldRushNoticeTimer = 2.5f;
					modeTimer = Random.Range(20f, 45f);
				}
				// ----------------------------
				
				lastGoalRed = true; 
				// The scorer is the team's last toucher, else the other team's last toucher with
				// an own-goal suffix, else a single space so the name is still non-empty and gets
				// sent.
				if (!string.IsNullOrEmpty(lastTouchPlayerRedName))
					scorerName = lastTouchPlayerRedName;
				else if (!string.IsNullOrEmpty(lastTouchPlayerBlueName))
					scorerName = lastTouchPlayerBlueName + " (sam.";
				else
					scorerName = " ";
			}
			else if (team == Team.Blue){
				scoreBlue += 1;

				// --- ZASADA GORĄCZKI ZŁOTA ---
				if (currentGameMode == 2 && isGoldRushActive){
					scoreBlue += 1; // DODATKOWY PUNKT
					AddCommandToChatAtServer("^3[GORĄCZKA ZŁOTA] EXTRA PUNKT DLA NIEBIESKICH!");
					isGoldRushActive = false;
					goldRushNoticeTimer = 2.5f;
					modeTimer = Random.Range(20f, 45f);
				}
				// ----------------------------

				lastGoalRed = false;
				if (!string.IsNullOrEmpty(lastTouchPlayerBlueName))
					scorerName = lastTouchPlayerBlueName;
				else if (!string.IsNullOrEmpty(lastTouchPlayerRedName))
					scorerName = lastTouchPlayerRedName + " (sam.";
				else
					scorerName = " ";
			}

			/*audio*/
			if (AudioManager.instance && AudioManager.instance.soundCheer){
				AudioManager.instance.PlaySound(AudioManager.instance.soundCheer, Vector3.zero, 1);
			}

			/*check end of the game*/
			if (scoreLimit > 0 && (scoreRed >= scoreLimit || scoreBlue >= scoreLimit)){
				isAfterGoal = false;
				isAfterGame = true;
				afterGameTimer = 0;
				if (AudioManager.instance && AudioManager.instance.soundWhistle){
					AudioManager.instance.PlaySound(AudioManager.instance.soundWhistle, Vector3.zero, 1);
				}
				if (Network.isServer){
					NetworkManager.instance.GetComponent<NetworkView>().RPC("U", RPCMode.Others, 3, Vector3.zero, 1f);
					string winText = "";
					// Any result where Red is not ahead credits Blue.
					if (scoreRed > scoreBlue) winText = "^1CZERWONI " + GetTranslationEnglish(225, "^0ZDOMINOWALI ^3NIEBIESKICH!");
					else winText = "^3NIEBIESCY " + GetTranslationEnglish(225, "^0ZDOMINOWALI^1CZERWONYCH!");
					AddCommandToChatAtServer(winText);
					// The coroutine waits 1.5 s before reading stats, so EndGame on the next line
					// runs first.
					StartCoroutine(AddToChatManOfTheMatch()); // KRĄŻEK DO KORZYŚCI
					StatsManager.instance.EndGame(); // ZAPIS STATYSTYK

					if (!string.IsNullOrEmpty(scorerName) && NetworkManager.instance != null)
						NetworkManager.instance.GetComponent<NetworkView>().RPC("X", RPCMode.Others, scorerName);
				}

				// Score and time are synced on every peer at the end of the match, unlike the
				// normal-goal branch, which syncs only on the server.
				SyncScores();
				SyncTime();
			}
			else{
				/* --- NORMALNY GOL W TRAKCIE MECZU --- */
				isAfterGoal = true;
				if (AudioManager.instance && AudioManager.instance.soundWhistle){
					AudioManager.instance.PlaySound(AudioManager.instance.soundWhistle, Vector3.zero, 1);
				}
				if (Network.isServer){
					string goalInfo = (team == Team.Red) ? "^1CZERWONY GOL!" : "^3NIEBIESKI GOL!";
					if (!string.IsNullOrEmpty(scorerName)){
						// Otherwise one of the nine phrases is picked at random, because the
						// integer Random.Range excludes its upper bound.
						if (scorerName.Contains(" (sam.") || scorerName.Contains("^0Samobój") || scorerName.Contains("Agent")){ // contains own-goal suffix, Samobój or Agent
							goalInfo += " Rywale dziękują graczowi: " + scorerName + "!";
						}else{
							string[] goalPhrases = new string[] { "^0ALE URWAŁ!", "^0CO ZA STRZAŁ!", "^0BRAMKARZ PŁACZE!", "^0RYWALE W STRACHU!", "^0PETARA", "^0TWIERDZA KŁODZKO", "^0ALE TO BYŁO DOBRE!", "^0PRZYJEBAŁ", "^0STADION OSZALAŁ!" };
							goalInfo += " (" + scorerName + ") - " + goalPhrases[Random.Range(0, goalPhrases.Length)];
						}
					}
					AddCommandToChatAtServer(goalInfo);
					NetworkManager.instance.GetComponent<NetworkView>().RPC("U", RPCMode.Others, 4, Vector3.zero, 1f);

					if (!string.IsNullOrEmpty(scorerName) && NetworkManager.instance != null)
						NetworkManager.instance.GetComponent<NetworkView>().RPC("X", RPCMode.Others, scorerName);

					SyncScores();
					SyncTime();

					// --- ZASADA DRIBLINGU ---
					if (currentGameMode == 3){
						if (ReplayManager.instance == null || !ReplayManager.instance.isPlaying){
							// In mode 3 the ball is placed again after each goal, except during
							// replay.
							RandomBallAfterGoal();
						}
					}
				}
			}
			
			// The score state goes into the replay whenever recording is on, on any peer.
			if (ReplayManager.instance.isRecording) RecordScoreState();
		}
		// All work happens before this single yield; it exists so the method can run as a
		// coroutine.
		yield return null;
	}

	public virtual IEnumerator SyncShirts(){
		// Red is sent as index 0 and Blue as 1, one second apart; the last argument is 1 for the
		// first shirt set, else 2.
		NetworkManager.instance.GetComponent<NetworkView>().RPC("B", RPCMode.Others, 0, GameManager.instance.teamRedShirtCode, (GameManager.instance.teamRedShirtFirstSet) ? 1 : 2);
		yield return new WaitForSeconds(1);
		NetworkManager.instance.GetComponent<NetworkView>().RPC("B", RPCMode.Others, 1, GameManager.instance.teamBlueShirtCode, (GameManager.instance.teamBlueShirtFirstSet) ? 1 : 2);
	}

	public virtual IEnumerator ChangeRealStadiumState(RealStadiumState st, bool red){
		realStadiumState = st;
		realStadiumStateRed = red;
		yield return null;
	}

	IEnumerator AnimateNeonBall(GameObject ball){
		while (ball != null){
			Renderer rend = ball.GetComponent<Renderer>();
			if (rend != null && rend.material != null){
				// Dynamiczna zmiana koloru przez cały widmowy cykl (tęcza)
				float hue = (Time.time * 0.04f) % 1f;
				rend.material.color = Color.HSVToRGB(hue, 0.65f, 0.85f);
			}
			yield return new WaitForSeconds(0.05f);
		}
	}

	IEnumerator ShowWelcomeMessage(){
		yield return new WaitForSeconds(0.75f);
		// No greeting is shown in shirt preview or replay. Without a MenuGame, the text goes to
		// the game chat line instead.
		if (shirtsPreview) yield break;
		if (ReplayManager.instance != null && ReplayManager.instance.isPlaying) yield break;

		string welcomeText = "^2Witamy w HeadGoal 2! !k - dostępne komendy";
		MenuGame menuGame = menuObject != null ? menuObject.GetComponent("MenuGame") as MenuGame : null;
		if (menuGame != null){
			menuGame.AddToChat(welcomeText, "", false, false, false);
		}else{
			AddGameChatLine(welcomeText);
		}
	}


	public virtual IEnumerator LoadLocalTeamShirtsFromWebAndSetThem(bool red, string teamShirtsCode){
		string statusObjectName = red ? "localRedShirtStatus" : "localBlueShirtStatus";
		// Each step writes a status message under a per-team PlayerPrefs key and saves it at once.
		// The code must be exactly four characters.
		if (string.IsNullOrEmpty(teamShirtsCode) || teamShirtsCode.Length != 4){
			PlayerPrefs.SetString(statusObjectName, "Wpisz dokładnie 4 litery lub cyfry.");
			PlayerPrefs.Save();
			yield break;
		}

		PlayerPrefs.SetString(statusObjectName, "Szyfrowanie i pobieranie kodu " + teamShirtsCode + "...");
		PlayerPrefs.Save();

		string encoded = StaticVariables.CipherCode(teamShirtsCode);
		if (string.IsNullOrEmpty(encoded)){
			PlayerPrefs.SetString(statusObjectName, "Nie udało się przekształcić kodu.");
			PlayerPrefs.Save();
			yield break;
		}

		string imageDomain = "https://game.example";
		try { if (!string.IsNullOrEmpty(StaticVariables.domain3D)) imageDomain = StaticVariables.domain3D; } catch { }
		// Trimming a trailing slash keeps a single slash before the path.
		if (imageDomain.EndsWith("/")) imageDomain = imageDomain.Substring(0, imageDomain.Length - 1);

		string url1 = imageDomain + "/teams_/uploads/" + encoded + "_1.png";
		string url2 = imageDomain + "/teams_/uploads/" + encoded + "_2.png";

		Texture2D tex1 = null;
		Texture2D tex2 = null;

		WWW w1 = new WWW(url1);
		yield return w1;
		// A download counts only with no error and a width above 8 pixels; narrower images are
		// treated as missing.
		tex1 = ShirtTexture(w1);
		if (tex1 != null) tex1.wrapMode = TextureWrapMode.Repeat;

		WWW w2 = new WWW(url2);
		yield return w2;
		tex2 = ShirtTexture(w2);
		if (tex2 != null) tex2.wrapMode = TextureWrapMode.Repeat;

		// If only one image arrives, it fills both sets; the load fails only when both are
		// missing.
		if (tex2 == null && tex1 != null) tex2 = tex1;
		if (tex1 == null && tex2 != null) tex1 = tex2;

		if (tex1 == null){
			PlayerPrefs.SetString(statusObjectName, "Nie znaleziono koszulki dla kodu " + teamShirtsCode + " (" + encoded + ").");
			PlayerPrefs.Save();
			yield break;
		}

		// The textures and flags are set before the players change, because ChangeHeroShirt is
		// called with only the team flag.
		if (red){
			teamRedShirtTexture1 = tex1;
			teamRedShirtTexture2 = tex2;
			teamRedShirtColorsDone = true;
			teamRedShirtFirstSet = true;
		}else{
			teamBlueShirtTexture1 = tex1;
			teamBlueShirtTexture2 = tex2;
			teamBlueShirtColorsDone = true;
			teamBlueShirtFirstSet = true;
		}

		int changed = 0;
		if (players != null){
			for (int i = 0; i < players.Length; i++){
				if (players[i] != null && players[i].exist == true && players[i].@object != null){
					bool match = (red && players[i].team == Team.Red) || (!red && players[i].team == Team.Blue);
					if (match){
						GameObject hero = players[i].@object;
						Hero h = hero.GetComponent<Hero>();
						// The shirt goes on the Hero's model object, else a child named heroModel,
						// else the root object.
						if (h != null && h.heroModelObject != null) hero = h.heroModelObject;
						else {
							Transform child = hero.transform.Find("heroModel");
							if (child != null) hero = child.gameObject;
						}
						ChangeHeroShirt(hero, red);
						changed++;
					}
				}
			}
		}
		// The final status reports how many players were updated.
		ChangeColumnsColor(red);

		PlayerPrefs.SetString(statusObjectName, "Załadowano " + teamShirtsCode + " (" + encoded + "). Zaktualizowani gracze: " + changed);
		PlayerPrefs.Save();
	}
}
