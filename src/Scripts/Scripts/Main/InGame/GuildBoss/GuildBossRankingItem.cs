/*
 * Fills one row of a guild boss ranking list from a GuildBossRankingItemModel. SetData writes the
 * rank, trophies, name, damage text and avatar, then hands the reward list to SetRankingReward,
 * which shows one reward slot per reward and hides the rest. Each reward's item icon comes from
 * the content data for its id kind, and its rarity icon comes from the rarity service. Both are
 * chosen by testing the id as equipment, then game item, then character. Ranks one to three show a
 * cup sprite in place of the rank number.
 */
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Content;
using CombatSystem.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GuildBossRankingItem : MonoBehaviour
{
    [SerializeField] private TMP_Text textRank;
    [SerializeField] private TMP_Text txtTrophy;
    [SerializeField] private Image imageRankCup;
    [SerializeField] private Sprite[] rankCupSprites;
    [SerializeField] private AvatarComponent avatarComponent;
    [SerializeField] private TMP_Text textUserName;
    [SerializeField] private TMP_Text textBossDamage;
    /// <summary>
    /// The {0} placeholder receives bossDamageCaused.
    /// </summary>
    [SerializeField] private string textBossDamageFormat = "Boss Damage {0}";
    [SerializeField] private ChapterRewardItem[] rankingRewardItems;

    /// <summary>
    /// The service is looked up from ServiceManager on every access, not cached.
    /// </summary>
    private IRarityService rarityService => ServiceManager.Instance.GetService<IRarityService>();

    public void SetData(GuildBossRankingItemModel model)
    {
        SetRanking(model.userRank);
        txtTrophy.text = model.trophies.ToString();
        textUserName.text = model.userName;
        textBossDamage.text = string.Format(textBossDamageFormat, model.bossDamageCaused);
        avatarComponent.ApplyImageIcon(SdkGuildHelper.GetUserAvatarUrl(model.userAvatarUrl));
        SetRankingReward(model.rankingReward);
    }

    /// <summary>
    /// Returns an empty path when the rarity id has no data or the id matches none of the three
    /// kinds. Equipment and game items share EquipIconPath, while characters use HeroIconPath.
    /// </summary>
    private string GetRarityIconPath(string itemId, int rarityId)
    {
        var rarityData = rarityService.GetRarityData(rarityId);
        if (rarityData == null)
        {
            return "";
        }

        var path = "";
        if (GameItemIDHelper.IsEquipmentId(itemId))
        {
            path = rarityData.EquipIconPath;
        }
        else if (GameItemIDHelper.IsGameItemId(itemId))
        {
            path = rarityData.EquipIconPath;
        }
        else if (GameItemIDHelper.IsCharacterId(itemId))
        {
            path = rarityData.HeroIconPath;
        }

        return path;
    }

    /// <summary>
    /// Returns an empty path for ids that match none of the three kinds.
    /// </summary>
    private string GetItemIconPath(string itemId)
    {
        var path = "";

        if (GameItemIDHelper.IsEquipmentId(itemId))
        {
            var data = ContentManager.Instance.GetEquipmentData(GameItemIDHelper.ConvertFromString(itemId));
            path = data.IconPath;
        }
        else if (GameItemIDHelper.IsGameItemId(itemId))
        {
            var data = ContentManager.Instance.GetGameItem(GameItemIDHelper.ConvertFromString(itemId));
            var rarityData = rarityService.GetRarityData((int)data.Rarity);
            path = data.IconPath;
        }
        else if (GameItemIDHelper.IsCharacterId(itemId))
        {
            var data = ContentManager.Instance.GetCharacterData(GameItemIDHelper.ConvertFromString(itemId));
            path = data.IconPath;
        }

        return path;
    }
    
    /// <summary>
    /// Reward i fills slot i, so the reward count must not exceed rankingRewardItems.Length.
    /// </summary>
    private void SetRankingReward(IEnumerable<RankingRewardItemModel> rankingReward)
    {
        // A null or empty list hides every slot.
        if (rankingReward == null || rankingReward.Count() == 0)
        {
            foreach (var item in rankingRewardItems)
            {
                item.gameObject.SetActive(false);
            }
            return;
        }
        
        List<RankingRewardItemModel> rankingRewards = rankingReward.ToList();

        for (int i = 0; i  < rankingRewards.Count; i++)
        {
            rankingRewardItems[i].gameObject.SetActive(true);
            var itemIconPath = GetItemIconPath(rankingRewards[i].itemId);
            var itemRarityIconPath = GetRarityIconPath(rankingRewards[i].itemId, rankingRewards[i].rarity);
            rankingRewardItems[i].SetData(itemRarityIconPath, itemIconPath, rankingRewards[i].itemCount);
        }

        // Hides leftover slots. For example, two rewards with four slots show slots 0 and 1 and
        // hide slots 2 and 3.
        for (int i = rankingRewards.Count; i < rankingRewardItems.Length; i++)
        {
            rankingRewardItems[i].gameObject.SetActive(false);
        }
    }

    private void SetRanking(int userRank)
    {
        // Rank 2 uses rankCupSprites[1], so the array needs at least three sprites. Zero and
        // negative ranks fall to the text branch. Both objects are set on each call so that
        // whichever form an earlier call showed is switched off.
        if (userRank >= 1 && userRank <= 3)
        {
            textRank.gameObject.SetActive(false);
            imageRankCup.gameObject.SetActive(true);
            imageRankCup.sprite = rankCupSprites[userRank - 1];
        }
        else
        {
            textRank.gameObject.SetActive(true);
            imageRankCup.gameObject.SetActive(false);
            textRank.text = userRank.ToString();
        }
        
    }
}
