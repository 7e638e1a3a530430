/*
 * Loads key/value UI strings for the player's language, picks a loading tip, and relabels
 * localized labels once the strings arrive. Awake chooses the language from the system setting or
 * a saved preference and starts the SendRequest coroutine. That coroutine reads each language file
 * from a cache or downloads it, then fills the shared loadedStrings table. GetFromKey reads that
 * table, falling back from the current language to the default and finally to the key itself, so
 * it can be called before loading finishes. changeLanguage stores a new choice and reruns the same
 * load through the instance set in Awake.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using System;
using System.Collections.Generic;

public class LocalizationManager : MonoBehaviour {

    /// <summary>
    /// Lowercased language identifier, used both as the JSON field name and as the cache and
    /// download suffix.
    /// </summary>
    public static string currentLanguage = "american-english";
    public static string defaultLanguage = "american-english";
    private static LocalizationManager instance;

    private static Dictionary<string, LocalizedText> loadedStrings;

    public static bool loaded = false;

	public UILabel tooltipLabel;

    void Awake() {
        instance = this;
        // The language enum name is lowercased, so "English" becomes "english", which is then
        // mapped to the default below.
        currentLanguage = Application.systemLanguage.ToString().ToLower();
        if (currentLanguage == "english") {
            currentLanguage = "american-english";
        }
        // A saved choice from changeLanguage overrides the system language.
        if (PlayerPrefs.HasKey("pref_locale")) {
            currentLanguage = PlayerPrefs.GetString("pref_locale");
        }

        StartCoroutine(SendRequest());

        // Shows the tip chosen during the previous load, because SendRequest only picks the next
        // one after the strings arrive.
        if (PlayerPrefs.HasKey("next_tip")) {
            tooltipLabel.text = PlayerPrefs.GetString("next_tip");
        }

    }

    /// <summary>
    /// Changes the various languages for strings, resets labels in the current scene.
    /// </summary>
    /// <param name="langCode">Lang code.</param>
    public static void changeLanguage(string langCode) {
        // Needs Awake to have run, since the coroutine is started on the static instance.
        currentLanguage = langCode;
        PlayerPrefs.SetString("pref_locale",langCode);
        instance.StartCoroutine(instance.SendRequest());
        // StartCoroutine runs synchronously up to the first yield. If both files are cached, the
        // table is already rebuilt when views are flushed; otherwise the flush happens before the
        // download ends.
        CoreView.instance.flushForLanguageShift();
    }

    /// <summary>
    /// Retrieves a series of key/value strings from the supported language set.
    /// </summary>
    /// <returns>The request.</returns>
    IEnumerator SendRequest() {

        // Filled only when another language is current, and supplies a second text for each key.
        JSONNode talbeniaJsonDefault = null;
        if (currentLanguage != defaultLanguage) {
            // Get the default language file first.
            talbeniaJsonDefault = APIManager.cacheFileCheck("localisation"+defaultLanguage);
            if (talbeniaJsonDefault == null) {
                WWW request = new WWW("http://api.game-backend.example/strings/1.2/" + defaultLanguage);
                yield return request;
                talbeniaJsonDefault = APIManager.loadFromCachefile(request, "localisation"+defaultLanguage);
            }
        }

        JSONNode talbeniaJson = APIManager.cacheFileCheck("localisation"+currentLanguage);
        if (talbeniaJson == null) {
            WWW request = new WWW("http://api.game-backend.example/strings/1.2/" + currentLanguage);
            yield return request;
            talbeniaJson = APIManager.loadFromCachefile(request, "localisation"+currentLanguage);
            // If the current language can't be loaded, the default file's data is used instead.
            if (talbeniaJson == null && talbeniaJsonDefault != null) {
                talbeniaJson = talbeniaJsonDefault;
            }
        }
        
        // Rebuilt on every load; until this line runs, GetFromKey uses the previous table or
        // returns keys.
        loadedStrings = new Dictionary<string, LocalizedText>();
        // With no data, count is zero and the table stays empty, so every lookup returns its key.
        int count = talbeniaJson != null ? int.Parse(talbeniaJson["count"]) : 0;
        if (talbeniaJson != null) {
            for (int i = 0; i < count; i ++) {
                // Get the key.
                string key = talbeniaJson["data"][i]["key"];
                
                // Add it to the dictionary with the right language.
                LocalizedText lt = new LocalizedText(currentLanguage, talbeniaJson["data"][i][currentLanguage]);

                // Entry i of the default file is paired with entry i of the current file. Both
                // files must therefore list keys in the same order, and the default must have at
                // least count entries.
                if (talbeniaJsonDefault != null) {
                    lt.AddLocalizedText(defaultLanguage, talbeniaJsonDefault["data"][i][defaultLanguage]);
                }

                // Keys are stored uppercased to match GetFromKey; a repeated key makes
                // Dictionary.Add throw.
                loadedStrings.Add(key.ToUpper(), lt);
                
            }
        }
        
        // Counts consecutive tips. GetFromKey returns the key unchanged when it is missing, so the
        // loop stops at the first absent number. With tips 1 to 3 present, ticker ends at 4.
        bool foundTips = true;
        int ticker = 1;
        while (foundTips) {
            if ( ("LOADING_TIP_"+ticker) != GetFromKey("LOADING_TIP_"+ticker)) {
                ticker++;
            } else {
                foundTips = false;
            }
        }

		if (tooltipLabel != null) {
            if (!PlayerPrefs.HasKey("next_tip"))
            {
                // Integer Random.Range excludes its upper bound, so a ticker of 4 picks tips 1 to
                // 3. With no tips, Range(1,1) gives 1 and the raw key is shown.
                tooltipLabel.text = GetFromKey("LOADING_TIP_" + UnityEngine.Random.Range(1, ticker));
            }
            
            // Stores a tip for the next launch, which Awake displays before loading.
            PlayerPrefs.SetString("next_tip", GetFromKey("LOADING_TIP_" + UnityEngine.Random.Range(1, ticker)));

			// loaded is set only when a tooltip label exists.
			PreloadScene.AddProgress(0.4f);
			loaded = true;
		}



        // Labels already on screen were filled before the strings arrived, so they are
        // re-localized here.
        if (NGUIManager.instance != null) {
            var labelsOnUI = NGUIManager.instance.GetComponentsInChildren<LocalizedUILabel>();
            foreach(var label in labelsOnUI) {
                label.LocalizeLabel(label.localizationKey);
            }
        }

        if (PreloadScene.instance != null) {
            var labelsOnUI = PreloadScene.instance.GetComponentsInChildren<LocalizedUILabel>();
            foreach(var label in labelsOnUI) {
                label.LocalizeLabel(label.localizationKey);
            }
        }
        
    }

    /// <summary>
    /// Uppercases the key, so lookups ignore case. Returns the current-language text, else the
    /// default-language text, else the uppercased key. Empty text and the "does not exist" marker
    /// both count as missing.
    /// </summary>
    public static string GetFromKey(string key) {
        key = key.ToUpper();

        if (loadedStrings == null) {
            return key;
        } else {
            if (!loadedStrings.ContainsKey(key)) {
                return key;
            } else {
                string msg = loadedStrings[key].GetLocalizedText(currentLanguage);
                
                if (msg== null || msg == string.Empty || msg=="!! String does not exist !!") {
                    msg = loadedStrings[key].GetLocalizedText(defaultLanguage);
                    
                    if (msg== null || msg == string.Empty || msg=="!! String does not exist !!") {
                        msg = key;
                    }
                }
                
                return msg;
            }
        }
    }



}

/// <summary>
/// Holds one key's text per language. It must be built through this constructor, because
/// default(LocalizedText) leaves the dictionary null. Copies share the dictionary, since it is a
/// reference type.
/// </summary>
public struct LocalizedText {
    public Dictionary<string, string> languageAndString;
    
    /// <summary>
    /// An empty language name creates an entry with no texts.
    /// </summary>
    public LocalizedText(string language = "", string message = "") {
        languageAndString = new Dictionary<string, string>();
        if (language != string.Empty) {
            AddLocalizedText(language, message);
        }
    }
    
    /// <summary>
    /// Adds or replaces the text for a language.
    /// </summary>
    public void AddLocalizedText(string language, string message) {
        if (!languageAndString.ContainsKey(language)) {
            languageAndString.Add(language, message);
        }
        else {
            languageAndString[language] = message;
        }
    }
    
    public string GetLocalizedText(string language) {
        if (languageAndString.ContainsKey(language)) {
            return languageAndString[language];
        }
        else {
            // Marker text that GetFromKey treats as missing.
            return "!! String does not exist !!";
        }
    }
}
