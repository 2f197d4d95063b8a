/*
 * Fills one guild row of a season-end ranking from a GuildScoreData entry. LoadData hides the row,
 * sets the guild name at once and starts a separate owner-name lookup. ProcessLoadData then
 * applies level and avatar from guild metadata, and rank, member count and trophies from the game
 * server. It shows the row again when that finishes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using Mirai;
using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemUIGuildSeasonEndRow : MonoBehaviour
{
    [SerializeField] private ItemUISlotRank itemRank;
    [SerializeField] private AvatarComponent itemGuildAvatar;
    [SerializeField] private TMP_Text txtGuildOwnerName;
    [SerializeField] private TMP_Text txtGuildName;
    [SerializeField] private TMP_Text txtGuildLevel;
    [SerializeField] private TMP_Text txtGuildMember;
    [SerializeField] private TMP_Text txtGuildTrophy;

    public async void LoadData(GuildScoreData data)
    {
        // The row stays hidden until ProcessLoadData finishes; the owner name may arrive before or
        // after that.
        gameObject.SetActive(false);

        GuildData guild = data.guild;
        txtGuildName.text = guild.name;
        SetGuildOwnerName(guild);

        ProcessLoadData(guild).Forget();
    }

    private async UniTask ProcessLoadData(GuildData guildData)
    {
        GuildInfoMetadata metadata = SdkGuildHelper.GetGuildMetadata(guildData);
        if (metadata != null)
        {
            txtGuildLevel.text = $"Level {metadata.level}";
            itemGuildAvatar.ShowFrameLevel(metadata.level);
            itemGuildAvatar.ApplyImageIcon(SdkGuildHelper.GetGuildIconPath(metadata?.avatar ?? ""));
        }

        GameServerGuildInfo serverInfo = await GetGameServerGuildInfo(guildData._id);
        if (serverInfo != null)
        {
            itemRank.LoadRank(serverInfo.rank);
            // Shows UserCount minus one over the server slot count, e.g. UserCount 11 with 30
            // slots shows "10/30".
            txtGuildMember.text = $"{guildData.UserCount - 1}/{serverInfo.slot}";
            txtGuildTrophy.text = $"{serverInfo.trophy.FormatTokenSemicolon()}";
        }

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns null instead of throwing unless throwException is set, so a failed fetch leaves the
    /// server-driven fields unchanged.
    /// </summary>
    private async Task<GameServerGuildInfo> GetGameServerGuildInfo(string guildId, bool forcedFetch = false, bool throwException = false)
    {
        try
        {
            return await SdkGuildHelper.GetGameServerGuildInfo(guildId, forcedFetch);
        }
        catch (Exception e)
        {
            if (throwException) throw e;
            return null;
        }
    }

    private async void SetGuildOwnerName(GuildData guild)
    {
        List<string> ownerId = new List<string> { SdkGuildHelper.GetGuildLeader(guild) };
        try
        {
            List<SearchedUserData> searchedOwner = await SdkGuildHelper.SearchUserDatas(ownerId, false);
            txtGuildOwnerName.text = SdkGuildHelper.GetUserName(searchedOwner[0]);
        }
        catch (Exception)
        {
            // Any failure in the lookup, including an empty search result, shows "Undefined".
            txtGuildOwnerName.text = "Undefined";
        }
    }
}
