/*
 * Fills one personal leaderboard row from a data model. ApplyData handles three cases: a
 * placeholder becomes an invisible, unclickable row; a model with no view data leaves the loading
 * indicator on; any other model fills rank, name, damage, trophies, avatars, guild info and reward
 * slots. Reward icons are found from the kind of each item id, through the content manager and the
 * rarity service. A click reports the row's index through onSelect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Content;
using CombatSystem.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WorldBossPersonalLeaderboardBrowserItem : MonoBehaviour
{
    /// <summary>
    /// Receives the index last passed to ApplyData when the row's button is clicked.
    /// </summary>
    public Action<int> onSelect;

    [SerializeField] private RankComponent rankComponent;

    [SerializeField] private GameObject loadingObject;
    [SerializeField] private AvatarComponent avatarComponent;
    [SerializeField] private AvatarComponent guildAvatarComponent;
    [SerializeField] private Image imageNotInGuild;

    [SerializeField] private TMP_Text textUsername;
    [SerializeField] private TMP_Text textGuildName;
    [SerializeField] private TMP_Text textBossDamage;
    [SerializeField] private TMP_Text textTrophiesRewarded;
    [SerializeField] private ChapterRewardItem[] rewardItems;

    [SerializeField] private GameObject highlightObject;
    [SerializeField] private Button buttonSelect;
    [SerializeField] private GuildBrowserItemTheme itemTheme;
    [SerializeField] private CanvasGroup canvasGroup;

    private int index;
    
    private IRarityService rarityService => ServiceManager.Instance.GetService<IRarityService>();
    
    private void Awake()
    {
        buttonSelect.onClick.AddListener(OnClick);
    }

    private void OnDestroy()
    {
        buttonSelect.onClick.RemoveListener(OnClick);
    }

    void OnClick()
    {
        onSelect?.Invoke(index);
    }

    /// <summary>
    /// Resets alpha, interactability and the loading indicator for whichever case applies. This
    /// matters because the scroll view calls it for both new and recycled rows.
    /// </summary>
    public async void ApplyData(int index, WorldBossPersonalLeadboardDataModel model)
    {
        this.index = index;
        if (model.isEmptyModel)
        {
            loadingObject.SetActive(false);
            buttonSelect.interactable = false;
            // Alpha 0 hides the row but keeps its place in the layout, so placeholder rows still
            // take up space in the list.
            canvasGroup.alpha = 0;
            return;
        }

        loadingObject.SetActive(true);
        buttonSelect.interactable = true;
        canvasGroup.alpha = 1;
        WorldBossPersonalLeadboardViewModel viewModel = model.model;
        
        // A non-empty model without view data counts as still loading: the loading object stays on
        // and none of the row's fields are set.
        if (viewModel == null)
        {
            Debug.Log($"data model at index {index} is null");
            return;
        }

        loadingObject.SetActive(false);
        SetItemRank(viewModel.rank);
        // The row takes the special theme when its rank equals the viewing user's rank.
        SetPersonalItemTheme(viewModel.rank == model.currentUserRank);
        textUsername.text = viewModel.userName;
        textBossDamage.text = Helper.Math.MathHelper.ConvertNumberToText(viewModel.bossDamage);
        textTrophiesRewarded.text = viewModel.rewardedTrophies.ToString();
        avatarComponent.ApplyImageIcon(SdkGuildHelper.GetUserAvatarUrl(viewModel.userAvatarUrl ?? ""));

        // A null or empty guild name means no guild: the placeholder image and a fixed label are
        // shown in place of the guild avatar.
        if (String.IsNullOrEmpty(viewModel.guildName))
        {
            imageNotInGuild.gameObject.SetActive(true);
            guildAvatarComponent.gameObject.SetActive(false);
            textGuildName.text = "Not in Guild";
        }
        else
        {
            imageNotInGuild.gameObject.SetActive(false);
            guildAvatarComponent.gameObject.SetActive(true);
            textGuildName.text = viewModel.guildName;
            guildAvatarComponent.ApplyImageIcon(SdkGuildHelper.GetGuildIconPath
                (viewModel.guildAvatarUrl ?? ""));
            guildAvatarComponent.ShowFrameLevel(viewModel.bossDamage);
        }

        SetRankingReward(viewModel.rankingRewards);
    }

    /// <summary>
    /// Hides every slot first, so slots this row does not use stay hidden after recycling. It then
    /// fills slot i from reward i and skips null slots. The list must not hold more rewards than
    /// there are slots, or the index runs past rewardItems.
    /// </summary>
    void SetRankingReward(IEnumerable<RankingRewardItemModel> rankingReward)
    {
        foreach (ChapterRewardItem rewardItem in rewardItems)
        {
            if (rewardItem != null)
            {
                rewardItem.gameObject.SetActive(false);
            }
        }

        if (rankingReward == null || rankingReward.Count() == 0)
        {
            return;
        }

        List<RankingRewardItemModel> rewards = rankingReward.ToList();
        for (int i = 0; i < rewards.Count; i++)
        {
            if (rewardItems[i] == null)
            {
                continue;
            }

            rewardItems[i].gameObject.SetActive(true);
            string iconPath = GetItemIconPath(rewards[i].itemId);
            string rarityIconPath = GetRarityIconPath(rewards[i].itemId, rewards[i].rarity);
            rewardItems[i]
                .SetData(rarityIconPath, iconPath, rewards[i].itemCount, null, RewardUnlockStatus.Unlocked);
        }
    }

    /// <summary>
    /// Picks the rarity frame by item kind: equipment and game items both use the equipment frame,
    /// and characters use the hero frame. An unknown rarity, or an id of none of these kinds, gives
    /// an empty string.
    /// </summary>
    private string GetRarityIconPath(string itemId, int rarityId)
    {
        IRarityData data = rarityService.GetRarityData(rarityId);
        if (data == null)
        {
            return "";
        }

        string iconPath = "";
        if (GameItemIDHelper.IsEquipmentId(itemId))
        {
            iconPath = data.EquipIconPath;
        }
        else if (GameItemIDHelper.IsGameItemId(itemId))
        {
            iconPath = data.EquipIconPath;
        }
        else if (GameItemIDHelper.IsCharacterId(itemId))
        {
            iconPath = data.HeroIconPath;
        }

        return iconPath;
    }
    
    /// <summary>
    /// Looks up the icon in the content that matches the id's kind, tested in the same order as
    /// GetRarityIconPath. An id of no known kind gives an empty string.
    /// </summary>
    private string GetItemIconPath(string itemId)
    {
        string iconPath = "";
        if (GameItemIDHelper.IsEquipmentId(itemId))
        {
            iconPath = ContentManager.Instance.GetEquipmentData(GameItemIDHelper.ConvertFromString(itemId)).IconPath;
        }
        else if (GameItemIDHelper.IsGameItemId(itemId))
        {
            IGameItem item =
                ContentManager.Instance.GetGameItem(GameItemIDHelper.ConvertFromString(itemId));
            IRarityData rarityData = rarityService.GetRarityData((int)item.Rarity);
            iconPath = item.IconPath;
        }
        else if (GameItemIDHelper.IsCharacterId(itemId))
        {
            iconPath = ContentManager.Instance.GetCharacterData(GameItemIDHelper.ConvertFromString(itemId))
                .IconPath;
        }

        return iconPath;
    }

    void SetItemRank(int rank)
    {
        rankComponent.SetRank(rank);
    }

    void SetPersonalItemTheme(bool isOwner)
    {
        if (isOwner)
        {
            itemTheme.SetSpecial();
            return;
        }

        itemTheme.SetNormalTheme();
    }
}
