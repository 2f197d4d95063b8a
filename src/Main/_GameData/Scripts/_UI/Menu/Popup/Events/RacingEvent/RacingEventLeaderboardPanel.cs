/*
 * Racing event leaderboard panel. OnInit shows the remaining plays and the play cost, each
 * coloured by whether the player can afford it, and the play button starts a racing dungeon run.
 */
using LevelEditor.Core;
using Mirai.AWallet;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class RacingEventLeaderboardPanel : BaseEventLeaderboardPanel
{
    BaseEventModel racingEvent;
    BaseEventViewModel racingEventViewModel { get { return APIManager.Data.EventViewModel; } }
    /// <summary>
    /// Caches the first non-null GetRacing result, so later changes to the view model's racing
    /// event are not seen.
    /// </summary>
    BaseEventModel RacingEvent { get { return racingEvent ?? (racingEvent = racingEventViewModel.GetRacing()); } }

    protected override long timeLeft => racingEventViewModel.RaceTimeLeft;

    protected override void OnInit()
    {
        //Playcost
        var cnt = RacingEvent.Limit - RacingEvent.play_count;
        // Remaining plays are Limit minus play_count, so Limit 5 and play_count 3 gives a green
        // "Play 2/5"; 0 or less turns red.
        var txtColor = cnt > 0 ? "<color=green>" : "<color=red>";
        txtProgress.text = $"Play {txtColor}{cnt}</color>/{RacingEvent.Limit}";

        var txtColor2 = APIManager.Data.VmMyInfo.MyInfo.energy >= RacingEvent.PlayCostItemAmount ? "<color=green>" : "<color=red>";
        txtCost.text = $"{txtColor2}{RacingEvent.PlayCostItemAmount}";
        SetCurrencyIcon(RacingEvent.PlayCostItem);

        // Marked non-survival, so the player's rewards appear only once their run is finished.
        leaderboardExtraData.IsSurvival = false;
    }

    /// <summary>
    /// Guests return early. Otherwise it fetches dungeons, posts a new race game for DungeonID,
    /// selects the matching dungeon or else the first one, stores the game data and posts PlayGame.
    /// Any failure hides the loading screen and shows the exception.
    /// </summary>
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
