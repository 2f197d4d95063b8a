/*
 * Shows the guild's quest list in a scroll view and handles taps on its items. Incoming quest
 * records are turned into item models in the same order as the property list, so an index refers
 * to the same quest in both. Each tap first checks whether the player was kicked from the guild,
 * and if so the window is replaced by the guild window. Otherwise an open quest jumps to its
 * daily-quest destination and closes this window. A completed one is claimed on the server, after
 * which player info is refetched, the list redrawn and a reward popup opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using deVoid.UIFramework;
using UnityEngine;

public class GuildQuestWindow : BaseMainMenuWindow<GuildQuestWindowProperties>, IGuildQuestBrowserDatasource, IGuildQuestBrowserDelegate
{
    [SerializeField] private GuildQuestScrollView questScrollView;

    private List<GuildQuestItemModel> quests;

    protected override void Awake()
    {
        // datasource & delegate
        questScrollView.Datasource = this;
        questScrollView.Delegate = this;
        base.Awake();
    }

    protected override void OnSetProperties(GuildQuestWindowProperties props)
    {
        // Index is the position in questDatas. Status checks claimed first, then can_claim:
        // claimed true gives RewardClaimed even when can_claim is also true, can_claim alone gives
        // Complete, and neither gives Opened.
        quests = props.questDatas
            .Select((quest, index) =>
            {
                var reward = quest.data.GetReward();
                return new GuildQuestItemModel()
                {
                    Index = index,
                    Status = quest.claimed ? QuestStatus.RewardClaimed : quest.can_claim ? QuestStatus.Complete : QuestStatus.Opened,
                    Name = quest.data.description_eng,
                    RewardItem = reward.Item1,
                    RewardItemCount = reward.Item2,
                    HardPoint = quest.data.event_quantity,
                    Process = quest.processed,
                    IsClaim = quest.can_claim,
                    QuestID = quest.data.quest_id,
                    Type = quest.data.type
                };
            })
            .ToList();

        // reload data
        RefreshView();
    }
    
    /// <summary>
    /// Runs without being awaited; it may wait several frames until the scroll view is active and
    /// enabled, initialises it once, and only then redraws from the current quests list.
    /// </summary>
    private async void RefreshView()
    {
        // ensure scroll view is active
        if (!questScrollView.gameObject.activeInHierarchy || !questScrollView.enabled)
        {
            await UniTask.WaitUntil(() => questScrollView.gameObject.activeInHierarchy && questScrollView.enabled);
        }
        
        if (!questScrollView.IsInitialized)
        {
            // first time init
            questScrollView.Init();
        }
        
        // catch probably error with delegate is not set to scroll view
        await UniTask.WaitUntil(() => questScrollView.Delegate != null);
        
        // catch probably error with datasource is not set to scroll view
        await UniTask.WaitUntil(() => questScrollView.Datasource != null);
        
        // reload scroll view
        questScrollView.RefreshView();
    }

    #region GuildQuestBrowserDatasource

    /// <summary>
    /// Both read quests directly, so they are valid only after OnSetProperties has built the list.
    /// </summary>
    public GuildQuestItemModel GetDataAt(int index) => quests[index];
    public int GetDataCount() => quests.Count;
    

    #endregion

    #region Methods

    /// <summary>
    /// Returns true if the guild has kicked the user
    /// </summary>
    public async Task<bool> CheckAndShowKickedUser()
    {
        try
        {
            bool kicked = await APIManager.Data.VmMyInfo.CheckIfGotGuildKicked();
            if (kicked)
            {
                this.ShowConfirm("You have been kicked from this guild", "Notice", DoShowKickedGuildUI);
                return true;
            }
            return false;
        }
        catch (Exception e)
        {
            this.ShowException(e);
            return false;
        }
    }
    
    /// <summary>
    /// Posts the close event for this window, then yields to the post-late-update step of the frame
    /// before opening the guild window, so the close is handled first.
    /// </summary>
    private async void DoShowKickedGuildUI()
    {
        APIEventManager.Dispatcher.PostEvent(EventID.CloseWindow, new CloseWindowEventData(UINameType.GuildQuestWindow));
        await UniTask.Yield(PlayerLoopTiming.PostLateUpdate);
        this.ShowWindow(UINameType.GuildWindow);
    }

    public async void OnQuestItemAction(int index)
    {
        Debug.Log($"quest action : {index}");
        // Only the upper bound is checked; an index past the end of the list is ignored.
        if (index >= quests.Count)
        {
            return;
        }

        // The kicked check comes before any action, so a kicked player neither navigates nor
        // claims; if the check itself fails, the action continues.
        bool kicked = await CheckAndShowKickedUser();
        if (kicked)
        {
            return;
        }
        
        var model = GetDataAt(index);
        // Relies on quests and questDatas sharing order, since the models were built index by
        // index from that list.
        var questData = Properties.questDatas[index];
        switch (model.Status)
        {
            case QuestStatus.Opened:
                // An empty type skips navigation but still closes the window; a non-empty type
                // must parse as a DailyQuestType name.
                if (!string.IsNullOrEmpty(questData.data.type))
                {
                    QuestHelper.DicDailyGoto[Enum.Parse<DailyQuestType>(questData.data.type)]?.Invoke();
                }

                UI_Close();
                break;
            // Quests already in RewardClaimed fall through with no action.
            case QuestStatus.Complete:
                ClaimQuestReward(questData, model);
                break;
        }
    }

    private async void ClaimQuestReward(GuildQuestData questData, GuildQuestItemModel itemModel)
    {
        try
        {
            this.ShowApiLoadingScreen();
            await APIManager.Data.GuildViewModel.PostClaimGuildQuest(Properties.guildId, questData.data.quest_id);
            await APIManager.Data.VmMyInfo.FetchMyInfo();
            APIEventManager.Dispatcher.PostEvent(EventID.CloseWindow, new CloseWindowEventData(UINameType.ApiLoadingScreen));
            APIEventManager.Dispatcher.PostEvent(EventID.UserInventoryItemUpdate);
            // itemModel is the same object held in quests, so setting its status here is what the
            // following redraw shows as claimed.
            itemModel.Status = QuestStatus.RewardClaimed;
            this.RefreshView();
            // Show claimed popup
            var reward = questData.data.GetReward();
            // The reward popup takes a map from reward item to count; this quest yields a single
            // entry built from GetReward's pair.
            var dicReward = new Dictionary<int, int>() { { reward.Item1, reward.Item2 } };
            RewardCollectedPopupProperties rewardCollectedPopupProperties = new RewardCollectedPopupProperties(dicReward, null, null);
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.RewardCollectedPopup, rewardCollectedPopupProperties));
            this.HideApiLoadingScreen();
        }
        catch (Exception e)
        {
            // On failure the loading screen is hidden and the error shown, and the model keeps its
            // earlier status.
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }

    #endregion
}
