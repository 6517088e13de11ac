/*
 * Asks for a password on behalf of an UpdaterManager and hands the typed text to its PassCheck.
 * Check clears errored and hides the popup before that call, so a Show(..., true) made during
 * PassCheck marks the failure and the popup reopens with the error text; otherwise the caller is
 * dropped. Escape goes through a confirmation dialog before CancelPassword is called.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class PasswordPopup : MonoBehaviour {
    public Text prompt;
    public Text checkText;
    public InputField inputField;
    public Button okButton;
    public Text okText;
    private UpdaterManager caller;
    private bool errored = false;
    public void Show( UpdaterManager calledFrom, bool error = false ) {
        gameObject.SetActive( true );
        caller = calledFrom;
        UpdateTranslations();
        inputField.text = string.Empty;
        if( error ) {
            checkText.text = Localization.getPatchkit( "passwordErr" );
        }
        else {
            checkText.text = string.Empty;
        }
        errored = error;
        EventSystem.current.SetSelectedGameObject( inputField.gameObject );
    }
    private void Update() {
        if( Input.GetKeyDown( KeyCode.Return ) || Input.GetKeyDown( KeyCode.KeypadEnter ) ) {
            // Enter is ignored while the field is empty, matching RefreshOk, which disables OK in
            // that case.
            if( inputField.text != string.Empty ) {
                Check();
            }
        }
        if( Input.GetKeyDown( KeyCode.Escape ) ) {
            Cancel();
        }
    }
    public void UpdateTranslations() {
        prompt.text = Localization.getPatchkit( "passwordAsk" );
        okText.text = Localization.getPatchkit( "passwordCheck" );
    }
    public void RefreshOk( string input ) {
        okButton.interactable = input != string.Empty;
    }
    public void Check() {
        errored = false;
        gameObject.SetActive( false );
        caller.PassCheck( inputField.text );
        if( errored ) {
            gameObject.SetActive( true );
            EventSystem.current.SetSelectedGameObject( inputField.gameObject );
        }
        else {
            caller = null;
        }
    }
    public void Cancel() {
        // Confirming runs the dialog's Cancel first and then CancelConfirmed.
        PopupsManager.Dialog.Show( DialogPopup.Type.CancelInstall, CancelConfirmed );
    }
    public void CancelConfirmed() {
        // Needs the caller set by Show, which is cleared afterwards.
        caller.CancelPassword();
        caller = null;
        gameObject.SetActive( false );
    }
}
