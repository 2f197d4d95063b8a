/*
 * Quest window with login-gift, daily-quest and achievement tabs. When properties are set, it
 * builds the achievement list and converts the view model's daily quest records into
 * QuestRecordData. It opens the login tab only when there are more than seven login days;
 * otherwise it opens the daily quests and hides the login tab. It then subscribes to TimerService.
 * Timer updates drive the countdown, and the window closes when the timer ends. A click on a daily
 * quest either navigates to its activity or claims it; a click on a login day claims it and
 * reloads the login data from the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using deVoid.UIFramework;
using TMPro;
using UnityEngine.Events;
using UnityEngine;
using Cysharp.Threading.Tasks;

[Serializable]
public class QuestWindowProperties : WindowProperties
{
    /// <summary>
    /// Holds a DayOfWeek value (Sunday is 0), as OnDailyGiftSelect sets it from the server time.
    /// </summary>
    public int currentDayInWeek;
    public IEnumerable<DayRewardData> dailyLoginData;

    public Func<IEnumerable<IQuestItemData>> getQuestItemDatas;
}

public class QuestWindow : AWindowController<QuestWindowProperties>, ITimerListener
{
    [SerializeField] private QuestTabInfo[] tabs;
    [SerializeField] private DailyDayHolder dailyDayHolder;
    [SerializeField] private DailyQuestHolder dailyQuestHolder;
    [SerializeField] private AchievementHolder achievementHolder;
    /// <summary>
    /// The delegates are stored so RemoveListeners can pass the same instances; new lambdas would
    /// not match and would stay attached.
    /// </summary>
    private UnityAction[] tabClickActions;
    List<IQuestItemData> dailyQuests;
    List<DayRewardData> dailyLoginDatas;

    QuestViewModel QuestViewModel => APIManager.Data.QuestViewModel;

    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        InitAchievement();
        InitDailyQuest();
        // Init only stores the list and sets the badge; the scroll view gets the data when the
        // DailyQuest tab is shown.
        dailyQuestHolder.Init(dailyQuests);
        
        // Both lists must be built before OpenTab, because ShowTab reads dailyLoginDatas and
        // dailyQuests.
        dailyLoginDatas = Properties.dailyLoginData.ToList();
        // The login tab is used only above seven entries: with 7 entries the daily quest tab opens
        // and the login tab is hidden, while 8 entries open the login tab.
        if (dailyLoginDatas.Count > 7)
        {
            OpenTab(Tab.LoginGift);
            dailyDayHolder.Init(dailyLoginDatas);
        }
        else
        {
            OpenTab(Tab.DailyQuest);
            HideTab(Tab.LoginGift);
        }

        // Unsubscribed in OnDisable; the null check there covers a TimerService that is already
        // gone.
        TimerService.Instance.Sub(this);
    }

    private void OnDisable()
    {
        if (TimerService.Instance != null)
        {
            TimerService.Instance.Unsub(this);
        }
    }
#region listener
    protected override void AddListeners()
    {
        tabClickActions = new UnityAction[tabs.Length];
        dailyQuestHolder.onItemSelected.AddListener(OnQuestOpen);
        dailyDayHolder.onItemSelected.AddListener(OnDailyGiftSelect);
        achievementHolder.OnCloseMainWindow.AddListener(UI_Close);
        for (int i = 0; i < tabs.Length; i++)
        {
            // Copies the loop variable so each lambda captures its own tab index.
            int index = i;
            tabClickActions[index] = () => OpenTab(tabs[index]);
            tabs[index].tabButton.onCLick.AddListener(tabClickActions[index]);
        }
    }

    protected override void RemoveListeners()
    {
        dailyQuestHolder.onItemSelected.RemoveListener(OnQuestOpen);
        dailyDayHolder.onItemSelected.RemoveListener(OnDailyGiftSelect);
        // This clears every listener on the event, not only UI_Close.
        achievementHolder.OnCloseMainWindow.RemoveAllListeners();
        for (int i = 0; i < tabs.Length; i++)
        {
            var index = i;
            tabs[index].tabButton.onCLick.RemoveListener(tabClickActions[index]);
        }
    }
#endregion
    void InitDailyQuest()
    {
        var questUserDatas = QuestViewModel.DailyQuestUserDatas;
        var dicQuestDatas = QuestViewModel.DicDailyQuestDatas;
        dailyQuests = new List<IQuestItemData>();
        foreach (var dailyQuestUserDataModel in questUserDatas)
        {
            // Each user quest id must exist in the quest definition dictionary, or the indexer
            // throws.
            var dailyQuestDataModel = dicQuestDatas[dailyQuestUserDataModel.id];
            var reward = dailyQuestDataModel.GetReward();
            // Claimed quests are RewardClaimed; otherwise progress below the target is Opened and
            // anything else is Complete. Example: processed 3 of quantity 5 gives Opened, and 5 of
            // 5 gives Complete.
            var qStatus =  dailyQuestUserDataModel.claimed
                ? QuestStatus.RewardClaimed
                : (dailyQuestUserDataModel.processed < dailyQuestDataModel.quantity
                    ? QuestStatus.Opened
                    : QuestStatus.Complete);
            var questData = new QuestRecordData()
            {
                Name = dailyQuestDataModel.description_eng,
                RewardItem = reward.Item1,
                RewardItemCount = reward.Item2,
                HardPoint = dailyQuestDataModel.quantity,
                Process = dailyQuestUserDataModel.processed,
                IsClaim = dailyQuestUserDataModel.claimed,
                Status = qStatus,
                QuestID = dailyQuestUserDataModel.id
            };
            dailyQuests.Add(questData);
        }
    }

    void InitAchievement()
    {
        achievementHolder.Init();
    }


    private async void OnQuestOpen(int questIndex)
    {
        // Indexes at or past the end of the list are ignored.
        if (questIndex >= dailyQuests.Count) return;
        var dicQuestDatas = QuestViewModel.DicDailyQuestDatas;
        var quest = dailyQuests[questIndex];
        DailyQuestDataModel questData = null;
        if (dicQuestDatas.ContainsKey(quest.QuestID))
        {
            questData = dicQuestDatas[quest.QuestID];
        }


        switch (quest.Status)
        {
            case QuestStatus.Opened:
                if (questData != null)
                {
                    // Two quest ids are special-cased: one goes to the spin screen, and the other
                    // has its cached model's type overwritten to Energy before the navigation
                    // lookup.
                    if (questData.quest_id == "Q06_001")
                    {
                        QuestHelper.GoToSpin();
                    }
                    else
                    {
                        if (questData.quest_id == "Q01_002")
                        {
                            questData.type = DailyQuestType.Energy;
                        }
                        QuestHelper.DicDailyGoto[questData.type].Invoke();
                    }

                    // The window closes only when quest data was found and navigation ran.
                    UI_Close();
                }

                break;
            case QuestStatus.Complete:
                try
                {
                    this.ShowApiLoadingScreen();
                    await APIManager.Data.QuestViewModel.ClaimDailyQuest(quest.QuestID);
                    await APIManager.Data.VmMyInfo.FetchMyInfo();
                    APIEventManager.Dispatcher.PostEvent(EventID.UserInventoryItemUpdate);
                    this.HideApiLoadingScreen();
                    // The row is marked claimed locally and the cells are redrawn instead of
                    // rebuilding the list from the server.
                    quest.Status = QuestStatus.RewardClaimed;
                    dailyQuestHolder.Refresh();

                    var characterDataToDisplay = new Dictionary<int, int>();

                    // The popup shows only the single reward item and count stored on the row.
                    characterDataToDisplay.Add(quest.RewardItem, quest.RewardItemCount);
                    
                    APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow,
                        new OpenWindowEventData(UINameType.RewardCollectedPopup, new RewardCollectedPopupProperties(characterDataToDisplay, null, null)));

                    // Re-running Init recomputes the badge now that this quest is no longer
                    // Complete.
                    dailyQuestHolder.Init(dailyQuests);
                }
                catch (System.Exception e)
                {
                    this.HideApiLoadingScreen();
                    this.ShowException(e);
                }

                break;
        }
    }

    private async void OnDailyGiftSelect(int day)
    {
        DayRewardData rewardData = GetDayRewardData(day);
        // Days that are already claimed or not yet claimable do nothing.
        if(rewardData.claimed)
            return;
        if (!rewardData.can_claim) return;
        try
        {
            this.ShowApiLoadingScreen();
            var claimedData = await APIManager.Data.DailyRewardViewModel.ClaimDailyRewardData(day);
            var dailyReward = await APIManager.Data.DailyRewardViewModel.GetDailyRewardData();
            // The loading screen is closed through a CloseWindow event here, and
            // HideApiLoadingScreen is called again after the popup.
            APIEventManager.Dispatcher.PostEvent(EventID.CloseWindow, new CloseWindowEventData(UINameType.ApiLoadingScreen));

            // Login data is replaced from the fresh server response, with beginner rewards
            // preferred when present.
            Properties.dailyLoginData = GetDailyLoginData(dailyReward);
            Properties.currentDayInWeek = (int)TimeUtil.ToDateTime(dailyReward.now).DayOfWeek;
            dailyLoginDatas = Properties.dailyLoginData.ToList();
            dailyDayHolder.SetData(dailyLoginDatas, Properties.currentDayInWeek, false);

            var items = GetItemRewardFrom(claimedData.data.rewards).Select(reward =>
                new KeyValuePair<int, int>(Convert.ToInt32(reward.id), reward.amount));
            var equipments = GetEquipmentRewardFrom(claimedData.data.rewards).Select(reward =>
                new KeyValuePair<int, int>(Convert.ToInt32(reward.id), reward.rarity ?? 1));
            var characters = GetHeroRewardFrom(claimedData.data.rewards).Select(reward =>
                Convert.ToInt32(reward.id));
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow,
                new OpenWindowEventData(UINameType.RewardCollectedPopup, new RewardCollectedPopupProperties(items, equipments, characters)));
            this.HideApiLoadingScreen();
            // Runs after the popup is posted; a failure here still goes to the catch and shows the
            // error.
            await APIManager.Data.VmMyInfo.FetchMyInfo();
        }
        catch (System.Exception e)
        {
            APIEventManager.Dispatcher.PostEvent(EventID.CloseWindow, new CloseWindowEventData(UINameType.ApiLoadingScreen));
            this.ShowException(e);
        }
    }
    /// <summary>
    /// Linear search by day number; returns null when no entry matches.
    /// </summary>
    private DayRewardData GetDayRewardData(int day)
    {
        foreach (var rewardData in dailyLoginDatas)
        {
            if (rewardData.day == day)
                return rewardData;
        }

        return null;
    }

    IEnumerable<ClaimedDailyRewardData> GetItemRewardFrom(IEnumerable<ClaimedDailyRewardData> allReward)
    {
        return allReward.Where(reward => GameItemIDHelper.IsGameItemId(reward.id));
    }

    IEnumerable<ClaimedDailyRewardData> GetEquipmentRewardFrom(IEnumerable<ClaimedDailyRewardData> allReward)
    {
        return allReward.Where(reward => GameItemIDHelper.IsEquipmentId(reward.id));
    }

    IEnumerable<ClaimedDailyRewardData> GetHeroRewardFrom(IEnumerable<ClaimedDailyRewardData> allReward)
    {
        return allReward.Where(reward => GameItemIDHelper.IsCharacterId(reward.id));
    }

    IEnumerable<DayRewardData> GetDailyLoginData(DailyRewardData dailyReward)
    {
        // A non-empty beginner list takes priority over the regular daily list.
        if (dailyReward.beginner_rewards.Count > 0)
            return dailyReward.beginner_rewards;
        else
            return dailyReward.daily_rewards;
    }

    /// <summary>
    /// Opens the first configured tab whose enum value matches.
    /// </summary>
    private void OpenTab(Tab tab)
    {
        foreach (var t in tabs)
        {
            if (t.tab == tab)
            {
                OpenTab(t);
                return;
            }
        }
    }

    /// <summary>
    /// Compares by reference. The matching tab becomes Selected with its content active and gets
    /// its data pushed, while every other tab is set to Normal with its content hidden.
    /// </summary>
    private void OpenTab(QuestTabInfo questTabInfo)
    {
        foreach (var tabInfo in tabs)
        {
            if (tabInfo == questTabInfo)
            {
                tabInfo.tabButton.SetState(QuestWindowTab.State.Selected);
                if (tabInfo.tabContent != null)
                {
                    tabInfo.tabContent.SetActive(true);
                }

                ShowTab(tabInfo);
            }
            else
            {
                tabInfo.tabButton.SetState(QuestWindowTab.State.Normal);
                if (tabInfo.tabContent != null)
                {
                    tabInfo.tabContent.SetActive(false);
                }
            }
        }
    }

    private void ShowTab(QuestTabInfo questTabInfo)
    {
        switch (questTabInfo.tab)
        {
            case Tab.LoginGift:
                dailyDayHolder.SetData(dailyLoginDatas, Properties.currentDayInWeek, false);
                break;
            case Tab.DailyQuest:
                dailyQuestHolder.SetData(dailyQuests);
                break;
            case Tab.Achievement:
                // Achievements are already built in OnPropertiesSet, so showing this tab pushes
                // nothing.
                break;
            default:
                break;
        }
    }

    private void HideTab(Tab tab)
    {
        foreach (var t in tabs)
        {
            if (t.tab == tab)
            {
                // Hides the button of every configured entry with this tab value.
                t.tabButton.Hide();
            }
        }
    }

    /// <summary>
    /// The view model's remaining daily quest time, multiplied by 1000.
    /// </summary>
    public long Duration => APIManager.Data.QuestViewModel.DailyQuestTimeleft * 1000;
    public long StartTimestamp { get; set; }

    public enum Tab
    {
        LoginGift,
        DailyQuest,
        Achievement,
    }

    [Serializable]
    class QuestTabInfo
    {
        public Tab tab;
        public QuestWindowTab tabButton;
        /// <summary>
        /// Optional content object; OpenTab null-checks it before toggling.
        /// </summary>
        public GameObject tabContent;
    }

    public void UpdateProgress(float progression)
    {
        // Converts timer progress back to remaining time. Example: progression 0.25 with Duration
        // 60000 gives 45000, which is passed to SetTimeLeft.
        var timeLeft = (long)((1 - progression) * Duration);
        dailyQuestHolder.SetTimeLeft(timeLeft);
    }

    public void OnTimerEnded()
    {
        // The window closes itself when the daily quest countdown finishes.
        UI_Close();
    }
}
