/// <summary>
/// Member record read from JSON. Keys absent from the reply keep these defaults; the controller
/// treats an empty channel_id as not in a voice channel.
/// </summary>
[System.Serializable]
public class DiscordWidgetMembers
{
    public bool mute = false;
    public bool suppress = false;
    public bool deaf = false;
    public bool bot = false;
    public DiscordWidgetGame game;
    public bool self_deaf = false;
    public bool self_mute = false;
    public string username = string.Empty;
    public string status = string.Empty;
    public string channel_id = string.Empty;
    public string nick = string.Empty;
    public string avatar_url = string.Empty;
    public string avatar = string.Empty;
    public string discriminator = string.Empty;
    public string id = string.Empty;
}
