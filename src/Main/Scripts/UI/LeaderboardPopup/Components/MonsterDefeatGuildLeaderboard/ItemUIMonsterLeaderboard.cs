/*
 * Fills one leaderboard row from a MonsterDefeatRankingModel with rank, trophies, monster icon and
 * kill count, username, avatar and rewards, then looks up the user's guild separately. LoadData
 * awaits the monster icon and avatar sprites one after another, then starts LoadGuildInfo without
 * awaiting it. The guild name and avatar therefore appear after LoadData has returned. They are
 * cleared and hidden first, so a reused row shows no earlier guild until the lookup completes.
 */
using CombatSystem.Content;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class ItemUIMonsterLeaderboard : MonoBehaviour
{
    [SerializeField] private ItemUISlotRank itemRank;
    [SerializeField] private Image imgUserAvatar;
    [SerializeField] private TMPro.TMP_Text txtUsername;
    [SerializeField] private AvatarComponent itemGuildAvatar;
    [SerializeField] private Image iconMonster;
    [SerializeField] private TMPro.TMP_Text txtGuildName;
    [SerializeField] private TMPro.TMP_Text txtMonsterKilled;
    [SerializeField] private TMPro.TMP_Text txtTrophy;
    [SerializeField] private Transform posReward;

    public async UniTask LoadData(MonsterDefeatRankingModel data)
    {
        txtGuildName.text = "";
        itemGuildAvatar.gameObject.SetActive(false);
        itemRank.LoadRank(data.rank);
        txtTrophy.text = data.guildTrophy.ToString();
        var monsterSkeleton = ContentManager.Instance.GetCharacterData(data.killedData.monster_id);
        iconMonster.sprite = await GraphicLoader.Instance.LoadSpriteAsync(monsterSkeleton.IconPath);
        txtMonsterKilled.text = "x" + data.killedData.killed.FormatTokenSemicolon();
        // A null or empty nickname falls back to "User " plus the numeric id, e.g. userId 42 gives
        // "User 42", before Truncate(10) is applied.
        string username = string.IsNullOrEmpty(data.nickName) ? "User " + data.userId : data.nickName;
        txtUsername.text = username.Truncate(10);
        imgUserAvatar.sprite = await GraphicLoader.Instance.LoadSpriteAsync(SdkGuildHelper.GetUserAvatarUrl(data.avatarCode));
        posReward.FillData<ItemRewardData, ItemUISmallReward>(data.listReward, (dataItem, view, index) =>
        {
            view.LoadData(dataItem);
        });
        // Not awaited: LoadGuildInfo is async void, so its exceptions never reach LoadData's
        // caller.
        LoadGuildInfo(data.userId.ToString());
    }

    private async void LoadGuildInfo(string userId)
    {
        var info = await APIGame.GetUserInfoBasedId(userId);
        // With no user info the guild fields stay cleared and hidden; the same holds when the user
        // has no guild name.
        if (info == null)
        {
            return;
        }

        if (!string.IsNullOrEmpty(info.extra_data.guild_name))
        {
            // The shown guild name comes from the user record, while the icon and frame level come
            // from the game-server guild record fetched by guild_id.
            var gData = await SdkGuildHelper.GetGameServerGuildInfo(info.extra_data.guild_id, false);
            txtGuildName.text = info.extra_data.guild_name.Truncate(15);
            itemGuildAvatar.ApplyImageIcon(SdkGuildHelper.GetGuildIconPath(gData.extra_data.image));
            itemGuildAvatar.ShowFrameLevel(gData.extra_data.rank);
            itemGuildAvatar.gameObject.SetActive(true);
        }
    }
}
