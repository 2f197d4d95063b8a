/*
 * Fills one special shop cell from either mystical shop or lunar event data. It shows the
 * remaining purchase limit, the first reward and the price, and reports buy clicks through
 * OnBuyItem. LoadData hides the cell while the async reward and icon loads run and shows it again
 * at the end. The id, rarity and index it stores are what OnClickSeeInfo and OnClickBuy later use.
 */
using System;
using CombatSystem.Core;
using CombatSystem.Server;
using Cysharp.Threading.Tasks;
using Lean.Transition.Method;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemUISpecialShopEvent : MonoBehaviour
{
	[SerializeField] private TMP_Text txtLimit;
	[SerializeField] private TMP_Text txtPrice;
	[SerializeField] private Image imgPrice;
	[SerializeField] private RewardCell itemReward;
	[SerializeField] private Lean.Gui.LeanButton btnBuy;
	[SerializeField] private Color[] arrColorBuyStatus;

	private string _itemMysticalID;
	private int _itemRarity;
	private int _itemId;
	private int _index;
	private BaseItemSpecialShopData _data;
	public Action<BaseItemSpecialShopData, string> OnBuyItem;

	public async void LoadData(bool isMysticalShop, BaseItemSpecialShopData data, int index)
	{
		this._data = data;
		this._index = index;
		// When isMysticalShop is true, data must be a MysticalItemShopData, and otherwise a
		// LunarEventItemData, because the id is read through that cast.
		if (isMysticalShop)
		{
			this._itemMysticalID = (data as MysticalItemShopData).MysticalItemID;
		}
		else
		{
			this._itemMysticalID = (data as LunarEventItemData).ValentineLunarItemId;
		}
		gameObject.SetActive(false);
		// Shows the purchases left over the total, e.g. Limit 5 and BuyCount 2 give "3/5". Colour
		// index 0 marks a buyable item and index 1 an item that cannot be bought.
		txtLimit.text = $"<color=white>Limit </color>{data.Limit - data.BuyCount}/{data.Limit}";
		txtLimit.color = data.CanBuy ? arrColorBuyStatus[0] : arrColorBuyStatus[1];
		btnBuy.interactable = data.CanBuy;
		itemReward.SetClaim(!data.CanBuy);
		// Item rewards take precedence over equipment rewards, and only the first entry is shown.
		// With both lists empty, the id and rarity keep their previous values.
		if (data.ItemRewards.Count > 0)
		{
			this._itemRarity = data.ItemRewards[0].ItemRarity;
			this._itemId = data.ItemRewards[0].ItemID;
			await itemReward.InitGameItem(this._itemId, data.ItemRewards[0].ItemValue);
		}
		else if (data.EquipmentRewards.Count > 0)
		{
			this._itemId = data.EquipmentRewards[0].EquipmentID;
			this._itemRarity = data.EquipmentRewards[0].EquipmentRarity;
			await itemReward.InitEquip(this._itemId, data.EquipmentRewards[0].EquipmentRarity);
		}

		// The price text and icon are set only while the item can still be bought.
		if (data.CanBuy)
		{
			txtPrice.text = $"{data.ItemPriceValue.FormatTokenSemicolon()}";
			IGameItem itemPrice = CombatSystem.Content.ContentManager.Instance.GetGameItem(data.ItemPriceID);
			if (itemPrice != null)
			{
				imgPrice.sprite = await CombatSystem.GamePlay.GraphicLoader.Instance.LoadSpriteAsync(itemPrice.IconPath);
			}
		}

		gameObject.SetActive(true);
	}

	public void OnClickSeeInfo()
	{
		TypeAppearItemDetail appearAtRight = TypeAppearItemDetail.Right;
		// Index 4 gives 5 % 5 == 0, so heightCell is 1 and the detail opens on the Left. Index 3
		// leaves it on the Right.
		int heightCell = (!((_index + 1) % 5 == 0)) ? 0 : ((_index == 0) ? 0 : 1);
		if (heightCell > 0)
		{
			appearAtRight = TypeAppearItemDetail.Left;
		}
		this.ShowItemDetail(_itemId.ToString(), itemReward.GetComponent<RectTransform>(), _itemRarity, appearAtRight);
	}

	public void OnClickBuy()
	{
		OnBuyItem?.Invoke(this._data, this._itemMysticalID);
	}
}
