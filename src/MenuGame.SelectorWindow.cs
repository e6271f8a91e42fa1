/*
 * Draws the in-game menu overlays and helper windows, and also applies a few gameplay side
 * effects. DrawSelectorWindow builds a dark modal picker for stadiums or balls: a scrolling tile
 * grid fed by caller-supplied delegates for image, name, description and spec text, a preview
 * panel for the highlighted index, and Cancel/Apply buttons. Its ref parameters return the
 * highlighted index, the applied index and the open flag to the caller. InitPremiumGameStyles must
 * run before any pg* style is used, and the selector calls it first. Other methods open the replay
 * save browser by reflection, dim the screen, switch linear fog, push wind onto the ball, load
 * option values into menu fields, and route a team shirt code to the server or to the local game.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Open.Nat;


public partial class MenuGame : MonoBehaviour {
	
	/// <summary>
	/// Runs once per IMGUI event, so layout, input and drawing all happen here on every call. With
	/// useOrder and a non-null order, display position i shows item order[i]. selectedMenu and
	/// selectedApply always hold item indices, never display positions. count bounds the valid item
	/// indices, while visibleCount is the number of tiles drawn.
	/// </summary>
	private void DrawSelectorWindow(bool isStadium, ref int selectedMenu, ref int selectedApply, ref bool showFlag, string title, int count, System.Func<int, bool, Texture2D> getImage, System.Func<int, string> getName, System.Func<int, string> getDesc, System.Func<int, string> getSpec, System.Action onApply, int[] order, bool useOrder) {
		InitPremiumGameStyles();
		// The full-screen black box at 0.72 alpha dims the scene, and the prior tint is restored
		// so the window itself is not darkened.
		Color depth = GUI.color;
		GUI.color = new Color(0f, 0f, 0f, 0.72f);
		GUI.Box(new Rect(0f, 0f, Screen.width, Screen.height), GUIContent.none);
		GUI.color = depth;

		// These textures and styles are built on the first call and reused after that. The spec
		// style copies the description style, so it must be built after it.
		if (cachedStadBgTex == null) cachedStadBgTex = MakeTex(2, 2, new Color(0.045f, 0.06f, 0.085f, 0.98f));
		if (cachedStadSelectTex == null) cachedStadSelectTex = MakeTex(2, 2, new Color(1f, 0.72f, 0.12f, 0.22f));

		if (cachedStadBoxStyle == null) {
			cachedStadBoxStyle = new GUIStyle(GUI.skin.box);
			cachedStadBoxStyle.padding = new RectOffset(16, 16, 14, 14);
			cachedStadBoxStyle.normal.background = cachedStadBgTex;
		}
		if (cachedStadTitleStyle == null) {
			cachedStadTitleStyle = new GUIStyle(GUI.skin.label);
			cachedStadTitleStyle.fontSize = 30;
			cachedStadTitleStyle.fontStyle = FontStyle.Bold;
			cachedStadTitleStyle.alignment = TextAnchor.MiddleLeft;
			cachedStadTitleStyle.normal.textColor = Color.white;
		}
		if (cachedStadSubStyle == null) {
			cachedStadSubStyle = new GUIStyle(GUI.skin.label);
			cachedStadSubStyle.fontSize = 14;
			cachedStadSubStyle.alignment = TextAnchor.MiddleLeft;
			cachedStadSubStyle.normal.textColor = new Color(0.72f, 0.78f, 0.86f, 1f);
		}
		if (cachedStadNameStyle == null) {
			cachedStadNameStyle = new GUIStyle(GUI.skin.label);
			cachedStadNameStyle.fontSize = 14;
			cachedStadNameStyle.fontStyle = FontStyle.Bold;
			cachedStadNameStyle.alignment = TextAnchor.MiddleCenter;
			cachedStadNameStyle.wordWrap = true;
			cachedStadNameStyle.normal.textColor = Color.white;
		}
		if (cachedStadDescStyle == null) {
			cachedStadDescStyle = new GUIStyle(GUI.skin.label);
			cachedStadDescStyle.fontSize = 15;
			cachedStadDescStyle.wordWrap = true;
			cachedStadDescStyle.alignment = TextAnchor.UpperLeft;
			cachedStadDescStyle.normal.textColor = new Color(0.82f, 0.86f, 0.91f, 1f);
		}
		if (cachedStadSpecStyle == null) {
			cachedStadSpecStyle = new GUIStyle(cachedStadDescStyle);
			cachedStadSpecStyle.fontSize = 13;
			cachedStadSpecStyle.normal.textColor = new Color(1f, 0.76f, 0.22f, 1f);
		}

		float winW = Screen.width * 0.94f;
		float winH = Screen.height * 0.9f;
		// Until _selectorWindowRect has a size, the window is centred. For example, at 1920x1080
		// it is 1804.8 by 972 at (57.6, 54). The close-button rect is taken from this pre-drag
		// position, and the result of DraggableWindowRect then replaces menuRect.
		Rect menuRect = new Rect(
			_selectorWindowRect.width > 0f ? _selectorWindowRect.x : (Screen.width - winW) * 0.5f,
			_selectorWindowRect.height > 0f ? _selectorWindowRect.y : (Screen.height - winH) * 0.5f,
			winW,
			winH
		);
		Rect exitRect = new Rect(menuRect.x + menuRect.width - 62f, menuRect.y + 20f, 42f, 38f);
		menuRect = DraggableWindowRect(ref _selectorWindowRect, winW, winH, 58f, exitRect);
		GUI.Box(menuRect, GUIContent.none, cachedStadBoxStyle);

		float padX = 20f;
		float startX = menuRect.x + padX;
		float startY = menuRect.y + padX;
		float innerW = menuRect.width - padX * 2f;
		float innerH = menuRect.height - padX * 2f;

		GUI.Label(new Rect(startX, startY, innerW - SELECTOR_ROW_HEIGHT, 38f), title, cachedStadTitleStyle);
		GUI.Label(new Rect(startX, startY + 38f, innerW - SELECTOR_ROW_HEIGHT, 22f), "Wybierz element i sprawdź jego podgląd.", cachedStadSubStyle);

		if (GUI.Button(new Rect(startX + innerW - 42f, startY, 42f, 38f), "✕", pgBtnSecondary)) showFlag = false;

		float contentTop = startY + 68f;
		// With an order array, its length, not count, decides how many tiles exist and the range
		// the keyboard can reach.
		int visibleCount = (useOrder && order != null) ? order.Length : count;

		if (!isStadium) {
			int visBalls = (StaticVariables.balls != null) ? StaticVariables.balls.Length : 0;
			float tabX = startX;
			// Each tab resets the scroll and moves the highlight to a fixed starting index. It
			// uses -1 (nothing highlighted, Apply disabled) when StaticVariables.balls is too
			// short to hold that index. For example, with 30 balls, DODANE gives -1 while
			// REPREZENTACYJNE gives 24.
			if (GUI.Button(new Rect(tabX, contentTop, 112f, 34f), "ZWYKŁE", ballCategory == 0 ? pgToggleOn : pgBtnSecondary)) { ballCategory = 0; selectedMenu = (visBalls > 0) ? 0 : -1; ballsScroll = Vector2.zero; }
			tabX += 120f;
			if (GUI.Button(new Rect(tabX, contentTop, 170f, 34f), "REPREZENTACYJNE", ballCategory == 1 ? pgToggleOn : pgBtnSecondary)) { ballCategory = 1; selectedMenu = (visBalls > 24) ? 24 : -1; ballsScroll = Vector2.zero; }
			tabX += 178f;
			if (GUI.Button(new Rect(tabX, contentTop, 100f, 34f), "UKRYTE", ballCategory == 2 ? pgToggleOn : pgBtnSecondary)) { ballCategory = 2; selectedMenu = (visBalls > 19) ? 19 : -1; ballsScroll = Vector2.zero; }
			tabX += 108f;
			if (GUI.Button(new Rect(tabX, contentTop, 110f, 34f), "DODANE", ballCategory == 3 ? pgToggleOn : pgBtnSecondary)) { ballCategory = 3; selectedMenu = (visBalls > 42) ? 42 : -1; ballsScroll = Vector2.zero; }
		}

		float listTop = contentTop + 46f;
		float body = startY + innerH - listTop - 58f;
		float gap = 18f;
		// The grid takes 62% of the inner width and the preview takes the rest minus the gap. At
		// 1920 wide, innerW is 1764.8, so the grid is about 1094.2 and the preview about 652.6.
		float previewMaxW = innerW * 0.62f;
		float listW = innerW - previewMaxW - gap;

		float tile = 8f;
		int cols;
		float itemW;
		// Stadiums always use four columns, each capped at 150 wide. Balls fit as many 108-wide
		// slots as the grid allows, each tile capped at 96. For a 1094.2 grid, cols =
		// floor(1074.2/108) = 9 and itemW = min(96, (1074.2 - 64)/9 ≈ 112.2) = 96.
		if (isStadium) {
			cols = 4;
			itemW = Mathf.Min(150f, (previewMaxW - 24f - tile * (cols - 1)) / cols);
		} else {
			cols = Mathf.Max(1, Mathf.FloorToInt((previewMaxW - 20f) / 108f));
			itemW = Mathf.Min(96f, (previewMaxW - 20f - tile * (cols - 1)) / cols);
		}

		float tileH = isStadium ? 128f : 120f;
		float imgSide = isStadium ? 82f : 68f;
		float gridYPad = 10f;

		int rows;
		// Stadium height is fixed at four rows to match the 4/3/2/rest layout below. Balls get
		// enough rows for every tile, with at least one.
		if (isStadium) rows = 4;
		else rows = Mathf.Max(1, Mathf.CeilToInt(visibleCount / (float)cols));

		// For example, 50 balls over 9 columns give 6 rows, so 6*120 + 5*10 + 12 = 782 pixels of
		// scrollable content.
		float scrollViewContentH = rows * tileH + Mathf.Max(0, rows - 1) * gridYPad + 12f;

		float ctaH = 42f;
		float ctaGap = 12f;
		float ctaBtnW = 132f;
		float ctaRowW = ctaBtnW + ctaGap + ctaBtnW;

		// The stadium list shrinks to its content but keeps room beneath for the Cancel/Apply row,
		// and never goes below 120. The ball list fills the whole body, and its buttons sit at the
		// window's bottom-right instead.
		float scrollH = isStadium ? Mathf.Min(scrollViewContentH, Mathf.Max(120f, body - ctaH - 18f)) : body;
		Rect scrollRectOuter = new Rect(startX, listTop, previewMaxW, scrollH);
		Rect previewRect = new Rect(startX + previewMaxW + gap, listTop, listW, body);
		Rect scrollViewRect = new Rect(0f, 0f, scrollRectOuter.width - 18f, scrollViewContentH);
		Event evt = Event.current;
		// Keys move in display positions and then map back to item indices. If the highlight is
		// not in order, IndexOf gives -1, so Right lands on position 0 and Left is rejected. Up
		// and Down step by cols positions in display order.
		if (evt.type == EventType.KeyDown && visibleCount > 0) {
			int currentSelector = selectedMenu;
			if (useOrder && order != null) currentSelector = Array.IndexOf(order, selectedMenu);
			int nextSelector = currentSelector;
			if (evt.keyCode == KeyCode.LeftArrow) nextSelector = currentSelector - 1;
			else if (evt.keyCode == KeyCode.RightArrow) nextSelector = currentSelector + 1;
			else if (evt.keyCode == KeyCode.UpArrow) nextSelector = currentSelector - cols;
			else if (evt.keyCode == KeyCode.DownArrow) nextSelector = currentSelector + cols;
			else if (evt.keyCode == KeyCode.Escape) { showFlag = false; evt.Use(); }
			else if (evt.keyCode == KeyCode.Return || evt.keyCode == KeyCode.KeypadEnter) {
				// Enter applies only a valid highlight. Escape and Enter leave nextSelector
				// unchanged, so neither key also moves the highlight.
				if (selectedMenu >= 0 && selectedMenu < count) {
					showFlag = false;
					selectedApply = selectedMenu;
					onApply();
					evt.Use();
				}
			}
			// Out-of-range moves are dropped, so the highlight stops at the first and last tile
			// instead of wrapping. evt.Use stops the key from also reaching other controls.
			if (nextSelector >= 0 && nextSelector < visibleCount && nextSelector != currentSelector) {
				selectedMenu = (useOrder && order != null) ? order[nextSelector] : nextSelector;
				evt.Use();
			}
		}

		Vector2 scrollPos = isStadium ? stadiumsScroll : ballsScroll;
		scrollPos = GUI.BeginScrollView(scrollRectOuter, scrollPos, scrollViewRect, false, true);
		for (int displayIdx = 0; displayIdx < visibleCount; displayIdx++) {
			int actual = (useOrder && order != null) ? order[displayIdx] : displayIdx;
			// Order entries outside 0..count-1 are skipped but still take their grid slot, which
			// leaves a gap.
			if (actual < 0 || actual >= count) continue;

			int gr, gc;
			// Stadium tiles form rows of 4, 3, 2, then all remaining. For example, position 5 is
			// row 1, column 1, and position 10 is row 3, column 1.
			if (isStadium) {
				if (displayIdx < 4) { gr = 0; gc = displayIdx; }
				else if (displayIdx < 7) { gr = 1; gc = displayIdx - 4; }
				else if (displayIdx < 9) { gr = 2; gc = displayIdx - 7; }
				else { gr = 3; gc = displayIdx - 9; }
			} else { gr = displayIdx / cols; gc = displayIdx % cols; }
			float cellX = tile + gc * (itemW + tile);
			float cellY = 6f + gr * (tileH + gridYPad);
			Rect item = new Rect(cellX, cellY, itemW, tileH);

			bool isSel = selectedMenu == actual;
			// The unstyled button is an invisible click area over the tile. Drawing happens only
			// on Repaint, because IMGUI also calls this code for layout and input events.
			if (GUI.Button(item, GUIContent.none, GUIStyle.none)) selectedMenu = actual;

			if (Event.current.type == EventType.Repaint) {
				Texture2D bg = isSel ? cachedStadSelectTex : cachedStadBgTex;
				if (bg != null) GUI.DrawTexture(item, bg, ScaleMode.StretchToFill, true);
				// The selection border is four 2-pixel strips of the white texture, tinted orange
				// and drawn inside the tile edges.
				if (isSel) {
					Color bc3 = GUI.color;
					GUI.color = new Color(1f, 0.72f, 0.12f, 0.95f);
					float bw = 2f;
					GUI.DrawTexture(new Rect(item.x, item.y, item.width, bw), Texture2D.whiteTexture);
					GUI.DrawTexture(new Rect(item.x, item.yMax - bw, item.width, bw), Texture2D.whiteTexture);
					GUI.DrawTexture(new Rect(item.x, item.y, bw, item.height), Texture2D.whiteTexture);
					GUI.DrawTexture(new Rect(item.xMax - bw, item.y, bw, item.height), Texture2D.whiteTexture);
					GUI.color = bc3;
				}
				Texture2D img = getImage(actual, isSel);
				if (img != null) {
					// The image side is the lesser of the fixed size and the tile width minus 16,
					// centred horizontally. A 96-wide ball tile gives min(68, 80) = 68.
					float isz = Mathf.Min(imgSide, itemW - 16f);
					GUI.DrawTexture(new Rect(item.x + (itemW - isz) * 0.5f, item.y + 6f, isz, isz), img, ScaleMode.ScaleToFit, true);
				}
				GUI.Label(new Rect(item.x + 4f, item.y + imgSide + 10f, itemW - 8f, tileH - imgSide - 12f), getName(actual), cachedStadNameStyle);
			}
		}
		GUI.EndScrollView();
		// BeginScrollView returns the new position, which must be stored back; otherwise a dragged
		// scrollbar would snap back on the next frame.
		if (isStadium) stadiumsScroll = scrollPos; else ballsScroll = scrollPos;

		GUI.Box(previewRect, GUIContent.none, cachedStadBoxStyle);
		bool anySel = selectedMenu >= 0 && selectedMenu < count;
		if (anySel) {
			GUI.Label(new Rect(previewRect.x + 18f, previewRect.y + 12f, previewRect.width - 36f, 38f), getName(selectedMenu), cachedStadTitleStyle);
			Texture2D detailImage = getImage(selectedMenu, true);
			// The preview image is square: the preview width minus 44 or 52% of its height,
			// whichever is smaller, but at least 80.
			float detailSz = Mathf.Min(listW - 44f, previewRect.height * 0.52f);
			detailSz = Mathf.Max(80f, detailSz);
			Rect detailRect = new Rect(previewRect.x + (previewRect.width - detailSz) * 0.5f, previewRect.y + 58f, detailSz, detailSz);
			if (detailImage != null && Event.current.type == EventType.Repaint) GUI.DrawTexture(detailRect, detailImage, ScaleMode.ScaleToFit, true);
			GUI.Label(new Rect(previewRect.x + 18f, detailRect.yMax + 16f, previewRect.width - 36f, 72f), getDesc(selectedMenu), cachedStadDescStyle);
			string sw = getSpec(selectedMenu);
			if (!string.IsNullOrEmpty(sw)) GUI.Label(new Rect(previewRect.x + 18f, previewRect.yMax - 66f, previewRect.width - 36f, 52f), sw, cachedStadSpecStyle);
		} else GUI.Label(new Rect(previewRect.x + 18f, previewRect.y + 18f, previewRect.width - 36f, 50f), "Wybierz element z listy, aby zobaczyć szczegóły.", cachedStadSubStyle);

		float btnY, ctaLeft;
		if (isStadium) {
			ctaLeft = startX + (previewMaxW - ctaRowW) * 0.5f;
			btnY = scrollRectOuter.y + scrollRectOuter.height + 12f;
		} else {
			ctaLeft = menuRect.xMax - padX - ctaRowW;
			btnY = menuRect.yMax - padX - ctaH;
		}
		if (GUI.Button(new Rect(ctaLeft, btnY, ctaBtnW, ctaH), "Anuluj", pgBtnSecondary)) showFlag = false;
		bool prevEn = GUI.enabled;
		// Apply is disabled without a valid highlight. GUI.enabled is restored afterwards so later
		// controls stay interactive.
		GUI.enabled = prevEn && anySel;
		// Uses the same apply sequence as Enter: close, store the highlight as the applied index,
		// then call onApply.
		if (GUI.Button(new Rect(ctaLeft + ctaBtnW + ctaGap, btnY, ctaBtnW, ctaH), "Zastosuj", pgBtnPrimary)) {
			showFlag = false;
			selectedApply = selectedMenu;
			onApply();
		}
		GUI.enabled = prevEn;
	}

	
	
	/// <summary>
	/// Raises the dialog flag and points the browser at the remembered folder with a time-stamped
	/// name. The pattern runs from year down to second, so the names sort in time order.
	/// </summary>
	private void OpenSaveReplayDialog() {
		saveReplayConfirmation = false;
		saveReplayDialog = true;
		string defFileName = DateTime.Now.ToString("yyyy_MM_dd-HH_mm_ss") + ".hgr";
		// If the remembered folder no longer exists, the browser's default path is taken and
		// stored back, so later saves start there.
		if (!System.IO.Directory.Exists(StaticVariables.defFilePath)) {
			UniFileBrowser.use.SetDefaultPath();
			StaticVariables.defFilePath = UniFileBrowser.use.filePath;
		}
		UniFileBrowser.use.filePath = StaticVariables.defFilePath;
		UniFileBrowser.use.defaultFileName = defFileName;
		UniFileBrowser.use.SetFileWindowSize(new Vector2(500f, 500f));
		// The close callback is registered before the save window opens. Any exception from either
		// reflective call is caught, and the title is still set afterwards.
		try {
			InvokeFileBrowserMethod("SendWindowCloseMessage", "SaveReplayCancel");
			InvokeFileBrowserMethod("SaveFileWindow", "SaveReplayToDisk");
		} catch {}
		UniFileBrowser.use.SetWindowTitle(GetSafeTranslationString(125, "Zapisz Powtórkę"));
	}

	/// <summary>
	/// Looks up a public method by name and builds a delegate of its first parameter's type, bound
	/// to this component's method named callbackName. It then invokes that method on the shared
	/// browser instance. A missing method returns quietly, while a method without parameters or a
	/// missing callback throws to the caller.
	/// </summary>
	private void InvokeFileBrowserMethod(string methodName, string callbackName) {
		var method = typeof(UniFileBrowser).GetMethod(methodName);
		if (method == null) return;
		var del = Delegate.CreateDelegate(method.GetParameters()[0].ParameterType, this, callbackName);
		method.Invoke(UniFileBrowser.use, new object[] { del });
	}

	//-----------Draws a colored box
	private void DrawColoredBox(float x, float y, float w, float h, Color c, GUIContent content) {
		// The white texture tinted by c gives a solid fill. GUI.color is then reset to white, not
		// to its earlier value, before the box draws the content on top.
		GUI.color = c;
		GUI.DrawTexture(new Rect(x, y, w, h), Texture2D.whiteTexture);
		GUI.color = Color.white;
		GUI.Box(new Rect(x, y, w, h), content);
	}
	
	

	private void DrawTeamList(ref Vector2 scroll, Team team) {
		// Opens a fixed-height vertical scroll view. The number PlayersList returns is used as
		// spacing inside it, so that call runs while the scroll view is open.
		scroll = GUILayout.BeginScrollView(scroll, false, true, _height160Option);
		GUILayout.BeginVertical(_emptyOptions);
		GUILayout.Space((float)PlayersList(team));
		GUILayout.EndVertical();
		GUILayout.EndScrollView();
	}
	/// <summary>
	/// The string becomes the current skin's style of that name, which is copied and then
	/// overridden, so the skin's own style is left unchanged.
	/// </summary>
	private GUIStyle MakeTeamLabel(string name) => new GUIStyle(name) { fontSize = 18, fontStyle = FontStyle.Bold, alignment = TextAnchor.MiddleCenter };
	private float baseMenuWidthHalf => baseMenuWidth * 0.5f;
	private float baseMenuHeightHalf => baseMenuHeight * 0.5f;

	private void DrawExternalLinks(Rect r) {
		GUIStyle ls = new GUIStyle(GUI.skin.button) { fontSize = 13, fontStyle = FontStyle.Bold, alignment = TextAnchor.MiddleCenter };
		// Buttons stack downward from 200 above the rect's bottom and 175 left of its right edge.
		// A height of zero or less falls back to 40, so three such links sit at yMax-200, -152 and
		// -104.
		float x = r.xMax - 175;
		float y = r.yMax - 200;
		if (externalLinks == null) return;
		for (int i = 0; i < externalLinks.Length; i ++) {
			var li = externalLinks[i];
			float h = li.height > 0 ? li.height : 40f;
			float w = 155f;
			if (GUI.Button(new Rect(x, y + i * (h + 8f), w, h), li.label, ls))
				Application.OpenURL(li.url);
		}
	}

	
	
	void ApplyWindSettings() {
	}
	
	//applies wind to the ball continuously
	void ApplyWindToBalls() {
		// A strength at or below 0.01 counts as no wind.
		if (modWindStrength <= 0.01f) return;
		if (GameManager.instance == null) return;
		
		// The direction in degrees lies in the XZ plane: 0 points along +X and 90 along +Z. The
		// vector's length equals the strength.
		float windRad = modWindDirection * Mathf.Deg2Rad;
		Vector3 windDir = new Vector3(Mathf.Cos(windRad), 0, Mathf.Sin(windRad)) * modWindStrength;
		
		if (GameManager.instance.ballObject != null) {
			Rigidbody rb = GameManager.instance.ballObject.GetComponent<Rigidbody>();
			// Acceleration mode ignores the ball's mass. The applied value is strength * deltaTime
			// * 50, so strength 2 at deltaTime 0.02 gives 2.
			if (rb != null) rb.AddForce(windDir * Time.deltaTime * 50f, ForceMode.Acceleration);
		}
	}
	
	//creates a simple solid outline for GUI elements
	Texture2D CreateOutline(int w, int h, Color bg, Color border) {
		// Draws a one-pixel border on every edge around a filled interior; with w or h of 2 or
		// less, every pixel is border. Pixels are row-major at index y*w + x, as SetPixels
		// expects, and Apply uploads them.
		Texture2D tex = new Texture2D(w, h, TextureFormat.ARGB32, false);
		Color[] pixels = new Color[w * h];
		for (int y = 0; y < h; y++) {
			for (int x = 0; x < w; x++) {
				if (x == 0 || x == w - 1 || y == 0 || y == h - 1) pixels[y * w + x] = border;
				else pixels[y * w + x] = bg;
			}
		}
		tex.SetPixels(pixels);
		tex.Apply();
		return tex;
	}

	Texture2D CreateSolid(int w, int h, Color c) {
		Texture2D tex = new Texture2D(w, h, TextureFormat.ARGB32, false);
		Color[] pixels = new Color[w * h];
		for (int i = 0; i < pixels.Length; i++) pixels[i] = c;
		tex.SetPixels(pixels);
		tex.Apply();
		return tex;
	}

	void InitPremiumGameStyles() {
		// Runs once per component. The flag is set only after every style exists, so if a step
		// throws, the next call starts over.
		if (pgStylesInit) return;
		
		Color bgDark = new Color(0.04f, 0.05f, 0.07f, 0.98f);
		Color bgMedium = new Color(0.08f, 0.09f, 0.12f, 1.0f);
		Color borderLight = new Color(0.15f, 0.18f, 0.22f, 1.0f);
		Color cyanGlow = new Color(0f, 0.9f, 0.8f, 1f);
		Color neonRed = new Color(0.9f, 0.2f, 0.3f, 1f);
		
		//modal window core
		pgStyleModal = new GUIStyle();
		pgStyleModal.normal.background = CreateOutline(16, 16, bgDark, borderLight);
		
		//inner elements panel
		pgStylePanel = new GUIStyle();
		pgStylePanel.normal.background = CreateOutline(16, 16, bgMedium, borderLight);
		pgStylePanel.padding = new RectOffset(15, 15, 15, 15);
		
		//technical outline box
		pgStyleOutline = new GUIStyle();
		pgStyleOutline.normal.background = CreateOutline(16, 16, new Color(0, 0, 0, 0), borderLight);

		//premium headers
		pgStyleHeader = new GUIStyle();
		pgStyleHeader.richText = true;
		pgStyleHeader.fontSize = 18;
		pgStyleHeader.fontStyle = FontStyle.Bold;
		pgStyleHeader.normal.textColor = Color.white;
		pgStyleHeader.alignment = TextAnchor.MiddleCenter;

		//cyan primary button
		pgBtnPrimary = new GUIStyle();
		pgBtnPrimary.normal.background = CreateSolid(4, 4, cyanGlow);
		pgBtnPrimary.hover.background = CreateSolid(4, 4, Color.white);
		pgBtnPrimary.normal.textColor = bgDark;
		pgBtnPrimary.hover.textColor = bgDark;
		pgBtnPrimary.fontSize = 13;
		pgBtnPrimary.fontStyle = FontStyle.Bold;
		pgBtnPrimary.alignment = TextAnchor.MiddleCenter;

		//dark tech button
		pgBtnSecondary = new GUIStyle();
		pgBtnSecondary.normal.background = CreateOutline(16, 16, bgMedium, borderLight);
		pgBtnSecondary.hover.background = CreateSolid(4, 4, new Color(0.15f, 0.18f, 0.22f, 1.0f));
		pgBtnSecondary.normal.textColor = Color.white;
		pgBtnSecondary.hover.textColor = cyanGlow;
		pgBtnSecondary.fontSize = 13;
		pgBtnSecondary.fontStyle = FontStyle.Bold;
		pgBtnSecondary.alignment = TextAnchor.MiddleCenter;

		//danger button
		pgBtnDanger = new GUIStyle(pgBtnSecondary);
		pgBtnDanger.hover.background = CreateSolid(4, 4, neonRed);
		pgBtnDanger.hover.textColor = Color.white;

		pgBtnTabInactive = new GUIStyle(pgBtnSecondary);
		pgBtnTabInactive.normal.background = CreateSolid(4, 4, new Color(0, 0, 0, 0));
		pgBtnTabInactive.normal.textColor = new Color(0.5f, 0.55f, 0.6f, 1f);
		
		pgBtnTabActive = new GUIStyle(pgBtnTabInactive);
		pgBtnTabActive.normal.textColor = cyanGlow;
		pgBtnTabActive.normal.background = CreateSolid(4, 4, new Color(0, 0.9f, 0.8f, 0.1f));

		pgToggleOn = new GUIStyle(pgBtnSecondary);
		pgToggleOn.normal.background = CreateOutline(16, 16, new Color(0, 0.9f, 0.8f, 0.15f), cyanGlow);
		pgToggleOn.normal.textColor = cyanGlow;

		pgToggleOff = new GUIStyle(pgBtnSecondary);
		pgToggleOff.normal.textColor = new Color(0.5f, 0.5f, 0.5f, 1f);

		pgTexGlow = CreateSolid(4, 4, new Color(0, 0.9f, 0.8f, 0.15f));

		pgStylesInit = true;
	}

	void DrawPremiumDimmer() {
		// The tints are reset to white so colours left by earlier GUI code do not change the
		// dimmer. They are not restored afterwards.
		GUI.color = Color.white;
		GUI.backgroundColor = Color.white;
		GUI.contentColor = Color.white;
		// The 0.85-alpha texture is built once, and a new style wraps it on each call.
		if (pgTexDimmer == null) pgTexDimmer = CreateSolid(4, 4, new Color(0.02f, 0.02f, 0.03f, 0.85f));
		GUIStyle s = new GUIStyle();
		s.normal.background = pgTexDimmer;
		GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty, s);
	}

	void DrawSubHeader(string title) {
		GUILayout.Space(5f);
		// Relies on pgStyleHeader having rich text turned on so the colour tag renders, which
		// means InitPremiumGameStyles must have run first.
		GUILayout.Label("<color=#00E5FF>■</color> " + title.ToUpper(), new GUIStyle(pgStyleHeader) { fontSize = 12, alignment = TextAnchor.MiddleLeft });
		GUILayout.Space(5f);
	}
	
	void DrawMenuDimOverlay() {
		if (menuDimTex == null) {
			menuDimTex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
			Color dimColor = new Color(0.02f, 0.02f, 0.03f, 0.85f);
			menuDimTex.SetPixels(new Color[] { dimColor, dimColor, dimColor, dimColor });
			menuDimTex.Apply();
			// HideAndDontSave keeps the texture out of the hierarchy and out of saved scenes, and
			// stops unused-asset unloading from freeing it.
			menuDimTex.hideFlags = HideFlags.HideAndDontSave;
		}
		Color formerColor = GUI.color;
		// menuTransparency scales the texture's own 0.85 alpha, so at 0.5 the overlay ends up at
		// about 0.425 opacity.
		GUI.color = new Color(1, 1, 1, menuTransparency);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), menuDimTex);
		GUI.color = formerColor;
	}
	
	void DisableStadiumFog3D() {
		// Turns fog off once. Later calls return early while fogWasForcedOff stays true, so fog
		// turned on after that is left alone.
		if (fogWasForcedOff) return;
		RenderSettings.fog = false;
		fogWasForcedOff = true;
	}
	
	void ApplyDistanceFogOnHills() {
		// Guarded by stadiumDistanceFogOn so the settings are written once. ClearDistanceFog
		// clears the flag, so the next call writes them again.
		if (stadiumDistanceFogOn) return;
		RenderSettings.fog = true;
		RenderSettings.fogMode = FogMode.Linear;
		RenderSettings.fogColor = new Color(0.55f, 0.62f, 0.72f, 1f);
		// Linear fog: none within 35 units and full at 95. A point 65 units away is (95 - 65) /
		// (95 - 35) = 0.5, that is, half fogged.
		RenderSettings.fogStartDistance = 35f;
		RenderSettings.fogEndDistance = 95f;
		stadiumDistanceFogOn = true;
	}
	
	void ClearDistanceFog() {
		// Does not touch fogWasForcedOff.
		RenderSettings.fog = false;
		stadiumDistanceFogOn = false;
	}
	
	void OpenOptionsWindow() {
		showShopWindow = false;
		options = true;
		GameManager inst = GameManager.instance;
		// Copies live settings from the game manager into the menu fields. Without a manager, only
		// the shirt code and the player-name flag are loaded from preferences, and the other
		// fields keep their previous values.
		if (inst != null) {
			sensitivity = inst.mouseSpeed;
			isInvertMouseY = inst.invertMouseY;
			isSoundOn = AudioManager.soundEnabled;
			isAmbientOn = AudioManager.ambientEnabled;
			int bd = inst.playerNamesEnabled ? 1 : 0;
			// The saved preference wins, and the manager's current value serves only as its
			// default. The result is written back to the manager.
			isPlayerNamesOn = PlayerPrefs.GetInt("playerNames", bd) != 0;
			inst.playerNamesEnabled = isPlayerNamesOn;
			teamShirtsCode = inst.teamShirtsCode;
			if (string.IsNullOrEmpty(teamShirtsCode)) teamShirtsCode = PlayerPrefs.GetString("teamShirtsCode", "");
			is30FPSOn = inst.is30FPSOn;
			// Maps sample counts to option slots: 8 to 3, 4 to 2, 2 to 1, and anything else, such
			// as 0 or 6, to 0.
			if (inst.aaLevel == 8) aaLevelOption = 3; else if (inst.aaLevel == 4) aaLevelOption = 2; else if (inst.aaLevel == 2) aaLevelOption = 1; else aaLevelOption = 0;
			curveModeOption = (int)inst.curveMode;
		} else {
			teamShirtsCode = PlayerPrefs.GetString("teamShirtsCode", "");
			isPlayerNamesOn = PlayerPrefs.GetInt("playerNames", 1) != 0;
		}
		if (teamShirtsCode == null) teamShirtsCode = "";
	}
	
	void ApplyTeamShirtsCode(string code) {
		// A null code is treated as empty before encoding.
		string encoded = StaticVariables.CipherCode(code ?? "");

		// A client sends the encoded string to the server by RPC and quietly does nothing if the
		// network manager or its NetworkView is missing. Otherwise the code is applied directly at
		// index 0.
		if (Network.isClient) {
			if (NetworkManager.instance == null) return;
			NetworkView nv = NetworkManager.instance.GetComponent<NetworkView>();
			if (nv == null) return;
			nv.RPC("Y", RPCMode.Server, new object[] { encoded });
		} else if (GameManager.instance != null) {
			GameManager.instance.ChangeTeamShirtsCodeAt(0, encoded);
		}
	}
	
	private void DrawHeadAdminWindow() {
		if (!showHeadAdminWindow) return;
		// The window id must stay the same across frames so IMGUI can track the window. The
		// 440x400 rect is centred by subtracting half its size from the screen centre.
		GUI.Window(9880, new Rect(Screen.width * 0.5f - 220, Screen.height * 0.5f - 200, 440, 400), DrawHeadAdminWindowContents, "HEADADMIN");
	}
}
