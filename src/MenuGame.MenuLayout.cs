/*
 * Draws the in-game menu with Unity's immediate-mode GUI, so every method here runs inside OnGUI
 * passes and must balance its layout Begin/End calls within each pass. ModsWindow reads
 * GameManager.instance to decide who may change options and sends changes back through its
 * setters. DrawPopups opens a GUI.Window for each raised flag and writes the returned rect back
 * into a field, so dragged windows keep their position. The layout methods share the menu Rect r
 * to place the rosters, the action buttons and the auto-admin toggle. Cached fields (styles, clock
 * strings, bar rects, focus state) are filled lazily or on change, and the focus state is cleared
 * only on Repaint.
 */
using System;
using Open.Nat;
using UnityEngine;
using UnityEngine.Networking;

public partial class MenuGame : MonoBehaviour
{
	/// <summary>
	/// okno modyfikacji - maksymalni piłek, itp.
	/// </summary>
	/// <param name="id">Identifier.</param>
	void ModsWindow(int id)
	{
		// Network.isClient is false on the host and also when there is no legacy network
		// connection, so both cases take the host path below.
		bool isClient = Network.isClient;
		bool localHeadAdmin = GameManager.instance != null && GameManager.instance.localPlayer != null && GameManager.instance.localPlayer.headadmin;
		bool isWarmup = GameManager.instance != null && GameManager.instance.isWarmup;
		// Options are editable only during warmup, and only by the host or a head admin. For
		// example, a client head admin in warmup gets true, and the host outside warmup gets
		// false.
		bool canChangeOptions = (!isClient || localHeadAdmin) && isWarmup;
		// Style dla przycisków - lazy init
		if (!_modsStylesReady || _modsBtnPlus == null)
		{
			// The plus and minus styles are kept in fields and built once. They are rebuilt if the
			// field is null even when the flag says ready. GUI.skin is only valid inside OnGUI.
			_modsBtnPlus = new GUIStyle(GUI.skin.button);
			_modsBtnPlus.fontStyle = FontStyle.Bold;
			_modsBtnPlus.fontSize = 16;
			_modsBtnPlus.normal.textColor = new Color(0.4f, 1f, 0.5f);
			_modsBtnPlus.hover.textColor = new Color(0.6f, 1f, 0.7f);
			_modsBtnMinus = new GUIStyle(GUI.skin.button);
			_modsBtnMinus.fontStyle = FontStyle.Bold;
			_modsBtnMinus.fontSize = 16;
			_modsBtnMinus.normal.textColor = new Color(1f, 0.4f, 0.4f);
			_modsBtnMinus.hover.textColor = new Color(1f, 0.6f, 0.6f);
			_modsStylesReady = true;
		}
		
		// Unlike the plus and minus styles, these styles are allocated again on every call, which
		// means every GUI event.
		GUIStyle headerStyle = new GUIStyle(GUI.skin.label);
		headerStyle.fontSize = 18;
		headerStyle.fontStyle = FontStyle.Bold;
		headerStyle.alignment = TextAnchor.MiddleCenter;
		headerStyle.normal.textColor = new Color(0.3f, 0.8f, 1f);
		GUIStyle sectionStyle = new GUIStyle(GUI.skin.label);
		sectionStyle.fontSize = 13;
		sectionStyle.fontStyle = FontStyle.Bold;
		sectionStyle.normal.textColor = new Color(1f, 0.8f, 0.3f);
		sectionStyle.padding = new RectOffset(4, 4, 4, 4);
		GUIStyle labelStyle = new GUIStyle(GUI.skin.label);
		labelStyle.fontSize = 12;
		labelStyle.normal.textColor = new Color(0.85f, 0.85f, 0.9f);
		GUIStyle valueStyle = new GUIStyle(GUI.skin.label);
		valueStyle.fontSize = 14;
		valueStyle.fontStyle = FontStyle.Bold;
		valueStyle.alignment = TextAnchor.MiddleCenter;
		valueStyle.normal.textColor = new Color(0.3f, 1f, 0.8f);
		GUIStyle infoStyle = new GUIStyle(GUI.skin.label);
		infoStyle.fontSize = 12;
		infoStyle.fontStyle = FontStyle.Bold;
		infoStyle.alignment = TextAnchor.MiddleCenter;
		infoStyle.wordWrap = true;
		infoStyle.richText = true;
		GUIStyle closeButtonStyle = new GUIStyle(GUI.skin.button);
		closeButtonStyle.fontSize = 14;
		closeButtonStyle.fontStyle = FontStyle.Bold;
		closeButtonStyle.normal.textColor = new Color(1f, 0.7f, 0.7f);
		GUIStyle toggleBtnStyle = new GUIStyle(GUI.skin.button);
		toggleBtnStyle.fontSize = 12;
		toggleBtnStyle.fontStyle = FontStyle.Bold;
		toggleBtnStyle.alignment = TextAnchor.MiddleCenter;
		toggleBtnStyle.padding = new RectOffset(4, 4, 6, 6);
		// This outer vertical group is closed just before DragWindow at the end. Every Begin must
		// have its End in the same event, or IMGUI reports layout errors.
		GUILayout.BeginVertical(_emptyOptions);
		GUILayout.Space(6);
		GUILayout.Label("⚙  PANEL MODYFIKACJI  ⚙", headerStyle, _emptyOptions);
		GUILayout.Space(4);
		// Reserves a 2-pixel-high layout strip and fills it with a tinted white texture as a
		// separator. GUI.color is set back to white so the controls that follow are not tinted.
		Rect sepRect = GUILayoutUtility.GetRect(1f, 2f, _emptyOptions);
		GUI.color = new Color(0.3f, 0.8f, 1f, 0.5f);
		GUI.DrawTexture(sepRect, Texture2D.whiteTexture);
		GUI.color = Color.white;
		GUILayout.Space(8);
		// Ball Count
		GUILayout.BeginVertical(GUI.skin.box, _emptyOptions);
		GUILayout.Label("⚽  PIŁKI NA BOISKU", sectionStyle, _emptyOptions);
		GUILayout.Space(4);
		GUILayout.BeginHorizontal(_emptyOptions);
		int ballCount = (GameManager.instance != null) ? GameManager.instance.maxActiveBalls : 1;
		GUILayout.Label("Aktywne piłki:", labelStyle, GUILayout.Width(100f));
		GUILayout.FlexibleSpace();
		if (GameManager.instance != null)
		{
			GUI.enabled = canChangeOptions;
			if (GUILayout.Button("−", _modsBtnMinus, GUILayout.Width(35f), GUILayout.Height(28f)))
			{
				// The decremented or incremented value goes straight to SetBallCount, which
				// handles any bounds. This code does not clamp it.
				GameManager.instance.SetBallCount(GameManager.instance.maxActiveBalls - 1);
			}
			GUILayout.Space(4);
			GUILayout.Label(ballCount.ToString(), valueStyle, GUILayout.Width(40f), GUILayout.Height(28f));
			GUILayout.Space(4);
			if (GUILayout.Button("+", _modsBtnPlus, GUILayout.Width(35f), GUILayout.Height(28f)))
			{
				GameManager.instance.SetBallCount(GameManager.instance.maxActiveBalls + 1);
			}
			GUI.enabled = true;
		}
		GUILayout.EndHorizontal();
		GUILayout.Space(4);
		GUILayout.EndVertical();
		GUILayout.Space(8);
		// Game Mode - dynamiczny, rozszerzalny
		GUILayout.BeginVertical(GUI.skin.box, _emptyOptions);
		GUILayout.Label("🎮  TRYB ROZGRYWKI", sectionStyle, _emptyOptions);
		GUILayout.Space(4);
		// When there is no GameManager, the fallback name is shown and no mode buttons are drawn.
		string currentModeName = (GameManager.instance != null) ? GameManager.instance.GetCurrentModeName() : "Klasyczny";
		GUILayout.BeginHorizontal(_emptyOptions);
		GUILayout.Label("Aktualny:", labelStyle, GUILayout.Width(70f));
		GUILayout.Label(currentModeName, valueStyle, _emptyOptions);
		GUILayout.EndHorizontal();
		GUILayout.Space(6);
		if (GameManager.instance != null)
		{
			GUI.enabled = canChangeOptions;
			// A mode's position in this array is the integer passed to SetGameModeInt and compared
			// with currentGameMode. modeColors must stay parallel to it, with the same length and
			// order.
			string[] modeNames = new string[]
			{
				"Klasyk",
				"Bomba",
				"Złoto x2",
				"Losowa piłka",
				"Żywa piłka",
				"Podwójny skok",
				"Nieskończone skoki",
				"Lawa",
				"Tryb Upo",
				"Piłka Magnez",
				"Losowy wykop",
				"Powietrzne gole"
			};
			Color[] modeColors = new Color[]
			{
				new Color(0.6f, 0.9f, 1f),
				new Color(1f, 0.6f, 0.4f),
				new Color(1f, 0.85f, 0.3f),
				new Color(0.7f, 0.5f, 1f),
				new Color(0.4f, 1f, 0.55f),
				new Color(0.3f, 0.9f, 0.9f),
				new Color(0.9f, 0.4f, 0.9f),
				new Color(1f, 0.35f, 0.25f),
				new Color(0.8f, 0.2f, 0.4f),
				new Color(0.3f, 0.85f, 0.5f),
				new Color(0.95f, 0.7f, 0.2f),
				new Color(0.2f, 0.75f, 1f)
			};
			int currentModeInt = GameManager.instance.currentGameMode;
			int buttonIndex = 0;
			// buttonIndex counts only the buttons actually drawn, so rows pair correctly even
			// though indices 7 and 11 are skipped. With 12 modes and 2 skipped, 10 buttons make 5
			// full rows and buttonIndex ends at 10.
			for (int modeIdx = 0; modeIdx < modeNames.Length; modeIdx++)
			{
				// Ukryte tryby: Lawa (7) i Powietrzne gole (11)
				if (modeIdx == 7 || modeIdx == 11) continue;
				// An even visible button opens a row. The odd button after it closes the row in
				// the else branch below.
				if (buttonIndex % 2 == 0)
				{
					GUILayout.BeginHorizontal(_emptyOptions);
				}
				bool isCurrent = (currentModeInt == modeIdx);
				// Unity's Color multiply scales alpha too, so unselected buttons are both darker
				// and more transparent. For example, (0.6, 0.9, 1, 1) * 0.7 gives (0.42, 0.63,
				// 0.7, 0.7).
				GUI.backgroundColor = isCurrent ? modeColors[modeIdx] : modeColors[modeIdx] * 0.7f;
				if (GUILayout.Button(isCurrent ? ("> " + modeNames[modeIdx] + " <") : modeNames[modeIdx], toggleBtnStyle, GUILayout.Height(30f), GUILayout.ExpandWidth(true)))
				{
					// Clicking the mode that is already active still calls SetGameModeInt with the
					// same index.
					GameManager.instance.SetGameModeInt(modeIdx);
				}
				if (buttonIndex % 2 == 0)
				{
					GUILayout.Space(4);
				}
				else
				{
					GUILayout.EndHorizontal();
					GUILayout.Space(4);
				}
				buttonIndex++;
			}
			// Jeśli nieparzysta ilość przycisków, zwieńcz wiersz
			if (buttonIndex % 2 != 0)
			{
				// Closes the last row when an odd number of buttons left it open, keeping
				// BeginHorizontal and EndHorizontal balanced.
				GUILayout.EndHorizontal();
				GUILayout.Space(4);
			}
			// Resets the tint and the enabled state, so the info box, shirt settings and close
			// button draw normally.
			GUI.backgroundColor = Color.white;
			GUI.enabled = true;
		}
		GUILayout.EndVertical();
		GUILayout.Space(8);
		// Info text
		string infoText;
		// The order of checks matters. Head admin is tested before isClient, so a client head
		// admin sees the admin message. A non-admin client sees the host-only message whether or
		// not it is warmup. Only the host reaches the warmup and host messages at the end.
		if (localHeadAdmin && !isWarmup)
		{
			infoText = "<color=#FFB84D>⏸  Opcje dostępne tylko na rozgrzewce!</color>";
		}
		else if (localHeadAdmin)
		{
			infoText = "<color=#CC80FF>★  Jesteś Headadminem - możesz zmieniać opcje</color>";
		}
		else if (isClient)
		{
			infoText = "<color=#FF6B6B>🔒  Tylko HOST może zmieniać opcje!</color>";
		}
		else if (!isWarmup)
		{
			infoText = "<color=#FFB84D>⏸  Opcje dostępne tylko na rozgrzewce!</color>";
		}
		else
		{
			infoText = "<color=#6BFF8E>✓  Jesteś Hostem - możesz zmieniać opcje</color>";
		}
		GUILayout.BeginVertical(GUI.skin.box, _emptyOptions);
		GUILayout.Space(2);
		GUILayout.Label(infoText, infoStyle, _emptyOptions);
		GUILayout.Space(2);
		GUILayout.EndVertical();
		// Shirt settings draw inside the same outer group, after GUI.enabled was restored, so
		// canChangeOptions does not gate them.
		DrawLocalShirtSettings();
		GUILayout.Space(8);
		GUILayout.Space(8);
		GUI.backgroundColor = new Color(0.9f, 0.4f, 0.4f);
		if (GUILayout.Button("✕  ZAMKNIJ", closeButtonStyle, GUILayout.Height(34f)))
		{
			// Only clears the flag. The rest of this window still draws in the current pass.
			showModsWindow = false;
		}
		GUI.backgroundColor = Color.white;
		GUILayout.Space(4);
		GUILayout.EndVertical();
		// The drag handle is the top 20 pixels. The 10000 width simply covers any window width.
		GUI.DragWindow(new Rect(0, 0, 10000, 20));
	}

