/*
 * Keeps the last awakened PopupsManager as a static instance and exposes its popups through static
 * properties that return null until Awake has run. SelfUpdaterUI is a status window for
 * RentavexVersionManager. On every frame it reads the manager's state, writes the matching status
 * text and progress, and decides which buttons to show, including a refresh button that appears
 * after a five-second wait without connection. Its button handlers forward to the manager.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using DG.Tweening;
using Ionic.Zip;

public class PopupsManager : MonoBehaviour {
    /// <summary>
    /// Set in Awake; a later PopupsManager replaces it.
    /// </summary>
    public static PopupsManager Instance;
    public PasswordPopup password;
    public LanguagesPopup languages;
    public DialogPopup dialog;
    public SelfUpdaterUI selfUpdater;
    public SettingsPopup settings;
    void Awake() {
        Instance = this;
    }
    public static PasswordPopup Password {
        get {
            if( Instance != null ) {
                return Instance.password;
            }
            return null;
        }
    }
    public static LanguagesPopup Languages {
        get {
            if( Instance != null ) {
                return Instance.languages;
            }
            return null;
        }
    }
    public static DialogPopup Dialog {
        get {
            if( Instance != null ) {
                return Instance.dialog;
            }
            return null;
        }
    }
    public static SelfUpdaterUI SelfUpdater {
        get {
            if( Instance != null ) {
                return Instance.selfUpdater;
            }
            return null;
        }
    }
    public static SettingsPopup Settings {
        get {
            if( Instance != null ) {
                return Instance.settings;
            }
            return null;
        }
    }
}
public class SelfUpdaterUI : MonoBehaviour {
    [System.Serializable]
    public class Buttons {
        [System.Serializable]
        public class OptionButton {
            public Button button;
            public Text text;
            public bool active {
                get {
                    return button.gameObject.activeSelf;
                }
                set {
                    button.gameObject.SetActive( value );
                }
            }
            public string Text {
                get {
                    return text.text;
                }
                set {
                    text.text = value;
                }
            }
        }
        public OptionButton update;
        public OptionButton repair;
        public OptionButton refresh;
        public OptionButton cancel;
        public OptionButton install;
    }

    public Text title;
    public Text statusText;
    public Image progressBar;
    public Button closeButton;
    public Buttons buttons;

    /// <summary>
    /// Seconds left before the refresh button appears in the NoConnexion state; it is reset to 5
    /// when the button appears or the state changes.
    /// </summary>
    public float refreshCountdown = 5;
    /// <summary>
    /// Percent view of the bar's fill: setting 45 gives fillAmount 0.45, and reading 0.45 back
    /// gives 45.
    /// </summary>
    public float downloadPercentage {
        get {
            return progressBar.fillAmount * 100;
        }
        set {
            progressBar.fillAmount = value / 100;
        }
    }
    /// <summary>
    /// Uses Unity's object truth test, so a destroyed instance also yields null.
    /// </summary>
    public RentavexVersionManager manager {
        get {
            if( RentavexVersionManager.instance ) {
                return RentavexVersionManager.instance;
            }
            else {
                return null;
            }
        }
    }
    /// <summary>
    /// Reads and writes go straight to the manager, so the manager must exist.
    /// </summary>
    public RentavexVersionManager.State state {
        get {
            return manager.state;
        }
        set {
            manager.state = value;
        }
    }
    public bool isActive {
        get {
            return gameObject.activeSelf;
        }
        set {
            gameObject.SetActive( value );
        }
    }
    public void Show() {
        gameObject.SetActive( true );
        UpdateTranslations();
    }
    /// <summary>
    /// The state is polled on every frame, so the status text follows the manager without events.
    /// </summary>
    private void Update() {
        bool inCooldown = true;
        if( Input.GetKeyDown( KeyCode.Escape ) && inCooldown ) {
            Cancel();
        }
        closeButton.gameObject.SetActive( inCooldown );
        bool isPublic = true;
        switch( state ) {
            case RentavexVersionManager.State.NoConnexion:
                statusText.text = Localization.getPatchkit( "noConnexion" );
                downloadPercentage = 0;
                break;
            case RentavexVersionManager.State.Connecting:
                statusText.text = Localization.getPatchkit( "connecting" );
                downloadPercentage = 0;
                break;
            case RentavexVersionManager.State.Updated:
                // {cur} is replaced by the current version's niceNumber text.
                statusText.text = Localization.getPatchkit( "rentavexUpdated" ).Replace( "{cur}", manager.currentVersion.niceNumber( isPublic ) );
                downloadPercentage = 100;
                break;
            case RentavexVersionManager.State.Unsupported:
            case RentavexVersionManager.State.Obsolete:
                // Example with Obsolete state and 12.345 total MB: the key is "rentavexObsolete"
                // and the size shows as " (12.3 MB)"; a size of 0 or less is left out.
                statusText.text = Localization.getPatchkit( "rentavex" + state ) + "\n" + Localization.getPatchkit( "obsoleteCurLat" ).Replace( "{cur}", manager.currentVersion.niceNumber( isPublic ) ).Replace( "{lat}", manager.onlineVersion.niceNumber( isPublic ) ) + (
                    (
                        manager.totalMBytes > 0
                    )
                    ? (
                        " (" + string.Format( "{0:0.0}", manager.totalMBytes ) + " MB)" 
                    )
                    : string.Empty
                );
                downloadPercentage = 0;
                break;
            // Any other state hides the window; Cancel goes ahead because the close button was
            // activated just above.
            default:
                Cancel();
                break;
        }
        // The countdown runs only while the refresh button is hidden. Starting at 5 and losing
        // each frame's delta time, it drops below 0 after about five seconds. The button then
        // appears, the count resets, and the button stays until the state changes.
        if( state == RentavexVersionManager.State.NoConnexion ) {
            if( !buttons.refresh.active ) {
                if( refreshCountdown < 0f ) {
                    buttons.refresh.active = true;
                    refreshCountdown = 5f;
                }
                else {
                    buttons.refresh.active = false;
                    refreshCountdown -= Time.deltaTime;
                }
            }
        }
        else {
            buttons.refresh.active = false;
            refreshCountdown = 5f;
        }
        // Update is offered only for Obsolete or Unsupported and repair only for Updated, both
        // only with a non-empty update URL; cancel and install stay hidden here.
        buttons.update.active = ( state == RentavexVersionManager.State.Obsolete || state == RentavexVersionManager.State.Unsupported ) && !string.IsNullOrEmpty( manager.updateURL );
        buttons.repair.active = state == RentavexVersionManager.State.Updated && !string.IsNullOrEmpty( manager.updateURL );
        buttons.cancel.active = false;
        buttons.install.active = false;
    }
    /// <summary>
    /// The status text is cleared here and refilled by the next Update.
    /// </summary>
    public void UpdateTranslations() {
        title.text = Localization.getPatchkit( "rentavexSelfUpdater" ).ToUpper();
        statusText.text = string.Empty;
        buttons.refresh.Text = Localization.getPatchkit( "refresh" ).FirstToUpper();
        buttons.update.Text = Localization.getPatchkit( "update" ).ToUpper();
        buttons.repair.Text = Localization.getPatchkit( "repair" ).FirstToUpper();
        buttons.cancel.Text = Localization.getPatchkit( "cancel" ).FirstToUpper();
        buttons.install.Text = Localization.getPatchkit( "install" ).ToUpper();
    }
    /// <summary>
    /// Does nothing while the close button is hidden.
    /// </summary>
    public void Cancel() {
        if( !closeButton.gameObject.activeSelf ) {
            return;
        }
        gameObject.SetActive( false );
    }
    public void Refresh() {
        manager.Refresh();
    }
    public void StartUpdate() {
        manager.StartDownload();
    }
    /// <summary>
    /// Only logs a warning; no install runs.
    /// </summary>
    public void Install() {
        Debug.LogWarning( "Installing not available on current platform. Shouldn't have triggered." );
    }
}
