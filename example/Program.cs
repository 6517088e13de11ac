/*
 * Builds the launcher's whole scene in code and hands it to Player.Run, which loads it and runs
 * its frames. Build makes every object below one root and wires the scripts together by setting
 * their public fields and their buttons' onClick listeners. All of this happens before any Awake,
 * since Player.Load wakes the scene only after the build returns. Each Build helper makes one
 * popup or panel and returns the script that the caller stores in its owner's field. Obj, Add and
 * Btn are the three steps that every object is made from.
 */
using System;
using DiscordPresence;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The launcher's start: builds the scene that Unity would load (its objects, their components,
/// the fields the scripts read and the buttons' clicks), then hands it to the player.
/// </summary>
public static class Program
{
    public static void Main()
    {
        // Run returns only once Application.Quit has gone through, or once standard input has
        // ended with no command left to run.
        Player.Run(Build);
    }

    public static void Build()
    {
        // Every object lies under this root, so the paths that the click and type commands take
        // all start with its name, such as Launcher/Window/Close.
        Transform root = Obj("Launcher", null).transform;
        Add<EventSystem>("EventSystem", root);

        // The window
        GameObject window = Obj("Window", root);
        window.AddComponent<Logger>();
        window.AddComponent<Localization>();
        WindowManager windowManager = window.AddComponent<WindowManager>();
        windowManager.background = Add<Image>("Background", window.transform);
        windowManager.title = Add<Text>("Title", window.transform);
        windowManager.credits = Add<Text>("Credits", window.transform);
        // Minimize and Close call WindowManager's own methods, and the same WindowManager is also
        // given these buttons as fields.
        windowManager.minimize = Btn("Minimize", window.transform, windowManager.CallMinimize);
        windowManager.close = Btn("Close", window.transform, windowManager.CallClose);
        windowManager.drag = Obj("Drag", window.transform);
        windowManager.dataSecurity = Btn("DataSecurity", window.transform, null);
        // Settings has no listener yet; its click is added once PopupsManager has been made.
        Button settingsButton = Btn("Settings", window.transform, null);
        ChannelController channel = Add<ChannelController>("Channel", window.transform);
        // ChangeTip is a sibling of Channel under Window, not its child, and it starts with this
        // text.
        channel.changeTip = Add<Text>("ChangeTip", window.transform);
        channel.changeTip.text = "Switch channel";

        Add<PresenceManager>("DiscordRPC", root);
        Add<DiscordRichPresence>("RichPresence", root);

        // The launcher's own version and its status icon
        RentavexVersionManager versionManager = Add<RentavexVersionManager>("VersionManager", root);
        RentavexStatusIcon statusIcon = Add<RentavexStatusIcon>("StatusIcon", root);
        statusIcon.background = statusIcon.gameObject.AddComponent<Image>();
        statusIcon.icon = Add<Image>("Icon", statusIcon.transform);
        statusIcon.text = Add<Text>("Text", statusIcon.transform);
        // StatusIcon already has a child Text, so Btn adds no second label, and clicks go to the
        // icon's OnClick.
        Btn(statusIcon.gameObject, statusIcon.OnClick);
        versionManager.reminderButton = statusIcon;
        // The icon is inactive at load, so Player.Load's AwakeTree skips this object and its
        // scripts don't wake with the rest of the scene.
        statusIcon.gameObject.SetActive(false);

        // The popups, inactive at start
        PopupsManager popups = Add<PopupsManager>("Popups", root);
        // The lambda reads PopupsManager.Settings at click time, not now, so it works even though
        // the popup is built only on the following lines.
        settingsButton.onClick.AddListener(() => PopupsManager.Settings.Show());
        // Each Build helper leaves its popup inactive, so none of the five popups wakes at load.
        popups.password = BuildPassword(popups.transform);
        popups.languages = BuildLanguages(popups.transform);
        popups.dialog = BuildDialog(popups.transform);
        popups.selfUpdater = BuildSelfUpdater(popups.transform);
        popups.settings = BuildSettings(popups.transform);

        BuildGame(root);

        Transform networks = Obj("Networks", root).transform;
        Link("Discord", networks, NetworkButton.TypeNetworkButton.Discord);
        Link("Youtube", networks, NetworkButton.TypeNetworkButton.Youtube);
        Link("Reddit", networks, NetworkButton.TypeNetworkButton.Reddit);

        BuildDiscordWidget(root);
    }

