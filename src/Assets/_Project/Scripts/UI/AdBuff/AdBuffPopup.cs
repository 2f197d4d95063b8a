/*
 * Popup listing the daily ad buffs passed in its properties and counting down to the next UTC
 * midnight reset. It acts as both data source and delegate for its scroll view. Rows are built on
 * demand from the stored list combined with in-game buff data, and a watch-ad press posts a
 * rewarded-ad request for that row. Setting properties stores the list, starts the reset countdown
 * and refreshes the scroll view once it is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Content;
using CombatSystem.GamePlay;
using Code.UserData;
using Cysharp.Threading.Tasks;
using deVoid.UIFramework;
using UnityEngine;

[Serializable]
public class AdBuffPopupProperties : WindowProperties
{
	public List<DailyAdBuffData> dailyAddBuffs;
}

public class AdBuffPopup : AWindowController<AdBuffPopupProperties>, IAdBuffBrowserDatasource, IAdBuffBrowserDelegate
{
	[SerializeField] private AdBuffBrowserScrollview adBuffBrowserScrollView;
	[SerializeField] private TMPro.TMP_Text textResetIn;

	private List<DailyAdBuffData> buffs;
	private float remainResetTime;

	protected override void Awake()
	{
		adBuffBrowserScrollView.Datasource = this;
		adBuffBrowserScrollView.Delegate = this;
		base.Awake();
	}

	protected override void AddListeners()
	{
		base.AddListeners();
	}

	protected override void RemoveListeners()
	{
		base.RemoveListeners();
	}

	protected override void OnPropertiesSet()
	{
		base.OnPropertiesSet();

		buffs = Properties.dailyAddBuffs;
		
		ApplyResetTime();
		RefreshPage();
	}

	private void Update()
	{
		if (remainResetTime > 0)
		{
			remainResetTime = Mathf.Max(0, remainResetTime - Time.deltaTime);
			if (remainResetTime == 0)
			{
				// reload
				ReloadData();
				return;
			}
			Debug.Log(string.Format("remain time: {0}", remainResetTime));
			SetTimeResetInText(remainResetTime);
		}
	}

	private void ReloadData()
	{
		
	}

	private void ApplyResetTime()
	{
		DateTime now = DateTime.UtcNow;
		// Calculate seconds until 12:00:00 AM next day (UTC time)
		DateTime nextMidnightUtc = DateTime.UtcNow.Date.AddDays(1);

		var now1 = TimeUtil.ToTimestampSeconds(now);
		var nextMidnightUtc1 = TimeUtil.ToTimestampSeconds(nextMidnightUtc);
		
		// Example: at 22:30:15 UTC this gives 5385 seconds, displayed as "01:29:45".
		remainResetTime = nextMidnightUtc1 - now1;
		SetTimeResetInText(remainResetTime);
	}

	private void SetTimeResetInText(float time)
	{
		var span = TimeSpan.FromSeconds(time);
		textResetIn.text = span.ToString(@"hh\:mm\:ss");
	}
	
	private async void RefreshPage()
	{
		// Make sure the scroll-view's gameObject is active, and wait until it is
		if (!adBuffBrowserScrollView.gameObject.activeInHierarchy)
			await UniTask.WaitUntil(() => adBuffBrowserScrollView.gameObject.activeInHierarchy);

		if (adBuffBrowserScrollView.Datasource == null)
			adBuffBrowserScrollView.Datasource = this;

		if (!adBuffBrowserScrollView.IsInitialized)
			adBuffBrowserScrollView.Init();

		adBuffBrowserScrollView.RefreshView();
	}
	
	public AdBuffItemViewData GetDataAt(int index)
	{
		// Builds a new view model on each call from the stored entry and the in-game buff matching
		// its InGameBuffId; index must lie within the list.
		var dailyData = buffs[index];
		var inGameBuff = ContentManager.Instance.GetBuffData(dailyData.InGameBuffId);

		return new AdBuffItemViewData
		{
			buffId = dailyData.BuffID,
			adItemName = dailyData.AdItemName,
			buffCurrent = dailyData.CurrentClaim,
			buffLimit = dailyData.Limit,
			isActivating = dailyData.IsAffecting(),
			buffDuration = dailyData.EffectTime,
			buffName = inGameBuff.Name,
			buffIconPath = dailyData.IconPath,
			buffDescription = dailyData.Description,
			buffActiveTime = dailyData.AffectAt,
		};
	}

	public int GetDataCount()
	{
		// Gives zero rows before properties arrive or when the list is null.
		return buffs?.Count ?? 0;
	}

	public void OnItemViewAd(int index)
	{
		var itemData = GetDataAt(index);
		// A row whose buff is still in effect does not request another ad.
		if (itemData.isActivating) return;

		// The reward callback captures this row's buffId, so the buff applied is the one pressed
		// even if rows change before the reward arrives.
		ShowAdEventData adEvent = new ShowAdEventData(AdType.Rewarded, itemData.adItemName,
			// onReceived
			reward =>
			{
				ApplyBuff(itemData.buffId);
			},
			// onError
			error =>
			{
				Debug.LogError(error);
			}
		);

		APIEventManager.Dispatcher.PostEvent(EventID.ShowAds, adEvent);
	}

	private void ApplyBuff(string buffId)
	{
	}
}
