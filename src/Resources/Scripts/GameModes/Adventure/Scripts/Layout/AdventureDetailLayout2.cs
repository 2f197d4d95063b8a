/*
 * Drives the adventure detail window. When properties are set, it first asks the server to claim
 * pending adventure rewards and opens a reward popup if anything dropped. It then builds the floor
 * list from the challenge configs and the player's progress. The floor scroller, floor info panel
 * and leaderboard panel are wired through events in Awake: choosing a floor refreshes the info
 * panel, pressing play starts a game for that challenge, the leaderboard button opens the ranking
 * panel, and the countdown ending runs the window's back action. The progress record is shared
 * state read by FloorUnlock and IsClaim, so it must be loaded before either is used.
 */
using Mirai;
using PathologicalGames;
using SocialPoint.IAP;
using System;
using System.Collections.Generic;
using System.Linq;
using LevelEditor.Core;
using LevelEditor.Content.Scriptable;
using LobbyMenu;
using Mirai.SuperMiraiLand;
using Reward;
using SdkGuilds.Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SuperMiraiLand.CurrencyPopup;
using Hero;
using CombatSystem.Core;
using UI;

public class AdventureDetailLayout2: BaseMainMenuWindow<AdventureDetailWindowProperties>
{
    [SerializeField] private AdventureFloorScroller2 scroller;
    [SerializeField] private AdventureFloorInfo2 info;
    [SerializeField] private AdventureChallengeLeaderboard leaderboard;

    /// <summary>
    /// Player progress, fetched inside the claim callback; until then it is null, which makes
    /// FloorUnlock return 1 and IsClaim return false.
    /// </summary>
    private AdventureV2UserDataModel dungeonHistory;

    DungeonGameViewModel GameViewModel => APIManager.Data.GameViewModel;
    
    IAdventureConfig adventureConfig => Properties.adventureConfig;
    
    /// <summary>
    /// Recomputed on every read from dungeonHistory and the challenge count, so its value changes
    /// once the progress record is loaded.
    /// </summary>
    int floorUnlock => FloorUnlock();

    IEnumerable<IChallengeAdventureConfig> challenges => APIManager.Data.GameViewModel.adventureChallengeConfigs;

    protected override void Awake()
    {
        base.Awake();
        // Each handler added here is removed again in OnDestroy.
        scroller.OnChange += OnChanged;
        info.OnTimeEnd += OnTimeEnd;
        info.OnPlay += OnPlay;
        info.onLeaderboardClick += OnLeaderboardClick;
    }
    
    protected override void OnDestroy()
    {
        base.OnDestroy();
        scroller.OnChange -= OnChanged;
        info.OnTimeEnd -= OnTimeEnd;
        info.OnPlay -= OnPlay;
        info.onLeaderboardClick -= OnLeaderboardClick;
    }

