/*
 * Drives one reusable row of the settings popup. The popup calls Setup to give the row a label, a
 * kind and a value, and clicks go back to PopupsManager.Settings.Action before the popup rebuilds
 * its menu. The kind decides how RefreshUI draws the row: a plain Button is blue with no icon, a
 * Toggle shows a tick or an empty box in green or grey, and an Update shows a status icon. Setup
 * runs again on the same object at every menu rebuild.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SettingsButton : MonoBehaviour
{
    /// <summary>
    /// Slot number read by SettingsPopup.Action. The same id means a different option on each page,
    /// and 10 is the back button on subpages.
    /// </summary>
    public int id;

    public Text description;

    public Button button;
    public Image toggableImage;
    public ButtonType type;
    /// <summary>
    /// Only used by Toggle (1 on, 0 off) and Update (0, 1 or another status). Setup leaves it
    /// untouched for plain buttons.
    /// </summary>
    public int value;

    #region Colors

    /// <summary>
    /// Each set starts from Unity's default block, so the fields not set here keep their defaults.
    /// A new block is built on every read.
    /// </summary>
    private ColorBlock blueColors
    {
        get
        {
            ColorBlock block = ColorBlock.defaultColorBlock;
            block.normalColor = new Color32(12, 120, 135, 255);
            block.highlightedColor = new Color32(53, 172, 172, 255);
            block.pressedColor = new Color32(116, 221, 212, 255);
            block.disabledColor = new Color32(152, 152, 152, 255);
            return block;
        }
    }
    private ColorBlock redColors
    {
        get
        {
            ColorBlock block = ColorBlock.defaultColorBlock;
            block.normalColor = new Color32(92, 9, 9, 255);
            block.highlightedColor = new Color32(191, 70, 70, 255);
            block.pressedColor = new Color32(255, 70, 70, 255);
            block.disabledColor = new Color32(191, 70, 70, 128);
            return block;
        }
    }
    private ColorBlock greenColors
    {
        get
        {
            ColorBlock block = ColorBlock.defaultColorBlock;
            block.normalColor = new Color32(92, 200, 9, 255);
            block.highlightedColor = new Color32(157, 222, 9, 255);
            block.pressedColor = new Color32(174, 228, 132, 255);
            block.disabledColor = new Color32(157, 222, 9, 128);
            return block;
        }
    }
    private ColorBlock greyColors
    {
        get
        {
            ColorBlock block = ColorBlock.defaultColorBlock;
            block.normalColor = new Color32(70, 74, 75, 255);
            block.highlightedColor = new Color32(119, 126, 127, 255);
            block.pressedColor = new Color32(5, 9, 9, 255);
            block.disabledColor = new Color32(70, 74, 75, 128);
            return block;
        }
    }

    #endregion

    public void Setup(string text, ButtonType setType = ButtonType.Button, int setValue = -1, bool dependsOn = true)
    {
        description.text = text;
        type = setType;
        if (type != ButtonType.Button)
        {
            // A value of -1 means the kind's default: a Toggle starts on (1) and an Update starts
            // at 0, the tick state.
            if (setValue == -1)
                setValue = type == ButtonType.Toggle ? 1 : (type == ButtonType.Update ? 0 : -1);
            value = setValue;
        }
        button.interactable = dependsOn;
        // Setup runs on every menu rebuild, so listeners are cleared first. Without this, each
        // rebuild would add another OnClick and one click would fire it several times.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(OnClick);
        RefreshUI();
        gameObject.SetActive(true);
    }
    public void OnClick()
    {
        // The popup handles the click while value still holds the old state. The flip below only
        // changes this row until RefreshMenu runs Setup again from the stored settings.
        PopupsManager.Settings.Action(this, ActionType.Click);
        if (type == ButtonType.Toggle)
        {
            value = value == 0 ? 1 : 0;
        }
        RefreshUI();
        PopupsManager.Settings.RefreshMenu();
    }

    public void RefreshUI()
    {
        toggableImage.gameObject.SetActive(type != ButtonType.Button);
        // The label gets a -60 width delta while the icon is visible.
        description.GetComponent<RectTransform>().sizeDelta = new Vector2(type != ButtonType.Button ? -60f : 0f, 0f);
        var colors = ColorBlock.defaultColorBlock;
        if (type == ButtonType.Toggle)
        {
            if (value == 1)
            {
                toggableImage.sprite = Resources.Load<Sprite>("Tick");
                colors = greenColors;
            }
            else
            {
                toggableImage.sprite = Resources.Load<Sprite>("Empty");
                colors = greyColors;
            }
        }
        else if (type == ButtonType.Update)
        {
            // These values follow SettingsPopup's mapping: 0 is a green tick, 1 is the red
            // obsolete icon, and any other value is the red deprecated icon.
            if (value == 0)
            {
                toggableImage.sprite = Resources.Load<Sprite>("Tick");
                colors = greenColors;
            }
            else if (value == 1)
            {
                toggableImage.sprite = Resources.Load<Sprite>("Rentavex_Obsolete");
                colors = redColors;
            }
            else
            {
                toggableImage.sprite = Resources.Load<Sprite>("Rentavex_Deprecated");
                colors = redColors;
            }
        }
        else
        {
            toggableImage.sprite = null;
            colors = blueColors;
        }
        button.colors = colors;
    }
    public enum ButtonType { Button, Toggle, Update }
    public enum ActionType { Initialize, Click }
}