    static PasswordPopup BuildPassword(Transform parent)
    {
        PasswordPopup password = Add<PasswordPopup>("Password", parent);
        Transform t = password.transform;
        password.prompt = Add<Text>("Prompt", t);
        password.checkText = Add<Text>("Check", t);
        password.inputField = Add<InputField>("Input", t);
        // RefreshOk is called with each new value of the input field.
        password.inputField.onValueChanged.AddListener(password.RefreshOk);
        password.okButton = Btn("Ok", t, password.Check);
        password.okButton.interactable = false; // the input starts empty
        // okText is the label that Btn added under Ok.
        password.okText = password.okButton.GetComponentInChildren<Text>();
        // Cancel's label is set to X on the Text that Btn created.
        Btn("Cancel", t, password.Cancel).GetComponentInChildren<Text>().text = "X";
        password.gameObject.SetActive(false);
        return password;
    }

    static LanguagesPopup BuildLanguages(Transform parent)
    {
        LanguagesPopup languages = Add<LanguagesPopup>("Languages", parent);
        languages.popup = Obj("Window", languages.transform).GetComponent<RectTransform>();
        languages.title = Add<Text>("Title", languages.popup);
        languages.title.GetComponent<RectTransform>().sizeDelta = new Vector2(200f, 30f);
        languages.flagsContainer = Obj("Flags", languages.popup).transform;
        // Only one flag is built, as the template that LanguagesPopup clones; it sits inside
        // flagsContainer itself.
        LanguageButton flag = Add<LanguageButton>("Flag", languages.flagsContainer);
        flag.gameObject.AddComponent<Image>();
        // The Image is added before Btn, which then finds no Text and adds a label child.
        Btn(flag.gameObject, flag.OnClick);
        flag.gameObject.AddComponent<LayoutElement>().preferredWidth = 60f;
        languages.prefab = flag.gameObject;
        // returnToSettings holds the Back GameObject, not its Button.
        languages.returnToSettings = Btn("Back", languages.popup, languages.Cancel).gameObject;
        languages.gameObject.SetActive(false);
        return languages;
    }

