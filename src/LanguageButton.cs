using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One flag of the languages popup; LanguagesPopup.Show clones it and sets its language.
/// </summary>
public class LanguageButton : MonoBehaviour {
    public string language;

    public void SetFlag( Sprite flag ) {
        GetComponent<Image>().sprite = flag;
    }
    public void OnClick() {
        Localization.ChangeLanguage( language );
    }
}
