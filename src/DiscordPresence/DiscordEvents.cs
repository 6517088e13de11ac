/*
 * Declares serializable UnityEvent subclasses so Unity can store Discord join, spectate and
 * join-request callbacks with their typed argument.
 */
using UnityEngine.Events;

namespace DiscordPresence
{ 
    [System.Serializable]
    public class DiscordJoinEvent : UnityEvent<string> { }

    [System.Serializable]
    public class DiscordSpectateEvent : UnityEvent<string> { }

    [System.Serializable]
    public class DiscordJoinRequestEvent : UnityEvent<DiscordRpc.JoinRequest> { }
}