    static DialogPopup BuildDialog(Transform parent)
    {
        DialogPopup dialog = Add<DialogPopup>("Dialog", parent);
        dialog.window = Obj("Window", dialog.transform).GetComponent<RectTransform>();
        dialog.window.sizeDelta = new Vector2(400f, 150f);
        dialog.title = Add<Text>("Title", dialog.window);
        dialog.descr = Add<Text>("Descr", dialog.window);
        dialog.descr.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, -70f);
        dialog.buttonsContainer = Obj("Buttons", dialog.window).transform;
        dialog.buttonsContainer.gameObject.AddComponent<HorizontalLayoutGroup>().spacing = 10f;
        // The button template stays inactive inside the container, with no listener, and is kept
        // as buttonPrefab.
        Button template = Btn("Template", dialog.buttonsContainer, null);
        template.GetComponent<RectTransform>().sizeDelta = new Vector2(100f, 30f);
        template.gameObject.SetActive(false);
        dialog.buttonPrefab = template.gameObject;
        dialog.closeButton = Btn("Close", dialog.window, dialog.Cancel);
        dialog.closeButton.GetComponentInChildren<Text>().text = "X";
        dialog.gameObject.SetActive(false);
        return dialog;
    }

    static SelfUpdaterUI BuildSelfUpdater(Transform parent)
    {
        SelfUpdaterUI selfUpdater = Add<SelfUpdaterUI>("SelfUpdater", parent);
        Transform t = selfUpdater.transform;
        selfUpdater.title = Add<Text>("Title", t);
        selfUpdater.statusText = Add<Text>("Status", t);
        selfUpdater.progressBar = Add<Image>("Progress", t);
        // With a sprite set, the show command lists the bar, and while fillAmount is under 1 it
        // also prints the fill, for example fill 0.25.
        selfUpdater.progressBar.sprite = Resources.Load<Sprite>("Empty");
        selfUpdater.closeButton = Btn("Close", t, selfUpdater.Cancel);
        selfUpdater.closeButton.GetComponentInChildren<Text>().text = "X";
        // SetUp writes into the OptionButton objects that buttons already holds, so those must
        // exist when this runs. Update and Repair both call StartUpdate.
        SetUp(selfUpdater.buttons.update, Btn("Update", t, selfUpdater.StartUpdate));
        SetUp(selfUpdater.buttons.repair, Btn("Repair", t, selfUpdater.StartUpdate));
        SetUp(selfUpdater.buttons.refresh, Btn("Refresh", t, selfUpdater.Refresh));
        SetUp(selfUpdater.buttons.install, Btn("Install", t, selfUpdater.Install));
        SetUp(selfUpdater.buttons.cancel, Btn("Cancel", t, selfUpdater.Cancel));
        selfUpdater.gameObject.SetActive(false);
        return selfUpdater;
    }

    /// <summary>
    /// Takes the label from the Text that Btn put under the button.
    /// </summary>
    static void SetUp(SelfUpdaterUI.Buttons.OptionButton option, Button button)
    {
        option.button = button;
        option.text = button.GetComponentInChildren<Text>();
    }

    static SettingsPopup BuildSettings(Transform parent)
    {
        SettingsPopup settings = Add<SettingsPopup>("Settings", parent);
        // The click and show commands check this CanvasGroup for every button in the popup: if it
        // stops raycasts or interaction, each of them reports as not clickable.
        settings.gameObject.AddComponent<CanvasGroup>();
        settings.popup = Obj("Window", settings.transform).GetComponent<RectTransform>();
        settings.popup.sizeDelta = new Vector2(400f, 150f);
        settings.title = Add<Text>("Title", settings.popup);
        settings.buttonsContainer = Add<VerticalLayoutGroup>("Buttons", settings.popup);
        settings.buttonsContainer.spacing = 5f;
        // Seven SettingsButtons are made, Button0 to Button5 and Button10, each with its id. They
        // get a Button but no listener, and no label from Btn.
        foreach (int id in new[] { 0, 1, 2, 3, 4, 5, 10 })
        {
            SettingsButton button = Add<SettingsButton>("Button" + id, settings.buttonsContainer.transform);
            button.GetComponent<RectTransform>().sizeDelta = new Vector2(360f, 40f);
            button.id = id;
            button.button = button.gameObject.AddComponent<Button>();
            button.description = Add<Text>("Description", button.transform);
            button.toggableImage = Add<Image>("Icon", button.transform);
        }
        // The data privacy entry carries its Text on its own object rather than on a child.
        settings.premadeDataPrivacy = Add<DataPrivacyButton>("DataPrivacy", settings.popup);
        settings.premadeDataPrivacy.gameObject.AddComponent<Text>();
        Btn("Close", settings.popup, settings.Cancel).GetComponentInChildren<Text>().text = "X";
        settings.gameObject.SetActive(false);
        return settings;
    }

    static void BuildGame(Transform parent)
    {
        GameObject panel = Obj("IFSCL", parent);
        UpdaterManager manager = panel.AddComponent<UpdaterManager>();
        manager.gameName = Game.IFSCL;
        Transform t = panel.transform;
        manager.titleImage = Add<Image>("Title", t);
        manager.iconImage = Add<Image>("Icon", t);
        manager.progressBar = Add<Image>("Progress", t);
        manager.progressBar.sprite = Resources.Load<Sprite>("Empty");
        manager.loadIcon = Obj("Loading", t);
        manager.refreshButton = Btn("Refresh", t, manager.UpdateInternet);
        manager.playButton = Btn("Play", t, manager.Play);
        // The status Text gets an UpdaterTextController pointed at this manager.
        Add<Text>("Status", t).gameObject.AddComponent<UpdaterTextController>().linkedManager = manager;

        OptionsCarrousel options = Add<OptionsCarrousel>("Options", t);
        manager.optionsCarrousel = options;
        options.Previous = Btn("Previous", options.transform, options.ShowPrev);
        options.Previous.GetComponentInChildren<Text>().text = "<";
        options.Next = Btn("Next", options.transform, options.ShowNext);
        options.Next.GetComponentInChildren<Text>().text = ">";
        // Install, Update and Repair all call StateDownloading; only Uninstall and Cancel call
        // other methods.
        options.Install = Btn("Install", options.transform, manager.StateDownloading);
        options.Update = Btn("Update", options.transform, manager.StateDownloading);
        options.Repair = Btn("Repair", options.transform, manager.StateDownloading);
        options.Uninstall = Btn("Uninstall", options.transform, manager.Uninstall);
        options.Cancel = Btn("Cancel", options.transform, manager.Cancel);

        Transform links = Obj("Links", t).transform;
        Link("Facebook", links, NetworkButton.TypeNetworkButton.Facebook);
        Link("Changelog", links, NetworkButton.TypeNetworkButton.Changelog);
        Link("Forum", links, NetworkButton.TypeNetworkButton.Forum);
        Link("Website", links, NetworkButton.TypeNetworkButton.Website);
        // The trailer link is a child of TrailerImage, and its NetworkButton is also kept as the
        // manager's trailerButton.
        manager.trailerButton = Link("Trailer", Add<Image>("TrailerImage", links).transform, NetworkButton.TypeNetworkButton.Trailer);
    }

    /// <summary>
    /// Btn gets no listener because the NetworkButton is added only afterwards; the click is then
    /// bound to that component's OnClick.
    /// </summary>
    static NetworkButton Link(string name, Transform parent, NetworkButton.TypeNetworkButton type)
    {
        Button button = Btn(name, parent, null);
        NetworkButton link = button.gameObject.AddComponent<NetworkButton>();
        link.typeNetworkButton = type;
        button.onClick.AddListener(link.OnClick);
        return link;
    }

    static void BuildDiscordWidget(Transform parent)
    {
        DiscordWidgetController widget = Add<DiscordWidgetController>("DiscordWidget", parent);
        Transform t = widget.transform;
        DiscordWidgetButtonMove header = Add<DiscordWidgetButtonMove>("Header", t);
        header.posDown = new Vector3(0f, -250f, 0f);
        header.posUp = Vector3.zero;
        // The widget's transform starts at header.posDown, 250 units below posUp, which is the
        // origin.
        t.localPosition = header.posDown;
        widget.headerText = Add<Text>("Text", header.transform);
        Btn(header.gameObject, header.OnClick);

        // BodyGroup's CanvasGroup is checked for Join and everything else under it; Scroll View's
        // is checked for the channel and member content.
        Transform bodyGroup = Add<CanvasGroup>("BodyGroup", t).transform;
        Transform scrollView = Add<CanvasGroup>("Scroll View", Obj("Body", bodyGroup).transform).transform;
        widget.bodyContent = Add<VerticalLayoutGroup>("Content", scrollView);
        Transform content = widget.bodyContent.transform;
        widget.channelsHeader = Add<Text>("ChannelsHeader", content);
        widget.channelsContainer = Obj("Channels", content).transform;
        // The channel template is built inside Channels, with its Name text and Users container.
        widget.channelPrefab = Add<DiscordWidgetChannelUI>("ChannelTemplate", widget.channelsContainer);
        widget.channelPrefab.channelName = Add<Text>("Name", widget.channelPrefab.transform);
        widget.channelPrefab.usersList = Obj("Users", widget.channelPrefab.transform).transform;
        widget.membersHeader = Add<Text>("MembersHeader", content);
        widget.membersContainer = Obj("Members", content).transform;
        // memberPrefab stays unset: DiscordWidgetMemberUI's field initialisers call Decrypt, which throws while its keys are empty.
        widget.footerText = Add<Text>("Footer", bodyGroup);
        widget.joinButton = Btn("Join", bodyGroup, null);
        widget.loading = Add<Image>("Loading", bodyGroup);
    }

    /// <summary>
    /// Assigning transform.parent hangs the new object under parent; Launcher is given null and so
    /// has no parent.
    /// </summary>
    static GameObject Obj(string name, Transform parent)
    {
        GameObject g = new GameObject(name);
        g.transform.parent = parent;
        return g;
    }

    /// <summary>
    /// Each component gets its own new child object, named name, under parent.
    /// </summary>
    static T Add<T>(string name, Transform parent) where T : Component
    {
        return Obj(name, parent).AddComponent<T>();
    }

    /// <summary>A button with its label in a child Text; onClick is what the scene's listener calls.</summary>
    static Button Btn(string name, Transform parent, UnityAction onClick)
    {
        return Btn(Obj(name, parent), onClick);
    }

    static Button Btn(GameObject g, UnityAction onClick)
    {
        Button button = g.AddComponent<Button>();
        // A label Text is added only when there is none on g or below it, so objects built with
        // their own Text, such as StatusIcon, keep just that one.
        if (g.GetComponentInChildren<Text>() == null)
            Add<Text>("Text", g.transform);
        // A null onClick leaves the button without a listener, for callers that add one later.
        if (onClick != null)
            button.onClick.AddListener(onClick);
        return button;
    }
}
