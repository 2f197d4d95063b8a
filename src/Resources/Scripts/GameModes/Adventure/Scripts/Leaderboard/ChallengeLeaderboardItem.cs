/*
 * Draws one row of a challenge leaderboard: rank, hero icon, player name, guild, finishing time
 * and ranking reward. Rows whose data has no rank are hidden and otherwise left unchanged.
 */
using System;
using System.Collections.Generic;
using CombatSystem.Content;
using CombatSystem.GamePlay;
using LevelEditor.Content.Scriptable;
using Reward;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SdkGuilds.Scripts;

public class ChallengeLeaderboardItem: FancyScrollView.FancyScrollRectCell<ChallengeLeaderboardData, ChallengeLeaderboardContext>
{
    [SerializeField] private RankComponent rankComponent;
    [SerializeField] private Image icnHero;
    [SerializeField] private TMP_Text txtPlayerName;
    [SerializeField] private AvatarComponent avatarComponent;
    [SerializeField] private TMP_Text txtTime;
    [SerializeField] private TMP_Text txtGuildName;
    [SerializeField] private RewardScroller rewardScroller;

    public override void UpdateContent(ChallengeLeaderboardData itemData)
    {
        // The row is hidden first and shown only after the null check, so an entry without rank
        // data stays hidden.
        gameObject.SetActive(false);
        var rank = itemData.rank;
        if (rank == null)
        {
            return;
        }
        gameObject.SetActive(true);
        
        rankComponent.SetRank(itemData.rank.rank);
        // avatar_code is read as a character id; a non-numeric code or an unknown character leaves
        // the hero icon as it was.
        if (int.TryParse(rank.user.extra_data.avatar_code, out var heroId))
        {
            var character = ContentManager.Instance.GetCharacterData(heroId);
            if (character != null)
            {
                // Passes the character's CharID, which SetHeroIcon looks up again to get the icon
                // path.
                SetHeroIcon(character.CharID);
            }
        }
        txtPlayerName.text = rank.user.extra_data.nickname;

        SetGuild(rank);
        // rank.time is multiplied by 1000 as a long before conversion, and only the time of day of
        // the result is displayed.
        SetTime((rank.time * 1000L).ToDateTime());
        InitReward(itemData.reward);
    }

    async private void SetHeroIcon(int heroId)
    {
        var character = ContentManager.Instance.GetCharacterData(heroId);
        if (character == null)
        {
            return;
        }

        // The sprite loads asynchronously and is applied only if one comes back.
        var sprite = await GraphicLoader.Instance.LoadSpriteAsync(character.IconPath);
        if (sprite != null)
        {
            icnHero.sprite = sprite;
        }
    }

    public void SetGuild(AdventureV2Rank rank)
    {
        var guild = rank.guild;
        // With a guild, the row shows its name, level frame and icon; otherwise it shows fixed
        // text and an icon path built from an empty string.
        if (guild != null)
        {
            txtGuildName.text = guild.name;
            avatarComponent.ShowFrameLevel(guild.level);
            avatarComponent.ApplyImageIcon(guild.avatar.GetGuildIconPath());
        }
        else
        {
            txtGuildName.text = "Not participant";
            avatarComponent.ApplyImageIcon("".GetGuildIconPath());
        }
    }
    void SetTime(DateTime data)
    {
        var time = data.TimeOfDay;
        // Example: 1 h 2 min 3 s shows "1:02:03", 0 h 5 min 7 s shows "05:07", and a zero time of
        // day shows a pair of quote marks around a space.
        if (time.TotalSeconds > 0)
        {
            var statHour = time.Hours > 0 ? $"{time.Hours}:" : "";
            txtTime.text = $"{statHour}{time.Minutes:00}:{time.Seconds:00}";
        }
        else
        {
            txtTime.text = "\" \"";
            return;
        }
    }

    /// <summary>
    /// Builds the same -1 padded entries as AdventureFloorInfo2 but leaves isClaim false; a null
    /// reward leaves the scroller's previous entries in place.
    /// </summary>
    void InitReward(IChallengeRankingReward reward)
    {       
        if (reward == null)
        {
            return;
        }
        var equipRewards = reward.GetEquips();
        var itemRewards = reward.GetItems();

        List<RewardAdventureItemData> datas = new List<RewardAdventureItemData>();

        foreach (var equip in equipRewards)
        {
            datas.Add(new RewardAdventureItemData()
            {
                equips = equip,
                items = new ValueTuple<int, int>(-1,0)
            });
        }

        foreach (var item in itemRewards)
        {
            datas.Add(new RewardAdventureItemData()
            {
                equips = new ValueTuple<int, int>(-1,0),
                items = item
            });
        }
        
        rewardScroller.UpdateItem(datas);
    }
}

public class ChallengeLeaderboardData
{
    /// <summary>
    /// UpdateContent and InitReward treat a null value in either field as nothing to show.
    /// </summary>
    public AdventureV2Rank rank;
    public IChallengeRankingReward reward;
}
