// Stand-in for the discord-rpc native library's C# wrapper. The Discord client is its host and is
// not here, so the presence it is handed is printed when it changes.
using System;

public class DiscordRpc
{
    [Serializable]
    public class JoinRequest
    {
        public string userId;
        public string username;
    }

    public class RichPresence
    {
        public string state;
        public string details;
        public long startTimestamp;
        public long endTimestamp;
        public string largeImageKey;
        public string largeImageText;
        public string smallImageKey;
        public string smallImageText;
        public string partyId;
    }

    internal static string shown;

    public static void UpdatePresence(RichPresence presence)
    {
        string text = "details=" + presence.details + ", state=" + presence.state + ", start=" + presence.startTimestamp + ", end=" + presence.endTimestamp
            + ", largeImageKey=" + presence.largeImageKey + ", largeImageText=" + presence.largeImageText
            + ", smallImageKey=" + presence.smallImageKey + ", smallImageText=" + presence.smallImageText + ", partyId=" + presence.partyId;
        if (text != shown)
        {
            shown = text;
            Console.WriteLine("Discord presence: " + text);
        }
    }
}