	void DrawHGJokesWindowContents(int id)
	{
		// Ensures the pg style fields exist before they are used below.
		InitPremiumGameStyles();
		// The backdrop and accent strip are hard-coded to 400x200, the default rect DrawPopups
		// gives this window.
		GUI.Box(new Rect(0, 0, 400f, 200f), string.Empty, pgStyleModal);
		GUI.Box(new Rect(0, 0, 400f, 2f), string.Empty, pgBtnPrimary);
		
		// Content area is inset 15 and 12 pixels, leaving 370x176 for the layout.
		GUILayout.BeginArea(new Rect(15f, 12f, 370f, 176f));
		GUILayout.BeginHorizontal();
		GUILayout.Label("😂 HG ŻARTY", new GUIStyle(pgStyleHeader) { fontSize = 15, alignment = TextAnchor.MiddleLeft }, _emptyOptions);
		GUILayout.FlexibleSpace();
		if (GUILayout.Button("✕", pgBtnDanger, GUILayout.Width(26f), GUILayout.Height(24f)))
		{
			showHGJokesWindow = false;
		}
		GUILayout.EndHorizontal();
		GUILayout.Space(8);

		// The panel expands vertically, and the flexible spaces above and below the label centre
		// the joke in it.
		GUILayout.BeginVertical(pgStylePanel, _expandHeightOption);
		GUILayout.FlexibleSpace();
		GUILayout.Label(currentHGJoke, new GUIStyle(GUI.skin.label) { fontSize = 13, wordWrap = true, alignment = TextAnchor.MiddleCenter, normal = { textColor = new Color(0.9f, 0.94f, 0.98f) } }, _emptyOptions);
		GUILayout.FlexibleSpace();
		GUILayout.EndVertical();
		GUILayout.Space(8);

		if (GUILayout.Button("🤣 Losuj następny żart!", pgBtnPrimary, GUILayout.Height(36f)))
		{
			// With a null or empty cache the click does nothing and the current joke stays.
			// Random.Range with ints excludes the maximum, so the index runs from 0 to Length−1,
			// and the same joke can come up twice in a row.
			if (CachedHGJokes != null && CachedHGJokes.Length > 0)
			{
				currentHGJoke = CachedHGJokes[UnityEngine.Random.Range(0, CachedHGJokes.Length)];
			}
		}
		GUILayout.EndArea();
		// DragWindow without a rect makes the whole window draggable. It comes last so that the
		// buttons above receive clicks first.
		GUI.DragWindow();
	}

