/*
 * One voice channel row: Setup shows the channel name, and AddMember adds a member row from a
 * prefab under the channel and makes the user list visible. The controller calls these while
 * building the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class DiscordWidgetChannelUI : MonoBehaviour
{
    public Text channelName;
    public Transform usersList;

    public DiscordWidgetChannels channelData;
    public List<DiscordWidgetMembers> membersList = new List<DiscordWidgetMembers>();

    public void Setup(DiscordWidgetChannels _channelData)
    {
        StopAllCoroutines();

        channelData = _channelData;
        channelName.text = channelData.name;
    }

    public void AddMember(DiscordWidgetMembers member, GameObject memberPrefab)
    {
        membersList.Add(member);

        usersList.gameObject.SetActive(true);
        var go = Instantiate(memberPrefab, usersList);
        go.SetActive(true);
        go.name = member.username;

        var memberUI = go.GetComponent<DiscordWidgetMemberUI>();
        memberUI.Setup(member);
    }
}
