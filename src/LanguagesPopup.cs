/*
 * Shows a row of flag buttons, one for each entry in Localization.languages, cloned from a
 * template prefab under flagsContainer, and widens the popup to fit the flags or the title. Show
 * hides the template after cloning, and Cancel destroys the clones and reactivates it, so the two
 * calls must alternate. GetFlag maps a language name to a sprite from the Flags resources.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguagesPopup : MonoBehaviour {
    public Text title;

    private Sprite flags;

    public RectTransform popup;
    public Transform flagsContainer;
    public GameObject prefab;
    public GameObject returnToSettings;
    public bool active {
        get {
            return gameObject.activeSelf;
        }
        set {
            gameObject.SetActive( value );
        }
    }
    public void Show() {
        active = true;
        foreach( string l in Localization.languages ) {
            GameObject go = Instantiate( prefab, flagsContainer );
            go.name = l;
            go.GetComponent<LanguageButton>().language = l;
            go.GetComponent<LanguageButton>().SetFlag( GetFlag( l ) );
        }
        // With 4 flags of preferred width 80 and a 200-wide title, the width is max(320, 240) + 30
        // = 350.
        float width = Mathf.Max( prefab.GetComponent<LayoutElement>().preferredWidth * Localization.languages.Count, title.GetComponent<RectTransform>().sizeDelta.x + 40 ) + 30;
        popup.sizeDelta = new Vector2( width, popup.sizeDelta.y );
        prefab.SetActive( false );
        // The back button appears only when the popup was opened from the settings language menu.
        returnToSettings.SetActive( PopupsManager.Settings.menuType == SettingsPopup.Menu.Languages );
        UpdateTranslations();
    }
    private void Update() {
        if( Input.GetKeyDown( KeyCode.Escape ) ) {
            Cancel();
        }
    }
    public void UpdateTranslations() {
        title.text = Localization.getPatchkit( "languageSelection" );
        returnToSettings.GetComponentInChildren<Text>().text = Localization.getPatchkit( "back" );
    }
    public void Cancel() {
        foreach( Transform t in flagsContainer.GetComponentsInChildren<Transform>() ) {
            if( t.gameObject != prefab && t != flagsContainer ) {
                Destroy( t.gameObject );
            }
        }
        prefab.SetActive( true );
        active = false;
    }
    public static Sprite GetFlag( string name ) {
        // Unknown names fall back to the "empty" sprite; if no sprite in Flags has a matching
        // name, the Flags resource itself is loaded.
        if( !Localization.languages.Contains( name ) ) {
            name = "empty";
        }
        foreach( var flag in Resources.LoadAll<Sprite>( "Flags" ) ) {
            if( flag.name == name ) {
                return flag;
            }
        }
        return (Sprite)Resources.Load( "Flags" );
    }
}
