/*
 * Builds the hero equipment grid. Each open destroys the previous item views and creates one item
 * per server equipment entry that is not equipped by another character; weapons appear only if
 * they match the chosen character. The grid is then padded with empty slots up to twenty. Real
 * items are indexed by saved id and grouped by equipment type, so a ChangeEquip event can refresh
 * the notify markers of every item sharing the changed equipment's type. Listeners live from Awake
 * to OnDestroy, so events arrive whenever the object exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Content;
using CombatSystem.Core;
using Cysharp.Threading.Tasks;
using Helper;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class PanelHeroInventory: APanel
{
    [SerializeField] private HeroEquipmentItem                     equipItemPrefab;
    [SerializeField] private Transform                             equipContainer;
    List<HeroEquipmentItem>                                        equipItems      = new List<HeroEquipmentItem>();
    /// <summary>
    /// Count of real equipment items before empty padding; Sort uses it to keep empty slots out of
    /// the sorted range.
    /// </summary>
    int                                                            currentItemCount;
    /// <summary>
    /// Holds only real items, keyed by saved equipment id; Add throws if the server list repeats an
    /// id.
    /// </summary>
    Dictionary<int ,HeroEquipmentItem>                             dicEquipItemById = new Dictionary<int, HeroEquipmentItem>();
    Dictionary<EquipmentType, List<HeroEquipmentItem>> equipByType     = new Dictionary<EquipmentType, List<HeroEquipmentItem>>();

    ScriptableUserEquipInventory equipInventory => UserInventoryManager.Instance.EquipInventoryData;
    ContentManager content => CombatSystem.Content.ContentManager.Instance;
    ScriptableUserEquipInventory userEquipInventoryData => UserInventoryManager.Instance.EquipInventoryData;

    public Button SecondEquip => GetTutButton();
    
    private void Awake()
    {
        APIEventManager.Dispatcher.RegisterListener(EventID.ChangeEquip,OnChangeEquip);
        APIEventManager.Dispatcher.RegisterListener(EventID.ChooseEquip,OnChooseEquip);
    }

    private void OnDestroy()
    {
        APIEventManager.Dispatcher.RemoveListener(EventID.ChangeEquip,OnChangeEquip);
        APIEventManager.Dispatcher.RemoveListener(EventID.ChooseEquip,OnChooseEquip);
    }

    void OnChangeEquip(object obj)
    {
        
        // Resolves the changed equipment to its content type, then re-runs OnEnable on the notify
        // handler of each displayed item of that type. It stops early if the saved entry is
        // missing or no item of that type is shown.
        void HandleNotifyByEquipType(ChangeEquipEventData data)
        {
            EquipmentDataModel equipData = equipInventory.GetEquipSavedByKey(data.equipmentId);
            if (equipData == null)
                return;

            IEquipmentData ingameData = CombatSystem.Content.ContentManager.Instance.GetEquipmentData(equipData.ingame_id);

            if (!equipByType.ContainsKey(ingameData.EquipmentType))
                return;

            List<HeroEquipmentItem> items = equipByType[ingameData.EquipmentType];
            if(items==null||items.Count<=0)
                return;

            foreach (HeroEquipmentItem heroEquipmentItem in items)
            {
                heroEquipmentItem.handleEquipNotify?.OnEnable();
            }
        }

        void HandleUpdateItem(ChangeEquipEventData data)
        {
            
        }
        
        // Throws InvalidCastException if the event payload is not ChangeEquipEventData.
        ChangeEquipEventData eventData = (ChangeEquipEventData)obj;
        HandleNotifyByEquipType(eventData);
        HandleUpdateItem(eventData);
    }

    void OnChooseEquip(object obj)
    {
        EquipmentDataModel savedData = (EquipmentDataModel)obj;
    }


    void LevelUpSuccess()
    {
        
    }


    /// <summary>
    /// The tutorial check waits 200 ms after Init, so the tutorial starts only after the items are
    /// created.
    /// </summary>
    public override async void Open()
    {
        base.Open();
        Init();
        await UniTask.Delay(200);
        TutorialSystem tutorialSystem = TutorialSystem.Instance;
        if (!tutorialSystem.IsCompleteTut(E_Tutorial.Tutorial4))
        {
            tutorialSystem.ActiveTut(E_Tutorial.Tutorial4, 5);
        }
    }

    private void Init()
    {
        // Views from a previous open are removed so reopening does not stack duplicates; Destroy
        // takes effect at the end of the frame.
        foreach (HeroEquipmentItem heroEquipmentItem in equipItems)
        {
            Destroy(heroEquipmentItem.gameObject);
        }
        equipItems.Clear();

        ICharacterData selectedCharacter = CharacterDataHelper.GetChooseCharacterData();
        List<EquipmentDataModel> equipDataFromServer = APIManager.Data.EquipmentViewModel.ListEquipmentDataModel.data;
        dicEquipItemById.Clear();
        foreach (EquipmentDataModel equipmentDataModel in equipDataFromServer)
        {
            if(userEquipInventoryData.IsEquipedByOtherCharacter(equipmentDataModel))
                continue;
            IEquipmentData data = content.GetEquipmentData(equipmentDataModel.ingame_id);
            // Non-weapon equipment is always listed; a weapon is listed only when it matches the
            // selected character.
            if (data.EquipmentType != EquipmentType.Weapon ||
                EquipmentDataHelper.IsMatchEquip(data, selectedCharacter))
            {
                HeroEquipmentItem equipItem = Instantiate(equipItemPrefab, equipContainer);
                equipItem.InitForHeroInventory(equipmentDataModel, null);
                equipItems.Add(equipItem);
                dicEquipItemById.Add(equipmentDataModel.id, equipItem);
            }
        }

        // The type grouping is built before padding, so empty slots never appear in it.
        equipByType.Clear();
        foreach (HeroEquipmentItem equipItem in equipItems)
        {
            IEquipmentData data = content.GetEquipmentData(equipItem.SavedData.ingame_id);
            if(data==null)
                continue;
            if (equipByType.ContainsKey(data.EquipmentType))
            {
                equipByType[data.EquipmentType].Add(equipItem);
            }
            else
            {
                List<HeroEquipmentItem> listEquip = new List<HeroEquipmentItem>() { equipItem };
                equipByType.Add(data.EquipmentType, listEquip);
            }
            
        }
        
        
        currentItemCount = equipItems.Count;
        // For example, 7 real items add 13 empty slots for a total of 20, while 25 real items add
        // none.
        if (currentItemCount < 20)
        {
            int itemToAdd = 20 - equipItems.Count;
            for (int i = 0; i < itemToAdd; i++)
            {
                HeroEquipmentItem equipItem = Instantiate(equipItemPrefab, equipContainer);
                equipItem.InitForHeroInventory(null, null);
                equipItems.Add(equipItem);
            }
        }

        Sort();
    }

   
    void OnEquipItemClick(EquipmentDataModel saveData, IEquipmentData data)
    {
    }

    public void Sort()
    {
        EquipSortComparer comparer = new EquipSortComparer();
        // Only the first currentItemCount entries are sorted. Empty slots were created after them,
        // so they stay at the end, and SetSiblingIndex makes the visible order follow the sorted
        // list.
        equipItems.Sort(0, currentItemCount, comparer);
        for (int i = 0; i < currentItemCount; i++)
        {
            equipItems[i].transform.SetSiblingIndex(i);
        }
    }

    Button GetTutButton()
    {
        // Returns the first non-weapon item's button. If there is none, it falls back to the last
        // item with data, or null when every slot is empty.
        List<HeroEquipmentItem> itemsWithData = equipItems.FindAll(x => x.Data != null);
        HeroEquipmentItem tut = itemsWithData.Find(x => x.Data.EquipmentType != EquipmentType.Weapon);
        if (tut == null)
            return itemsWithData.Count > 0 ? itemsWithData[itemsWithData.Count - 1].BtnChoose : null;
        return tut.BtnChoose;
    }

}
