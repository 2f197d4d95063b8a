/*
 * Collects selected equipment for extraction and shows the total materials each selection would
 * return. Add and Remove keep a running count per game item from the equip service's DetachItems
 * and create, update or destroy one PartItemUpgradeMat per item. On confirmation the selected IDs
 * are posted, the equipment list and user info are fetched again, and the returned items are shown
 * in the reward popup. TurnOff destroys the parts and clears all selection state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using CombatSystem.Core;
using Lean.Gui;
using UnityEngine;
using UnityEngine.Purchasing.Extension;

public class ExtractItemPanel : BasePanel
{
    [SerializeField] private PartItemUpgradeMat partItem;
    [SerializeField] private Transform container;
    [SerializeField] private LeanButton btnExtract;
    public Action OnExtract;

    /// <summary>
    /// There is one UI part per game item with a positive total, and the key is the same as in
    /// _dicItemDetach.
    /// </summary>
    private Dictionary<IGameItem, PartItemUpgradeMat> _dicPartItem = new Dictionary<IGameItem, PartItemUpgradeMat>();
    private Dictionary<IGameItem, int> _dicItemDetach = new Dictionary<IGameItem, int>();
    private List<EquipmentDataModel> _equipmentSaveDatas = new List<EquipmentDataModel>();

    private IEquipService equipService => ServiceManager.Instance.GetService<IEquipService>();

    protected override void AddListener()
    {
        base.AddListener();
        btnExtract.OnClick.RemoveAllListeners();
        btnExtract.OnClick.AddListener(ExtractClick);
    }

    /// <summary>
    /// Every call adds the item's detach amounts to the totals, even when savedData is already in
    /// the list.
    /// </summary>
    public void Add(EquipmentDataModel savedData)
    {
        if (!_equipmentSaveDatas.Contains(savedData))
        {
            _equipmentSaveDatas.Add(savedData);
        }

        foreach (var dic in equipService.DetachItems(savedData))
        {
            if (_dicItemDetach.ContainsKey(dic.Key))
            {
                _dicItemDetach[dic.Key] += dic.Value;
            }
            else
            {
                _dicItemDetach.Add(dic.Key, dic.Value);
            }
        }

        // Items with a positive total are visited in descending ID order. Parts created in earlier
        // calls keep their sibling position in the container.
        foreach (var s in _dicItemDetach.OrderByDescending(x => x.Key.ID))
        {
            if (s.Value <= 0)
            {
                continue;
            }

            if (_dicPartItem.ContainsKey(s.Key))
            {
                _dicPartItem[s.Key].Init(s.Key, s.Value);
            }
            else
            {
                var part = Instantiate(partItem, container);
                part.gameObject.SetActive(true);
                _dicPartItem.Add(s.Key, part);
                part.Init(s.Key, s.Value);
            }
        }
    }

    /// <summary>
    /// Subtracts the item's amounts. For example, two pieces that each give 3 of a material give a
    /// total of 6; removing one leaves 3, and removing the other leaves 0, which destroys that
    /// part.
    /// </summary>
    public void Remove(EquipmentDataModel savedData)
    {
        _equipmentSaveDatas.Remove(savedData);
        foreach (var dic in equipService.DetachItems(savedData))
        {
            if (_dicItemDetach.ContainsKey(dic.Key))
            {
                _dicItemDetach[dic.Key] -= dic.Value;
            }
            else
            {
                _dicItemDetach.Add(dic.Key, dic.Value);
            }
        }

        foreach (var dicItemDetach in _dicItemDetach)
        {
            if (_dicPartItem.ContainsKey(dicItemDetach.Key))
            {
                // The entry stays in _dicItemDetach at zero or below. Add skips such totals until
                // they become positive again.
                if (dicItemDetach.Value <= 0)
                {
                    Destroy(_dicPartItem[dicItemDetach.Key].gameObject);
                    _dicPartItem.Remove(dicItemDetach.Key);
                }
                else
                {
                    _dicPartItem[dicItemDetach.Key].Init(dicItemDetach.Key, dicItemDetach.Value);
                }
            }
        }
    }

    /// <summary>
    /// Clearing here means that reopening the panel starts with an empty selection.
    /// </summary>
    public override void TurnOff()
    {
        foreach (var item in _dicPartItem)
        {
            Destroy(item.Value.gameObject);
        }

        _dicPartItem.Clear();
        _equipmentSaveDatas.Clear();
        _dicItemDetach.Clear();

        base.TurnOff();
    }

    private void ExtractClick()
    {
        this.ShowConfirm("Items when Extract will not be recoverable, do you agree?", "Notice", ExtractSuccess);
    }

    /// <summary>
    /// The loading screen is hidden on both the success path and the failure path. Any failure in
    /// the posts or fetches skips the popup and shows the exception.
    /// </summary>
    private async void ExtractSuccess()
    {
        try
        {
            this.ShowApiLoadingScreen(true);
            var ids = _equipmentSaveDatas.Select(x => x.id).ToList();
            var rs = await APIManager.Data.EquipmentViewModel.PostExtractItem(ids);
            // Fetched again after extraction so that the equipment list and user info reflect the
            // items that were consumed.
            await APIManager.Data.EquipmentViewModel.GetListEquipmentDataModelAsync(0, 50);
            await APIManager.Data.VmMyInfo.FetchMyInfo();
            this.HideApiLoadingScreen();

            var rwExtraction = GetItemFromExtraction(rs);
            var providedItemRewards = new List<KeyValuePair<int, int>>();
            var rewardCollectedPopupProperties = new RewardCollectedPopupProperties(rwExtraction, providedItemRewards);

            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.RewardCollectedPopup, rewardCollectedPopupProperties));
            APIEventManager.Dispatcher.PostEvent(EventID.PostExtractItem, null);
        }
        catch (Exception e)
        {
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }

    /// <summary>
    /// Sums the amounts per item ID. For example, entries (5,2), (5,3) and (7,1) give 5→5 and 7→1.
    /// </summary>
    private IEnumerable<KeyValuePair<int, int>> GetItemFromExtraction(ListExtractEquipDataModel rs)
    {
        var dictionary = new Dictionary<int, int>();
        foreach (var extractEquipDataModel in rs.data.OrderByDescending(x => x.id))
        {
            if (!dictionary.ContainsKey(extractEquipDataModel.id))
            {
                dictionary.Add(extractEquipDataModel.id, extractEquipDataModel.amount);
            }
            else
            {
                dictionary[extractEquipDataModel.id] += extractEquipDataModel.amount;
            }
        }

        return dictionary;
    }
}
