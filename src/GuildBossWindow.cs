/*
 * Drives the guild boss list screen. When properties arrive, it shows the remaining fight tickets,
 * builds one item model per active boss plus locked placeholders for configured bosses that have
 * no active entry, and asks the scroll view to redraw once it is usable. The window is both data
 * source and delegate for the scroll view, which calls back for items and for play, leaderboard,
 * select and per-item refresh actions. Play, leaderboard and item refresh first check whether the
 * player was removed from the guild. While no tickets remain, Update counts down to local
 * midnight, then reloads guild and boss data and feeds it back through SetProperties.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading.Tasks;
using Configs;
using Cysharp.Threading.Tasks;
using deVoid.Exceptions;
using deVoid.UIFramework;
using DG.Tweening;
using MetaTimelines;
using Mirai;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GuildBossWindow : BaseMainMenuWindow<GuildBossWindowProperties>, IGuildBossBrowserDatasource, IGuildBossBrowserDelegate
{
   
   [SerializeField]
   private TMP_Text textTicket;

   [SerializeField] 
   private TMP_Text textRefreshTicket;

   [SerializeField]
   private GameObject refreshTicketBubble;

   [SerializeField]
   private Color normalTextTicketColor;

   [SerializeField]
   private Color notValidTextTicketColor;

   [SerializeField]
   private string textTicketFormat = "{0}/{1}";

   [SerializeField]
   private GuildBossScrollView guildBossScrollView;

   [SerializeField]
   private float scrollDuration = 0.5f;
   
   /// <summary>
   /// Seconds left until the next local midnight. It is set only when no tickets remain, and
   /// reaching 0 triggers one reload.
   /// </summary>
   private float refreshTime = 0.0f;
   
   /// <summary>
   /// Backing list for the scroll view: active bosses in server order, then locked placeholders.
   /// Indices passed to the delegate callbacks refer to positions in this list.
   /// </summary>
   private List<GuildBossItemModel> allGuildBossItem = new List<GuildBossItemModel>();

   protected override void Awake()
   {
      // Assigned before base.Awake; RefreshView later waits until both references are non-null
      // before redrawing.
      guildBossScrollView.Datasource = this;
      guildBossScrollView.Delegate = this;
      base.Awake();
   }

   protected override void OnDestroy()
   {
      base.OnDestroy();
      // Cleared after base teardown so the scroll view no longer points back at this window.
      guildBossScrollView.Datasource = null;
      guildBossScrollView.Delegate = null;
   }

   protected override void OnSetProperties(GuildBossWindowProperties props)
   {
      textTicket.text = string.Format(textTicketFormat, props.currentTicket, props.maxTicket);
      // Zero tickets switches to the not-valid colour and shows the refresh bubble with the
      // countdown.
      textTicket.color = props.currentTicket == 0 ? notValidTextTicketColor : normalTextTicketColor;
      refreshTicketBubble.gameObject.SetActive(props.currentTicket == 0);
      
      if (props.currentTicket == 0)
      {
         // Example: at 22:30:00 local time, tomorrow is 00:00 of the next day, so refreshTime
         // becomes 5400 seconds, shown as 01:30:00.
         DateTime now = DateTime.Now;
         DateTime tomorrow = DateTime.Today.AddDays(1);
         TimeSpan timeUntilTomorrow = tomorrow - now;
         refreshTime = (float)timeUntilTomorrow.TotalSeconds;
      }
      // Rebuilds the whole item list, then starts the redraw; RefreshView is async void, so this
      // returns before the redraw happens.
      SetGuildBossData(Properties.guildBossDatas);
      RefreshView();
   }

   private void Update()
   {
      // The refreshTime != 0 test stops the countdown once it hits zero, so Reload is not called
      // again on later frames.
      if (Properties.currentTicket == 0 && refreshTime != 0)
      {
         // Clamped at 0 so the exact equality test below is reached.
         refreshTime = Mathf.Max(refreshTime - Time.deltaTime, 0);
         SetTimeRemainText(refreshTime);
         if (refreshTime == 0)
         {
            Reload();
         }
      }
   }

   private void SetTimeRemainText(float second)
   {
      TimeSpan timeSpan = TimeSpan.FromSeconds(second);
      // hh is the hours component of the span; the midnight countdown always stays under 24 hours.
      this.textRefreshTicket.text = timeSpan.ToString(@"hh\:mm\:ss");
   }

   /// <summary>
   /// async void with nothing awaiting it, so failures are caught here, the loading screen is
   /// hidden and the error is shown.
   /// </summary>
   private async void Reload()
   {
      try
      {
         this.ShowApiLoadingScreen(true);
         var myGuildData = await SdkGuildHelper.GetGameServerGuildInfo(SdkGuildHelper.GetMyGuildId());
         var guildBossData =
            await APIManager.Data.GuildViewModel.GetGuildBosses(myGuildData.id);
         // Remaining tickets are total minus used; e.g. total 3 and used 1 gives currentTicket 2.
         var props = new GuildBossWindowProperties
         {
            guildBossDatas = guildBossData,
            guildId = myGuildData.id,
            maxTicket = myGuildData.boss_ticket.total,
            currentTicket = myGuildData.boss_ticket.total - myGuildData.boss_ticket.used
         };
         // Applied the same way as on open; a ticket count above zero stops the countdown in
         // Update.
         SetProperties(props);
         OnPropertiesSet();
         this.HideApiLoadingScreen();
      }
      catch (Exception e)
      {
         this.HideApiLoadingScreen();
         this.ShowException(e);
      }
   }

   private void SetGuildBossData(GuildBossData guildBossDatas)
   {
      // One model per active boss entry, joined with its config and play history.
      allGuildBossItem = guildBossDatas.guild_boss.Select(data =>
      {
         var itemModel = CreateGuildBossItemModel(data, guildBossDatas.boss_datas, guildBossDatas.guild_boss_play_count, Properties.guildLevel);
         return itemModel;
      }).ToList();

      // Configured bosses with no active entry become locked placeholders that carry only lock
      // text; e.g. active A with configs A, B and C gives A, locked B, locked C.
      if (guildBossDatas.boss_datas != null)
      {
         List<string> unlockedBossIds = allGuildBossItem.Select(boss => boss.bossId).ToList();
         allGuildBossItem.AddRange(guildBossDatas.boss_datas.Where(boss => !unlockedBossIds.Contains(boss.boss_id)).Select((bossData) =>
         {
            return new GuildBossItemModel
            {
               isLock = true,
               lockContent = $"Opens when your guild reaches level {bossData?.unlock_level_guild ?? 6}",
               lockDescription = "",
            };
         }));
      }
   }

   private GuildBossItemModel CreateGuildBossItemModel(GuildBossDataInfo data,List<BossData> bossDatas, GuildBossPlayHistory guild_boss_play_count, int guildLevel)
   {
      // The name comes from the local dungeon config; a missing config gives an empty name.
      var dungeonConfig = CombatSystem.Content.ContentManager.Instance.GetDungeonConfig(data.dungeon_id);
      // Config lookup can return null; fields taken from it then fall back to defaults.
      var bossData = GetBossData(bossDatas, data.extra_data.boss_id);
      // ticketRequired is fixed at 1. playCount is the count from this boss's play-history entry,
      // or 0 when none exists; guild_boss_play_count.data must be non-null.
      var itemModel =  new GuildBossItemModel
      {
         id = data.id,
         bossId = data.extra_data.boss_id,
         ingameBossCharId= bossData?.in_game_guild_boss_i_d ?? default,
         bossName = dungeonConfig?.Name ?? "",
         inGameGuildBossCampaignId = data.dungeon_id,
         bossBannerImageUrl = bossData?.boss_banner ?? default,
         bossCurrentHp = data.hp,
         bossMaxHp = data.extra_data.max_hp,
         startDate = data.date,
         remainTime = data.time_remain,
         topUser = data.extra_data.top,
         ticketRequired = 1,
         currentTicket = Properties.currentTicket,
         playCount = guild_boss_play_count.data.Find(playData => playData.guild_boss_id == data.id)?.count ?? 0,
         limitPlayPerDay = bossData?.limit_per_day ?? default,
      };
      return itemModel;
   }

   /// <summary>
   /// Linear search for the first config with a matching boss id; a null list or no match returns
   /// null.
   /// </summary>
   private BossData GetBossData(List<BossData> bossDatas, string bossId)
   {
      if (bossDatas == null)
      {
         return null;
      }
      
      foreach (var data in bossDatas)
      {
         if (data.boss_id == bossId)
         {
            return data;
         }
      }
      return null;
   }
   /// <summary>
   /// True only when a config exists and its unlock level is at or below the guild level; e.g.
   /// unlock 5 with guild level 5 gives true.
   /// </summary>
   private bool CheckBossIsUnlocked(GuildBossDataInfo data, BossData bossData, int guildLevel)
   {
      if (bossData == null)
      {
         return false;
      }
      
      return bossData.unlock_level_guild <= guildLevel;
   }

   /// <summary>
   /// Waits until the scroll view object is active and enabled, initialises it once, waits for data
   /// source and delegate to be set, then redraws. If the view never becomes active, the wait stays
   /// pending.
   /// </summary>
   private  async void RefreshView()
   {
      if (!guildBossScrollView.gameObject.activeInHierarchy || !guildBossScrollView.enabled)
      {
         await UniTask.WaitUntil(() => guildBossScrollView.gameObject.activeInHierarchy && guildBossScrollView.enabled);
      }

      if (!guildBossScrollView.IsInitialized)
         guildBossScrollView.Init();

      await UniTask.WaitUntil(() => guildBossScrollView.Delegate != null);
      await UniTask.WaitUntil(() => guildBossScrollView.Datasource != null);
      
      guildBossScrollView.RefreshView();
   }

   /// <summary>
   /// No range check here; OnSelect validates its index, while the other callbacks pass indices
   /// straight through.
   /// </summary>
   public GuildBossItemModel GetDataAt(int index)
   {
      return allGuildBossItem[index];
   }
   
   
   public int GetDataCount()
   {
      // A null list counts as empty.
      return allGuildBossItem?.Count ?? 0;
   }
   
   /// <summary>
   /// Returns true when the server reports the player was kicked; confirming the dialog closes this
   /// window and opens the guild window. A failed check shows the error and returns false, so
   /// callers carry on.
   /// </summary>
   public async Task<bool> CheckAndShowKickedUser()
   {
      try
      {
         bool kicked = await APIManager.Data.VmMyInfo.CheckIfGotGuildKicked();
         if (kicked)
         {
            this.ShowConfirm("You have been kicked from this guild", "Notice", () =>
            {
               DoShowKickedGuildUI();
            });
            
            return true;
         }
         else
         {
            return false;
         }
      }
      catch (Exception e)
      {
         this.ShowException(e);
         return false;
      }
   }

   private async void DoShowKickedGuildUI()
   {
      APIEventManager.Dispatcher.PostEvent(EventID.CloseWindow, new CloseWindowEventData(UINameType.GuildBossWindow));
      // Opens the guild window only at the next PreUpdate, after the close event has been posted.
      await UniTask.Yield(PlayerLoopTiming.PreUpdate);
      this.ShowWindow(UINameType.GuildWindow);
   }

   public async void OnPlayAsync(int index)
   {
      if (await CheckAndShowKickedUser())
      {
         return;
      }
      
      var bossItem = GetDataAt(index);
      // Checked locally before any server call; ticketRequired is always 1.
      if (Properties.currentTicket == 0 || Properties.currentTicket < bossItem.ticketRequired)
      {
         ToastNew.Show("You don't have enough tickets to fight this boss",1.5f );
         return;
      }

      int dungeonId = bossItem.inGameGuildBossCampaignId;
      try
      {
         this.ShowApiLoadingScreen(true);
         // Order: create the game on the server, store it and the boss item in the shared view
         // model, refresh the dungeon list, pick the matching dungeon, hide loading, then post the
         // PlayGame event and refresh player info.
         var guildBossGameData = await APIManager.Data.GuildViewModel.PostNewGuildBossGame(dungeonId);
         APIManager.Data.GuildViewModel.SelectedGuildBossItemModel = guildBossGameData;
         APIManager.Data.GuildViewModel.GuildBossData = bossItem;
         
         var gameViewModel = APIManager.Data.GameViewModel;
         await gameViewModel.FetchAllDungeon();
         var dungeonDatas = gameViewModel.allDungeons;
         var selectedDungeon = dungeonDatas.FirstOrDefault(x => x.ID == dungeonId);
         // Falls back to the first dungeon when no id matches; an empty list throws and is handled
         // below.
         if (selectedDungeon == null) selectedDungeon = dungeonDatas.ElementAt(0);

         APIManager.Data.GameViewModel.SelectedDungeon = selectedDungeon;
         this.HideApiLoadingScreen();
         APIEventManager.Dispatcher.PostEvent(EventID.PlayGame,
            new PlayGameEventData(GameplayModes.GuildBoss, SceneNameType.Gameplay_GuildBoss));

         await APIManager.Data.VmMyInfo.FetchMyInfo();
      }
      catch (Exception e)
      {
         this.HideApiLoadingScreen();
         Logger.LogError("Start play guild boss error: " + e.Message);
         Logger.LogException(e);
         this.ShowException(e);
      }
   }

   public async void OnViewLeaderboard(int index)
   {
      if (await CheckAndShowKickedUser())
      {
         return;
      }
      
      var bossItem = GetDataAt(index);
      // Fetches the leaderboard for this guild and dungeon, converts its rows, takes the join
      // reward from kill_boss_items and opens the ranking popup.
      var leaderboardData = await APIManager.Data.GuildViewModel.GetGuildBossLeaderboard(Properties.guildId, bossItem.inGameGuildBossCampaignId);
      var bossRankUsers = GetBossLeaderBoard(leaderboardData);
      GuildBossRankingRewardWindowProperties prop = new GuildBossRankingRewardWindowProperties
      {
         bossRankUsers = bossRankUsers,
         guildBossId = bossItem.id,
         userId = APIManager.Data.VmMyInfo.MyInfo.id,
         joinReward = leaderboardData.boss_config.kill_boss_items.Select(item =>
         {
            return new RankingRewardItemModel
            {
               itemId = item.id,
               itemCount = item.value,
               rarity = item.rarity,
            };
         })
      };
      this.ShowPopup(UINameType.GuildBossRankingRewardWindow, prop);
   }

   private List<GuildBossRankingItemModel> GetBossLeaderBoard(GuildBossLeaderboardData leaderboardData)
   {
      // A blank user name is replaced by "User {id}". A rank with no reward tier gets an empty
      // reward list and default trophies.
      var leaderboard = leaderboardData.leaderboard.Select((userRecord) =>
      {
         var rewardConfig = GetRankingRewardItem(userRecord.rank, leaderboardData.reward_config);
         return new GuildBossRankingItemModel()
         {
            userRank = userRecord.rank,
            userName = string.IsNullOrEmpty(userRecord.user.name) ? $"User {userRecord.user.id}" : userRecord.user.name,
            userAvatarUrl = userRecord.user.extra_data.avatar_code,
            bossDamageCaused = userRecord.total_damage,
            rankingReward = rewardConfig?.rewards.Select(reward => new RankingRewardItemModel
            {
               itemId = reward.id,
               itemCount = reward.value,
               rarity = reward.rarity
            }).ToList() ?? new List<RankingRewardItemModel>(),
            trophies =  rewardConfig?.trophies ?? default,
         };
      }).ToList();

      return leaderboard;
   }
   
   /// <summary>
   /// Returns the first tier whose inclusive from–to range contains the rank, so list order decides
   /// overlaps; e.g. tiers 1–1 and 2–5 put rank 3 in the second. Returns null when none matches.
   /// </summary>
   public GuildBossRewardData GetRankingRewardItem(int rank, List<GuildBossRewardData> rewardConfigs)
   {
      foreach (var rewardConfig in rewardConfigs)
      {
         if (rank >= rewardConfig.rank.from && rank <= rewardConfig.rank.to)
         {
            return rewardConfig;
         }
      }

      return null;
   }

   public void OnSelect(int index)
   {
      // Ignores indices outside the current item list.
      if (index < 0 || index >= GetDataCount())
      {
         return;
      }
      
      guildBossScrollView.SmoothScrollTo(index, scrollDuration);
   }

   /// <summary>
   /// Re-fetches all guild boss data but replaces only the item at this index, and only when an
   /// active entry has the same id. If none matches, the item stays as it was.
   /// </summary>
   public async void OnItemRefresh(int index)
   {
      if (await CheckAndShowKickedUser())
      {
         return;
      }
      
      var itemData = GetDataAt(index);
      var myGuildData = await SdkGuildHelper.GetGameServerGuildInfo(SdkGuildHelper.GetMyGuildId());
      var guildBossData =
         await APIManager.Data.GuildViewModel.GetGuildBosses(myGuildData.id);

      foreach (var bossData in guildBossData.guild_boss)
      {
         if (bossData.id == itemData.id)
         {
            allGuildBossItem[index] = CreateGuildBossItemModel(bossData, guildBossData.boss_datas, guildBossData.guild_boss_play_count, Properties.guildLevel);
            guildBossScrollView.RefreshItemDataAt(index);
            break;
         }
      }
   }
}
