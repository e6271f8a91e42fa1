/*
 * Draws the lobby's modal IMGUI screens as methods of the partial MenuServerList, and each one
 * redraws its whole screen on every GUI event. The screens move the player on by assigning
 * menuState: the nickname screen leads to password entry or link connecting, password entry leads
 * to joining a room or link connecting, and the connecting screens fall through to the error
 * screen once errorMessage is set. They share fields of the class such as enteredPassword,
 * roomLinkGUID, selectedServer, errorMessage, mouseDown and selectedTime, and each exit resets the
 * ones the next screen reads. Most screen changes also call the hosting page's ShowDiv function
 * through Application.ExternalCall, passing divLoad with 1 on return to the server list and 0 when
 * another modal screen follows.
 */
using UnityEngine;
using System;

public partial class MenuServerList : MonoBehaviour
{
	public virtual void MenuEnterPassword()
	{
		// InitPremiumStyles runs on every call, before any of the premium styles and textures
		// below are read.
		InitPremiumStyles();

		// Prevent GUI alpha stacking leaks into inputs and text
		GUI.color = Color.white;
		GUI.backgroundColor = Color.white;
		GUI.contentColor = Color.white;
		GUI.enabled = true;

		bool btnJoin = false;
		// Escape pressed anywhere on this screen counts as Cancel; the flag is read in the Cancel
		// button's condition further down.
		bool btnBack = Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.Escape;

		// Enter submits only when the named password field has focus and holds text; the name is
		// the one given by SetNextControlName just before the text field, so both strings must
		// stay equal.
		if (Event.current.type == EventType.KeyDown)
			if (Event.current.keyCode == KeyCode.KeypadEnter || Event.current.keyCode == KeyCode.Return)
				if (GUI.GetNameOfFocusedControl() == "passwordField" && !string.IsNullOrEmpty(enteredPassword))
					btnJoin = true;

		float width = 420f;
		float height = 215f;
		// Centres the panel: on a 1280 by 720 screen x = 640 - 210 = 430 and y = 360 - 107.5 =
		// 252.5.
		float x = Screen.width * 0.5f - width * 0.5f;
		float y = Screen.height * 0.5f - height * 0.5f;

		// === PREMIUM FOG BACKGROUND ===
		DrawFogBackground(Screen.width, Screen.height);
		// === DARK HOLOGRAPHIC FULLSCREEN OVERLAY (ROCKET LEAGUE STYLE) ===
		GUI.color = new Color(0.02f, 0.02f, 0.03f, 0.55f);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);
		GUI.color = Color.white;

		// === REFINED UI PANEL ===
		Rect rPanel = new Rect(x, y, width, height);

		// Spectral Core Glow
		GUI.DrawTexture(new Rect(x - 10f, y - 10f, width + 20f, height + 20f), texGlowCyan);

		// Modal Dark Core
		GUI.color = new Color(0.06f, 0.06f, 0.08f, 0.96f);
		GUI.DrawTexture(rPanel, Texture2D.whiteTexture);
		GUI.color = Color.white;

		// Sharp Holographic Hairline Borders
		GUI.Box(rPanel, "", styleOutline);

		// Assertive Cyan Header Accent Strip
		GUI.color = new Color(0f, 0.9f, 0.8f, 1f);
		GUI.DrawTexture(new Rect(x, y, width, 3f), Texture2D.whiteTexture);
		GUI.color = Color.white;

		// Typography: Header
		GUIStyle rlTitle = new GUIStyle(rlStyleTitle);
		rlTitle.richText = true;
		rlTitle.fontSize = 18;
		rlTitle.normal.textColor = Color.white;
		rlTitle.alignment = TextAnchor.MiddleCenter;
		GUI.Label(new Rect(x, y + 4, width, 46f), "<color=#00E5FF><b>" + Tr(52).ToUpper() + "</b></color>", rlTitle);

		GUI.Box(new Rect(x + 20f, y + 50f, width - 40f, 1f), "", styleOutline);

		// The layout area is inset 30 on each side and starts 66 below the panel top, under the
		// title and the divider at y + 50; its height of 215 - 84 = 131 leaves 18 for the bottom
		// margin.
		GUILayout.BeginArea(new Rect(x + 30f, y + 66f, width - 60f, height - 84f));

