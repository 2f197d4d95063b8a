/*
 * Ends an event race run and reports it to the server. A failed level goes through ShowGameOver,
 * and a local character's death also fails the level. ShowGameOver and ShowGameSuccess each submit
 * a floor through SubmitGameResultAsync and then open the racing result window.
 * SubmitGameResultAsync posts at most once per controller, because isCallEndGame is set on the
 * first call and only Awake resets it. Entering WaitForStart also posts an event to show the
 * in-game timer.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using LevelEditor.Core;
using UnityEngine;
using UnityEngine.AI;

namespace CombatSystem.GamePlay
{
public class EventRaceGameController : CampaignGameController
{
    /// <summary>
    /// Stays true after the first submission attempt, even one that failed, so a later death or
    /// result in the same run returns early instead of posting twice.
    /// </summary>
    public bool isCallEndGame;

    protected override void Awake()
    {
        base.Awake();
        isCallEndGame = false;
    }
    public override void ChangeState(GameStates gamestates)
    {
        base.ChangeState(gamestates);
        if(gamestates == GameStates.WaitForStart)
        {
            APIEventManager.Dispatcher.PostEvent(EventID.OnShowTimeIngame);
        }
    }

    public override void OpenGameResultWindow(bool isGameWon, int floorPassed, float time, float damageGain, CombatSystem.Content.RewardGameItemData[] rewards, CombatSystem.Content.RewardEquipmentData[] rewardEquipments)
    {
      
        // The properties constructor takes damageGain before time, which is the reverse of this
        // method's parameter order.
        var growthDataChange = new RacingEventGameResultWindowProperties(CharacterSessionState.CharacterID, isGameWon, floorPassed, damageGain, time, rewards, rewardEquipments);
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.RacingEventGameResultWindow, growthDataChange));
    }

    public override void LevelCleared(bool result)
    {
        if (result)
        {
            GameScript?.OnLevelCleared();
            LevelClearedLogic();
        }

        else
        {
            GameScript?.OnGameFailed();
            ShowGameOver();
        }
    }

    protected override async void ShowGameOver()
    {
        GameControllerStates.SetLocalPlayer(null);
        float playTime = GameRecordController.TimeFinish;
        var floor = DungeonPlayerSession.CurrentDungeonFloor;
        // A loss reports the last floor fully passed, so floor 3 becomes 2 and floor 0 stays 0.
        // The window opens only after this await returns.
        await SubmitGameResultAsync(Mathf.Max(floor - 1, 0));
        OpenGameResultWindow(false, 0, playTime, 0, null, null);
    }

    protected override async void ShowGameSuccess()
    {
        GameBackgroundMusicHandler.PlayGameResultVictoryBackgroundMusic();

        float playTime = GameRecordController.TimeFinish;
        var floor = DungeonPlayerSession.CurrentDungeonFloor;
        // A win reports the current floor itself, so floor 3 submits 3.
        await SubmitGameResultAsync(floor);
        OpenGameResultWindow(true, DungeonPlayerSession.CurrentDungeonFloor, playTime, 0, null, null);
    }

    protected override void OnLocalCharacterDie(IAttackableUnit victim)
    {
        CameraController.Instance.SetTarget(null);
        LevelCleared(false);



        GameControllerStates.SetLocalPlayer(null);

    }

    protected override async System.Threading.Tasks.Task SubmitGameResultAsync(int highestFloor)
    {
        // Guard runs before any work, so products are exported and the loading screen is shown at
        // most once.
        if (isCallEndGame == true) return;
        isCallEndGame = true;
        FarmStatusHelper.ExportProducts();
        try
        {
            this.ShowApiLoadingScreen();
            DungeonEventData dungeonEventData = new DungeonEventData();
            // The cast truncates toward zero, so 75.9 seconds is sent as 75.
            dungeonEventData.time = (int)GameRecordController.TimeFinish;
            dungeonEventData.floor = highestFloor;
            dungeonEventData.hero_id = APIManager.Data.VmListHero.SelectedHero.HeroData.ingame_id.ToString();
            int gameId = APIManager.Data.GameViewModel.SelectedDungeonGameData.id;
            var rs = await APIManager.Data.GameViewModel.PostEndGameEvent(gameId, highestFloor, dungeonEventData);
            this.HideApiLoadingScreen();
        }
        catch (System.Exception ex)
        {
            this.HideApiLoadingScreen();
            // The flag is not reset on failure, so there is no retry; the callback sends the
            // player back to the main menu.
            this.ShowException(ex, () =>
                {
                    GameSceneManager.Instance.LoadScene(new SceneLoadParameters { SceneType = SceneNameType.MainMenu, ShowLoadingScreen = true, AutoHideLoadingScreen = true });
                },false);
        }
    }
} 
}
