/*
 * One member row. Setup shows the nickname or username and colours the name by membership in three
 * id lists and by bot status. It sets a status dot colour, shows the activity text and downloads
 * the avatar in a coroutine. The id lists are decoded with Decrypt.Text when the component is
 * created.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

[System.Serializable]
public class DiscordWidgetMemberUI : MonoBehaviour
{
    public Image profilePic;
    public Image status;
    public Text name;
    public GameObject botSign;
    public Text game;

    DiscordWidgetMembers memberData;

    bool avatarSet = false;

    private List<string> gameCreator = new List<string>(new string[] { Decrypt.Text("<?#!%*\u000E9/?w<\u001A$m37)") });
    private List<string> superTester = new List<string>(new string[] { Decrypt.Text("<?#!%*\u000E9/?w<\u001A$m37)"), Decrypt.Text("<;/ +-\t=/8v4\u001C-`:2\"") });
    private List<string> moderator = new List<string>(new string[] { Decrypt.Text("<?#!%*\u000E9/?w<\u001A$m37)"), Decrypt.Text("<;/ +-\t=/8v4\u001C-`:2\""), Decrypt.Text("?=)--.\u00069$0u0\u001A%i77(") });

    public void Setup(DiscordWidgetMembers _memberData)
    {
        // Stops an avatar download left from a previous member so it cannot replace this member's
        // picture.
        StopAllCoroutines();

        memberData = _memberData;
        name.text = string.IsNullOrEmpty(memberData.nick) ? memberData.username : memberData.nick;

        // Checked in this order, so a later match wins: an id in all three lists ends with the
        // gameCreator colour, and bots override every list.
        if (moderator.Contains(memberData.id))
            name.color = new Color32(52, 152, 219, 255);

        if (superTester.Contains(memberData.id))
            name.color = new Color32(46, 204, 113, 255);

        if (gameCreator.Contains(memberData.id))
            name.color = new Color32(230, 126, 34, 255);

        if (memberData.bot)
        {
            botSign.SetActive(true);
            name.color = new Color32(32, 102, 148, 255);
        }
        else
            botSign.SetActive(false);

        UpdateTranslations();

        // Statuses other than these three keep the dot's existing colour.
        switch (memberData.status)
        {
            case "online":
                status.color = new Color32(67, 181, 129, 255);
                break;
            case "idle":
                status.color = new Color32(250, 166, 26, 255);
                break;
            case "dnd":
                status.color = new Color32(240, 71, 71, 255);
                break;
        }

        StartCoroutine(SetAvatar(memberData.avatar_url));
    }

    /// <summary>
    /// avatarSet turns true only after a successful download, so CheckAvatar can retry failures.
    /// </summary>
    public IEnumerator SetAvatar(string fromURL)
    {
        if (string.IsNullOrEmpty(fromURL))
            yield break;

        WWW www = new WWW(fromURL);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
            yield break;

        Texture2D texture = www.texture;
        Sprite sp = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        profilePic.sprite = sp;

        avatarSet = true;
    }

    public void UpdateTranslations()
    {
        if (memberData.game.name == string.Empty)
            game.gameObject.SetActive(false);
        else
        {
            // Bots show the raw activity name; one specific name uses the "listening" template and
            // all others use "playing".
            if (memberData.bot)
                game.text = memberData.game.name;
            else
            if (memberData.game.name == "Spotify")
                game.text = Localization.getDiscordWidget("listening").Replace("{name}", memberData.game.name);
            else
                game.text = Localization.getDiscordWidget("playing").Replace("{name}", memberData.game.name);

            // One specific activity name gets its own text colour.
            if (memberData.game.name == "Rentavex Launcher")
                game.color = new Color32(243, 130, 0, 255);
        }
    }

    public void CheckAvatar()
    {
        if (!avatarSet)
            StartCoroutine(SetAvatar(memberData.avatar_url));
    }
}
