/*
 * Runs the launcher's main window: localized title and credits, a fixed 1024x600 windowed
 * resolution, timed or F5 refresh broadcasts, and the rules for quitting. Closing goes through
 * CheckCanClose, which asks the version manager and each updater registered with CanClose; if any
 * is busy, a dialog is shown instead, unless Left Shift is held or CloseConfirmed has already
 * cancelled the work and set the static skip flag. Awake hooks CheckQuit into
 * Application.wantsToQuit so quits from outside the UI follow the same rule. Both option flags
 * persist to PlayerPrefs on every assignment, and a key sequence in OnGUI copies the log.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using DG.Tweening;

public class WindowManager : MonoBehaviour
{
    public Text title;
    public Text credits;
    public Button minimize;
    public Button close;
    public GameObject drag;
    public Image background;
    public Button dataSecurity;

    /// <summary>
    /// Auto-refresh fires once this much time, 10 minutes, has passed since the last refresh.
    /// </summary>
    public TimeSpan maxTimeBeforeAutoRefresh = new TimeSpan(0, 10, 0);
    /// <summary>
    /// Static and initially DateTime.MinValue, so the first Update sees a huge gap and refreshes at
    /// once when auto-refresh is on.
    /// </summary>
    static DateTime lastRefresh;

    static bool _autoRefreshEnabled = true;
    static bool _closeAfterPlay = false;

    /// <summary>
    /// Set by CloseConfirmed; once true, Close and CheckQuit let the quit through.
    /// </summary>
    static bool skipCanClose = false;

    public static bool autoRefreshEnabled
    {
        get
        {
            return _autoRefreshEnabled;
        }
        set
        {
            _autoRefreshEnabled = value;
            // Persisted as 1 or 0 on every assignment, including the load in Awake.
            PlayerPrefs.SetInt("AutoRefresh", value ? 1 : 0);
        }
    }

    public static bool closeAfterPlay
    {
        get
        {
            return _closeAfterPlay;
        }
        set
        {
            _closeAfterPlay = value;
            PlayerPrefs.SetInt("CloseAfterPlay", value ? 1 : 0);
            // Turning the option on also stops the rich-presence object from showing playing info,
            // when one exists.
            if (value && DiscordRichPresence.instance)
                DiscordRichPresence.instance.displayPlayingInfo = false;
        }
    }

    public static void CloseConfirmed()
    {
        // Searches the scene rather than the registered list; code 1 cancels the download, 2 the
        // installation, and any other non-zero code calls Cancel.
        foreach (var um in GameObject.FindObjectsOfType<UpdaterManager>())
        {
            if (um.canClose != 0)
            {
                if (um.canClose == 1)
                    um.CancelDownload();
                else if (um.canClose == 2)
                    um.CancelInstallation();
                else
                    um.Cancel();
            }
        }

        // Set before Close so both the check there and the wantsToQuit callback raised by
        // Application.Quit pass.
        skipCanClose = true;
        Close();
    }

    public static void Close()
    {
        // Holding Left Shift forces the quit past any busy work.
        if (!CheckCanClose() && !Input.GetKey(KeyCode.LeftShift) && !skipCanClose)
        {
            PromptQuitPopup();
        }
        else
        {
            Application.Quit();
        }
    }

    public static void Minimize()
    {
    }

    public bool CheckQuit()
    {
        if (!CheckCanClose() && !Input.GetKey(KeyCode.LeftShift) && !skipCanClose)
        {
            PromptQuitPopup();
            return false;
        }
        else
        {
            return true;
        }
    }

    public static void PromptQuitPopup()
    {
        // Only code 1 shows the download dialog; any other code, including 0 when only the version
        // manager blocks, shows the install dialog.
        if (CantCloseCode() == 1)
            PopupsManager.Dialog.Show(DialogPopup.Type.QuitDownload);
        else
            PopupsManager.Dialog.Show(DialogPopup.Type.QuitInstall);
    }

    public void CallClose()
    {
        Close();
    }

    public void CallMinimize()
    {
        Minimize();
    }

    public void OpenURL(string _url)
    {

        Application.OpenURL(_url);
    }

    static List<UpdaterManager> ums = new List<UpdaterManager>();
    /// <summary>
    /// Registers an updater once; only registered updaters count in CheckCanClose and
    /// CantCloseCode.
    /// </summary>
    public static void CanClose(UpdaterManager um)
    {
        if (!ums.Contains(um))
        {
            ums.Add(um);
        }
    }

    public static bool CheckCanClose()
    {
        bool result = true;

        // The version manager can block closing on its own, whatever the updaters report.
        if(!RentavexVersionManager.instance.canClose)
        {
            result = false;
        }

        foreach (var um in ums)
        {
            if (um.canClose != 0)
            {
                result = false;
            }
        }
        return result;
    }

    public static int CantCloseCode()
    {
        int code = 0;
        // Keeps the highest positive code among registered updaters, e.g. codes 0, 1, 2 give 2;
        // with none busy the result is 0.
        foreach (var um in ums)
        {
            if (um.canClose != 0 && um.canClose > code)
                code = um.canClose;
        }
        return code;
    }





    public void UpdateTranslations()
    {
        title.text = Localization.getPatchkit("title");
        // Holding both a Control and a Shift key makes the version non-public, so the credits show
        // the build; Update calls this on any press or release of those keys.
        bool isPublic = !((Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl)) && (Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift)));
        credits.text = Localization.getPatchkit("credits").Replace("{num}", Version.CreateFromFullNumber(Application.version).niceNumber(isPublic));
    }
    

    void OnGUI()
    {
        Event e = Event.current;

        // Matches presses against a ten-key arrows, B, A sequence; logPos counts the keys matched
        // so far.
        if (e.isKey && Input.anyKeyDown)
        {
            //on touch un a clé
            if (e.keyCode.ToString() != "None")
            {
                KeyCode[] logArray = { KeyCode.UpArrow, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.B, KeyCode.A };
                if (e.keyCode == logArray[logPos])
                {
                    logPos += 1;

                    if (logPos >= logArray.Length)
                    {
                        // A completed sequence starts over, copies the log and shows an info
                        // dialog.
                        logPos = 0;
                        Logger.CopyLog();
                        PopupsManager.Dialog.Show(DialogPopup.Type.Info, "untranslated_Log copied to clipboard\n\nIf this was asked by MelbeLio, please send him the report through:\n\nDiscord:\nMelbeLio\n(though PM, locate me at linked server)\n(send the log pasted in any common text document format)\n\nE-Mail:\nmelbelio@gmail.com\n\nNote that you do only need to do Ctrl+V or right click-paste on any text field anywhere to get it");
                    }

                }
                else
                {
                    // A wrong key resets progress, and that key is not counted as a new first key:
                    // Up, Up, Up leaves logPos at 0.
                    logPos = 0;
                }
            }
        }
    }

    int logPos;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.RightControl) || Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.RightShift) || Input.GetKeyDown(KeyCode.LeftShift) ||
            Input.GetKeyUp(KeyCode.RightControl) || Input.GetKeyUp(KeyCode.LeftControl) || Input.GetKeyUp(KeyCode.RightShift) || Input.GetKeyUp(KeyCode.LeftShift))
        {
            UpdateTranslations();
        }

        TimeSpan span = DateTime.Now.Subtract(lastRefresh);
        bool timePassed = span > maxTimeBeforeAutoRefresh;
        // F5 refreshes at any time; the automatic path also needs the interval to have passed.
        if (Input.GetKeyDown(KeyCode.F5) || (autoRefreshEnabled && timePassed))
        {
            CallRefresh();
        }
        
        //Do not use Luna Screen class, breaks on multiple monitors, draw the window off screen
        int desiredWidth = 1024;
        int desiredHeight = 600;
        // Allows 5 pixels of drift either way; anything more, or fullscreen, resets to 1024x600
        // windowed.
        if (Mathf.Abs(Screen.width - desiredWidth) > 5 || Mathf.Abs(Screen.height - desiredHeight) > 5 || Screen.fullScreen)
        {
            UnityEngine.Debug.Log("Fixing wrong screen width/height: " + Screen.width + "x" + Screen.height);
            Screen.SetResolution(desiredWidth, desiredHeight, false);
        }
    }

    public static void CallRefresh()
    {
        Transform[] allComponents = GameObject.FindObjectsOfType<Transform>(); //obtenir tous les gameobjects de la scene
        // Stamping the time here restarts the auto-refresh interval for manual and automatic
        // refreshes alike.
        lastRefresh = DateTime.Now;
        foreach (Transform tr in allComponents)
        {
            // SendMessage reaches every script on each found object; objects without a Refresh
            // method are skipped silently.
            tr.SendMessage("Refresh", SendMessageOptions.DontRequireReceiver);
        }
    }

    //Notice changes in focus and slightly change the opacity of the main window, when out of focus.
    void OnApplicationFocus(bool focus)
    {
        // Alpha 165 of 255 is about 65% opacity.
        background.color = focus ? Color.white : (Color)new Color32(255, 255, 255, 165);
    }

    //Engine-based functions
    void Awake()
    {
        Debug.Log("Rentavex initialization: version " + Version.CreateFromFullNumber(Application.version).niceNumber(false) + " on " + SystemInfo.operatingSystem);

        // Defaults are auto-refresh on and close-after-play off; assigning through the properties
        // writes them back to PlayerPrefs.
        autoRefreshEnabled = PlayerPrefs.GetInt("AutoRefresh", 1) == 1;
        closeAfterPlay = PlayerPrefs.GetInt("CloseAfterPlay", 0) == 1;
        // Quits from outside the window's buttons also pass CheckQuit, which cancels them by
        // returning false.
        Application.wantsToQuit += this.CheckQuit;
        AwakeContinued();
    }
    
    void AwakeContinued()
    {
        UpdateTranslations();

        // The same size that Update keeps enforcing.
        Screen.SetResolution(1024, 600, false);

        //HACK
        close.gameObject.SetActive(false);
        minimize.gameObject.SetActive(false);
        drag.SetActive(false);
    }

    public void InitDrag()
    {

        Debug.LogWarning("INIT DRAG - NOT AVAILABLE ON CURRENT PLATFORM (SHOULDN'T HAVE TRIGGERED)");
    }

    public void DragWindow()
    {
        Debug.LogWarning("DRAG - NOT AVAILABLE ON CURRENT PLATFORM (SHOULDN'T HAVE TRIGGERED)");
    }

    public void EndDrag()
    {
        Debug.LogWarning("END DRAG - NOT AVAILABLE ON CURRENT PLATFORM (SHOULDN'T HAVE TRIGGERED)");
    }



}
