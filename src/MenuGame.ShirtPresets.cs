using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Networking;
using Open.Nat;

public partial class MenuGame : MonoBehaviour
{
    #region 9.3 UI - Personalizacja Koszulek menu gry (trybu gry)

    private void DrawShirtPreviewWindow()
    {
        float width = 500f;
        float height = 340f;

        Rect windowRect = DraggableWindowRect(ref _shirtPreviewWindowRect, width, height, 30f, new Rect(0, 0, 0, 0));

        // Background modal box
        GUI.Box(windowRect, GUIContent.none, pgStyleModal);

        // Neon accent line on top of modal
        GUI.Box(new Rect(windowRect.x, windowRect.y, windowRect.width, 2f), GUIContent.none, pgBtnPrimary);

        GUILayout.BeginArea(new Rect(windowRect.x + 20, windowRect.y + 15, windowRect.width - 40, windowRect.height - 30));
        GUILayout.Label("PODGLĄD KOSZULKI", pgStyleHeader);
        GUILayout.Space(5);

        string displayCode = shirtPreviewRequestedCode;
        if (string.IsNullOrEmpty(displayCode))
        {
            displayCode = teamShirtsCode ?? string.Empty;
        }

        GUILayout.Label("Kod: " + displayCode, GUI.skin.label);
        GUILayout.Space(5);

        bool hasPreview = shirtPreviewTexture1 != null || shirtPreviewTexture2 != null;
        if (hasPreview)
        {
            if (!string.IsNullOrEmpty(randomShirtSearchStatus))
            {
                GUILayout.Label(randomShirtSearchStatus, GUI.skin.label);
            }

            GUILayout.BeginHorizontal();

            GUILayout.BeginVertical(pgStylePanel, GUILayout.Width(205f));
            GUILayout.Label("Tekstura 1", GUI.skin.label);
            Rect previewRect1 = GUILayoutUtility.GetRect(188f, 120f, GUILayout.Width(188f), GUILayout.Height(120f));
            if (shirtPreviewTexture1 != null)
            {
                GUI.DrawTexture(previewRect1, shirtPreviewTexture1, ScaleMode.ScaleToFit, true);
            }
            GUILayout.EndVertical();

            GUILayout.Space(8);

            GUILayout.BeginVertical(pgStylePanel, GUILayout.Width(205f));
            GUILayout.Label("Tekstura 2", GUI.skin.label);
            Rect previewRect2 = GUILayoutUtility.GetRect(188f, 120f, GUILayout.Width(188f), GUILayout.Height(120f));
            if (shirtPreviewTexture2 != null)
            {
                GUI.DrawTexture(previewRect2, shirtPreviewTexture2, ScaleMode.ScaleToFit, true);
            }
            GUILayout.EndVertical();

            GUILayout.EndHorizontal();
        }
        else
        {
            string statusText;
            if (randomShirtSearchActive)
            {
                statusText = randomShirtSearchStatus;
            }
            else if (shirtPreviewLoading)
            {
                statusText = "Pobieranie podglądu...";
            }
            else if (!string.IsNullOrEmpty(randomShirtSearchStatus))
            {
                statusText = randomShirtSearchStatus;
            }
            else if (string.IsNullOrEmpty(displayCode))
            {
                statusText = "Wpisz kod koszulki w ustawieniach.";
            }
            else
            {
                statusText = "Nie udało się pobrać tekstur dla tego kodu.";
            }

            GUILayout.Label(statusText, GUI.skin.label);
        }

        GUILayout.FlexibleSpace();

        // Bottom control bar with premium styled buttons
        GUILayout.BeginHorizontal();
        bool previousGuiEnabled = GUI.enabled;

        GUI.enabled = previousGuiEnabled && !randomShirtSearchActive && !shirtPreviewLoading;
        if (GUILayout.Button("LOSUJ KOSZULKĘ", pgBtnSecondary, GUILayout.Width(138f), GUILayout.Height(36f)))
        {
            GUI.FocusControl("");
            ClearShirtPreviewTextures();
            randomShirtSearchStatus = "Rozpoczynam losowanie...";
            randomShirtSearchActive = true;
            shirtPreviewLoading = true;
            StartCoroutine(FindRandomShirtPreview());
        }

        GUILayout.Space(8f);

        GUI.enabled = previousGuiEnabled && !randomShirtSearchActive && !shirtPreviewLoading && hasPreview;
        if (GUILayout.Button("ZASTOSUJ", pgBtnPrimary, GUILayout.Width(138f), GUILayout.Height(36f)))
        {
            string codeToApply = shirtPreviewRequestedCode;
            if (!string.IsNullOrEmpty(codeToApply))
            {
                teamShirtsCode = codeToApply;
                shirtPreviewWindowOpen = false;
                randomShirtSearchStatus = string.Empty;
                SaveOptions();
            }
        }

        GUILayout.Space(8f);

        GUI.enabled = previousGuiEnabled;
        if (GUILayout.Button("ZAMKNIJ", pgBtnSecondary, GUILayout.Width(138f), GUILayout.Height(36f)))
        {
            shirtPreviewWindowOpen = false;
        }

        GUI.enabled = previousGuiEnabled;
        GUILayout.EndHorizontal();

        GUILayout.EndArea();
    }

