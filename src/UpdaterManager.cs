/*
 * Runs the launcher for one game as a state machine. A coroutine reads an online sheet for the
 * latest version number and download URL, and two more read the installed version and custom
 * images from the game's own files. Update then moves `state` on each frame and shows or hides the
 * carrousel options, the play button, the refresh button and the loader. Choosing install or
 * update moves to Downloading, where a zip is streamed to disk. Success moves to Installing, where
 * Install swaps folders, asks for the zip password until it matches, extracts and sets the
 * executable bit. Initialize resets every shared flag, and every cancel and refresh path ends in
 * it.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using CielaSpike;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
// Add extra names here (instead of using ZipFile) to prevent conflicting names
using Directory = System.IO.Directory;
using File = System.IO.File;
using Path = System.IO.Path;
using Process = System.Diagnostics.Process;

using Task = CielaSpike.Task; // Temporary solution for a Task conflict between CielaSpike and an unknown package

/// <summary>
/// Communicates with Online API
/// Downloads and opens the Uplauncher on Unity
/// </summary>
public class UpdaterManager : MonoBehaviour
{
    /// <summary>
    /// Kept encoded and only used after passing through Decrypt.Text, which turns it into the
    /// sheet's document ID.
    /// </summary>
    static string IFSCLVersionDocPublicID = "?Mw$SrIa@~rk\u001F$\u0014HVQ\u0018fdROn.LNOy/RhO,3J#{ad^B,i";

    /// <summary>
    /// Update reads this every frame to pick its case, and RefreshButtons derives option visibility
    /// and canClose from it.
    /// </summary>
    public State state = State.Connecting;
    /// <summary>
    /// currentVersion is filled by getVersion from the installed files and onlineVersion by
    /// getOnlineVersionNumber; both stay at Version(0) until then.
    /// </summary>
    public Version currentVersion = new Version(0), onlineVersion = new Version(0);
    public Game gameName;
    public string gameNameLong => gameName.ToString();
    /// <summary>
    /// Filled from the sheet; an empty value means no download exists, and SetStateWithOnlineData
    /// and RefreshButtons treat that as missing data.
    /// </summary>
    [HideInInspector]
    public string updateURL = string.Empty;

    /// <summary>
    /// Kept so Initialize and CancelDownload can abort a running transfer.
    /// </summary>
    public UnityWebRequest downloadUWR;
    /// <summary>
    /// downloadBytes and downloadSize are plain ints, so sizes are cast to int and a downloadSize
    /// of 0 means the size is still unknown.
    /// </summary>
    public int downloadBytes;
    public int downloadSize;
    public DateTime downloadStart;
    public TimeSpan timeRemaining;
    public DateTime installStart;
    public string errorCode;

    /// <summary>
    /// Game folder sits in an app folder under the parent of the data folder, e.g.
    /// &lt;parent&gt;/app/&lt;name&gt;; exePath follows the macOS bundle layout inside it.
    /// </summary>
    public string gamePath => Directory.GetParent(Application.dataPath).FullName + "/app/" + gameNameLong;
    public string exePath => gamePath + "/" + gameNameLong + ".app/Contents/MacOS/" + gameNameLong;
    /// <summary>
    /// gameInstalled needs both gamePath and this sub-folder, so a game folder without it counts as
    /// not installed.
    /// </summary>
    public string saLoc => gamePath + "/" + gameNameLong + Decrypt.Text(" jje3]Pbbl+q]3\u000Bfwu_|h\u007Ff3Z^xw&\u0016q\\y8nmtMOxiphm\u0010");
    public bool gameInstalled => Directory.Exists(gamePath) && Directory.Exists(saLoc);

    /// <summary>
    /// isConnected and dataDownloaded are set by getOnlineVersionNumber and read by the Connecting
    /// and NoConnexion cases in Update.
    /// </summary>
    public bool isConnected = true;
    public bool checkDone = false;
    public bool dataDownloaded = false;
    /// <summary>
    /// downloadingSetup and installationLaunched stop a second download or install from starting
    /// while one is under way; Initialize clears both.
    /// </summary>
    public bool downloadingSetup = false;
    public bool installationLaunched = false;

    public Image progressBar;
    /// <summary>
    /// Progress is stored in the bar's fill, so 0–100 maps to 0–1: setting 50 gives a fill of 0.5,
    /// and reading it back returns 50.
    /// </summary>
    public float downloadPercentage { get { return progressBar.fillAmount * 100f; } set { progressBar.fillAmount = value / 100f; } }

    public Button refreshButton;
    public Button playButton;
    public OptionsCarrousel optionsCarrousel;

    private Text refreshText;
    private Text playText;

    /// <summary>
    /// Seconds left in NoConnexion before the refresh button appears; Update counts it down and
    /// resets it to 5.
    /// </summary>
    private float refreshCountdown = 5f;
    /// <summary>
    /// Only one Game value has a document; any other game gets an empty string.
    /// </summary>
    private string latestVersionDocID
    {
        get
        {
            switch (gameName)
            {
                case Game.IFSCL:
                    return IFSCLVersionDocPublicID;
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// 0 when nothing blocks closing, 1 while downloading, 2 while installing; RefreshButtons sets
    /// it and Cancel reads it to pick the dialog.
    /// </summary>
    public int canClose = 0;

    public GameObject loadIcon;
    /// <summary>
    /// Update shows loadIcon only while this is true and the refresh button is hidden.
    /// </summary>
    public bool showLoad = false;

    public Image titleImage;
    public Image iconImage;
    /// <summary>
    /// Hold the sprites updateIcon settled on, whether loaded from the game's files or kept from
    /// the current images.
    /// </summary>
    private Sprite overrideIcon;
    private Sprite overrideTitle;

    /// <summary>
    /// The zip sits beside the game folder, not inside it, so moving the game folder to _old leaves
    /// it in place.
    /// </summary>
    public string zipPath => Directory.GetParent(Application.dataPath).FullName + "/app/" + gameNameLong + ".zip";
    /// <summary>
    /// Install sets null before its first password check and empty while it waits for the popup;
    /// PassCheck puts the typed text here.
    /// </summary>
    private string pass = string.Empty;

    public NetworkButton trailerButton;
    /// <summary>
    /// Filled from the sheet; latTrailerPic gets the matching thumbnail, and trailerButton is
    /// reloaded once it arrives.
    /// </summary>
    public string latTrailerID = string.Empty;
    public Sprite latTrailerPic = null;
    public string trailerListID = string.Empty;

    public enum State
    {
        NoConnexion,
        Connecting,
        Unavailable,
        Uninstalled,
        Updated,
        Obsolete,
        Downloading,
        Installing,
        Downloaded,
        Beta,
        Error
    }

    #region Productivity

    /// <summary>
    /// A process only counts if its main module path equals exePath after both have backslashes
    /// turned into slashes, so a same-named process elsewhere is ignored.
    /// </summary>
    public bool isPlaying
    {
        get
        {
            var isRunning = false;

            foreach (var p in Process.GetProcessesByName(gameNameLong))
            {
                if (p.MainModule.FileName.Replace("\\", "/") == this.exePath.Replace("\\", "/"))
                {
                    isRunning = true;
                }
            }

            return isRunning;
        }
    }

    #endregion

    /// <summary>
    /// Handle from StartCoroutineAsync, which lets Install hop between a background thread and the
    /// Unity main thread.
    /// </summary>
    protected Task task;

    /// <summary>
    /// Binds the C library's chmod, used after extraction to set permission bits on the executable.
    /// </summary>
    [DllImport("libc", EntryPoint = "chmod", SetLastError = true)]
    private static extern int sys_chmod(string path, uint mode);

    /// <summary>
    /// Sprite names are a prefix plus the game name. Initialize calls this again when the game is
    /// absent, to restore the images updateIcon may have replaced.
    /// </summary>
    private void Awake()
    {
        titleImage.sprite = Resources.Load("title" + gameName.ToString(), typeof(Sprite)) as Sprite;
        iconImage.sprite = Resources.Load("icon" + gameName.ToString(), typeof(Sprite)) as Sprite;
    }

    /// <summary>
    /// The progress bar goes 0, then 50 once the sheet answers, then 100 once it is parsed. A
    /// request error sets NoConnexion. On success it parses the fields, sets the state through
    /// SetStateWithOnlineData, and for Uninstalled or Obsolete sends a HEAD request to learn the
    /// download size.
    /// </summary>
    IEnumerator getOnlineVersionNumber()
    {
        downloadPercentage = 0f;
        showLoad = true;

        // The document ID is decoded and trimmed, then turned into a download link for the sheet
        // with ID "0".
        WWW www = new WWW(Online.GoogleDrive.GetSheetDownloadLink(Decrypt.Text(latestVersionDocID).Trim(), "0"));

        yield return www;

        downloadPercentage = 50f;

        if (!string.IsNullOrEmpty(www.error))
        {
            isConnected = false;
            dataDownloaded = false;
            state = State.NoConnexion;
            Debug.Log("Error on downloading data (" + gameNameLong + ") " + www.error + "\nAssuming no connexion");
        }
        else
        {
            var csv = CSVReader.New(www.text);

            string platform = string.Empty;
            string arch = string.Empty;

            // DO NOT REMOVE PLATFORM and ARCH
            // ONLY PATCH LIVE DOC WHEN UPDATING URLS & VERSIONS
            platform = ".mac";

            // With platform set and arch empty, the keys read are "curVerNum.mac" and "URL.mac",
            // each looked up in the column for this game.
            string onlineVersionString = csv.SafeParse("curVerNum" + platform + arch, gameName.ToString());
            this.updateURL = csv.SafeParse("URL" + platform + arch, gameName.ToString());
            latTrailerID = csv.SafeParse("trailerID", gameName.ToString());
            trailerListID = csv.SafeParse("overrideListID", gameName.ToString(), "PL22E20FC527F52BEB", true);


            // The thumbnail is only fetched when a trailer ID is present; a failed fetch leaves
            // latTrailerPic unchanged.
            if (!string.IsNullOrEmpty(latTrailerID.Trim()))
            {
                WWW wwwT = new WWW("https://i.ytimg.com/vi/" + latTrailerID + "/mqdefault.jpg");
                yield return wwwT;

                if (string.IsNullOrEmpty(wwwT.error))
                {
                    latTrailerPic = Sprite.Create(wwwT.texture, new Rect(0, 0, wwwT.texture.width, wwwT.texture.height), new Vector2(0.5f, 0.5f));
                    trailerButton.Reload();
                }
            }

            downloadPercentage = 100f;
            // Must be set before SetStateWithOnlineData, which compares it with currentVersion.
            onlineVersion = Version.CreateFromFullNumber(onlineVersionString);
            isConnected = true;
            dataDownloaded = true;
            checkDone = true;


            SetStateWithOnlineData();

            // GetResponse is synchronous, so the frame waits for the HEAD answer. A missing or
            // unparsable Content-Length leaves downloadSize at 0, and DownloadRoutine then tries
            // the GET response header instead.
            if (!string.IsNullOrEmpty(updateURL) && (state == State.Uninstalled || state == State.Obsolete))
            {
                try
                {
                    WebRequest request = WebRequest.Create(updateURL);
                    request.Method = "HEAD";
                    using (WebResponse response = request.GetResponse())
                    {
                        Int32.TryParse(response.Headers.Get("Content-Length"), out downloadSize);
                    }
                }
                catch (Exception e)
                {
                    Debug.Log("UpdaterManager " + gameNameLong + ": updateURL is not valid: " + e.Message);
                    downloadSize = 0;
                }
            }
            else
            {
                downloadSize = 0;
            }

        }

        showLoad = false;
    }

    /// <summary>
    /// Three early exits. A fixed sentinel URL opens a web page and cancels. An empty URL
    /// reinitializes and marks the game Unavailable. A download already running only logs a
    /// warning.
    /// </summary>
    private void DownloadUpdate()
    {
        if (updateURL == "cl.fr")
        {
            Application.OpenURL("http://" + (Localization.language == "fr" ? "www" : "en") + ".fansite.example/ifscl/download.cl");
            CancelDownload();
            return;
        }

        if (this.updateURL.Trim() == string.Empty)
        {
            // Initialize resets state to Connecting, so Unavailable must be set after it.
            Initialize();

            state = State.Unavailable;

            return;
        }

        if (downloadingSetup)
        {
            Debug.LogWarning("Download called more than once");
            return;
        }

        downloadingSetup = true;
        showLoad = true;

        Debug.Log("Starting download from: " + this.updateURL + "\nto: " + zipPath);
        // The transfer runs in DownloadRoutine; downloadingSetup stays true until it finishes.
        StartCoroutine(DownloadRoutine(this.updateURL, zipPath));
    }

    /// <summary>
    /// DownloadHandlerFile writes straight to the zip path instead of buffering the body. Each
    /// frame the loop copies bytes and progress, fills in the size from the response header if it
    /// is still 0, and refreshes the time estimate.
    /// </summary>
    public IEnumerator DownloadRoutine(string url, string path)
    {
        UnityWebRequest req = new UnityWebRequest(url);

        this.downloadUWR = req;

        req.downloadHandler = new DownloadHandlerFile(path);
        downloadStart = DateTime.Now;
        req.SendWebRequest();

        while (!req.isDone)
        {
            this.downloadBytes = (int)req.downloadedBytes;
            // Progress from 0 to 1 is truncated to a whole percent, e.g. 0.437 becomes 43.
            downloadPercentage = (int)(req.downloadProgress * 100);

            if (this.downloadSize == 0)
            {
                int.TryParse(req.GetResponseHeader("Content-Length"), out this.downloadSize);
            }

            CalculateRemainingTime();

            yield return null;
        }

        yield return new WaitForSeconds(2f);

        // Byte count, progress and size are read again after the two-second pause, and the checks
        // below use these final values.
        this.downloadBytes = (int)req.downloadedBytes;
        downloadPercentage = (int)(req.downloadProgress * 100);

        if (this.downloadSize == 0)
        {
            int.TryParse(req.GetResponseHeader("Content-Length"), out this.downloadSize);
        }

        Debug.Log("Download finished at: " + downloadPercentage + "% " + (this.downloadBytes / 1024 / 1024) + "MB (" + this.downloadBytes + " bytes) / " + (this.downloadSize / 1024 / 1024) + "MB (" + this.downloadSize + " bytes) after " + (DateTime.Now - downloadStart).ToHMSString());

        // Checks run in this order: HTTP status, then request error, then size. Each failure sets
        // Error and stops, leaving downloadingSetup set until Initialize clears it.
        if (req.responseCode != 200)
        {
            state = State.Error;
            Debug.LogError("The HTTP request returned an error code: " + req.responseCode);

            errorCode = req.responseCode.ToString();

            yield break;
        }
        else
        {
            if (!string.IsNullOrEmpty(req.error))
            {
                state = State.Error;
                Debug.LogError("Error on downloading setup:\n" + req.error);

                errorCode = req.error;

                yield break;
            }

            // Only runs when the size is known: 1,000,000 expected against 999,000 received gives
            // Error, while a downloadSize of 0 skips the check.
            if (this.downloadBytes != this.downloadSize && this.downloadSize != 0)
            {
                state = State.Error;
                PopupsManager.Dialog.Show(DialogPopup.Type.Info, "downloadIncomplete", null);
                Debug.LogError("Downloaded zip file is incomplete. The download was interrupted for an unknown reason before finishing.");
                yield break;
            }
        }

        Debug.Log("Download completed");
        downloadPercentage = 100;
        installStart = DateTime.Now;
        // Only sets the state; the Installing case in Update then starts Install.
        StateInstalling();
        Debug.Log("Downloading finished: bytes written: " + (this.downloadBytes / 1024 / 1024) + "MB (" + this.downloadBytes + " bytes) / " + (this.downloadSize / 1024 / 1024) + "MB (" + this.downloadSize + " bytes)");

        showLoad = false;
        downloadingSetup = false;
    }

    /// <summary>
    /// Uses the average speed since downloadStart. Example: 10 MB in 20 s is 0.5 MB/s, so 40 MB
    /// remaining gives 80 s. At 5% progress or less the estimate is a zero span.
    /// </summary>
    public void CalculateRemainingTime()
    {
        if (downloadPercentage > 5)
        {
            double timeElapsed = (DateTime.Now - downloadStart).TotalSeconds;
            double bytesPerSeconds = downloadBytes / timeElapsed;
            double remainingBytes = downloadSize - downloadBytes;

            double secondsRemaining = (remainingBytes / bytesPerSeconds);

            timeRemaining = TimeSpan.FromSeconds(secondsRemaining);
        }
        else
        {
            timeRemaining = new TimeSpan();
        }
    }

    /// <summary>
    /// Started by Update through StartCoroutineAsync. It begins on the main thread because it reads
    /// Unity objects. Every failure resets installationLaunched, reloads the version and images,
    /// hides the loader and stops.
    /// </summary>
    IEnumerator Install()
    {
        yield return Ninja.JumpToUnity;

        if (installationLaunched)
        {
            Debug.LogWarning("Installation coroutine called more than once");
            yield break;
        }
        installationLaunched = true;

        // Wait for the game to be closed before replacing it
        if (isPlaying)
        {
            PopupsManager.Dialog.Show(DialogPopup.Type.InstallFinish, CancelDownload);
            yield return new WaitWhile(() => isPlaying);
            yield return new WaitForSeconds(5f);
            PopupsManager.Dialog.Cancel();
        }

        showLoad = true;

        string outFolder = this.gamePath;
        Debug.Log("Installation started\nZip path: " + zipPath + "\nGame path: " + outFolder);

        // Check if zip file exists on system
        if (!CheckFile(zipPath))
        {
            state = State.Error;
            Debug.LogError("Installation error: no zip file saved");

            installationLaunched = false;
            StartCoroutine(getVersion());
            StartCoroutine(updateIcon());
            showLoad = false;

            yield break;
        }

        // Create game directory
        CheckDir(outFolder);

        // If _old folder exists, try to delete it
        if (Directory.Exists(this.gamePath + "_old"))
        {
            try
            {
                Directory.Delete(this.gamePath + "_old", true); // True to also delete files inside the directory
            }
            catch (Exception e)
            {
                state = State.Error;
                Debug.LogError(this.gamePath + "_old\ndeletion error (installation startup):\n" + e.Message);
                installationLaunched = false;
                StartCoroutine(getVersion());
                StartCoroutine(updateIcon());
                showLoad = false;

                yield break;
            }
        }

        // Rename the game folder if it exists as a _old (most likely old instance)
        if (Directory.Exists(this.gamePath))
        {
            try
            {
                Directory.Move(this.gamePath, this.gamePath + "_old");
            }
            catch (Exception e)
            {
                state = State.Error;
                Debug.LogError(this.gamePath + "\nto\n" + this.gamePath + "_old renaming error (installation startup):\n" + e.Message);
                installationLaunched = false;
                StartCoroutine(getVersion());
                StartCoroutine(updateIcon());
                showLoad = false;

                yield break;
            }
        }

        // If the downloaded installation is empty : return error
        if (!Ionic.Zip.ZipFile.CheckZip(zipPath))
        {
            state = State.Error;
            Debug.LogError("Installation error: downloaded zip is empty");
            installationLaunched = false;
            StartCoroutine(getVersion());
            StartCoroutine(updateIcon());
            showLoad = false;
            yield break;
        }

        Canvas.ForceUpdateCanvases();

        // Check for password
        bool passCorrect = false;
        pass = null;
        while (!passCorrect)
        {
            if (!ZipUtil.CheckPass(zipPath, pass))
            {
                PopupsManager.Password.Show(this, pass != null);
                pass = string.Empty;
                yield return new WaitWhile(() => pass == string.Empty);
            }
            else
            {
                passCorrect = true;
            }
        }

        Canvas.ForceUpdateCanvases();
        string zipFile = zipPath;

        // JumpBack moves extraction to a background thread so frames keep running. JumpToUnity
        // returns to the main thread before any Unity state is touched again.
        yield return Ninja.JumpBack;
        {
            ZipUtil.UnzipWithPass(zipFile, outFolder, pass);
        }

        yield return Ninja.JumpToUnity;

        // "755" read in base 8 is 493, the rwxr-xr-x bits, so the extracted binary can be run.
        UpdaterManager.sys_chmod(this.exePath, Convert.ToUInt32("755", 8)); //chmod 755

        // Once the new files are in place, a failure to clean up _old or the zip still ends in
        // Downloaded, only logging the error.
        if (Directory.Exists(this.gamePath + "_old"))
        {
            try
            {
                Directory.Delete(this.gamePath + "_old", true);
            }
            catch (Exception e)
            {
                StateDownloaded();
                installationLaunched = false;
                StartCoroutine(getVersion());
                StartCoroutine(updateIcon());
                showLoad = false;
                Debug.LogError(this.gamePath + "_old deletion error (installation finished):\n" + e.Message);
                yield break;
            }
        }
        try
        {
            File.Delete(this.zipPath);
        }
        catch (Exception e)
        {
            StateDownloaded();
            installationLaunched = false;
            StartCoroutine(getVersion());
            StartCoroutine(updateIcon());
            showLoad = false;
            Debug.LogError(this.zipPath + " deletion error (installation finished):\n" + e.Message);
            yield break;
        }

        StateDownloaded();
        installationLaunched = false;
        StartCoroutine(getVersion());
        StartCoroutine(updateIcon());
        showLoad = false;
        Debug.Log("Installation finished after " + (DateTime.Now - installStart).ToHMSString());
    }

    /// <summary>
    /// Reads a version file from the installed game through a file URL. If the error starts with a
    /// given encoded prefix, a second file name is tried, and if that fails too the state becomes
    /// Uninstalled. Newlines in the text become dots, so "1\n2\n3" is passed on as "1.2.3".
    /// </summary>
    IEnumerator getVersion()
    {
        var path = ("file:///" + saLoc + Decrypt.Text("jjntJ")).Replace("\\", "/");

        WWW www = new WWW(path + Decrypt.Text(" o{a"));
        yield return www;

        if (www.error != null && www.error.StartsWith(Decrypt.Text(":;.")))
        {
            www = new WWW(path + Decrypt.Text(" \u007Fba"));
            yield return www;

            if (www.error != null)
            {
                state = State.Uninstalled;

                yield break;
            }
        }

        currentVersion = Version.CreateFromFullNumber(www.text.Replace("\n", "."));
    }

    /// <summary>
    /// Uses the same two-name fallback for an icon and a title image. When both names fail, the
    /// current sprite is kept as the override. When loading works, a sprite is built from the
    /// texture, pivoted like the target Image.
    /// </summary>
    IEnumerator updateIcon()
    {
        bool icon = true;
        bool title = true;

        var path = ("file:///" + saLoc + Decrypt.Text("jjnt")).Replace("\\", "/");

        WWW www = new WWW(path + Decrypt.Text("G%~th"));
        yield return www;

        if (www.error != null && www.error.StartsWith(Decrypt.Text(":;.")))
        {
            www = new WWW(path + Decrypt.Text("G%j{{"));
            yield return www;

            if (www.error != null)
            {
                overrideIcon = iconImage.sprite;
                icon = false;
            }
        }

        WWW www2 = new WWW(path + Decrypt.Text("Z%~th"));
        yield return www2;

        if (www2.error != null && www2.error.StartsWith(Decrypt.Text(":;.")))
        {
            www2 = new WWW(path + Decrypt.Text("Z%j{{"));
            yield return www2;

            if (www2.error != null)
            {
                overrideTitle = titleImage.sprite;
                title = false;
            }
        }

        if (icon)
        {
            if (www != null && www.texture != null)
            {
                overrideIcon = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), this.iconImage.GetComponent<RectTransform>().pivot);
                this.iconImage.sprite = overrideIcon;
            }
        }

        if (title)
        {
            if (www2 != null && www2.texture != null)
            {
                overrideTitle = Sprite.Create(www2.texture, new Rect(0, 0, www2.texture.width, www2.texture.height), this.titleImage.GetComponent<RectTransform>().pivot);
                this.titleImage.sprite = overrideTitle;
            }
        }
    }

    /// <summary>
    /// Skips Initialize if a check already finished, then caches the button labels that
    /// UpdateTranslations fills.
    /// </summary>
    private void Start()
    {
        if (!checkDone)
        {
            Initialize();
        }

        refreshText = refreshButton.GetComponentInChildren<Text>();
        playText = playButton.GetComponentInChildren<Text>();

        UpdateTranslations();

        refreshButton.gameObject.SetActive(false);
    }

    public void UpdateTranslations()
    {
        refreshText.text = Localization.getPatchkit("refresh", string.Empty);
        playText.text = Localization.getPatchkit("play", string.Empty);

        optionsCarrousel.UpdateTranslations();
    }

    /// <summary>
    /// Stops coroutines and aborts the download before resetting the flags, so no running routine
    /// writes state after the reset. A gameName of Nothing falls back to the first game with an
    /// error log. The checks start only when the launcher is enabled. A leftover zip or _old folder
    /// is removed; only IOException is caught there.
    /// </summary>
    public void Initialize()
    {
        StopAllCoroutines();

        if (downloadUWR != null)
        {
            this.downloadUWR.Abort();
        }

        checkDone = dataDownloaded = downloadingSetup = installationLaunched = showLoad = false;
        isConnected = true;
        downloadPercentage = 0f;
        state = State.Connecting;
        this.updateURL = string.Empty;
        pass = string.Empty;
        refreshCountdown = 5;
        refreshButton.gameObject.SetActive(false);
        loadIcon.SetActive(false);

        if (gameName == Game.Nothing)
        {
            Debug.LogError("gameName is Nothing - you must assign this variable prior to initializing the UpdaterManager (called on Start())");
            gameName = Game.IFSCL;
        }

        // When the launcher is disabled no check starts, so checkDone stays false and the disabled
        // branch in Update does not call Initialize again.
        if (!RentavexVersionManager.launcherDisabled)
        {
            StartCoroutine(getOnlineVersionNumber());

            if (gameInstalled)
            {
                StartCoroutine(getVersion());
                StartCoroutine(updateIcon());
            }
            else
            {
                Awake();
            }
        }

        if (File.Exists(zipPath))
        {
            try
            {
                File.Delete(zipPath);
            }
            catch (IOException e)
            {
                Debug.LogError(e.Message);
            }
        }

        if (Directory.Exists(gamePath + "_old"))
        {
            try
            {
                Directory.Delete(gamePath + "_old", true);
            }
            catch (IOException e)
            {
                Debug.LogError(e.Message);
            }
        }
    }

    /// <summary>
    /// Only reinitializes when WindowManager.CheckCanClose allows it.
    /// </summary>
    public void Refresh()
    {
        if (WindowManager.CheckCanClose())
        {
            Initialize();
        }
    }

    /// <summary>
    /// Runs every frame. When the launcher is disabled and a check had finished, it reinitializes
    /// once (Initialize clears checkDone) and leaves only uninstall and play, and only if the game
    /// is installed.
    /// </summary>
    private void Update()
    {
        if (RentavexVersionManager.launcherDisabled)
        {
            if (checkDone)
            {
                this.Initialize();
                optionsCarrousel.SwitchInstall(false);
                optionsCarrousel.SwitchUpdate(false);
                optionsCarrousel.SwitchRepair(false);
                optionsCarrousel.SwitchUninstall(gameInstalled);
                this.playButton.interactable = gameInstalled;
            }

            return;
        }

        RefreshButtons();
        WindowManager.CanClose(this);

        DiscordRichPresence.instance.RegisterManager(this);

        // Each case sets the progress bar for its state; some also move to another state.
        switch (state)
        {
            case State.NoConnexion:
                {
                    downloadPercentage = 0f;

                    if (isConnected)
                    {
                        if (!dataDownloaded)
                        {
                            state = State.Connecting;
                        }
                        else
                        {
                            SetStateWithOnlineData();
                        }
                    }

                    break;
                }
            // Waits until getOnlineVersionNumber either reports no connection or sets
            // dataDownloaded.
            case State.Connecting:
                {
                    if (!isConnected)
                    {
                        state = State.NoConnexion;
                    }
                    else if (dataDownloaded)
                    {
                        SetStateWithOnlineData();
                    }

                    break;
                }
            case State.Uninstalled:
                {
                    // Once online, an empty URL means nothing can be installed.
                    if (updateURL == string.Empty && isConnected)
                    {
                        state = State.Unavailable;
                    }

                    downloadPercentage = 0f;

                    break;
                }
            case State.Unavailable:
                {
                    // Rechecks once the game folders appear.
                    if (gameInstalled)
                    {
                        SetStateWithOnlineData();
                    }

                    downloadPercentage = 0f;

                    break;
                }
            case State.Updated:
                {
                    downloadPercentage = 100f;

                    break;
                }
            case State.Obsolete:
                {
                    downloadPercentage = 0f;

                    break;
                }
            case State.Downloading:
                {
                    // StateDownloading already calls DownloadUpdate; this call covers the state
                    // being set with no download running.
                    if (!downloadingSetup)
                    {
                        DownloadUpdate();
                    }

                    break;
                }
            case State.Installing:
                {
                    this.downloadPercentage = 100f;

                    // Install sets installationLaunched itself and drops a second start, so a
                    // repeat request in the frames before that ends there.
                    if (!installationLaunched)
                    {
                        Debug.Log("Requesting installation startup");
                        showLoad = true;
                        this.StartCoroutineAsync(Install(), out task);
                    }

                    break;
                }
            case State.Downloaded:
                {
                    this.downloadPercentage = 100f;

                    break;
                }
            case State.Beta:
                {
                    this.downloadPercentage = 100f;

                    break;
                }
            case State.Error:
                {
                    this.downloadPercentage = 0f;
                    showLoad = false;

                    break;
                }
        }

        // In NoConnexion the refresh button appears after about five seconds of frames and then
        // stays, as the countdown only runs while it is hidden. Error shows it at once; any other
        // state hides it and resets the countdown.
        if (state == State.NoConnexion)
        {
            if (!refreshButton.gameObject.activeSelf)
            {
                if (refreshCountdown < 0)
                {
                    refreshButton.gameObject.SetActive(true);
                    refreshCountdown = 5;
                }
                else
                {
                    refreshButton.gameObject.SetActive(false);
                    refreshCountdown = refreshCountdown - Time.deltaTime;
                }
            }
        }
        else if (state == State.Error)
        {
            refreshButton.gameObject.SetActive(true);
        }
        else
        {
            this.refreshButton.gameObject.SetActive(false);
            refreshCountdown = 5;
        }

        if (showLoad && !refreshButton.gameObject.activeSelf)
        {
            this.loadIcon.SetActive(true);
        }
        else
        {
            this.loadIcon.SetActive(false);
        }
    }

    /// <summary>
    /// noData means the version equals the Version(-1,0,0,0) marker or the URL is empty; it only
    /// decides the state when the game is absent. For an installed game, 1.3 online against 1.2
    /// installed gives Obsolete, and against 1.4 installed gives Beta.
    /// </summary>
    public void SetStateWithOnlineData()
    {
        bool noData = ((onlineVersion == new Version(-1, 0, 0, 0)) || updateURL == string.Empty);

        if (noData && !gameInstalled)
        {
            state = State.Unavailable;
        }
        else if (!gameInstalled)
        {
            state = State.Uninstalled;
        }
        else if (onlineVersion < currentVersion)
        {
            state = State.Beta;
        }
        else if (onlineVersion == currentVersion)
        {
            state = State.Updated;
        }
        else if (onlineVersion > currentVersion)
        {
            state = State.Obsolete;
        }

        SetDefaultButton();
    }

    /// <summary>
    /// Moves the carrousel to the option that fits the state; states not listed leave it where it
    /// is.
    /// </summary>
    public void SetDefaultButton()
    {
        RefreshButtons();

        switch (state)
        {
            case State.Uninstalled:
                optionsCarrousel.Set(OptionsCarrousel.INSTALL);
                break;

            case State.Updated:
            case State.Downloaded:
            case State.Beta:
                optionsCarrousel.Set(OptionsCarrousel.UNINSTALL);
                break;

            case State.Obsolete:
                optionsCarrousel.Set(OptionsCarrousel.UPDATE);
                break;

            case State.Downloading:
            case State.Installing:
                optionsCarrousel.Set(OptionsCarrousel.CANCEL);
                break;
        }
    }

    /// <summary>
    /// Repair is only offered in Updated, Downloaded, Beta and Error, with the game installed and
    /// online data present. Uninstall is offered in any installed state except Uninstalled,
    /// Downloading and Installing.
    /// </summary>
    public void RefreshButtons()
    {
        bool hasData = !((onlineVersion == new Version(-1, 0, 0, 0)) || updateURL == string.Empty);
        bool installed = gameInstalled;

        optionsCarrousel.SwitchInstall(state == State.Uninstalled && !installed && hasData);
        optionsCarrousel.SwitchUpdate(state == State.Obsolete && hasData);
        optionsCarrousel.SwitchRepair(state != State.NoConnexion && state != State.Connecting && state != State.Uninstalled && state != State.Unavailable && state != State.Obsolete && state != State.Downloading && state != State.Installing && installed && hasData);
        optionsCarrousel.SwitchUninstall(state != State.Uninstalled && state != State.Downloading && state != State.Installing && installed);
        optionsCarrousel.SwitchCancel(state == State.Downloading || state == State.Installing);
        playButton.interactable = state != State.Installing && gameInstalled;

        // Codes read by Cancel; Downloaded and every other state share 0.
        switch (state)
        {
            case State.Downloading:
                canClose = 1;
                break;

            case State.Installing:
                canClose = 2;
                break;

            case State.Downloaded:
                canClose = 0;
                break;

            default:
                canClose = 0;
                break;
        }
    }

    /// <summary>
    /// Starts the bundle executable directly; the launcher closes afterwards only if that setting
    /// is on and closing is allowed.
    /// </summary>
    public void Play()
    {
        Process.Start(exePath);

        if (WindowManager.closeAfterPlay && WindowManager.CheckCanClose()) { WindowManager.Close(); }
    }

    public void Uninstall()
    {
        PopupsManager.Dialog.Show(DialogPopup.Type.Uninstall, UninstallChecked);
    }

    public void UninstallChecked()
    {
        StartCoroutine(UninstallCoroutine());
    }

    /// <summary>
    /// If the game is running, waits for it to exit plus ten seconds before deleting the whole game
    /// folder.
    /// </summary>
    public IEnumerator UninstallCoroutine()
    {
        if (this.isPlaying)
        {
            PopupsManager.Dialog.Show(DialogPopup.Type.UninstallFinish, CancelDownload);
            yield return new WaitWhile(() => this.isPlaying);
            PopupsManager.Dialog.Show(DialogPopup.Type.WaitCloseGame, string.Empty, null);
            yield return new WaitForSeconds(10);
            PopupsManager.Dialog.Cancel();
        }
        Directory.Delete(gamePath, true);
        state = State.Uninstalled;
    }

    public void UpdateInternet()
    {
        WindowManager.CallRefresh();
    }


    /// <summary>
    /// Checks if a directory exists. If not, it creates it.
    /// </summary>
    /// <param name="path">Path of the directory</param>
    /// <returns>True if it already exists, False if it does not exist and was created</returns>
    public static bool CheckDir(string path)
    {
        // Tests the parent of path, so for "a/b/c" only "a/b" is created; callers passing a folder
        // get that folder's parent.
        if (!Directory.Exists(Path.GetDirectoryName(path)))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));

            return false;
        }

        return true;
    }

    /// <summary>
    /// Checks if a file exists. If not, it creates it.
    /// </summary>
    /// <param name="path">Path of the file</param>
    /// <returns>True if it already exists, False if it does not exist and was created</returns>
    public static bool CheckFile(string path)
    {
        if (!Directory.Exists(Path.GetDirectoryName(path)))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
        }

        if (!File.Exists(path))
        {
            // The empty file is closed at once so the handle does not stay open.
            File.CreateText(path).Close();

            return false;
        }

        return true;
    }

    public void PassCheck(string input)
    {
        // Any non-empty text ends Install's wait; an empty string keeps it waiting.
        pass = input;
    }

    /// <summary>
    /// Undoes an install stopped at the password prompt: deletes the zip, deletes the partial game
    /// folder, then moves _old back. A failed step reinitializes and logs but the next steps still
    /// run, and a final Initialize always runs.
    /// </summary>
    public void CancelPassword()
    {
        if (File.Exists(zipPath))
        {
            try
            {
                File.Delete(zipPath);
            }
            catch (IOException e)
            {
                installationLaunched = false;
                showLoad = false;
                Initialize();
                Debug.LogError(e.Message);
            }
        }

        if (Directory.Exists(gamePath))
        {
            try
            {
                Directory.Delete(gamePath, true);
            }
            catch (IOException e)
            {
                installationLaunched = false;
                showLoad = false;
                Initialize();
                Debug.LogError(e.Message);
            }
        }

        if (Directory.Exists(gamePath + "_old"))
        {
            try
            {
                Directory.Move(gamePath + "_old", gamePath);
            }
            catch (IOException e)
            {
                installationLaunched = false;
                showLoad = false;
                Initialize();
                Debug.LogError(e.Message);
            }
        }

        installationLaunched = false;
        showLoad = false;
        Initialize();
    }

    public void Cancel()
    {
        // With canClose 0 the dialog is shown with type Nothing and no action.
        DialogPopup.Type type = DialogPopup.Type.Nothing;
        UnityAction doThis = null;

        if (canClose == 1) // Download
        {
            type = DialogPopup.Type.CancelDownload;
            doThis = CancelDownload;
        }
        else if (canClose == 2) // Installing
        {
            type = DialogPopup.Type.CancelInstall;
            doThis = CancelInstallation;
        }

        PopupsManager.Dialog.Show(type, doThis);
    }

    /// <summary>
    /// Initialize already stops coroutines and aborts the request; canClose is zeroed after it, and
    /// RefreshButtons also recomputes it on the next frame.
    /// </summary>
    public void CancelDownload()
    {
        StopAllCoroutines();

        if (downloadUWR != null)
        {
            downloadUWR.Abort();
        }

        Initialize();
        canClose = 0;
    }

    public void CancelInstallation()
    {
        // Stops Install first so it cannot touch the folders while CancelPassword rolls them back.
        StopAllCoroutines();

        CancelPassword();
        canClose = 0;
    }

    public void StateDownloading()
    {
        // State is set before DownloadUpdate so that the Downloading case in Update finds
        // downloadingSetup already set.
        state = State.Downloading;
        DownloadUpdate();
    }

    public void StateInstalling()
    {
        state = State.Installing;
    }

    public void StateDownloaded()
    {
        state = State.Downloaded;
        SetDefaultButton();
    }
}