    void OnLeaderboardClick(AdventureV2LeaderboardModel leaderboardModel)
    {
        // The challenge the info panel last showed; nothing opens when no floor has been shown
        // yet.
        var adventureEventConfigModel = info.config;
        if (adventureEventConfigModel == null)
        {
            return;
        }
        leaderboard.SetLeaderboard(leaderboardModel, adventureEventConfigModel);
        leaderboard.Open();
    }
    private async void OnPlay(IChallengeAdventureConfig config)
    {
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this, true,"");
            int heroId = APIManager.Data.VmListHero.SelectedHero.HeroData.id;
            // Creates the game on the server for the chosen challenge and the selected hero, then
            // refetches the player info before anything is stored locally.
            var gameModel = await APIManager.Data.GameViewModel.PostNewGameAdventureV2(config.challenge_id, heroId);
            await APIManager.Data.VmMyInfo.FetchMyInfo();
            // The game data, dungeon config and challenge are all set on the shared game view
            // model before PlayGame is posted.
            APIManager.Data.GameViewModel.SelectedDungeonGameData = gameModel;
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            IDungeonConfig dungeonConfig = APIManager.Data.GameViewModel.GetDungeonConfigById(config.dungeon_id);
            APIManager.Data.GameViewModel.SelectedDungeon = dungeonConfig;
            APIManager.Data.GameViewModel.ChallengeAdventureConfig = config;
            APIEventManager.Dispatcher.PostEvent(EventID.PlayGame, new PlayGameEventData(GameplayModes.Adventure, SceneNameType.Gameplay_Adventure_Mode2));
        }
        catch (Exception e)
        {
            // A failure anywhere in the sequence closes the loading screen and shows the exception
            // instead of posting PlayGame.
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            UIPetopiaExtionsion.ShowException(this, e);
        }
    }

    private void OnChanged(AdventureFloorItemData2 data)
    {
        if (!ValidateData())
        {
            return;
        }

        if (data == null || data.Config == null)
        {
            return;
        }
        
        // Runs when the scroller changes floor; refreshes the panel with the adventure's reset
        // time and whether that floor's reward counts as claimed.
        info.InitConfig(data.Config, adventureConfig.NextReset, IsClaim(data.Config));
    }

    private void OnTimeEnd()
    {
        Properties.OnBackAction?.Invoke();
    }
    
    protected override void OnSetProperties(AdventureDetailWindowProperties props)
    {
        if (!ValidateData())
        {
            return;
        }
        // The first callback runs after the claim request whether it succeeded or failed. The
        // second runs before it, and only when the claim returned at least one equipment or item
        // drop, so the popup event is posted before the floor list is built.
        ClaimReward(
            () =>
            {
                // Loaded here, before floorUnlock is read below, because FloorUnlock derives the
                // unlocked floor from this record.
                dungeonHistory = GameViewModel.AdventureV2UserData.GetAdventureChallengeProgress();
                
                List<AdventureFloorItemData2> floors = new List<AdventureFloorItemData2>();
                // Floors are numbered from 1 in challenge order. Example: max_floor 3 with 5
                // challenges gives floorUnlock 4, so floors 1 to 4 are unlocked and floor 4 is
                // selected.
                var i = 1;
                foreach (var challenge in challenges)
                {
                    var unlock = i <= floorUnlock;
                    var select = i == floorUnlock;
                    floors.Add(new AdventureFloorItemData2(i, unlock, select, challenge));
                    i++;
                }
                // Reversed so the highest floor comes first in the scroller data; Jumpto still
                // receives the floor number.
                floors.Reverse();
                scroller.UpdateData(floors);
                scroller.Jumpto(floorUnlock);
                
                // floorUnlock is 1-based, so the selected floor's config is at index floorUnlock -
                // 1; with floorUnlock 4 that is the fourth challenge.
                var config = challenges.ElementAt(floorUnlock - 1);
                info.InitConfig(config, adventureConfig.NextReset, IsClaim(config));
                leaderboard.Close();
            },
            data =>
            {
                // Item drops are keyed by item_id with their amount. Equipment is kept as a list
                // of item_id and item_rarity pairs, so repeated equipment ids stay separate
                // entries.
                Dictionary<int, int> items = new Dictionary<int, int>();
                List<KeyValuePair<int, int>> itemCategories = new List<KeyValuePair<int, int>>();
                foreach (AdventureV2EndgameModel.Item item in data.item_drop)
                {
                    items.Add(item.item_id, item.amount);
                }

                foreach (AdventureV2EndgameModel.Item item in data.equipment_drop)
                {
                    itemCategories.Add(new KeyValuePair<int, int>(item.item_id, item.item_rarity));
                }
                RewardCollectedPopupProperties properties = new RewardCollectedPopupProperties(items, itemCategories);                
    			APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.RewardCollectedPopup, properties));
            });
    }
    

    private bool ValidateData()
    {
        if (Properties == null)
        {
            Debug.Log("Adventure Detail Properties Not Set");
            return false;
        }
        
        if (adventureConfig == null)
        {
            Debug.Log("Adventure Config Null");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns one floor past the highest cleared floor, clamped to at least 1 and at most the
    /// challenge count. Example: max_floor 7 with 5 challenges gives 8, clamped to 5; no progress
    /// gives 0, clamped to 1.
    /// </summary>
    int FloorUnlock()
    {
        var maxUnlock = 0;
        
        if (dungeonHistory != null)
        {
            maxUnlock = dungeonHistory.max_floor + 1;
        }
        return Mathf.Clamp(maxUnlock, 1, challenges.Count());
    }

    /// <summary>
    /// A floor counts as claimed when the highest cleared floor is at or above it; for example,
    /// max_floor 3 marks floors 1 to 3.
    /// </summary>
    bool IsClaim(IChallengeAdventureConfig config)
    {
        return dungeonHistory != null && dungeonHistory.max_floor >= config.GetFloor();
    }
    
    async  private void ClaimReward(Action complete, Action<AdventureV2ClaimRewardModel> success)
    {
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this, true);
            var adventureV2ClaimRewardModel = await APIManager.Data.GameViewModel.PostAdventureV2ClaimReward();
            UIPetopiaExtionsion.HideApiLoadingScreen(this);

            // A null result skips the popup but still builds the floor list through complete.
            if (adventureV2ClaimRewardModel != null)
            {
             
                if (adventureV2ClaimRewardModel.equipment_drop.Count  > 0 || adventureV2ClaimRewardModel.item_drop.Count > 0) 
                {
                    success?.Invoke(adventureV2ClaimRewardModel);
                }
                
            }
            complete?.Invoke();
        }
        catch (Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            // complete runs before the exception is shown, so the floor list is still built after
            // a failed claim.
            complete?.Invoke();
            UIPetopiaExtionsion.ShowException(this, e);
        }
    }
}
