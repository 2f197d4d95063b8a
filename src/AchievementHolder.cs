/*
 * Builds the achievement list for a scroll view by pairing every achievement definition from
 * content storage with the player's progress model from the quest view model, when one exists. The
 * list is sorted and pushed to the scroller, and the tab badge is recomputed. Awake connects the
 * scroller's claim and go-to buttons to ClaimAchievement and GotoAchievement. Claiming runs a
 * server call, refetches user info, posts inventory and reward-popup events, marks the item and
 * updates the badge. Going to an achievement raises OnCloseMainWindow, waits half a second, then
 * runs a handler chosen by achievement type.
 */
using System;
using System.Collections.Generic;
using CombatSystem.Content;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

public class AchievementHolder : MonoBehaviour
{
    [SerializeField] private AchievementScroller scrollView;
    [SerializeField] private QuestWindowTab tab;
    public UnityEvent OnCloseMainWindow;

    private List<AchievementItemData> achievementItemDatas = new List<AchievementItemData>();
    private FancyScrollView.Scroller scroller;
    private void Awake()
    {
        scrollView.AddClaimClick(ClaimAchievement);
        scrollView.AddGotoClick(GotoAchievement);
        scroller = scrollView.GetComponent<FancyScrollView.Scroller>();
    }

    private void OnDestroy()
    {
        scrollView.RemoveClickListeners();
    }

    private void OnEnable()
    {
        // Scrolls back to the top each time the holder is re-enabled; the null check covers an
        // object with no Scroller component.
        if(scroller != null) scroller.Position = 0;
    }

    public void Init()
    {
        var allAchievementData = ContentManager.Instance.Storage.AchivementDatas;
        var achievement = APIManager.Data.VmMyInfo.MyInfo.achievement ?? APIManager.Data.VmMyInfo.MyInfo.achievement;
        // A missing list is treated as empty so the HashSet below always has a source.
        if (achievement == null) achievement = new List<string>();
        var achievementSet = new HashSet<string>(achievement);

        var achievementData = APIManager.Data.QuestViewModel.DicAchievementData;
        achievementItemDatas.Clear();
        
        foreach( var achievementId in allAchievementData.Values)
        {
            var claimAchievement = achievementSet.Contains(achievementId.Id);
            
            // Achievements the server has no model for keep a null DataModel; Sort reads null
            // fields as false, so they rank like unclaimable, unclaimed entries.
            AchievementDataModel dataModel = null;
            if (achievementData.ContainsKey(achievementId.Id))
            {
                dataModel = achievementData[achievementId.Id];
            }
            achievementItemDatas.Add(new AchievementItemData()
            {
                AchivementData = achievementId,
                DataModel = dataModel
            });
      
        }
        Sort();

        scrollView.UpdateData(achievementItemDatas);
        SetNotify();
    }

    void Sort()
    {
        achievementItemDatas.Sort((a, b) =>
        {
            var aModel = a.DataModel;
            var bModel = b.DataModel;

            // Claimable entries come first, because b is compared to a. Ties put unclaimed before
            // claimed, then order by IdOrder ascending. Example: A (can_claim true), B (can_claim
            // false, claimed false, IdOrder 1) and C (can_claim false, claimed true, IdOrder 0)
            // sort as A, B, C.
            var val = (bModel?.can_claim ?? false).CompareTo(aModel?.can_claim ?? false);
            if (val == 0)
            {
                val = (aModel?.claimed ?? false).CompareTo(bModel?.claimed ?? false);
                if (val == 0)
                {
                    return a.AchivementData.IdOrder.CompareTo(b.AchivementData.IdOrder);
                }

                return val;
            }

            return val;
        });
    }

    /// <summary>
    /// Failures from any awaited step land in the catch, which hides the loading screen and shows
    /// the error. The reward popup is posted only after the loading screen is hidden.
    /// </summary>
    public async void ClaimAchievement(AchievementItem achievementItem)
    {
        try
        {
            this.ShowApiLoadingScreen();
            await APIManager.Data.QuestViewModel.ClaimAchievement(achievementItem.DataModel.QuestID);
            await APIManager.Data.VmMyInfo.FetchMyInfo();
            APIEventManager.Dispatcher.PostEvent(EventID.UserInventoryItemUpdate);
            this.HideApiLoadingScreen();
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow,
                new OpenWindowEventData(UINameType.RewardCollectedPopup, achievementItem.GetRewards()));
            achievementItem.ClaimRewardSuccess();
            SetNotify();
        }
        catch (Exception e)
        {
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }

    public async void GotoAchievement(AchievementItem achievementItem)
    {
        var questData = achievementItem.Data;
        if (questData != null)
        {
            OnCloseMainWindow?.Invoke();
            // The 500 ms wait runs between closing the main window and starting the navigation
            // handler.
            await UniTask.Delay(500);
            // The handler dictionary must contain an entry for the item's AchivementType.
            QuestHelper.DicAchieGoTo[questData.AchivementType].Invoke();
        }
    }

    void SetNotify()
    {
        // Reads the view model directly, not achievementItemDatas. The badge is on when any model
        // is claimable and not yet claimed.
        var dataAchievementModels = APIManager.Data.QuestViewModel.DicAchievementData.Values;
        var shouldShowNotify = false;
        foreach (var dataAchievementModel in dataAchievementModels)
        {
            if (dataAchievementModel.can_claim && !dataAchievementModel.claimed)
            {
                shouldShowNotify = true;
                break;
            }
        }
        tab.SetHaveNotification(shouldShowNotify);
    }
}
