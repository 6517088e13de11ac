/*
 * Singleton MonoBehaviour that rebuilds a Discord Rich Presence status every frame from registered
 * UpdaterManager objects and sends it through PresenceManager.UpdatePresence. Its display flags
 * are kept in PlayerPrefs, and CheckPrefsLogic corrects them before every save. Update calls
 * RefreshValues, which resets the fields, takes play state from the playing managers, lets the
 * first manager with a nonzero canClose override that with download or install data, and then
 * calls SetValues. SetValues maps the type and version to an image key and a label.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DiscordPresence;

public class DiscordRichPresence : MonoBehaviour
{

    // Variables
    public static DiscordRichPresence instance;
    /// <summary>
    /// Backing field; the public setter also toggles the GameObject's active state and saves the
    /// preferences.
    /// </summary>
    private bool _showRichPresence = true;

    [Header("Customization variables")]
    public bool displayDownloads = true;
    public bool displayDownloadInfo = true;
    public bool displayPlayingInfo = true;
    public bool displayRentavexUpdates = true;
    public bool displayRentavexUpdatesInfo = true;
    
    // Data to send
    public enum Type
    {
        Rentavex = 0,
        IFSCL = 1
    }
    public Type type = Type.Rentavex;
    public bool downloading = false;
    public bool playing = false;
    public Version version;
    public string description;
    public string smallPicInfo;
    /// <summary>
    /// A value of -1 means unset; RefreshValues uses 0 for no start time.
    /// </summary>
    public long timeStart = -1;
    public long timeEnd = -1;

    // Managers registered
    public List<UpdaterManager> updaterManagers = new List<UpdaterManager>();

    // Accessors
    public PresenceManager manager { get { return PresenceManager.instance; } }
    public RentavexVersionManager rentavexManager { get { return RentavexVersionManager.instance; } }
    public bool showRichPresence
    {
        get { return _showRichPresence; }
        // Deactivating fires OnDisable, which saves with the old flag; the explicit save
        // afterwards overwrites it with the new value. An inactive object gets no Update, so the
        // presence stops refreshing.
        set { this.gameObject.SetActive(value); _showRichPresence = value; SavePreferences(); }
    }

    void Awake()
    {
        // The first instance becomes the singleton. Any later copy destroys its whole GameObject.
        if (DiscordRichPresence.instance == null)
        {
            DiscordRichPresence.instance = this;
        }
        else
        {
            if (DiscordRichPresence.instance != this)
            {
                Destroy(this.gameObject);
            }
        }
        DontDestroyOnLoad(this.gameObject);
        LoadPreferences();
    }

    void OnDisable()
    {
        // Also runs when the showRichPresence setter deactivates the object.
        SavePreferences();
    }

    // Player preferences
    public void LoadPreferences()
    {
        // The default of 1 turns every option on when nothing is stored yet.
        displayDownloads = PlayerPrefs.GetInt("DRPC_dispDown", 1) == 1;
        displayDownloadInfo = PlayerPrefs.GetInt("DRPC_dispDownInfo", 1) == 1;
        displayPlayingInfo = PlayerPrefs.GetInt("DRPC_dispPlayInfo", 1) == 1;
        displayRentavexUpdates = PlayerPrefs.GetInt("DRPC_dispKolUp", 1) == 1;
        displayRentavexUpdatesInfo = PlayerPrefs.GetInt("DRPC_dispKolUpInfo", 1) == 1;
        // Loaded last: its setter saves every preference, so the others must be loaded first.
        showRichPresence = PlayerPrefs.GetInt("DRPC_show", 1) == 1;

        // If a loaded combination broke a rule, CheckPrefsLogic has already corrected the fields,
        // and this save stores the corrected values.
        if(!CheckPrefsLogic())
            SavePreferences();
    }

    public void SavePreferences()
    {
        // Rules are applied before writing, so the stored flags always satisfy them; the return
        // value is not needed here.
        CheckPrefsLogic();

        PlayerPrefs.SetInt("DRPC_show", this.showRichPresence ? 1 : 0);
        PlayerPrefs.SetInt("DRPC_dispDown", this.displayDownloads ? 1 : 0);
        PlayerPrefs.SetInt("DRPC_dispDownInfo", this.displayDownloadInfo ? 1 : 0);
        PlayerPrefs.SetInt("DRPC_dispPlayInfo", this.displayPlayingInfo ? 1 : 0);
        PlayerPrefs.SetInt("DRPC_dispKolUp", this.displayRentavexUpdates ? 1 : 0);
        PlayerPrefs.SetInt("DRPC_dispKolUpInfo", this.displayRentavexUpdatesInfo ? 1 : 0);
    }

    // Logic to force user to use only allowed options
    public bool CheckPrefsLogic()
    {
        // Returns false if any flag had to be cleared.
        bool isSafe = true;


        // The checks run in order, so a change can cascade. Example: with show off and downloads
        // on, downloads is cleared here, and the next check then clears the download info.
        if (!showRichPresence && (displayDownloads || displayPlayingInfo || displayRentavexUpdates))
        {
            displayDownloads = false;
            displayPlayingInfo = false;
            displayRentavexUpdates = false;
            isSafe = false;
        }
        if (!displayDownloads && displayDownloadInfo)
        {
            displayDownloadInfo = false;
            isSafe = false;
        }
        if (!displayRentavexUpdates && displayRentavexUpdatesInfo)
        {
            displayRentavexUpdatesInfo = false;
            isSafe = false;
        }
        // While WindowManager.closeAfterPlay is set, playing info cannot stay enabled.
        if (WindowManager.closeAfterPlay && displayPlayingInfo)
        {
            displayPlayingInfo = false;
            isSafe = false;
        }

        return isSafe;
    }

    // Set default data
    public void OnStartup()
    {
        // Resets only while presence is shown, and then also unregisters every manager.
        if (showRichPresence)
        {
            type = Type.Rentavex;
            downloading = false;
            description = "The Rentavex Launcher";
            smallPicInfo = string.Empty;
            timeStart = timeEnd = -1;
            updaterManagers.Clear();
        }
    }

    // Refresh presence data from the registered updater managers
    public void RefreshValues()
    {
        // Defaults are restored on every frame, so only timeStart and version carry over from the
        // previous frame.
        description = "The Rentavex Launcher";
        smallPicInfo = string.Empty;
        timeEnd = 0;
        playing = false;
        downloading = false;
        type = Type.Rentavex;

        // Each playing manager overwrites type, version and description, so the last playing one
        // in the list wins.
        foreach (UpdaterManager updaterManager in updaterManagers)
        {
            // If the game is playing
            if (updaterManager.isPlaying)
            {
                playing = true;
                // Enum.Parse throws unless gameName's text is exactly "Rentavex" or "IFSCL".
                type = (Type)Enum.Parse(typeof(Type), updaterManager.gameName.ToString());
                version = updaterManager.currentVersion;
                description = "Playing " + type.ToString() + " " + version.niceNumber(true);

                // Update time to now
                if (timeStart == 0 && displayPlayingInfo)
                {
                    timeStart = DiscordTime.TimeNow();
                }
            }
        }
        
        // If the game stopped playing
        if(!playing || !displayPlayingInfo)
            timeStart = 0;

        if (displayDownloads)
        {
            // The first manager with a nonzero canClose takes over type, version and description,
            // replacing any playing text, and the loop stops there.
            foreach (UpdaterManager updaterManager in updaterManagers)
            {
                if (updaterManager.canClose != 0)
                {
                    downloading = true;
                    type = (Type)Enum.Parse(typeof(Type), updaterManager.gameName.ToString());
                    version = updaterManager.onlineVersion;

                    if (displayDownloadInfo)
                    {
                        // A canClose of 2 counts as installing and shows no percentage. Example:
                        // canClose 1 with downloadPercentage 42 gives "42%" and "Downloading".
                        smallPicInfo = updaterManager.canClose != 2 ? updaterManager.downloadPercentage + "%" : string.Empty;
                        // A zero TimeSpan means no estimate. Otherwise the end is now plus the
                        // remaining whole seconds: 90.7 seconds gives now + 90.
                        if (updaterManager.timeRemaining != new TimeSpan())
                            timeEnd = DiscordTime.AddTime(-1, (int)(updaterManager.timeRemaining.TotalSeconds));
                    }

                    string verb = updaterManager.canClose != 2 ? "Downloading" : "Installing";
                    description = verb + " " + type.ToString() + " " + version.niceNumber(true);
                    break;
                }

            }
        }

        // Set final presence
        SetValues();
    }

    // Update Rich Presence with new values
    public void SetValues()
    {
        string details = description;
        string key = TypeToKey(type, version);
        string keyName = TypeToName(type, version);
        // Downloading takes priority over playing, as in TypeToName.
        string status = downloading ? "downloading" : (playing ? "playing" : string.Empty);

        PresenceManager.UpdatePresence(details, null, timeStart, timeEnd, key, keyName, status, smallPicInfo, null);
    }

    private void Update()
    {
        // Rebuilds and sends the presence on every frame while the object is active.
        RefreshValues();
    }

    //ManagerRepo
    public void RegisterManager(UpdaterManager um)
    {
        // A repeated registration is ignored; a new one refreshes the presence at once.
        if (!updaterManagers.Contains(um))
        {
            updaterManagers.Add(um);
            RefreshValues();
        }
    }

    //Translate type and get icon key for Discord
    public string TypeToKey(Type t, Version v)
    {
        switch (t)
        {
            case Type.IFSCL:
                string toAdd = "unk";
                // IFSCL versions from 3.6 up get their own key: 3.7 gives "ifscl_37x" and 4.0
                // gives "ifscl_40x", while 3.5 gives "ifscl_unk".
                if (v.num1 > 3 || (v.num1 == 3 && v.num2 >= 6))
                    toAdd = v.num1.ToString() + v.num2.ToString() + "x";

                return "ifscl_" + toAdd;

            case Type.Rentavex:
            default:
                return "rentavex";
        }
    }

    public string TypeToName(Type t, Version v)
    {
        // The prefix follows the same priority as the status: downloading before playing.
        string toAdd = downloading ? "Updating " : (playing ? "Playing " : string.Empty);
        switch (t)
        {
            case Type.IFSCL:
                return toAdd + "IFSCL";

            case Type.Rentavex:
            default:
                return toAdd + "Rentavex Launcher";
        }
    }

}
