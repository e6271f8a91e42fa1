/*
 * Keeps one persistent manager that relabels the file browser's buttons every frame, picks a
 * starting language index from the store language or country code, and rewrites English server
 * announcements in chat into the local language. Language indices here must line up with the order
 * TranslationSystem uses for its translations. Chat translation swaps the English text of the
 * first matching entry in chatCommands for its translation, so the order of that array decides
 * which phrase wins.
 */
using UnityEngine;
using GameSystem;

public class TranslationManager : MonoBehaviour
{	
    #region Components
    
    /// <summary>
    /// Set by the first Awake and shared with callers; any later copies destroy themselves.
    /// </summary>
    [System.NonSerialized]
    public static TranslationManager instance;
    
    #endregion
    
    #region Variables
	
	/// <summary>
	/// Starts at -1 and is kept out of serialization, so saved scene or prefab data never overrides
	/// it.
	/// </summary>
	[System.NonSerialized]
	public int languageIndexLoadedFromPrefab = -1;
	
	/// <summary>
	/// Announcement phrases that TranslateChatCommandOnClient checks in this order. Only the first
	/// one found in a message is translated, so a phrase that contains another phrase must come
	/// before it.
	/// </summary>
	TranslationPointer[] chatCommands = {TranslationPointer.LabelHasBeenEliminated, TranslationPointer.LabelWasMovedTo, TranslationPointer.LabelHasJoined, TranslationPointer.LabelWins, TranslationPointer.LabelTie, TranslationPointer.ChatMessageIsTheAdmin, TranslationPointer.ChatMessageIsNoLongerTheAdmin, TranslationPointer.LabelWinner, TranslationPointer.LabelManOfTheMatch, TranslationPointer.LabelWasBanned, TranslationPointer.LabelWasKicked, TranslationPointer.LabelHasDisconnected};
	
	#endregion
    
    #region Functions

    void Awake ()
    {
		// Unity's bool conversion treats a destroyed instance as missing, so a new manager can
		// take over once the old one is gone.
		if(!instance)//is another instance already alive?
			instance = this;
		else
		{
			// A duplicate destroys its GameObject and returns before DontDestroyOnLoad, so only
			// the first manager survives scene loads.
			Destroy(gameObject);
			return;
		}
		
	    // Keeps the surviving manager and its per-frame label updates alive across scene changes.
	    DontDestroyOnLoad(gameObject);
    }
	
	void Update()
	{
		// These are rewritten every frame, so the file browser follows any language change at
		// once; UniFileBrowser.use and TranslationSystem.inst must both exist. Slots 0 and 2 of
		// selectButtonText share string 124.
		UniFileBrowser.use.selectButtonText[0] = TranslationSystem.inst.GetString(124);
		UniFileBrowser.use.selectButtonText[1] = TranslationSystem.inst.GetString(122);
		UniFileBrowser.use.selectButtonText[2] = TranslationSystem.inst.GetString(124);
		UniFileBrowser.use.translationButtonOK = TranslationSystem.inst.GetString(110);
		UniFileBrowser.use.translationButtonCancel = TranslationSystem.inst.GetString(111);
		UniFileBrowser.use.translationButtonDelete = TranslationSystem.inst.GetString(127);
		UniFileBrowser.use.translationButtonReplace = TranslationSystem.inst.GetString(128);
		UniFileBrowser.use.translationLabelSaveAs = TranslationSystem.inst.GetString(123);
	}
	