		// Typography: Section Label
		GUIStyle rlLabel = new GUIStyle(rlStyleLabel);
		rlLabel.richText = true;
		rlLabel.fontSize = 11;
		rlLabel.normal.textColor = new Color(0.6f, 0.65f, 0.7f, 1f);
		GUILayout.Label("<b>" + Tr(189).ToUpper() + "</b>", rlLabel, GUILayout.Height(18f));
		GUILayout.Space(4);

		// === PREMIUM INPUT FIELD ===
		GUI.SetNextControlName("passwordField");
		// Text length is capped at StaticVariables.maxLengthPassword, and the result is written
		// back on every event so typed characters persist between frames.
		enteredPassword = GUILayout.TextField(enteredPassword, StaticVariables.maxLengthPassword, styleInputPremium, GUILayout.Height(34f));
		// GetLastRect returns the rect of the field just laid out, so the accent line sits along
		// its bottom two pixels.
		Rect rPass = GUILayoutUtility.GetLastRect();
		// Bottom Accent Glow Divider
		GUI.color = new Color(0f, 0.9f, 0.8f, 0.9f);
		GUI.DrawTexture(new Rect(rPass.x, rPass.yMax - 2f, rPass.width, 2f), Texture2D.whiteTexture);
		GUI.color = Color.white;

		GUILayout.FlexibleSpace();

		// === ACTION BUTTONS ROW ===
		GUILayout.BeginHorizontal();

		// CANCEL Button (Ghost/Secondary)
		if (GUILayout.Button("✕ " + Tr(111).ToUpper(), styleBtnSecondary, GUILayout.Width(155f), GUILayout.Height(38f)) || btnBack)
		{
			// Cancel by click or Escape clears the password and focus, then returns to the server
			// list.
			mouseDown = false;
			selectedTime = 99f;
			enteredPassword = string.Empty;
			GUI.FocusControl(null);
			menuState = MenuState.ServerList;
			// When this screen was reached through a room link, the link is dropped and the
			// selection is reset to -1 before the master server list is prepared again.
			if (roomLinkGUID != string.Empty)
			{
				roomLinkGUID = string.Empty;
				selectedServer = -1;
				PrepareMasterServerList();
			}
			Application.ExternalCall("ShowDiv", new object[]
			{
				"divLoad",
				1
			});
		}

		GUILayout.FlexibleSpace();

		// SUBMIT / JOIN Button (Primary CTA)
		bool canSubmit = !string.IsNullOrEmpty(enteredPassword);
		if (!canSubmit) GUI.color = new Color(1, 1, 1, 0.35f);
		if ((GUILayout.Button("<b>" + Tr(110).ToUpper() + " ▶</b>", canSubmit ? styleBtnPrimary : styleBtnSecondary, GUILayout.Width(155f), GUILayout.Height(38f)) || btnJoin) && canSubmit)
		{
			mouseDown = false;
			selectedTime = 99f;
			// For a room link the password stays in enteredPassword and joining is left to
			// MenuLinkConnecting, which calls JoinRoom once selectedServer is non-negative;
			// otherwise the room is joined directly.
			if (roomLinkGUID != string.Empty)
			{
				menuState = MenuState.LinkConnecting;
				Application.ExternalCall("ShowDiv", new object[]
				{
					"divLoad",
					0
				});
			}
			else
			{
				JoinRoom();
			}
		}
		// Restores full opacity after the possibly dimmed button so later controls are not drawn
		// faded.
		GUI.color = Color.white;

		GUILayout.EndHorizontal();

