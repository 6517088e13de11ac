/*
 * Configures a link button from its enum type and from the game reported by the nearest parent
 * UpdaterManager. It labels the child Text through the Patchkit table, using the lowercased enum
 * name as the key, and opens the resolved link when clicked. Start does all the setup and runs
 * again through Reload and through UpdateTranslations, which the Localization broadcast reaches by
 * SendMessage. A Trailer button hides itself when there is no manager or no trailer ID.
 */
using UnityEngine;
using UnityEngine.UI;

public class NetworkButton : MonoBehaviour
{
    /// <summary>
    /// Enum names double as translation keys, because ToString().ToLower() turns Discord into
    /// "discord" and Trailer into "trailer".
    /// </summary>
    public enum TypeNetworkButton { Nothing, Discord, Youtube, Reddit, Facebook, Changelog, Forum, Website, Trailer };

    private Text text;
    private UpdaterManager um;
    public TypeNetworkButton typeNetworkButton;

    private Game game;

    public void Reload()
    {
        gameObject.SetActive(true);
        Start();
    }

    /// <summary>
    /// Reached by name through SendMessage after a language change; running Start again refreshes
    /// the label text.
    /// </summary>
    public void UpdateTranslations()
    {
        Start();
    }

    void Start()
    {
        text = GetComponentInChildren<Text>();
        um = gameObject.GetComponentInParent<UpdaterManager>();

        if (um != null)
        {
            game = um.gameName;
        }

        if (typeNetworkButton == TypeNetworkButton.Trailer)
        {
            if (um == null)
            {
                gameObject.SetActive(false);
            }
            else
            {
                // With an empty trailer ID the method returns early, so the label and the button's
                // interactable state are left unchanged.
                if (um.latTrailerID == string.Empty)
                {
                    gameObject.SetActive(false);
                    return;
                }

                gameObject.SetActive(true);

                //For cache reasons, the thumbnail is now loaded in UpdaterManager - Only this is fine here

                transform.parent.GetComponent<Image>().sprite = um.latTrailerPic;
            }
        }

        if (text)
        {
            text.text = Localization.getPatchkit(typeNetworkButton.ToString().ToLower());
        }

        // A button with no link for its game and type is made non-interactable; nothing in this
        // code sets interactable back to true.
        if (GetComponent<Button>() && GetCurrentLink() == string.Empty)
        {
            GetComponent<Button>().interactable = false;
        }
    }

    /// <summary>
    /// The default branch has links only for Discord, Youtube and Reddit, and the IFSCL branch only
    /// for Facebook, Changelog, Forum, Website and Trailer. Any other pairing falls through to an
    /// empty string.
    /// </summary>
    public string GetCurrentLink()
    {
        switch (game)
        {
            case Game.Nothing:
            default:
                switch (typeNetworkButton)
                { //Frenchcommunity standard
                    case TypeNetworkButton.Discord:
                        // The live invite is used only after the widget controller has fetched its
                        // data; until then the fixed invite is returned.
                        if (DiscordWidgetController.instance && DiscordWidgetController.instance.dataObtained)
                            return DiscordWidgetController.instance.data.instant_invite;
                        return "https://discord.gg/example";
                    case TypeNetworkButton.Youtube:
                        return "https://www.youtube.com/playlist?list=PLACEHOLDER_PLAYLIST_ID";
                    case TypeNetworkButton.Reddit:
                        return "https://www.reddit.com/r/example/comments/placeholder/fangames/";
                }
                break;
            case Game.IFSCL:
                switch (typeNetworkButton)
                { //Standard informations, unless in case of differences when running betas
                    case TypeNetworkButton.Facebook:
                        return "https://www.facebook.com/example-game";
                    case TypeNetworkButton.Changelog:
                        return "https://docs.google.com/document/d/PLACEHOLDER_DOCUMENT_ID/";
                    case TypeNetworkButton.Forum:
                        return "http://forum.fansite.example/viewtopic.php?p=297482";
                    case TypeNetworkButton.Website:
                        // French selects the www host, and every other language selects the en
                        // host.
                        string region = (Localization.language == "fr" ? "www" : "en");
                        return "http://" + region + ".fansite.example/ifscl";
                    case TypeNetworkButton.Trailer:
                        // The link is built from the manager's latest trailer ID together with its
                        // playlist ID.
                        return "http://www.youtube.com/watch?v=" + um.latTrailerID + "&list=" + um.trailerListID;
                }
                break;
        }

        return string.Empty;
    }

    public void OnClick()
    {
        Link(GetCurrentLink());
    }

    private void Link(string link)
    {
        Debug.Log("Link clicked: " + game.ToString() + "; " + typeNetworkButton.ToString() + ": " + link);
        // A link that is empty or only whitespace is logged but never opened.
        if (!string.IsNullOrEmpty(link.Trim()))
        {
            Application.OpenURL(link);
        }
    }
}
