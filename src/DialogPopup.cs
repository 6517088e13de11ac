/*
 * Runs one modal dialog whose text comes from localization IDs and whose buttons are rebuilt on
 * each call. The typed Show picks IDs, colored OptionButton entries and an Enter action for each
 * Type, then passes them to the string-based Show. That Show stores the state, appends the
 * optional Cancel and OK buttons, and calls UpdateTranslations to fill the texts and clone one
 * buttonPrefab per option before sizing the window to fit. Every event built by CreateButtonAction
 * runs Cancel before its own action. Update maps Escape to Cancel and Enter to enterAction, and
 * Cancel clears the IDs that isActive reads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class DialogPopup : MonoBehaviour {
    /// <summary>
    /// Selects a preset in the typed Show; Nothing and any unlisted value only log a warning.
    /// </summary>
    public enum Type {
        Nothing,
        QuitDownload,
        QuitInstall,
        Uninstall,
        CancelDownload,
        CancelInstall,
        InstallFinish,
        UninstallFinish,
        WaitCloseGame,
        Obsolete,
        Deprecated,
        Info
    }
    public RectTransform window;
    public Text title;
    public Text descr;
    public Transform buttonsContainer;
    public GameObject buttonPrefab;
    public Button closeButton;
    /// <summary>
    /// Each ID is either a localization key or literal text prefixed with "untranslated_", and
    /// UpdateTranslations resolves it; Cancel clears both.
    /// </summary>
    private string titleID;
    private string descrID;
    /// <summary>
    /// Rebuilt by each string-based Show and invoked by Update on Return or keypad Enter.
    /// </summary>
    private UnityEvent enterAction;

    /// <summary>
    /// Button entries in display order: preset buttons first, then Cancel, then OK when those are
    /// requested.
    /// </summary>
    private List<OptionButton> options = new List<OptionButton>();

    /// <summary>
    /// True from a Show that sets a non-empty description ID until the next Cancel; it does not
    /// read the GameObject's active state.
    /// </summary>
    public bool isActive {
        get {
            return !string.IsNullOrEmpty(descrID);
        }
    }

    /// <summary>
    /// Shortcut for presets that need an action but no info text.
    /// </summary>
    public void Show( Type type, UnityAction action ) {
        Show( type, string.Empty, action );
    }
    /// <summary>
    /// Uninstall, CancelDownload/CancelInstall and InstallFinish/UninstallFinish log a warning and
    /// show nothing when action is null; Info instead needs a non-empty infoDescr.
    /// </summary>
    public void Show( Type type, string infoDescr = "", UnityAction action = null ) {
        switch( type ) {
            case Type.QuitDownload:
            case Type.QuitInstall:
                // The quit button closes the popup and then calls WindowManager.CloseConfirmed;
                // hasCancel adds a Cancel button after it, and Enter only closes.
                Show(
                    ( type == Type.QuitDownload ) ? "quitDownloadingMSG" : "quitInstallingMSG",
                    "quitQuestion",
                    new List<OptionButton> {
                        new OptionButton(
                            "quit",
                            new Color32( 135, 12, 12, 255 ),    // normal color
                            new Color32( 173, 53, 53, 255 ),    // highlighted color
                            new Color32( 221, 116, 116, 255 ),  // pressedColor color
                            new Color32( 152, 152, 152, 255 ),  // disabledColor color
                            CreateButtonAction(WindowManager.CloseConfirmed),
                            OptionButton.TextMode.FirstToUpper
                        )
                    },
                    true,
                    false,
                    Cancel
                );
                break;
            case Type.Uninstall:
                if( action == null ) {
                    Debug.LogWarning( "DialogPopup.Show(Type type,string infoDescr = \"\",UnityAction action = null) error: \"type\" is \"Uninstall\" and no action argument is provided" );
                }
                else {
                    // The action is both the uninstall button's handler and the Enter action, so
                    // Enter also closes through the extra Cancel listener; hasCancel adds a Cancel
                    // button.
                    Show(
                        "uninstallCheck",
                        "uninstall",
                        new List<OptionButton> {
                            new OptionButton(
                                "uninstall",
                                new Color32( 135, 12, 12, 255 ),    // normal color
                                new Color32( 173, 53, 53, 255 ),    // highlighted color
                                new Color32( 221, 116, 116, 255 ),  // pressedColor color
                                new Color32( 152, 152, 152, 255 ),  // disabledColor color
                                CreateButtonAction(action),
                                OptionButton.TextMode.FirstToUpper
                            )
                        },
                        true,
                        false,
                        action
                    );
                }
                break;
            case Type.CancelDownload:
            case Type.CancelInstall:
                if( action == null ) {
                    Debug.LogWarning( "DialogPopup.Show(Type type,string infoDescr = \"\",UnityAction action = null) error: \"type\" is \"" + type + "\" and no action argument is provided" );
                }
                else {
                    // Two explicit buttons and hasCancel false give exactly two buttons: yes runs
                    // Cancel then action, and no only runs Cancel.
                    Show(
                        ( type == Type.CancelDownload ) ? "cancelDownload" : "cancelInstall",
                        "cancel",
                        new List<OptionButton> {
                            new OptionButton(
                                "yes",
                                new Color32( 135, 12, 12, 255 ),    // normal color
                                new Color32( 173, 53, 53, 255 ),    // highlighted color
                                new Color32( 221, 116, 116, 255 ),  // pressedColor color
                                new Color32( 152, 152, 152, 255 ),  // disabledColor color
                                CreateButtonAction(action),
                                OptionButton.TextMode.FirstToUpper
                            ),
                            new OptionButton(
                                "no",
                                new Color32( 12, 120, 135, 255 ),   // normal color
                                new Color32( 53, 172, 173, 255 ),   // highlighted color
                                new Color32( 116, 221, 212, 255 ),  // pressedColor color
                                new Color32( 152, 152, 152, 255 ),  // disabledColor color
                                CreateButtonAction(Cancel),
                                OptionButton.TextMode.FirstToUpper
                            )
                        },
                        false,
                        false,
                        Cancel
                    );
                }
                break;
            case Type.InstallFinish:
            case Type.UninstallFinish:
                if( action == null ) {
                    Debug.LogWarning( "DialogPopup.Show(Type type,string infoDescr = \"\",UnityAction action = null) error: \"type\" is \"" + type + "\" and no action argument is provided" );
                }
                else {
                    // InstallFinish gets one button labelled with the "cancel" key that runs
                    // action; UninstallFinish gets no preset button, but hasCancel gives it the
                    // standard Cancel. Both use action as the Enter action.
                    Show(
                        ( type == Type.InstallFinish ) ? "installFinish" : "uninstallFinish",
                        ( type == Type.InstallFinish ) ? "update" : "uninstall",
                        new List<OptionButton>(
                            ( type == Type.InstallFinish ) ? new OptionButton[] {
                                new OptionButton(
                                    "cancel",
                                    new Color32( 135, 12, 12, 255 ),    // normal color
                                    new Color32( 173, 53, 53, 255 ),    // highlighted color
                                    new Color32( 221, 116, 116, 255 ),  // pressedColor color
                                    new Color32( 152, 152, 152, 255 ),  // disabledColor color
                                    CreateButtonAction(action),
                                    OptionButton.TextMode.FirstToUpper
                                )
                            } : new OptionButton[0]
                        ),
                        ( type == Type.UninstallFinish ),
                        false,
                        action
                    );
                }
                break;
            case Type.WaitCloseGame:
                // Passing a bool as the seventh argument picks the OptionButton overload that
                // builds a non-interactable button with no action; with a null Enter action,
                // Return does nothing.
                Show(
                    "waitingCloseGame",
                    ( type == Type.InstallFinish ) ? "update" : "uninstall",
                    new List<OptionButton> {
                        new OptionButton(
                            "cancel",
                            new Color32( 12, 120, 135, 255 ),   // normal color
                            new Color32( 53, 172, 173, 255 ),   // highlighted color
                            new Color32( 116, 221, 212, 255 ),  // pressedColor color
                            new Color32( 152, 152, 152, 255 ),  // disabledColor color
                            null,
                            false
                        )
                    },
                    false,
                    false,
                    null
                );
                // This runs after the inner Show has re-enabled the close button, so Escape cannot
                // dismiss this wait dialog.
                closeButton.gameObject.SetActive( false );
                break;
            case Type.Obsolete:
            case Type.Deprecated:
                // The update button closes the dialog and then calls
                // RentavexVersionManager.UpdateRentavex; hasAccept appends an OK button that only
                // closes.
                Show(
                    ( type == Type.Obsolete ) ? "rentavexObsolete" : "rentavexDeprecated",
                    string.Empty,
                    new List<OptionButton> {
                        new OptionButton(
                            "update",
                            new Color32( 12, 135, 27, 255 ),    // normal color
                            new Color32( 53, 173, 58, 255 ),    // highlighted color
                            new Color32( 116, 221, 128, 255 ),  // pressedColor color
                            new Color32( 152, 152, 152, 255 ),  // disabledColor color
                            CreateButtonAction(RentavexVersionManager.UpdateRentavex),
                            OptionButton.TextMode.FirstToUpper
                        )
                    },
                    false,
                    true,
                    Cancel
                );
                break;
            case Type.Info:
                if( infoDescr == string.Empty ) {
                    Debug.LogWarning( "DialogPopup.Show(Type type,string infoDescr = \"\",UnityAction action = null) error: \"type\" is \"Info\" and no information is provided on infoDescr" );
                }
                else {
                    // infoDescr becomes the description key or "untranslated_" text, with no title
                    // and a single OK button.
                    Show(
                        infoDescr,
                        string.Empty,
                        null,
                        false,
                        true,
                        Cancel
                    );
                }
                break;
            case Type.Nothing:
            default:
                Debug.LogWarning( "DialogPopup.Show(Type type) error: \"type\" argument is invalid: " + type );
                break;
        }
    }
    /// <summary>
    /// The passed list is stored, and the Cancel and OK entries are added to that same list.
    /// </summary>
    public void Show( string _descrID, string _titleID = "", List<OptionButton> _options = null, bool hasCancel = false, bool hasAccept = false, UnityAction _enterAction = null ) {
        gameObject.SetActive( true );
        titleID = _titleID;
        descrID = _descrID;
        options = _options;
        if( options == null )
            options = new List<OptionButton>();
        if( hasCancel ) {
            options.Add(
                new OptionButton(
                    "cancel",
                    new Color32( 12, 120, 135, 255 ),   // normal color
                    new Color32( 53, 172, 173, 255 ),   // highlighted color
                    new Color32( 116, 221, 212, 255 ),  // pressedColor color
                    new Color32( 152, 152, 152, 255 ),  // disabledColor color
                    CreateButtonAction(Cancel),
                    OptionButton.TextMode.FirstToUpper
                )
            );
        }
        if( hasAccept ) {
            options.Add(
                new OptionButton(
                    "ok",
                    new Color32( 12, 120, 135, 255 ),   // normal color
                    new Color32( 53, 172, 173, 255 ),   // highlighted color
                    new Color32( 116, 221, 212, 255 ),  // pressedColor color
                    new Color32( 152, 152, 152, 255 ),  // disabledColor color
                    CreateButtonAction(Cancel),
                    OptionButton.TextMode.ToUpper
                )
            );
        }
        // A fresh event on each call drops the listeners of the previous dialog.
        enterAction = new UnityEvent();
        if( _enterAction != null ) {
            enterAction.AddListener( _enterAction );
            // Delegate inequality compares target and method, so passing Cancel itself does not
            // register it twice; any other action gets Cancel after it, which makes Enter close
            // the dialog.
            if( _enterAction != new UnityAction( Cancel ) ) {
                enterAction.AddListener( Cancel );
            }
        }
        // Must run before sizing, because it sets the texts whose heights are measured below; it
        // calls Cancel when the description ID resolves to nothing.
        UpdateTranslations();
        // Width always counts at least two button slots: one option, 100-wide buttons and spacing
        // 10 give 130.2 + 2*100 + 1*10 = 340.2.
        window.sizeDelta = new Vector2(
            130.2f + Mathf.Max( options.Count, 2 ) * buttonPrefab.GetComponent<RectTransform>().sizeDelta.x + ( Mathf.Max( options.Count, 2 ) - 1 ) * buttonsContainer.GetComponent<HorizontalLayoutGroup>().spacing,
            window.sizeDelta.y
        );
        // Forces a layout pass so that preferredHeight below reflects the texts wrapped at the new
        // width.
        Canvas.ForceUpdateCanvases();
        // A 24-high title gives titleHeights 44, so the height is at least 100; a description with
        // preferred height 80 and sizeDelta.y -40 gives 80 + 40 + 44 = 164.
        float titleHeights = ( title.gameObject.activeSelf ) ? 20f + title.preferredHeight : 0 ;
        window.sizeDelta = new Vector2( window.sizeDelta.x, Mathf.Max( 56f + titleHeights, -descr.GetComponent<RectTransform>().sizeDelta.y + descr.preferredHeight + titleHeights ) );
        title.GetComponent<RectTransform>().sizeDelta = new Vector2( title.GetComponent<RectTransform>().sizeDelta.x, title.preferredHeight );
        // Every Show turns the close button back on, and presets hide it afterwards where needed.
        closeButton.gameObject.SetActive( true );
    }
    private void Update() {
        if( Input.GetKeyDown( KeyCode.Escape ) && closeButton.gameObject.activeSelf ) {
            Cancel();
        }
        if( Input.GetKeyDown( KeyCode.Return ) || Input.GetKeyDown( KeyCode.KeypadEnter ) ) {
            enterAction.Invoke();
        }
    }
    /// <summary>
    /// Each ID is looked up in Patchkit.Instance.rowIDs first, then as an "untranslated_" literal,
    /// where Substring(13) strips the 13-character prefix: "untranslated_Hello" shows "Hello".
    /// </summary>
    public void UpdateTranslations() {
        if( !string.IsNullOrEmpty( titleID ) && Patchkit.Instance.rowIDs.Contains( titleID ) ) {
            title.text = Localization.getPatchkit( titleID ).ToUpper();
            title.gameObject.SetActive( true );
        }
        else if( !string.IsNullOrEmpty( titleID ) && titleID.StartsWith( "untranslated_" ) ) {
            title.text = titleID.Substring( 13 );
            title.gameObject.SetActive( true );
        }
        else {
            title.gameObject.SetActive( false );
        }
        if( !string.IsNullOrEmpty( descrID ) && Patchkit.Instance.rowIDs.Contains( descrID ) ) {
            descr.text = Localization.getPatchkit( descrID );
        }
        else if( !string.IsNullOrEmpty( descrID ) && descrID.StartsWith( "untranslated_" ) ) {
            descr.text = descrID.Substring( 13 );
        }
        else {
            // A description that resolves to nothing closes the dialog and skips the button
            // rebuild.
            descr.text = string.Empty;
            Cancel();
            return;
        }
        HorizontalLayoutGroup h = buttonsContainer.GetComponent<HorizontalLayoutGroup>();
        // The layout group stays off while old buttons are destroyed and new ones added, and is
        // turned back on once all are in place.
        h.enabled = false;
        foreach( Transform t in buttonsContainer.GetComponentsInChildren<Transform>() ) {
            // Keeps the container and the template prefab, and destroys every other transform
            // found under the container.
            if( t != buttonsContainer && t != buttonPrefab.transform ) {
                Destroy( t.gameObject );
            }
        }
        foreach( var option in options ) {
            // Each clone is named after its text ID and activated after Setup has applied its
            // colors, click event, label and interactability.
            GameObject g = Instantiate( buttonPrefab, buttonsContainer );
            g.name = option.textID;
            Button b = g.GetComponent<Button>();
            option.Setup( b );
            g.SetActive( true );
        }
        h.enabled = true;
    }

    /// <summary>
    /// Clearing descrID makes isActive false; the object is hidden, not destroyed, and enterAction
    /// is left as it is.
    /// </summary>
    public void Cancel() {
        titleID = string.Empty;
        descrID = string.Empty;
        options = new List<OptionButton>();
        gameObject.SetActive( false );
    }
    /// <summary>
    /// Cancel is added first, so the dialog closes before action runs; a null action yields an
    /// event that only closes.
    /// </summary>
    public Button.ButtonClickedEvent CreateButtonAction( UnityAction action ) {
        return new Button.ButtonClickedEvent().CreateEvent( Cancel ).CreateEvent( action );
    }
}
public static class Extensions {
    /// <summary>
    /// Needs at least one character, since Substring(0, 1) throws on an empty string; "hELLO"
    /// becomes "Hello".
    /// </summary>
    public static string FirstToUpper( this string str ) {
        return str.Substring( 0, 1 ).ToUpper() + str.Substring( 1 ).ToLower();
    }
    /// <summary>
    /// Removing before adding keeps a listener from being registered twice, and null is skipped;
    /// the same event is returned so calls can chain.
    /// </summary>
    public static Button.ButtonClickedEvent CreateEvent( this Button.ButtonClickedEvent e, UnityAction a ) {
        if( a != null ) {
            e.RemoveListener( a );
            e.AddListener( a );
        }
        return e;
    }
}
