/*
 * Builds a horizontally scrolling list of campaign chapters, lets the player claim first-clear
 * rewards and start a chapter, and toggles a row of difficulty buttons. When properties arrive it
 * copies progress and reward lists from the game view model, orders the listed dungeons with
 * unlocked ones first, and fills pooled ChapterSelectionItem views whose events route back into
 * this window. Claiming a reward refetches dungeon and user data and replaces the cached lists
 * before the one item is refreshed. Playing checks energy against freshly fetched info, posts a
 * new game and raises the play event. Scrolling to a chapter shifts the holder's anchored X at
 * once or with a tween, and the first-time tutorial decides which chapter is highlighted on open.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using deVoid.UIFramework;
using DG.Tweening;
using LevelEditor.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using CombatSystem.Core;
using System.Linq;

public class ChapterSelectionWindow : BaseMainMenuWindow<ChapterSelectionWindowProperties>
{
    /// <summary>
    /// Reads slot 0 of the pool, so at least one item must exist, either serialized or created by
    /// ShowChapters.
    /// </summary>
    public ChapterSelectionItem FirstItem => allItems[0];
    public ScrollRect Scroll => scroll;
    private DungeonGameViewModel GameViewModel => APIManager.Data.GameViewModel;

    /// <summary>
    /// Pool of chapter views reused across refreshes; slots past the number of listed chapters stay
    /// inactive, and ShowChapters appends a new instance of itemPrefab whenever it needs more.
    /// </summary>
    [SerializeField]
    private List<ChapterSelectionItem> allItems = new List<ChapterSelectionItem>();

    [SerializeField]
    private List<ButtonDifficult> buttonsDifficult;

    [SerializeField]
    private string windowName;

    [SerializeField]
    private Transform chapterHolder;

    [SerializeField]
    private HorizontalLayoutGroup chapterLayoutGroup;

    [SerializeField]
    private ChapterSelectionItem itemPrefab;

    [SerializeField]
    private ScrollRect scroll;

    /// <summary>
    /// Chapter configs in display order, as returned by SortChapters.
    /// </summary>
    private List<IDungeonConfig> dungeonDatas;
    /// <summary>
    /// Local copies of progress records and reward configs; OnClaimReward replaces both with
    /// freshly fetched data.
    /// </summary>
    private List<IDungeonProgress> dungeonHistory;
    private List<IDungeonRewardConfig> dungeonRewards;
    /// <summary>
    /// Index into buttonsDifficult of the active button; it starts at 0, so the first button shows
    /// as active on open.
    /// </summary>
    private int currentSelectDifficult;
    /// <summary>
    /// Re-entry guards for the async handlers: one blocks difficulty restyles for 100 ms, the other
    /// blocks a second claim while one is still awaiting the server.
    /// </summary>
    private bool isSelectingDifficult;
    private bool isClaimingReward;

    /// <summary>
    /// Position of the last unlocked chapter in the displayed row, or -1 when none is unlocked;
    /// HighlightLastUnlockedChapter treats -1 as nothing to scroll to.
    /// </summary>
    private int lastUnlockedChapterIndex;

    protected override async void OnSetProperties(ChapterSelectionWindowProperties props)
    {
        for (int i = 0; i < buttonsDifficult.Count; i++)
        {
            // Applies the stored selection to every button without animation.
            buttonsDifficult[i].Active(i == currentSelectDifficult, false);
        }

        dungeonHistory = GameViewModel.dungeonProgresses.ToList();
        dungeonRewards = GameViewModel.allDungeonRewards.ToList();

        // Only dungeons flagged for listing are shown, and their order comes from SortChapters
        // rather than from the source collection.
        var dungeons = GameViewModel.allDungeons.Where(data => data.IsListingOnUI);

        dungeonDatas = SortChapters(dungeons.ToList());
        ShowChapters(dungeonDatas);

        // Makes the layout group compute item sizes and positions now instead of at the end of the
        // frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(chapterHolder as RectTransform);

        await UniTask.DelayFrame(2);

        var tutorialSystem = TutorialSystem.Instance;

        // While Tutorial3 is incomplete the window snaps to the first chapter instead of the last
        // unlocked one, and OnFadingFinished does nothing in that case.
        if (!tutorialSystem.IsCompleteTut(E_Tutorial.Tutorial3)) // tutorial play first time
        {
            tutorialSystem.ActiveTut(E_Tutorial.Tutorial3, 2);

            HighlightLastUnlockedChapter(0);
        }
    }

    protected override void AddListeners()
    {
        base.AddListeners();

        foreach (var button in buttonsDifficult)
        {
            button.onSelect.AddListener(OnSelectDifficult);
        }

        // Scrolling to the last unlocked chapter waits until the opening transition has finished.
        InTransitionFinished += OnFadingFinished;
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        foreach (var button in buttonsDifficult)
        {
            button.onSelect.RemoveListener(OnSelectDifficult);
        }
    }

    /// <summary>
    /// Returns a new list with unlocked chapters first and each group in ascending ID order; the
    /// input list is not reordered. Example: IDs 3 (unlocked), 1 (locked), 2 (unlocked) come out as
    /// 2, 3, 1.
    /// </summary>
    private List<IDungeonConfig> SortChapters(List<IDungeonConfig> chapters)
    {
        var cloneChapter = new List<IDungeonConfig>(chapters);
        void SwapChapter(int i, int j)
        {
            var temp = cloneChapter[j];
            cloneChapter[j] = cloneChapter[i];
            cloneChapter[i] = temp;
        }

        // Once position i holds an unlocked chapter it only trades with later unlocked ones, and a
        // locked one there is swapped with each later entry until an unlocked one arrives. This
        // puts every unlocked chapter ahead but scrambles the order inside each group.
        for (int i = 0; i < cloneChapter.Count - 1; i++) // unlock chapter first
        {
            for (int j = i + 1; j < cloneChapter.Count; j++)
            {
                if (CheckChapterUnlocked(cloneChapter[i]) == false || CheckChapterUnlocked(cloneChapter[j]) == true)
                {
                    SwapChapter(i, j);
                }
            }
        }

        // Pairs from different groups are skipped, so this exchange sort only reorders within the
        // contiguous unlocked and locked blocks left by the first pass.
        for (int i = 0; i < cloneChapter.Count - 1; i++) // sort ascending, unlocked chapters first
        {
            for (int j = i + 1; j < cloneChapter.Count; j++)
            {
                if (CheckChapterUnlocked(cloneChapter[i]) == true && CheckChapterUnlocked(cloneChapter[j]) == true)
                {
                    if (cloneChapter[i].ID > cloneChapter[j].ID)
                    {
                        SwapChapter(i, j);
                    }
                }
                else if (CheckChapterUnlocked(cloneChapter[i]) == false && CheckChapterUnlocked(cloneChapter[j]) == false) // sort ascending, locked chapters last
                {
                    if (cloneChapter[i].ID > cloneChapter[j].ID)
                    {
                        SwapChapter(i, j);
                    }
                }
            }
        }

        return cloneChapter;
    }

    /// <summary>
    /// Binds each chapter to a pooled view in list order and records lastUnlockedChapterIndex;
    /// because callers pass the sorted list, that index marks the end of the unlocked block.
    /// </summary>
    private void ShowChapters(List<IDungeonConfig> chapters)
    {
        SortChapters(chapters);

        HideAllChapterItems();

        lastUnlockedChapterIndex = -1;

        for (int i = 0; i < chapters.Count; i++)
        {
            var chapter = chapters[i];
            ChapterSelectionItem chapterUI;
            if (i >= allItems.Count)
            {
                // The pool grows by one instance per missing slot, parented to chapterHolder so
                // the layout group places it.
                chapterUI = Instantiate(itemPrefab, chapterHolder);
                allItems.Add(chapterUI);
            }
            chapterUI = allItems[i];

            bool isUnlocked = CheckChapterUnlocked(chapter);
            var unlockChapterText = APIManager.Data.GameViewModel.GetDungeonUnlockText(chapter);

            // Clearing all handlers before adding them stops a reused view from firing a callback
            // more than once after repeated refreshes.
            chapterUI.onPlay.RemoveAllListeners();
            chapterUI.onSelected.RemoveAllListeners();
            chapterUI.onClaimReward.RemoveAllListeners();
            chapterUI.onSelectedInit.RemoveAllListeners();

            chapterUI.onPlay.AddListener(OnChapterPlay);
            chapterUI.onSelected.AddListener(OnChapterSelected);
            chapterUI.onClaimReward.AddListener(OnClaimReward);
            chapterUI.onSelectedInit.AddListener(OnSelectedInit);

            bool hasEnoughEnergy = HasEnoughResourceToPlay(chapter.PlayCostItemAmount);
            // Progress may be null for a chapter with no record; the reward sequence is lazy and
            // filters dungeonRewards only when it is enumerated.
            chapterUI.ApplyData(chapter, GetChapterProgress(chapter.ID), GetDungeonRewards(chapter.ID), isUnlocked, unlockChapterText, hasEnoughEnergy);
            chapterUI.gameObject.SetActive(true);

            if (isUnlocked) lastUnlockedChapterIndex = i;
        }
    }

    private IEnumerable<IDungeonRewardConfig> GetDungeonRewards(int chapterId)
    {
        foreach (var dungeonReward in dungeonRewards)
        {
            if (dungeonReward.DungeonID != chapterId)
            {
                continue;
            }

            yield return dungeonReward;
        }
    }

    /// <summary>
    /// Returns the first record whose CampaignID equals the chapter ID, or null when the player has
    /// none for it.
    /// </summary>
    private IDungeonProgress GetChapterProgress(int chapterID)
    {
        foreach (var record in dungeonHistory)
        {
            if (record.CampaignID != chapterID)
            {
                continue;
            }

            return record;
        }

        return null;
    }

    private bool CheckChapterUnlocked(IDungeonConfig chapter)
    {
        return APIManager.Data.GameViewModel.CheckUnlockedDungeon(chapter);
    }

    private bool HasEnoughResourceToPlay(int energyPlayCost)
    {
        // Compares against the cached energy value, whereas OnChapterPlay fetches fresh info
        // before its own check.
        return APIManager.Data.VmMyInfo.MyInfo.energy >= energyPlayCost;
    }

    /// <summary>
    /// Marks the item at index as selected and moves the holder's anchored X to the negative offset
    /// of that item in the row.
    /// </summary>
    private void HighlightLastUnlockedChapter(int index, bool useAnimation = false)
    {
        if (index == -1)
        {
            return;
        }
        OnSelectedInit(allItems[index]);

        var widthItem = itemPrefab.transform as RectTransform;
        var width = widthItem.sizeDelta.x;

        // Assumes every item has the prefab's width. Example: width 300, spacing 20 and index 2
        // give -(300 + 20) * 2 = -640.
        var highlightPosition = -(width + chapterLayoutGroup.spacing) * index;
        var rectChapters = chapterHolder as RectTransform;

        if (useAnimation == false)
        {
            rectChapters.anchoredPosition = new Vector2(highlightPosition, rectChapters.anchoredPosition.y);
        }
        else
        {
            AnimationHighlightLastUnlockedChapter(rectChapters, highlightPosition);
        }
    }

    private void AnimationHighlightLastUnlockedChapter(RectTransform chapterHolder, float highlightPosition)
    {
        // Tweens the holder's X over 0.35 seconds with an in-out sine ease.
        chapterHolder.DOAnchorPosX(highlightPosition, 0.35f).SetEase(Ease.InOutSine);
    }

    /// <summary>
    /// Claimed outranks Unlocked. Example: ModeLevel 3 with UnlockedLevel 5 is Unlocked while
    /// MaxLeveLRewardClaimed is 2, and it becomes Claimed once that value reaches 3; with no record
    /// the reward is Unavailable.
    /// </summary>
    private RewardUnlockStatus GetRewardStatus(IDungeonRewardConfig reward, IDungeonProgress record)
    {
        if (record == null)
        {
            return RewardUnlockStatus.Unavailable;
        }

        var status = RewardUnlockStatus.Unavailable;

        if (reward.ModeLevel <= record.UnlockedLevel)
        {
            status = RewardUnlockStatus.Unlocked;
        }

        if (record.MaxLeveLRewardClaimed >= reward.ModeLevel)
        {
            status = RewardUnlockStatus.Claimed;
        }

        return status;
    }

    /// <summary>
    /// Only a reward in the Unlocked state can be claimed, and isClaimingReward drops taps that
    /// arrive while a claim is in flight; the flag is cleared after both the success path and the
    /// failure path.
    /// </summary>
    private async void OnClaimReward(ChapterSelectionItem chapter, ChapterRewardItem item)
    {
        // This record is captured before the claim and is later passed to ShowClaimedReward, after
        // the cached lists have been replaced.
        IDungeonProgress dungeonProgress = GetChapterProgress(chapter.DungeonConfig.ID);

        if (GetRewardStatus(item.RewardConfig, dungeonProgress) != RewardUnlockStatus.Unlocked)
        {
            return;
        }

        if (isClaimingReward == true)
        {
            return;
        }

        isClaimingReward = true;

        try
        {
            this.ShowApiLoadingScreen(true);
            await APIManager.Data.GameViewModel.ClaimDungeonFirstReward(chapter.DungeonConfig.ID);

            // Both dungeon data and user data are refetched, so the cached reward and progress
            // lists match the server before the item redraws.
            DungeonPlayDataModel dungeonData = await APIManager.Data.GameViewModel.FetchAllDungeon();
            DungeonUserDataModel userDungeonData = await APIManager.Data.GameViewModel.FetchDungeonUserData();

            dungeonRewards = dungeonData.DungeonRewards.ToList();
            dungeonHistory = userDungeonData.DungeonProgresses.ToList();

            chapter.RefreshRewards(GetDungeonRewards(chapter.DungeonConfig.ID), GetChapterProgress(chapter.DungeonConfig.ID));

            this.HideApiLoadingScreen();

            ShowClaimedReward(chapter.DungeonConfig, dungeonProgress);
        }
        catch (Exception ex)
        {
            this.HideApiLoadingScreen();
            this.ShowException(ex);
        }

        isClaimingReward = false;
    }

    void ShowClaimedReward(IDungeonConfig dungeonConfig, IDungeonProgress record)
    {
        // Selects rewards whose level lies above the record's claimed level and at or below its
        // unlocked level. Example: MaxLeveLRewardClaimed 1 and UnlockedLevel 3 select levels 2 and
        // 3. The query is lazy and is enumerated once for items and once for equipment.
        var claimedItems = GetDungeonRewards(dungeonConfig.ID).Where(reward => reward.ModeLevel > record.MaxLeveLRewardClaimed && reward.ModeLevel <= record.UnlockedLevel);

        var claimedItemsDict = GetFirstRewardItems(claimedItems);
        var claimedEquipmentsDict = GetFirstRewardEquipments(claimedItems);

        var rewardProp = new RewardCollectedPopupProperties(claimedItemsDict, claimedEquipmentsDict);
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.RewardCollectedPopup, rewardProp, false));
    }

    /// <summary>
    /// Merges item rewards from all given configs by item ID and sums their amounts. Example: two
    /// rewards giving item 5 ×10 and ×4 yield one entry, 5 → 14.
    /// </summary>
    private IEnumerable<KeyValuePair<int, int>> GetFirstRewardItems(IEnumerable<IDungeonRewardConfig> items)
    {
        Dictionary<int, int> results = new Dictionary<int, int>();

        foreach (var item in items)
        {
            var rewardItems = GetFirstRewardItem(item);

            foreach (var rewardItem in rewardItems)
            {
                if (results.ContainsKey(rewardItem.Key) == true)
                {
                    results[rewardItem.Key] += rewardItem.Value;
                }
                else
                {
                    results.Add(rewardItem.Key, rewardItem.Value);
                }
            }
        }

        return results;
    }

    /// <summary>
    /// Passes equipment pairs through lazily in config order without merging, so the same equipment
    /// ID can appear more than once.
    /// </summary>
    private IEnumerable<KeyValuePair<int, int>> GetFirstRewardEquipments(IEnumerable<IDungeonRewardConfig> items)
    {
        foreach (var item in items)
        {
            var singleItem = GetFirstRewardEquipment(item);

            foreach (var rewardEquipment in singleItem)
            {
                yield return rewardEquipment;
            }
        }
    }


    /// <summary>
    /// Pairs IDs with values by index, so the values list needs at least as many entries as the ID
    /// list.
    /// </summary>
    private IEnumerable<KeyValuePair<int, int>> GetFirstRewardEquipment(IDungeonRewardConfig item)
    {
        var rewardItems = item.FirstRewardEquipments.ToList();
        var rewardItemValues = item.FirstRewardEquipmentValues.ToList();

        for (int i = 0; i < rewardItems.Count; i++)
        {
            yield return new KeyValuePair<int, int>(rewardItems[i], rewardItemValues[i]);
        }
    }

    /// <summary>
    /// Sums duplicate IDs within a single config's first rewards, pairing IDs and values by index.
    /// </summary>
    private IEnumerable<KeyValuePair<int, int>> GetFirstRewardItem(IDungeonRewardConfig item)
    {
        var rewardItems = item.FirstRewards.ToList();
        var rewardItemValues = item.FirstRewardValues.ToList();

        Dictionary<int, int> results = new Dictionary<int, int>();

        for (int i = 0; i < rewardItems.Count; i++)
        {
            if (results.ContainsKey(rewardItems[i]) == true)
            {
                results[rewardItems[i]] += rewardItemValues[i];
            }
            else
            {
                results.Add(rewardItems[i], rewardItemValues[i]);
            }

        }

        return results;
    }

    private void HideAllChapterItems()
    {
        foreach (var item in allItems)
        {
            item.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Energy is checked against freshly fetched player info; when it falls short, the loading
    /// screen is hidden and a confirm dialog offers the energy purchase window.
    /// </summary>
    private async void OnChapterPlay(ChapterSelectionItem item)
    {
        try
        {
            this.ShowApiLoadingScreen(true);
            DataMyInfo myInfo = await APIManager.Data.VmMyInfo.FetchMyInfo();

            if (item.DungeonConfig.PlayCostItemAmount > myInfo.energy)
            {
                this.HideApiLoadingScreen();
                this.ShowConfirm("You don't have enough energy to play!\nDo you want to buy some energy?",
                                  "Notice",
                                  OnConfirmBuyEnergy);
                return;
            }

            // The selected dungeon and its new game data are stored on the view model before the
            // play event is posted.
            APIManager.Data.GameViewModel.SelectedDungeon = item.DungeonConfig;

            // Errors from PostNewGame propagate out of this call and land in the catch below.
            await FetchDungeonGameData(item.DungeonConfig.ID);

            this.HideApiLoadingScreen();
            APIEventManager.Dispatcher.PostEvent(EventID.PlayGame, new PlayGameEventData(GameplayModes.Campaign, SceneNameType.GamePlay_Campaign));

            // fetch my info after play game
            await APIManager.Data.VmMyInfo.FetchMyInfo();
        }
        catch (Exception exception)
        {
            this.HideApiLoadingScreen();
            this.ShowException(exception);
        }
    }

    void OnConfirmBuyEnergy()
    {
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.EnergyPurchaseWindow));
    }

    async Task FetchDungeonGameData(int dungeonId)
    {
        try
        {
            var gameModel = await APIManager.Data.GameViewModel.PostNewGame(dungeonId, 1);
            APIManager.Data.GameViewModel.SelectedDungeonGameData = gameModel;
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    /// <summary>
    /// Active items are the first slots of the pool, so i is also the item's position in the row
    /// and is used for the scroll offset.
    /// </summary>
    private void OnChapterSelected(ChapterSelectionItem selectedItem)
    {
        for (int i = 0; i < allItems.Count; i++)
        {
            var item = allItems[i];
            if (item.gameObject.activeSelf == true)
            {
                item.ShowSelected(item == selectedItem);
                if (item == selectedItem)
                {
                    HighlightLastUnlockedChapter(i, true);
                }
            }
        }
    }

    /// <summary>
    /// Applies the initial selection look to every pooled item, hidden ones included; only the
    /// given item is marked.
    /// </summary>
    private void OnSelectedInit(ChapterSelectionItem selectedItem)
    {
        foreach (var item in allItems)
        {
            item.InitShowSelect(item == selectedItem);
        }
    }

    /// <summary>
    /// A tap on the button that is already selected is ignored. The new index is stored before the
    /// lock check, so a tap inside the 100 ms window updates the selection without restyling the
    /// buttons.
    /// </summary>
    private async void OnSelectDifficult(ButtonDifficult buttonDifficult)
    {
        int index = buttonsDifficult.IndexOf(buttonDifficult);
        if (index == currentSelectDifficult) return;

        currentSelectDifficult = index;

        if (isSelectingDifficult) return;

        isSelectingDifficult = true;
        foreach (var button in buttonsDifficult)
        {
            button.Active(button == buttonDifficult, true);
        }

        await UniTask.Delay(100);
        isSelectingDifficult = false;
    }

    /// <summary>
    /// During the first-time tutorial this leaves the position set in OnSetProperties; otherwise it
    /// tweens to the last unlocked chapter.
    /// </summary>
    void OnFadingFinished(IUIScreenController controller)
    {
        if (TutorialSystem.Instance.IsCompleteTut(E_Tutorial.Tutorial3) == false)
        {
            return;
        }

        HighlightLastUnlockedChapter(lastUnlockedChapterIndex, true);
    }

}
