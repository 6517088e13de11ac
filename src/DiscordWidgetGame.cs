/// <summary>
/// Holds the name of a member's current activity.
/// </summary>
[System.Serializable]
public class DiscordWidgetGame
{
    public string name = string.Empty;
}
