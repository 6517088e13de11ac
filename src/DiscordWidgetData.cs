/*
 * Root of the widget JSON: server name, id, invite link, channels and online members.
 */
using System.Collections.Generic;

[System.Serializable]
public class DiscordWidgetData
{
    public List<DiscordWidgetChannels> channels = new List<DiscordWidgetChannels>();
    public string instant_invite = string.Empty;
    public string id = string.Empty;
    public List<DiscordWidgetMembers> members = new List<DiscordWidgetMembers>();
    public string name = string.Empty;
}
