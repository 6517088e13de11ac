/// <summary>
/// Channel record read from JSON: id, name and sort position.
/// </summary>
[System.Serializable]
public class DiscordWidgetChannels
{
    public string id = string.Empty;
    public string name = string.Empty;
    public int position = 0;
}
