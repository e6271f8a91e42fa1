/*
 * Holds the player's cosmetic choices (a shirt number and one shop item), draws the IMGUI picker
 * for them, and shows every match player's number and item as pooled world objects that follow the
 * player. Ownership comes from an HTTP check keyed by Steam ID. ServerAuthPlayer(-1) fills the
 * local items[].available flags, and ServerAuthPlayer(slot) fills a remote player's itemsAvailable
 * array on the server. Each reply is accepted only if its closing line matches a SHA-1 of the
 * listed lines wrapped in sw. LateUpdate uses those flags to decide what the server shows and
 * schedules retries after failed requests. Start must run before LateUpdate, because it builds the
 * pools.
 */
using UnityEngine;
using System.Collections;
using System;
using Steamworks;
using System.Collections.Generic;
using GameSystem;

[Serializable]
public  class ShopManager : MonoBehaviour
{
	public GUISkin guiSkin;
	/// <summary>
	/// Shop catalogue indexed by item id. The selector never reaches index 0, index 1 shows no
	/// icon, and icons are drawn only from index 2 up.
	/// </summary>
	public CItem[] items;
	public Texture heroRed;
	public Texture heroRed2;
	public Texture padlock;
	public Texture shopBG;
	public Texture buttonBorder;
	public Texture arrowLeft;
	public Texture arrowRight;
    public GameObject shirtNumberPrefab;
    public GameObject shirtNumbersParent;
    public GameObject itemTemplatePrefab;
    public GameObject itemTemplatesParent;
    public Texture[] languageTextures;
	[NonSerialized]
	public string sw = "YOUR_SHARED_SECRET";
	[NonSerialized]
	public string hasSystemPath;
	[NonSerialized]
	public static ShopManager instance;
	[NonSerialized]
	public int currentItem;
	[NonSerialized]
	public int currentShirtNumber;
	[NonSerialized]
	public GUIStyle style1 = GUIStyle.none;
	[NonSerialized]
	public GUIStyle style2 = GUIStyle.none;
	[NonSerialized]
	public GUIStyle style3 = GUIStyle.none;
	[NonSerialized]
	public GUIStyle style4 = GUIStyle.none;
    [NonSerialized]
    public GUIStyle style1tmp = GUIStyle.none;
    [NonSerialized]
    public GUIStyle style2tmp = GUIStyle.none;
    [NonSerialized]
    public CShirtNumber[] shirtNumbers;
    [NonSerialized]
    public CItemTemplate[] itemTemplates;
    [NonSerialized]
    public float[] lastAuthTimes;
    [NonSerialized]
    public float lastAuthTime;
    [NonSerialized]
    public int prevAvailableCount = -1;
    /// <summary>
    /// Keeps the Steam overlay callback registration made in Start, so OnGameOverlayActivated keeps
    /// firing.
    /// </summary>
    [NonSerialized]
    public Callback<GameOverlayActivated_t> gameOverlayActivated;

    /// <summary>
    /// Makes the first instance the persistent singleton, restores the saved choices and clears all
    /// retry timers. Any later instance is destroyed at once.
    /// </summary>
    public virtual void Awake()
	{
		if (!instance)
		{
			instance = this;
            DontDestroyOnLoad(gameObject);

            LoadValues();

            // One retry slot per possible player, matching the size of the players array that
            // LateUpdate indexes.
            lastAuthTimes = new float[StaticVariables.maxPlayersMax];
            for (int i = 0; i < lastAuthTimes.Length; i++)
            {
                lastAuthTimes[i] = 0.0f;
            }
            lastAuthTime = 0.0f;

            hasSystemPath = "http://www.game-services.example/HeadGoal/HAS/has_system.php";
		}
		else
		{
            Destroy(gameObject);
		}
	}

