/*
 * Bridges gameplay events to the in-game UI and the campaign controller. It subscribes to window,
 * panel and pause events in Awake and unsubscribes in OnDestroy. Each handler casts the event
 * payload and routes by UI name type to the UI frame. Start waits until every gameplay singleton
 * exists and content is initialized before starting the controller. The pause window takes its
 * data from the running dungeon session, and both of its callbacks post UnpauseGame.
 */
using System;
using System.Linq;
using CombatSystem.Content;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using deVoid.UIFramework;
using UnityEngine;
using UnityEngine.U2D;
using VInspector;

public class GameplaySceneController : MonoBehaviour
{

    #region WINDOWS & PANELS

    /// <summary>
    /// UI manager whose UIFrame opens, closes, shows and hides the windows and panels named by
    /// UINameType strings.
    /// </summary>
    [SerializeField] private ActionPhaseUIManager uIManager;

    #endregion
    #region GAME CONTROLLER
    /// <summary>
    /// Controller that receives pause, unpause, exit and pre-start calls from this scene.
    /// </summary>
    [SerializeField] private CampaignGameController gameController;
    #endregion

    /// <summary>
    /// Subscribing in Awake means the handlers are in place before any Start in the scene runs.
    /// </summary>
    private void Awake()
    {
        RegisterListeners();
    }

