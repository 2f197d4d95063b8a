/*
 * Shows the player's equipment as a grid for one hero. ReloadData destroys every item view and
 * rebuilds views from the API's equipment list, showing weapons only when they match the hero's
 * character. It then indexes the views by saved id and by equipment type, pads the grid with empty
 * slots up to 20 and sorts the filled ones. Setup must run first because ReloadData reads the
 * stored hero view model; Setup also subscribes to that model's PropertyChanged, which TurnOff
 * removes. Equip changes and fusion rebuild the whole grid, while a level-up only updates one
 * view's level.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using System.ComponentModel;
using Helper;
using UnityEngine;
using UnityEngine.UI;

public class HeroInventorySheet : BasePanel
{
    [SerializeField] HeroEquipmentItem equipItemPrefab;
    [SerializeField] Transform equipContainer;

    List<HeroEquipmentItem> _equipItems = new List<HeroEquipmentItem>();
    /// <summary>
    /// Maps a saved equipment id to its view; only filled items are added, so padding slots are
    /// never found here.
    /// </summary>
    Dictionary<int, HeroEquipmentItem> _dicEquipItemById = new Dictionary<int, HeroEquipmentItem>();
    /// <summary>
    /// Groups filled views by their template's equipment type; it is rebuilt on every reload and
    /// used to notify all items of one type after an equip change.
    /// </summary>
    Dictionary<EquipmentType, List<HeroEquipmentItem>> _equipByType = new Dictionary<EquipmentType, List<HeroEquipmentItem>>();

    /// <summary>
    /// Number of filled views; they occupy indices 0 to this count minus one, and the padding
    /// follows them.
    /// </summary>
    int _currItemCount = 0;
    ScriptableUserEquipInventory equipInventory => UserInventoryManager.Instance.EquipInventoryData;
    ContentManager content => CombatSystem.Content.ContentManager.Instance;
    ScriptableUserEquipInventory userEquipInventoryData => UserInventoryManager.Instance.EquipInventoryData;
    HeroInfoViewModel _vmHeroInfo;

    public System.Action<EquipmentDataModel> OnSeeInfoItem;
    public Button SecondEquip => GetTutButton();

    protected override void AddListener()
    {
        APIEventManager.Dispatcher.RegisterListener(EventID.ChangeEquip, OnChangeEquip);
        APIEventManager.Dispatcher.RegisterListener(EventID.SuccessLevelUpEquipment, OnSuccessLevelUpItem);
        APIEventManager.Dispatcher.RegisterListener(EventID.SuccessUpgradeRarityEquipment, OnSuccessFuseEquip);
        base.AddListener();
    }

    protected override void RemoveListener()
    {
        APIEventManager.Dispatcher.RemoveListener(EventID.ChangeEquip, OnChangeEquip);
        APIEventManager.Dispatcher.RemoveListener(EventID.SuccessLevelUpEquipment, OnSuccessLevelUpItem);
        APIEventManager.Dispatcher.RemoveListener(EventID.SuccessUpgradeRarityEquipment, OnSuccessFuseEquip);
        base.RemoveListener();
    }

    public void Setup(HeroInfoViewModel vmHeroInfo)
    {
        _vmHeroInfo = vmHeroInfo;

        if (_vmHeroInfo != null)
        {
            vmHeroInfo.PropertyChanged += OnHeroInfoPropertyChanged;
        }


        ReloadData();

        CheckTut();
    }

    public override void TurnOff()
    {
        if (_vmHeroInfo != null)
        {
            _vmHeroInfo.PropertyChanged -= OnHeroInfoPropertyChanged;
        }
        base.TurnOff();
    }

    private void OnHeroInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        ReloadData();
    }

    async void CheckTut()
    {
        // Waits 200 ms on the Update loop before checking the tutorial, then starts it only if it
        // is not yet completed.
        await UniTask.Delay(200, false, PlayerLoopTiming.Update);
        TutorialSystem tut = TutorialSystem.Instance;
        if (!tut.IsCompleteTut(E_Tutorial.Tutorial4))
        {
            tut.ActiveTut(E_Tutorial.Tutorial4, 5);
        }
    }

    void ReloadData()
    {
        // Padding slots are in this list too, so every view from the last load is destroyed.
        foreach (HeroEquipmentItem ele in _equipItems)
        {
            Destroy(ele.gameObject);
        }

        _equipItems.Clear();

        List<EquipmentDataModel> listEquip = APIManager.Data.EquipmentViewModel.ListEquipmentDataModel.data;
        _dicEquipItemById.Clear();


        foreach (var equipData in listEquip)
        {
            IEquipmentData equipTemplate = content.GetEquipmentData(equipData.ingame_id);

            // Non-weapons always pass; a weapon is listed only when IsMatchEquip accepts it for
            // the hero's character, and the second operand is evaluated only for weapons.
            if (equipTemplate.EquipmentType != EquipmentType.Weapon || EquipmentDataHelper.IsMatchEquip(equipTemplate, _vmHeroInfo.CharacterData))
            {
                HeroEquipmentItem itemUI = Instantiate(equipItemPrefab, equipContainer);
                itemUI.InitForHeroInventory(equipData, _vmHeroInfo.HeroData);
                itemUI.OnSelect = (data) => OnSeeItemInfo(data);
                _equipItems.Add(itemUI);
                // Dictionary.Add throws ArgumentException if the equipment list holds the same id
                // twice.
                _dicEquipItemById.Add(equipData.id, itemUI);
            }
        }

        _equipByType.Clear();
        foreach (HeroEquipmentItem ele in _equipItems)
        {
            IEquipmentData equipData = content.GetEquipmentData(ele.SavedData.ingame_id);
            // Items whose template is missing stay in the grid but belong to no type group.
            if (equipData != null)
            {
                if (_equipByType.ContainsKey(equipData.EquipmentType))
                {
                    _equipByType[equipData.EquipmentType].Add(ele);
                }
                else
                {
                    var list = new List<HeroEquipmentItem>() { ele };
                    _equipByType.Add(equipData.EquipmentType, list);
                }
            }
        }

        _currItemCount = _equipItems.Count;

        // Pads to 20 slots: with 7 filled items, 13 empty views are added; with 20 or more, none
        // are.
        if (_currItemCount < 20)
        {
            int remainItemCount = 20 - _equipItems.Count;
            for (int i = 0; i < remainItemCount; i++)
            {
                HeroEquipmentItem itemUI = Instantiate(equipItemPrefab, equipContainer);
                itemUI.InitForHeroInventory(null, null);
                _equipItems.Add(itemUI);
            }
        }

        Sort();
    }

    void Sort()
    {
        EquipSortComparer equipSortComparer = new EquipSortComparer();
        // Sorting only the first _currItemCount entries keeps empty slots at the end, and setting
        // sibling indices makes the layout follow the sorted order. Padding was instantiated last,
        // so its siblings already sit after the filled views.
        _equipItems.Sort(0, _currItemCount, equipSortComparer);
        for (int i = 0; i < _currItemCount; i++)
        {
            _equipItems[i].transform.SetSiblingIndex(i);
        }
    }

    Button GetTutButton()
    {
        // Prefers the first filled non-weapon item's button, otherwise the last filled item's;
        // with no filled item the index is -1 and the list indexer throws
        // ArgumentOutOfRangeException.
        List<HeroEquipmentItem> equips = _equipItems.FindAll(x => x.Data != null);
        HeroEquipmentItem equip = equips.Find(x => x.Data.EquipmentType != EquipmentType.Weapon);
        if (equip == null)
        {
            return equips[equips.Count - 1].BtnChoose;
        }
        return equip.BtnChoose;
    }

    void OnChangeEquip(object obj)
    {
        ChangeEquipEventData data = (ChangeEquipEventData)obj;
        // Both helpers act on the views from the previous load, before ReloadData destroys and
        // rebuilds them.
        HandleNotifyByEquipType(data);
        HandleUpdateItem(data);

        ReloadData();

        void HandleNotifyByEquipType(ChangeEquipEventData data)
        {

            // Looks up the newly equipped item; nothing happens if its record, or any view of its
            // type, is not found.
            EquipmentDataModel equipData = equipInventory.GetEquipSavedByKey(data.equipmentId);
            if (equipData == null)
            {
                return;
            }

            IEquipmentData equipTemplate = ContentManager.Instance.GetEquipmentData(equipData.ingame_id);
            if (_equipByType.ContainsKey(equipTemplate.EquipmentType) == false)
            {
                return;
            }

            List<HeroEquipmentItem> items = _equipByType[equipTemplate.EquipmentType];
            if (items == null || items.Count <= 0)
            {
                return;
            }

            foreach (HeroEquipmentItem ele in items)
            {
                ele.handleEquipNotify?.OnEnable();
            }
        }

        void HandleUpdateItem(ChangeEquipEventData data)
        {
            // The new id is marked equipped and the replaced id unequipped; either step is skipped
            // if that id has no view.
            if (_dicEquipItemById.ContainsKey(data.equipmentId))
            {
                _dicEquipItemById[data.equipmentId].ProcessChangeEquip(isEquipped: true);
            }

            if (_dicEquipItemById.ContainsKey(data.oldId))
            {
                _dicEquipItemById[data.oldId].ProcessChangeEquip(isEquipped: false);
            }
        }
    }

    void OnSuccessLevelUpItem(object obj)
    {
        // Only the matching view's level label changes; the grid is not re-sorted.
        EquipmentDataModel data = (EquipmentDataModel)obj;
        if (data != null)
        {
            int id = data.id;
            if (_dicEquipItemById.ContainsKey(data.id))
            {
                _dicEquipItemById[id].SetLevel(data.level);
            }
        }
    }

    void OnSuccessFuseEquip(object obj)
    {
        ReloadData();
    }

    void OnSeeItemInfo(EquipmentDataModel saveData)
    {
        OnSeeInfoItem?.Invoke(saveData);
    }
}
