/*
 * Keeps the most recently awoken PresenceManager in the static instance field. UpdatePresence
 * copies its arguments into a new DiscordRpc.RichPresence and hands that to
 * DiscordRpc.UpdatePresence.
 */
using UnityEngine;

namespace DiscordPresence
{
    /// <summary>
    /// Hands the presence worked out by DiscordRichPresence to the discord-rpc library.
    /// </summary>
    public class PresenceManager : MonoBehaviour
    {
        public static PresenceManager instance;

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// This method is static and does not use instance. It builds a fresh presence on each
        /// call, and start and end of -1 and null texts are passed on unchanged.
        /// </summary>
        public static void UpdatePresence(string detail, string state = null, long start = -1, long end = -1, string largeKey = null, string largeText = null, string smallKey = null, string smallText = null, string partyId = null)
        {
            DiscordRpc.RichPresence presence = new DiscordRpc.RichPresence();
            presence.details = detail;
            presence.state = state;
            presence.startTimestamp = start;
            presence.endTimestamp = end;
            presence.largeImageKey = largeKey;
            presence.largeImageText = largeText;
            presence.smallImageKey = smallKey;
            presence.smallImageText = smallText;
            presence.partyId = partyId;

            DiscordRpc.UpdatePresence(presence);
        }
    }
}
