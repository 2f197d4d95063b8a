/*
 * Runtime index of the player's equipment. Init copies the equipment list held by APIManager into
 * a lookup by id and a grouping by equipment type, resolving each item's type through
 * ContentManager. The query methods then answer which hero wears what, which owned item is the
 * best upgrade, and whether an empty slot could be filled. Init must run before the id and type
 * lookups are used, and again after the source list changes, because nothing else in this class
 * refreshes the two dictionaries. Several checks read the selected hero and the cached hero
 * dictionary from APIManager on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Content;
using CombatSystem.Core;
using UnityEngine;

[CreateAssetMenu(fileName = "UserEquipInventoryData", menuName = "RuntimeData/UserEquipInventoryData", order = 1)]
public class ScriptableUserEquipInventory : ScriptableObject
{
    public Dictionary<int, EquipmentDataModel> dicEquipDataById { get; set; } =
        new Dictionary<int, EquipmentDataModel>();
    public Dictionary<EquipmentType, List<EquipmentDataModel>> equipDataByType { get; set; } =
        new Dictionary<EquipmentType, List<EquipmentDataModel>>();

    /// <summary>
    /// Read live from APIManager on each access, so it can differ from what the dictionaries held
    /// at the last Init.
    /// </summary>
    public List<EquipmentDataModel> EquipDataModels => APIManager.Data.EquipmentViewModel.ListEquipmentDataModel.data;
    ContentManager content => ContentManager.Instance;


    public void Init()
    {
        dicEquipDataById.Clear();
        foreach (var data in EquipDataModels)
        {
            // Dictionary.Add throws on a repeated id, which would stop Init before the type
            // grouping is built.
            dicEquipDataById.Add(data.id, data);
        }

        equipDataByType.Clear();
        foreach (var data in EquipDataModels)
        {
            var itemData = content.GetEquipmentData(data.ingame_id);
            // Items with no content entry are logged and left out of the type grouping, though
            // they remain in the id lookup.
            if (itemData == null)
            {
                Debug.LogError(data.ingame_id + "not config");
                continue;
            }
            var type = itemData.EquipmentType;
            if (equipDataByType.ContainsKey(type))
            {
                equipDataByType[type].Add(data);
            }
            else
            {
                List<EquipmentDataModel> list = new List<EquipmentDataModel> { data };
                equipDataByType.Add(type, list);
            }
        }
    }

    public bool IsEquipedByChar(EquipmentDataModel data, HeroDataModel hero)
    {
        // A null hero, or one with no equipped list, counts as wearing nothing.
        if (hero?.equipped == null) return false;

        if (data == null)
        {
            Debug.LogError("Equipment data is null");
            return false;
        }

        // Matches by equipment id rather than by reference, skipping null slots and slots holding
        // no equipment.
        var foundEquip = hero.equipped.Find(x => x != null && x.equipment != null && x.equipment.id == data.id);
        return foundEquip != null;
    }

    public bool IsEquipedCurChar(EquipmentDataModel data)
    {
        var heroData = APIManager.Data.VmListHero.SelectedHero.HeroData;
        return IsEquipedByChar(data, heroData);
    }

    public bool IsEquipedByOtherCharacter(EquipmentDataModel data)
    {
        var heroData = APIManager.Data.VmListHero.SelectedHero.HeroData;
        var listHero = APIManager.Data.VmListHero.DictCachedHero;

        if (heroData == null || listHero == null) return false;

        foreach (var hero in listHero.Values)
        {
            if (hero == null) continue;
            // The selected hero is skipped by comparing HeroData references, so only other heroes
            // count.
            if (heroData == hero.HeroData) continue;
            if (content == null) continue;

            // Only weapons are checked: for any other equipment type this returns false even if
            // another hero wears the item.
            var data1 = content.GetEquipmentData(data.ingame_id);
            if (data1 != null && data1.EquipmentType == EquipmentType.Weapon)
            {
                if (IsEquipedByChar(data, hero.HeroData)) return true;
            }
        }

        return false;
    }

    public bool IsEquipByAnyChar(EquipmentDataModel data)
    {
        // Unlike IsEquipedByOtherCharacter, this includes the selected hero and checks every
        // equipment type.
        var listHero = APIManager.Data.VmListHero.DictCachedHero;
        foreach (var hero in listHero.Values)
        {
            if (IsEquipedByChar(data, hero.HeroData)) return true;
        }

        return false;
    }

    public EquipmentDataModel GetEquipSavedByKey(int id)
    {
        if (!dicEquipDataById.ContainsKey(id))
        {
            return null;
        }

        return dicEquipDataById[id];
    }

    public EquipmentDataModel GetWeaponEquip(HeroDataModel hero)
    {
        return GetEquipByType(hero, EquipmentType.Weapon);
    }

    public EquipmentDataModel GetEquipByType(HeroDataModel hero, EquipmentType type)
    {
        // The local helper logs and rejects empty slots, then compares the content type of the
        // slot's item with the requested type.
        bool IsEquipmentType(HeroEquipmentDataModel equipData, EquipmentType type)
        {
            if (equipData == null || equipData.equipment == null)
            {
                Debug.LogError("equipData = null or equipData.equipment = null");
                return false;
            }
            return content.GetEquipmentData(equipData.equipment.ingame_id).EquipmentType == type;
        }

        // Returns the first equipped item of that type, or null when none matches; hero itself
        // must not be null.
        return hero.equipped.Find(x => IsEquipmentType(x, type))?.equipment;
    }

    public List<EquipmentDataModel> GetsEquiped()
    {
        List<EquipmentDataModel> list = new List<EquipmentDataModel>();
        // A slot whose equipment is null adds a null entry, so Count reflects slots rather than
        // filled ones.
        foreach (var data in APIManager.Data.VmListHero.SelectedHero.HeroData.equipped)
        {
            list.Add(data.equipment);
        }

        return list;
    }

    public List<EquipmentDataModel> GetEquippedBasedHero(HeroDataModel data)
    {
        List<EquipmentDataModel> list = new List<EquipmentDataModel>();
        foreach (var item in data.equipped)
        {
            list.Add(item.equipment);
        }

        return list;
    }

    /// <summary>
    /// True only when data fits a slot type the selected hero already fills, is not the worn item,
    /// beats the worn item's rarity, and is at least the highest rarity among indexed items of that
    /// type.
    /// </summary>
    public bool IsHighestRarity(EquipmentDataModel data)
    {
        if (data == null) return false;
        var saveEquip = content.GetEquipmentData(data.ingame_id);
        if (saveEquip == null) return false;
        var hero = APIManager.Data.VmListHero.SelectedHero.HeroData;
        var equipOnHold = GetEquipByType(hero, saveEquip.EquipmentType);
        // When nothing of this type is worn, no upgrade is suggested.
        if (equipOnHold == null) return false;
        // Cache equip rarity lvl 5, khong can upgrade
        if (equipOnHold.rarity >= 5) return false;
        if (equipOnHold == data) return false;
        if (saveEquip == null)
        {
            return false;
        }

        if (!equipDataByType.ContainsKey(saveEquip.EquipmentType)) return false;
        var listEquipType = equipDataByType[saveEquip.EquipmentType];
        if (listEquipType == null || listEquipType.Count == 0) return false;
        // Keeps a running maximum over every indexed item of the type, data included if it was
        // indexed, so data.rarity >= highestRarity means data ties for the best.
        int highestRarity = listEquipType[0].rarity;

        for (int i = 1; i < listEquipType.Count; i++)
        {
            if (listEquipType[i].rarity > highestRarity)
            {
                highestRarity = listEquipType[i].rarity;
            }

            // Neu da tim thay rariry lvl 5 thi ngung vong lap
            if (highestRarity >= 5)
            {
                break;
            }
        }

        // Example: the worn item has rarity 2 and the owned rarities are 1, 3 and 3. An item of
        // rarity 3 gives true; one of rarity 2 gives false, because it neither reaches 3 nor beats
        // 2.
        return (data.rarity >= highestRarity) && (data.rarity > equipOnHold.rarity);
    }

    public List<EquipmentDataModel> GetAllEquipByType(EquipmentType type)
    {
        if (equipDataByType.ContainsKey(type))
        {
            // Returns the stored list itself, so a caller that changes it changes the index; an
            // unknown type gets a new empty list.
            return equipDataByType[type];
        }

        return new List<EquipmentDataModel>();
    }

    public List<EquipmentDataModel> GetAllEquipByType(EquipmentDataModel savedData)
    {
        if (savedData == null)
        {
            return new List<EquipmentDataModel>();
        }

        // This local content shadows the class property and holds the item's content entry.
        var content = ContentManager.Instance.GetEquipmentData(savedData.ingame_id);
        if (content == null)
        {
            return new List<EquipmentDataModel>();
        }

        return GetAllEquipByType(content.EquipmentType);
    }

    /// <summary>
    /// Resolves an owned equipment id to its item and then to the item's type list; an unknown id
    /// gives an empty list.
    /// </summary>
    public List<EquipmentDataModel> GetAllEquipByType(int keyData)
    {
        if (!dicEquipDataById.ContainsKey(keyData))
        {
            return new List<EquipmentDataModel>();
        }

        var dataSaved = dicEquipDataById[keyData];
        return GetAllEquipByType(dataSaved);
    }

    /// <summary>
    /// Looks further only when fewer than 6 slots are listed; otherwise it returns false. Because
    /// &amp;&amp; binds tighter than ||, the result is true if any of gloves, boots, backpack,
    /// necklace or armor has an owned item no hero wears while the selected hero wears nothing of
    /// that type. Example: 5 slots listed, two gloves owned, one worn by another hero, none by the
    /// selected hero, gives true.
    /// </summary>
    public bool IsEmtpyEquipedItem()
    {
        int totalEquip = 6;
        bool isEmptyEquipedItem = false;
        if (GetsEquiped().Count < totalEquip)
        {
            return !IsEmptyItem(EquipmentType.Gloves) && !IsEquipItem(EquipmentType.Gloves) || !IsEmptyItem(EquipmentType.Boots) && !IsEquipItem(EquipmentType.Boots) || !IsEmptyItem(EquipmentType.Backpack) && !IsEquipItem(EquipmentType.Backpack) || !IsEmptyItem(EquipmentType.Necklace) && !IsEquipItem(EquipmentType.Necklace) || !IsEmptyItem(EquipmentType.Armor) && !IsEquipItem(EquipmentType.Armor);
        }

        return isEmptyEquipedItem;
    }

    /// <summary>
    /// Counts the owned items of the type that no hero wears. Returns true when there are none,
    /// including when the type has no entry at all.
    /// </summary>
    bool IsEmptyItem(EquipmentType type)
    {
        if (!equipDataByType.ContainsKey(type))
        {
            return true;
        }

        int numberEquiped = equipDataByType[type].Count;


        if (equipDataByType[type].Count > 0)
        {
            foreach (var equipDataModel in equipDataByType[type])
            {
                if (IsEquipByAnyChar(equipDataModel))
                    numberEquiped--;
            }
        }

        return numberEquiped <= 0;
    }

    /// <summary>
    /// True when any slot of the selected hero holds an item whose content type matches.
    /// </summary>
    bool IsEquipItem(EquipmentType type)
    {
        EquipmentType GetEquipmentType(EquipmentDataModel equipDataModel)
        {
            return content.GetEquipmentData(equipDataModel.ingame_id).EquipmentType;
        }

        var findEquip = GetsEquiped().Find(x => GetEquipmentType(x) == type);
        if (findEquip != null)
        {
            return true;
        }

        return false;
    }

    public EquipmentSaveData AddNewWeapon(int id, int rarityId = 1)
    {
        return null;
    }

    public void SetIdWeapon(EquipmentDataModel data)
    {
    }
}
