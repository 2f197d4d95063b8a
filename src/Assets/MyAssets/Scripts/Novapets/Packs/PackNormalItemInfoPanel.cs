/*
 * Shows a pack item the player owns (name, rarity-coloured title, description and owned count)
 * with cells previewing its contents, and opens units of it through the server. Setup must run
 * before the open button is used, since OpenClick, Open and IsEquipBox read the saved item it
 * stores. Open posts the request and refreshes equipment and profile data. It then sorts the
 * returned rewards into equipment, items and heroes by looking each id up in content config, and
 * sends them to a box-open panel or a reward popup.
 */
using System;
using System.Collections.Generic;
using CombatSystem.Core;
using CombatSystem.Content;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class PackNormalItemInfoPanel : BasePanel
{
	[SerializeField] PartItemUpgradeMat partItemUpgardeMat;
	[SerializeField] private TMP_Text        txtName;
	[SerializeField] private TMP_Text        txtDescription;
	[SerializeField] private TMP_Text        txtAmount;
	[SerializeField] private PackItemCell    packItemCellPrefab;
	[SerializeField] private Transform       container;
	[SerializeField] private Button          btnOpen;
	[SerializeField] private ScrollRect      scollRect;

	private SavedInventoryItem     _savedData;
	private List<PackItemCell>     _packItemCells    = new List<PackItemCell>();
	/// <summary>
	/// Ids that IsEquipBox treats as not equipment boxes, so opening them leads to the reward
	/// popup.
	/// </summary>
	private int[]                  itemBox           = new []{711001, 712001, 713001};

	protected override void AddListener()
	{
		// Clearing first keeps repeated AddListener calls from stacking OpenClick handlers.
		btnOpen.onClick.RemoveAllListeners();
		btnOpen.onClick.AddListener(OpenClick);
		base.AddListener();
	}
	public void Setup(SavedInventoryItem saveData, IItemPack itemPack)
	{
		LoadBaseData(saveData);
		_savedData = saveData;
		// Cells from the previous Setup are destroyed so a new pack does not append to the old
		// preview.
		foreach (PackItemCell cell in _packItemCells)
		{
			Destroy(cell.gameObject);
		}
		_packItemCells.Clear();
		foreach (var item in itemPack.GameItemElements)
		{
			var       cell = Instantiate(packItemCellPrefab, container);
			IGameItem reward     = ContentManager.Instance.GetGameItem(item.Id);
			cell.Init(reward, item.Amount);
			
			cell.gameObject.SetActive(true);
			_packItemCells.Add(cell);
		}

		foreach (var item in itemPack.EquipElements)
		{
			var       cell = Instantiate(packItemCellPrefab, container);
			cell.Init(item.Id, item.Rarity);
			
			cell.gameObject.SetActive(true);
			_packItemCells.Add(cell);
		}
		// A normalized vertical position of 1 scrolls the preview list back to the top.
		scollRect.verticalNormalizedPosition = 1;
	}

	private void LoadBaseData(SavedInventoryItem saveData)
	{
		
		IGameItem model = ContentManager.Instance.GetGameItem(saveData.id);
		// An unknown id leaves the name, description, amount and upgrade widget showing the
		// previous item's values.
		if (model == null)
			return;
		partItemUpgardeMat.Init(saveData);
		txtName.text          = model.Name;
		txtDescription.text   = model.Description;
		var rarData = ServiceManager.Instance.GetService<IRarityService>().GetRarityData((int) model.Rarity);
		if (rarData!= null)
			txtName.color         = rarData.color;
			// Runs whether or not rarity data was found; only the name colour depends on it.
			txtAmount.text        = string.Format("Own: {0}", saveData.count);
	}
	
	private async void Open(int amount)
	{
		try
		{
			UIPetopiaExtionsion.ShowApiLoadingScreen(this);
			// The server returns the actual rewards, and the next two awaits refresh cached
			// equipment and profile data before any result window opens.
			var listReward = await APIManager.Data.ShopViewModel.PostOpenBoxes(_savedData.id.ToString(),amount);
			await APIManager.Data.EquipmentViewModel.GetListEquipmentDataModelAsync(0, 50);
			await APIManager.Data.VmMyInfo.FetchMyInfo();
			UIPetopiaExtionsion.HideApiLoadingScreen(this);
			if (IsEquipBox())
			{
				var item = ContentManager.Instance.GetGameItem(_savedData.id);

				BoxOpenProperties data = new BoxOpenProperties()
				{
					boxOpen   = item.boxOpen,
					equipments =  GetEquip(listReward),
					items = GetItem(listReward),
					heroes = GetHero(listReward)
				};
				APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow,
					new OpenWindowEventData(UINameType.BoxOpenPanel, data));
			}
			else
			{
				var dicItem = GetItem(listReward);
				var listEquip = GetEquip(listReward);
				var listHeroId = GetHero(listReward);
				var data = new RewardCollectedPopupProperties(dicItem, listEquip, listHeroId);
				APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.RewardCollectedPopup, data));
			}
			
			APIEventManager.Dispatcher.PostEvent(EventID.OnOpenBoxSuccess, null);
		}
		catch (Exception e)
		{
			// A failure in any call or while building the result window hides the loading screen
			// and shows the error, and OnOpenBoxSuccess is not posted.
			UIPetopiaExtionsion.HideApiLoadingScreen(this);
			UIPetopiaExtionsion.ShowException(this, e);
		}
	}

	/// <summary>
	/// Repeats each equipment reward once per unit as (id, rarity) pairs, so amount 2 with rarity 3
	/// yields two identical pairs; ids missing from equipment config are skipped.
	/// </summary>
	private List<KeyValuePair<int, int>> GetEquip(List<OpenBoxReward> rewards)
	{
		List<KeyValuePair<int, int>> res = new List<KeyValuePair<int, int>>();
		var eqrs = ContentManager.Instance.Storage.EquipmentDataDatas;

		foreach (var VARIABLE in rewards)
		{
			if (eqrs.ContainsKey(VARIABLE.id))
				for (int i = 0; i < VARIABLE.amount; i++)
				{
					res.Add(new KeyValuePair<int, int>(VARIABLE.id, VARIABLE.rarity));
				}
		}
		return res;
	}

	/// <summary>
	/// Sums amounts per item id, so two rewards of one id with amounts 2 and 3 become a single
	/// entry of 5.
	/// </summary>
	private Dictionary<int, int> GetItem(List<OpenBoxReward> rewards)
	{
		Dictionary<int, int> res = new Dictionary<int, int>();
		var itemConfig = ContentManager.Instance.Storage.GameItemConfig;

		foreach (var VARIABLE in rewards)
		{
			if (itemConfig.ContainsKey(VARIABLE.id))
			{
				if (res.ContainsKey(VARIABLE.id))
				{
					res[VARIABLE.id] += VARIABLE.amount;
				}
				else
				{
					res.Add(VARIABLE.id, VARIABLE.amount);
				}
			}
		}
		
		return res;
	}

	/// <summary>
	/// Adds a hero id once per unit of amount, keeping only ids found in character config.
	/// </summary>
	private List<int> GetHero(List<OpenBoxReward> rewards)
	{
		var res = new List<int>();
		var heroConfig = ContentManager.Instance.Storage.CharacterDatas;

		foreach (var VARIABLE in rewards)
		{
			if (heroConfig.ContainsKey(VARIABLE.id))
			{
				for (int i = 0; i < VARIABLE.amount; i++)
				{
					res.Add(VARIABLE.id);
				}
			}
		}
		
		return res;
	}

	private void OpenClick()
	{
		// A count above one opens a quantity picker that calls Open with the chosen number; a
		// count of one or less opens a single unit directly.
		if (_savedData.count > 1)
		{
			
			var panel = PanelM.Open<PickQuantityPanel>();
			panel.Setup(_savedData.count, Open);
		}
		else
		{
			Open(1);
		}
	}

	/// <summary>
	/// False when the item is missing from content or its id is in itemBox, true otherwise.
	/// </summary>
	private bool IsEquipBox()
	{
		var item = ContentManager.Instance.GetGameItem(_savedData.id);
		if (item == null) return false;
		foreach (var VARIABLE in itemBox)
		{
			if (_savedData.id == VARIABLE)
			{
				return false;
			}
		}

		return true;
	}
}
