/*
 * Builds a preview of what extracting the selected equipment would return, and sends the
 * extraction. Add and Remove keep the list of selected equipment and a running total per item from
 * equipService.DetachItems. They also create, update or destroy one PartItemUpgradeMat row per
 * item. The extract button asks for confirmation first. On confirm, ExtractSuccess posts the
 * selected ids, reloads the equipment list and player info, opens the reward popup with the summed
 * results and posts PostExtractItem.
 */
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Core;
using CombatSystem.Implement;
using UnityEngine;
using UnityEngine.UI;
public class PanelExtractDetail : MonoBehaviour
{
    [SerializeField] private Button btnExtract;

    [SerializeField] private PartItemUpgradeMat partItem;
    [SerializeField] private Transform container;

    /// <summary>
    /// dicPartItem holds the UI row for each item, dicItemDetach the running amount for each item,
    /// and both are keyed by the same IGameItem instances.
    /// </summary>
    private Dictionary<IGameItem, PartItemUpgradeMat> dicPartItem = new Dictionary<IGameItem, PartItemUpgradeMat>();
    private Dictionary<IGameItem, int> dicItemDetach = new Dictionary<IGameItem, int>();
    private List<EquipmentDataModel> equipmentSaveDatas = new List<EquipmentDataModel>();

    private IEquipService equipService => ServiceManager.Instance.GetService<IEquipService>();
    public System.Action OnExtract;

    private void Awake()
    {
        btnExtract.onClick.AddListener(ExtractClick);
    }

    private void OnDestroy()
    {
        btnExtract.onClick.RemoveAllListeners();
    }

    public void Add(EquipmentDataModel savedData)
    {
        // The list rejects duplicates but the totals below are still added, so each equipment must
        // be added only once; otherwise its amounts are counted twice.
        if (!equipmentSaveDatas.Contains(savedData))
        {
            equipmentSaveDatas.Add(savedData);
        }

        var items = equipService.DetachItems(savedData);
        foreach (var item in items)
        {
            if (dicItemDetach.ContainsKey(item.Key))
            {
                dicItemDetach[item.Key] += item.Value;
            }
            else
            {
                dicItemDetach.Add(item.Key, item.Value);
            }
        }

        // If equipment A yields item 5 ×2 and B yields item 5 ×3, the row reads 5 after both are
        // added. Existing rows keep their place, and new rows are created in descending ID order.
        foreach (var item in dicItemDetach.OrderByDescending(x => x.Key.ID))
        {
            if(item.Value <= 0) continue;
            if (dicPartItem.ContainsKey(item.Key))
            {
                dicPartItem[item.Key].Init(item.Key, item.Value);
            }
            else
            {
                var obj = Instantiate(partItem, container);
                obj.gameObject.SetActive(true);
                dicPartItem.Add(item.Key, obj);
                obj.Init(item.Key, item.Value);
            }
        }
    }

    public void Remove(EquipmentDataModel savedData)
    {
        equipmentSaveDatas.Remove(savedData);
        var items = equipService.DetachItems(savedData);
        foreach (var item in items)
        {
            if (dicItemDetach.ContainsKey(item.Key))
            {
                dicItemDetach[item.Key] -= item.Value;
            }
            else
            {
                dicItemDetach.Add(item.Key, item.Value);
            }
        }
        
        foreach (var item in dicItemDetach)
        {
            if (dicPartItem.ContainsKey(item.Key))
            {
                // A row whose total falls to zero or below is destroyed, but its entry stays in
                // dicItemDetach at that value, so a later Add brings the row back only if the
                // total rises above zero.
                if (item.Value <= 0)
                {
                    Destroy(dicPartItem[item.Key].gameObject);
                    dicPartItem.Remove(item.Key);
                }
                else
                {
                    dicPartItem[item.Key].Init(item.Key, item.Value);
                }
            }
        }
    }

    public void ClearAll()
    {
        foreach (var item in dicPartItem)
        {
            Destroy(item.Value.gameObject);
        }
        dicPartItem.Clear();
        equipmentSaveDatas.Clear();
        dicItemDetach.Clear();
    }

    #region Api

    private void ExtractClick()
    {
        this.ShowConfirm("Items when Extract will not be recoverable, do you agree?", "Notice",
            ExtractSuccess, textConfirm: "Confirm", textCancel: "Cancel");
    }
    
    /// <summary>
    /// All awaited work sits inside the try, so failures in this async void method reach
    /// ShowException instead of escaping unobserved.
    /// </summary>
    private async void ExtractSuccess()
    {
        try
        {
            this.ShowApiLoadingScreen();
            var ids = equipmentSaveDatas.Select(x => x.id).ToList();
            // The extraction runs first, then the equipment list and player info are reloaded, all
            // before the loading screen is hidden.
            ListExtractEquipDataModel rs = await APIManager.Data.EquipmentViewModel.PostExtractItem(ids);
            await APIManager.Data.EquipmentViewModel.GetListEquipmentDataModelAsync();
            await APIManager.Data.VmMyInfo.FetchMyInfo();
            
            this.HideApiLoadingScreen();
            var itemReward = GetItemFromExtraction(rs);
            var equipItem = new List<KeyValuePair<int, int>>();
            var rewardData = new RewardCollectedPopupProperties(itemReward, equipItem);
            APIEventManager.Dispatcher.PostEvent( EventID.OpenWindow, new OpenWindowEventData(UINameType.RewardCollectedPopup, rewardData));
            // Posting PostExtractItem makes the inventory window reset its current filter.
            APIEventManager.Dispatcher.PostEvent(EventID.PostExtractItem, null );
        }
        catch (System.Exception e)
        {
            // On failure the selection and preview are left as they were.
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }

    /// <summary>
    /// Sums amounts per item id: entries (7,2), (3,1), (7,4) give {7:6, 3:1}. The descending sort
    /// only affects the order in which keys are inserted.
    /// </summary>
    private IEnumerable<KeyValuePair<int, int>> GetItemFromExtraction(ListExtractEquipDataModel rs)
    {
        var itemTotal = rs.data.OrderByDescending(x => x.id);
        var dict = new Dictionary<int, int>();
        foreach (var item in itemTotal)
        {
            
            if (!dict.ContainsKey(item.id))
            {
                dict.Add(item.id, item.amount);
            }
            else
            {
                dict[item.id] += item.amount;
            }
        }
        return dict;
    }

    #endregion
    
}