    /// <summary>
    /// Mirrors Awake, so the dispatcher keeps no handlers of this object after it is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        RemoveListeners();
    }

    /// <summary>
    /// Each event ID maps to one handler below; RemoveListeners must list the same pairs.
    /// </summary>
    private void RegisterListeners()
    {
        APIEventManager.Dispatcher.RegisterListener(EventID.OpenWindow, OnOpenWindow);
        APIEventManager.Dispatcher.RegisterListener(EventID.CloseWindow, OnCloseWindow);
        APIEventManager.Dispatcher.RegisterListener(EventID.ShowPanel, OnShowPanel);
        APIEventManager.Dispatcher.RegisterListener(EventID.HidePanel, OnHidePanel);

        APIEventManager.Dispatcher.RegisterListener(EventID.PauseGame, OnPauseGame);
        APIEventManager.Dispatcher.RegisterListener(EventID.UnpauseGame, OnUnpauseGame);
    }

    private void RemoveListeners()
    {
        APIEventManager.Dispatcher.RemoveListener(EventID.OpenWindow, OnOpenWindow);
        APIEventManager.Dispatcher.RemoveListener(EventID.CloseWindow, OnCloseWindow);
        APIEventManager.Dispatcher.RemoveListener(EventID.ShowPanel, OnShowPanel);
        APIEventManager.Dispatcher.RemoveListener(EventID.HidePanel, OnHidePanel);

        APIEventManager.Dispatcher.RemoveListener(EventID.PauseGame, OnPauseGame);
        APIEventManager.Dispatcher.RemoveListener(EventID.UnpauseGame, OnUnpauseGame);
    }

    /// <summary>
    /// Waits for each singleton in turn; BeforeInitial runs only after all of them exist and
    /// content reports Initialized.
    /// </summary>
    private async void Start()
    {
        await UniTask.WaitUntil(() => CameraController.Instance);
        await UniTask.WaitUntil(() => GameSpawnManager.Instance);
        await UniTask.WaitUntil(() => GameController.Instance);
        await UniTask.WaitUntil(() => MapController.Instance);
        await UniTask.WaitUntil(() => GraphicLoader.Instance);
        await UniTask.WaitUntil(() => LocalInputHandler.Instance);
        await UniTask.WaitUntil(() => ContentManager.Instance && ContentManager.Instance.Initialized);
        gameController.BeforeInitial();
    }

    /// <summary>
    /// Builds the properties from the live session: the buffs collected so far and all rewards for
    /// the current dungeon ID, plus callbacks bound to this scene.
    /// </summary>
    private void OpenPauseGameWindow(OpenWindowEventData parameters)
    {
        var pauseGameWindowProperties = new GamePauseWindowProperties
        {
            collectedBuffs = gameController.DungeonPlayerSession.CollectedBuffs.ToArray(),
            dungeonRewards = APIManager.Data.GameViewModel.GetAllDungeonReward(gameController.DungeonSessionState.DungeonID).ToArray(),
            exitCallback = PauseExitGame,
            continueCallback = PauseContinueGame,
        };

        // The window is addressed by the string name of its UINameType.
        uIManager.UIFrame.OpenWindow(parameters.windowType.ToString(), pauseGameWindowProperties);
    }

    /// <summary>
    /// Posts UnpauseGame, which OnUnpauseGame in this class handles, then calls ForceExit.
    /// </summary>
    protected virtual void PauseExitGame()
    {
        APIEventManager.Dispatcher.PostEvent(EventID.UnpauseGame);
        gameController.ForceExit();
    }

    /// <summary>
    /// Continue only posts UnpauseGame; both callbacks are protected virtual, so subclasses can
    /// change them.
    /// </summary>
    protected virtual void PauseContinueGame()
    {
        APIEventManager.Dispatcher.PostEvent(EventID.UnpauseGame);
    }

    /// <summary>
    /// The payload must be an OpenWindowEventData; any other type makes the cast throw.
    /// </summary>
    private void OnOpenWindow(object obj)
    {
        var parameters = (OpenWindowEventData)obj;
        OnOpenWindow(parameters);
    }

    private void OnOpenWindow(OpenWindowEventData parameters)
    {
        // Window types not listed here are ignored, since the switch has no default branch.
        switch (parameters.windowType)
        {
            case UINameType.InGameWindow:
                OpenInGameWindow(parameters);
                break;
            case UINameType.BuffSelectingWindow:
                OpenBuffSelectingWindow(parameters);
                break;
            case UINameType.GameResultWindow:
                OpenGameResultWindow(parameters);
                break;
            case UINameType.PauseGameWindow:
                // The pause window is the one case that builds its own properties instead of using
                // the event's.
                OpenPauseGameWindow(parameters);
                break;
            case UINameType.AdventureGameResultWindow:
                OpenAdventureGameResultWindow(parameters);
                break;
            case UINameType.ForestDealerSpinWheelWindow:
                OpenForestDealerSpinWheelWindow(parameters);
                break;
            case UINameType.BuffInfoWindow:
                OpenBuffInfoWindow(parameters);
                break;
            case UINameType.ReviveHeroWindow:
                OpenReviveHeroWindow(parameters);
                break;
            case UINameType.RewardHero:
                OpenRewardHero(parameters);
                break;
            case UINameType.RacingEventGameResultWindow:
                OpenRacingEventGameResultWindow(parameters);
                break;
        }
    }

    private void OnCloseWindow(object obj)
    {
        // Each case closes the window named by its own type, so only the listed types close and
        // others pass silently.
        var parameters = (CloseWindowEventData)obj;

        switch (parameters.windowType)
        {
            case UINameType.InGameWindow:
                uIManager.CloseWindow(UINameType.InGameWindow.ToString());
                break;
            case UINameType.BuffSelectingWindow:
                uIManager.CloseWindow(UINameType.BuffSelectingWindow.ToString());
                break;
            case UINameType.GameResultWindow:
                uIManager.CloseWindow(UINameType.GameResultWindow.ToString());
                break;
            case UINameType.PauseGameWindow:
                uIManager.CloseWindow(UINameType.PauseGameWindow.ToString());
                break;
            case UINameType.AdventureGameResultWindow:
                uIManager.CloseWindow(UINameType.AdventureGameResultWindow.ToString());
                break;
            case UINameType.ForestDealerSpinWheelWindow:
                uIManager.CloseWindow(UINameType.ForestDealerSpinWheelWindow.ToString());
                break;
            case UINameType.BuffInfoWindow:
                uIManager.CloseWindow(UINameType.BuffInfoWindow.ToString());
                break;
            case UINameType.ReviveHeroWindow:
                uIManager.CloseWindow(UINameType.ReviveHeroWindow.ToString());
                break;
            case UINameType.RewardHero:
                uIManager.CloseWindow(UINameType.RewardHero.ToString());
                break;
            case UINameType.RacingEventGameResultWindow:
                uIManager.CloseWindow(UINameType.RacingEventGameResultWindow.ToString());
                break;
        }
    }

    private void OnShowPanel(object obj)
    {
        ShowPanelEventData parameters = (ShowPanelEventData)obj;
        // Only the stage progress bar panel is handled; other panel types are ignored.
        if (parameters.panelType == UINameType.StageProgressBarPanel)
        {
            ShowStageProgressBarPanel(parameters);
        }
    }

    private void OnHidePanel(object obj)
    {
        var parameters = (HidePanelEventData)obj;
        if (parameters.panelType == UINameType.StageProgressBarPanel)
        {
            // Hiding needs no properties, so the event data only selects the panel.
            HideStageProgressBarPanel();
        }
    }

    private void HideStageProgressBarPanel()
    {
        uIManager.UIFrame.HidePanel(UINameType.StageProgressBarPanel.ToString());
    }

    private void ShowStageProgressBarPanel(ShowPanelEventData parameters)
    {
        // Passes the event's properties through as PanelProperties for the panel named by its
        // type.
        uIManager.UIFrame.ShowPanel<PanelProperties>(parameters.panelType.ToString(), parameters.properties);
    }

    private void OpenInGameWindow(OpenWindowEventData parameters)
    {
        // When isEmptyProperties is set, the window opens with null properties even if some were
        // attached.
        WindowProperties windowProperties = parameters.isEmptyProperties ? null : parameters.properties;
        uIManager.UIFrame.OpenWindow(parameters.windowType.ToString(), windowProperties);
    }

    private void OpenBuffSelectingWindow(OpenWindowEventData parameters)
    {
        WindowProperties windowProperties = parameters.isEmptyProperties ? null : parameters.properties;
        uIManager.UIFrame.OpenWindow(parameters.windowType.ToString(), windowProperties);
    }

    private void OpenGameResultWindow(OpenWindowEventData parameters)
    {
        WindowProperties windowProperties = parameters.isEmptyProperties ? null : parameters.properties;
        uIManager.UIFrame.OpenWindow(parameters.windowType.ToString(), windowProperties);
    }

    private void OpenAdventureGameResultWindow(OpenWindowEventData parameters)
    {
        WindowProperties windowProperties = parameters.isEmptyProperties ? null : parameters.properties;
        uIManager.UIFrame.OpenWindow(parameters.windowType.ToString(), windowProperties);
    }

    private void OpenRacingEventGameResultWindow(OpenWindowEventData parameters)
    {
        WindowProperties windowProperties = parameters.isEmptyProperties ? null : parameters.properties;
        uIManager.UIFrame.OpenWindow(parameters.windowType.ToString(), windowProperties);
    }

    private void OpenForestDealerSpinWheelWindow(OpenWindowEventData parameters)
    {
        // This handler and the three after it pass the properties as they are, without the
        // isEmptyProperties check.
        WindowProperties windowProperties = parameters.properties;
        uIManager.UIFrame.OpenWindow(parameters.windowType.ToString(), windowProperties);
    }

    private void OpenBuffInfoWindow(OpenWindowEventData parameters)
    {
        WindowProperties windowProperties = parameters.properties;
        uIManager.UIFrame.OpenWindow(parameters.windowType.ToString(), windowProperties);
    }

    private void OpenReviveHeroWindow(OpenWindowEventData parameters)
    {
        WindowProperties windowProperties = parameters.properties;
        // Goes through uIManager.OpenWindow instead of its UIFrame, unlike the other handlers.
        uIManager.OpenWindow(parameters.windowType.ToString(), windowProperties);
    }

    private void OpenRewardHero(OpenWindowEventData parameters)
    {
        WindowProperties windowProperties = parameters.properties;
        uIManager.UIFrame.OpenWindow(parameters.windowType.ToString(), windowProperties);
    }

    /// <summary>
    /// The parameterless and object-taking versions both just call Pause; the argument is ignored.
    /// </summary>
    private void OnPauseGame()
    {
        gameController.Pause();
    }

    /// <summary>
    /// Likewise, both unpause versions only call UnPause.
    /// </summary>
    private void OnUnpauseGame()
    {
        gameController.UnPause();
    }

    private void OnPauseGame(object obj)
    {
        gameController.Pause();
    }

    private void OnUnpauseGame(object obj)
    {
        gameController.UnPause();
    }
}
