/*
 * Runs the match-side parts of a networked game: scoring goals, ending the match, loading team
 * shirt textures, chat messages and the ball's colour. OnGoalScored launches the players, updates
 * scores and stats, then either ends the match (which starts AddToChatManOfTheMatch) or starts the
 * after-goal pause, and tells clients through NetworkView RPCs. Both shirt loaders download two
 * PNGs for a code, each using the other if only one arrives, store them in the team texture fields
 * and reskin that team's spawned players. Most network messages are sent only when
 * Network.isServer is true, so clients mostly react to RPCs.
 */
using UnityEngine;
using System;
using System.Collections;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// All work happens before the single yield, so the whole goal is handled inside the
    /// StartCoroutine call. The guard drops a second trigger during an after-goal or after-game
    /// pause, so one goal is never counted twice.
    /// </summary>
    public virtual IEnumerator OnGoalScored(Team team)
    {
        if (!isAfterGoal && !isAfterGame && gameStatus == GameStatus.Play)
        {
            afterGoalTimer = 0f;
            isAtCenter = false;

            // Each live player is thrown upward at 22 units/s with a random horizontal push of up
            // to 10 each way, and gets a random spin impulse; null or non-existing slots are
            // skipped.
            for (int i = 0; i < players.Length; i++)
            {
                if (players[i] == null || !players[i].exist || players[i].@object == null)
                    continue;

                Rigidbody body = players[i].@object.GetComponent<Rigidbody>();
                if (body != null)
                {
                    body.velocity = new Vector3(UnityEngine.Random.Range(-10f, 10f), 22f, UnityEngine.Random.Range(-10f, 10f));
                    body.AddTorque(UnityEngine.Random.insideUnitSphere * 2000f, ForceMode.Impulse);
                }
            }

            // Stats are recorded only on the server or in an offline game, and never while a
            // replay is playing. The score fields below still change on every machine.
            if (!Network.isClient && !ReplayManager.instance.isPlaying)
            {
                // A goal is worth 2 only in mode 2 while gold rush is active; otherwise it is
                // worth 1, matching the extra point added below.
                int goalValue = (currentGameMode == 2 && isGoldRushActive) ? 2 : 1;
                if (StatsManager.instance != null)
                    StatsManager.instance.AddGoal(team, goalValue);
            }

            if (team == Team.Red)
            {
                scoreRed = scoreRed + 1;
                // Gold rush is used up by the goal it doubles. Example: red has 3, gold rush is
                // active, red scores, so scoreRed goes 3 → 4 → 5, the flag clears, the notice
                // timer is set to 2.5 and modeTimer is re-rolled between 20 and 45.
                if (currentGameMode == 2 && isGoldRushActive)
                {
                    scoreRed = scoreRed + 1;
                    AddCommandToChatAtServer("^3[GORĄCZKA ZŁOTA] EXTRA PUNKT DLA CZERWONYCH!");
                    isGoldRushActive = false;
                    goldRushNoticeTimer = 2.5f;
                    modeTimer = UnityEngine.Random.Range(20f, 45f);
                }
                lastGoalRed = true;
                // Credit goes to the scoring team's last toucher, then to the other team's last
                // toucher with a suffix, then to a single space. A space is not empty, so later
                // IsNullOrEmpty checks on scorerName still pass.
                scorerName = !string.IsNullOrEmpty(lastTouchPlayerRedName) ? lastTouchPlayerRedName : (!string.IsNullOrEmpty(lastTouchPlayerBlueName) ? lastTouchPlayerBlueName + " (sam." : " ");
            }
            else if (team == Team.Blue)
            {
                scoreBlue = scoreBlue + 1;
                if (currentGameMode == 2 && isGoldRushActive)
                {
                    scoreBlue = scoreBlue + 1;
                    AddCommandToChatAtServer("^3[GORĄCZKA ZŁOTA] EXTRA PUNKT DLA NIEBIESKICH!");
                    isGoldRushActive = false;
                    goldRushNoticeTimer = 2.5f;
                    modeTimer = UnityEngine.Random.Range(20f, 45f);
                }
                lastGoalRed = false;
                scorerName = !string.IsNullOrEmpty(lastTouchPlayerBlueName) ? lastTouchPlayerBlueName : (!string.IsNullOrEmpty(lastTouchPlayerRedName) ? lastTouchPlayerRedName + " (sam." : " ");
            }

            if (AudioManager.instance && AudioManager.instance.soundCheer)
                AudioManager.instance.PlaySound(AudioManager.instance.soundCheer, Vector3.zero, 1f);

            // A scoreLimit of 0 or less turns off the match end, so play always goes to the
            // after-goal branch. With gold rush, a team at limit minus 2 can also finish the match
            // with one goal.
            if (scoreLimit > 0 && (scoreRed >= scoreLimit || scoreBlue >= scoreLimit))
            {
                isAfterGoal = false;
                isAfterGame = true;
                afterGameTimer = 0f;
                if (AudioManager.instance && AudioManager.instance.soundWhistle)
                    AudioManager.instance.PlaySound(AudioManager.instance.soundWhistle, Vector3.zero, 1f);

                if (Network.isServer)
                {
                    // The RPC arguments are passed through as they are; the same "U" call with 4
                    // is sent for an ordinary goal below.
                    NetworkManager.instance.GetComponent<NetworkView>().RPC("U", RPCMode.Others, new object[] { 3, Vector3.zero, 1f });
                    // The winner is chosen by strict comparison, so any case that is not a red
                    // lead gets the blue message.
                    string endMessage = scoreRed > scoreBlue
                        ? "^1CZERWONI " + GetTranslationEnglish(225, "^0ZDOMINOWALI ^3NIEBIESKICH!")
                        : "^3NIEBIESCY " + GetTranslationEnglish(225, "^0ZDOMINOWALI^1CZERWONYCH!");
                    AddCommandToChatAtServer(endMessage);
                    // The coroutine runs to its first wait before returning, so it reads
                    // StatsManager only after EndGame on the next line has been called.
                    StartCoroutine(AddToChatManOfTheMatch());
                    StatsManager.instance.EndGame();
                    if (!string.IsNullOrEmpty(scorerName) && NetworkManager.instance != null)
                        NetworkManager.instance.GetComponent<NetworkView>().RPC("X", RPCMode.Others, new object[] { scorerName });
                }

                // At match end, scores and time are synced on every peer, not only on the server.
                SyncScores();
                SyncTime();
            }
            else
            {
                isAfterGoal = true;
                if (AudioManager.instance && AudioManager.instance.soundWhistle)
                    AudioManager.instance.PlaySound(AudioManager.instance.soundWhistle, Vector3.zero, 1f);

                if (Network.isServer)
                {
                    string goalMessage = team == Team.Red ? "^1CZERWONY GOL!" : "^3NIEBIESKI GOL!";
                    if (!string.IsNullOrEmpty(scorerName))
                    {
                        // An own goal (the " (sam." mark set above) and these names get a thank-you
                        // line instead of a random shout.
                        if (scorerName.Contains(" (sam.") || scorerName.Contains("Agent"))
                        {
                            goalMessage = goalMessage + " Rywale dziękują graczowi: " + scorerName + "!";
                        }
                        else
                        {
                            string[] shouts = new string[] { "^0ALE URWAŁ!", "^0CO ZA STRZAŁ!", "^0BRAMKARZ PŁACZE!", "^0RYWALE W STRACHU!", "^0PETARA", "^0TWIERDZA KŁODZKO", "^0ALE TO BYŁO DOBRE!", "^0PRZYJEBAŁ", "^0STADION OSZALAŁ!" };
                            // The shout index runs from 0 to shouts.Length - 1, because the int
                            // Range overload excludes its upper bound.
                            goalMessage = goalMessage + " (" + scorerName + ") - " + shouts[UnityEngine.Random.Range(0, shouts.Length)];
                        }
                    }
                    AddCommandToChatAtServer(goalMessage);

                    NetworkManager.instance.GetComponent<NetworkView>().RPC("U", RPCMode.Others, new object[] { 4, Vector3.zero, 1f });
                    if (!string.IsNullOrEmpty(scorerName) && NetworkManager.instance != null)
                        NetworkManager.instance.GetComponent<NetworkView>().RPC("X", RPCMode.Others, new object[] { scorerName });
                    SyncScores();
                    SyncTime();
                    // A random ball after a goal is used only in mode 3, and only on the server.
                    if (currentGameMode == 3 && (ReplayManager.instance == null || !ReplayManager.instance.isPlaying))
                        RandomBallAfterGoal();
                }
            }

            // The score state is saved to the replay whenever recording, both after a goal and at
            // match end.
            if (ReplayManager.instance.isRecording)
                RecordScoreState();
        }

        yield return null;
    }

    /// <summary>
    /// Sends the red code, waits one second, then sends the blue code. The values are read from
    /// GameManager.instance, and the third argument is 1 or 2 depending on each team's FirstSet
    /// flag.
    /// </summary>
    private IEnumerator FullShirtRefresh()
    {
        NetworkManager.instance.GetComponent<NetworkView>().RPC("B", RPCMode.Others, new object[] { 0, GameManager.instance.teamRedShirtCode, GameManager.instance.teamRedShirtFirstSet ? 1 : 2 });
        yield return new WaitForSeconds(1f);
        NetworkManager.instance.GetComponent<NetworkView>().RPC("B", RPCMode.Others, new object[] { 1, GameManager.instance.teamBlueShirtCode, GameManager.instance.teamBlueShirtFirstSet ? 1 : 2 });
    }

    /// <summary>
    /// Stores the state and which side it belongs to, then ends one frame later.
    /// </summary>
    private IEnumerator ApplyRealStadiumState(RealStadiumState st, bool red)
    {
        realStadiumState = st;
        realStadiumStateRed = red;
        yield return null;
    }

    /// <summary>
    /// The downloaded shirt texture, or null when the download failed or the image is 8 pixels wide
    /// or less. WWW.texture is read once, because each read makes a new texture.
    /// </summary>
    public static Texture2D ShirtTexture(WWW www)
    {
        Texture2D texture = string.IsNullOrEmpty(www.error) ? www.texture : null;
        return (texture != null && texture.width > 8) ? texture : null;
    }

    /// <summary>
    /// Handles an empty code and a real code. An empty or null code resets the team to default
    /// shirts. A real code is downloaded, then reskins that team's players and is relayed to
    /// clients. forceShirtsSet is not read here.
    /// </summary>
    public virtual System.Collections.IEnumerator LoadTeamShirtsFromWebAndSetThem(bool red, string teamShirtsCode, int forceShirtsSet)
    {
        // The trimmed code is stored before any download, so the team keeps the code even when no
        // texture is found.
        teamShirtsCode = (teamShirtsCode ?? "").Trim();
        if (red)
            teamRedShirtCode = teamShirtsCode;
        else
            teamBlueShirtCode = teamShirtsCode;

        // An empty code clears both textures and the flags, restores default materials on that
        // team's players, sends clients the empty-code RPC and recolours the columns, without any
        // download.
        if (string.IsNullOrEmpty(teamShirtsCode))
        {
            if (red)
            {
                teamRedShirtTexture1 = null;
                teamRedShirtTexture2 = null;
                teamRedShirtColorsDone = false;
                teamRedShirtFirstSet = false;
            }
            else
            {
                teamBlueShirtTexture1 = null;
                teamBlueShirtTexture2 = null;
                teamBlueShirtColorsDone = false;
                teamBlueShirtFirstSet = false;
            }

            if (players != null)
            {
                for (int i = 0; i < players.Length; i++)
                {
                    CPlayer player = players[i];
                    if (player == null || !player.exist || player.@object == null)
                        continue;

                    bool isRedPlayer = red && player.team == Team.Red;
                    bool isBluePlayer = !red && player.team == Team.Blue;
                    if (!isRedPlayer && !isBluePlayer)
                        continue;

                    GameObject heroModel = player.@object;
                    Hero heroScript = heroModel.GetComponent<Hero>();
                    if (heroScript != null && heroScript.heroModelObject != null)
                        heroModel = heroScript.heroModelObject;
                    else
                    {
                        // A model found neither through Hero.heroModelObject nor through a child
                        // named "heroModel" stays as the player's root object.
                        Transform named = heroModel.transform.Find("heroModel");
                        if (named != null)
                            heroModel = named.gameObject;
                    }

                    RestoreDefaultHeroShirtMaterials(heroModel);
                }
            }

            if (Network.isServer && NetworkManager.instance != null)
            {
                NetworkView nv = NetworkManager.instance.GetComponent<NetworkView>();
                if (nv != null)
                    nv.RPC("B", RPCMode.Others, new object[] { red ? 0 : 1, "", 2 });
            }

            ChangeColumnsColor(red);
            yield break;
        }

        string domain = "https://shirts.example";
        try { if (!string.IsNullOrEmpty(StaticVariables.domain3D)) domain = StaticVariables.domain3D; } catch { }
        if (domain.EndsWith("/")) domain = domain.Substring(0, domain.Length - 1);

        // For code "AB12" the two files are <domain>/teams_/uploads/AB12_1.png and AB12_2.png; the
        // code goes into the path without escaping.
        string url1 = domain + "/teams_/uploads/" + teamShirtsCode + "_1.png";
        string url2 = domain + "/teams_/uploads/" + teamShirtsCode + "_2.png";
        Texture2D tex1 = null;
        Texture2D tex2 = null;

        WWW www1 = new WWW(url1);
        yield return www1;
        // A texture counts as loaded only when there is no error, it is not null and it is more
        // than 8 pixels wide.
        tex1 = ShirtTexture(www1);
        if (tex1 != null) tex1.wrapMode = TextureWrapMode.Repeat;

        WWW www2 = new WWW(url2);
        yield return www2;
        tex2 = ShirtTexture(www2);
        if (tex2 != null) tex2.wrapMode = TextureWrapMode.Repeat;

        // If only one file loaded, it is used for both sets; if neither loaded, both stay null and
        // the local file is tried.
        if (tex2 == null && tex1 != null) tex2 = tex1;
        if (tex1 == null && tex2 != null) tex1 = tex2;

        if (tex1 == null)
        {
            // Fallback: local CustomShirts folder.
            string localPath = "file://" + Application.dataPath + "/../CustomShirts/" + (red ? "red.png" : "blue.png");
            // The file is red.png or blue.png in a CustomShirts folder next to the data folder,
            // and the same texture is used for both sets.
            WWW localShirt = new WWW(localPath);
            yield return localShirt;
            tex1 = tex2 = ShirtTexture(localShirt);
            if (tex1 != null) tex1.wrapMode = TextureWrapMode.Repeat;
        }

        // When nothing loaded, the method ends with the earlier textures and flags unchanged,
        // though the code field was already replaced.
        if (tex1 == null)
            yield break;

        if (red)
        {
            teamRedShirtTexture1 = tex1;
            teamRedShirtTexture2 = tex2;
            teamRedShirtColorsDone = true;
            // Red gets FirstSet true here, blue gets false below; FullShirtRefresh turns that flag
            // into the third RPC argument.
            teamRedShirtFirstSet = true;
        }
        else
        {
            teamBlueShirtTexture1 = tex1;
            teamBlueShirtTexture2 = tex2;
            teamBlueShirtColorsDone = true;
            teamBlueShirtFirstSet = false;
        }

        // Apply both textures instantly to already-spawned players.
        if (players != null)
        {
            for (int i = 0; i < players.Length; i++)
            {
                if (players[i] == null || !players[i].exist || players[i].@object == null)
                    continue;
                bool isRedPlayer = red && players[i].team == Team.Red;
                bool isBluePlayer = !red && players[i].team == Team.Blue;
                if (!isRedPlayer && !isBluePlayer)
                    continue;

                GameObject heroModel = players[i].@object;
                Hero heroScript = heroModel.GetComponent<Hero>();
                if (heroScript != null && heroScript.heroModelObject != null)
                    heroModel = heroScript.heroModelObject;
                else
                {
                    Transform named = heroModel.transform.Find("heroModel");
                    if (named != null)
                        heroModel = named.gameObject;
                }

                // Only players of the loaded team are reskinned; the other team's players are
                // skipped by the checks above.
                ChangeHeroShirt(heroModel, red);
            }
        }

        // Tell clients to reset this team's shirt, then to load the same shirt code.
        if (Network.isServer && NetworkManager.instance != null)
        {
            NetworkView nv = NetworkManager.instance.GetComponent<NetworkView>();
            if (nv != null)
            {
                int b = red ? 0 : 1;
                // The empty-code RPC uses 2 as its third argument. The 0.5 second wait comes
                // between it and the RPC that carries the real code.
                nv.RPC("B", RPCMode.Others, new object[] { b, "", 2 });
                yield return new WaitForSeconds(0.5f);
                nv.RPC("B", RPCMode.Others, new object[] { b, teamShirtsCode, red ? 1 : 2 });
            }
        }

        // Columns are recoloured for the team on every path that reaches the end, whether or not a
        // player was updated.
        ChangeColumnsColor(red);
    }

    /// <summary>
    /// Loads shirts locally from a user-typed code and reports progress through PlayerPrefs under a
    /// status key for each team. It sends no RPC, so only this machine changes.
    /// </summary>
    public virtual System.Collections.IEnumerator LoadTeamShirtsFromCode(bool red, string teamShirtsCode)
    {
        string statusKey = red ? "localRedShirtStatus" : "localBlueShirtStatus";
        // The code must be exactly 4 characters; null, empty, or any other length only writes the
        // status message and stops.
        if (string.IsNullOrEmpty(teamShirtsCode) || teamShirtsCode.Length != 4)
        {
            PlayerPrefs.SetString(statusKey, "Wpisz dokładnie 4 litery lub cyfry.");
            PlayerPrefs.Save();
            yield break;
        }

        PlayerPrefs.SetString(statusKey, "Szyfrowanie i pobieranie kodu " + teamShirtsCode + "...");
        PlayerPrefs.Save();

        // The files are looked up by the ciphered code, not by the typed one, and both appear in
        // the status messages.
        string cipheredCode = StaticVariables.CipherCode(teamShirtsCode);
        if (string.IsNullOrEmpty(cipheredCode))
        {
            PlayerPrefs.SetString(statusKey, "Nie udało się przekształcić kodu.");
            PlayerPrefs.Save();
            yield break;
        }

        string domain = "https://shirts.example";
        try { if (!string.IsNullOrEmpty(StaticVariables.domain3D)) domain = StaticVariables.domain3D; } catch { }
        if (domain.EndsWith("/")) domain = domain.Substring(0, domain.Length - 1);

        string url1 = domain + "/teams_/uploads/" + cipheredCode + "_1.png";
        string url2 = domain + "/teams_/uploads/" + cipheredCode + "_2.png";
        Texture2D tex1 = null;
        Texture2D tex2 = null;

        WWW www1 = new WWW(url1);
        yield return www1;
        tex1 = ShirtTexture(www1);
        if (tex1 != null) tex1.wrapMode = TextureWrapMode.Repeat;

        WWW www2 = new WWW(url2);
        yield return www2;
        tex2 = ShirtTexture(www2);
        if (tex2 != null) tex2.wrapMode = TextureWrapMode.Repeat;

        // As in the web loader, one loaded file serves both sets. There is no local-folder
        // fallback here, so a miss ends with a failure status.
        if (tex2 == null && tex1 != null) tex2 = tex1;
        if (tex1 == null && tex2 != null) tex1 = tex2;

        if (tex1 == null)
        {
            PlayerPrefs.SetString(statusKey, "Nie znaleziono koszulki dla kodu " + teamShirtsCode + " (" + cipheredCode + ").");
            PlayerPrefs.Save();
            yield break;
        }

        if (red)
        {
            teamRedShirtTexture1 = tex1;
            teamRedShirtTexture2 = tex2;
            teamRedShirtColorsDone = true;
            teamRedShirtFirstSet = true;
        }
        else
        {
            teamBlueShirtTexture1 = tex1;
            teamBlueShirtTexture2 = tex2;
            teamBlueShirtColorsDone = true;
            // Both teams get FirstSet true on this path.
            teamBlueShirtFirstSet = true;
        }

        int updatedPlayers = 0;
        if (players != null)
        {
            for (int i = 0; i < players.Length; i++)
            {
                if (players[i] == null || !players[i].exist || players[i].@object == null)
                    continue;
                bool isRedPlayer = red && players[i].team == Team.Red;
                bool isBluePlayer = !red && players[i].team == Team.Blue;
                if (!isRedPlayer && !isBluePlayer)
                    continue;

                GameObject heroModel = players[i].@object;
                Hero heroScript = heroModel.GetComponent<Hero>();
                if (heroScript != null && heroScript.heroModelObject != null)
                    heroModel = heroScript.heroModelObject;
                else
                {
                    Transform named = heroModel.transform.Find("heroModel");
                    if (named != null)
                        heroModel = named.gameObject;
                }

                ChangeHeroShirt(heroModel, red);
                // The count covers only players whose shirts were changed and is shown in the
                // final status.
                updatedPlayers++;
            }
        }

        ChangeColumnsColor(red);
        PlayerPrefs.SetString(statusKey, "Załadowano " + teamShirtsCode + " (" + cipheredCode + "). Zaktualizowani gracze: " + updatedPlayers);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Waits 0.75 seconds, then posts the welcome line unless shirts are being previewed or a
    /// replay is playing.
    /// </summary>
    private IEnumerator ShowWelcomeChat()
    {
        yield return new WaitForSeconds(0.75f);

        if (shirtsPreview)
            yield break;
        if (ReplayManager.instance != null && ReplayManager.instance.isPlaying)
            yield break;

        string welcome = "^2Witamy w HeadGoal 2! !k - dostępne komendy";
        // MenuGame is looked up by its string name. If it is missing, or menuObject is null, the
        // line goes to AddGameChatLine instead.
        MenuGame g = menuObject != null ? menuObject.GetComponent("MenuGame") as MenuGame : null;
        if (g != null)
            g.AddToChat(welcome, string.Empty, false, false, false);
        else
            AddGameChatLine(welcome);
    }

    /// <summary>
    /// After 1.5 seconds, announces the first entry of bestRanking, but only when status is 1 and
    /// both the ranking and the player list are non-empty.
    /// </summary>
    public virtual System.Collections.IEnumerator AddToChatManOfTheMatch()
    {
        yield return new WaitForSeconds(1.5f);

        if (StatsManager.instance.status == 1 &&
            StatsManager.instance.bestRanking != null &&
            StatsManager.instance.bestRanking.Length > 0 &&
            StatsManager.instance.statPlayers != null &&
            StatsManager.instance.statPlayers.length > 0)
        {
            // bestRanking[0] is an index into statPlayers. If that entry is not a CStatPlayer, the
            // as-cast gives null and nothing is posted.
            CStatPlayer best = StatsManager.instance.statPlayers[StatsManager.instance.bestRanking[0]] as CStatPlayer;
            if (best != null)
                AddCommandToChatAtServer("^2KRĄŻEK MECZU: ^0" + best.nick);
        }
    }

    /// <summary>
    /// Loops until the ball is destroyed, recolouring it every 0.05 seconds; a null ball ends it at
    /// once.
    /// </summary>
    private IEnumerator RecursiveBallShineColor(GameObject ball)
    {
        if (ball == null)
            yield break;

        while (ball != null)
        {
            Renderer rend = ball.GetComponent<Renderer>();
            if (rend != null && rend.material != null)
            {
                // The hue goes up by 0.04 per second and wraps at 1, so one full colour cycle
                // takes 25 seconds. At Time.time 30 the hue is 1.2 % 1 = 0.2. Saturation and value
                // stay at 0.65 and 0.85.
                float hue = (Time.time * 0.04f) % 1f;
                rend.material.color = Color.HSVToRGB(hue, 0.65f, 0.85f);
            }

            yield return new WaitForSeconds(0.05f);
        }
    }
}