    public virtual void Start()
    {
        // Picks styles by name from the skin. A name that isn't found leaves that style as
        // GUIStyle.none.
        for (int i = 0; i < guiSkin.customStyles.Length; i++)
        {
            if (guiSkin.customStyles[i].name == "LabelShirtPreview")
                style1 = guiSkin.customStyles[i];
            if (guiSkin.customStyles[i].name == "LabelShirtPreviewBlack")
                style2 = guiSkin.customStyles[i];
            if (guiSkin.customStyles[i].name == "ButtonGreen")
                style3 = guiSkin.customStyles[i];
            if (guiSkin.customStyles[i].name == "LabelCenter")
                style4 = guiSkin.customStyles[i];
        }
        style1tmp = new GUIStyle(style1);
        style2tmp = new GUIStyle(style2);

        // Builds one inactive shirt-number object per player slot, so LateUpdate only toggles and
        // moves them and never instantiates.
        shirtNumbers = new CShirtNumber[StaticVariables.maxPlayersMax];
        for (int i = 0; i < shirtNumbers.Length; i++)
        {
            shirtNumbers[i] = new CShirtNumber();
            shirtNumbers[i].@object = Instantiate(shirtNumberPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            shirtNumbers[i].@object.transform.parent = shirtNumbersParent.transform;
            shirtNumbers[i].SetActive(false);
            shirtNumbers[i].@object.SetActiveRecursively(false);
            // Each child of the prefab must carry a TextMesh, because ChangeNumber writes through
            // this array.
            shirtNumbers[i].textMeshes = new TextMesh[shirtNumbers[i].@object.transform.childCount];
            for (int j = 0; j < shirtNumbers[i].@object.transform.childCount; j++)
            {
                shirtNumbers[i].textMeshes[j] = shirtNumbers[i].@object.transform.GetChild(j).GetComponent<TextMesh>();
            }
            shirtNumbers[i].ChangeNumber(0);
        }

        itemTemplates = new CItemTemplate[StaticVariables.maxPlayersMax];
        for (int i = 0; i < itemTemplates.Length; i++)
        {
            itemTemplates[i] = new CItemTemplate();
            itemTemplates[i].@object = Instantiate(itemTemplatePrefab, Vector3.zero, Quaternion.identity) as GameObject;
            // Rotation applied before parenting, so the item sprite lies flat above the player.
            itemTemplates[i].@object.transform.eulerAngles = new Vector3(90.0f, -90.0f, 0.0f);
            itemTemplates[i].@object.transform.parent = itemTemplatesParent.transform;
            itemTemplates[i].SetActive(false);
            itemTemplates[i].@object.SetActiveRecursively(false);
            itemTemplates[i].spriteRenderer = itemTemplates[i].@object.GetComponent<SpriteRenderer>();
            itemTemplates[i].ChangeItem(0);
        }

        // Without Steam no callback is registered, so closing the overlay never triggers a
        // re-auth.
        if (SteamManager.Initialized)
        {
            gameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
        }
        else
        {
            Debug.Log("steam not initialized");
        }
    }

    public virtual void LateUpdate()
    {
        if (GameManager.instance)
        {
            // Runs every frame during a match, after players have moved, so the markers sit on
            // their current positions.
            for (int i = 0; i < GameManager.instance.players.Length; i++)
            {
                if (GameManager.instance.players[i].exist)
                {
                    if (GameManager.instance.players[i].team == Team.Red || GameManager.instance.players[i].team == Team.Blue)
                    {
                        // When not acting as server, the shirt is drawn without an ownership
                        // check. On the server it is drawn only if that player's verified flags
                        // include the shirt-number item.
                        if (!Network.isServer ||
                            (GameManager.instance.players[i].itemsAvailable != null
                            && StaticVariables.shirtNumberID < GameManager.instance.players[i].itemsAvailable.Length
                            && GameManager.instance.players[i].itemsAvailable[StaticVariables.shirtNumberID]))
                            instance.DrawPlayerShirt(i);
                        else
                            shirtNumbers[i].SetActive(false);

                        // Uses the player's own selection, not this component's currentItem field.
                        // The range checks stop a bad index from reaching itemsAvailable.
                        int currentItem = GameManager.instance.players[i].currentItem;
                        if (!Network.isServer ||
                            (GameManager.instance.players[i].itemsAvailable != null
                            && currentItem >= 0
                            && currentItem < GameManager.instance.players[i].itemsAvailable.Length
                            && GameManager.instance.players[i].itemsAvailable[currentItem]))
                            instance.DrawPlayerItem(i);
                        else
                            itemTemplates[i].SetActive(false);

                        // Only the server retries, only outside replays, and only for slots that
                        // recorded a failure (nonzero time) at least retryAuthTime seconds ago.
                        if (Network.isServer && !ReplayManager.instance.isPlaying && lastAuthTimes[i] > 0.0f && Time.unscaledTime-lastAuthTimes[i] > StaticVariables.retryAuthTime)
                        {
                            StartCoroutine(ServerAuthPlayer(i));
                        }
                    }
                    else
                    {
                        shirtNumbers[i].SetActive(false);
                        itemTemplates[i].SetActive(false);
                    }
                }
            }

            // Cleared every match frame, so the local retry below only runs when there is no
            // GameManager.
            lastAuthTime = 0.0f;
        }
        else
        {
            // Outside a match every marker is hidden and per-player retries are dropped.
            for (int i = 0; i < shirtNumbers.Length; i++)
            {
                shirtNumbers[i].SetActive(false);
            }
            for (int i = 0; i < itemTemplates.Length; i++)
            {
                itemTemplates[i].SetActive(false);
            }

            for (int i = 0; i < lastAuthTimes.Length; i++)
            {
                lastAuthTimes[i] = 0.0f;
            }
            // Retries the local ownership check after a failure, once retryAuthTime seconds of
            // unscaled time have passed.
            if (!ReplayManager.instance.isPlaying && lastAuthTime > 0.0f && Time.unscaledTime-lastAuthTime > StaticVariables.retryAuthTime)
            {
                StartCoroutine(ServerAuthPlayer(-1));
            }
        }
    }

	/// <summary>
	/// Draws a 440×140 picker at (x, y). It has a shirt-number stepper, an item stepper and a store
	/// button. Each change is saved to PlayerPrefs and, during a live match (not a replay), sent to
	/// GameManager.
	/// </summary>
	public virtual void ItemChangeBox(float x, float y)
	{
        float itemX;

		GUILayout.BeginArea(new Rect(x, y, 440, 140));
		{
            // shirt

            if (GUI.Button(new Rect(0, 24, 24, 24), arrowLeft))
            {
                // Wraps within 0..99. Left from 0 gives 99, and right from 99 gives 0.
                instance.currentShirtNumber -= 1;
                if (instance.currentShirtNumber < 0)
                    instance.currentShirtNumber = 99;

                SaveValues();

                // Not sent during replays, and not sent when no match exists.
                if (!ReplayManager.instance.isPlaying && GameManager.instance)
                    GameManager.instance.RequestSetCurrentItemForPlayer(currentItem, currentShirtNumber);
            }
            if (GUI.Button(new Rect(108, 24, 24, 24), arrowRight))
            {
                instance.currentShirtNumber += 1;
                if (instance.currentShirtNumber > 99)
                    instance.currentShirtNumber = 0;

                SaveValues();

                if (!ReplayManager.instance.isPlaying && GameManager.instance)
                    GameManager.instance.RequestSetCurrentItemForPlayer(currentItem, currentShirtNumber);
            }

            GUI.Box(new Rect(30, 0, 72, 72), string.Empty);
			GUI.DrawTexture (new Rect (36, 6, 60, 60), heroRed);
            if (instance.currentShirtNumber > 0)
            {
                // Four black copies offset by one pixel around (34,4) with the main copy on top
                // give the number an outline. Zero draws no number.
                GUI.Label(new Rect(35, 5, 60, 60), instance.currentShirtNumber.ToString(), style2);
                GUI.Label(new Rect(35, 3, 60, 60), instance.currentShirtNumber.ToString(), style2);
                GUI.Label(new Rect(33, 5, 60, 60), instance.currentShirtNumber.ToString(), style2);
                GUI.Label(new Rect(33, 3, 60, 60), instance.currentShirtNumber.ToString(), style2);
                GUI.Label(new Rect(34, 4, 60, 60), instance.currentShirtNumber.ToString(), style1);
            }

            // If the shirt-number item isn't owned, draws a padlock and a translated button that
            // opens that item's store page.
            if (!instance.items[StaticVariables.shirtNumberID].available)
            {
                GUI.DrawTexture(new Rect(36, 30, 60, 60), padlock);
                GUI.DrawTexture(new Rect(-20, 53, 172, 74), buttonBorder);
                if (GUI.Button(new Rect(5, 78, 122, 24), BaseMonoSingleton<TranslationSystem>.inst.GetString(506), style3))
                {
                    OpenSteamHGStoreForItem(StaticVariables.shirtNumberID);
                }
            }

            itemX = 160;

            // item

            if (GUI.Button(new Rect(0 + itemX, 24, 24, 24), arrowLeft))
            {
                // Wraps within 1..items.Length-1, so index 0 is never chosen. Left from 1 goes to
                // the last item, and right from the last goes to 1.
                instance.currentItem -= 1;
                if (instance.currentItem < 1)
                    instance.currentItem = items.Length - 1;

                SaveValues();

                if (!ReplayManager.instance.isPlaying && GameManager.instance)
                    GameManager.instance.RequestSetCurrentItemForPlayer(currentItem, currentShirtNumber);
            }
            if (GUI.Button(new Rect(108 + itemX, 24, 24, 24), arrowRight))
            {
                instance.currentItem += 1;
                if (instance.currentItem > items.Length - 1)
                    instance.currentItem = 1;

                SaveValues();

                if (!ReplayManager.instance.isPlaying && GameManager.instance)
                    GameManager.instance.RequestSetCurrentItemForPlayer(currentItem, currentShirtNumber);
            }

            GUI.Box(new Rect(30 + itemX, 0, 72, 72), string.Empty);
            GUI.DrawTexture(new Rect(36 + itemX, 6, 60, 60), heroRed2);

            // Index 1 shows only the base texture. An icon and the padlock check apply from index
            // 2.
            if (instance.currentItem >= 2 && instance.currentItem <= items.Length - 1)
            {
                GUI.DrawTexture(new Rect(36 + itemX, 6, 60, 60), instance.items[instance.currentItem].icon.texture);

                if (!instance.items[currentItem].available)
                {
                    GUI.DrawTexture(new Rect(36 + itemX, 30, 60, 60), padlock);
                    GUI.DrawTexture(new Rect(-20 + itemX, 53, 172, 74), buttonBorder);
                    if (GUI.Button(new Rect(5 + itemX, 78, 122, 24), BaseMonoSingleton<TranslationSystem>.inst.GetString(506), style3))
                    {
                        OpenSteamHGStoreForItem(currentItem);
                    }
                }
            }
            // Shows the position excluding index 0. With 12 items, currentItem 1 reads "0/10" and
            // currentItem 11 reads "10/10".
            GUI.Label(new Rect(36 + itemX, -3, 60, 20), string.Empty + (instance.currentItem - 1) + "/" + (items.Length - 2), style4);

            itemX = 275;

            // Third button opens the whole item store.
            GUI.DrawTexture(new Rect(15 + itemX, 53, 102, 74), buttonBorder);
            if (GUI.Button(new Rect(40 + itemX, 78, 52, 24), "...", style3))
            {
                OpenSteamHGStore();
            }
		}
		GUILayout.EndArea();
	}

    /// <summary>
    /// Shows the slot's number only for 1..99, placed 0.5 units above the player. Zero or any other
    /// value hides it.
    /// </summary>
    public virtual void DrawPlayerShirt(int playerIndex)
    {
        if (GameManager.instance.players[playerIndex].currentShirtNumber >= 1 && GameManager.instance.players[playerIndex].currentShirtNumber <= 99)
        {
            shirtNumbers[playerIndex].SetActive(true);
            shirtNumbers[playerIndex].ChangeNumber(GameManager.instance.players[playerIndex].currentShirtNumber);
            shirtNumbers[playerIndex].@object.transform.position = GameManager.instance.players[playerIndex].@object.transform.position + new Vector3(0.0f, 0.5f, 0.0f);
        }
        else
            shirtNumbers[playerIndex].SetActive(false);
    }

    /// <summary>
    /// Shows the item sprite only for indices 2..items.Length-1, placed 0.45 units above the
    /// player. Otherwise it is hidden.
    /// </summary>
    public virtual void DrawPlayerItem(int playerIndex)
    {
        if (GameManager.instance.players[playerIndex].currentItem >= 2 && GameManager.instance.players[playerIndex].currentItem <= items.Length - 1)
        {
            itemTemplates[playerIndex].SetActive(true);
            itemTemplates[playerIndex].ChangeItem(GameManager.instance.players[playerIndex].currentItem);
            itemTemplates[playerIndex].@object.transform.position = GameManager.instance.players[playerIndex].@object.transform.position + new Vector3(0.0f, 0.45f, 0.0f);
        }
        else
            itemTemplates[playerIndex].SetActive(false);
    }

    public virtual void LoadValues()
    {
        // Saved values win. The second arguments are the defaults used when the keys are absent.
        currentShirtNumber = PlayerPrefs.GetInt("currentShirtNumber", 10);
        currentItem = PlayerPrefs.GetInt("currentItem", 9);
    }

    public virtual void SaveValues()
    {
        PlayerPrefs.SetInt("currentShirtNumber", currentShirtNumber);
        PlayerPrefs.SetInt("currentItem", currentItem);
        // Writes the preferences to disk now, rather than waiting for a normal quit.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// When the overlay closes (m_bActive 0), the local ownership is re-checked, so items bought
    /// there take effect.
    /// </summary>
    public virtual void OnGameOverlayActivated(GameOverlayActivated_t callback)
    {
        if (callback.m_bActive == 0)
        {
            StartCoroutine(ServerAuthPlayer(-1));
        }
    }

    public virtual void OpenSteamHGStore()
    {
        if (SteamManager.Initialized)
            SteamFriends.ActivateGameOverlayToWebPage("https://store.steampowered.com/itemstore/YOUR_STEAM_APP_ID/browse/?filter=all");
    }

    /// <summary>
    /// Opens the overlay to the store page for the given item id. Nothing happens without Steam.
    /// </summary>
    public virtual void OpenSteamHGStoreForItem(int item)
    {
        Debug.Log("OpenSteamHGStoreForItem: " + item);
        if (SteamManager.Initialized)
            SteamFriends.ActivateGameOverlayToWebPage("https://store.steampowered.com/itemstore/YOUR_STEAM_APP_ID/detail/" + item + "/");
    }

    /// <summary>
    /// Draws one flag per language in a grid and writes the pick straight into TranslationSystem.
    /// It returns true only in the frame the index changes.
    /// </summary>
    public virtual bool RoomListTranslationList(int amountInRow, int width, int height)
	{
		int cachedLanguageIndex = BaseMonoSingleton<TranslationSystem>.inst.languageIndex;
		// Expects languageTextures to hold at least 27 textures, indices 0..26.
		BaseMonoSingleton<TranslationSystem>.inst.languageIndex = GUILayout.SelectionGrid(BaseMonoSingleton<TranslationSystem>.inst.languageIndex, new GUIContent[]{ new GUIContent(instance.languageTextures[0]), new GUIContent(instance.languageTextures[1]), new GUIContent(instance.languageTextures[2]), new GUIContent(instance.languageTextures[3]), new GUIContent(instance.languageTextures[4]), new GUIContent(instance.languageTextures[5]), new GUIContent(instance.languageTextures[6]), new GUIContent(instance.languageTextures[7]), new GUIContent(instance.languageTextures[8]), new GUIContent(instance.languageTextures[9]), new GUIContent(instance.languageTextures[10]), new GUIContent(instance.languageTextures[11]), new GUIContent(instance.languageTextures[12]), new GUIContent(instance.languageTextures[13]), new GUIContent(instance.languageTextures[14]), new GUIContent(instance.languageTextures[15]), new GUIContent(instance.languageTextures[16]), new GUIContent(instance.languageTextures[17]), new GUIContent(instance.languageTextures[18]), new GUIContent(instance.languageTextures[19]), new GUIContent(instance.languageTextures[20]), new GUIContent(instance.languageTextures[21]), new GUIContent(instance.languageTextures[22]), new GUIContent(instance.languageTextures[23]), new GUIContent(instance.languageTextures[24]), new GUIContent(instance.languageTextures[25]), new GUIContent(instance.languageTextures[26]) }, amountInRow, GUILayout.Width(width), GUILayout.Height(height));
		return (cachedLanguageIndex != BaseMonoSingleton<TranslationSystem>.inst.languageIndex);
	}

    public virtual void Main()
	{
	
	}

    public void UnlockAllItems()
    {
    }

    /// <summary>
    /// Coroutine that checks item ownership for one Steam ID. Index -1 means the local player and
    /// writes items[].available. Index ≥ 0 means a player slot and writes that player's
    /// itemsAvailable. Each branch ends by either setting flags from a verified reply or leaving
    /// them all false.
    /// </summary>
    public virtual IEnumerator ServerAuthPlayer(int index)
    {
        Debug.Log("ServerAuthPlayer() aaaa: "+index+" | "+((index < 0)?StaticVariables.steamID:GameManager.instance.players[index].steamID));

        // Clears the pending retry first, so LateUpdate won't start a second request while this
        // one runs.
        if (index >= 0)
            lastAuthTimes[index] = 0.0f;
        else
            lastAuthTime = 0.0f;

        // The local check always runs. A slot check runs only on the server, outside replays, for
        // a player with a Steam ID. Otherwise the else branch clears that target's flags.
        if (index < 0 ||
            (Network.isServer && GameManager.instance.players[index].steamID != string.Empty && !ReplayManager.instance.isPlaying))
        {
            Debug.Log("ServerAuthPlayer");

            // The random rnd parameter makes every request URL different.
            string URL = hasSystemPath + "?o=1&rnd=" + UnityEngine.Random.Range(1, 100000) + "_" + UnityEngine.Random.Range(1, 100000);
            WWWForm form = new WWWForm();
            form.AddField("steam_id", ((index < 0) ? StaticVariables.steamID : GameManager.instance.players[index].steamID));
            form.AddBinaryData("binary", new byte[1]);
            WWW w = new WWW(URL, form);
            yield return w;

            // A failure stamps the current time, so LateUpdate retries after retryAuthTime.
            if (w.error != null)
            {
                Debug.Log("Account Authentication ERROR");

                if (index >= 0)
                    lastAuthTimes[index] = Time.unscaledTime;
                else
                    lastAuthTime = Time.unscaledTime;
            }
            else
            {
                Debug.Log("Result auth finish: " + w.text);

                string[] elems = w.text.Split("\n".ToCharArray());

                // All flags are cleared before parsing, so only ids in this reply count.
                for (int i = 0; i < items.Length; i++)
                    if (index >= 0)
                        GameManager.instance.players[index].itemsAvailable[i] = false;
                    else
                        items[i].available = false;

                if (elems.Length > 0)
                {
                    Debug.Log("AAAAA");

                    int available = -1;
                    int.TryParse(elems[0], out available);

                    string iconsString = elems[0];

                    if (available >= 0)
                    {
                        int i = 1;
                        // Reads up to N id lines, stopping early when the reply runs out. Each
                        // line read is appended to iconsString. For "2\n3\n5\nH", iconsString ends
                        // as "2\n3\n5" and i ends at 3.
                        for (int n = 0; n < available; n++)
                        {
                            if (elems.Length >= i + 1)
                            {
                                iconsString += "\n" + elems[i];

                                int index2 = 0;
                                // Ids that don't parse or fall outside items are skipped but still
                                // counted in the hash.
                                if (int.TryParse(elems[i], out index2) && index2 >= 0 && index2 < items.Length)
                                    if (index >= 0)
                                        GameManager.instance.players[index].itemsAvailable[index2] = true;
                                    else
                                        items[index2].available = true;

                                i++;
                            }
                        }

                        Debug.Log("BBBBB");

                        // If the hash line is missing or differs, every flag set above is cleared
                        // again.
                        String hashPass = StaticVariables.Sha1Sum(sw + iconsString + sw);
                        if (i >= elems.Length || elems[i] != hashPass)
                        {
                            for (int j = 0; j < items.Length; j++)
                                if (index >= 0)
                                    GameManager.instance.players[index].itemsAvailable[j] = false;
                                else
                                    items[j].available = false;

                            Debug.Log("CCCCC");
                        }
                        else
                        {
                            Debug.Log("DDDDD");

                            // A verified remote player gets their current item and shirt number
                            // re-applied with the new flags.
                            if (GameManager.instance && index >= 0)
                                GameManager.instance.SetCurrentItemForPlayer(index, GameManager.instance.players[index].currentItem, GameManager.instance.players[index].currentShirtNumber);

                            if (index < 0)
                            {
                                // Counts owned items from index 1. When the count changes during a
                                // live match, a client asks the server via the RequestAuth RPC and
                                // a server re-checks slot 0.
                                int newAvailableCount = 0;
                                for (int k = 1; k < items.Length; k++)
                                    if (items[k].available)
                                        newAvailableCount++;
                                if (GameManager.instance && newAvailableCount != prevAvailableCount && !ReplayManager.instance.isPlaying)
                                {
                                    if (Network.isClient)
                                        NetworkManager.instance.GetComponent<NetworkView>().RPC("RequestAuth", RPCMode.Server);
                                    else
                                        StartCoroutine(ServerAuthPlayer(0));
                                }
                                // Updated even when no request was sent, so the same count won't
                                // trigger again.
                                prevAvailableCount = newAvailableCount;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // Skipped checks leave the target with no items.
            for (int i = 0; i < items.Length; i++)
                if (index >= 0)
                    GameManager.instance.players[index].itemsAvailable[i] = false;
                else
                    items[i].available = false;
        }
    }
}