		GUILayout.EndArea();
	}

	public virtual void MenuLinkConnecting()
	{
		InitPremiumStyles();

		// Darken background
		GUI.color = new Color(0.02f, 0.02f, 0.03f, 0.85f);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);
		GUI.color = Color.white;

		// Fixed 400 by 160 panel, centred by subtracting half its size from the screen centre.
		Rect rPanel = new Rect(Screen.width * 0.5f - 200f, Screen.height * 0.5f - 80f, 400f, 160f);
		
		// Spectral Core Glow
		GUI.DrawTexture(new Rect(rPanel.x - 10f, rPanel.y - 10f, rPanel.width + 20f, rPanel.height + 20f), texGlowCyan);
		
		// Refined Modal and Borders
		GUI.color = new Color(0.06f, 0.06f, 0.08f, 1f);
		GUI.DrawTexture(rPanel, Texture2D.whiteTexture);
		GUI.color = Color.white;
		GUI.Box(rPanel, "", styleOutline);

		// Assertive Cyan Header Accent Strip
		GUI.color = new Color(0f, 0.9f, 0.8f, 1f);
		GUI.DrawTexture(new Rect(rPanel.x, rPanel.y, rPanel.width, 3f), Texture2D.whiteTexture);
		GUI.color = Color.white;

		GUILayout.BeginArea(new Rect(rPanel.x + 10f, rPanel.y + 10f, rPanel.width - 20f, rPanel.height - 20f));
		
		GUILayout.Space(30);
		GUIStyle rlStatus = new GUIStyle(rlStyleTitle);
		rlStatus.richText = true;
		rlStatus.fontSize = 18;
		rlStatus.alignment = TextAnchor.MiddleCenter;
		GUILayout.Label("<color=#F8FAFC><b>" + Tr(190).ToUpper() + "...</b></color>", rlStatus);
		
		GUILayout.FlexibleSpace();

		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		
		if (GUILayout.Button("✕ " + Tr(111).ToUpper(), styleBtnDanger, GUILayout.Height(36f), GUILayout.Width(150f)))
		{
			// Cancel drops any connection in progress and returns to the server list, leaving
			// roomLinkGUID unchanged.
			Network.Disconnect();
			mouseDown = false;
			selectedTime = 99f;
			menuState = MenuState.ServerList;
			Application.ExternalCall("ShowDiv", new object[] { "divLoad", 1 });
		}
		
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.Space(10);
		GUILayout.EndArea();

		// State checks run only on the Repaint event, after this pass's controls are drawn, so
		// they happen once per frame and a state change takes effect from the next frame's Layout
		// pass.
		if (Event.current.type.Equals(EventType.Repaint))
		{
			if (roomLinkGUID != string.Empty)
			{
				// A non-negative selectedServer leads to JoinRoom. A value of -2 together with
				// masterServerTimer at -1 is treated as the linked room not existing, which clears
				// the link and shows an error.
				if (selectedServer >= 0)
				{
					JoinRoom();
				}
				else if (selectedServer == -2 && masterServerTimer == -1f)
				{
					roomLinkGUID = string.Empty;
					errorMessage = "This server doesn't exist anymore. Try another one.";
					menuState = MenuState.Error;
					Application.ExternalCall("ShowDiv", new object[] { "divLoad", 0 });
				}
			}
			// Any errorMessage, whether set elsewhere or just above, switches to the error screen
			// in the same pass.
			if (errorMessage != string.Empty)
			{
				menuState = MenuState.Error;
				Application.ExternalCall("ShowDiv", new object[] { "divLoad", 0 });
			}
		}
	}

	public virtual void MenuConnecting()
	{
		// This screen builds its backgrounds from new GUIStyles with CreateSolidTex textures on
		// each call, instead of tinting Texture2D.whiteTexture as the other screens do.
		GUIStyle guistyle = new GUIStyle();

		guistyle.normal.background = CreateSolidTex(4, 4, new Color(0.02f, 0.02f, 0.03f, 0.85f));
		GUI.Box(new Rect(0, 0, Screen.width, Screen.height), "", guistyle);

		Rect rPanel = new Rect(Screen.width * 0.5f - 200f, Screen.height * 0.5f - 80f, 400f, 160f);

		GUIStyle panelStyle = new GUIStyle();
		panelStyle.normal.background = CreateSolidTex(4, 4, new Color(0.06f, 0.06f, 0.08f, 1f));
		GUI.DrawTexture(new Rect(rPanel.x - 10f, rPanel.y - 10f, rPanel.width + 20f, rPanel.height + 20f), texGlowCyan);
		GUI.Box(rPanel, "", panelStyle);
		GUI.Box(rPanel, "", styleOutline);

		GUIStyle headerStyle = new GUIStyle();
		headerStyle.normal.background = CreateSolidTex(4, 4, new Color(0f, 0.9f, 0.8f, 1f));
		GUI.Box(new Rect(rPanel.x, rPanel.y, rPanel.width, 3f), "", headerStyle);

		GUILayout.BeginArea(new Rect(rPanel.x + 10f, rPanel.y + 10f, rPanel.width - 20f, rPanel.height - 20f));

		GUILayout.Space(30);
		// LabelTitle is looked up by name in the active GUISkin through the string-to-GUIStyle
		// conversion.
		GUIStyle rlStatus = new GUIStyle((GUIStyle)"LabelTitle");
		rlStatus.richText = true;
		rlStatus.alignment = TextAnchor.MiddleCenter;
		GUILayout.Label("<color=#F8FAFC><b>" + Tr(190).ToUpper() + "...</b></color>", rlStatus, new GUILayoutOption[0]);

		GUILayout.FlexibleSpace();

		GUILayout.BeginHorizontal(new GUILayoutOption[0]);

		GUILayout.FlexibleSpace();

		if (GUILayout.Button("✕ " + Tr(111).ToUpper(), styleBtnDanger, GUILayout.Height(36f), GUILayout.Width(150f)))
		{
			// Cancel disconnects and returns to the server list without resetting mouseDown or
			// selectedTime.
			Network.Disconnect();
			menuState = MenuState.ServerList;
			Application.ExternalCall("ShowDiv", new object[]
			{
				"divLoad",
				1
			});
		}

		GUILayout.FlexibleSpace();

		GUILayout.EndHorizontal();

		GUILayout.Space(10);

		GUILayout.EndArea();

		// Only an errorMessage set elsewhere moves this screen on, and it is checked on Repaint as
		// in MenuLinkConnecting.
		if (Event.current.type.Equals(EventType.Repaint) && errorMessage != string.Empty)
		{
			menuState = MenuState.Error;
			Application.ExternalCall("ShowDiv", new object[]
			{
				"divLoad",
				0
			});
		}
	}

	public virtual void MenuError()
	{
		InitPremiumStyles();

		// Prevent GUI alpha stacking leaks into inputs and text
		GUI.color = Color.white;
		GUI.backgroundColor = Color.white;
		GUI.contentColor = Color.white;

		bool isUpdate = false;
		// UPDATE is a marker, not display text. It is swapped for the sentence shown this frame
		// and written back at the end of the update branch, so the next call recognises it again;
		// for example, errorMessage = UPDATE gives isUpdate = true, shows the new-version sentence
		// and leaves errorMessage as UPDATE.
		if (errorMessage == "UPDATE")
		{
			errorMessage = "There is a new version of the game!";
			isUpdate = true;
		}

		float width = 420f;
		float height = 200f;
		float x = Screen.width * 0.5f - width * 0.5f;
		float y = Screen.height * 0.5f - height * 0.5f;

		// === HOLOGRAPHIC DARK OVERLAY ===
		GUI.color = new Color(0.02f, 0.02f, 0.03f, 0.85f);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);
		GUI.color = Color.white;

		// === REFINED PANEL ===
		Rect rPanel = new Rect(x, y, width, height);
		
		// Spectral Holographic Border Glow
		GUI.DrawTexture(new Rect(x - 10f, y - 10f, width + 20f, height + 20f), texGlowCyan);
		
		// Holographic Core
		GUI.color = new Color(0.06f, 0.06f, 0.08f, 1f);
		GUI.DrawTexture(rPanel, Texture2D.whiteTexture);
		GUI.color = Color.white;
		
		// Hairline Spectral Borders
		GUI.Box(rPanel, "", styleOutline);

		// Spectral Color Strip (Cyan for update, Red for error)
		GUI.color = isUpdate ? new Color(0f, 0.9f, 0.8f, 1f) : new Color(0.95f, 0.25f, 0.37f, 1f);
		GUI.DrawTexture(new Rect(x, y, width, 3f), Texture2D.whiteTexture);
		GUI.color = Color.white;

		// Typography: Title
		GUIStyle rlErrTitle = new GUIStyle(rlStyleTitle);
		rlErrTitle.richText = true;
		rlErrTitle.fontSize = 18;
		rlErrTitle.alignment = TextAnchor.MiddleCenter;
		string titleStr = isUpdate ? "<color=#00E5FF><b>NEW UPDATE!</b></color>" : "<color=#F43F5E><b>" + Tr(53).ToUpper() + "</b></color>";
		GUI.Label(new Rect(x, y + 4, width, 46f), titleStr, rlErrTitle);

		GUI.Box(new Rect(x + 20f, y + 50f, width - 40f, 1), "", styleOutline);

		// The area is 200 - 78 = 122 high. The flexible spaces above and below the message centre
		// it vertically, and wordWrap wraps long messages within the 370 width.
		GUILayout.BeginArea(new Rect(x + 25f, y + 62f, width - 50f, height - 78f));
		
		GUILayout.FlexibleSpace();

		GUIStyle rlErrText = new GUIStyle();
		rlErrText.richText = true;
		rlErrText.wordWrap = true;
		rlErrText.fontSize = 13;
		rlErrText.alignment = TextAnchor.MiddleCenter;
		rlErrText.normal.textColor = new Color(0.92f, 0.95f, 0.98f, 1f);
		GUILayout.Label(errorMessage, rlErrText);

		GUILayout.FlexibleSpace();

		GUILayout.BeginHorizontal(new GUILayoutOption[0]);

		GUILayout.FlexibleSpace();

		if (isUpdate)
		{
			// The update button asks the hosting page to reload; this branch has no button that
			// changes menuState.
			if (GUILayout.Button("<b>UPDATE NOW!</b>", styleBtnPrimary, GUILayout.Width(160f), GUILayout.Height(36f)))
			{
				Application.ExternalEval("window.location.reload(true);");
			}
			errorMessage = "UPDATE";
		}
		else
		{
			// Besides the click, a KeyDown of Enter, keypad Enter or Escape also acts as OK.
			if (GUILayout.Button("<b>OK</b>", styleBtnPrimary, GUILayout.Width(150f), GUILayout.Height(36f)) || Event.current.type == EventType.KeyDown && (Event.current.keyCode == KeyCode.Return || Event.current.keyCode == KeyCode.KeypadEnter || Event.current.keyCode == KeyCode.Escape))
			{
				mouseDown = false;
				selectedTime = 99f;
				// The message is compared with the translated string at index 49. On a match the
				// player goes back to password entry with an empty password; otherwise the list is
				// refreshed and the server list shown.
				if (errorMessage == Tr(49))
				{
					setPasswordFieldFocus = true;
					enteredPassword = string.Empty;
					menuState = MenuState.EnterPassword;
					Application.ExternalCall("ShowDiv", new object[]
					{
						"divLoad",
						0
					});
				}
				else
				{
					ListRefresh();
					enteredPassword = string.Empty;
					menuState = MenuState.ServerList;
					Application.ExternalCall("ShowDiv", new object[]
					{
						"divLoad",
						1
					});
				}
				// Cleared after either branch because the connecting screens switch to this screen
				// whenever errorMessage is non-empty, so leaving it set would bring the player
				// straight back here.
				errorMessage = string.Empty;
			}
		}

		GUILayout.FlexibleSpace();

		GUILayout.EndHorizontal();

		GUILayout.EndArea();
	}

	public virtual void MenuPlayerName()
	{
		InitPremiumStyles();

		float width = 420f;
		float height = 215f;
		float x = Screen.width * 0.5f - width * 0.5f;
		float y = Screen.height * 0.5f - height * 0.5f;

		// === HOLOGRAPHIC DARK OVERLAY ===
		GUI.color = new Color(0.02f, 0.02f, 0.03f, 0.85f);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);
		GUI.color = Color.white;

		// === PREMIUM GLASS PANEL ===
		Rect rPanel = new Rect(x, y, width, height);
		
		// Spectral glow behind panel
		GUI.DrawTexture(new Rect(x - 10f, y - 10f, width + 20f, height + 20f), texGlowCyan);
		
		GUI.color = new Color(0.06f, 0.06f, 0.08f, 1f); // Unified dark panel color
		GUI.DrawTexture(rPanel, Texture2D.whiteTexture);
		GUI.color = Color.white;
		GUI.Box(rPanel, "", styleOutline); // Sharp holographic border

		// Cyan Header Accent Strip
		GUI.color = new Color(0f, 0.9f, 0.8f, 1f);
		GUI.DrawTexture(new Rect(x, y, width, 3f), Texture2D.whiteTexture);
		GUI.color = Color.white;

		// Typography: Header
		GUIStyle rlHeader = new GUIStyle(rlStyleTitle);
		rlHeader.richText = true;
		rlHeader.fontSize = 18;
		rlHeader.alignment = TextAnchor.MiddleCenter;
		GUI.Label(new Rect(x, y + 4, width, 46f), "<color=#00E5FF><b>YOUR NICKNAME</b></color>", rlHeader);

		GUI.Box(new Rect(x + 20f, y + 50f, width - 40f, 1f), "", styleOutline);

		GUILayout.BeginArea(new Rect(x + 30f, y + 66f, width - 60f, height - 84f));

		// Typography: Section Label
		GUIStyle rlLabel = new GUIStyle(rlStyleLabel);
		rlLabel.richText = true;
		rlLabel.fontSize = 11;
		rlLabel.normal.textColor = new Color(0.6f, 0.65f, 0.7f, 1f);
		GUILayout.Label("<b>NICKNAME</b>", rlLabel, GUILayout.Height(18f));
		GUILayout.Space(4);

		// === PREMIUM INPUT FIELD ===
		StaticVariables.nick = GUILayout.TextField(StaticVariables.nick, StaticVariables.maxLengthNick, styleInputPremium, GUILayout.Height(34f));
		// The nick passes through ValidateNick on every event right after editing, so the field
		// shows the validated value on the next frame; the field itself caps length at
		// maxLengthNick.
		StaticVariables.nick = StaticVariables.ValidateNick(StaticVariables.nick, false);

		GUILayout.FlexibleSpace();

		GUILayout.BeginHorizontal();

		GUILayout.FlexibleSpace();

		// === START GAME / PLAY NOW BUTTON (Primary CTA) ===
		if (GUILayout.Button("<b>PLAY NOW! ▶</b>", styleBtnPrimary, GUILayout.Width(170f), GUILayout.Height(38f)))
		{
			// roomLinkHasPassword decides the next step: password entry first, or straight to
			// MenuLinkConnecting, which joins once the room is resolved.
			if (roomLinkHasPassword)
			{
				// setPasswordFieldFocus is set and the old password cleared, so the password
				// screen starts empty.
				setPasswordFieldFocus = true;
				enteredPassword = string.Empty;
				menuState = MenuState.EnterPassword;
				Application.ExternalCall("ShowDiv", new object[] { "divLoad", 0 });
			}
			else
			{
				menuState = MenuState.LinkConnecting;
				Application.ExternalCall("ShowDiv", new object[] { "divLoad", 0 });
			}
		}

		GUILayout.FlexibleSpace();

		GUILayout.EndHorizontal();

		GUILayout.EndArea();
	}

	public virtual void MenuSaveReplayConfirmation()
	{
		InitRocketLeagueStyles();
		InitPremiumStyles();

		// === DARK HOLOGRAPHIC OVERLAY ===
		GUI.color = new Color(0.02f, 0.02f, 0.03f, 0.85f);
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);
		GUI.color = Color.white;

		float width = 420f;
		// In the web player the panel is 520 high and offers only Cancel; elsewhere it is 200 high
		// with Cancel and Save.
		float height = (!Application.isWebPlayer) ? 200f : 520f;
		float x = Screen.width * 0.5f - width * 0.5f;
		float y = Screen.height * 0.5f - height * 0.5f;
		Rect rPanel = new Rect(x, y, width, height);

		// Spectral Holographic Panel
		GUI.DrawTexture(new Rect(x - 10f, y - 10f, width + 20f, height + 20f), texGlowCyan);
		GUI.color = new Color(0.06f, 0.06f, 0.08f, 1f);
		GUI.DrawTexture(rPanel, Texture2D.whiteTexture);
		GUI.color = Color.white;
		GUI.Box(rPanel, "", styleOutline);

		// Spectral Accent Header
		GUI.color = new Color(0f, 0.9f, 0.8f, 1f);
		GUI.DrawTexture(new Rect(x, y, width, 3f), Texture2D.whiteTexture);
		GUI.color = Color.white;

		GUIStyle rlSaveTitle = new GUIStyle(rlStyleTitle);
		rlSaveTitle.richText = true;
		rlSaveTitle.fontSize = 18;
		rlSaveTitle.alignment = TextAnchor.MiddleCenter;
		GUI.Label(new Rect(x, y + 4, width, 46f), "<color=#00E5FF><b>" + Tr(125).ToUpper() + "</b></color>", rlSaveTitle);

		GUI.Box(new Rect(x + 20f, y + 50f, width - 40f, 1f), "", styleOutline);

		GUIStyle rlSaveText = new GUIStyle();
		rlSaveText.richText = true;
		rlSaveText.wordWrap = true;
		rlSaveText.fontSize = 13;
		rlSaveText.alignment = TextAnchor.MiddleCenter;
		rlSaveText.normal.textColor = new Color(0.92f, 0.95f, 0.98f, 1f);

		if (Application.isWebPlayer)
		{
			GUILayout.BeginArea(new Rect(x + 25f, y + 62f, width - 50f, height - 78f));
			GUILayout.Label(Tr(94), rlSaveText);
			GUILayout.FlexibleSpace();
			GUILayout.BeginHorizontal(new GUILayoutOption[0]);
			GUILayout.FlexibleSpace();
			if (GUILayout.Button("✕ " + Tr(111).ToUpper(), styleBtnSecondary, GUILayout.Height(36f), GUILayout.Width(160f)))
			{
				// Web player Cancel calls the page's ShowDiv with divSaveSpecial and 1, then
				// returns to the server list.
				Application.ExternalCall("ShowDiv", new object[] { "divSaveSpecial", 1 });
				menuState = MenuState.ServerList;
			}
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.EndArea();
		}
		else
		{
			GUILayout.BeginArea(new Rect(x + 25f, y + 62f, width - 50f, height - 78f));

			GUILayout.FlexibleSpace();
			GUILayout.Label(Tr(94), rlSaveText);
			GUILayout.FlexibleSpace();

			GUILayout.BeginHorizontal(new GUILayoutOption[0]);

			if (GUILayout.Button("✕ " + Tr(111).ToUpper(), styleBtnSecondary, GUILayout.Height(38f), GUILayout.Width(165f)))
			{
				menuState = MenuState.ServerList;
			}

			GUILayout.FlexibleSpace();

			if (GUILayout.Button("<b>" + Tr(122).ToUpper() + "</b>", styleBtnPrimary, GUILayout.Height(38f), GUILayout.Width(165f)))
			{
				// menuState is assigned before the file browser is configured, so it already holds
				// SaveReplayDialog if anything below throws.
				menuState = MenuState.SaveReplayDialog;

				// Builds the default file name from the local time. {0:00} pads each part to at
				// least two digits, so a month of 3 becomes 03 and the four-digit year is kept
				// whole, giving year_month_day-hour_minute_second.
				string text = string.Format("{0:00}_{1:00}_{2:00}-{3:00}_{4:00}_{5:00}", new object[]
				{
					DateTime.Now.Year,
					DateTime.Now.Month,
					DateTime.Now.Day,
					DateTime.Now.Hour,
					DateTime.Now.Minute,
					DateTime.Now.Second
				});

				// If the remembered folder no longer exists, the browser resets to its own default
				// path, and that path is stored back in StaticVariables.defFilePath for later
				// saves.
				if (!System.IO.Directory.Exists(StaticVariables.defFilePath))
				{
					UniFileBrowser.use.SetDefaultPath();
					StaticVariables.defFilePath = UniFileBrowser.use.filePath;
				}
				UniFileBrowser.use.filePath = StaticVariables.defFilePath;
				UniFileBrowser.use.defaultFileName = text + ".hgr";
				UniFileBrowser.use.SetFileWindowSize(new Vector2(500f, 500f));
				try
				{
					// Callbacks are wired by reflection. Each UniFileBrowser method is looked up
					// by name, a delegate of its first parameter's type is bound to this
					// instance's SaveReplayCancel or SaveReplayToDisk, and the method is invoked
					// on UniFileBrowser.use; a null lookup skips that call.
					var cbInfo = typeof(UniFileBrowser).GetMethod("SendWindowCloseMessage");
					if (cbInfo != null)
					{
						var del = Delegate.CreateDelegate(cbInfo.GetParameters()[0].ParameterType, this, "SaveReplayCancel");
						cbInfo.Invoke(UniFileBrowser.use, new object[] { del });
					}
					var saveCbInfo = typeof(UniFileBrowser).GetMethod("SaveFileWindow");
					if (saveCbInfo != null)
					{
						var del2 = Delegate.CreateDelegate(saveCbInfo.GetParameters()[0].ParameterType, this, "SaveReplayToDisk");
						saveCbInfo.Invoke(UniFileBrowser.use, new object[] { del2 });
					}
				}
				catch (Exception)
				{
				}
				// Any exception raised while wiring the callbacks is caught and ignored above, so
				// the window title is still set from Tr(125).
				UniFileBrowser.use.SetWindowTitle(Tr(125));
			}

			GUILayout.EndHorizontal();
			GUILayout.EndArea();
		}
	}
}
