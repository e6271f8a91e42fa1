/*
 * Loads saved preferences and the screen resolution, then fills the shared StaticVariables with
 * the Steam ID and, if needed, the country code, and starts the shop's player authentication. This
 * Steam step runs only when Steam is initialized. After a 0.1 second wait it runs again if the
 * Steam ID is still empty, then the server list is refreshed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Steamworks;
using UnityEngine.SceneManagement;
using UnityEngine.Networking.NetworkSystem;


public partial class MenuServerList : MonoBehaviour
{
    public virtual IEnumerator Start()
    {
        LoadPlayerPrefs();
        LoadAndSetResolution();
        string country_code = PlayerPrefs.GetString("countryCode", string.Empty);

        if (SteamManager.Initialized)
        {
            // A saved country code wins. The IP-based country is looked up only when preferences
            // hold none, and it is stored upper-cased.
            if (string.IsNullOrEmpty(country_code))
            {
                if (Steamworks.SteamUtils.GetIPCountry() is string code && !string.IsNullOrEmpty(code))
                {
                    StaticVariables.countryCode = code.ToUpper();
                }
            }
                
            StaticVariables.steamID = Steamworks.SteamUser.GetSteamID().ToString();
            if(ShopManager.instance != null)
                StartCoroutine(ShopManager.instance.ServerAuthPlayer(-1));
        }

        yield return new WaitForSeconds(0.1f);

        // This retry runs only if no Steam ID was set before the wait, so this method requests
        // authentication at most twice.
        if (string.IsNullOrEmpty(StaticVariables.steamID) && SteamManager.Initialized)
        {
            if (string.IsNullOrEmpty(country_code))
            {
                if (Steamworks.SteamUtils.GetIPCountry() is string code && !string.IsNullOrEmpty(code))
                {
                    StaticVariables.countryCode = code.ToUpper();
                }
            }

            StaticVariables.steamID = Steamworks.SteamUser.GetSteamID().ToString();
            if (ShopManager.instance != null)
                StartCoroutine(ShopManager.instance.ServerAuthPlayer(-1));
        }

        ListRefresh();
    }
}