	void DrawPopups()
	{
		// The flags are independent, so several popups can draw in one pass. Ones drawn later
		// appear above earlier ones.
		if (leaveConfirmation)
		{
			LeaveConfirmation();
		}
		if (linkCopy)
		{
			LinkCopy();
		}
		if (playerOptions)
		{
			PlayerOptions();
		}
		if (help)
		{
			HelpWindow();
		}
		if (changeStadium)
		{
			ChangeStadium();
		}
		if (changeBall)
		{
			ChangeBall();
		}
		if (saveReplayConfirmation)
		{
			SaveReplayConfirmation();
		}
		if (saveReplayDialog)
		{
			SaveReplayDialog();
		}
		if (antiLagWindow)
		{
			DrawAntiLagWindow_Refactored();
		}
		if (showPlayerProfile)
		{
			DrawPlayerProfilePopup();
		}
		if (showBannerStyleWindow)
		{
			// This rect is recomputed centred every pass and the returned rect is discarded, so
			// the window stays centred at 600x530.
			Rect bannerWinRect = new Rect((Screen.width - 600f) * 0.5f, (Screen.height - 530f) * 0.5f, 600f, 530f);
			GUI.Window(8762, bannerWinRect, DrawBannerStyleWindowContents, "WYBIERZ WZÓR BANERU");
		}
		if (showRandomizerWindow)
		{
			// A zero-size rect means the window has not been placed yet, so a centred default is
			// used. On a 1920x1080 screen that is (810, 450, 300, 180). Storing the rect that
			// GUI.Window returns keeps drag moves between frames.
			Rect r = this._randomizerWindowRect;
			if (r.width <= 0f || r.height <= 0f)
			{
				r = new Rect((float)Screen.width * 0.5f - 150f, (float)Screen.height * 0.5f - 90f, 300f, 180f);
			}
			this._randomizerWindowRect = GUI.Window(9876, r, this._drawRandomizerWindowFunc, "🎲 Losowanie");
		}
		if (showWorldCupRandomizerWindow)
		{
			Rect r = this._worldCupWindowRect;
			if (r.width <= 0f || r.height <= 0f)
			{
				r = new Rect((float)Screen.width * 0.5f - 250f, (float)Screen.height * 0.5f - 200f, 500f, 400f);
			}
			this._worldCupWindowRect = GUI.Window(9877, r, this._drawWorldCupRandomizerWindowFunc, "Losowanie World Cup");
		}
		if (showMatchSettingsWindow)
		{
			Rect r = this._matchSettingsWindowRect;
			if (r.width <= 0f || r.height <= 0f)
			{
				r = new Rect((float)Screen.width * 0.5f - 150f, (float)Screen.height * 0.5f - 90f, 300f, 180f);
			}
			// Each window uses a distinct constant ID. IMGUI tracks windows by ID, so reusing one
			// would make two windows share their state.
			this._matchSettingsWindowRect = GUI.Window(9879, r, this._drawMatchSettingsWindowFunc, "⚙\uFE0F Ustawienia meczu");
		}
		if (showHGJokesWindow)
		{
			Rect r = this._hgJokesWindowRect;
			if (r.width <= 0f || r.height <= 0f)
			{
				r = new Rect((float)Screen.width * 0.5f - 200f, (float)Screen.height * 0.5f - 100f, 400f, 200f);
			}
			this._hgJokesWindowRect = GUI.Window(9878, r, new GUI.WindowFunction(DrawHGJokesWindowContents), "😂 HG Żarty");
		}
	}
	void DrawPlayerListsAndHeaders(Rect r)
	{
		float cardSidePadding = 12f;
		float cardBottomPadding = 12f;
		float colSpacing = 8f;
		float cardTop = r.y + 40f;
		float cardHeight = 324f;
		// Subtracts the 12-pixel padding on both sides and two 8-pixel gaps, then splits the rest
		// in three. For r.width = 900 that gives (900 − 12 − 12 − 16) / 3 ≈ 286.67. Red then
		// starts at r.x + 12, spectators at about r.x + 306.67, and blue at about r.x + 601.33.
		float colWidth = (r.width - cardSidePadding - cardBottomPadding - colSpacing * 2f) / 3f;
		float redLeft = r.x + cardSidePadding;
		float specLeft = redLeft + colWidth + colSpacing;
		float blueLeft = specLeft + colWidth + colSpacing;
		// Saves the caller's tint, which is restored before the content labels are drawn.
		Color _prevC = GUI.color;
		// ---- Card backgrounds ----
		// Red card (półprzezroczyste tło)
		GUI.color = new Color(0.75f, 0.08f, 0.08f, 0.55f);
		// Each card is a tinted fill followed by a faint box frame on top.
		GUI.DrawTexture(new Rect(redLeft, cardTop, colWidth, cardHeight), Texture2D.whiteTexture);
		GUI.color = new Color(1f, 1f, 1f, 0.15f);
		GUI.Box(new Rect(redLeft, cardTop, colWidth, cardHeight), GUIContent.none);
		// Spec card
		GUI.color = new Color(0.25f, 0.25f, 0.28f, 0.55f);
		GUI.DrawTexture(new Rect(specLeft, cardTop, colWidth, cardHeight), Texture2D.whiteTexture);
		GUI.color = new Color(1f, 1f, 1f, 0.12f);
		GUI.Box(new Rect(specLeft, cardTop, colWidth, cardHeight), GUIContent.none);
		// Blue card
		GUI.color = new Color(0.08f, 0.18f, 0.65f, 0.55f);
		GUI.DrawTexture(new Rect(blueLeft, cardTop, colWidth, cardHeight), Texture2D.whiteTexture);
		GUI.color = new Color(1f, 1f, 1f, 0.15f);
		GUI.Box(new Rect(blueLeft, cardTop, colWidth, cardHeight), GUIContent.none);
		GUI.color = _prevC;
		// The list contents are drawn unstyled across the full card, before the headers and scroll
		// views.
		GUI.Label(new Rect(redLeft, cardTop, colWidth, cardHeight), _redListContent, GUIStyle.none);
		GUI.Label(new Rect(specLeft, cardTop, colWidth, cardHeight), _specListContent, GUIStyle.none);
		GUI.Label(new Rect(blueLeft, cardTop, colWidth, cardHeight), _blueListContent, GUIStyle.none);
		// ---- Huge team headers ----
		GUIStyle redHeaderStyle = new GUIStyle(GUI.skin.label)
		{
			fontSize = 34,
			fontStyle = FontStyle.Bold,
			alignment = TextAnchor.MiddleCenter
		};
		redHeaderStyle.normal.textColor = new Color(1f, 0.4f, 0.4f, 0.85f);
		GUIStyle specHeaderStyle = new GUIStyle(redHeaderStyle);
		specHeaderStyle.normal.textColor = new Color(0.9f, 0.9f, 0.95f, 0.70f);
		GUIStyle blueHeaderStyle = new GUIStyle(redHeaderStyle);
		blueHeaderStyle.normal.textColor = new Color(0.45f, 0.75f, 1f, 0.9f);
		// Headers are centred vertically at cardTop + 162 − 26 with a height of 52. They draw
		// before the scroll views, so the player rows render over them.
		GUI.Label(new Rect(redLeft, cardTop + cardHeight * 0.5f - 26f, colWidth, 52f), "CZERWONI", redHeaderStyle);
		GUI.Label(new Rect(specLeft, cardTop + cardHeight * 0.5f - 26f, colWidth, 52f), "OBSERWATORZY", specHeaderStyle);
		GUI.Label(new Rect(blueLeft, cardTop + cardHeight * 0.5f - 26f, colWidth, 52f), "NIEBIESCY", blueHeaderStyle);
		// ---- Scroll panels ----
		float innerPad = 6f;
		// The scroll views are inset 6 pixels on every side: colWidth − 12 wide and 324 − 12 = 312
		// high.
		float scrollWidth = colWidth - innerPad * 2f;
		float scrollHeight = cardHeight - innerPad * 2f;
		GUILayout.BeginArea(new Rect(redLeft + innerPad, cardTop + innerPad, scrollWidth, scrollHeight));
		// The vertical scrollbar is always shown. The scroll position lives in a field so it
		// persists across frames.
		redListScroll = GUILayout.BeginScrollView(redListScroll, false, true, _emptyOptions);
		GUILayout.BeginVertical(_emptyOptions);
		// PlayersList's return value becomes a layout space, which sets how much content height
		// the scroll view can scroll through.
		GUILayout.Space(PlayersList(Team.Red));
		GUILayout.EndVertical();
		GUILayout.EndScrollView();
		GUILayout.EndArea();
		GUILayout.BeginArea(new Rect(specLeft + innerPad, cardTop + innerPad, scrollWidth, scrollHeight));
		specListScroll = GUILayout.BeginScrollView(specListScroll, false, true, _emptyOptions);
		GUILayout.BeginVertical(_emptyOptions);
		GUILayout.Space(PlayersList(Team.Spec));
		GUILayout.EndVertical();
		GUILayout.EndScrollView();
		GUILayout.EndArea();
		GUILayout.BeginArea(new Rect(blueLeft + innerPad, cardTop + innerPad, scrollWidth, scrollHeight));
		blueListScroll = GUILayout.BeginScrollView(blueListScroll, false, true, _emptyOptions);
		GUILayout.BeginVertical(_emptyOptions);
		GUILayout.Space(PlayersList(Team.Blue));
		GUILayout.EndVertical();
		GUILayout.EndScrollView();
		GUILayout.EndArea();
	}
	void DrawMainActionButtons(Rect r)
	{
		float buttonW = 170f;
		float buttonH = 38f;
		float spacing = 8f;
		// The buttons form a right-aligned column 20 pixels from r's right edge, with the first
		// button 404 pixels below r's top.
		float x = r.xMax - buttonW - 20f;
		float y = r.y + 404f;
		// The ping readout sits 28 pixels above the first button.
		PingInfo(new Rect(x, y - 28f, buttonW, 24f));
		if (mainActionButtonStyle == null)
		{
			mainActionButtonStyle = new GUIStyle(GUI.skin.button);
			mainActionButtonStyle.fontSize = 13;
			mainActionButtonStyle.fontStyle = FontStyle.Bold;
			mainActionButtonStyle.alignment = TextAnchor.MiddleCenter;
		}
		GUIStyle btnStyle = mainActionButtonStyle;
		string[] labels = new string[]
		{
			GetSafeTranslationString(146, "Statystyki"),
			GetSafeTranslationString(149, "Opcje"),
			GetSafeTranslationString(246, "Pomoc")
		};
		// GUI.Button is evaluated before the null check, so the button is always drawn. A click is
		// only ignored when StatsManager is missing.
		if (GUI.Button(new Rect(x, y, buttonW, buttonH), labels[0], btnStyle) && StatsManager.instance != null)
		{
			StatsManager.instance.ShowStats(1);
			StatsManager.instance.showPlayer = -2;
		}
		if (GUI.Button(new Rect(x, y + (buttonH + spacing) * 1f, buttonW, buttonH), labels[1], btnStyle))
		{
			OpenOptionsWindow();
		}
		if (GUI.Button(new Rect(x, y + (buttonH + spacing) * 2f, buttonW, buttonH), labels[2], btnStyle))
		{
			// Opening help also hides the shop window.
			showShopWindow = false;
			help = true;
		}
		// Button slot n is placed at y + 46n (38 height plus 8 spacing). Links take slots 3 to 3 +
		// count − 1. With two links they sit at y + 138 and y + 184, and "Pokój" moves to slot 5
		// at y + 230.
		int externalLinksIndexBase = 3;
		int externalLinksCount = 0;
		if (externalLinks != null)
		{
			externalLinksCount = externalLinks.Length;
			for (int i = 0; i < externalLinksCount; i++)
			{
				ExternalLink link = externalLinks[i];
				if (GUI.Button(new Rect(x, y + (buttonH + spacing) * (float)(externalLinksIndexBase + i), buttonW, buttonH), link.label, btnStyle))
				{
					Application.OpenURL(link.url);
				}
			}
		}
		// The room, profile and tournament buttons follow directly after however many links exist.
		int nextNavIndex = externalLinksIndexBase + externalLinksCount;
		if (GUI.Button(new Rect(x, y + (buttonH + spacing) * (float)(nextNavIndex + 0), buttonW, buttonH), "Pokój", btnStyle) && StatsManager.instance != null)
		{
			StatsManager.instance.ShowStats(1);
			StatsManager.instance.OpenRoomStats(0);
		}
		if (GUI.Button(new Rect(x, y + (buttonH + spacing) * (float)(nextNavIndex + 1), buttonW, buttonH), "Mój profil", btnStyle))
		{
			showShopWindow = false;
			showPlayerProfile = true;
		}
		if (StatsManager.instance != null)
		{
			if (GUI.Button(new Rect(x, y + (buttonH + spacing) * (float)(nextNavIndex + 2), buttonW, buttonH), "★ TURNIEJE", btnStyle))
			{
				// Closes the menu first, then toggles the tournament window.
				GameManager.instance.SetMenu(false, MenuGameState.Main);
				StatsManager.instance.ToggleTyperWindow();
			}
		}
	}
	void DrawMiscWindows(Rect r)
	{
		// Okno informacji o grze
		GameInfo(new Rect(r.x + 14f, r.y + 412f, 275f, 220f));
		// Kontrola Auto-Admin
		if (Network.isServer && GameManager.instance != null)
		{
			// The auto-admin control is drawn only on the server, and is hidden while a replay is
			// playing.
			bool replayPlaying = ReplayManager.instance != null && ReplayManager.instance.isPlaying;
			if (!replayPlaying)
			{
				GameManager gm = GameManager.instance;
				Rect btnRect = new Rect(r.x + 14f, r.y + 640f, 275f, 28f);
				// Both tints are saved here and restored at the end of the block, so the temporary
				// colours don't leak to later GUI.
				Color oldColor = GUI.color;
				Color oldBgColor = GUI.backgroundColor;
				// Tło przycisku
				GUI.backgroundColor = gm.autoAdmin
					? new Color(0.15f, 0.55f, 0.45f, 1f)
					: new Color(0.22f, 0.24f, 0.30f, 1f);
				// Styl tekstu przycisku
				GUIStyle btnStyle = new GUIStyle(GUI.skin.button);
				btnStyle.fontSize = 12;
				btnStyle.fontStyle = FontStyle.Bold;
				btnStyle.alignment = TextAnchor.MiddleLeft;
				btnStyle.richText = true;
				// The 34-pixel left padding leaves room for the indicator square drawn at x + 9 to
				// x + 25.
				btnStyle.padding = new RectOffset(34, 10, 0, 0);
				btnStyle.normal.textColor = gm.autoAdmin
					? Color.white
					: new Color(0.8f, 0.85f, 0.9f, 1f);
				string btnText = gm.autoAdmin
					? "Auto-Admin   <color=#55FFAA>ON</color>"
					: "Auto-Admin   <color=#AAAAAA>OFF</color>";
				if (GUI.Button(btnRect, btnText, btnStyle))
				{
					// Flips the flag locally, then announces the new state through
					// AddCommandToChatAtServer.
					gm.autoAdmin = !gm.autoAdmin;
					gm.AddCommandToChatAtServer("^6Auto-Admin: " + (gm.autoAdmin ? "^2ON" : "^1OFF"));
					// Turning the flag on grants admin rights to every existing slot that lacks
					// them, by slot index. Turning it off revokes nothing.
					if (gm.autoAdmin && gm.players != null)
					{
						for (int i = 0; i < gm.players.Length; i++)
						{
							if (gm.players[i] != null && gm.players[i].exist && !gm.players[i].isAdmin)
							{
								gm.ChangeAdminRightsAt(i, true);
							}
						}
					}
				}
				// Wskaźnik statusu przycisku (kwadracik z lewej)
				Rect indicatorOuter = new Rect(btnRect.x + 9f, btnRect.y + 6f, 16f, 16f);
				// A 16-pixel outer square with a 12-pixel square inset 2 pixels inside it gives a
				// bordered status light, coloured by the flag.
				GUI.color = gm.autoAdmin
					? new Color(0.25f, 0.95f, 0.65f, 1f)
					: new Color(0.45f, 0.50f, 0.60f, 1f);
				GUI.DrawTexture(indicatorOuter, Texture2D.whiteTexture, ScaleMode.StretchToFill);
				Rect indicatorInner = new Rect(indicatorOuter.x + 2f, indicatorOuter.y + 2f, 12f, 12f);
				GUI.color = gm.autoAdmin
					? new Color(0.1f, 0.75f, 0.48f, 1f)
					: new Color(0.08f, 0.09f, 0.12f, 1f);
				GUI.DrawTexture(indicatorInner, Texture2D.whiteTexture, ScaleMode.StretchToFill);
				GUI.color = oldColor;
				GUI.backgroundColor = oldBgColor;
			}
		}
	}
	void DrawClockAndTimers()
	{
		// The strings refresh at most once per real-time second. Other passes reuse the cached
		// text.
		if (Time.realtimeSinceStartup - _lastTimeUpdate > 1f)
		{
			_lastTimeUpdate = Time.realtimeSinceStartup;
			// Counts seconds since the application started, not match time. Minutes do not wrap
			// into hours: 3725 seconds shows as 62:05.
			int gameSeconds = Mathf.FloorToInt(Time.realtimeSinceStartup);
			_cachedGameTimeText = string.Format("Czas gry: {0:D2}:{1:D2}", gameSeconds / 60, gameSeconds % 60);
			// Uses the machine's local time.
			_cachedSystemTimeText = System.DateTime.Now.ToString("⏰ HH:mm:ss");
		}
		// System clock
		GUI.Label(new Rect(110f, 10f, 230f, 30f), _cachedSystemTimeText, _clockStyle);
		// Time since startup
		GUI.Label(new Rect(110f, 40f, 230f, 30f), _cachedGameTimeText, _clockStyle);
	}
	void DrawBackgrounds(GameManager gm)
	{
		int w = Screen.width;
		int h = Screen.height;
		// The bar rects are recomputed only when the resolution changes. The top bar is 10% of the
		// height and the bottom bar 20%. At a height of 1080 the top bar is 108 high, and the
		// bottom bar starts at y = 864 and is 216 high.
		if (w != cachedScreenWidth || h != cachedScreenHeight)
		{
			cachedScreenWidth = w;
			cachedScreenHeight = h;
			topBarRect = new Rect(0f, 0f, (float)w, (float)h * 0.1f);
			bottomBarRect = new Rect(0f, (float)h - (float)h * 0.2f, (float)w, (float)h * 0.2f);
		}
		if (gm != null)
		{
			// Each texture is optional. A null one is simply skipped.
			if (gm.upBG != null)
			{
				GUI.DrawTexture(topBarRect, gm.upBG);
			}
			if (gm.downBG != null)
			{
				GUI.DrawTexture(bottomBarRect, gm.downBG);
			}
		}
	}
	void HandleFocus()
	{
		// A request set as setMessageFieldFocus (1 select all, 2 caret to the end) is taken over here.
		if (setMessageFieldFocus != 0) { _messageFocusState = (MessageFocusState)setMessageFieldFocus; setMessageFieldFocus = 0; }
		// No pending request means nothing to do, and chat focus is left alone.
		if (_messageFocusState == MessageFocusState.None)
		{
			return;
		}
		// Focus is requested by the control name "message" on every event until a Repaint arrives.
		GUI.FocusControl("message");
		if (Event.current.type == EventType.Repaint)
		{
			// Gets the TextEditor state of whichever control holds keyboard focus, which should be
			// the chat field focused above.
			TextEditor textEditor = GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl) as TextEditor;
			if (textEditor != null)
			{
				if (_messageFocusState == MessageFocusState.SelectAll)
				{
					textEditor.SelectAll();
				}
				else if (_messageFocusState == MessageFocusState.MoveCursorToEnd)
				{
					// Setting both the cursor and the selection index to the end leaves no
					// selection, with the caret after the last character.
					textEditor.cursorIndex = textEditor.text.Length;
					textEditor.selectIndex = textEditor.text.Length;
				}
			}
			// The request is cleared on the first Repaint even if no editor was found, so it is
			// applied at most once.
			_messageFocusState = MessageFocusState.None;
		}
	}
	void InitializeContent()
	{
		// The close icon content is created once, as soon as GameManager exists, and then reused.
		if (_closeIconContent == null && GameManager.instance != null)
		{
			_closeIconContent = new GUIContent(GameManager.instance.closeIcon);
		}
	}
}
