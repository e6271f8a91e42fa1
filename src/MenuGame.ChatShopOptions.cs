/*
 * Draws three IMGUI panels for the in-game menu, and they hold their state in fields that last
 * across frames. The chat panel keeps its own position, size, font scale and drag or resize state,
 * re-clamps that rect into the given bounds on every call, then draws the history, action bar and
 * input field. The shop and options bodies are window callbacks drawn at fixed pixel sizes.
 * Options pushes changes through manager singletons and PlayerPrefs as they happen, and some
 * settings are written only when ZAPISZ calls SaveOptions. Because GUI.skin and Event.current are
 * read here, every method must run inside an OnGUI pass.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

public partial class MenuGame : MonoBehaviour {
    // ─────────────────────────────────────────
    // Initialize player list GUI styles
    // ─────────────────────────────────────────
    private void EnsurePlayerListStyles() {
        // The header style doubles as the marker for all four styles, so they are built once on
        // the first call. They copy GUI.skin.label, which can only be read during OnGUI.
        if (playerListHeaderStyle != null) return;
        playerListHeaderStyle = new GUIStyle(GUI.skin.label);
        playerListHeaderStyle.fontSize = 11;
        playerListHeaderStyle.fontStyle = FontStyle.Bold;
        playerListHeaderStyle.alignment = TextAnchor.MiddleLeft;
        playerListHeaderStyle.padding = new RectOffset(8, 0, 0, 0);
        playerListHeaderStyle.normal.textColor = Color.white;

        playerListCountStyle = new GUIStyle(GUI.skin.label);
        playerListCountStyle.fontSize = 11;
        playerListCountStyle.alignment = TextAnchor.MiddleRight;
        playerListCountStyle.padding = new RectOffset(0, 8, 0, 0);
        playerListCountStyle.normal.textColor = new Color(1f, 1f, 1f, 0.7f);

        playerListEmptyStyle = new GUIStyle(GUI.skin.label);
        playerListEmptyStyle.fontSize = 10;
        playerListEmptyStyle.fontStyle = FontStyle.Italic;
        playerListEmptyStyle.alignment = TextAnchor.MiddleCenter;
        playerListEmptyStyle.normal.textColor = new Color(1f, 1f, 1f, 0.4f);

        playerListBadgeStyle = new GUIStyle(GUI.skin.label);
        playerListBadgeStyle.fontSize = 9;
        playerListBadgeStyle.fontStyle = FontStyle.Bold;
        playerListBadgeStyle.alignment = TextAnchor.MiddleCenter;
    }

    /// <summary>
    /// Draws the chat panel and handles its input in one pass per IMGUI event. rect seeds the panel
    /// only on first use; after that chatWindowRect is the source, and it is clamped into
    /// boundsRect and written back each call. The rect is kept between the bounds pass, the drag
    /// and resize handling and the draw, so a moved or resized panel shows in the same event.
    /// </summary>
    public virtual void Chat(Rect rect, Rect boundsRect) {
        // Take the given rect on first use
        if (chatWindowRect.width <= 0f || chatWindowRect.height <= 0f) chatWindowRect = rect;
        // From here the stored rect is used, so later changes to the incoming rect are ignored.
        rect = chatWindowRect;

        // Styles
        if (chatHistoryStyle == null) {
            // Built once from the skin's ChatArea style and shrunk by 2 points with a floor of 8.
            // For example, 14 becomes 12, 9 becomes 8, and a size of 0 (the skin default) becomes
            // 12. chatBaseFontSize keeps this value so that zoom always scales from it and never
            // compounds.
            chatHistoryStyle = new GUIStyle(GUI.skin.GetStyle("ChatArea"));
            chatHistoryStyle.richText = true;
            chatHistoryStyle.fontSize = chatHistoryStyle.fontSize > 0 ? Mathf.Max(8, chatHistoryStyle.fontSize - 2) : 12;
            chatBaseFontSize = chatHistoryStyle.fontSize;
        }

        // Clamp rect inside playground bounds
        rect.width = Mathf.Clamp(rect.width, 260f, Mathf.Max(260f, boundsRect.width));
        rect.height = Mathf.Clamp(rect.height, 140f, Mathf.Max(140f, boundsRect.height));
        float maxX = Mathf.Max(boundsRect.x, boundsRect.xMax - rect.width);
        float maxY = Mathf.Max(boundsRect.y, boundsRect.yMax - rect.height);
        rect.x = Mathf.Clamp(rect.x, boundsRect.x, maxX);
        rect.y = Mathf.Clamp(rect.y, boundsRect.y, maxY);

        // Handle drag/resize input
        float grabHeight = 30f;
        // The top 30 pixels are the drag handle. The four 16x16 squares are centred on the corners
        // and reach 8 pixels outside the panel.
        Rect titleBar = new Rect(rect.x, rect.y, rect.width, grabHeight);
        Rect[] corners = new Rect[] {
            new Rect(rect.x - 8, rect.y - 8, 16, 16),                      // TL
            new Rect(rect.xMax - 8, rect.y - 8, 16, 16),                   // TR
            new Rect(rect.x - 8, rect.yMax - 8, 16, 16),                   // BL
            new Rect(rect.xMax - 8, rect.yMax - 8, 16, 16)                 // BR
        };

        Event e = Event.current;
        // Hover detection for resize handles (prevents drag from stealing clicks near corners)
        int hoverCorner = -1;
        // Corner hits are tested only on move, repaint and press, so hoverCorner stays -1 during
        // MouseDrag, and ongoing drags rely on the saved state instead.
        if (e.type == EventType.MouseMove || e.type == EventType.Repaint || e.type == EventType.MouseDown) {
            for (int i = 0; i < 4; i++)
                if (corners[i].Contains(e.mousePosition)) { hoverCorner = i; break; }
        }

        // Resize start (on corners)
        if (!chatDragging && hoverCorner >= 0 && e.type == EventType.MouseDown && e.button == 0) {
            // The resize starts from a snapshot of the rect and the mouse position, so each
            // MouseDrag is measured from the press point and errors do not build up.
            chatResizeCorner = hoverCorner;
            chatRectSnapshot = rect;
            chatResizeStartMouse = new Vector2(e.mousePosition.x, e.mousePosition.y);
            e.Use();
            // Clearing hoverCorner keeps the drag check below from starting as well in the same
            // MouseDown, since a top corner also lies over the title bar.
            hoverCorner = -1; // don't drag afterwards
        }

        // Drag start (from title bar) - only if not resizing and not over a corner
        if (!chatDragging && chatResizeCorner < 0 && hoverCorner < 0 && e.type == EventType.MouseDown && e.button == 0 && !e.alt && !e.control && !e.command) {
            if (titleBar.Contains(e.mousePosition)) {
                chatDragging = true;
                // The grab offset keeps the panel's point under the cursor fixed as the panel
                // moves.
                chatDragOffset = new Vector2(e.mousePosition.x - rect.x, e.mousePosition.y - rect.y);
                e.Use();
            }
        }

        // Drag move
        if (chatDragging) {
            if (e.type == EventType.MouseDrag) {
                Vector2 newPos = new Vector2(e.mousePosition.x - chatDragOffset.x, e.mousePosition.y - chatDragOffset.y);
                rect.position = newPos;
                // Re-clamp after move
                float maxX2 = Mathf.Max(boundsRect.x, boundsRect.xMax - rect.width);
                float maxY2 = Mathf.Max(boundsRect.y, boundsRect.yMax - rect.height);
                rect.x = Mathf.Clamp(rect.x, boundsRect.x, maxX2);
                rect.y = Mathf.Clamp(rect.y, boundsRect.y, maxY2);
                e.Use();
            } else if (e.type == EventType.MouseUp || e.type == EventType.ScrollWheel) {
                chatDragging = false;
            }
        }

        // Resize move
        if (chatResizeCorner >= 0) {
            if (e.type == EventType.MouseDrag) {
                // Only the vertical delta is read, so the width and x never change while resizing.
                float deltaY = e.mousePosition.y - chatResizeStartMouse.y;
                Rect snap = chatRectSnapshot;
                int corner = chatResizeCorner;

                // Only allow vertical resizing by dragging the top/bottom edges
                if (corner == 0 || corner == 1) {
                    // Top edge: adjust Y and height together so bottom stays fixed
                    float newY = Mathf.Clamp(snap.y + deltaY, boundsRect.y, (snap.yMax - 140f));
                    rect = new Rect(snap.x, newY, snap.width, (snap.yMax - newY));
                } else {
                    // Bottom edge: adjust height only (top stays fixed)
                    float newHeight = Mathf.Clamp(snap.height + deltaY, 140f, boundsRect.yMax - snap.y);
                    rect = new Rect(snap.x, snap.y, snap.width, newHeight);
                }
                e.Use();
            } else if (e.type == EventType.MouseUp) {
                chatResizeCorner = -1;
            }
        }

        // When the left mouse button is not held, cancel drag and resize
        if (!Input.GetMouseButton(0)) {
            // Polling the real button catches a release that happened outside this GUI, where
            // IMGUI never delivered MouseUp, so no drag stays stuck on.
            chatDragging = false;
            chatResizeCorner = -1;
        }

        // Save back
        chatWindowRect = rect;

        // Handle ctrl + mouse wheel to resize text
        if (e.type == EventType.ScrollWheel && e.control && rect.Contains(e.mousePosition)) {
            // Wheel-down zooms in and wheel-up zooms out, in 0.15 steps between 0.6 and 2.0,
            // matching the + and - buttons below.
            if (e.delta.y > 0) chatFontScale = Mathf.Min(2.0f, chatFontScale + 0.15f);
            else chatFontScale = Mathf.Max(0.6f, chatFontScale - 0.15f);
            e.Use();
        }

        // Draw themed background and border
        GUI.color = new Color(0.075f, 0.095f, 0.15f, 0.5f);
        // whiteTexture tinted through GUI.color draws flat colour fills. GUI.color is reset to
        // white before the labels and controls so the tint does not carry over to them.
        GUI.DrawTexture(rect, Texture2D.whiteTexture);
        // Title bar backdrop
        GUI.color = new Color(0.1f, 0.135f, 0.21f, 0.6f);
        GUI.DrawTexture(titleBar, Texture2D.whiteTexture);
        
        // Blue accent borders matching premium theme
        GUI.color = new Color(0.28f, 0.44f, 0.72f, 0.9f);
        GUI.DrawTexture(new Rect(rect.x, rect.y + grabHeight - 2f, rect.width, 2f), Texture2D.whiteTexture); // title baseline
        GUI.color = new Color(0.28f, 0.44f, 0.72f, 0.6f);
        GUI.DrawTexture(new Rect(rect.x, rect.y, rect.width, 1.5f), Texture2D.whiteTexture); // top edge
        GUI.DrawTexture(new Rect(rect.x, rect.yMax - 1.5f, rect.width, 1.5f), Texture2D.whiteTexture); // bottom edge
        GUI.DrawTexture(new Rect(rect.x, rect.y, 1.5f, rect.height), Texture2D.whiteTexture); // left edge
        GUI.DrawTexture(new Rect(rect.xMax - 1.5f, rect.y, 1.5f, rect.height), Texture2D.whiteTexture); // right edge

        GUI.color = Color.white;

        if (_chatTitleStyle == null) {
            _chatTitleStyle = new GUIStyle(GUI.skin.label);
            _chatTitleStyle.richText = true;
            _chatTitleStyle.fontSize = 13;
            _chatTitleStyle.fontStyle = FontStyle.Bold;
            _chatTitleStyle.alignment = TextAnchor.MiddleCenter;
            _chatTitleStyle.padding = new RectOffset(0, 0, 0, 0);
            _chatTitleStyle.normal.textColor = new Color(0.55f, 0.75f, 1f, 1f);
        }
        GUI.Label(titleBar, "CZAT", _chatTitleStyle);
        // The content area is inset 6 pixels on each side and starts 3 pixels below the title bar.
        GUILayout.BeginArea(new Rect(rect.x + 6f, rect.y + grabHeight + 3f, rect.width - 12f, rect.height - grabHeight - 6f));
        GUILayout.BeginVertical(_emptyOptions);

        chatScroll = GUILayout.BeginScrollView(chatScroll, false, true, _chatScrollViewOptions);

        // Apply scaled style for drawing
        GUIStyle scaledHistory = new GUIStyle(chatHistoryStyle);
        // A fresh copy is made for each event so the cached base style keeps its size. Example:
        // base 12 at scale 1.15 gives round(13.8) = 14; at scale 0.6 it gives 7.2, which rounds to
        // 7 and is raised to 8.
        scaledHistory.fontSize = Mathf.Max(8, Mathf.RoundToInt(chatBaseFontSize * chatFontScale));

        // Ctrl+C / Cmd+C custom copy (strips color tags)
        Event copyEvent = Event.current;
        // This runs before the TextArea is drawn so that, when a selection exists, the key event
        // is consumed here and the area's own copy does not overwrite the clipboard.
        if (copyEvent.type == EventType.KeyDown && copyEvent.keyCode == KeyCode.C && (copyEvent.control || copyEvent.command)) {
            if (GUI.GetNameOfFocusedControl() == "chatHistory") {
                var editor = GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl) as TextEditor;
                if (editor != null && editor.text != null) {
                    // cursorIndex and selectIndex can be in either order, so min and max give the
                    // range. Both are clamped to the text length before Substring, and an empty
                    // selection leaves the event for the default handling.
                    int startIndex = Mathf.Min(editor.cursorIndex, editor.selectIndex);
                    int endIndex = Mathf.Max(editor.cursorIndex, editor.selectIndex);
                    startIndex = Mathf.Clamp(startIndex, 0, editor.text.Length);
                    endIndex = Mathf.Clamp(endIndex, 0, editor.text.Length);
                    if (endIndex > startIndex) {
                        string selected = editor.text.Substring(startIndex, endIndex - startIndex);
                        GUIUtility.systemCopyBuffer = RemoveColorTags(selected);
                        copyEvent.Use();
                    }
                }
            }
        }

        // Use a selectable, multi-line text area for chat history so links can be selected
        GUI.SetNextControlName("chatHistory");
        // The return value is dropped, so typing into the history never changes chatTextArea; the
        // area is only used for display and selection.
        GUILayout.TextArea(chatTextArea, scaledHistory, _expandHeightOption);

        GUILayout.EndScrollView();

        // ── Action bar: Copy | 🗑️ | Zoom Out | Zoom In ──
        GUILayout.BeginHorizontal(_emptyOptions);
        GUILayout.FlexibleSpace();

        if (GUILayout.Button("Copy", _copyButtonOptions)) {
            // Copies the whole history, not just the selection, through the same tag stripping.
            GUIUtility.systemCopyBuffer = RemoveColorTags(chatTextArea);
        }

        GUILayout.Space(4f);

        if (GUILayout.Button("🗑\uFE0F", _clearButtonOptions)) {
            ClearChat();
        }

        GUILayout.Space(4f);

        if (GUILayout.Button("-", GUILayout.Width(30f), GUILayout.Height(24f))) {
            chatFontScale = Mathf.Max(0.6f, chatFontScale - 0.15f);
        }

        GUILayout.Space(4f);

        if (GUILayout.Button("+", GUILayout.Width(30f), GUILayout.Height(24f))) {
            chatFontScale = Mathf.Min(2.0f, chatFontScale + 0.15f);
        }

        GUILayout.EndHorizontal();

        // Input row
        GUI.SetNextControlName("message");

        // Enter key handling
        if (Event.current.type == EventType.KeyDown && (Event.current.keyCode == KeyCode.KeypadEnter || Event.current.keyCode == KeyCode.Return)) {
            if (GUI.GetNameOfFocusedControl() == "message" && !string.IsNullOrEmpty(chatInput)) {
                if (GameManager.instance != null) {
                    GameManager.instance.ParseChatService(chatInput);
                }
                // An infinite y is clamped by the scroll view to its maximum, so the history jumps
                // to the newest line.
                chatScroll = new Vector2(0, float.PositiveInfinity);
                chatInput = "";
                Event.current.Use();
            }
        }

        // The field length is capped at StaticVariables.chatLengthMax, and the counter below shows
        // the same limit.
        chatInput = GUILayout.TextField(chatInput, StaticVariables.chatLengthMax, _emptyOptions);

        if (string.IsNullOrEmpty(chatInput) && GUI.GetNameOfFocusedControl() != "message") {
            // The hint is drawn over the rect of the field just laid out, 5 pixels in, only while
            // it is empty and not focused.
            Rect lastRect = GUILayoutUtility.GetLastRect();
            GUI.Label(new Rect(lastRect.x + 5, lastRect.y, lastRect.width, lastRect.height), "/t - czat drużynowy", _placeholderStyle);
        }

        GUILayout.Label(string.Format("{0} / {1}", chatInput.Length, StaticVariables.chatLengthMax), _charCounterStyle, _emptyOptions);

        if (GUI.GetNameOfFocusedControl() == "message") {
            // While the message field has focus, its caret and selection indices are copied out
            // every event so other code can read them.
            TextEditor te = (TextEditor)GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl);
            if (te != null) {
                messageFieldPos = te.cursorIndex;
                messageFieldSelectPos = te.selectIndex;
            }
        }

        GUILayout.EndVertical();
        GUILayout.EndArea();
    }

    /// <summary>
    /// Shop window: visual preview of available skins and racing numbers.
    /// Embedded ShopManager.ItemChangeBox lets users cycle through skins/numbers.
    /// </summary>
    private void ShopWindowContents(int id) {
        // The layout is fixed at 500x350. The shop's background and item box sit at hard-coded
        // offsets inside it, and both are skipped when ShopManager.instance is missing.
        InitPremiumGameStyles();

        // Window background
        GUI.Box(new Rect(0, 0, 500, 350), string.Empty, pgStyleModal);
        GUI.Box(new Rect(0, 0, 500, 2), string.Empty, pgBtnPrimary);

        // Header
        GUI.Label(new Rect(0, 5, 500, 22), "🛒 SHOP — PODGLĄD SKÓREK I NUMERÓW", new GUIStyle(pgStyleHeader) {
            fontSize = 16,
            alignment = TextAnchor.MiddleCenter,
            normal = new GUIStyleState() { textColor = new Color(0.55f, 0.75f, 1f, 1f) }
        });

        // Embed ShopManager's item preview (Skins + Numbers with < > navigation)
        if (ShopManager.instance != null) {
            // Optional background container
            if (ShopManager.instance.shopBG != null) {
                GUI.DrawTexture(new Rect(60, 114, 380f, 120f), ShopManager.instance.shopBG);
            }
            ShopManager.instance.ItemChangeBox(72f, 126f);
        }

        // Close button at the bottom
        GUILayout.BeginArea(new Rect(20, 308, 460, 30));
        if (GUILayout.Button("✕ ZAMKNIJ", pgBtnSecondary, GUILayout.Height(30f), GUILayout.ExpandWidth(true))) {
            showShopWindow = false;
        }
        GUILayout.EndArea();

        // Called last so the buttons drawn above take their clicks first, and the rest of the
        // window acts as the drag handle.
        GUI.DragWindow();
    }

    /// <summary>
    /// Draws the settings window body. Each call first keeps the shirt preview in step with the
    /// typed team code, then lays out the sections inside a 450-pixel scroll view. Toggles apply
    /// their effects at once through callbacks, and ANULUJ and ZAPISZ close the subwindows.
    /// </summary>
    private void OptionsWindowContents(int id) {
        InitPremiumGameStyles();

        if (teamShirtsCode == null) teamShirtsCode = "";

        // The code is normalised to upper case and trimmed before it is compared. A new preview
        // load starts only when the value differs from the last requested one, so a coroutine is
        // not started every frame.
        string currentShirtCode = (teamShirtsCode ?? "").ToUpper().Trim();
        if (currentShirtCode != shirtPreviewRequestedCode) {
            shirtPreviewRequestedCode = currentShirtCode;
            randomShirtSearchStatus = string.Empty;
            shirtPreviewLoading = false;
            // Old preview textures are cleared before the new request. An empty code just leaves
            // the preview cleared with loading off.
            ClearShirtPreviewTextures();
            if (!string.IsNullOrEmpty(currentShirtCode)) {
                shirtPreviewLoading = true;
                StartCoroutine(LoadShirtPreview2D(currentShirtCode));
            }
        }

        // These are assigned on every call, so anti-aliasing is 0 and betterGameplay is true
        // whenever this window is drawn.
        aaLevelOption = 0;
        QualitySettings.antiAliasing = 0;
        betterGameplay = true;

        float modalWidth = 520f;
        float modalHeight = 620f;

        GUI.Box(new Rect(0, 0, modalWidth, modalHeight), string.Empty, pgStyleModal);
        GUI.Box(new Rect(0, 0, modalWidth, 2), string.Empty, pgBtnPrimary);

        GUILayout.BeginArea(new Rect(20, 20, modalWidth - 40, modalHeight - 40));

        GUILayout.Label("USTAWIENIA GRY", pgStyleHeader);
        GUILayout.Space(10);

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("🛒 SHOP — podgląd skórek i numerów", pgBtnSecondary, GUILayout.Height(40f), GUILayout.ExpandWidth(true))) {
            GUI.FocusControl("");
            shirtPreviewWindowOpen = false;
            savedShirtsWindowOpen = false;
            options = false;
            // Opening the shop closes options and the shirt subwindows, and hands over a zero-size
            // shopWindowRect.
            shopWindowRect = new Rect(0, 0, 0, 0);
            showShopWindow = true;
        }
        GUILayout.EndHorizontal();

        GUILayout.Space(8);

        optionScroll = GUILayout.BeginScrollView(optionScroll, false, false, GUILayout.Height(450));

        // --- Team Look Section ---
        GUILayout.BeginVertical(pgStylePanel);
        DrawSubHeader("Wygląd drużyny");

        GUILayout.BeginHorizontal();
        GUILayout.Label("Kod koszulek:", new GUIStyle(GUI.skin.label) { 
            normal = { textColor = Color.white }, 
            alignment = TextAnchor.MiddleLeft,
            fixedHeight = 30f,
            fixedWidth = 110f
        });
        GUIStyle codeStyle = new GUIStyle(GUI.skin.textField) { 
            alignment = TextAnchor.MiddleCenter,
            fontStyle = FontStyle.Bold
        };
        // Input is limited to 4 characters and is upper-cased and trimmed as it is typed, so the
        // comparison at the top sees the same form next frame.
        teamShirtsCode = GUILayout.TextField(teamShirtsCode ?? "", 4, codeStyle, GUILayout.Width(90), GUILayout.Height(30)).ToUpper().Trim();
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("Pobierz kody", pgBtnSecondary, GUILayout.Width(130), GUILayout.Height(30))) {
            StaticVariables.OpenURLTop(StaticVariables.domain3D + "/?url=teams");
        }
        GUILayout.EndHorizontal();

        GUILayout.Space(8);
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Podgląd", pgBtnSecondary, GUILayout.Width(210), GUILayout.Height(34))) {
            GUI.FocusControl("");
            shirtPreviewWindowOpen = true;
            savedShirtsWindowOpen = false;
        }
        if (GUILayout.Button("Zapisane koszulki", pgBtnSecondary, GUILayout.Width(210), GUILayout.Height(34))) {
            GUI.FocusControl("");
            savedShirtsWindowOpen = true;
            shirtPreviewWindowOpen = false;
        }
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();

        GUILayout.Space(10);

        // --- Graphics & Performance ---
        GUILayout.BeginVertical(pgStylePanel);
        DrawSubHeader("Jakość grafiki i Wydajność");
        // The low and ultra texture modes exclude each other: turning one on turns the other off
        // before its apply method runs.
        DrawToggleRow("Tryb niskich tekstur", ref lowQualityMode, pgToggleOn, pgToggleOff, () => {
            if (lowQualityMode) ultraQualityMode = false;
            ApplyLowQualityMode(lowQualityMode);
        });
        DrawToggleRow("Maksymalne tekstury", ref ultraQualityMode, pgToggleOn, pgToggleOff, () => {
            if (ultraQualityMode) lowQualityMode = false;
            ApplyUltraQualityMode(ultraQualityMode);
        });
        GUILayout.EndVertical();

        GUILayout.Space(10);

        // --- Display & Windows ---
        GUILayout.BeginVertical(pgStylePanel);
        DrawSubHeader("Ekran i Skalowanie");
        GUILayout.BeginHorizontal();
        GUILayout.Label("Skala okna:", new GUIStyle(GUI.skin.label) { 
            normal = { textColor = Color.white }, 
            alignment = TextAnchor.MiddleLeft,
            fixedHeight = 30f
        });
        string[] scaleNames = { "90%", "75%", "60%", "50%" };
        int[] scaleVals = { 90, 75, 60, 50 };
        // A stored scale not in the list highlights 90% but does not change windowScale.
        int currentScaleIdx = System.Array.IndexOf(scaleVals, windowScale);
        if (currentScaleIdx < 0) currentScaleIdx = 0;
        for (int i = 0; i < scaleNames.Length; i++) {
            if (GUILayout.Button(scaleNames[i], i == currentScaleIdx ? pgToggleOn : pgToggleOff, GUILayout.Width(50), GUILayout.Height(30))) {
                windowScale = scaleVals[i];
                if (!isFullscreen) {
                    // The size comes from the monitor's current resolution. For example, 1920x1080
                    // at 75% gives a 1440x810 windowed size. In fullscreen only the preference is
                    // stored.
                    Screen.SetResolution((int)(Screen.currentResolution.width * (windowScale / 100f)), (int)(Screen.currentResolution.height * (windowScale / 100f)), false);
                }
                PlayerPrefs.SetInt("windowScale", windowScale);
            }
        }
        GUILayout.EndHorizontal();

        GUILayout.Space(5);
        // The callback applies fullscreen and stores the new value as 1 or 0.
        DrawToggleRow("Pełny ekran (F11)", ref isFullscreen, pgToggleOn, pgToggleOff, () => {
            ToggleFullscreen(isFullscreen);
            PlayerPrefs.SetInt("isFullscreen", isFullscreen ? 1 : 0);
        });

        GUILayout.Space(8);
        GUILayout.Label("Przezroczystość menu: " + Mathf.RoundToInt(menuTransparency * 100) + "%");
        float newMenuTransparency = GUILayout.HorizontalSlider(menuTransparency, 0.25f, 1f, GUILayout.ExpandWidth(true));
        // Approximately keeps PlayerPrefs from being written every frame while the slider is idle.
        // The value stays within 0.25 to 1, shown as 25% to 100%.
        if (!Mathf.Approximately(newMenuTransparency, menuTransparency)) {
            menuTransparency = newMenuTransparency;
            PlayerPrefs.SetFloat("menuTransparency", menuTransparency);
            PlayerPrefs.Save();
        }
        GUILayout.EndVertical();

        GUILayout.Space(10);

        // --- Gameplay & Network ---
        GUILayout.BeginVertical(pgStylePanel);
        DrawSubHeader("Rozgrywka i Sieć");
        // The callback sets the flag back to true.
        DrawToggleRow("Wspomaganie silnika", ref betterGameplay, pgToggleOn, pgToggleOff, () => betterGameplay = true);

        string replayRecordingLabel = "Automatyczne nagrywanie powtórek";
        if (ReplayManager.instance != null && ReplayManager.instance.isRecording) {
            replayRecordingLabel += "[Nagrywanie włączone";
        } else if (autoRecordReplays) {
            replayRecordingLabel = replayRecordingLabel ?? string.Empty;
        }
        // The toggle state is written to PlayerPrefs and saved right away.
        DrawToggleRow(replayRecordingLabel, ref autoRecordReplays, pgToggleOn, pgToggleOff, () => {
            PlayerPrefs.SetInt("autoRecordReplays", autoRecordReplays ? 1 : 0);
            PlayerPrefs.Save();
        });

        GUILayout.BeginHorizontal();
        GUILayout.Label("Pokaż nicki graczy", new GUIStyle(GUI.skin.label) { 
            normal = { textColor = Color.white }, 
            alignment = TextAnchor.MiddleLeft,
            fixedHeight = 30f
        });
        GUILayout.FlexibleSpace();
        if (GUILayout.Button(isPlayerNamesOn ? "Włączone" : "Wyłączone", isPlayerNamesOn ? pgToggleOn : pgToggleOff, GUILayout.Width(120), GUILayout.Height(30))) {
            // This flips only the local flag and GameManager's copy; nothing is written to
            // PlayerPrefs here.
            isPlayerNamesOn = !isPlayerNamesOn;
            if (GameManager.instance != null) GameManager.instance.playerNamesEnabled = isPlayerNamesOn;
        }
        GUILayout.EndHorizontal();
        // The static field is toggled directly, and its value is stored as 1 or 0.
        DrawToggleRow("Anti-Lag", ref StaticVariables.clientKickPrediction, pgToggleOn, pgToggleOff, () => PlayerPrefs.SetInt("clientKickPrediction", StaticVariables.clientKickPrediction ? 1 : 0));

        GUILayout.EndVertical();

        GUILayout.Space(10);

        // --- Audio ---
        GUILayout.BeginVertical(pgStylePanel);
        DrawSubHeader("Dźwięk i Muzyka");
        // Both audio toggles forward the new state to AudioManager when an instance exists.
        DrawToggleRow("SFX", ref isSoundOn, pgToggleOn, pgToggleOff, () => {
            if (AudioManager.instance != null) AudioManager.instance.SetSoundState(isSoundOn);
        });
        DrawToggleRow("Ambient", ref isAmbientOn, pgToggleOn, pgToggleOff, () => {
            if (AudioManager.instance != null) AudioManager.instance.SetAmbientState(isAmbientOn);
        });

        GUILayout.Space(5);
        GUILayout.BeginHorizontal();
        GUILayout.Label("Głośność:", new GUIStyle(GUI.skin.label) { 
            normal = { textColor = Color.white }, 
            alignment = TextAnchor.MiddleLeft,
            fixedWidth = 90
        });
        GUILayout.BeginVertical();
        GUILayout.Space(8);
        float newVolume = GUILayout.HorizontalSlider(volume, 0.0f, 1.0f, GUILayout.Width(200f));
        GUILayout.EndVertical();
        // The volume is sent to AudioManager only when the slider moves. The label shows it as a
        // whole percentage from 0 to 100.
        if (!Mathf.Approximately(newVolume, volume)) {
            volume = newVolume;
            if (AudioManager.instance != null) AudioManager.instance.SetVolume(volume);
        }
        GUILayout.Label($"<color=#00E5FF>{Mathf.RoundToInt(volume * 100)}%</color>", new GUIStyle(GUI.skin.label) { 
            richText = true, 
            alignment = TextAnchor.MiddleRight,
            fixedWidth = 45
        });
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();

        GUILayout.EndScrollView();

        GUILayout.FlexibleSpace();

        GUILayout.BeginHorizontal();
        // Cancel only closes the window and subwindows; settings already applied by toggles or
        // sliders stay in effect.
        if (GUILayout.Button("✕ ANULUJ", pgBtnSecondary, GUILayout.Width(200), GUILayout.Height(40))) {
            shirtPreviewWindowOpen = false;
            savedShirtsWindowOpen = false;
            options = false;
        }

        GUILayout.FlexibleSpace();

        if (GUILayout.Button("✓ ZAPISZ", pgBtnPrimary, GUILayout.Width(200), GUILayout.Height(40))) {
            shirtPreviewWindowOpen = false;
            savedShirtsWindowOpen = false;
            // Saving closes the subwindows and calls SaveOptions, but options is not set to false
            // here as it is on cancel.
            SaveOptions();
        }
        GUILayout.EndHorizontal();

        GUILayout.EndArea();
        // Dragging is enabled for the whole window after all controls have been drawn.
        GUI.DragWindow();
    }
}
