/*
 * Holds the colors, label key, click event and interactability for one dialog button, and Setup
 * copies them onto a Button cloned by DialogPopup. The class is Serializable, so Unity can store
 * its fields.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[System.Serializable]
public class OptionButton {
    public enum TextMode {
        DoNotModify,
        FirstToUpper,
        ToUpper,
        ToLower
    }
    public string textID;

    public Color NormalColor;
    public Color HighlightedColor;
    public Color PressedColor;
    public Color DisabledColor;
    public Button.ButtonClickedEvent action;
    public TextMode textMode;
    public bool interactable = true;
    public Button assignedButton;

    /// <summary>
    /// Passing a bool as the seventh argument picks this overload, which always uses FirstToUpper.
    /// </summary>
    public OptionButton( string _textID, Color _NormalColor, Color _HighlightedColor, Color _PressedColor, Color _DisabledColor, Button.ButtonClickedEvent _action, bool _interactable ) {
        textID = _textID;
        NormalColor = _NormalColor;
        HighlightedColor = _HighlightedColor;
        PressedColor = _PressedColor;
        DisabledColor = _DisabledColor;
        action = _action;
        textMode = TextMode.FirstToUpper;
        interactable = _interactable;
    }
    public OptionButton( string _textID, Color _NormalColor, Color _HighlightedColor, Color _PressedColor, Color _DisabledColor, Button.ButtonClickedEvent _action, TextMode _textMode = TextMode.FirstToUpper, bool _interactable = true ) {
        textID = _textID;
        NormalColor = _NormalColor;
        HighlightedColor = _HighlightedColor;
        PressedColor = _PressedColor;
        DisabledColor = _DisabledColor;
        action = _action;
        textMode = _textMode;
        interactable = _interactable;
    }
    /// <summary>
    /// Starts from the default color block, so fade duration and color multiplier keep their
    /// defaults; the button's whole onClick is replaced by action.
    /// </summary>
    public void Setup( Button b ) {
        Text t = b.gameObject.GetComponentInChildren<Text>();
        ColorBlock c = ColorBlock.defaultColorBlock;
        c.normalColor = NormalColor;
        c.highlightedColor = HighlightedColor;
        c.pressedColor = PressedColor;
        c.disabledColor = DisabledColor;
        b.colors = c;
        b.onClick = action;
        string text = string.Empty;
        // The label is looked up as a table key first, then as an "untranslated_" literal, and
        // otherwise becomes "NF:" plus the ID; with FirstToUpper an unknown "foo" shows as
        // "Nf:foo".
        if( !string.IsNullOrEmpty( textID ) && Patchkit.Instance.rowIDs.Contains( textID ) ) {
            text = Localization.getPatchkit( textID );
        }
        else if( !string.IsNullOrEmpty( textID ) && textID.StartsWith( "untranslated_" ) ) {
            text = textID.Substring( 13 );
        }
        else {
            text = "NF:" + textID;
        }
        switch( textMode ) {
            case TextMode.FirstToUpper:
                t.text = text.FirstToUpper();
                break;
            case TextMode.ToUpper:
                t.text = text.ToUpper();
                break;
            case TextMode.ToLower:
                t.text = text.ToLower();
                break;
            case TextMode.DoNotModify:
            default:
                t.text = text;
                break;
        }
        b.interactable = interactable;
        // Remembers the last button this entry was applied to.
        assignedButton = b;
    }
}
