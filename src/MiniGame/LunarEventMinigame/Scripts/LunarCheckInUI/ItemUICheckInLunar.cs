/*
 * Renders one day of the check-in reward track and controls when its check-in tap is accepted.
 * LoadData turns the day's item rewards, equipment rewards and, on a special day, a hero reward
 * into models that share the day's claim flags. It then picks frame sprites by special-day state,
 * fills the reward container and calls CheckClaimed. CheckClaimed compares server UTC seconds with
 * CanClaimAt. It either marks the claim time as reached or starts a one-second countdown whose end
 * marks it. OnClickCheckIn hands the day's data to OnCheckIn only after isReachClaimTime has
 * become true.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Lean.Gui;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemUICheckInLunar : MonoBehaviour
{
    [SerializeField] private TMP_Text txtDay;
    [SerializeField] private TMP_Text txtTime;
    [SerializeField] private TMP_Text txtDaySpecial;
    [SerializeField] private GameObject objNotify;
    [SerializeField] private GameObject objDaySpecial;
    [SerializeField] private Transform posReward;
    [SerializeField] private LeanButton btnClick;
    [SerializeField] private Image imgFrame;
    [SerializeField] private Image imgFrameActive;
    [SerializeField] private Sprite[] arrSprNormalFrame;
    [SerializeField] private Sprite[] arrSprActiveFrame;
    [SerializeField] private GameObject objBarTime;


    /// <summary>
    /// Seconds left until CanClaimAt, lowered by one on each pass of ProcessCountDown; Clear sets
    /// it to zero on disable, which ends that loop at its next check.
    /// </summary>
    private float _currentTime;
    private LunarCheckInRewardData _data;
    private List<RewardCell> _listItemReward;
    /// <summary>
    /// Becomes true only once server time has reached CanClaimAt or the countdown has run out;
    /// OnClickCheckIn reads it to accept or refuse a tap.
    /// </summary>
    private bool isReachClaimTime = false;
    /// <summary>
    /// Set by the popup; receives _data when a check-in tap is accepted.
    /// </summary>
    public Action<LunarCheckInRewardData> OnCheckIn;

    private void OnDisable()
    {
        Clear();
    }

    public void Clear()
    {
        _currentTime = 0;
    }

    public async UniTask LoadData(LunarCheckInData eventData, LunarCheckInRewardData rewardData, int index)
    {
        _data = rewardData;
        List<RewardLunarCheckInModel> listItem = new List<RewardLunarCheckInModel>();
        for (int i = 0; i < rewardData.ItemRewards.Count; i++)
        {
            ItemRewardData itemRewardData = rewardData.ItemRewards[i];
            listItem.Add(new RewardLunarCheckInModel()
            {
                ItemID = itemRewardData.ItemID,
                ItemValue = itemRewardData.ItemValue,
                ItemRarity = itemRewardData.ItemRarity,
                isSpecialDay = _data.SpecialDay,
                isClaimed = _data.IsClaimed,
                canClaimAt = _data.CanClaimAt,
                canClaim = _data.CanClaim
            });
        }

        for (int i = 0; i < rewardData.EquipmentRewards.Count; i++)
        {
            SpeicalShopEquipmentRewardData itemRewardData = rewardData.EquipmentRewards[i];
            listItem.Add(new RewardLunarCheckInModel()
            {
                ItemID = itemRewardData.EquipmentID,
                ItemValue = itemRewardData.EquipmentValue,
                ItemRarity = itemRewardData.EquipmentRarity,
                isSpecialDay = _data.SpecialDay,
                isClaimed = _data.IsClaimed,
                canClaimAt = _data.CanClaimAt,
                canClaim = _data.CanClaim
            });
        }

        // Special days get one extra hero entry whose id is parsed from the string heroId;
        // Int32.Parse throws if that string is not a base-10 integer.
        if (rewardData.SpecialDay)
        {
            listItem.Add(new RewardLunarCheckInModel()
            {
                isHeroReward = true,
                isSpecialDay = true,
                ItemID = Int32.Parse(rewardData.heroId),
                isClaimed = _data.IsClaimed,
                canClaimAt = _data.CanClaimAt,
                canClaim = _data.CanClaim
            });
        }
        objDaySpecial.SetActive(rewardData.SpecialDay);
        // On special days the day number goes to txtDaySpecial instead, so txtDay is blanked.
        txtDay.text = (rewardData.SpecialDay ? "" : "Day " + rewardData.Day.ToString());
        if (rewardData.SpecialDay)
        {
            txtDaySpecial.text = "Day " + rewardData.Day.ToString();
            // Index 1 of each sprite array is the special-day frame and index 0 the normal one, so
            // both arrays need at least two entries.
            imgFrame.sprite = arrSprNormalFrame[1];
            imgFrameActive.sprite = arrSprActiveFrame[1];
        }
        else
        {
            imgFrame.sprite = arrSprNormalFrame[0];
            imgFrameActive.sprite = arrSprActiveFrame[0];
        }
        imgFrame.SetNativeSize();
        imgFrameActive.SetNativeSize();
        // Reset before FillData so the LoadItem callbacks append only the cells from this load.
        _listItemReward = new List<RewardCell>();
        posReward.FillData<RewardLunarCheckInModel, RewardCell>(listItem, (dataItem, view, indexItem) =>
        {
            LoadItem(view, dataItem);
        });
        // LoadData itself awaits nothing; CheckClaimed is async void, so its server-time check
        // finishes after LoadData has returned.
        CheckClaimed(eventData.CurrentDay, rewardData);
    }

    /// <summary>
    /// Being async void, cells are added to _listItemReward when their own init completes, which
    /// may be out of order; an id that is neither equipment nor game item gets only the claim
    /// state.
    /// </summary>
    private async void LoadItem(RewardCell itemReward, RewardLunarCheckInModel data)
    {
        if (data.isHeroReward)
        {
            itemReward.InitBigHero(data.ItemID);
        }
        else if (GameItemIDHelper.IsEquipmentId(data.ItemID))
        {
            await itemReward.InitEquip(data.ItemID, data.ItemValue);
        }
        else if (GameItemIDHelper.IsGameItemId(data.ItemID))
        {
            await itemReward.InitGameItem(data.ItemID, data.ItemValue);
        }
        itemReward.SetClaim(data.isClaimed);
        _listItemReward.Add(itemReward);
    }

    private async void CheckClaimed(int currentDay, LunarCheckInRewardData rewardData)
    {
        // Starts disabled and hidden; only a day that is unclaimed and claimable turns on the
        // button and the notify badge.
        btnClick.interactable = false;
        objNotify.SetActive(false);
        objBarTime.SetActive(false);

        if (rewardData.IsClaimed || !rewardData.CanClaim)
        {
            isReachClaimTime = false;
            return;
        }
        btnClick.interactable = true;
        objNotify.SetActive(true);
        // Server time and CanClaimAt are both read as seconds. Example: utc 1000 and CanClaimAt
        // 1060 compare below zero, so the bar shows and a 60-second countdown starts.
        var utcValue = TimeSpan.FromSeconds(await APIGame.GetUtcTime());
        var canClaimAtValue = TimeSpan.FromSeconds(rewardData.CanClaimAt);
        if (TimeSpan.Compare(utcValue, canClaimAtValue) < 0) {
            isReachClaimTime = false;
            objBarTime.SetActive(true);
            LoadTimeEnd(rewardData.CanClaimAt);
        }
        else {
            isReachClaimTime = true;
            objBarTime.SetActive(false);
        }
    }

    private async void LoadTimeEnd(long timeEnd)
    {
        // Server time is fetched again here rather than reusing the value CheckClaimed already
        // read.
        int timeCurrent = await APIGame.GetUtcTime();
        _currentTime = timeEnd - timeCurrent;
        ProcessCountDown().Forget();
    }

    private async UniTask ProcessCountDown()
    {
        // Example: 60 shows 60, 59 … 1 over about a minute, then the loop exits at 0.
        while (_currentTime > 0)
        {
            txtTime.text = PetopiaExtentions.CalculateRefreshTime(_currentTime);
            _currentTime--;
            await UniTask.Delay(1000);
        }
        // Clear on disable zeroes _currentTime and ends the loop; this check stops a disabled cell
        // from marking itself ready.
        if (!isActiveAndEnabled) return;
        isReachClaimTime = true;
        objBarTime.SetActive(false);
    }


    /// <summary>
    /// The button stays interactable during the countdown, so an early tap shows a toast instead of
    /// invoking OnCheckIn.
    /// </summary>
    public void OnClickCheckIn()
    {
        if (!isReachClaimTime)
        {
            ToastNew.Show("It's not time to check-in yet!");
            return;
        }
        OnCheckIn?.Invoke(_data);
    }
}

/// <summary>
/// One reward cell's model; the claim fields copy the day's values, and isHeroReward marks the
/// special-day entry whose ItemID is a hero id.
/// </summary>
[Serializable]
public class RewardLunarCheckInModel
{
    public int ItemID;
    public int ItemValue;
    public int ItemRarity;
    public long canClaimAt;
    public bool canClaim;
    public bool isClaimed;
    public bool isSpecialDay;
    public bool isHeroReward;
}