	//useful for more easily defining the language index for all the other languages - note, this relies on the order of translations to make it easier, so if people change the order things will break
	//if this fails it doesn't matter, the LanguageIndex of the saved Settings file will take priority.  But for new players this will try to use their steam language first.
	public int GetLanguageIndexFromSteamGameLanguageOrCountryCode(string steamGameLanguage, string countryCode)
	{
		// Logs both raw inputs before they are lower-cased, which shows exactly what the store
		// reported.
		Debug.Log("Steam Game Language: " + steamGameLanguage + " | Country Code: " + countryCode);
		
		// The lookup tries steamGameLanguage across the whole chain first and falls back to
		// countryCode only when no language matches, so "German" with country "fr" still gives 3.
		// Unknown pairs give 0.
		int languageIndex;
		// Lower-casing lets "Polish" and "POLISH" match; a null argument throws here, before any
		// lookup.
		steamGameLanguage = steamGameLanguage.ToLower();//make sure we can read it properly if there's funky caps in there
		countryCode = countryCode.ToLower();
		
		//OK First we're going to check if their steam game language is one we support
		//This replicates the steam game language names
		if (steamGameLanguage == "polish")//polish
			languageIndex = 1;
		else if (steamGameLanguage == "turkish")//turkish
			languageIndex = 2;
		else if (steamGameLanguage == "german")//german
			languageIndex = 3;
		else if (steamGameLanguage == "brazilian" || steamGameLanguage == "portuguese")//brazilian portuguese
			languageIndex = 4;
		else if (steamGameLanguage == "schinese")//simplified chinese
			languageIndex = 5;
		else if (steamGameLanguage == "tchinese")//traditional chinese (hkscs = chinese hongkong| we're only using traditional at the moment, but this covers taiwan, macau, and hongkong)
			languageIndex = 6;
		else if (steamGameLanguage == "japanese")//japanese
			languageIndex = 7;
		else if (steamGameLanguage == "koreana")//korean
			languageIndex = 8;
		else if (steamGameLanguage == "latam" || steamGameLanguage == "spanish")//latam spanish
			languageIndex = 9;
		else if (steamGameLanguage == "italian")//italian
			languageIndex = 10;
		else if (steamGameLanguage == "french")//french
			languageIndex = 11;
		else if (steamGameLanguage == "russian")//russian
			languageIndex = 12;
		else if (steamGameLanguage == "thai")//thai
			languageIndex = 13;
		else if (steamGameLanguage == "indonesian")//indonesian
			languageIndex = 14;
		else if (steamGameLanguage == "ukrainian")//unkrainian
			languageIndex = 15;
		else if (steamGameLanguage == "czech")//czech
			languageIndex = 16;
		else if (steamGameLanguage == "hungarian")//hungarian
			languageIndex = 17; 
		else if (steamGameLanguage == "dutch")//dutch
			languageIndex = 18;
		else if (steamGameLanguage == "swedish")//swedish
			languageIndex = 19; 
		else if (steamGameLanguage == "danish")//danish
			languageIndex = 20;
		else if (steamGameLanguage == "finnish")//finnish
			languageIndex = 21;
		else if (steamGameLanguage == "romanian")//romanian
			languageIndex = 22;
		else if (steamGameLanguage == "norwegian")//norwegian
			languageIndex = 23;
		else if (steamGameLanguage == "vietnamese")//vietnamese
			languageIndex = 24;
		else if (steamGameLanguage == "greek")//greek
			languageIndex = 25;
		else if (steamGameLanguage == "bulgarian")//bulgarian
			languageIndex = 26; 
		
		//if that fails we're going to try a simple check for their country code, and see if that can set the language
		else if (countryCode == "pl")//poland
			languageIndex = 1;
		else if (countryCode == "tr")//turkey
			languageIndex = 2; 
		else if (countryCode == "de" || countryCode == "at" || countryCode == "ch" || countryCode == "li" || countryCode == "lu")//german language countries: deutchsland, austria, switzerland, liechtenstein, luxembourg
			languageIndex = 3;
		else if (countryCode == "br" || countryCode == "pt" || countryCode == "ao")//brazil and portuguese countries: brazil, portugual, angola
			languageIndex = 4;
		else if (countryCode == "cn")//china
			languageIndex = 5;
		else if (countryCode == "tw" || countryCode == "hk")//taiwan and hongkong 
			languageIndex = 6;
		else if (countryCode == "jp")//japan
			languageIndex = 7; 
		else if (countryCode == "kr" || countryCode == "kp")//korea and north korea
			languageIndex = 8;
		else if (countryCode == "es" || countryCode == "mx" || countryCode == "co" || countryCode == "ar" || countryCode == "pe" || countryCode == "ve" || countryCode == "cl" || countryCode == "ec" || countryCode == "gt" || countryCode == "cu" || countryCode == "do" || countryCode == "hn" || countryCode == "py" || countryCode == "sv" || countryCode == "ni" || countryCode == "cr" || countryCode == "uy" || countryCode == "pa")//spanish language countries: old language you say? spain, mexico, columbia, argentina, peru, venezuela, chile, ecuador, guatemala, cuba, dominican republic, honduras, paraguay, el salvador, nicaragua, cosica, uriguay, panama
			languageIndex = 9;
		else if (countryCode == "it" || countryCode == "sm" || countryCode == "va")//italian language countries: italia, san marino, vatican
			languageIndex = 10; 
		else if (countryCode == "fr")//france
			languageIndex = 11;
		else if (countryCode == "ru" || countryCode == "by")//russian and belarusian
			languageIndex = 12; 
		else if (countryCode == "th")//thailinad
			languageIndex = 13;
		else if (countryCode == "id")//indonesian
			languageIndex = 14;
		else if (countryCode == "ua")//ukrainian
			languageIndex = 15; 
		else if (countryCode == "cz")//czech republic
			languageIndex = 16;
		else if (countryCode == "hu")//hungarian
			languageIndex = 17;
		else if (countryCode == "nl")//dutch - netherlands
			languageIndex = 18; 
		else if (countryCode == "se")//swedish
			languageIndex = 19; 
		else if (countryCode == "dk")//danish
			languageIndex = 20; 
		else if (countryCode == "fi")//finnish
			languageIndex = 21; 
		else if (countryCode == "ro" || countryCode == "md")//romanian
			languageIndex = 22; 
		else if (countryCode == "no")//norwegian
			languageIndex = 23; 
		else if (countryCode == "vn")//vietnamese
			languageIndex = 24;
		else if (countryCode == "gr" || countryCode == "cy")//greek and cyprus
			languageIndex = 25;
		else if (countryCode == "bg")//bulgarian
			languageIndex = 26;
		
		//finally we'll default to english if we don't recognise them, they are reading this, so they know english
		else
			languageIndex = 0;
		
		// Every branch assigns languageIndex, so the result always lies between 0 and 26.
		return languageIndex;
	}
	
