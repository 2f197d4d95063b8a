/*
 * Fills the detail panel for one adventure floor from an AdventureChallengeInfo. This covers the
 * button labels, costs and colors, the resource icon, and two reward strips. ApplyChallengeInfo
 * rebuilds four lists and reloads both EnhancedScrollers, which call back into this object as
 * their shared delegate; each strip shows items first, then equipment. ApplyResetTime refetches
 * dungeon data asynchronously. When the config resets by retry count, it subscribes to
 * TimerService and writes the remaining sweep count with a countdown. Ticks go to UpdateProgress,
 * the end of the timer reapplies the stored info, and OnDisable unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using EnhancedUI.EnhancedScroller;
using LevelEditor.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AdventureLayout1FloorDetail : MonoBehaviour, IEnhancedScrollerDelegate, ITimerListener
{
	/// <summary>
	/// GetCellViewSize returns this for every cell of the first-reward strip.
	/// </summary>
	[SerializeField] private float firstRewardCellSize = 159;

	/// <summary>
	/// GetCellViewSize returns this for every cell of the retry strip.
	/// </summary>
	[SerializeField] private float retryRewardCellSize = 159;

	// First Reward
	[SerializeField] private EnhancedScroller firstRewardsScroller;

	[SerializeField] private EnhancedScroller sweepRewardsScroller;

	[SerializeField] private RewardItem rewardItemPrefab;

	[SerializeField] private Button buttonSweep;
	[SerializeField] private Button buttonChallenge;

	[SerializeField] private RawImage imageSweepResource;
	[SerializeField] private RawImage imageChallengeResource;

	[SerializeField] private TMP_Text textButtonSweepCount;
	[SerializeField] private TMP_Text textButtonChallengeCount;
	[SerializeField] private TMP_Text textPopupNotify;

	/// <summary>
	/// Receives the clamped remaining sweep count and "Time" or "Times".
	/// </summary>
	[SerializeField] private string buttonSweepFormat           = "{0} {1} Sweep";
	[SerializeField] private string challengeButtonFirstTimeText = "Challenge";
	[SerializeField] private string challengeButtonSecondTimeText = "Play Again";

	[SerializeField] private Color enoughResourceColor    = Color.white;
	[SerializeField] private Color notEnoughResourceColor = Color.red;

	[SerializeField] private Color notEnoughSweepCountColor = Color.red;
	[SerializeField] private Color enoughSweepCountColor;

	/// <summary>
	/// {0} is the colored remaining sweep count and {1} is the green countdown suffix built in
	/// SetTimeReset.
	/// </summary>
	[SerializeField] private string textSweepCountFormat = "Remaining Sweep Count: {0} {1}";
	[SerializeField] private string textResetFormat      = "Reset at {0}";
	[SerializeField] private string textDurationFormat   = "From {0} To {1}";

	/// <summary>
	/// In each strip, item entries fill indices 0 to Count-1 and the equipment entries follow them.
	/// </summary>
	private          List<RewardGameItemData> firstRewards    = new();
	private          List<RewardEquipmentData> firstEquipments = new();
	private          List<RewardGameItemData> retryRewards    = new();
	private          List<RewardEquipmentData> retryEquipments = new();

	// data
	private IRarityService rarityService;

	/// <summary>
	/// Passed only to first-reward cells; retry cells always get false.
	/// </summary>
	private bool   isUnlockedLevel;
	/// <summary>
	/// The colored count is cached so each timer tick can rebuild the popup text without
	/// recomputing it.
	/// </summary>
	private string curSweepStr;

	private AdventureChallengeInfo curChallengeInfo;

	/// <summary>
	/// The last countdown value written. UpdateProgress compares against it to skip repeated text
	/// writes.
	/// </summary>
	private long curDuration = -1;
	/// <summary>
	/// Countdown length in milliseconds; OnDisable sets it back to -1.
	/// </summary>
	public  long Duration    { get; set; } = -1;

	public Button.ButtonClickedEvent onSweepClicked     => buttonSweep.onClick;
	public Button.ButtonClickedEvent onChallengeClicked => buttonChallenge.onClick;

	public Button ButtonChallenge => buttonChallenge;

	public Transform SuccessRewardPos => firstRewardsScroller.transform;

	public Transform SweepRewardPos => sweepRewardsScroller.transform;

	private void Awake()
	{
		rarityService = ServiceManager.Instance.GetService<IRarityService>();

		// One delegate serves both scrollers, so every callback branches on which scroller is
		// asking.
		firstRewardsScroller.Delegate = this;
		sweepRewardsScroller.Delegate = this;
	}

	private void OnDestroy()
	{
		firstRewardsScroller.Delegate = null;
		sweepRewardsScroller.Delegate = null;
	}

	private void OnDisable()
	{
		// Stops timer ticks from reaching a disabled panel; the ?. skips the call when no instance
		// exists.
		TimerService.Instance?.Unsub(this);
		Duration = -1;
	}

	public void ApplyChallengeInfo(AdventureChallengeInfo challengeInfo)
	{
		// Stored so OnTimerEnded can reapply the same floor when the reset countdown finishes.
		curChallengeInfo = challengeInfo;
		isUnlockedLevel  = challengeInfo.isLevelUnlocked;
		Debug.Log("Change floor");
		// Only the first play resource is used, both for the icon here and for the cost at index 0
		// below.
		IGameItem itemData   = ContentManager.Instance.GetGameItem(challengeInfo.floorConfig.PlayResources[0]);

		// This is async void, so it returns at its first await and the rest of this method runs
		// before the popup text is set.
		ApplyResetTime(challengeInfo.historyRecord, challengeInfo.adventureConfig, challengeInfo.adventureRetryCount,
		               challengeInfo.currentRetryTime, challengeInfo.availableFreeRetryCount);
		ApplyResourceIcon(itemData.IconPath);
		if (challengeInfo.isLevelUnlocked)
		{
			buttonChallenge.GetComponentInChildren<TMP_Text>().text = challengeButtonSecondTimeText;
		}
		else
		{
			buttonChallenge.GetComponentInChildren<TMP_Text>().text = challengeButtonFirstTimeText;
		}

		uint playResourceValue = challengeInfo.floorConfig.PlayResourceValues[0];

		// Clamped to the range 0 to defaultFastSweepTime. Example: a remaining count of 7 with a
		// default of 5 gives 5, and -2 gives 0.
		int remainCount   = Mathf.Clamp(challengeInfo.remainSweepCount, 0, challengeInfo.defaultFastSweepTime);
		buttonSweep.GetComponentInChildren<TMP_Text>().text =
			string.Format(buttonSweepFormat, remainCount, remainCount > 1 ? "Times" : "Time");
		SetButtonText(buttonSweep, challengeInfo.remainSweepCount, challengeInfo.defaultFastSweepTime);
		textButtonChallengeCount.text = playResourceValue.ToString();
		// uint times int widens to long in C#. Example: a per-play cost of 10 with 3 sweeps shows
		// 30.
		textButtonSweepCount.text = (playResourceValue * remainCount).ToString();
		textButtonChallengeCount.color = challengeInfo.enoughResourceToChallenge ? enoughResourceColor : notEnoughResourceColor;
		textButtonSweepCount.color     = challengeInfo.enoughResourceToSweep ? enoughResourceColor : notEnoughResourceColor;
		// The lists are cleared first, so a floor with no reward shows empty strips rather than
		// the previous floor's rewards.
		firstRewards.Clear();
		retryRewards.Clear();
		firstEquipments.Clear();
		retryEquipments.Clear();
		if (challengeInfo.currentReward == null)
		{
			// Reloads with scroll position factor 0, so the strips restart at their beginning with
			// zero cells.
			firstRewardsScroller.ReloadData(0);
			sweepRewardsScroller.ReloadData(0);
			return;
		}

		// Floor Info
		firstRewards = GetRewardsItem(GetFirstRewardItem(challengeInfo).ToList(), GetFirstRewardItemAmount(challengeInfo).ToList()).ToList();
		retryRewards = GetRewardsItem(challengeInfo.currentReward.RetryRewards.ToList(),
		                              challengeInfo.currentReward.RetryRewardValues.ToList()).ToList();

		firstEquipments = GetRewardEquipment(GetFirstRewardEquipment(challengeInfo).ToList(),
		                                     GetFirstRewardEquipmentAmount(challengeInfo).ToList()).ToList();
		retryEquipments = GetRewardEquipment(challengeInfo.currentReward.RetryRewardEquipments.ToList(),
		                                     challengeInfo.currentReward.RetryRewardEquipmentValues.ToList()).ToList();

		firstRewardsScroller.ReloadData(0);
		sweepRewardsScroller.ReloadData(0);
	}

	private void SetButtonText(Button button, int remainSweep, int sweep)
	{
		var remainCount = Mathf.Clamp(remainSweep, 0, sweep);
		button.GetComponentInChildren<TMP_Text>().text =
			string.Format(buttonSweepFormat, remainCount, remainCount > 1 ? "Times" : "Time");
	}


	private IEnumerable<int> GetFirstRewardItem(AdventureChallengeInfo challengeInfo)
	{
		return challengeInfo.currentReward.FirstRewards;
	}

	private IEnumerable<int> GetFirstRewardItemAmount(AdventureChallengeInfo challengeInfo)
	{
		return challengeInfo.currentReward.FirstRewardValues;
	}

	private IEnumerable<int> GetFirstRewardEquipment(AdventureChallengeInfo challengeInfo)
	{
		return challengeInfo.currentReward.FirstRewardEquipments;
	}

	private IEnumerable<int> GetFirstRewardEquipmentAmount(AdventureChallengeInfo challengeInfo)
	{
		return challengeInfo.currentReward.FirstRewardEquipmentValues;
	}

	/// <summary>
	/// Lazy iterator; the ContentManager lookups run when the caller's ToList enumerates it.
	/// </summary>
	private IEnumerable<RewardGameItemData> GetRewardsItem(List<int> ids, List<int> amounts)
	{
		for (int i = 0; i < ids.Count; i++)
		{
			yield return new RewardGameItemData(ContentManager.Instance.GetGameItem(ids[i]), amounts[i]);
		}
	}
	private IEnumerable<RewardEquipmentData> GetRewardEquipment(List<int> ids, List<int> amounts)
	{
		for (int i = 0; i < ids.Count; i++)
		{
			yield return new RewardEquipmentData(ContentManager.Instance.GetEquipmentData(ids[i]), amounts[i]);
		}
	}
	
	private async void ApplyResetTime(IDungeonProgress historyRecord, IAdventureConfig adventureConfig,
	                                  int adventureRetryCount, int currentRetryTime, int availableFreeRetryCount)
	{
		try
		{
			// Need Fetch first to add data
			await APIManager.Data.GameViewModel.FetchAllDungeon();
		}
		catch (Exception ex)
		{
			// On failure the loading screen is hidden and the error shown, and the popup text is
			// left as it was.
			this.HideApiLoadingScreen();
			this.ShowException(ex);
			return;
		}
		// After the await the component may be destroyed or disabled. Unity's overloaded == null
		// catches a destroyed object, and returning here avoids touching dead UI or subscribing
		// the timer.
		if (this == null || !isActiveAndEnabled)
		{
			return;
		}
		// Example: 3 free retries plus 2 extra minus 4 used leaves 1.
		var remainSweepCount = CalculateRemainSweepCount(adventureRetryCount, currentRetryTime, availableFreeRetryCount);
		var hexColor = remainSweepCount == 0
			? ColorUtility.ToHtmlStringRGBA(notEnoughSweepCountColor)
			: ColorUtility.ToHtmlStringRGBA(enoughSweepCountColor);
		var adventureId = adventureConfig.ID;
		// Re-reads the config by ID from the refreshed view model, so ResetType and NextResetType
		// reflect the fetch; the parameter is overwritten.
		adventureConfig = APIManager.Data.GameViewModel.GetAdventureConfig(adventureId);
		// ResetType is treated as flags, and only the RetryCount bit decides whether a countdown
		// is shown.
		if (adventureConfig.ResetType.HasFlag(AdventureResetType.RetryCount))
		{
			curSweepStr = $"<color=#{hexColor}>{remainSweepCount}</color>";
			TimerService.Instance.Sub(this);
			// Converts seconds to milliseconds in long arithmetic. Example: 3600 gives 3,600,000.
			Duration = adventureConfig.NextResetType*1000L;
			SetTimeReset(Duration);
		}
		else
		{
			textPopupNotify.text = "";
		}
	}

	private void SetTimeReset(long duration)
	{
		// The remaining milliseconds become a DateTime that is shown as HH:mm:ss.
		var date          = TimeUtil.ToDateTime(duration);
		var formattedTime = date.ToString("HH:mm:ss");
		var dataStr       = " <color=#37A44B>(" + formattedTime + ")</color>";
		textPopupNotify.text = string.Format(textSweepCountFormat, curSweepStr, dataStr);
	}

	private async void ApplyResourceIcon(string iconPath)
	{
		try
		{
			// One loaded texture is shared by both images, and SetNativeSize resizes each image to
			// that texture.
			var texture = await LoadIconTexture(iconPath);
			imageChallengeResource.texture = texture;
			imageSweepResource.texture     = texture;
			imageChallengeResource.SetNativeSize();
			imageSweepResource.SetNativeSize();
		}
		catch (Exception e)
		{
			// Errors are logged only, and both images keep their previous texture.
			Debug.LogError(e);
		}
	}

	private async Task<Texture> LoadIconTexture(string path)
	{
		try
		{
			// A failed load is logged and the caller receives null instead of an exception.
			return await GraphicLoader.Instance.LoadTextureAsync(path);
		}
		catch (Exception e)
		{
			Debug.LogError(e);
		}
		return null;
	}

	private int CalculateRemainSweepCount(int retryCount, int currentRetryTime, int availableFreeRetryCount)
	{
		return availableFreeRetryCount + retryCount - currentRetryTime;
	}

	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
	{
		// The check uses reference equality with the serialized scrollers to pick which lists feed
		// the cell.
		if (scroller == firstRewardsScroller)
		{
			return GetFirstRewardCellView(dataIndex, cellIndex);
		}
		if (scroller == sweepRewardsScroller)
		{
			return GetRetryRewardCellView(dataIndex, dataIndex);
		}
		return null;
	}

	public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
	{
		if (scroller == firstRewardsScroller)
		{
			return firstRewardCellSize;
		}
		if (scroller == sweepRewardsScroller)
		{
			return retryRewardCellSize;
		}
		// A scroller other than the two known ones gets size 0.
		return 0;
	}

	public int GetNumberOfCells(EnhancedScroller scroller)
	{
		if (scroller == firstRewardsScroller)
		{
			// Example: 3 items and 2 equipment pieces give 5 cells.
			return firstRewards.Count + firstEquipments.Count;
		}
		if (scroller == sweepRewardsScroller)
		{
			return retryRewards.Count + retryEquipments.Count;
		}
		return 0;
	}

	private RewardItem GetFirstRewardCellView(int dataIndex, int cellIndex)
	{
		// EnhancedScroller hands back a recycled cell of this prefab when one is free, so all
		// fields are set again below.
		RewardItem rewardItem = firstRewardsScroller.GetCellView(rewardItemPrefab) as RewardItem;

		var iconPath = "";
		var iconRarityPath = "";
		var amount = 0;
		// Example: with 3 items, data index 4 reads firstEquipments[1].
		if (dataIndex < firstRewards.Count)
		{
			RewardGameItemData data = firstRewards[dataIndex];
			iconPath = data.item.IconPath;
			// When the rarity has no data, the frame path becomes an empty string.
			iconRarityPath = rarityService.GetRarityData((int)data.item.Rarity)?.EquipIconPath ?? string.Empty;
			amount   = data.count;
		}
		else
		{
			RewardEquipmentData data = firstEquipments[dataIndex - firstRewards.Count];
			iconPath = data.equipment.IconPath;
			iconRarityPath = rarityService.GetRarityData((int)data.equipment.Rarity)?.EquipIconPath ?? string.Empty;
			amount   = data.rarity;
		}
		rewardItem.SetData(iconPath, iconRarityPath, amount, isUnlockedLevel);

		return rewardItem;
	}

	private RewardItem GetRetryRewardCellView(int dataIndex, int cellIndex)
	{
		RewardItem rewardItem = sweepRewardsScroller.GetCellView(rewardItemPrefab) as RewardItem;

		var iconPath = "";
		var iconRarityPath = "";
		var amount = 0;
		if (dataIndex < retryRewards.Count)
		{
			RewardGameItemData data = retryRewards[dataIndex];
			iconPath = data.item.IconPath;
			iconRarityPath = rarityService.GetRarityData((int)data.item.Rarity)?.EquipIconPath ?? string.Empty;
			amount   = data.count;
		}
		else
		{
			RewardEquipmentData data = retryEquipments[dataIndex - retryRewards.Count];
			iconPath = data.equipment.IconPath;
			iconRarityPath = rarityService.GetRarityData((int)data.equipment.Rarity)?.EquipIconPath ?? string.Empty;
			amount   = data.rarity;
		}
		// Retry cells always pass false here, unlike first-reward cells.
		rewardItem.SetData(iconPath, iconRarityPath, amount, false);

		return rewardItem;
	}

	public long StartTimestamp { get; set; }

	public void UpdateProgress(float progression)
	{
		// Turns progress from 0 to 1 into the remaining milliseconds. Example: a Duration of
		// 60,000 at progress 0.25 gives 45,000.
		var duration = (long)((1 - progression) * Duration);
		// The text is rewritten only when the truncated value changes.
		if (curDuration != duration)
		{
			SetTimeReset(duration);
		}

		curDuration = duration;
	}

	public void OnTimerEnded()
	{
		// Reapplies everything, including another fetch and possibly a new timer subscription.
		ApplyChallengeInfo(curChallengeInfo);
	}
}
