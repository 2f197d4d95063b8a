/*
 * Fills a detail panel with a user's name, avatar, guild name and guild join date. When the user
 * is not in a guild, the guild name and join date fall back to the serialized default texts, and
 * both switch to the normal colours instead of the joined ones.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class UserDetailBasicInfo : MonoBehaviour
{
    [SerializeField] private AvatarComponent imageUserAvatar;
    [SerializeField] private string defaultGuildNameText = "Unknown";
    [SerializeField] private string defaultJoinTimeText = "Unknown";

    [SerializeField] private TMP_Text textUserName;
    [SerializeField] private TMP_Text textGuildName;
    [SerializeField] private Color joinedGuildTextColor;
    [SerializeField] private Color normalGuildTextColor;
    [SerializeField] private TMP_Text textJoinTime;
    [SerializeField] private Color joinedGuildTimeTextColor;
    [SerializeField] private Color normalGuildTimeTextColor;

    public void SetData(UserDetailBasicInfoData data)
    {
        textUserName.text = data.userName;
        textGuildName.text = data.isInGuild ? data.guildName : defaultGuildNameText;
        textGuildName.color = data.isInGuild ? joinedGuildTextColor : normalGuildTextColor;
        textJoinTime.text = data.isInGuild ? GetJoinTimeText(data.joinTime) : defaultJoinTimeText;
        textJoinTime.color = data.isInGuild ? joinedGuildTimeTextColor : normalGuildTimeTextColor;
        imageUserAvatar.ApplyImageIcon(data.userAvatarUrl);
    }

    /// <summary>
    /// joinTime is treated as a count of seconds and is shown in the current culture's short date
    /// format.
    /// </summary>
    private string GetJoinTimeText(long joinTime)
    {
        var theTime = TimeUtil.ToDateTimeFromSeconds(joinTime);
        return theTime.ToShortDateString();
    }
}
