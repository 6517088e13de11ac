/*
 * Shows a colored status badge for the Rentavex version check. Enable activates the object and
 * sets the icon sprite, localized label and background color for the given status, and hides the
 * badge for any status it does not handle. Clicking the badge opens the manager's updater popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class RentavexStatusIcon : MonoBehaviour {

    public Image icon;
    public Image background;
    public Text text;

    RentavexVersionManager manager;

    public void SetManager(RentavexVersionManager man) {
        manager = man;
    }

    public void Enable(RentavexStatus mode) {
        gameObject.SetActive(true);
        switch (mode) {
            case RentavexStatus.Updated:
                icon.sprite = Resources.Load<Sprite>("Tick");
                text.text = Localization.getPatchkit("rentavexUpdatedBTN", "");
                background.color = new Color32(92, 200, 9, 255);
                break;
            case RentavexStatus.Obsolete:
                icon.sprite = Resources.Load<Sprite>("Rentavex_Obsolete");
                text.text = Localization.getPatchkit("rentavexObsoleteBTN", "");
                background.color = new Color32(92, 9, 9, 255);
                break;
            case RentavexStatus.Deprecated:
                icon.sprite = Resources.Load<Sprite>("Rentavex_Deprecated");
                text.text = Localization.getPatchkit("rentavexDeprecatedBTN", "");
                background.color = new Color32(92, 9, 9, 255);
                break;
            // Any status other than the three listed hides the badge instead of leaving stale
            // content.
            default:
                Disable();
                break;
        }
    }

    public void Disable() {
        gameObject.SetActive(false);
    }

    public void OnClick() {
        // Without a manager from SetManager, the first one found in the scene is used and cached;
        // if none exists the click does nothing.
        if (!manager) {
            manager = FindObjectOfType<RentavexVersionManager>();
            if (!manager) {
                return;
            }
        }
        manager.UI.Show();
    }
}
