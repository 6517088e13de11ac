using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

public class RentavexVersionManager : MonoBehaviour {

    #region "Properties"
    public static RentavexVersionManager instance;

    public bool verDis = false;
    public static bool launcherDisabled = false;

    public bool checkDone = false;

    public RentavexStatusIcon reminderButton;

    public SelfUpdaterUI UI {
        get {
            return PopupsManager.SelfUpdater;
        }
    }

    #region  "Downloading Values"
    public float downloadPercentage {
        get {
            return UI.downloadPercentage;
        }
        set {
            UI.downloadPercentage = value;
        }
    }
    public float totalMBytes {
        get {
            return Mathf.Round((downloadSize * 10f) / 1024f / 1024f) / 10f;
        }
    }
    public bool dataDownloaded = false;
    public bool checking = false;
    #endregion

    #region "Infos"
    public string updateURL;
    public int downloadSize;
    public State state = State.Connecting;
    public Version currentVersion = new Version(0);
    public Version onlineVersion = new Version(0);
    public Version earliestSupportedVersion = new Version(0);
    public List<Version> unsupportedVersions = new List<Version>();
    private static string latestVersionDocID = "?ecD^nEoEl 3I/anG}]d<`|F[JHZB\u000F4`I`\\c_ZFn}RFG";
#endregion
    #region "Network Info."
    public bool isConnected = true;
    public bool canClose = true;

    #endregion

    #region "Enum"
    public enum State {
        NoConnexion, Connecting, Updated, Obsolete, Unsupported
    };
    #endregion

    #endregion

    #region "Functions"
    #region "Internet & Server"

    IEnumerator getOnlineVersionNumber() {
        downloadPercentage = 0;
        checking = true;
        WWW www = new WWW(Online.GoogleDrive.GetSheetDownloadLink(Decrypt.Text(latestVersionDocID)));
        yield return www;

        if (www.error != null) {
            isConnected = false;

            dataDownloaded = false;
            state = State.NoConnexion;
        } else {
            downloadPercentage = 100;
            CSVReader csv = CSVReader.New(www.text);
            #region "Compatibilité Windows / Mac"
            string ending = "";
            string platformEnd = "";
            #region Platform Detection
#if UNITY_EDITOR_OSX
            ending = ".mac";
#elif UNITY_EDITOR_WIN
        ending = "";
#elif UNITY_STANDALONE_WIN
        ending = "";
#elif UNITY_STANDALONE_OSX
            ending = ".mac";
#else
        ending = ".android";
#endif
            #endregion
            #endregion

            // Check if version is obsolete
            onlineVersion = Version.CreateFromFullNumber(csv.SafeParse("curVerNum" + ending + platformEnd, "Rentavex", "9999.9999.9999.9999"));

            earliestSupportedVersion = Version.CreateFromFullNumber(csv.SafeParse("earSupVerNum" + ending + platformEnd, "Rentavex", "9999.9999.9999.9999"));

            unsupportedVersions.Clear();
            verDis = false;
            foreach (string entry in csv.SafeParse("unsupVer" + ending + platformEnd, "Rentavex", currentVersion.fullNumber).Split(';')) {
                string slice = entry.StartsWith("!") ? entry.Substring(1) : entry;
                Version unsupVer = Version.CreateFromFullNumber(slice);
                if (!unsupportedVersions.Contains(unsupVer)) {
                    unsupportedVersions.Add(unsupVer);
                }
                if (unsupVer == currentVersion) {
                    if (entry.StartsWith("!")) {
                        verDis = true;
                    }
                }
            }

            updateURL = csv.SafeParse("URL" + ending + platformEnd, "Rentavex", string.Empty);

            if (verDis) {
                updateURL = string.Empty;
            }

            #region "Download Size Saving"
            if (!string.IsNullOrEmpty(updateURL) && onlineVersion > currentVersion) {
                try {
                    System.Net.WebRequest req = System.Net.WebRequest.Create(updateURL);
                    req.Method = "HEAD";
                    using (System.Net.WebResponse resp = req.GetResponse()) {
                        int.TryParse(resp.Headers.Get("Content-Length"), out downloadSize);
                    }
                } catch (Exception ex) {
                    Debug.Log("RentavexVersionManager: updateURL is not valid: " + ex.Message);
                    updateURL = "updates.example";
                    downloadSize = 0;
                }
            } else {
                downloadSize = 0;
            }
            #endregion

            isConnected = true;
            dataDownloaded = true;
            checkDone = true;
            SetStateWithOnlineData(true);
        }
        checking = false;
    }
    #endregion
    #region "Updater"

