/*
 * Racing event main panel. OnInit lists the racing event's first reward entry as cells, and the
 * play button starts a racing dungeon run the same way the racing leaderboard panel does.
 */
using LevelEditor.Core;
using Mirai.AWallet;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class RacingEventMainPanel : BaseEventMainPanel
{
    BaseEventModel racingEvent;
    BaseEventViewModel RacingEventViewModel { get { return APIManager.Data.EventViewModel; } }
    /// <summary>
    /// Lazily caches GetRacing(); a null result is retried on the next access.
    /// </summary>
    BaseEventModel RacingEvent => racingEvent ?? (racingEvent = RacingEventViewModel.GetRacing());

    protected override long timeLeft
    {
        get
        {
            return APIManager.Data.EventViewModel.RaceTimeLeft;
        }
    }

    protected override void OnInit()
    {

        {
            // Old cells are destroyed first, so reopening the panel doesn't duplicate them.
            foreach (var item in rewardCells)
            {
                Destroy(item.gameObject);
            }
            rewardCells.Clear();

            if (RacingEvent == null)
            {
                return;
            }
            var rewards = RacingEvent.rewards;
            if (rewards.Count > 0)
            {
                // Only rewards[0] is shown, in the order trophies, items, then equipment. For
                // example, 50 trophies plus ItemIDs [5] with ItemValues [100] gives a trophy cell,
                // then an item cell (5,100).
                RankingReward rankingReward = rewards[0];
                if (rankingReward.GuildTrophies > 0)
                {
                    RewardCell item = Instantiate(this.reward, containerReward);
                    item.SetTrophy(rankingReward.GuildTrophies);
                    rewardCells.Add(item);
                }
                int index = 0;
                foreach (int id in rankingReward.ItemIDs)
                {
                    RewardCell item = Instantiate(this.reward, containerReward);
                    // ItemValues is read at the same index, so it needs at least as many entries
                    // as ItemIDs.
                    item.InitGameItem(id, rankingReward.ItemValues[index]);
                    rewardCells.Add(item);
                    index++;
                }
                // An equipment cell appears only when the EquipmentIDs string parses as one int.
                if (int.TryParse(rankingReward.EquipmentIDs, out int equipId))
                {
                    RewardCell item = Instantiate(this.reward, containerReward);
                    item.InitEquip(equipId, rankingReward.EquipmentRarities);
                    rewardCells.Add(item);
                }
            }
        }
    }

    protected async override void PlayClickedAsync()
    {

        if (PetopiaExtentions.IsGuest(this))
        {
            return;
        }

        try
        {
            DungeonGameViewModel gameView = APIManager.Data.GameViewModel;
            this.ShowApiLoadingScreen(true);
            await gameView.FetchAllDungeon();
            DungeonGameModel dungeonGameModel = await gameView.PostNewGameEvent(APIGame.RaceEvent, RacingEvent.DungeonID);
            this.HideApiLoadingScreen();
            var allDungeon = gameView.allDungeons;
            IDungeonConfig dg = allDungeon.FirstOrDefault(x => x.ID == RacingEvent.DungeonID);
            if (dg == null)
            {
                // ElementAt(0) throws on an empty list, and that exception lands in the catch
                // below.
                dg = allDungeon.ElementAt(0);
            }
            gameView.SelectedDungeon = dg;
            APIManager.Data.GameViewModel.SelectedDungeonGameData = dungeonGameModel;

            APIEventManager.Dispatcher.PostEvent(EventID.PlayGame, new PlayGameEventData(GameplayModes.RacingEvent, SceneNameType.Gameplay_EventRace));
        }
        catch (Exception e)
        {
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }
}
