/*
 * Drives a Discord server widget panel. It downloads the server's widget JSON, parses it into
 * DiscordWidgetData and builds channel and member rows from template prefabs kept inside their
 * containers. Visibility lives in isActive, which is stored on the header button's movedUp flag
 * and fades the body canvas group. Activating with no data calls Refresh, which starts the
 * getWidgetData coroutine, and that coroutine ends in SetupUI. Each frame, Update plays a looping
 * loading animation until data arrives, then reveals the content. Other scripts reach the panel
 * through the static instance set in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class DiscordWidgetController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last panel to wake is the one the header button talks to.
    /// </summary>
    public static DiscordWidgetController instance;

    /// <summary>
    /// Placed into the "[serverID]" placeholder of the request URL.
    /// </summary>
    public string serverID = "YOUR_DISCORD_SERVER_ID";

    public bool dataObtained = false;
    public DiscordWidgetData data;

    [Header("UI")]
    public Text headerText;
    public Text footerText;
    public Button joinButton;
    public VerticalLayoutGroup bodyContent;
    public Text channelsHeader;
    public Transform channelsContainer;
    public DiscordWidgetChannelUI channelPrefab;
    public Text membersHeader;
    public Transform membersContainer;
    public DiscordWidgetMemberUI memberPrefab;
    public GameObject buttonToPanelLink;

    private DiscordWidgetButtonMove _activator;
    /// <summary>
    /// Turning on fetches data once, refreshes texts and retries avatars before showing the body;
    /// turning off only fades and disables it.
    /// </summary>
    public bool isActive
    {
        get
        {
            return activator.movedUp;
        }
        set
        {
            activator.movedUp = value;
            if (value)
            {
                if (!dataObtained)
                    Refresh();

                UpdateTranslations();

                RecheckAllIcons();

                canvasGroup.alpha = 1f;
                canvasGroup.interactable = true;
            }
            else
            {
                canvasGroup.alpha = 0f;
                canvasGroup.interactable = false;
            }
        }
    }
    /// <summary>
    /// Found lazily on the child named "Header"; that child must exist and carry the component.
    /// </summary>
    private DiscordWidgetButtonMove activator
    {
        get
        {
            if (!_activator)
                _activator = transform.Find("Header").GetComponent<DiscordWidgetButtonMove>();

            return _activator;
        }
    }
    private CanvasGroup _canvasGroup;
    private CanvasGroup canvasGroup
    {
        get
        {
            if (!_canvasGroup)
                _canvasGroup = transform.Find("BodyGroup").GetComponent<CanvasGroup>();

            return _canvasGroup;
        }
    }

    private CanvasGroup _contentGroup;
    private CanvasGroup contentGroup
    {
        get
        {
            if (!_contentGroup)
                _contentGroup = canvasGroup.transform.Find("Body/Scroll View").GetComponent<CanvasGroup>();

            return _contentGroup;
        }
    }
    /// <summary>
    /// Counts as visible only when alpha is exactly 1. The setter also toggles raycast blocking,
    /// and both getter and setter do nothing without the group.
    /// </summary>
    private bool contentActive
    {
        get
        {
            if (contentGroup)
                return contentGroup.alpha == 1f;
            else
                return false;
        }
        set
        {
            if (!contentGroup)
                return;

            contentGroup.alpha = value ? 1f : 0f;
            contentGroup.blocksRaycasts = value;
        }
    }

    void Awake()
    {
        instance = this;
        // Goes through the setter, so the panel starts hidden and the header is marked down.
        isActive = false;
    }

    public Image loading;
    /// <summary>
    /// Frame counter of the loading animation; -1 marks a failed download and freezes the error
    /// sprite.
    /// </summary>
    private float loadingNo = 0;
    void Update()
    {
        if (isActive && !dataObtained)
        {
            contentActive = false;
            loading.gameObject.SetActive(true);
            if (loadingNo != -1)
            {
                // At 20 frames per second, the counter runs 0 up to below 21, giving frames "00"
                // to "20"; after 0.5 s it is 10 and loads "DiscordWidgetLoading/10".
                loading.sprite = Resources.Load<Sprite>("DiscordWidgetLoading/" + ((int)loadingNo).ToString("00"));

                loadingNo += Time.deltaTime * 20;
                if (loadingNo >= 21)
                    loadingNo = 0;
            }
            else
            if (headerText.text != string.Empty)
                ResetUI();
        }
        else
        {
            // SetupUI leaves the content hidden, and this reveals it on the next frame while the
            // panel is open.
            if (isActive)
                contentActive = dataObtained;

            loading.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Skipped when data is present unless forced; Refresh always forces.
    /// </summary>
    IEnumerator getWidgetData(bool forceRefresh = false)
    {
        if (!forceRefresh && dataObtained)
        {
            Debug.Log("Trying to refresh Discord Widget data - data is already present");
            yield break;
        }

        // Clearing these makes Update show the loader from its first frame.
        dataObtained = false;
        loadingNo = 0;

        // The URL template is decoded with the shared key before the server ID is filled in.
        WWW www = new WWW(Decrypt.Text("f\u007Fneo$\u0010#r`6fAn=btj\u0004mdw:}nV#q|,iJovXw\u007FXxnh\\XC\u0010{\u007Fm\"`Z23pkt")
            .Replace("[serverID]", serverID));
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.LogWarning($"Error while downloading Discord Widget data: {www.error}");
            loading.sprite = Resources.Load<Sprite>("DiscordWidgetError");
            loadingNo = -1;
            yield break;
        }

        // Only this exact reply text is treated as a disabled widget.
        if (www.text == "{\"code\": 50004, \"message\": \"Widget Disabled\"}")
        {
            Debug.LogWarning("Widget disabled on Discord's Server Settings");
            loading.sprite = Resources.Load<Sprite>("DiscordWidgetError");
            loadingNo = -1;
            yield break;
        }

        // JsonUtility fills fields by matching names, so the data classes' field names must equal
        // the JSON keys.
        data = JsonUtility.FromJson<DiscordWidgetData>(www.text);

        dataObtained = true;
        SetupUI();
    }

    public void Refresh()
    {
        // Stops an earlier download so it cannot finish after this one and overwrite the UI.
        StopAllCoroutines();
        ResetUI();
        StartCoroutine(getWidgetData(true));
    }

    public void SetupUI()
    {
        ResetUI();

        contentActive = true;

        UpdateTranslations();

        // highestPos ends as the largest position. Inserting each channel into a list of that many
        // nulls and then dropping the nulls sorts by position. Example: positions 2 then 0 give
        // [null,null], then [null,null,C2], then [C0,null,null,C2], and finally [C0,C2].
        int highestPos = 0;
        foreach (var c in data.channels)
            if (c.position + 1 > highestPos)
                highestPos = c.position;

        var channelPositions = new List<DiscordWidgetChannels>(new DiscordWidgetChannels[highestPos]);

        foreach (var c in data.channels)
            channelPositions.Insert(c.position, c);

        channelPositions.RemoveAll(item => item == null);

        foreach (var c in channelPositions)
        {
            var go = Instantiate(channelPrefab.gameObject, channelsContainer);
            go.SetActive(true);
            go.name = c.name;
            
            var channelUI = go.GetComponent<DiscordWidgetChannelUI>();
            channelUI.Setup(c);
        }

        foreach (var m in data.members)
        {
            var go = Instantiate(memberPrefab.gameObject, membersContainer);
            go.SetActive(true);
            go.name = m.username;

            var memberUI = go.GetComponent<DiscordWidgetMemberUI>();
            memberUI.Setup(m);

            // A member in a voice channel also gets a second row under that channel; if several
            // channel rows share the id, the last one found gets it.
            if (m.channel_id != string.Empty)
            {
                DiscordWidgetChannelUI channelUI = null;
                foreach (var ch in channelsContainer.GetComponentsInChildren<DiscordWidgetChannelUI>())
                    if (ch.channelData.id == m.channel_id)
                        channelUI = ch;

                if (channelUI != null)
                    channelUI.AddMember(m, memberPrefab.gameObject);
            }
        }

        // ResetUI removes this listener, so rebuilding never stacks handlers.
        joinButton.onClick.AddListener(Join);
        joinButton.interactable = true;

        contentActive = false;
        RefreshUILayout();
    }

    public void UpdateTranslations()
    {
        // Localized strings carry "{name}" and "{num}" placeholders, filled with bold rich text.
        headerText.text = Localization.getDiscordWidget("serverName").Replace("{name}", "<b>" + data.name + "</b>");
        joinButton.GetComponentInChildren<Text>().text = Localization.getDiscordWidget("join");
        footerText.text = Localization.getDiscordWidget("joinUs");
        channelsHeader.text = Localization.getDiscordWidget("voiceChannels");
        membersHeader.text = Localization.getDiscordWidget("membersOnline").Replace("{num}", "<b>" + data.members.Count.ToString() + "</b>");
    }

    /// <summary>
    /// Retries only avatars whose download hasn't succeeded, skipping the template.
    /// </summary>
    public void RecheckAllIcons()
    {
        foreach (var m in membersContainer.GetComponentsInChildren<DiscordWidgetMemberUI>())
            if (m != memberPrefab)
                m.CheckAvatar();
    }

    /// <summary>
    /// Destroys everything spawned under both containers while sparing the container itself and the
    /// template prefab's hierarchy, which lives inside it.
    /// </summary>
    public void ResetUI()
    {
        foreach (var ch in channelsContainer.GetComponentsInChildren<Transform>())
            if (ch != channelsContainer && !new List<Transform>(channelPrefab.GetComponentsInChildren<Transform>()).Contains(ch))
                Destroy(ch.gameObject);
        foreach (var m in membersContainer.GetComponentsInChildren<Transform>())
            if (m != membersContainer && !new List<Transform>(memberPrefab.GetComponentsInChildren<Transform>()).Contains(m))
                Destroy(m.gameObject);

        channelPrefab.gameObject.SetActive(false);
        memberPrefab.gameObject.SetActive(false);

        joinButton.onClick.RemoveListener(Join);
        joinButton.interactable = false;

        headerText.text = string.Empty;
        channelsHeader.text = string.Empty;
        membersHeader.text = string.Empty;
        RefreshUILayout();
    }

    /// <summary>
    /// Toggling the layout group between forced canvas updates makes it lay out the new rows at
    /// once.
    /// </summary>
    public void RefreshUILayout()
    {
        Canvas.ForceUpdateCanvases();
        bodyContent.enabled = false;
        Canvas.ForceUpdateCanvases();
        bodyContent.enabled = true;
        Canvas.ForceUpdateCanvases();
    }

    public void Join()
    {
        Application.OpenURL(data.instant_invite);
    }

    /// <summary>
    /// The guards keep the setter's fetch and refresh work from rerunning when the state doesn't
    /// change.
    /// </summary>
    public void Display()
    {
        if (!isActive)
            isActive = true;
    }

    public void Hide()
    {
        if (isActive)
            isActive = false;
    }
}
