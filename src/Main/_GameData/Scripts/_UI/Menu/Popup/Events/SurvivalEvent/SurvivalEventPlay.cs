using System;
using System.Linq;
using LevelEditor.Core;

/// Starting a survival run, shared by the survival intro and leaderboard pages: the event game is opened on the
/// server, then the survival scene is played with the event's dungeon.
public static class SurvivalEventPlay
{
    public static async void Play(object source, BaseEventModel survivalEvent)
    {
        if (survivalEvent == null || source.IsGuest())
        {
            return;
        }

        try
        {
            DungeonGameViewModel gameView = APIManager.Data.GameViewModel;
            source.ShowApiLoadingScreen(true);
            await gameView.FetchAllDungeon();
            DungeonGameModel dungeonGameModel = await gameView.PostNewGameEvent(APIGame.SurvivalEvent, survivalEvent.DungeonID);
            source.HideApiLoadingScreen();
            IDungeonConfig dungeon = gameView.allDungeons.FirstOrDefault(x => x.ID == survivalEvent.DungeonID) ?? gameView.allDungeons.ElementAt(0);
            gameView.SelectedDungeon = dungeon;
            gameView.SelectedDungeonGameData = dungeonGameModel;
            APIEventManager.Dispatcher.PostEvent(EventID.PlayGame, new PlayGameEventData(GameplayModes.RacingEvent, SceneNameType.Gameplay_Survival));
        }
        catch (Exception e)
        {
            source.HideApiLoadingScreen();
            source.ShowException(e);
        }
    }
}
