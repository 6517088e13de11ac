using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Translation arrays must be ordered like languages, and systemLanguages must be parallel to
/// languages.
/// </summary>
public class Localization : MonoBehaviour
{
    public static List<string> languages = new List<string> { "en", "fr", "es", "it", "pl", "pt" };
    public static List<SystemLanguage> systemLanguages = new List<SystemLanguage> { SystemLanguage.English, SystemLanguage.French, SystemLanguage.Spanish, SystemLanguage.Italian, SystemLanguage.Polish, SystemLanguage.Portuguese };
    private static string _language = string.Empty;

    public static string language
    {
        get
        {
            // The backing field starts empty, so the first read loads the saved or system language.
            if (_language == string.Empty)
            { //If the language has not already been set
                //We load the language, set the language, and don't send an update
                ChangeLanguage(PlayerPrefs.GetString("Language", GetLanguage(Application.systemLanguage)), false);
            }
            return _language;
        }
        private set
        {
            _language = value;
        }
    }

    /// <summary>
    /// Is used to translate a language from an array
    /// </summary>
    public static string Translate(string[] loc)
    {
        // Each array needs one entry per language, in the same order as languages.
        if (loc.Length != languages.Count) //If a wrong array has been passed
        {
            Debug.LogError("Translation array incomplete or has too many items");
            return "ARRAY ERROR";
        }
        else if (languages.IndexOf(language) == -1) //If a wrong laguage has been set
        {
            return "LANG ERR"; //(-1) isn't a valid index
        }
        return loc[languages.IndexOf(language)]; //Else
    }

    /// <summary>
    /// Is used to translate a language without using an array
    /// </summary>
    public static string Translate(string EN, string FR, string ES, string IT, string PL, string PT)
    {
        // This overload only matches a six-language list in this order; any other count returns
        // the array error.
        return Translate(new string[] { EN, FR, ES, IT, PL, PT });
    }

    public static string getPatchkit(string ID, string lang = "")
    {
        return getTranslation(Patchkit.Instance, ID, lang);
    }

    public static string getDiscordWidget(string ID, string lang = "")
    {
        return getTranslation(DiscordWidget.Instance, ID, lang);
    }

    public static string getTranslation(DB database, string ID, string lang = "")
    {
        lang = string.IsNullOrEmpty(lang) ? language : lang;
        lang = lang.ToLower();

        // Unknown codes fall back to the first language, which acts as the default.
        if (!languages.Contains(lang))
        {
            lang = languages[0];
        }

        string translation = "NOTFOUND : " + ID;

        try
        {
            translation = database.GetRow(ID).GetStringData(lang);
            
            // An empty cell falls back to the first language's text, so a missing translation
            // still shows something.
            if (translation == string.Empty && lang != languages[0])
            {
                translation = database.GetRow(ID).GetStringData(languages[0]);
            }
        }
        catch (Exception)
        {
            Debug.Log("NOTFOUND : " + ID);
        }

        return translation;
    }

    /// <summary>
    /// Is used to change the languages (and saves it)
    /// </summary>
    /// <param name="sendUpdate">If sendUpdate is false, the language will just be set</param>
    /// <param name="newLang">The new language</param>
    public static void ChangeLanguage(string newLang, bool sendUpdate = true)
    {
        // Comparison is lowercase; languages must hold lowercase codes or Contains below never
        // matches.
        if (_language == string.Empty || newLang.ToLower() != _language)
        { //If this is a brand new language, or it's different from the previous one
            if (languages.Contains(newLang.ToLower()))
            { //If it's a valid language
                language = newLang.ToLower(); //We change it... or set it
                // Only notified changes are saved to PlayerPrefs and broadcast.
                if (sendUpdate)
                { //If it has to be updated as a change notification
                    //(The startup notification is the one sent at startup to set the language)
                    PlayerPrefs.SetString("Language", language); //And we want to change the language, so we save it
                    UpdateAllTranslations();
                }
            }
            else //Default is English
            {
                // Falls back to "en" only while nothing is set yet; if "en" is not in languages
                // this recursion never ends.
                if (language == string.Empty)
                { //This is the error preventer, in case of a language is set when the default value is already loaded
                    ChangeLanguage("en", sendUpdate);
                    //Note that this may cause an infinite loop, in case that English language stops existing
                }

                Debug.LogWarning("Trying to stablish an invalid language");
            }
        }
    }

    public static void UpdateAllTranslations()
    {
        // Every scene Transform receives UpdateTranslations, so any component with that method
        // refreshes its text.
        foreach (var item in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            item.SendMessage("UpdateTranslations", SendMessageOptions.DontRequireReceiver);
        }
    }

    public static string GetLanguage(SystemLanguage l)
    {
        if (!systemLanguages.Contains(l))
        {
            // Unlisted system languages map to the first language.
            return languages[0];
        }
        return languages[systemLanguages.IndexOf(l)];
    }

    public void SetLanguage(string newLang)
    {
        ChangeLanguage(newLang);
    }
}