    private void DownloadUpdate() {
        #region "Update Informations"
        if (updateURL.Trim() == string.Empty) {
            Debug.Log("Trying to download an update for the Rentavex Launcher: updateURL is empty");
            Initialize();
            SetStateWithOnlineData();
            return;
        }
        #endregion
        Debug.Log("Opening URL for manual download (platform doesn't support automatic downloads): " + updateURL);
        Application.OpenURL(updateURL);
    }
    #endregion

    #endregion

    #region "Client"
    void Awake() {
        instance = this;
        currentVersion = Version.CreateFromFullNumber(Application.version);
    }

    void Start() {
        if (!checkDone)
            Initialize();

        if (PlayerPrefs.HasKey("SetupDelete")) {
            try {
                System.IO.File.Delete(PlayerPrefs.GetString("SetupDelete"));
                PlayerPrefs.DeleteKey("SetupDelete");
            } catch (Exception ex) {
                Debug.Log("Couldn't delete an installer previously created: " + PlayerPrefs.GetString("SetupDelete") + "\n" + ex.Message);
            }
        }
    }

    #region "Public Functions"

    public void Initialize() {
        StopAllCoroutines();

        checkDone
            = dataDownloaded
            = false;

        isConnected = true;
        state = State.Connecting;
        StartCoroutine(getOnlineVersionNumber());

    }

    public void Refresh() {
        if (!checking) {
            Initialize();
        }
    }

    void Update() {
        switch (state) {
            case State.NoConnexion:
                if (isConnected) {
                    if (dataDownloaded == false) {
                        state = State.Connecting;
                    } else {
                        SetStateWithOnlineData();
                    }
                }
                break;
            case State.Connecting:
                if (isConnected == false) {
                    state = State.NoConnexion;
                } else {
                    if (dataDownloaded) {
                        SetStateWithOnlineData();
                    }
                }
                break;
            default: break;
        }
    }

    public void SetStateWithOnlineData(bool showPopup = false) {
        #region "Updater Disabling"
        if (unsupportedVersions.Contains(currentVersion)) {
            launcherDisabled = true;
            foreach (UpdaterManager updater in FindObjectsOfType<UpdaterManager>()) {
                updater.Initialize();
            }
            state = State.Unsupported;
        } else {
            if (onlineVersion <= currentVersion || onlineVersion == new Version(0)) {
                launcherDisabled = false;
                state = State.Updated;
            } else {
                if (earliestSupportedVersion <= currentVersion) {
                    launcherDisabled = false;
                    state = State.Obsolete;
                } else {
                    launcherDisabled = true;
                    foreach (UpdaterManager updater in FindObjectsOfType<UpdaterManager>()) {
                        updater.Initialize();
                    }
                    state = State.Unsupported;
                }
                if (showPopup) {
                    UI.Show();
                }
            }
        }
        #endregion
        reminderButton.SetManager(this);
        reminderButton.Enable(state == State.Updated ? RentavexStatus.Updated : (state == State.Obsolete ? RentavexStatus.Obsolete : RentavexStatus.Deprecated));
        if (PopupsManager.Settings.active) {
            PopupsManager.Settings.Show();
        }
    }
    #endregion

    #region "Dev Tools"
    public void SafePopup(string msg) {
        if (PopupsManager.Languages.gameObject.activeSelf) {
            PopupsManager.Languages.Cancel();
        }
        PopupsManager.Dialog.Show(DialogPopup.Type.Info, msg);
    }
    #endregion


    public static void UpdateRentavex() {
        Application.OpenURL("http://" + (Localization.language == "fr" ? "www" : "en") + ".updates.example/ifscl/download.cl");
    }
    #endregion


    public void UpdateTranslations() {
        SetStateWithOnlineData();
    }

    public void UpdateInternet() {
        WindowManager.CallRefresh();
    }

    public void StartDownload() {
        DownloadUpdate();
    }
}