	//we take the incoming message that all peers will have to check for commands, then we translate it back into English for Client
	//we do this because then each client can get the proper translation for the given language
	public string TranslateChatCommandOnClient(string message)
	{
		// Index 0 is English, which the announcements already use, so the message comes back
		// unchanged.
		if (TranslationSystem.inst.languageIndex == 0)
			return message;
			
		// Walks chatCommands in declaration order and compares each phrase's English text from
		// GetStringEnglish against the message.
		for(int i = 0; i < chatCommands.Length; i++)
		{
			// String.Replace swaps every occurrence of the English phrase for the localized one.
			// If the phrase is absent, the text comes back equal, and the next check uses that to
			// detect a match.
			string translatedMessage = message.Replace(TranslationSystem.inst.GetStringEnglish((int)chatCommands[i]), TranslationSystem.inst.GetString((int)chatCommands[i]));
			
			if (translatedMessage != message)//we found the right replacement and replaced them (problem is that for two commands to be so similar, we need to just guarantee that this stops after the first match - these are pre-sorted to try to ensure this works
			{
				if (chatCommands[i] == TranslationPointer.LabelWasMovedTo)//this one just needs a little extra
				{
					// String 223 is replaced as well, after the main phrase, so the rest of this
					// announcement is localized too; this runs only once the moved-to phrase has
					// matched.
					translatedMessage = translatedMessage.Replace(TranslationSystem.inst.GetStringEnglish(223), TranslationSystem.inst.GetString(223));//put an a at the end, for punctuation and stuff like that
				}
					
				// Stops at the first match, so a message that holds two listed phrases gets only
				// the earlier one translated.
				return translatedMessage;
			}
		}
		
		// Messages that hold none of the phrases pass through untouched.
		return message;
	}

    #endregion
}
