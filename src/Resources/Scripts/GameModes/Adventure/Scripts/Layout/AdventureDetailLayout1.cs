/*
 * Drives the floor-by-floor adventure screen. Setting properties builds one scroller entry per
 * floor config of the adventure's dungeon, opens floors up to the player's unlocked level and
 * selects the highest of them. Each selection rebuilds an AdventureChallengeInfo that the detail
 * panel shows and the challenge and sweep handlers read. Challenge starts a new game on the server
 * and posts a play event; sweep runs on the server, refetches user data and reselects the floor to
 * refresh the counts. A run result held in the window data is shown once, then reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using CombatSystem.Content;
using CombatSystem.GamePlay;
using Helper;
using LevelEditor.Core;
using UnityEngine;
using UnityEngine.UI;

/// The floor-by-floor adventure (layout 1): pick an unlocked floor, see its cost and rewards, challenge or sweep it.
public class AdventureDetailLayout1 : BaseMainMenuWindow<AdventureDetailWindowProperties>
{
    [SerializeField] private AdventureLayout1FloorScroller floorScroller;
    [SerializeField] private AdventureLayout1FloorDetail floorDetail;
    [SerializeField] private ScriptableAdventureGameData adventureGameData;
    [SerializeField] private ScriptableAdventureLayout1WindowData windowData;
    /// <summary>
    /// Upper bound on runs done by one sweep, and the count the sweep resource check is made for.
    /// </summary>
    [SerializeField] private int defaultFastSweepTime = 3;

    private List<AdventureDetailFloorItem1.Data> floors = new List<AdventureDetailFloorItem1.Data>();
    private AdventureChallengeInfo challengeInfo;
    /// <summary>
    /// One-based floor number; scroller cells and the floors list are zero-based.
    /// </summary>
    private int selectedFloor = 1;

    public Button ButtonChallenge => floorDetail.ButtonChallenge;

    private DungeonGameViewModel GameViewModel => APIManager.Data.GameViewModel;
    private IAdventureConfig AdventureConfig => Properties.adventureConfig;

    protected override void AddListeners()
    {
        base.AddListeners();
        floorScroller.onItemClicked.AddListener(OnFloorClicked);
        floorDetail.onChallengeClicked.AddListener(OnChallengeClicked);
        floorDetail.onSweepClicked.AddListener(OnSweepClicked);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        floorScroller.onItemClicked.RemoveListener(OnFloorClicked);
        floorDetail.onChallengeClicked.RemoveListener(OnChallengeClicked);
        floorDetail.onSweepClicked.RemoveListener(OnSweepClicked);
    }

    protected override async void OnSetProperties(AdventureDetailWindowProperties props)
    {
        if (AdventureConfig == null || ContentManager.Instance == null) return;
        // The unlocked level is at least 1 even with no progress record, so floor 1 counts as
        // open. Example: UnlockedLevel 3 with 5 floor configs opens floors 1 to 3 and locks 4 and
        // 5.
        var unlockedLevel = Mathf.Max(1, GameViewModel.GetDungeonProgress(AdventureConfig.DungeonID)?.UnlockedLevel ?? 1);
        floors = ContentManager.Instance.GetAllDungeonFloorConfigs(AdventureConfig.DungeonID)
            .Select((floor, index) => new AdventureDetailFloorItem1.Data(index + 1, index + 1 <= unlockedLevel)).ToList();
        floorScroller.SetData(floors);
        // Keeps the selection inside the list: an unlocked level of 7 with 5 floors selects floor
        // 5, and with no floors it stays 1.
        selectedFloor = Mathf.Clamp(unlockedLevel, 1, Mathf.Max(1, floors.Count));
        // While the window is not yet shown, selection is left to OnEnable.
        if (gameObject.activeInHierarchy) SelectFloor(selectedFloor);
        ShowRunResult();

        await UniTask.DelayFrame(2);
        if (!TutorialSystem.Instance.IsCompleteTut(E_Tutorial.Tutorial5))
            TutorialSystem.Instance.ActiveTut(E_Tutorial.Tutorial5, 3);
    }

    // The floor detail finds its button labels among its shown children: it is filled once the window shows.
    private void OnEnable()
    {
        if (floors.Count > 0) SelectFloor(selectedFloor);
    }

    private void OnFloorClicked(int index)
    {
        // Locked floors and out-of-range indices are ignored; index 2 selects floor 3.
        if (index >= 0 && index < floors.Count && floors[index].IsUnlock) SelectFloor(index + 1);
    }

    private void SelectFloor(int floor)
    {
        selectedFloor = floor;
        floorScroller.SelectCellIndex(floor - 1);
        // Rebuilt on each selection, so the resource and play-count checks reflect the current
        // inventory and progress.
        challengeInfo = GetChallengeInfo(floor);
        // A floor with no additional config leaves the panel as it was, yet the new info still
        // fails both resource checks, so Challenge and Sweep then report not enough resources.
        if (challengeInfo.floorConfig != null) floorDetail.ApplyChallengeInfo(challengeInfo);
    }

    private AdventureChallengeInfo GetChallengeInfo(int floor)
    {
        var progress = GameViewModel.GetDungeonProgress(AdventureConfig.DungeonID);
        var floorConfig = ContentManager.Instance.GetAdventureMode1AdditionalConfig(AdventureConfig.ID, floor);
        var remainCount = AdventureHelper.CalculateCurrentPlayCount(AdventureConfig, progress);
        return new AdventureChallengeInfo
        {
            adventureConfig = AdventureConfig,
            historyRecord = progress,
            floorConfig = floorConfig,
            currentReward = GameViewModel.GetAllDungeonReward(AdventureConfig.DungeonID)?.FirstOrDefault(r => r.ModeLevel == floor),
            isLevelUnlocked = floor <= (progress != null ? progress.UnlockedLevel : 1),
            remainSweepCount = remainCount,
            defaultFastSweepTime = defaultFastSweepTime,
            adventureRetryCount = AdventureConfig.RetryCount,
            currentRetryTime = progress != null ? progress.RetryCount : 0,
            availableFreeRetryCount = AdventureConfig.FreeRetryCount,
            enoughResourceToChallenge = HasResources(floorConfig, 1),
            enoughResourceToSweep = HasResources(floorConfig, (uint)Mathf.Clamp(remainCount, 1, defaultFastSweepTime)),
        };
    }

    private static bool HasResources(IAdventureMode1AdditionalConfig floorConfig, uint times)
    {
        if (floorConfig == null) return false;
        // The needed items are derived from the floor's play resources and their values for the
        // given number of runs.
        var needed = AdventureHelper.GetNeededItem(floorConfig.PlayResources, floorConfig.PlayResourceValues, times);
        return UserInventoryManager.Instance.IsInventoryHasItems(needed);
    }

    private async void OnChallengeClicked()
    {
        if (challengeInfo == null) return;
        if (!challengeInfo.enoughResourceToChallenge)
        {
            ToastNew.Show("Not enough resources.", 1.5f);
            return;
        }
        // Running out of turns stops only floors counted as unlocked in the progress record.
        if (challengeInfo.isLevelUnlocked && challengeInfo.remainSweepCount <= 0)
        {
            ToastNew.Show("You are out of play turns.", 1.5f);
            return;
        }

        try
        {
            this.ShowApiLoadingScreen(true);
            GameViewModel.SelectedDungeon = GameViewModel.GetDungeonConfigById(AdventureConfig.DungeonID);
            // The selected dungeon and its new-game data are stored on the shared view model
            // before the play event is posted.
            GameViewModel.SelectedDungeonGameData = await GameViewModel.PostNewGame(AdventureConfig.DungeonID, selectedFloor);
            this.HideApiLoadingScreen();
            adventureGameData.SelectedAdventureID = AdventureConfig.ID;
            adventureGameData.SelectedStartLevel = selectedFloor;
            // A run on an already unlocked floor is marked as played again.
            adventureGameData.IsPlayAgain = challengeInfo.isLevelUnlocked;
            APIEventManager.Dispatcher.PostEvent(EventID.PlayGame, new PlayGameEventData(GameplayModes.Adventure, AdventureConfig.GamePlayScene));
        }
        catch (Exception e)
        {
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }

    private async void OnSweepClicked()
    {
        if (challengeInfo == null || !challengeInfo.isLevelUnlocked) return;
        // Example: 5 remaining plays with the default 3 sweeps 3 times, 2 remaining sweeps twice,
        // and 0 or fewer is rejected with the out-of-turns toast.
        var sweepCount = Mathf.Clamp(challengeInfo.remainSweepCount, 0, defaultFastSweepTime);
        if (sweepCount <= 0 || !challengeInfo.enoughResourceToSweep)
        {
            ToastNew.Show(sweepCount <= 0 ? "You are out of play turns." : "Not enough resources.", 1.5f);
            return;
        }

        try
        {
            this.ShowApiLoadingScreen(true);
            await GameViewModel.SweepDungeon(AdventureConfig.DungeonID, selectedFloor, sweepCount);
            // Progress and player info are refetched before reselecting, so remaining plays and
            // resource checks are rebuilt from the new data.
            await GameViewModel.FetchDungeonUserData();
            await APIManager.Data.VmMyInfo.FetchMyInfo();
            this.HideApiLoadingScreen();
            SelectFloor(selectedFloor);
        }
        catch (Exception e)
        {
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }

    // What the last run left to show: its rewards, or why it ended.
    private void ShowRunResult()
    {
        switch (windowData.showType)
        {
            case ScriptableAdventureLayout1WindowData.ShowType.ShowRewards:
                var properties = new RewardCollectedPopupProperties(windowData.collectedGameItemReward, windowData.collectedEquipmentReward);
                APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.RewardCollectedPopup, properties));
                break;
            case ScriptableAdventureLayout1WindowData.ShowType.ShowError:
                // Any error type other than NotEnoughResources is shown as running out of play
                // turns.
                ToastNew.Show(windowData.showErrorType == ScriptableAdventureLayout1WindowData.ShowErrorType.NotEnoughResources
                    ? "Not enough resources." : "You are out of play turns.", 1.5f);
                break;
        }
        // Resetting to Normal keeps the same result from showing again on the next
        // OnSetProperties.
        windowData.showType = ScriptableAdventureLayout1WindowData.ShowType.Normal;
    }
}
