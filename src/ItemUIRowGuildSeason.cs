/*
 * Fills one guild row of the season leaderboard from a GuildScoreData entry. LoadData hides the
 * row, sets the guild name and starts the owner lookup without awaiting it. It then runs
 * ProcessLoadData, which applies level and avatar from guild metadata, then member count and
 * trophies from the game server, before showing the row again. The panel calls SetItemRank
 * separately with the absolute position.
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

public class ItemUIRowGuildSeason : MonoBehaviour
{
    [SerializeField] private TMP_Text txtRankPos;
    [SerializeField] private TMP_Text txtGuildName;
    [SerializeField] private TMP_Text txtGuildMaster;
    [SerializeField] private TMP_Text txtLevel;
    [SerializeField] private TMP_Text txtMember;
    [SerializeField] private TMP_Text txtTrophies;
    [SerializeField] private Image imgCup;
    [SerializeField] private AvatarComponent avatarComponent;
    [SerializeField] private Sprite[] cupsSprite;

    public void LoadData(GuildScoreData data)
    {
        // Hidden until ProcessLoadData finishes, so a half-filled row is not shown.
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
            txtLevel.text = $"Level {metadata.level}";
            avatarComponent.ShowFrameLevel(metadata.level);
            avatarComponent.ApplyImageIcon(SdkGuildHelper.GetGuildIconPath(metadata?.avatar ?? ""));
        }

        GameServerGuildInfo serverInfo = await GetGameServerGuildInfo(guildData._id);
        if (serverInfo != null)
        {
            // Example: UserCount 11 with 30 slots shows "10/30".
            txtMember.text = $"{guildData.UserCount - 1}/{serverInfo.slot}";
            txtTrophies.text = $"{serverInfo.trophy.FormatTokenSemicolon()}";
        }

        gameObject.SetActive(true);
    }

    public void SetItemRank(int rank)
    {
        // Positions 1 to 3 show the cup at cupsSprite[rank - 1] instead of text, and 0 shows "--".
        if (rank > 0 && rank < 4)
        {
            txtRankPos.gameObject.SetActive(false);
            imgCup.gameObject.SetActive(true);
            imgCup.sprite = cupsSprite[rank - 1];
        }
        else
        {
            if (rank == 0)
                txtRankPos.text = "--";
            else
                txtRankPos.text = $"{rank}";

            txtRankPos.gameObject.SetActive(true);
            imgCup.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Failures return null unless throwException is true, which leaves the member and trophy text
    /// unchanged.
    /// </summary>
    private async Task<GameServerGuildInfo> GetGameServerGuildInfo(string guildId, bool forcedFetch = false,
        bool throwException = false)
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
            txtGuildMaster.text = SdkGuildHelper.GetUserName(searchedOwner[0]);
        }
        catch (Exception)
        {
            // Any error in the lookup, such as an empty result list, shows "Undefined".
            txtGuildMaster.text = "Undefined";
        }
    }
}
