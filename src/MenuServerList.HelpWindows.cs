/*
 * Draws three centred overlay windows for the server browser menu (recent rooms with rejoin,
 * tournament and random-match help, the betting guide, and the chat command list) and builds a set
 * of cached menu styles. Each Draw method returns at once unless its show flag is set. Otherwise
 * it paints a dimmed full-screen backdrop, a glow, a dark panel, an outline and a cyan top bar,
 * then lays out content with GUILayout in a scroll view above a footer row. The show flags, scroll
 * positions, tab index and confirm or failure timestamps are fields of the partial class, so they
 * persist between calls. Because everything goes through GUI and GUILayout, these methods have to
 * run inside an OnGUI pass.
 */
using System;
using System.Linq;
using OpenNat = Open.Nat;
using System.Security.Cryptography;
using UnityEngine.SceneManagement;
using UnityEngine;
using Open.Nat;

public partial class MenuServerList : MonoBehaviour
{
    /// <summary>
    /// Renders the two-tab history window. The rooms tab lists stored room records with a rejoin
    /// button and a two-click clear. The tournaments tab shows static help text followed by the
    /// career file info.
    /// </summary>
    private void DrawHistoryWindow()
    {
        // While showHistory is false nothing is drawn and the history is not loaded.
        if (!showHistory)
        {
            return;
        }
        // EnsureRoomHistory is called first so that roomHistory is ready before its Count and
        // records are read below.
        EnsureRoomHistory();
        float w0 = Screen.width;
        float h0 = Screen.height;
        float winW = 560f;
        // The height is capped at 520 and shrinks on short screens, keeping 40 px above and below.
        // At 1080 px tall winH is 520; at 560 px it is 480. With a 1920 px width, winX = (1920 −
        // 560) / 2 = 680.
        float winH = Mathf.Min(520f, h0 - 80f);
        float winX = (w0 - winW) * 0.5f;
        float winY = (h0 - winH) * 0.5f;
        // GUI.color tints textures drawn after it. This paints the white texture at 55% black
        // across the whole screen to dim what lies behind the window. The color is reset to white
        // after every tinted draw so that later controls are not tinted.
        GUI.color = new Color(0f, 0f, 0f, 0.55f);
        GUI.DrawTexture(new Rect(0f, 0f, w0, h0), Texture2D.whiteTexture);
        GUI.color = Color.white;
        Rect winRect = new Rect(winX, winY, winW, winH);
        // The glow is drawn 10 px larger on every side before the opaque panel. Only a 10 px halo
        // stays visible around the panel.
        GUI.DrawTexture(new Rect(winX - 10f, winY - 10f, winW + 20f, winH + 20f), texGlowCyan);
        GUI.color = new Color(0.055f, 0.07f, 0.1f, 0.99f);
        GUI.DrawTexture(winRect, Texture2D.whiteTexture);
        GUI.color = Color.white;
        GUI.Box(winRect, string.Empty, styleOutline);
        GUI.color = new Color(0f, 0.9f, 0.8f, 1f);
        GUI.DrawTexture(new Rect(winX, winY, winW, 3f), Texture2D.whiteTexture);
        GUI.color = Color.white;
        GUIStyle titleStyle = new GUIStyle();
        titleStyle.richText = true;
        titleStyle.fontSize = 15;
        titleStyle.fontStyle = FontStyle.Bold;
        titleStyle.alignment = TextAnchor.MiddleLeft;
        titleStyle.normal.textColor = Color.white;
        GUI.Label(new Rect(winX + 16f, winY + 8f, winW - 60f, 30f), "<color=#00E5FF>📜</color> HISTORIA", titleStyle);
        // Closing also disarms a pending clear confirmation, so reopening the window never starts
        // in the armed state.
        if (GUI.Button(new Rect(winX + winW - 40f, winY + 8f, 26f, 26f), "✕", styleBtnDanger))
        {
            showHistory = false;
            historyClearConfirm = false;
        }
        GUILayout.BeginArea(new Rect(winX + 16f, winY + 42f, winW - 32f, 34f));
        GUILayout.BeginHorizontal();
        // The active tab is shown with the primary style and bold text, and the other tab uses the
        // secondary style.
        if (GUILayout.Button(historyTab == 0 ? "<b>POKOJE</b>" : "POKOJE", historyTab == 0 ? styleBtnPrimary : styleBtnSecondary, GUILayout.Height(30f), GUILayout.Width(150f)))
        {
            historyTab = 0;
        }
        GUILayout.Space(6f);
        if (GUILayout.Button(historyTab == 1 ? "<b>TURNIEJE</b>" : "TURNIEJE", historyTab == 1 ? styleBtnPrimary : styleBtnSecondary, GUILayout.Height(30f), GUILayout.Width(150f)))
        {
            historyTab = 1;
        }
        GUILayout.EndHorizontal();
        GUILayout.EndArea();
        GUI.Box(new Rect(winX + 16f, winY + 82f, winW - 32f, 1f), string.Empty, styleOutline);
        // The scroll area starts 90 px down and is winH − 140 tall, ending 50 px above the bottom,
        // just above the footer at winH − 44. With winH = 520, content spans y + 90 to y + 470 and
        // the footer spans y + 476 to y + 508.
        GUILayout.BeginArea(new Rect(winX + 16f, winY + 90f, winW - 32f, winH - 140f));
        historyScroll = GUILayout.BeginScrollView(historyScroll);
        GUIStyle infoStyle = new GUIStyle();
        infoStyle.richText = true;
        // The font size takes the value of RoomHistoryMax, so changing that cap also resizes this
        // text.
        infoStyle.fontSize = RoomHistoryMax;
        infoStyle.wordWrap = true;
        infoStyle.normal.textColor = new Color(0.62f, 0.68f, 0.76f, 1f);
        // Only historyTab 0 shows rooms. Any other value falls through to the tournament help.
        if (historyTab == 0)
        {
            GUILayout.Label(string.Concat(new object[]{
                "Ostatnie pokoje (",
                roomHistory.Count,
                "/",
                RoomHistoryMax,
                "). Kliknij ▶, aby wejść ponownie."
            }), infoStyle);
            GUILayout.Space(6f);
            if (roomHistory.Count == 0)
            {
                GUILayout.Label("<color=#94A3B8>Brak zapisanych pokoi — wejdź do dowolnego serwera, a pojawi się tutaj.</color>", infoStyle);
            }
            for (int i = 0; i < roomHistory.Count; i++)
            {
                // The code relies on SplitRoomRec returning at least six fields, in the order id,
                // name, player count, max players, flag and date. A shorter array would throw here
                // and abort the rest of this draw.
                string[] rec = SplitRoomRec(roomHistory[i]);
                string recGuid = rec[0];
                string recName = rec[1];
                string rP = rec[2];
                string rM = rec[3];
                string rFlag = rec[4];
                string rDate = rec[5];
                GUILayout.BeginVertical(styleBgPanel);
                GUILayout.BeginHorizontal();
                // Without a flag texture, a 28 px space stands in for the 28 px flag column so the
                // names stay aligned across rows.
                Texture flagTex = GetFlagTexture(rFlag);
                if (flagTex != null)
                {
                    GUILayout.BeginVertical(GUILayout.Width(28f), GUILayout.Height(26f));
                    GUILayout.FlexibleSpace();
                    GUILayout.Label(flagTex, GUILayout.Width(24f), GUILayout.Height(16f));
                    GUILayout.FlexibleSpace();
                    GUILayout.EndVertical();
                }
                else
                {
                    GUILayout.Space(28f);
                }
                // The name style clips text so that a long nick cannot push the count, date and
                // rejoin columns out of the row.
                GUIStyle hNameStyle = new GUIStyle(GUI.skin.label);
                hNameStyle.richText = true;
                hNameStyle.fontSize = 11;
                hNameStyle.alignment = TextAnchor.MiddleLeft;
                hNameStyle.clipping = TextClipping.Clip;
                GUILayout.Label(ColorizeNick(recName), hNameStyle, GUILayout.Height(26f), GUILayout.ExpandWidth(true));
                GUILayout.Label("<color=#94A3B8>" + rP + "/" + rM + "</color>", infoStyle, GUILayout.Width(52f), GUILayout.Height(26f));
                GUILayout.Label("<color=#64748B>" + rDate + "</color>", infoStyle, GUILayout.Width(104f), GUILayout.Height(26f));
                if (GUILayout.Button("▶", styleBtnPrimary, GUILayout.Width(34f), GUILayout.Height(26f)))
                {
                    // A failed join records the time with realtimeSinceStartup, which keeps
                    // counting even when timeScale is zero. A successful join closes the window.
                    if (!TryJoinRoomByGuid(recGuid))
                    {
                        historyJoinFailed = true;
                        historyJoinFailedAt = Time.realtimeSinceStartup;
                    }
                    else
                    {
                        showHistory = false;
                    }
                }
                GUILayout.EndHorizontal();
                GUILayout.EndVertical();
                GUILayout.Space(4f);
            }
            // The warning shows for 4 seconds after the latest failure. A failure at 100.0 stays
            // visible until 104.0. The flag itself is not cleared here, so only the timestamp
            // hides the message, and a new failure restamps it.
            if (historyJoinFailed && Time.realtimeSinceStartup - historyJoinFailedAt < 4f)
            {
                GUILayout.Space(4f);
                GUILayout.Label("<color=#FBBF24>Ten pokój nie jest już widoczny na liście — odśwież listę (⟳) i spróbuj ponownie.</color>", infoStyle);
            }
        }
        else
        {
            // The tournaments tab is fixed help text. Only GetCareerFileInfo at its end is
            // computed.
            GUIStyle hSec = new GUIStyle();
            hSec.richText = true;
            hSec.fontSize = 11;
            hSec.fontStyle = FontStyle.Bold;
            hSec.normal.textColor = new Color(0f, 0.9f, 0.8f, 1f);
            GUILayout.Label("<b>JAK DZIAŁA TURNIEJ</b>", hSec);
            GUILayout.Space(2f);
            GUILayout.Label("1. Host lub Headadmin otwiera zapisy na wybrany format: <color=#00E5FF>!cup 1v</color> / <color=#00E5FF>!cup 2v</color> / <color=#00E5FF>!cup 3v</color>.", infoStyle);
            GUILayout.Label("2. Gracze dopisują się do listy: <color=#00E5FF>!join</color> (albo host klika „Zapisz wszystkich” / <color=#00E5FF>!turniej all</color>).", infoStyle);
            GUILayout.Label("3. Host startuje drabinkę: <color=#00E5FF>!turniej start</color> — mecze lecą po kolei (1/4 → 1/2 → finał, przegrani grają o 3. miejsce).", infoStyle);
            GUILayout.Label("4. Po finale mistrz trafia do <b>Historii turniejów</b> (F7 → Turnieje) razem z miejscami 1v/2v/3v.", infoStyle);
            GUILayout.Space(4f);
            GUILayout.Label("Status w każdej chwili: <color=#00E5FF>!turniej</color>. Przerwanie / reset: <color=#00E5FF>!turniej stop</color>.", infoStyle);
            GUILayout.Space(10f);
            GUILayout.Label("<b>JAK DZIAŁAJĄ RANDOMY</b>", hSec);
            GUILayout.Space(2f);
            GUILayout.Label("Losowe składy — priorytet mają gracze, którzy nie grali (Obserwatorzy); jak brakuje ludzi, dobierani są z RED/BLUE, ale bez zwycięzców (Win Stay).", infoStyle);
            GUILayout.Label("Format wybierasz przyciskiem w oknie Randomy: <b>1v1 / 2v2 / 3v3</b>. Limity: 8 goli (1v1) albo 3 minuty — mecz kończy się sam.", infoStyle);
            GUILayout.Label("Tryb trwa do kliknięcia <b>■ Zakończ randomy</b> (albo <color=#00E5FF>!rnd stop</color>). <b>Turniej i randomy wykluczają się</b> — nie da się prowadzić obu naraz.", infoStyle);
            GUILayout.Space(4f);
            GUILayout.Label("Komendy: <color=#00E5FF>!rnd</color> (status), <color=#00E5FF>!rnd 2v</color> (format + losowanie), <color=#00E5FF>!rnd start</color>, <color=#00E5FF>!rnd stop</color>.", infoStyle);
            GUILayout.Space(10f);
            GUILayout.Label("<b>GDZIE TEGO SZUKAĆ W GRZE</b>", hSec);
            GUILayout.Space(2f);
            GUILayout.Label("• <b>Mistrz turnieju</b>, drabinka i miejsca 1v/2v/3v — F7 → Turnieje", infoStyle);
            GUILayout.Label("• <b>Historia meczów</b> (wynik, MVP, statystyki graczy) — F7 → Mecze / karta gracza", infoStyle);
            GUILayout.Label("• <b>Historia losowań</b> (RANDOMY) — zakładka Randomy", infoStyle);
            GUILayout.Space(8f);
            // The career file info is appended in the same wrapped rich-text style as the help
            // lines.
            GUILayout.Label(GetCareerFileInfo(), infoStyle);
        }
        // These End calls close the scroll view and area in reverse order of their Begin calls.
        // Mismatched pairs make GUILayout report layout errors.
        GUILayout.EndScrollView();
        GUILayout.EndArea();
        GUILayout.BeginArea(new Rect(winX + 16f, winY + winH - 44f, winW - 32f, 32f));
        GUILayout.BeginHorizontal();
        // The clear button appears only on the rooms tab and only when there is at least one
        // record.
        if (historyTab == 0 && roomHistory.Count > 0)
        {
            if (GUILayout.Button(historyClearConfirm ? "<color=#F43F5E>kliknij ponownie, aby wyczyścić</color>" : "WYCZYŚĆ HISTORIĘ", styleBtnDanger, GUILayout.Width(210f), GUILayout.Height(30f)))
            {
                // A second click while armed empties the list and then calls PersistRoomHistory.
                // The clear has to come first so that the persisted copy is the empty one.
                if (historyClearConfirm)
                {
                    roomHistory.Clear();
                    PersistRoomHistory();
                    historyClearConfirm = false;
                }
                else
                {
                    // The first click only arms the button, changes its caption to a red prompt,
                    // and records when it was armed.
                    historyClearConfirm = true;
                    historyClearConfirmAt = Time.realtimeSinceStartup;
                }
            }
            // The arming expires after 4 seconds. If it was armed at 50.0, a draw at 54.1 disarms
            // it. This check only runs while this block is drawn.
            if (historyClearConfirm && Time.realtimeSinceStartup - historyClearConfirmAt > 4f)
            {
                historyClearConfirm = false;
            }
        }
        GUILayout.FlexibleSpace();
        // ZAMKNIJ closes the window the same way the ✕ button does.
        if (GUILayout.Button("ZAMKNIJ", styleBtnSecondary, GUILayout.Width(130f), GUILayout.Height(30f)))
        {
            showHistory = false;
            historyClearConfirm = false;
        }
        GUILayout.EndHorizontal();
        GUILayout.EndArea();
    }
    /// <summary>
    /// Renders the betting help window. Its only state is showTyper and its scroll position, and
    /// all its text is static.
    /// </summary>
    private void DrawTyperWindow()
    {
        if (!showTyper)
        {
            return;
        }
        // This uses the same backdrop and frame as the history window, but with a 520 px width and
        // a height of min(460, screen height − 80). On a 700 px screen that gives 460; on a 500 px
        // screen it gives 420.
        float w0 = Screen.width;
        float h0 = Screen.height;
        float winW = 520f;
        float winH = Mathf.Min(460f, h0 - 80f);
        float winX = (w0 - winW) * 0.5f;
        float winY = (h0 - winH) * 0.5f;
        GUI.color = new Color(0f, 0f, 0f, 0.55f);
        GUI.DrawTexture(new Rect(0f, 0f, w0, h0), Texture2D.whiteTexture);
        GUI.color = Color.white;
        Rect winRect = new Rect(winX, winY, winW, winH);
        GUI.DrawTexture(new Rect(winX - 10f, winY - 10f, winW + 20f, winH + 20f), texGlowCyan);
        GUI.color = new Color(0.055f, 0.07f, 0.1f, 0.99f);
        GUI.DrawTexture(winRect, Texture2D.whiteTexture);
        GUI.color = Color.white;
        GUI.Box(winRect, string.Empty, styleOutline);
        GUI.color = new Color(0f, 0.9f, 0.8f, 1f);
        GUI.DrawTexture(new Rect(winX, winY, winW, 3f), Texture2D.whiteTexture);
        GUI.color = Color.white;
        GUIStyle titleStyle = new GUIStyle();
        titleStyle.richText = true;
        titleStyle.fontSize = 15;
        titleStyle.fontStyle = FontStyle.Bold;
        titleStyle.alignment = TextAnchor.MiddleLeft;
        titleStyle.normal.textColor = Color.white;
        GUI.Label(new Rect(winX + 16f, winY + 8f, winW - 60f, 30f), "<color=#00E5FF>🎯</color> TYPER", titleStyle);
        if (GUI.Button(new Rect(winX + winW - 40f, winY + 8f, 26f, 26f), "✕", styleBtnDanger))
        {
            showTyper = false;
        }
        // A 1 px box under the title serves as a divider line.
        GUI.Box(new Rect(winX + 16f, winY + 42f, winW - 32f, 1f), string.Empty, styleOutline);
        GUIStyle bodyStyle = new GUIStyle();
        bodyStyle.richText = true;
        bodyStyle.fontSize = 11;
        bodyStyle.wordWrap = true;
        bodyStyle.normal.textColor = new Color(0.8f, 0.84f, 0.9f, 1f);
        // Content starts 50 px down and is winH − 100 tall, which leaves it ending 50 px above the
        // bottom, clear of the footer at winH − 44.
        GUILayout.BeginArea(new Rect(winX + 16f, winY + 50f, winW - 32f, winH - 100f));
        // Storing the returned position in typerScroll keeps the scroll offset between passes.
        typerScroll = GUILayout.BeginScrollView(typerScroll);
        GUILayout.Label("<b>Jak obstawiać mecz</b>", bodyStyle);
        GUILayout.Space(2f);
        GUILayout.Label("• <color=#00E5FF>!bet 3-1 Kowalski</color> — typ wyniku + MVP", bodyStyle);
        GUILayout.Label("• <color=#00E5FF>!bet clear</color> — anulowanie swojego zakładu", bodyStyle);
        GUILayout.Label("• <color=#00E5FF>!bets</color> — tabela Typera (też w grze: F7)", bodyStyle);
        GUILayout.Space(10f);
        GUILayout.Label("<b>Punktacja</b>", bodyStyle);
        GUILayout.Label("• trafiony dokładny wynik — maksimum punktów", bodyStyle);
        GUILayout.Label("• trafiony rezultat (1/X/2) — mniej punktów", bodyStyle);
        GUILayout.Label("• trafiony MVP — dodatkowe punkty", bodyStyle);
        GUILayout.Space(10f);
        GUILayout.Label("<b>Ważne</b>", bodyStyle);
        GUILayout.Label("• zakład można zmienić do startu meczu (przed pierwszym gwizdkiem)", bodyStyle);
        GUILayout.Label("• typy widzi host i gracze — tabela aktualizuje się po meczu", bodyStyle);
        GUILayout.Label("• pełna tabela i historia typów: <b>w grze → F7 → Typer</b>", bodyStyle);
        GUILayout.Space(10f);
        GUILayout.Label("<color=#94A3B8>Okno w menu jest tylko przypomnieniem zasad i komend — obstawiasz w trakcie pokoju, na czacie.</color>", bodyStyle);
        GUILayout.EndScrollView();
        GUILayout.EndArea();
        GUILayout.BeginArea(new Rect(winX + 16f, winY + winH - 44f, winW - 32f, 32f));
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        // The footer's only action closes the window.
        if (GUILayout.Button("ZAMKNIJ", styleBtnPrimary, GUILayout.Width(140f), GUILayout.Height(30f)))
        {
            showTyper = false;
        }
        GUILayout.EndHorizontal();
        GUILayout.EndArea();
    }
    /// <summary>
    /// Renders the chat command reference. Rows come from CommandsList, and a section heading is
    /// inserted each time the section changes.
    /// </summary>
    private void DrawCommandsWindow()
    {
        if (!showCommands)
        {
            return;
        }
        float w0 = Screen.width;
        float h0 = Screen.height;
        float winW = 620f;
        // This is the widest window (620 px), with a height of min(600, screen height − 70). On a
        // 1080 px screen that is 600; on a 600 px screen it is 530.
        float winH = Mathf.Min(600f, h0 - 70f);
        float winX = (w0 - winW) * 0.5f;
        float winY = (h0 - winH) * 0.5f;
        GUI.color = new Color(0f, 0f, 0f, 0.55f);
        GUI.DrawTexture(new Rect(0f, 0f, w0, h0), Texture2D.whiteTexture);
        GUI.color = Color.white;
        Rect winRect = new Rect(winX, winY, winW, winH);
        GUI.DrawTexture(new Rect(winX - 10f, winY - 10f, winW + 20f, winH + 20f), texGlowCyan);
        GUI.color = new Color(0.055f, 0.07f, 0.1f, 0.99f);
        GUI.DrawTexture(winRect, Texture2D.whiteTexture);
        GUI.color = Color.white;
        GUI.Box(winRect, string.Empty, styleOutline);
        GUI.color = new Color(0f, 0.9f, 0.8f, 1f);
        GUI.DrawTexture(new Rect(winX, winY, winW, 3f), Texture2D.whiteTexture);
        GUI.color = Color.white;
        GUIStyle titleStyle = new GUIStyle();
        titleStyle.richText = true;
        titleStyle.fontSize = 15;
        titleStyle.fontStyle = FontStyle.Bold;
        titleStyle.alignment = TextAnchor.MiddleLeft;
        titleStyle.normal.textColor = Color.white;
        GUI.Label(new Rect(winX + 16f, winY + 8f, winW - 60f, 30f), "<color=#00E5FF>⌨</color> KOMENDY", titleStyle);
        if (GUI.Button(new Rect(winX + winW - 40f, winY + 8f, 26f, 26f), "✕", styleBtnDanger))
        {
            showCommands = false;
        }
        GUIStyle introStyle = new GUIStyle();
        introStyle.richText = true;
        // Like the history text, the intro font size takes the value of RoomHistoryMax.
        introStyle.fontSize = RoomHistoryMax;
        introStyle.wordWrap = true;
        introStyle.normal.textColor = new Color(0.62f, 0.68f, 0.76f, 1f);
        // The intro is drawn with absolute GUI.Label in a fixed 26 px strip rather than through
        // the layout, so it sits outside the scroll view.
        GUI.Label(new Rect(winX + 16f, winY + 38f, winW - 32f, 26f), "Piszesz na czacie w grze. Komendy administracyjne działają tylko dla <b>Hosta</b> i <b>Headadmina</b>.", introStyle);
        GUI.Box(new Rect(winX + 16f, winY + 66f, winW - 32f, 1f), string.Empty, styleOutline);
        // The scroll area begins below the divider at y + 74 and is winH − 126 tall, which ends it
        // 52 px above the bottom and above the footer.
        GUILayout.BeginArea(new Rect(winX + 16f, winY + 74f, winW - 32f, winH - 126f));
        commandsScroll = GUILayout.BeginScrollView(commandsScroll);
        // curSection tracks the previous row's section. A heading is emitted whenever the section
        // differs, so rows of one section must be contiguous. Sections ordered A, A, B, A would
        // print headings A, B and then A again.
        string curSection = string.Empty;
        for (int i = 0; i < CommandsList.Length; i++)
        {
            // Each CommandsList entry needs at least three strings (section, command,
            // description). A shorter entry throws.
            string section = CommandsList[i][0];
            string cmd = CommandsList[i][1];
            string desc = CommandsList[i][2];
            if (section != curSection)
            {
                curSection = section;
                GUILayout.Space(8f);
                GUIStyle hSec = new GUIStyle();
                hSec.richText = true;
                hSec.fontSize = 11;
                hSec.fontStyle = FontStyle.Bold;
                hSec.normal.textColor = new Color(0f, 0.9f, 0.8f, 1f);
                GUILayout.Label("— " + section + " —", hSec, GUILayout.Height(18f));
            }
            GUILayout.BeginHorizontal();
            // The command column is fixed at 230 px and clips, so long commands are cut instead of
            // shifting the description.
            GUILayout.Label(cmd, new GUIStyle(){ richText = true, fontSize = 11, fontStyle = FontStyle.Bold, alignment = TextAnchor.MiddleLeft, clipping = TextClipping.Clip, normal = { textColor = new Color(0.55f, 0.85f, 1f, 1f) } }, GUILayout.Width(230f), GUILayout.Height(20f));
            // The description fills the remaining width at a fixed 20 px row height.
            GUILayout.Label(desc, new GUIStyle(){ richText = true, fontSize = 11, wordWrap = true, normal = { textColor = new Color(0.8f, 0.84f, 0.9f, 1f) } }, GUILayout.Height(20f), GUILayout.ExpandWidth(true));
            GUILayout.EndHorizontal();
        }
        GUILayout.Space(10f);
        // A keyboard shortcut hint is appended once, after all command rows.
        GUILayout.Label("Skróty w grze: <b>F7</b> — okno Typer / Turniej, <b>R</b> — statystyki meczu, <b>C</b> — Twoja karta.", new GUIStyle(){ richText = true, fontSize = RoomHistoryMax, wordWrap = true, normal = { textColor = new Color(0.55f, 0.6f, 0.68f, 1f) } });
        GUILayout.EndScrollView();
        GUILayout.EndArea();
        GUILayout.BeginArea(new Rect(winX + 16f, winY + winH - 44f, winW - 32f, 32f));
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("ZAMKNIJ", styleBtnPrimary, GUILayout.Width(140f), GUILayout.Height(30f)))
        {
            showCommands = false;
        }
        GUILayout.EndHorizontal();
        GUILayout.EndArea();
    }
    /// <summary>
    /// Lazily builds the shared menu styles and layout option arrays and keeps them in fields.
    /// Later calls return immediately.
    /// </summary>
    private void EnsureMenuServerListStyles()
    {
        // _logoBrandStyle is assigned first, so a non-null value means initialisation has already
        // started.
        if (_logoBrandStyle != null) return;
        _logoBrandStyle = new GUIStyle();
        _logoBrandStyle.richText = true;
        _logoBrandStyle.fontSize = 18;
        _logoBrandStyle.fontStyle = FontStyle.Bold;
        _logoBrandStyle.alignment = TextAnchor.MiddleLeft;
        _logoCountStyle = new GUIStyle();
        _logoCountStyle.richText = true;
        _logoCountStyle.fontSize = 11;
        _logoCountStyle.alignment = TextAnchor.MiddleRight;
        _headerLabelStyle = new GUIStyle();
        _headerLabelStyle.richText = true;
        _headerLabelStyle.fontSize = RoomHistoryMax;
        _headerLabelStyle.alignment = TextAnchor.MiddleLeft;
        _headerLabelStyle.normal.textColor = new Color(0.6f, 0.7f, 0.8f, 1f);
        // The GUIStyle copy constructor clones the header style. It must run after that style is
        // configured, because later edits to the source are not carried over.
        _headerLabelCenterStyle = new GUIStyle(_headerLabelStyle);
        _headerLabelCenterStyle.alignment = TextAnchor.MiddleCenter;
        _rowLabelStyle = new GUIStyle();
        _rowLabelStyle.richText = true;
        _rowLabelStyle.fontSize = 12;
        _rowLabelStyle.normal.textColor = Color.white;
        _rowLabelStyle.alignment = TextAnchor.MiddleLeft;
        // The centered row style inherits the white text and rich text from _rowLabelStyle, then
        // changes to 11 pt and center alignment.
        _rowLabelCenterStyle = new GUIStyle(_rowLabelStyle);
        _rowLabelCenterStyle.fontSize = 11;
        _rowLabelCenterStyle.alignment = TextAnchor.MiddleCenter;
        // The empty-state style is cloned from the centered row style, so it keeps center
        // alignment and white text but uses 13 pt.
        _emptyStateStyle = new GUIStyle(_rowLabelCenterStyle);
        _emptyStateStyle.fontSize = 13;
        _subtitleStyle = new GUIStyle();
        _subtitleStyle.richText = true;
        _subtitleStyle.fontSize = RoomHistoryMax;
        _subtitleStyle.normal.textColor = new Color(0.6f, 0.65f, 0.7f, 1f);
        // This reads GUI.skin, which Unity only allows during OnGUI, so this method has to be
        // called from there.
        _nickPreviewStyle = new GUIStyle(GUI.skin.label);
        _nickPreviewStyle.richText = true;
        _nickPreviewStyle.fontSize = 11;
        _nickPreviewStyle.alignment = TextAnchor.MiddleLeft;
        // The layout option arrays are built once here, so the same arrays can be passed on every
        // pass instead of new ones being built each time.
        _headerLogoOptions = new GUILayoutOption[] { GUILayout.Width(220f), GUILayout.Height(40f) };
        _headerCountOptions = new GUILayoutOption[] { GUILayout.Height(40f) };
        _headerButtonOptions = new GUILayoutOption[] { GUILayout.Width(115f), GUILayout.Height(34f) };
        _headerHeaderRowOptions = new GUILayoutOption[] { GUILayout.Height(32f) };
        _headerLabelOptions = new GUILayoutOption[] { GUILayout.Height(32f) };
        // An empty options array applies no width or height constraints.
        _emptyLabelOptions = new GUILayoutOption[0];
        _nickTextFieldOptions = new GUILayoutOption[] { GUILayout.Height(30f) };
        _nickPreviewOptions = new GUILayoutOption[] { GUILayout.Height(18f) };
        _flagButtonOptions = new GUILayoutOption[] { GUILayout.Height(38f), GUILayout.Width(90f) };
        _brightnessButtonOptions2 = new GUILayoutOption[] { GUILayout.Height(40f) };
        _refreshButtonOptions = new GUILayoutOption[] { GUILayout.Height(34f) };
        _quitButtonOptions = new GUILayoutOption[] { GUILayout.Width(95f), GUILayout.Height(34f) };
        _headerTr29Options = new GUILayoutOption[] { GUILayout.Width(65f), GUILayout.Height(32f) };
        _headerHasloOptions = new GUILayoutOption[] { GUILayout.Width(35f), GUILayout.Height(32f) };
        _headerTr30Options = new GUILayoutOption[] { GUILayout.Width(88f), GUILayout.Height(32f) };
    }
}