    private void DrawSavedShirtsWindow()
    {
        const string namePrefix = "shirtPresetName_";
        const string codePrefix = "shirtPresetCode_";
        const string draftNameKey = "shirtPresetDraftName";
        const string draftCodeKey = "shirtPresetDraftCode";
        const string statusKey = "shirtPresetStatus";

        float width = 520f;
        float height = 550f;
        Rect windowRect = DraggableWindowRect(ref _savedShirtsWindowRect, width, height, 34f, new Rect(0, 0, 0, 0));

        Rect fullScreenRect = new Rect(0, 0, Screen.width, Screen.height);
        Color previousGuiColor = GUI.color;
        GUI.color = new Color(0f, 0f, 0f, 0.62f);
        GUI.DrawTexture(fullScreenRect, Texture2D.whiteTexture);
        GUI.color = previousGuiColor;

        GUI.Box(windowRect, GUIContent.none, pgStyleModal);
        GUI.Box(new Rect(windowRect.x, windowRect.y, windowRect.width, 3f), GUIContent.none, pgBtnPrimary);

        GUILayout.BeginArea(new Rect(windowRect.x + 18f, windowRect.y + 12f, windowRect.width - 36f, windowRect.height - 24f));

        GUIStyle titleStyle = new GUIStyle(pgStyleHeader);
        titleStyle.alignment = TextAnchor.MiddleLeft;
        titleStyle.fontSize = 18;

        GUIStyle nameStyle = new GUIStyle(GUI.skin.label);
        nameStyle.richText = true;
        nameStyle.fontStyle = FontStyle.Bold;
        nameStyle.fontSize = 13;
        nameStyle.normal.textColor = Color.white;

        GUIStyle hintStyle = new GUIStyle(GUI.skin.label);
        hintStyle.fontSize = 12;
        hintStyle.normal.textColor = new Color(0.68f, 0.75f, 0.82f, 1f);

        GUIStyle fieldStyle = new GUIStyle(GUI.skin.textField);
        fieldStyle.fontSize = 13;
        fieldStyle.alignment = TextAnchor.MiddleLeft;

        GUIStyle smallPrimaryBtn = new GUIStyle(pgBtnPrimary);
        smallPrimaryBtn.fontSize = 11;

        GUIStyle smallSecondaryBtn = new GUIStyle(pgBtnSecondary);
        smallSecondaryBtn.fontSize = 11;

        GUILayout.Label("ZAPISANE KOSZULKI", titleStyle);
        GUILayout.Label("Zapisuj i wybieraj nazwane zestawy.", hintStyle);
        GUILayout.Space(6f);

        GUILayout.BeginVertical(pgStylePanel);
        GUILayout.Label("NOWY ZESTAW", nameStyle);
        GUILayout.BeginHorizontal();
        GUILayout.Label("Nazwa:", hintStyle, GUILayout.Width(55f), GUILayout.Height(28f));
        string draftName = PlayerPrefs.GetString(draftNameKey, "");
        string editedName = GUILayout.TextField(draftName, 24, fieldStyle, GUILayout.Height(28f));
        if (editedName != draftName) PlayerPrefs.SetString(draftNameKey, editedName);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label("Kod:", hintStyle, GUILayout.Width(55f), GUILayout.Height(28f));
        string draftCode = PlayerPrefs.GetString(draftCodeKey, (teamShirtsCode ?? "").Trim().ToUpper());
        string editedCode = GUILayout.TextField(draftCode, 4, fieldStyle, GUILayout.Width(110f), GUILayout.Height(28f)).ToUpper().Trim();
        if (editedCode != draftCode) PlayerPrefs.SetString(draftCodeKey, editedCode);
        GUILayout.FlexibleSpace();
        if (GUILayout.Button("ZAPISZ", smallPrimaryBtn, GUILayout.Width(100f), GUILayout.Height(28f)))
        {
            string oldCode = teamShirtsCode;
            teamShirtsCode = editedCode;
            SaveNamedShirtPreset(editedName);
            teamShirtsCode = oldCode;
            PlayerPrefs.Save();
        }
        GUILayout.EndHorizontal();
        GUILayout.EndVertical();

        string status = PlayerPrefs.GetString(statusKey, "");
        if (!string.IsNullOrEmpty(status))
        {
            GUILayout.Space(3f);
            GUILayout.Label(status, hintStyle);
        }

        GUILayout.Space(5f);
        GUILayout.Label("TWOJE ZESTAWY", nameStyle);

        savedShirtsScroll = GUILayout.BeginScrollView(savedShirtsScroll, false, true, GUILayout.Height(220f));
        bool foundPreset = false;
        for (int presetIndex = 0; presetIndex < 10; presetIndex++)
        {
            string savedName = PlayerPrefs.GetString(namePrefix + presetIndex, "");
            if (string.IsNullOrEmpty(savedName)) continue;
            foundPreset = true;
            string savedCode = PlayerPrefs.GetString(codePrefix + presetIndex, "");

            GUILayout.BeginVertical(pgStylePanel);
            GUILayout.BeginHorizontal();
            GUILayout.Label(savedName, nameStyle, GUILayout.ExpandWidth(true));
            GUILayout.Label("KOD  " + savedCode, hintStyle);
            GUILayout.EndHorizontal();
            GUILayout.Space(3f);
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("WYBIERZ", smallPrimaryBtn, GUILayout.Width(120f), GUILayout.Height(27f)))
            {
                teamShirtsCode = savedCode;
                PlayerPrefs.SetString(draftCodeKey, savedCode);
                PlayerPrefs.SetString("teamShirtsCode", savedCode);
                PlayerPrefs.SetString(statusKey, "Zastosowano zestaw: " + savedName + ".");
                shirtPreviewWindowOpen = false;
                savedShirtsWindowOpen = false;
                SaveOptions();
                PlayerPrefs.Save();
            }
            GUILayout.FlexibleSpace();
            if (GUILayout.Button("USUŃ", smallSecondaryBtn, GUILayout.Width(70f), GUILayout.Height(27f)))
            {
                PlayerPrefs.DeleteKey(namePrefix + presetIndex);
                PlayerPrefs.DeleteKey(codePrefix + presetIndex);
                PlayerPrefs.SetString(statusKey, "Usunięto zestaw: " + savedName + ".");
                PlayerPrefs.Save();
            }
            GUILayout.EndHorizontal();
            GUILayout.EndVertical();
            GUILayout.Space(3f);
        }

