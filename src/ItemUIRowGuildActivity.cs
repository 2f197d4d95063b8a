/*
 * Fills one member row of the guild activity leaderboard: rank display, name, trophies, an avatar
 * chosen from the user's avatar code, and the guild name.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Mirai;
using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemUIRowGuildActivity : MonoBehaviour
{
    [SerializeField] private TMP_Text txtRankPos;
    [SerializeField] private TMP_Text txtName;
    [SerializeField] private TMP_Text txtGuildName;
    [SerializeField] private TMP_Text txtTrophies;
    [SerializeField] private Image imgCup;
    [SerializeField] private AvatarComponent avatarComponent;
    [SerializeField] private Sprite[] cupsSprite;

    public void LoadData(ActivityData.ActivityUserData data)
    {
        // The panel's GetCellView calls SetItemRank again right after this with the absolute page
        // position.
        SetItemRank(data.rank);
        // A null user name falls back to "User " followed by the numeric id.
        txtName.text = data.user.name ?? $"User {data.user.id}";

        // The trophy text is optional and is skipped when not assigned.
        if (txtTrophies)
            txtTrophies.text = data.trophy.FormatTokenSemicolon();

        avatarComponent.ApplyImageIcon(DataMyInfo.GetCharacterByAvatarID(data.user.extra_data.avatar_code).IconPath);

        var guild = data.guild;
        // Users without a guild show an empty guild name.
        if (guild == null)
        {
            txtGuildName.text = "";
            return;
        }

        txtGuildName.text = guild.name;
    }

    public void SetItemRank(int rank)
    {
        // Ranks 1 to 3 replace the number with a cup sprite at index rank - 1, so cupsSprite needs
        // at least three entries. Rank 0 means unranked and shows "--".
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

    private async Task<string> GetGuildOwnerName(GuildData guild)
    {
        List<string> ownerId = new List<string> { SdkGuildHelper.GetGuildLeader(guild) };
        try
        {
            List<SearchedUserData> searchedOwner = await SdkGuildHelper.SearchUserDatas(ownerId, false);
            return SdkGuildHelper.GetUserName(searchedOwner[0]);
        }
        catch (Exception)
        {
            // A failed lookup, including an empty result list, yields "New user".
            return "New user";
        }
    }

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
}
