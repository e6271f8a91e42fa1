/*
 * Draws the in-match IMGUI overlay (phase banners, score and clock, ball speed, wind gauge, chat)
 * and performs the resets and bookkeeping around match phases. DrawGameStateHUD is the entry for
 * the banners and always ends by calling DrawScoreAndTime while in Play. Several GUIStyle and
 * GUIContent fields are built lazily on first draw and then reused every frame. The wind and
 * extra-ball methods act on the shared ballObject and extraBalls fields, so SwapClosestBall can
 * change which ball the speed readout and wind force act on. Ball-count changes go to the server
 * first, and the server broadcasts the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class GameManager : MonoBehaviour
{
    /// <summary>
    /// Picks which centred banners to draw from gameStatus and the pause, goal, game-over and
    /// overtime flags. Every big banner uses an 800-wide rect starting 400 left of centre. The
    /// GetTranslation calls pass a numeric id and a fallback text.
    /// </summary>
    private void DrawGameStateHUD(float w, float h)
    {
        if (isWarmup)DrawBigLabel((w * 0.5f) - 400f, h * 0.01f, GetTranslation(235, "WARMUP"), "LabelBigWhite");

        if (gameStatus == GameStatus.Countdown)
        {
            // The +1 and the clamp make the readout count down to 1 and never show 0. For example,
            // with a duration of 3: at timer 0.4, timerLeft is 3.6 and 3 is shown; at 2.9 it is
            // 1.1 and 1 is shown; at 3.5 it is 0.5 and the clamp still shows 1.
            float timerLeft = StaticVariables.countdownDuration - countdownTimer + 1f;
            int displayedTime = Mathf.Max(1, (int)timerLeft);
            DrawBigLabel((w * 0.5f) - 400f, 100f, GetTranslation(236, "ROZPOCZYNANIE ZA"), "LabelBigWhite");
            DrawBigLabel((w * 0.5f) - 400f, 160f, displayedTime.ToString(), "LabelBigWhite");
        }
        if (gameStatus == GameStatus.Play)
        {
            // A negative pauseCountdownTimer means the pause itself is still on, so only the
            // static label is drawn. A value between zero and the duration means resuming has
            // begun, and the same +1 and clamp countdown as above is shown under the label.
            if (isPaused && pauseCountdownTimer < 0f)
            {
                DrawBigLabel((w * 0.5f) - 400f, 160f, GetTranslation(200, "PAUZA"), "LabelBigWhite");
            }
            else if (isPaused && pauseCountdownTimer < StaticVariables.pauseCountdownDuration)
            {
                float timerLeft = StaticVariables.pauseCountdownDuration - pauseCountdownTimer + 1f;
                int displayedTime = Mathf.Max(1, (int)timerLeft);
                DrawBigLabel((w * 0.5f) - 400f, 100f, GetTranslation(200, "PAUZA"), "LabelBigWhite");
                DrawBigLabel((w * 0.5f) - 400f, 160f, displayedTime.ToString(), "LabelBigWhite");
            }
            // goTimer below goDuration is the short window just after play starts or resumes. The
            // label is suppressed while paused, so it never covers the pause banner.
            if (goTimer < StaticVariables.goDuration && !isPaused)
            {
                DrawBigLabel((w * 0.5f) - 400f, 160f, GetTranslation(237, "JAZDA!"), "LabelBigWhite");
            }
            if (isAfterGoal && !isPaused)
            {
                string color = lastGoalRed ? "RED" : "BLUE";
                string style = lastGoalRed ? "LabelBigRed" : "LabelBigBlue";
                DrawBigLabel((w * 0.5f) - 400f, 160f, string.Format(GetTranslation(238, "{0} GOAL!"), color), style);
            }
            if (isAfterGame && !isPaused)
            {
                // On a draw neither branch runs, so no winner banner appears; the
                // player-of-the-match block below is still checked.
                if (scoreRed > scoreBlue)DrawBigLabel((w * 0.5f) - 400f, 160f, "RED " + GetTranslation(225, "WON"), "LabelBigRed");
                else if (scoreBlue > scoreRed)DrawBigLabel((w * 0.5f) - 400f, 160f, "BLUE " + GetTranslation(225, "WON"), "LabelBigBlue");
                // Every link in the chain is checked before indexing. bestRanking[0] is used as an
                // index into statPlayers, so both must be non-empty, and status must equal 1.
                if (StatsManager.instance.status == 1 && StatsManager.instance.bestRanking != null && StatsManager.instance.bestRanking.Length != 0 && StatsManager.instance.statPlayers != null && StatsManager.instance.statPlayers.length > 0)
                {
                    GUI.DrawTexture(new Rect((w * 0.5f) - 25f, 310f, 50f, 50f), starGold);
                    DrawBigLabel((w * 0.5f) - 400f, 360f, GetTranslation(241, "ZAWODNIK MECZU"), "LabelBigWhite");
                    // The entry is cast with 'as', so a slot holding another type yields null and
                    // the name is skipped rather than throwing.
                    CStatPlayer player = StatsManager.instance.statPlayers[StatsManager.instance.bestRanking[0]] as CStatPlayer;
                    if (player != null)
                    {
                        // Drawn twice: first a black copy offset by 3 px right and down with
                        // colour codes applied as the first argument of ColorsToHTML, then the
                        // white copy on top. This gives the name a drop shadow.
                        GUI.Label(new Rect((w * 0.5f) - 397f, 413f, 800f, 50f), StaticVariables.ColorsToHTML(player.nick, true), "LabelArialBigBlack");
                        GUI.Label(new Rect((w * 0.5f) - 400f, 410f, 800f, 50f), StaticVariables.ColorsToHTML(player.nick, false), "LabelArialBigWhite");
                    }
                }
            }
            else if (isOvertime)
            {
                // Belongs to the isAfterGame test, so the overtime label shows at the top edge
                // only while the game-over block is not showing.
                DrawBigLabel((w * 0.5f) - 400f, 0f, GetTranslation(211, "DOGRYWKA"), "LabelBigWhite");
            }
            // The scorer's name appears under the goal or result banner whenever scorerName is set
            // and the game is not paused. It uses the same 3 px black shadow pass as the player of
            // the match.
            if (isAfterGoal || isAfterGame)if (instance.scorerName != string.Empty && !isPaused)
            {
                GUI.Label(new Rect((w * 0.5f) - 397f, 213f, 800f, 50f), StaticVariables.ColorsToHTML(instance.scorerName, true), "LabelArialBigBlack");
                GUI.Label(new Rect((w * 0.5f) - 400f, 210f, 800f, 50f), StaticVariables.ColorsToHTML(instance.scorerName, false), "LabelArialBigWhite");
            }
            if (!isPaused)
            {
                string label = null;
                // Only the three waiting states produce a banner; any other state leaves label
                // null and nothing is drawn. realStadiumStateRed picks both the team word and the
                // red or blue style.
                if (realStadiumState == RealStadiumState.OutWaiting) label = "OUT FOR ";
                else if (realStadiumState == RealStadiumState.CornerWaiting) label = "CORNER KICK FOR ";
                else if (realStadiumState == RealStadiumState.GoalKickWaiting) label = "GOAL KICK FOR ";

                if (label != null)
                {
                    label += realStadiumStateRed ? "CZERWONI" : "NIEBIESCY";
                    DrawBigLabel((w * 0.5f) - 400f, 160f, label, realStadiumStateRed ? "LabelBigRed" : "LabelBigBlue");
                }
            }

            DrawScoreAndTime(w, h);
        }
    }

    /// <summary>
    /// Lays out red score, dash and blue score left to right from x = 10, measuring each string so
    /// the gaps stay at 6 px whatever the digit count. The clock is right-aligned 10 px from the
    /// right edge. Every element is drawn twice, first in black at +3,+3 as a shadow.
    /// </summary>
    private void DrawScoreAndTime(float w, float h)
    {
        float offsetY = h * 0.01f;
        string redScoreStr = scoreRed.ToString();
        string dash = "-";
        string blueScoreStr = scoreBlue.ToString();

        // All four styles are built together on the first call and share font size 60. _scoreStyle
        // doubles as the flag that the set exists, so the others must never be cleared on their
        // own.
        if (_scoreStyle == null)
        {
            _scoreStyle = new GUIStyle(skin.GetStyle("LabelBigRed"));
            _scoreWhiteStyle = new GUIStyle(skin.GetStyle("LabelBigWhite"));
            _scoreBlueStyle = new GUIStyle(skin.GetStyle("LabelBigBlue"));
            _scoreBlackStyle = new GUIStyle(skin.GetStyle("LabelBigBlack"));
            _scoreStyle.fontSize = _scoreWhiteStyle.fontSize = _scoreBlueStyle.fontSize = _scoreBlackStyle.fontSize = 60;
            _originalWhiteTextColor = _scoreWhiteStyle.normal.textColor;
        }

        // The white style is shared by the dash and the clock, and the flashing below overwrites
        // its colour. It must be restored to the saved colour at the start of every call, or the
        // dash would keep the last flash colour.
        _scoreWhiteStyle.normal.textColor = _originalWhiteTextColor;
        if (_scoreContent == null) _scoreContent = new GUIContent();

        float spacing = 6f;
        _scoreContent.text = redScoreStr;
        float redW = _scoreStyle.CalcSize(_scoreContent).x;
        _scoreContent.text = dash;
        float dashW = _scoreWhiteStyle.CalcSize(_scoreContent).x;
        _scoreContent.text = blueScoreStr;
        float blueW = _scoreBlueStyle.CalcSize(_scoreContent).x;
        GUI.Label(new Rect(13f, offsetY + 3f, redW, 70f), redScoreStr, _scoreBlackStyle);
        GUI.Label(new Rect(13f + redW + spacing, offsetY + 3f, dashW, 70f), dash, _scoreBlackStyle);
        GUI.Label(new Rect(13f + redW + spacing + dashW + spacing, offsetY + 3f, blueW, 70f), blueScoreStr, _scoreBlackStyle);
        GUI.Label(new Rect(10f, offsetY, redW, 70f), redScoreStr, _scoreStyle);
        GUI.Label(new Rect(10f + redW + spacing, offsetY, dashW, 70f), dash, _scoreWhiteStyle);
        GUI.Label(new Rect(10f + redW + spacing + dashW + spacing, offsetY, blueW, 70f), blueScoreStr, _scoreBlueStyle);
        // Converts elapsed seconds to mm : ss. For example, time 125.7 gives minutes 2 and
        // remainder 5, shown as "02 : 05".
        int minutes = (int)(time / 60f);
        int remainder = (int)(time - (minutes * 60));
        string timeStr = string.Format("{0:00} : {1:00}", minutes, remainder);
        _scoreContent.text = timeStr;
        float timeW = _scoreWhiteStyle.CalcSize(_scoreContent).x;
        float timeX = w - timeW - 10f;
        GUI.Label(new Rect(timeX + 3f, offsetY + 3f, timeW, 70f), timeStr, _scoreBlackStyle);
        // timeLimit is in minutes. With timeLimit 5, the clock starts flashing once time passes
        // 270 s (30 s left). A timeLimit of 0 or less, or overtime, disables the flash.
        float timeLeft = Mathf.Max(0f, (timeLimit * 60) - time);
        if (timeLimit > 0 && timeLeft <= 30f && !isOvertime)
        {
            // PingPong over Time.time * 3 swings from 0 to 1 and back every 2/3 s, so the clock
            // pulses between red and _urgentOffColor. Only the white foreground pass is tinted;
            // the shadow stays black.
            _scoreWhiteStyle.normal.textColor = Color.Lerp(Color.red, _urgentOffColor, Mathf.PingPong(Time.time * 3f, 1f));
        }
        GUI.Label(new Rect(timeX, offsetY, timeW, 70f), timeStr, _scoreWhiteStyle);
    }
  
    /// <summary>
    /// Shows the main ball's speed near the right edge only during Play with the menu closed, and
    /// hides it at 5 km/h or less.
    /// </summary>
    private void DrawBallSpeedHUD(float w, float h)
    {
        if (gameStatus != GameStatus.Play || ballObject == null || isMenuOpened) return;

        // The Rigidbody is re-fetched only when ballObject points to a different object, for
        // example after SwapClosestBall exchanges it with an extra ball. Otherwise the cached
        // component is reused every frame.
        if (_cachedBallObject != ballObject)
        {
            _cachedBallObject = ballObject;
            _cachedBallRigidbody = ballObject != null ? ballObject.GetComponent<Rigidbody>() : null;
        }

        Rigidbody ballRB = _cachedBallRigidbody;
        if (ballRB == null) return;

        // Converts metres per second to km/h. For example, 20 m/s gives 72 km/h, which lands in
        // the yellow band (over 60 and up to 100).
        float kmh = ballRB.velocity.magnitude * 3.6f;
        if (kmh <= 5f) return;

        string speedText = string.Format("{0:0} km/h", kmh);

        if (_ballSpeedStyle == null)
        {
            _ballSpeedStyle = new GUIStyle(skin.GetStyle("LabelBigWhite"));
            _ballSpeedStyle.fontSize = 22;
            _ballSpeedOriginalColor = _ballSpeedStyle.normal.textColor;
        }

        if (_ballSpeedContent == null) _ballSpeedContent = new GUIContent();
        _ballSpeedContent.text = speedText;

        // The colour is reset to the original before the thresholds are applied, because the style
        // is shared across frames and would otherwise stay red or yellow after the ball slows.
        _ballSpeedStyle.normal.textColor = _ballSpeedOriginalColor;
        if (kmh > 100f) _ballSpeedStyle.normal.textColor = Color.red;
        else if (kmh > 60f) _ballSpeedStyle.normal.textColor = Color.yellow;

        float textW = _ballSpeedStyle.CalcSize(_ballSpeedContent).x;
        float x = w - textW - 15f;
        float y = h * 0.12f + 110f;
        GUI.Label(new Rect(x, y, textW, 30f), speedText, _ballSpeedStyle);
    }

    /// <summary>
    /// Draws a 140 by 100 box in the top-right corner, positioned from Screen.width rather than a
    /// passed width. It shows the speed and bearing text and an arrow rotated to windAngle,
    /// coloured green below 35 km/h, yellow below 65 and red above.
    /// </summary>
    private void DrawWindHUD()
    {
        if (!windEnabled) return;
        float boxW = 140f;
        float boxH = 100f;
        float xPos = Screen.width - boxW - 15f;
        float yPos = 15f;
        GUI.Box(new Rect(xPos, yPos, boxW, boxH), "WIATR");
        // Both styles are created together on first use; _windInfoStyle alone stands as the flag
        // for the pair.
        if (_windInfoStyle == null)
        {
            _windInfoStyle = new GUIStyle(GUI.skin.label);
            _windInfoStyle.alignment = TextAnchor.MiddleCenter;
            _windInfoStyle.fontStyle = FontStyle.Bold;
            _windInfoStyle.fontSize = 11;

            _windArrowStyle = new GUIStyle(GUI.skin.label);
            _windArrowStyle.alignment = TextAnchor.MiddleCenter;
            _windArrowStyle.fontSize = 28;
            _windArrowStyle.fontStyle = FontStyle.Bold;
        }

        GUI.Label(new Rect(xPos, yPos + 20f, boxW, 20f),
            string.Format("{0:F0} km/h  ({1:F0}°)", windSpeedKmH, windAngle), _windInfoStyle);

        if (windSpeedKmH < 35f) _windArrowStyle.normal.textColor = Color.green;
        else if (windSpeedKmH < 65f) _windArrowStyle.normal.textColor = Color.yellow;
        else _windArrowStyle.normal.textColor = Color.red;

        Vector2 center = new Vector2(xPos + boxW / 2f, yPos + 65f);
        // RotateAroundPivot changes GUI.matrix for everything drawn after it. The matrix is saved
        // first and restored right after the arrow, so later HUD elements are not rotated.
        Matrix4x4 gui = GUI.matrix;
        GUIUtility.RotateAroundPivot(windAngle, center);
        GUI.Label(new Rect(center.x - 20f, center.y - 20f, 40f, 40f), "▲", _windArrowStyle);
        GUI.matrix = gui;
    }

    /// <summary>
    /// Puts every existing red and blue player back at its team's kick-off spot and clears its
    /// motion. It also returns spectators to the centre on most phase changes.
    /// </summary>
    private void ResetPlayerPositions(GameStatus prev, GameStatus gameStatus)
    {
        // Each team's players are spread in a row at X = 5.9, 4.4, 2.9 and 1.4. The counter wraps
        // after four, so a fifth player shares the first slot, with only the ±0.1 random jitter
        // below separating them.
        int redPositionIndex = 0;
        int bluePositionIndex = 0;
        for (int i = 0; i < players.Length; i++)
        {
            CPlayer player = players[i];
            if (player.exist && player.@object)
            {
                float positionZ = 0f;
                float positionX = 0f;
                if (player.team == Team.Red)
                {
                    // The line sits at 70% of the distance to the team's own goal. On the
                    // "Penalties" stadium it is replaced by a fixed Z of 17 for red and 32.5 for
                    // blue.
                    positionZ = instance.goalRed.transform.position.z * 0.7f;
                    positionX = 5.9f - (redPositionIndex * 1.5f);
                    redPositionIndex++;
                    if (redPositionIndex >= 4) redPositionIndex = 0;
                    if (StaticVariables.stadiums[currentStadiumIndex] == "Penalties") positionZ = 17f;
                }
                else if (player.team == Team.Blue)
                {
                    positionZ = instance.goalBlue.transform.position.z * 0.7f;
                    positionX = 5.9f - (bluePositionIndex * 1.5f);
                    bluePositionIndex++;
                    if (bluePositionIndex >= 4) bluePositionIndex = 0;
                    if (StaticVariables.stadiums[currentStadiumIndex] == "Penalties") positionZ = 32.5f;
                }
                if (player.team == Team.Red || player.team == Team.Blue)
                {
                    // Clears the hero's camera, knock-back and speed state so no movement carries
                    // over from before the reset.
                    HeroController hero = player.@object.GetComponent("HeroController") as HeroController;
                    if (hero)
                    {
                        hero.ResetCamera();
                        hero.knockBack = Vector3.zero;
                        hero.speedHorizontal = 0f;
                        hero.speedVertical = 0f;
                    }
                    Rigidbody rigidbody = player.@object.GetComponent<Rigidbody>();
                    if (rigidbody)
                    {
                        rigidbody.velocity = Vector3.zero;
                        rigidbody.angularVelocity = Vector3.zero;
                    }
                    // Only the server or a local game moves the transform; on a client only the
                    // rotation is set here.
                    if (!Network.isClient) player.@object.transform.position = new Vector3(positionX + UnityEngine.Random.Range(-0.1f, 0.1f), StaticVariables.heroHeight, positionZ);
                    player.@object.transform.rotation = Quaternion.Euler(0f, -90f, 0f);
                }
                else if (player.team == Team.Spec && (prev != GameStatus.Play || gameStatus != GameStatus.Play) &&
                    (prev != GameStatus.Countdown || gameStatus != GameStatus.Play) && (prev != GameStatus.Play || gameStatus != GameStatus.Warmup))
                {
                    if (!Network.isClient) player.@object.transform.position = new Vector3(0f, 2f, 0f);
                    player.@object.transform.rotation = Quaternion.Euler(0f, -90f, 0f);
                }
                // Runs for every existing player, spectators included, so any remaining velocity
                // is zeroed even when the position was left alone.
                Rigidbody rb = player.@object.GetComponent<Rigidbody>();
                if (rb)
                {
                    rb.velocity = Vector3.zero;
                    rb.angularVelocity = Vector3.zero;
                }
            }
        }
    }

    /// <summary>
    /// Chooses the first or second texture and colour pair by firstSet and applies them to the
    /// hero. Nothing is changed unless the texture is present and colorsDone is true. The chosen
    /// texture is stored on StatsManager as the red or blue team texture.
    /// </summary>
    private void SetHeroShirt(GameObject hm, bool firstSet, Texture t1, Texture t2, Color c1, Color c2, bool colorsDone, bool red)
    {
        CShirtColorSet colorSet1 = ColorToCShirtColorSet(c1);
        CShirtColorSet colorSet2 = ColorToCShirtColorSet(c2);
        Texture t = firstSet ? t1 : t2;
        CShirtColorSet colorSet = firstSet ? colorSet1 : colorSet2;
        if (t && colorsDone)
        {
            // Material slot 1 takes a cloned copy of the shirt texture and slot 0 takes the low
            // and high colours. The renderer must therefore have at least two materials.
            hm.GetComponent<Renderer>().materials[1].mainTexture = UnityEngine.Object.Instantiate(t);
            hm.GetComponent<Renderer>().materials[0].SetColor("_Color", colorSet.lowColor);
            hm.GetComponent<Renderer>().materials[0].SetColor("_SpecColor", colorSet.highColor);
            if (red) StatsManager.instance.redTexture = t;
            else StatsManager.instance.blueTexture = t;
            StatsManager.instance.CacheTextures(true);
        }
    }

    /// <summary>
    /// Sets a column's colour on its first material; a missing object or renderer is skipped
    /// quietly.
    /// </summary>
    private void ApplyColumnColor(GameObject c, CShirtColorSet cs)
    {
        if (c == null || c.GetComponent<Renderer>() == null) return;
        c.GetComponent<Renderer>().materials[0].SetColor("_Color", cs.lowColor);
        c.GetComponent<Renderer>().materials[0].SetColor("_SpecColor", cs.highColor);
    }

    /// <summary>
    /// Adds a replay record holding the full score and phase flags. The seven values are appended
    /// in a fixed order, so each value's position is its only label.
    /// </summary>
    private void RecordScoreState()
    {
        CReplayFunc replayFunc = new CReplayFunc(5);
        replayFunc.@params.Add(scoreRed);
        replayFunc.@params.Add(scoreBlue);
        replayFunc.@params.Add(isAfterGoal);
        replayFunc.@params.Add(isAtCenter);
        replayFunc.@params.Add(isAfterGame);
        replayFunc.@params.Add(isOvertime);
        replayFunc.@params.Add(lastGoalRed);
        ReplayManager.instance.AddReplayFunc(replayFunc);
    }

    /// <summary>
    /// Drops the oldest line at index 0, moves every later line down one slot and empties the last
    /// slot, so new text can go at the end. With fewer than two slots the loop never runs and
    /// nothing changes.
    /// </summary>
    private void ShiftChatLines()
    {
        for (int i = 0; i < gameChatLines.Length - 1; i++)
        {
            gameChatLines[i].str = gameChatLines[i + 1].str;
            gameChatLines[i].timer = gameChatLines[i + 1].timer;
            if (i == gameChatLines.Length - 2)
            {
                gameChatLines[i + 1].str = string.Empty;
                gameChatLines[i + 1].timer = 0f;
            }
        }
    }

    /// <summary>
    /// Draws the chat bottom-up inside r, newest line (highest index) lowest, and stops once the
    /// next line would overflow the rect's height. Font size scales with the rect width: 905 px
    /// gives 16, while 400 px clamps the scale to 0.45, rounds to 7 and is raised to the floor of
    /// 12.
    /// </summary>
    private void DrawChatLines(Rect r, string style, bool colored, float xOff, float yOff)
    {
        float scale = Mathf.Clamp(r.width / 905f, 0.45f, 1f);
        int baseFontSize = Mathf.Max(12, Mathf.RoundToInt(16f * scale));
        GUIStyle guistyle;
        // The two named styles are cached and only their font size changes per call. Any other
        // style name builds a fresh GUIStyle on every call.
        if (style == "GameChatOutputBlack")
        {
            if (gameChatOutputBlackStyle == null)
            {
                gameChatOutputBlackStyle = new GUIStyle(GUI.skin.GetStyle(style));
                gameChatOutputBlackStyle.wordWrap = true;
            }
            gameChatOutputBlackStyle.fontSize = baseFontSize;
            guistyle = gameChatOutputBlackStyle;
        }
        else if (style == "GameChatOutputWhite")
        {
            if (gameChatOutputWhiteStyle == null)
            {
                gameChatOutputWhiteStyle = new GUIStyle(GUI.skin.GetStyle(style));
                gameChatOutputWhiteStyle.wordWrap = true;
            }
            gameChatOutputWhiteStyle.fontSize = baseFontSize;
            guistyle = gameChatOutputWhiteStyle;
        }
        else
        {
            guistyle = new GUIStyle(GUI.skin.GetStyle(style));
            guistyle.fontSize = baseFontSize;
            guistyle.wordWrap = true;
        }
        EnsureGameChatColorCache();

        float width = Mathf.Max(1f, r.width - 8f);
        float accumulatedHeight = 0f;

        for (int i = gameChatLines.Length - 1; i >= 0; i--)
        {
            if (string.IsNullOrEmpty(gameChatLines[i].str))
            {
                continue;
            }

            // The colour conversion runs only when a slot's text has changed since the last draw.
            // The coloured and plain results are kept side by side for the two passes.
            if (chatLineSourceCache[i] != gameChatLines[i].str)
            {
                chatLineSourceCache[i] = gameChatLines[i].str;
                chatLineColoredCache[i] = StaticVariables.ColorsToHTML(gameChatLines[i].str, true);
                chatLinePlainCache[i] = StaticVariables.ColorsToHTML(gameChatLines[i].str, false);
            }
            string str = colored ? chatLineColoredCache[i] : chatLinePlainCache[i];

            // Height is always measured on the coloured string, even when the plain one is drawn.
            // A black pass and a white pass using the same rect therefore stack their lines at
            // identical heights.
            string str2 = chatLineColoredCache[i];
            if (chatHeightContent == null)
            {
                chatHeightContent = new GUIContent();
            }
            chatHeightContent.text = str2;
            float height = Mathf.Max(16f, guistyle.CalcHeight(chatHeightContent, width));
            // A single line taller than the whole rect is cut to the rect height, so at least the
            // newest line can still be shown.
            if (height > r.height)
            {
                height = r.height;
            }

            accumulatedHeight += height;
            if (accumulatedHeight > r.height)
            {
                break;
            }

            GUI.Label(new Rect(r.x + xOff, r.y + yOff + r.height - accumulatedHeight, width, height), str, guistyle);
        }
    }

    /// <summary>
    /// Moves followNumber to the next or previous player index on the red or blue team, wrapping at
    /// the ends. For example, with team players at [1, 3, 6]: next from 3 gives 6, next from 6
    /// wraps to 1, previous from 1 wraps to 6, and next from -1 gives 1. With no team players,
    /// following is switched off with -1.
    /// </summary>
    private void FollowCycle(bool next)
    {
        List<int> playerIndices = new List<int>();
        for (int i = 0; i < players.Length; i++)
        {
            if (players[i].team == Team.Red || players[i].team == Team.Blue)
            {
                playerIndices.Add(i);
            }
        }

        if (playerIndices.Count == 0)
        {
            followNumber = -1;
            return;
        }

        int prevFollowNumber = followNumber;

        if (next)
        {
            // Try to find a player with a higher index first
            for (int i = 0; i < playerIndices.Count; i++)
            {
                if (playerIndices[i] > followNumber)
                {
                    followNumber = playerIndices[i];
                    break;
                }
            }
            // If no higher index found, wrap around
            if (followNumber == prevFollowNumber)
            {
                followNumber = playerIndices[0];
            }
        }
        else
        {
            // Try to find a player with a lower index first
            for (int i = playerIndices.Count - 1; i >= 0; i--)
            {
                if (playerIndices[i] < followNumber)
                {
                    followNumber = playerIndices[i];
                    break;
                }
            }
            // If no lower index found, wrap around
            if (followNumber == prevFollowNumber)
            {
                followNumber = playerIndices[playerIndices.Count - 1];
            }
        }
    }

    /// <summary>
    /// Locates the translation object by reflection: first a public static field named "inst" on
    /// the resolved type, then any live scene object of that type. Returns null, with type null,
    /// when the type cannot be resolved.
    /// </summary>
    static object GetTS(out Type type)
    {
        type = Type.GetType("TranslationSystem, Assembly-CSharp") ?? Type.GetType("TranslationSystem");
        if (type == null) return null;
        var field = type.GetField("inst", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.FlattenHierarchy);
        object inst = field != null ? field.GetValue(null) : null;
        if (inst == null) inst = UnityEngine.Object.FindObjectOfType(type);
        return inst;
    }

    /// <summary>
    /// Every 5 to 9 s a new random target direction and strength (1.5 to 6) is chosen. The current
    /// force eases toward it each frame and pushes the main ball.
    /// </summary>
    private void UpdateWind()
    {
        if (!windEnabled) return;
        windTimer -= Time.deltaTime;
        if (windTimer <= 0f)
        {
            windTimer = UnityEngine.Random.Range(5f, 9f);
            // Using sin for X and cos for Z makes 0° point along +Z. The atan2(x, z) below reads
            // the angle back in the same convention, normalised to 0 to 360.
            float targetAngle = UnityEngine.Random.Range(0f, 360f) * Mathf.Deg2Rad;
            float baseSpeed = UnityEngine.Random.Range(1.5f, 6f);       
            targetWindForce = new Vector3(Mathf.Sin(targetAngle) * baseSpeed, 0f, Mathf.Cos(targetAngle) * baseSpeed);
        }
        // Lerping by deltaTime * 0.8 closes a fixed share of the gap each frame, so direction and
        // speed drift smoothly instead of jumping at each new target.
        currentWindForce = Vector3.Lerp(currentWindForce, targetWindForce, Time.deltaTime * 0.8f);
        windAngle = Mathf.Atan2(currentWindForce.x, currentWindForce.z) * Mathf.Rad2Deg;
        if (windAngle < 0f) windAngle += 360f;
        // Display scaling only: a settled target of 1.5 to 6 reads as 22.5 to 90 km/h. For
        // example, a force of (3, 0, -3) has magnitude about 4.24, reads as about 64 km/h, which
        // is yellow, at a bearing of 135°.
        windSpeedKmH = currentWindForce.magnitude * 15f;
        if (ballObject != null)
        {
            Rigidbody ballRb = ballObject.GetComponent<Rigidbody>();
            if (ballRb != null)
            {
                // A ball above 0.4 in height receives 2.2 times the force and a ball on the ground
                // 0.8 times, so lofted shots drift more than rolling ones.
                float scale = (ballObject.transform.position.y > 0.4f) ? 2.2f : 0.8f;
                ballRb.AddForce(currentWindForce * scale, ForceMode.Force);
            }
        }
    }
    /// <summary>
    /// Only acts during warm-up. On a client, only a head admin can request a change, sent as a
    /// prefixed chat message to the server, and the method does nothing locally. The server or a
    /// local game applies the count directly.
    /// </summary>
    public void SetBallCount(int targetCount)
    {
        if (!isWarmup) return;

        // Clients must request the change via RPC to the server
        if (Network.isClient)
        {
            if (NetworkManager.instance != null && localPlayer != null && localPlayer.headadmin)
            {
                NetworkManager.instance.GetComponent<NetworkView>().RPC("AddToChatAtServer",
                    RPCMode.Server, "__BALL_COUNT_SET__" + targetCount, false, Network.player);
            }
            return;
        }

        // Server or local play executes directly
        SetBallCountClient(targetCount);

        // Server broadcasts the change to all connected clients
        if (Network.isServer && NetworkManager.instance != null)
        {
            // The value sent is maxActiveBalls as it stands after SetBallCountClient, not the raw
            // request. Because the RPC is buffered, players who connect later also receive it.
            NetworkManager.instance.GetComponent<NetworkView>().RPC(
                "SetExtraBallCountRPC", RPCMode.OthersBuffered, maxActiveBalls);
        }
    }

    /// <summary>
    /// Destroys every extra ball, empties the list and returns the count to the single main ball. A
    /// null list is left as is.
    /// </summary>
    public void ClearExtraBalls()
    {
        if (extraBalls == null) return;
        for (int i = 0; i < extraBalls.Count; i++)
        {
            if (extraBalls[i] != null)
                UnityEngine.Object.Destroy(extraBalls[i]);
        }
        extraBalls.Clear();
        maxActiveBalls = 1;
    }

    // Finds the closest ball to any active player and swaps it with the main ball.
    public void SwapClosestBall()
    {
        // Checks every non-spectator player's distance to the main ball and to each extra ball,
        // keeping the single closest pair overall. Comparisons are strict, so on a tie the ball
        // checked first, the main ball, wins.
        if (ballObject == null || extraBalls == null || extraBalls.Count == 0 || players == null) return;

        GameObject mainBall = ballObject;
        float minDistance = float.MaxValue;
        int closestExtraIndex = -1;

        // Iterate over every player and find the closest ball
        for (int p = 0; p < players.Length; p++)
        {
            CPlayer player = players[p];
            if (player == null || !player.exist || player.@object == null || player.team == Team.Spec) continue;

            Vector3 playerPos = player.@object.transform.position;

            // Check distance to the current main ball
            float distToMain = Vector3.Distance(ballObject.transform.position, playerPos);
            if (distToMain < minDistance)
            {
                minDistance = distToMain;
                mainBall = ballObject;
                closestExtraIndex = -1;
            }

            // Check distance to all extra balls
            for (int i = 0; i < extraBalls.Count; i++)
            {
                if (extraBalls[i] == null) continue;
                float distToExtra = Vector3.Distance(extraBalls[i].transform.position, playerPos);
                if (distToExtra < minDistance)
                {
                    minDistance = distToExtra;
                    mainBall = extraBalls[i];
                    closestExtraIndex = i;
                }
            }
        }

        // If the closest ball is an extra one, swap references
        if (closestExtraIndex != -1 && extraBalls[closestExtraIndex] != null)
        {
            GameObject temp = ballObject;
            ballObject = extraBalls[closestExtraIndex];
            extraBalls[closestExtraIndex] = temp;
        }
    }

    public void ResetAllExtraBallsPositions()
    {
        if (extraBalls == null || extraBalls.Count == 0) return;

        // Puck balls sit at the hockey puck height and all others at the normal ball height. A
        // negative currentBallIndex selects the normal height.
        float targetY = (currentBallIndex >= 0 && (StaticVariables.balls[currentBallIndex] == "Puck" || StaticVariables.balls[currentBallIndex] == "Fire Puck"))
            ? StaticVariables.hockeyPuckHeight
            : StaticVariables.ballHeight;

        for (int i = 0; i < extraBalls.Count; i++)
        {
            if (extraBalls[i] != null)
            {
                // Spreads the extra balls evenly around the centre on a widening spiral. For
                // example, four balls get angles 0, 90, 180 and 270 degrees at radii 1.3, 1.55,
                // 1.8 and 2.05, so no two start on top of each other.
                float angle = i * (360f / Mathf.Max(1, extraBalls.Count)) * Mathf.Deg2Rad;
                float radius = 1.3f + i * 0.25f;
                Vector3 spawnPos = new Vector3(Mathf.Sin(angle) * radius, targetY, Mathf.Cos(angle) * radius);

                extraBalls[i].transform.position = spawnPos;
                extraBalls[i].transform.rotation = Quaternion.identity;

                // Velocity and spin are cleared as well as the position, so a ball does not keep
                // moving from where it was before the reset.
                Rigidbody rb = extraBalls[i].GetComponent<Rigidbody>();
                if (rb != null)
                {
                    rb.velocity = Vector3.zero;
                    rb.angularVelocity = Vector3.zero;
                }
            }
        }
    }
}
