/*
 * Runs a settings popup that reuses one pool of SettingsButton children, collected in Awake, for
 * every menu page. InstantiateMenuType hides all buttons and sends each one an Initialize through
 * Action. Action picks by page and button id and calls Setup only for the ids that page uses, so
 * the rest stay hidden. Clicks also go through Action: they flip a stored setting or switch page,
 * and RefreshMenu rebuilds the current page from the stored values. The Languages and
 * RentavexUpdater pages make this popup transparent behind another window, and Update returns to
 * the main page once that window closes.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class SettingsPopup : MonoBehaviour
{
    /// <summary>
    /// Awake fills this list with inactive children included, since each rebuild deactivates the
    /// buttons a page does not use.
    /// </summary>
    [HideInInspector] public List<SettingsButton> buttons = new List<SettingsButton>();

    /// <summary>
    /// The page now shown. Action, Update and Back all branch on it.
    /// </summary>
    public Menu menuType;

    public Text title;

    public RectTransform popup;
    public VerticalLayoutGroup buttonsContainer;

    public DataPrivacyButton premadeDataPrivacy;

    private CanvasGroup _cg;

    /// <summary>
    /// Reads as shown only at full alpha. Setting it also sets blocksRaycasts, so a transparent
    /// popup does not take clicks meant for the window shown over it.
    /// </summary>
    private bool cgEnabled
    {
        get { return cg.alpha == 1; }
        set { cg.alpha = value ? 1 : 0; cg.blocksRaycasts = value; }
    }
    public bool active
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }
    public DiscordRichPresence DRPC
    {
        get { return DiscordRichPresence.instance; }
    }
    /// <summary>
    /// GetComponent runs only while the cached reference is null; later reads return the cached
    /// CanvasGroup.
    /// </summary>
    private CanvasGroup cg
    {
        get
        {
            if (_cg == null)
                _cg = GetComponent<CanvasGroup>();
            return _cg;
        }
    }

    void Awake()
    {
        buttons.AddRange(GetComponentsInChildren<SettingsButton>(true));
    }

    /// <summary>
    /// Always opens at the main Settings page, whatever page the popup was left on.
    /// </summary>
    public void Show()
    {
        active = true;
        InstantiateMenuType(Menu.Settings);
    }

    public void CheckPopupSize()
    {
        // Forces a layout pass so preferredHeight counts the buttons just shown or hidden in this
        // same frame.
        Canvas.ForceUpdateCanvases();
        // Container height plus 75, never below 150. For example, 300 gives 375, and 50 gives
        // max(125, 150) = 150.
        float height = Mathf.Max(buttonsContainer.preferredHeight + 75f, 150f);
        popup.sizeDelta = new Vector2(popup.sizeDelta.x, height);
    }
    public void RefreshMenu()
    {
        InstantiateMenuType(menuType);
    }
    public void InstantiateMenuType(Menu type)
    {
        menuType = type;
        UpdateTitle();
        // Each button is hidden before its Initialize. Setup shows it again, so only the ids the
        // page handles end up visible.
        foreach (SettingsButton b in buttons)
        {
            b.gameObject.SetActive(false);
            Action(b, SettingsButton.ActionType.Initialize);
        }

        // These two pages hand control to another window. This popup stays active but turns
        // transparent and non-clickable, and Update watches for that window to close.
        if (menuType == Menu.Languages)
        {
            cgEnabled = false;
            PopupsManager.Languages.Show();
        }
        else if (menuType == Menu.RentavexUpdater)
        {
            cgEnabled = false;
            RentavexVersionManager.instance.UI.Show();
        }
        else
        {
            cgEnabled = true;
        }

        CheckPopupSize();
    }
    /// <summary>
    /// One handler covers both setting up and clicking every button, chosen by page and then by id.
    /// An id the page does not list gets no Setup and stays hidden.
    /// </summary>
    public void Action(SettingsButton button, SettingsButton.ActionType action)
    {
        switch (menuType)
        {
            case Menu.Settings: // Should not go above 5 items
                switch (button.id)
                {
                    case 0:
                        switch (action)
                        {
                            case SettingsButton.ActionType.Initialize:
                                var state = RentavexVersionManager.instance.state;
                                int value = -1;
                                // Maps the updater state to Update icon values: Updated 0,
                                // Obsolete 1, Unsupported 2. Any other state leaves -1, which
                                // makes the row a plain Button.
                                if (state == RentavexVersionManager.State.Updated)
                                    value = 0;
                                else if (state == RentavexVersionManager.State.Obsolete)
                                    value = 1;
                                else if (state == RentavexVersionManager.State.Unsupported)
                                    value = 2;
                                button.Setup(Localization.getPatchkit("rentavexSelfUpdater"), value == -1 ? SettingsButton.ButtonType.Button : SettingsButton.ButtonType.Update, value, true);
                                break;
                            case SettingsButton.ActionType.Click:
                                InstantiateMenuType(Menu.RentavexUpdater);
                                break;
                        }
                        break;
                    case 1:
                        switch (action)
                        {
                            case SettingsButton.ActionType.Initialize:
                                button.Setup(Localization.getPatchkit("discordRPC"), SettingsButton.ButtonType.Button);
                                break;
                            case SettingsButton.ActionType.Click:
                                InstantiateMenuType(Menu.DiscordRPC);
                                break;
                        }
                        break;
                    case 2:
                        switch (action)
                        {
                            case SettingsButton.ActionType.Initialize:
                                button.Setup(Localization.getPatchkit("languageSelection").FirstToUpper());
                                break;
                            case SettingsButton.ActionType.Click:
                                InstantiateMenuType(Menu.Languages);
                                break;
                        }
                        break;
                    case 3:
                        switch (action)
                        {
                            case SettingsButton.ActionType.Initialize:
                                // The toggle value mirrors the stored flag. A click flips the
                                // flag, and the rebuild started by SettingsButton.OnClick redraws
                                // the tick from it.
                                button.Setup(Localization.getPatchkit("closeAfterPlay"), SettingsButton.ButtonType.Toggle, WindowManager.closeAfterPlay ? 1 : 0);
                                break;
                            case SettingsButton.ActionType.Click:
                                WindowManager.closeAfterPlay = !WindowManager.closeAfterPlay;
                                break;
                        }
                        break;
                    case 4:
                        switch (action)
                        {
                            case SettingsButton.ActionType.Initialize:
                                button.Setup(Localization.getPatchkit("autoRefresh"), SettingsButton.ButtonType.Toggle, WindowManager.autoRefreshEnabled ? 1 : 0);
                                break;
                            case SettingsButton.ActionType.Click:
                                WindowManager.autoRefreshEnabled = !WindowManager.autoRefreshEnabled;
                                break;
                        }
                        break;

                }
                break;
            case Menu.DiscordRPC:
                switch (button.id)
                {
                    case 0:
                        switch (action)
                        {
                            case SettingsButton.ActionType.Initialize:
                                // Master switch. The rows below pass it as dependsOn, so they are
                                // greyed out while it is off.
                                button.Setup(Localization.getPatchkit("discordRPC_enabled"), SettingsButton.ButtonType.Toggle, DRPC.showRichPresence ? 1 : 0);
                                break;
                            case SettingsButton.ActionType.Click:
                                DRPC.showRichPresence = !DRPC.showRichPresence;
                                DRPC.CheckPrefsLogic();
                                // Rebuilding right after the change makes dependent rows pick up
                                // their new interactable state at once.
                                RefreshMenu();
                                break;
                        }
                        break;
                    case 1:
                        switch (action)
                        {
                            case SettingsButton.ActionType.Initialize:
                                button.Setup(Localization.getPatchkit("discordRPC_down"), SettingsButton.ButtonType.Toggle, DRPC.displayDownloads ? 1 : 0, DRPC.showRichPresence);
                                break;
                            case SettingsButton.ActionType.Click:
                                DRPC.displayDownloads = !DRPC.displayDownloads;
                                DRPC.CheckPrefsLogic();
                                RefreshMenu();
                                break;
                        }
                        break;
                    case 2:
                        switch (action)
                        {
                            case SettingsButton.ActionType.Initialize:
                                // Interactable only while both presence and download display are
                                // on. For example, presence on with downloads off greys this row
                                // out.
                                button.Setup(Localization.getPatchkit("discordRPC_downInfo"), SettingsButton.ButtonType.Toggle, DRPC.displayDownloadInfo ? 1 : 0, DRPC.showRichPresence && DRPC.displayDownloads);
                                break;
                            case SettingsButton.ActionType.Click:
                                DRPC.displayDownloadInfo = !DRPC.displayDownloadInfo;
                                DRPC.CheckPrefsLogic();
                                RefreshMenu();
                                break;
                        }
                        break;
                    case 3:
                        switch (action)
                        {
                            case SettingsButton.ActionType.Initialize:
                                button.Setup(Localization.getPatchkit("discordRPC_upd"), SettingsButton.ButtonType.Toggle, DRPC.displayRentavexUpdates ? 1 : 0, DRPC.showRichPresence);
                                break;
                            case SettingsButton.ActionType.Click:
                                DRPC.displayRentavexUpdates = !DRPC.displayRentavexUpdates;
                                DRPC.CheckPrefsLogic();
                                RefreshMenu();
                                break;
                        }
                        break;
                    case 4:
                        switch (action)
                        {
                            case SettingsButton.ActionType.Initialize:
                                button.Setup(Localization.getPatchkit("discordRPC_updInfo"), SettingsButton.ButtonType.Toggle, DRPC.displayRentavexUpdatesInfo ? 1 : 0, DRPC.showRichPresence && DRPC.displayRentavexUpdates);
                                break;
                            case SettingsButton.ActionType.Click:
                                DRPC.displayRentavexUpdatesInfo = !DRPC.displayRentavexUpdatesInfo;
                                DRPC.CheckPrefsLogic();
                                RefreshMenu();
                                break;
                        }
                        break;
                    case 5:
                        switch (action)
                        {
                            case SettingsButton.ActionType.Initialize:
                                // Greyed out while closeAfterPlay is on, and also while presence
                                // is off.
                                button.Setup(Localization.getPatchkit("discordRPC_playing"), SettingsButton.ButtonType.Toggle, DRPC.displayPlayingInfo ? 1 : 0, DRPC.showRichPresence && !WindowManager.closeAfterPlay);
                                break;
                            case SettingsButton.ActionType.Click:
                                DRPC.displayPlayingInfo = !DRPC.displayPlayingInfo;
                                DRPC.CheckPrefsLogic();
                                RefreshMenu();
                                break;
                        }
                        break;
                }
                break;
        }
        // Universal button (id 10, available on all subpanels)
        if (menuType != Menu.Settings && button.id == 10)
        {
            switch (action)
            {
                case SettingsButton.ActionType.Initialize:
                    button.Setup(Localization.getPatchkit("back"));
                    break;
                case SettingsButton.ActionType.Click:
                    Back();
                    break;
            }
        }
        // PrivacyButton (from Unity Analytics)
        premadeDataPrivacy.gameObject.SetActive(menuType == Menu.Settings);

        // Runs for every button and action. It redraws colors and icon from whatever Setup or the
        // click left in type and value.
        button.RefreshUI();
    }
    void Update()
    {
        // Escape goes back one level. The other two conditions return to the main page once the
        // languages or updater window has closed through its own controls, since this popup stays
        // transparent until then.
        if (Input.GetKeyDown(KeyCode.Escape) || ((menuType == Menu.Languages && !PopupsManager.Languages.active) || (menuType == Menu.RentavexUpdater && !RentavexVersionManager.instance.UI.isActive)))
            Back();
    }
    /// <summary>
    /// From a subpage this returns to Settings; from Settings it closes the popup.
    /// </summary>
    public void Back()
    {
        switch (menuType)
        {
            case Menu.Settings:
                Cancel();
                break;
            default:
                InstantiateMenuType(Menu.Settings);
                break;
        }
    }

    public void UpdateTitle()
    {
        // Only the DiscordRPC page has its own title. Every other page, including the two
        // transparent ones, uses the settings title.
        string text = menuType == Menu.DiscordRPC ? "discordRPC" : "settings";
        title.text = Localization.getPatchkit(text).ToUpper();
        premadeDataPrivacy.GetComponentInChildren<Text>().text = Localization.getPatchkit("dataSecurity").FirstToUpper();
    }
    /// <summary>
    /// Rebuilding the page runs UpdateTitle and every Setup again, so all labels are fetched from
    /// Localization anew.
    /// </summary>
    public void UpdateTranslations()
    {
        RefreshMenu();
    }


    /// <summary>
    /// Deactivating the object also stops Update, so Escape goes unwatched until Show runs.
    /// </summary>
    public void Cancel()
    {
        active = false;
    }
    public enum Menu { Settings, DiscordRPC, Languages, RentavexUpdater }
}