        if (!foundPreset)
        {
            GUILayout.BeginVertical(pgStylePanel);
            GUILayout.Label("Brak zapisanych zestawów.", nameStyle);
            GUILayout.Label("Wpisz nazwę i kod, a następnie zapisz.", hintStyle);
            GUILayout.EndVertical();
        }
        GUILayout.EndScrollView();

        GUILayout.Space(5f);
        if (GUILayout.Button("WRÓĆ DO OPCJI", smallSecondaryBtn, GUILayout.Width(180f), GUILayout.Height(30f)))
        {
            savedShirtsWindowOpen = false;
            GUI.FocusControl("");
        }

        GUILayout.EndArea();
    }

    private void SaveNamedShirtPreset(string name)
    {
        const string namePrefix = "shirtPresetName_";
        const string codePrefix = "shirtPresetCode_";

        string cleanName = (name ?? "").Trim();
        string cleanCode = (teamShirtsCode ?? "").Trim().ToUpper();
        if (cleanCode.Length > 4) cleanCode = cleanCode.Substring(0, 4);
        if (string.IsNullOrEmpty(cleanName))
        {
            PlayerPrefs.SetString("shirtPresetStatus", "Wpisz nazwę zestawu.");
            return;
        }
        if (string.IsNullOrEmpty(cleanCode))
        {
            PlayerPrefs.SetString("shirtPresetStatus", "Wpisz kod koszulki.");
            return;
        }

        int existingIndex = -1;
        int freeIndex = -1;
        for (int presetIndex = 0; presetIndex < 10; presetIndex++)
        {
            string savedName = PlayerPrefs.GetString(namePrefix + presetIndex, "");
            if (!string.IsNullOrEmpty(savedName) && string.Equals(savedName, cleanName, StringComparison.OrdinalIgnoreCase))
            {
                existingIndex = presetIndex;
                break;
            }
            if (string.IsNullOrEmpty(savedName) && freeIndex < 0) freeIndex = presetIndex;
        }
        if (existingIndex < 0) existingIndex = freeIndex;
        if (existingIndex < 0)
        {
            PlayerPrefs.SetString("shirtPresetStatus", "Brak wolnych miejsc na presety.");
            return;
        }

        PlayerPrefs.SetString(namePrefix + existingIndex, cleanName);
        PlayerPrefs.SetString(codePrefix + existingIndex, cleanCode);
        PlayerPrefs.SetString("shirtPresetDraftName", "");
        PlayerPrefs.SetString("shirtPresetStatus", "Zapisano zestaw: " + cleanName + ".");
        PlayerPrefs.Save();
    }

    private void ApplySavedShirtPreset(int presetIndex)
    {
        string c = PlayerPrefs.GetString("shirtPresetCode_" + presetIndex, "");
        if (string.IsNullOrEmpty(c)) return;
        c = c.Trim().ToUpper();
        teamShirtsCode = c;
        GameManager quickGM = GameManager.instance;
        if (quickGM != null) { quickGM.teamShirtsCode = c; quickGM.SaveOptions(); }
        PlayerPrefs.SetString("teamShirtsCode", c);
        PlayerPrefs.Save();
        ApplyTeamShirtsCode(c);
    }

    private Texture2D GetGeneratedBallPreview(int index)
    {
        if (index < 42 || index > 84) return null;
        if (generatedBallPreviewCache == null) generatedBallPreviewCache = new Dictionary<int, Texture2D>();
        Texture2D cached;
        if (generatedBallPreviewCache.TryGetValue(index, out cached))
        {
            if (cached != null) ballPreviewStatus = "Podgląd piłki " + index + " gotowy z cache.";
            return cached;
        }
        if (Event.current != null && Event.current.type != EventType.Repaint) return null;

        try
        {
            if (GameManager.instance == null || GameManager.instance.ballScreens == null
                || StaticVariables.ballScreens == null || StaticVariables.ballScreens.Length == 0)
            {
                ballPreviewStatus = "Brak tekstur podglądu piłek.";
                generatedBallPreviewCache[index] = null;
                return null;
            }
            int baseIndex = StaticVariables.ballScreens[0];
            if (baseIndex < 0 || baseIndex >= GameManager.instance.ballScreens.Length)
            {
                ballPreviewStatus = "Nieprawidłowy indeks podglądu Ball 01.";
                generatedBallPreviewCache[index] = null;
                return null;
            }

            Texture2D baseTexture = GameManager.instance.ballScreens[baseIndex] as Texture2D;
            if (baseTexture == null)
            {
                ballPreviewStatus = "Podgląd Ball 01 nie jest Texture2D.";
                generatedBallPreviewCache[index] = null;
                return null;
            }

            Color paintColor;
            switch (index)
            {
                case 42: paintColor = Color.magenta; break;
                case 43: paintColor = new Color(0.1f, 0.5f, 0.9f, 1f); break;
                case 44: paintColor = new Color(1f, 0.85f, 0f, 1f); break;
                case 45: paintColor = new Color(0.7f, 0.95f, 0.1f, 1f); break;
                case 46: paintColor = new Color(0.45f, 0.05f, 0.05f, 1f); break;
                case 47: paintColor = new Color(1.9f, 0.9f, 3.9f, 1f); break;
                case 48: paintColor = new Color(0.8f, 2.3f, 0.05f, 1f); break;
                case 49: paintColor = new Color(0.9f, 0.9f, 0.9f, 1f); break;
                case 50: paintColor = new Color(0.55f, 0.85f, 1f, 1f); break;
                case 51: paintColor = new Color(1f, 0.35f, 0.05f, 1f); break;
                case 52: paintColor = new Color(0.08f, 0.08f, 0.08f, 1f); break;
                case 53: paintColor = new Color(1f, 0.15f, 0.45f, 1f); break;
                case 54: paintColor = new Color(0.15f, 0.2f, 0.15f, 1f); break;
                case 55: paintColor = new Color(1f, 0.45f, 0.75f, 1f); break;
                case 56: paintColor = new Color(0.7f, 0.75f, 0.8f, 1f); break;
                case 57: paintColor = new Color(0.05f, 0.05f, 0.05f, 1f); break;
                case 58: paintColor = new Color(0.1f, 0.85f, 0.95f, 1f); break;
                case 59: paintColor = new Color(0.2f, 1.8f, 1.4f, 1f); break;
                case 60: paintColor = new Color(0.75f, 0.28f, 0.12f, 1f); break;
                case 61: paintColor = new Color(0.95f, 0.95f, 0.2f, 1f); break;
                case 62: paintColor = new Color(0.55f, 0.1f, 1.2f, 1f); break;
                case 63: paintColor = new Color(1f, 0.55f, 0.1f, 1f); break;
                case 64: paintColor = new Color(0.25f, 0.28f, 0.32f, 1f); break;
                case 65: paintColor = new Color(0.12f, 0.78f, 0.92f, 1f); break;
                case 66: paintColor = new Color(0.95f, 0.28f, 0.24f, 1f); break;
                case 67: paintColor = new Color(0.72f, 0.98f, 0.12f, 1f); break;
                case 68: paintColor = new Color(0.12f, 0.28f, 0.88f, 1f); break;
                case 69: paintColor = new Color(1f, 0.38f, 0.12f, 1f); break;
                case 70: paintColor = new Color(0.62f, 0.66f, 0.7f, 1f); break;
                case 71: paintColor = new Color(1f, 0.86f, 0.08f, 1f); break;
                case 72: paintColor = new Color(0.22f, 0.48f, 0.2f, 1f); break;
                case 73: paintColor = new Color(0.92f, 0.48f, 0.48f, 1f); break;
                case 74: paintColor = new Color(0.46f, 0.86f, 1f, 1f); break;
                case 75: paintColor = new Color(0.96f, 0.16f, 0.08f, 1f); break;
                case 76: paintColor = new Color(0.36f, 0.18f, 0.72f, 1f); break;
                case 77: paintColor = new Color(0.22f, 0.86f, 0.62f, 1f); break;
                case 78: paintColor = new Color(0.08f, 0.42f, 0.82f, 1f); break;
                case 79: paintColor = new Color(0.42f, 0.16f, 0.12f, 1f); break;
                case 80: paintColor = new Color(0.98f, 0.22f, 0.68f, 1f); break;
                case 81: paintColor = new Color(0.86f, 0.92f, 1f, 1f); break;
                case 82: paintColor = new Color(0.04f, 0.62f, 0.34f, 1f); break;
                case 83: paintColor = new Color(1f, 0.62f, 0.08f, 1f); break;
                case 84: paintColor = new Color(0.16f, 0.19f, 0.23f, 1f); break;
                default: ballPreviewStatus = "Brak koloru dla indeksu " + index + "."; generatedBallPreviewCache[index] = null; return null;
            }

            Color[] pixels = null;
            {
                Texture2D readable = null;
                RenderTexture prev = RenderTexture.active;
                RenderTexture rt = null;
                try
                {
                    rt = RenderTexture.GetTemporary(baseTexture.width, baseTexture.height, 0, RenderTextureFormat.ARGB32);
                    Graphics.Blit(baseTexture, rt);
                    RenderTexture.active = rt;
                    readable = new Texture2D(baseTexture.width, baseTexture.height, TextureFormat.RGBA32, false);
                    readable.ReadPixels(new Rect(0, 0, baseTexture.width, baseTexture.height), 0, 0);
                    readable.Apply();
                    pixels = readable.GetPixels();
                }
                finally
                {
                    RenderTexture.active = prev;
                    if (rt != null) RenderTexture.ReleaseTemporary(rt);
                    if (readable != null) UnityEngine.Object.Destroy(readable);
                }
            }
            if (pixels == null)
            {
                ballPreviewStatus = "Nie udało się odczytać pikseli podglądu.";
                generatedBallPreviewCache[index] = null;
                return null;
            }

            const float centerX = 0.5f;
            const float centerY = 0.44f;
            const float radius = 0.29f;
            for (int y = 0; y < baseTexture.height; y++)
            {
                for (int x = 0; x < baseTexture.width; x++)
                {
                    float dx = ((float)x / (float)baseTexture.width - centerX) / radius;
                    float dy = ((float)y / (float)baseTexture.height - centerY) / radius;
                    float distanceSqr = dx * dx + dy * dy;
                    if (distanceSqr > 1f) continue;

                    int pixelIndex = y * baseTexture.width + x;
                    Color pixel = pixels[pixelIndex];
                    float maxChannel = Mathf.Max(pixel.r, Mathf.Max(pixel.g, pixel.b));
                    float minChannel = Mathf.Min(pixel.r, Mathf.Min(pixel.g, pixel.b));
                    float saturation = maxChannel > 0.001f ? (maxChannel - minChannel) / maxChannel : 0f;
                    float luminance = pixel.r * 0.299f + pixel.g * 0.587f + pixel.b * 0.114f;
                    bool ballSurface = luminance >= 0.25f && saturation <= 0.24f;
                    if (!ballSurface) continue;

                    float radialFalloff = Mathf.Clamp01((1f - Mathf.Sqrt(distanceSqr)) * 12f);
                    float panelFactor = Mathf.Clamp01((0.35f - saturation) / 0.2f);
                    float mask = radialFalloff * panelFactor * 0.9f;
                    float shadeBrightness = Mathf.Clamp(luminance * 1.15f, 0.25f, 1f);
                    Color shadedPaint = new Color(paintColor.r * shadeBrightness, paintColor.g * shadeBrightness, paintColor.b * shadeBrightness, pixel.a);
                    pixels[pixelIndex] = Color.Lerp(pixel, shadedPaint, mask);
                }
            }

            Texture2D generatedTexture = new Texture2D(baseTexture.width, baseTexture.height, TextureFormat.RGBA32, false);
            generatedTexture.SetPixels(pixels);
            generatedTexture.Apply(false, false);
            generatedTexture.name = "GeneratedBallPreview_" + index;
            generatedBallPreviewCache[index] = generatedTexture;
            ballPreviewStatus = "Podgląd piłki " + index + " wygenerowany.";
            return generatedTexture;
        }
        catch (Exception ex)
        {
            ballPreviewStatus = "Podgląd " + index + ": " + ex.GetType().Name + " — " + ex.Message;
            generatedBallPreviewCache[index] = null;
            return null;
        }
    }
    #endregion

    #region 9.5 UI - Tryb Gry (Podmiana drużyn)

    private void AdminSwapTeams(GameManager game)
    {
        AdminChangeTeamForRoster(game, true);
    }
    
    private bool AdminRosterHasTeam(GameManager game, Team team)
    {
        if (game == null || game.players == null) return false;
        for (int i = 0; i < game.players.Length; i++)
        {
            CPlayer p = game.players[i];
            if (p != null && p.exist && p.team == team) return true;
        }
        return false;
    }
    
    private int AdminMoveLosingTeamToSpecs(GameManager game, Team losingTeam)
    {
        if (game == null || game.players == null || (losingTeam != Team.Red && losingTeam != Team.Blue)) return 0;
        return AdminChangeTeamForRoster(game, false, losingTeam);
    }
    
    private int AdminChangeTeamForRoster(GameManager game, bool swapTeams, Team onlyThisTeam = Team.None)
    {
        if (game == null || game.players == null) return 0;
        NetworkManager nm = NetworkManager.instance;
        NetworkView nv = nm != null ? nm.GetComponent<NetworkView>() : null;
        if (!Network.isServer && nv == null) return 0;

        int changed = 0;
        for (int i = 0; i < game.players.Length; i++)
        {
            CPlayer p = game.players[i];
            if (p == null || !p.exist) continue;

            Team newTeam = Team.None;
            if (swapTeams)
            {
                if (p.team == Team.Red) newTeam = Team.Blue;
                else if (p.team == Team.Blue) newTeam = Team.Red;
            }
            else
            {
                if (p.team == onlyThisTeam) newTeam = Team.Spec;
            }
            if (newTeam == Team.None) continue;
            int teamCode = newTeam == Team.Red ? 0 : (newTeam == Team.Blue ? 1 : 2);

            if (Network.isServer)
            {
                if (game.ChangeTeamAt(i, newTeam))
                {
                    changed++;
                    if (nv != null)
                    {
                        nv.RPC("O", RPCMode.Others, i, teamCode);
                        game.SendChangeViewID2(i);
                    }
                }
            }
            else if (Network.isClient)
            {
                nv.RPC("RequestChangeTeamAt", RPCMode.Server, i, teamCode);
                changed++;
            }
        }
        return changed;
    }

    #endregion

}
