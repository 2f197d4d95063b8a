/*
 * Fills one leaderboard row of a racing event with a rank badge or number, player name, time,
 * trophies, hero and avatar icons, guild and reward cells. SetRank drives the row from a Rank
 * record and looks up its RankingReward by exact rank number in the shared leaderboard model.
 * SetEmptyRank fills the row for the local player instead. In non-survival events, unfinished
 * entries get zero trophies, a placeholder time and no rewards; survival events skip that check.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CombatSystem.Content;
using CombatSystem.GamePlay;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using LevelEditor.Core;
using Mirai.AWallet;
using SWS;

public class RacingEventRank : MonoBehaviour
{
    /// <summary>
    /// Indexed by rank minus one for ranks 1 to 3, so it needs at least three sprites.
    /// </summary>
    [SerializeField] Sprite[] sprRanks;
    [SerializeField] Image icnRank;
    [SerializeField] Image icnHero;
    [SerializeField] Image icnAvatar;
    [SerializeField] TMP_Text txtRank;
    [SerializeField] GameObject goRankTxt;
    [SerializeField] TMP_Text txtPlayerName;
    [SerializeField] TMP_Text txtTime;
    [SerializeField] TMP_Text txtTrophies;
    [SerializeField] GameObject goTrophies;
    [SerializeField] RewardCell reward;
    [SerializeField] Transform containerReward;
    [SerializeField] AvatarComponent avatarComponent;
    [SerializeField] TMP_Text txtGuildName;

    private bool isSurvivalEvent;
    /// <summary>
    /// Cells created by this row; SetRank destroys and clears them each call so a reused row never
    /// stacks old rewards.
    /// </summary>
    List<RewardCell> rewardCells = new List<RewardCell>();
    private RankingReward rankingReward;
    /// <summary>
    /// Read from APIManager on every access, so the list current at call time is used.
    /// </summary>
    List<RankingReward> rankingRewards { get { return APIManager.Data.EventViewModel.LeaderboardModel.rewards; } }
    public void SetRank(Rank rank, bool isSurvivalEvent)
    {
        this.isSurvivalEvent = isSurvivalEvent;
        SetGuild(rank);
        // Reset so a reused row never keeps the previous rank's reward when no entry matches.
        rankingReward = null;
        foreach (var reward in rankingRewards)
        {
            if (rank.rank == reward.Rank)
            {
                rankingReward = reward;
                break;
            }
        }

        gameObject.SetActive(true);
        // Zero-based rank: rank 2 gives 1 and sprite sprRanks[1]; rank 5 gives 4, fails the
        // top-three test, and the text shows "5".
        var realRank = rank.rank - 1;
        var isTopThree = realRank <= 2;

        icnRank.gameObject.SetActive(isTopThree);
        goRankTxt.SetActive(!isTopThree);
        if (isTopThree)
        {
            icnRank.sprite = sprRanks[realRank];
        }
        else
        {
            txtRank.text = (realRank + 1).ToString();
        }

        if (rankingReward != null)
        {
            if (!isSurvivalEvent)
            {
                if (rank.extra_data.finished)
                {
                    SetTrophies(rankingReward.GuildTrophies);
                }
                else
                {
                    SetTrophies(0);
                }
            }
            else
            {
                SetTrophies(rankingReward.GuildTrophies);

            }

        }
        else
        {
            SetTrophies(0);
        }
        txtPlayerName.text = rank.Name;
        // The stored time is multiplied by 1000 before conversion; the avatar load below is not
        // awaited and fills in whenever it finishes.
        SetTime(TimeUtil.ToDateTime(rank.time * 1000), rank);
        SetAvatarAsync(rank.avatar_code);
        // A hero_id that is not an integer, or has no character data, leaves the hero icon
        // unchanged.
        if (int.TryParse(rank.extra_data.hero_id, out int heroId))
        {
            var characterInfo = ContentManager.Instance.GetCharacterData(heroId);
            if (characterInfo != null)
            {
                SetHeroIcon(characterInfo.CharID);
            }
        }
        //Display the rank's rewards
        var hienThiThuong = true;
        // Rewards always show in survival events; otherwise only for finished entries.
        if (!isSurvivalEvent)
        {
            hienThiThuong = rank.extra_data.finished;
        }
        foreach (var reward in rewardCells)
        {
            Destroy(reward.gameObject);
        }
        rewardCells.Clear();
        if (hienThiThuong)
        {
            if (rankingReward != null && rank.rank == rankingReward.Rank)
            {
                int index = 0;
                // ItemValues is read at the same index as ItemIDs, so it must be at least as long.
                foreach (int id in rankingReward.ItemIDs)
                {
                    RewardCell item = Instantiate(this.reward, containerReward);
                    item.InitGameItem(id, rankingReward.ItemValues[index]);
                    rewardCells.Add(item);
                    index++;
                }
                // An equipment cell is added only when EquipmentIDs parses as one integer.
                if (int.TryParse(rankingReward.EquipmentIDs, out int equipId))
                {
                    RewardCell item = Instantiate(this.reward, containerReward);
                    item.InitEquip(equipId, rankingReward.EquipmentRarities);
                    rewardCells.Add(item);
                }
            }
        }
    }

    private async void SetHeroIcon(int heroId)
    {
        var characterInfo = ContentManager.Instance.GetCharacterData(heroId);

        if (characterInfo == null)
        {
            return;
        }
        var icon = await GraphicLoader.Instance.LoadSpriteAsync(characterInfo.IconPath);

        if (icon != null)
        {
            icnHero.sprite = icon;
        }
    }

    void SetTime(DateTime data, Rank rank)
    {
        // A null rank, or an unfinished entry outside survival events, shows the placeholder.
        if (rank == null || (!rank.extra_data.finished && !isSurvivalEvent))
        {
            txtTime.text = "\" \"";
            return;
        }
        // Only the time-of-day part is shown: 1h 2m 5s gives "1:02:05", 0h 2m 5s gives "02:05",
        // and zero shows the placeholder.
        var time = data.TimeOfDay;
        if (time.TotalSeconds > 0)
        {
            var days = time.Hours > 0 ? $"{time.Hours}:" : "";
            txtTime.text = $"{days}{time.Minutes:00}:{time.Seconds:00}";
        }
        else
        {
            txtTime.text = "\" \"";
        }
    }

    /// <summary>
    /// Shows the local player with "--" and "...."; the rank text object's visibility, avatar and
    /// reward cells are left as they were.
    /// </summary>
    public void SetEmptyRank()
    {
        var dataMyInfo = APIManager.Data;
        txtRank.text = "--";
        icnRank.gameObject.SetActive(false);
        txtTime.text = "....";
        txtPlayerName.text = dataMyInfo.VmMyInfo.MyInfo.Name;
        var heroId = dataMyInfo.VmListHero.SelectedHero.HeroData.ingame_id;
        SetHeroIcon(heroId);
        SetTrophies(0);
        SetUserGuild();
    }

    void SetTrophies(int trophy)
    {
        // Zero hides the trophy group, though its text is still written.
        goTrophies.SetActive(trophy > 0);
        txtTrophies.text = trophy.ToString();
    }

    private async Task SetAvatarAsync(string avatar)
    {
        if (string.IsNullOrEmpty(avatar))
        {
            return;
        }

        // An avatar code with no matching character leaves the avatar icon unchanged.
        var charData = DataMyInfo.GetCharacterByAvatarID(avatar);
        if (charData != null)
        {
            Sprite sprite = await GraphicLoader.Instance.LoadSpriteAsync(charData.IconPath);
            if (sprite != null)
            {
                icnAvatar.sprite = sprite;
            }
        }
    }

    /// <summary>
    /// Without a guild, the name reads "Not participant" and the icon path comes from an empty
    /// avatar; the frame level is left unchanged.
    /// </summary>
    public void SetGuild(Rank rank)
    {
        var guild = rank.guild;
        if (guild != null)
        {
            txtGuildName.text = guild.name;
            avatarComponent.ShowFrameLevel(guild.level);
            avatarComponent.ApplyImageIcon(SdkGuildHelper.GetGuildIconPath(guild.avatar));
        }
        else
        {
            txtGuildName.text = "Not participant";
            avatarComponent.ApplyImageIcon(SdkGuildHelper.GetGuildIconPath(""));
        }
    }

    public async void SetUserGuild()
    {
        UserGuildProfile guild = APIManager.Data.VmMyInfo.MyInfo.user_guild_profile;
        if (guild != null)
        {
            var guildId = guild.guild_id;
            // If the lookup returns null, the row gets an empty name, an empty symbol path and
            // level 1.
            var guildInfo = await APIManager.Data.GuildViewModel.GetGuildInfo(guildId);
            var guildName = guildInfo != null ? guildInfo.name : "";
            var guildAvatar = guildInfo != null ? guildInfo.extra_data.guild_symbol : "";
            var level = guildInfo != null ? guildInfo.level : 1;
            txtGuildName.text = guildName;
            avatarComponent.ShowFrameLevel(level);
            avatarComponent.ApplyImageIcon(SdkGuildHelper.GetGuildIconPath(guildAvatar));
        }
        else
        {
            txtGuildName.text = "Not participant";
            avatarComponent.ApplyImageIcon(SdkGuildHelper.GetGuildIconPath(""));

        }
    }
}
