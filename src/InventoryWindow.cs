/*
 * Drives the inventory screen. A grid cell click either opens an info sheet for that item or
 * toggles it in the extract selection, depending on the static IsExtractMode flag. Setup turns
 * extract mode off, initializes sort and filter, and wires cell clicks. AddListeners subscribes
 * once to extract-mode toggles, dispatcher events and filter changes. The dispatcher events
 * refresh filter state after extraction, box opening, fusion and level-up, and a level-up also
 * reloads the selected cell. Filter notifications are evaluated again after every click.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class InventoryWindow : BaseMainMenuWindow<InventoryWindowProperties>
{
    [Header("Header bar")]
    [SerializeField] private string windowName;
    
    [Header("Inventory")]
    [SerializeField] private InventoryGridView gridView;
    [SerializeField] private PanelExtractDetail panelExtractDetail;
    [SerializeField] private InventoryFilter inventoryFilter;
    [SerializeField] private InventorySort inventorySort;
    [SerializeField] private InventoryExtract inventoryExtract;
    [SerializeField] private SheetUIContainer sheetContainer;

    private bool _isInit;
    
    private InventoryCell _curCell;

    /// <summary>
    /// Static, so all instances share it and other code can read it without a window reference;
    /// every OnSetProperties call sets it back to false.
    /// </summary>
    public static bool IsExtractMode = false;
    
    private CombatSystem.Content.ContentManager content => CombatSystem.Content.ContentManager.Instance;
    private CombatSystem.Core.IItemPackService itemPackService => CombatSystem.Core.ServiceManager.Instance.GetService<CombatSystem.Core.IItemPackService>();
    protected override void OnSetProperties(InventoryWindowProperties props)
    {
        inventoryExtract.ActiveExtractMode(false);
        inventorySort.Init();
        gridView.SetContextClick(CellClick);
        inventoryFilter.Init();
        IsExtractMode = false;
        // The extract counter is seeded from inventoryFilter.AmountItem, which is read only after
        // inventoryFilter.Init() has run.
        inventoryExtract.SetItemOwned(inventoryFilter.AmountItem);
    }
    
    #region Action Event

    protected override void AddListeners()
    {
        // The _isInit guard keeps repeated calls from stacking duplicate handlers, for example a
        // second += on OnActiveExtractMode.
        if(_isInit) return;
        _isInit = true;
        base.AddListeners();
        inventoryExtract.OnActiveExtractMode += OnActiveExtractMode;
        APIEventManager.Dispatcher.RegisterListener(EventID.PostExtractItem, PostExtractItemListener );
        // SuccessLevelUpEquipment gets two handlers: OnEquipLevelUp refreshes material data, and
        // OnLevelUpSuccess updates the selected cell.
        APIEventManager.Dispatcher.RegisterListener(EventID.SuccessLevelUpEquipment, OnEquipLevelUp );
        APIEventManager.Dispatcher.RegisterListener(EventID.OnOpenBoxSuccess, OnOpenBox );
        APIEventManager.Dispatcher.RegisterListener(EventID.SuccessLevelUpEquipment, OnLevelUpSuccess );
        APIEventManager.Dispatcher.RegisterListener(EventID.SuccessUpgradeRarityEquipment, OnFusionSuccess );
        // OnFilter is assigned rather than added, so it replaces any earlier handler. Each filter
        // change closes the info panels, updates the owned count and drops the extract selection.
        inventoryFilter.OnFilter = amount =>
        {   
            ResetInfoPanel();
            inventoryExtract.SetItemOwned(amount);
            panelExtractDetail.ClearAll();
        };
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        APIEventManager.Dispatcher.RemoveListener(EventID.PostExtractItem, PostExtractItemListener );
        APIEventManager.Dispatcher.RemoveListener(EventID.SuccessLevelUpEquipment, OnEquipLevelUp );
        APIEventManager.Dispatcher.RemoveListener(EventID.OnOpenBoxSuccess, OnOpenBox );
        APIEventManager.Dispatcher.RemoveListener(EventID.SuccessLevelUpEquipment, OnLevelUpSuccess );
        APIEventManager.Dispatcher.RemoveListener(EventID.SuccessUpgradeRarityEquipment, OnFusionSuccess );
    }

    private void PostExtractItemListener(object obj)
    {
        inventoryFilter.ResetCurFilter();
        inventoryFilter.OnNotifySpecilal();
    }

    private void OnOpenBox(object obj)
    {
        inventoryFilter.Init();
        // Invokes the special filter's click handler, passing that filter, so the view switches
        // the same way a user click would.
        inventoryFilter._filterSpecial.OnClick.Invoke(inventoryFilter._filterSpecial);
    }

    private void OnActiveExtractMode(bool isActive)
    {   
        ResetInfoPanel();
        // The sort control is hidden while extract mode is active and shown again when it ends.
        inventorySort.gameObject.SetActive(!isActive);
        IsExtractMode = isActive;
        panelExtractDetail.ClearAll();
        inventoryFilter.OnActiveExtractMode(isActive);
    }

    private void CellClick(InventoryCell obj)
    {   
        ResetInfoPanel();
        if (!IsExtractMode)
        {
            CellClickInventoryMode(obj);
        }
        else
        {
            CellClickExtractMode(obj);
        }
    }

    private void CellClickExtractMode(InventoryCell obj)
    {  
        // IsChoose is read before obj.ActiveChoose() runs, so the add or remove decision uses the
        // cell's state from before this click.
        if (!obj.Data.IsChoose)
        {
            inventoryExtract.extractCells.Add(obj);
            panelExtractDetail.Add(obj.Data.EquipmentSaveData);
        }
        else
        {
            inventoryExtract.extractCells.Remove(obj);
            panelExtractDetail.Remove(obj.Data.EquipmentSaveData);
        }
        
        obj.ActiveChoose();
        
        var extractCell = inventoryExtract.extractCells;
        // The detail panel is visible only while at least one cell is selected; when the last one
        // is removed, ClearAll drops the remaining rows and totals.
        panelExtractDetail.gameObject.SetActive(extractCell.Count > 0);
      
        if (extractCell.Count <= 0) panelExtractDetail.ClearAll();

        if (obj.Data.EquipmentSaveData != null)
        {
            var equipData = content.GetEquipmentData(obj.Data.EquipmentSaveData.ingame_id);
            if (equipData != null)
            {
                // If the type-specific notification returns true, OnNotifyAll gets true as well;
                // otherwise it is called with its default argument.
                if (inventoryFilter.OnNotifyEquipment(equipData.EquipmentType))
                {
                    inventoryFilter.OnNotifyAll(true);
                }
                else
                {
                    inventoryFilter.OnNotifyAll();
                }
            }
        }
        else if (obj.Data.GameItemSaveData.id != -1)
        {
            if (inventoryFilter.OnNotifySpecilal())
            {
                inventoryFilter.OnNotifyAll(true);
            }
            else
            {
                inventoryFilter.OnNotifyAll();
            }
          
        }
    }
    
    private void CellClickInventoryMode(InventoryCell obj)
    {
        // Selection is single: the previous cell is cleared before the clicked cell is marked.
        if (_curCell != null)
        {
            _curCell.ActiveChoose(false);
        }
        
        _curCell = obj;
        _curCell.ActiveChoose(true);

        if (obj.Data.EquipmentSaveData != null)
        {
            var equipData = content.GetEquipmentData(obj.Data.EquipmentSaveData.ingame_id);
            if (equipData != null)
            {
                if (inventoryFilter.OnNotifyEquipment(equipData.EquipmentType))
                {
                    inventoryFilter.OnNotifyAll(true);
                }
                else
                {
                    inventoryFilter.OnNotifyAll();
                }
            }
            
            //open equip info panel
            sheetContainer.Open<EquipInfoInInventoryPanel>().Setup(new EquipInfoInventoryProperties()
            {
                equipSavedData = obj.Data.EquipmentSaveData,
            });
        }
        else if (obj.Data.GameItemSaveData.id != -1)
        {
            // A game item that belongs to an item pack opens the pack panel; any other item opens
            // the normal item panel.
            var gameItem = content.GetGameItem(obj.Data.GameItemSaveData.id);
            var itemPack = itemPackService.GetItemPack(gameItem);
            if (itemPack != null)
            {
                sheetContainer.Open<PackNormalItemInfoPanel>().Setup(obj.Data.GameItemSaveData, itemPack);
            }
            else
            {
                sheetContainer.Open<NormalItemInfoPanel>().Setup(obj.Data.GameItemSaveData);
            }

            if (inventoryFilter.OnNotifySpecilal())
            {
                inventoryFilter.OnNotifyAll(true);
            }
            else
            {
                inventoryFilter.OnNotifyAll();
            }
        }
    }

    private void ResetInfoPanel()
    {
        // Called at the start of every click and filter change, so no more than one detail or info
        // panel stays open.
        panelExtractDetail.gameObject.SetActive(false);
        if (sheetContainer.currentBasePanel != null)
        {
            sheetContainer.currentBasePanel.TurnOff();
        }
    }

    private void OnEquipLevelUp(object obj)
    {
        inventoryFilter.UpdateMaterialData();
    }
    
    private void OnFusionSuccess(object obj)
    {
        inventoryFilter.ResetCurFilter();
    }
    
    private void OnLevelUpSuccess(object obj)
    {
        // Only the cell selected in inventory mode reacts. The payload must be an
        // EquipmentDataModel or null; with null the VFX still plays but the data is not reloaded.
        if (_curCell == null) return;
        _curCell.PlayLevelUpVfx();
        var equipData = (EquipmentDataModel)obj;
        if (equipData != null)
        {
            _curCell.ReloadData(equipData);    
        }
    }
    #endregion
}
