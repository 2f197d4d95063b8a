/*
 * Presents the mystical shop window. Whenever the shared mystical shop list changes, it sorts the
 * first event's items, fills one ItemUISpecialShopEvent per item and wires each buy click to
 * ProcessBuy. It also shows the time left until the event ends, as days and hours or, when under a
 * day, as a per-second countdown. A successful purchase opens the reward popup, and closing that
 * popup refetches the shop list and player info so the binding redraws the items. Closing the
 * window unbinds it from the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using deVoid.UIFramework;
using UnityEngine;
using TMPro;
using Cysharp.Threading.Tasks;

public class MysticalShopPopup : AWindowController
{
	[SerializeField] private Transform posContainItem;
	[SerializeField] private TMP_Text txtTime;

	private float _currentTime;
	private string _eventID;
	ViewModelFetch<List<MysticalShopData>> VmListMystical => APIManager.Data.VmListMysticalShop;

	protected override void OnPropertiesSet()
	{
		base.OnPropertiesSet();

		// Only the first shop entry is used, here and in LoadTimeEnd, so the list must hold at
		// least one entry once properties are set.
		VmListMystical.Bind(this, nameof(VmListMystical.Value), () =>
		{
			var data = this.VmListMystical.Value[0];
			List<MysticalItemShopData> lstOrder = data.Data.OrderBy(p => p.ItemPriceID)
				.ThenBy(p => p.ItemPriceValue).ToList();

			// This stable second sort moves items with BuyCount at or above Limit to the end,
			// keeping the earlier price-currency-then-price order within each group.
			lstOrder = lstOrder.OrderBy(p => p.BuyCount >= p.Limit).ToList();
			data.Data = lstOrder;

			this._eventID = data.EventID;
			posContainItem.FillData<MysticalItemShopData, ItemUISpecialShopEvent>(data.Data, (dataItem, view, index) =>
			{
				view.LoadData(true, dataItem, index);
				view.OnBuyItem = (itemBuyData, itemBuyId) =>
				{
					ProcessBuy(itemBuyData, itemBuyId).Forget();
				};
			});
		});
		this.LoadTimeEnd(VmListMystical.Value[0].DateTimeEnd);
	}

	public override void UI_Close()
	{
		VmListMystical.UnBind(this);
		this._currentTime = 0;
		base.UI_Close();
	}

	async void LoadTimeEnd(long timeEnd)
	{
		int utcTime = await APIGame.GetUtcTime();
		// Both values are in seconds, so e.g. 5400 left is 1h30m, which is under a day and starts
		// the countdown.
		_currentTime = timeEnd - utcTime;

		if (TimeSpan.FromSeconds(_currentTime).Days < 1)
		{
			ProcessCountDown().Forget();
			txtTime.color = Color.green;
			return;
		}

		var remainingTime = await timeEnd.CalculateTimeEndWithUtcNow();
		txtTime.text = $"{remainingTime.Days}d {remainingTime.Hours}h";
		txtTime.color = Color.white;
	}

	async UniTask ProcessCountDown()
	{
		// Ticks once a second by decrementing the shared _currentTime, and UI_Close setting it to
		// 0 ends the loop.
		while (_currentTime > 0)
		{
			txtTime.text = this._currentTime.CalculateRefreshTime();
			this._currentTime--;
			await UniTask.Delay(1000);
		}
	}

	async UniTask ProcessBuy(BaseItemSpecialShopData data, string itemID)
	{
		try
		{
			this.ShowApiLoadingScreen();
			if (await APIGame.BuyMysticalItem(this._eventID, itemID))
			{
				// The popup receives item rewards as (id, amount) pairs, equipment as (id, rarity)
				// pairs, and an empty ancient list.
				var listID = new List<KeyValuePair<int, int>>();
				foreach (var rewards in data.ItemRewards)
				{
					listID.Add(new KeyValuePair<int, int>(rewards.ItemID, rewards.ItemValue));
				}
				var listEquipID = new List<KeyValuePair<int, int>>();
				foreach (var rewards in data.EquipmentRewards)
				{
					listEquipID.Add(new KeyValuePair<int, int>(rewards.EquipmentID, rewards.EquipmentRarity));
				}
				var listAncientID = new List<int>();
				var properties = new RewardCollectedPopupProperties(listID, listEquipID, listAncientID);
				properties.OnClose = () =>
				{
					APIManager.Data.VmListMysticalShop.Fetch().Forget();
					APIManager.Data.VmMyInfo.FetchMyInfo().Forget();
				};
				this.HideApiLoadingScreen();
				APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.RewardCollectedPopup, properties));
			}
			else
			{
				this.HideApiLoadingScreen();
			}
		}
		catch (Exception ex)
		{
			this.HideApiLoadingScreen();
			ToastNew.Show(ex.GetMessageException(), 1.5f);
			Logger.LogException(ex);
		}
	}
}
