/*
 * Queries over equipment configuration and the player's inventory and hero loadouts. Config comes
 * from `ContentManager`, inventory from `UserInventoryManager`, and hero loadouts from
 * `APIManager` data or a passed-in `HeroDataModel`. Compatibility between a weapon and a hero is
 * decided by attack type and the weapon's target-hero list, and `IsHighestEquip` uses this to look
 * for better items. Other methods turn equipped items into stat modifiers through
 * `CharacterDataHelper.CreateStatModifier`, count equipped items per set, sum rarity bonuses, and
 * report whether new items exist.
 */
using System.Collections.Generic;
using System.Linq;
using CombatSystem.Core;
using CombatSystem.Content;
using System;

namespace Helper
{
    public static class EquipmentDataHelper
    {
        /// <summary>
        /// Reads `ContentManager.Instance` on each access, so it always follows the current
        /// instance.
        /// </summary>
        private static ContentManager content => ContentManager.Instance;
        public static string GetIconPath(IEquipmentData equipment)
        {
            return $"Graphics/Weapons/{equipment.ID}";
        }
        public static bool HasPrimarySpell(IEquipmentData weaponData)
        {
            // -1 means the weapon has no primary spell; `HasOptionalSpell` uses the same
            // convention.
            return weaponData.PrimarySpellID != -1;
        }

        public static string GetEquipmentRarityVfx(this EquipmentSize size, EquipmentRarity rarity)
        {
            // The resource name is built from the enum names of size and rarity.
            return $"VFX_Equipment_{size}_{rarity}";
        }

        public static bool HasOptionalSpell(IEquipmentData weaponData)
        {
            return weaponData.OptionalSpellID != -1;
        }

        public static string GetModelName(IEquipmentGraphicData equipmentData)
        {
            return equipmentData.GraphicID.ToString();
        }

        public static bool HasAdditionalAnimatorLayer(IEquipmentData equipmentData)
        {
            return !string.IsNullOrEmpty(equipmentData.AdditionalAnimatorLayer);
        }
        
        public static bool IsDifAttackType(IEquipmentData equip, ICharacterData character)
        {
            // A null character is never treated as a mismatch, and a `Mixed` weapon suits any
            // attack type.
            if(character == null)
            {
                return false;
            }
            var attackType = equip.AttackType;
            var charAttack = character.AttackType;
            if(attackType == AttackType.Mixed)
            {
                return false;
            }
            return attackType != charAttack;
        }

        public static bool IsWeaponContainHero(IEquipmentData equip, ICharacterData character)
        {
            if(character == null)
            {
                // A null character, or an empty `TargetHeros` list, means the weapon fits any
                // hero.
                return true;
            }
            if(equip.TargetHeros.Length == 0)
            {
                return true;
            }
            return equip.TargetHeros.Contains(character.CharID);
        }

        public static bool IsMatchEquip(IEquipmentData equip, ICharacterData character)
        {
            // With a null character, both checks pass, so any equipment matches.
            return !IsDifAttackType(equip, character) && IsWeaponContainHero(equip, character);
        }

        public static bool IsHighestEquip()
        {
            var manager = ContentManager.Instance;
            var userInventory = UserInventoryManager.Instance.EquipInventoryData;
            var models = userInventory.EquipDataModels;
            var heroData = CharacterDataHelper.GetChooseCharacterData();
            // Returns true on the first item that is not equipped by another character, is either
            // not a weapon or a weapon matching the chosen hero, and is of the highest rarity. An
            // empty inventory gives false.
            foreach (var item in models)
            {
                if (!userInventory.IsEquipedByOtherCharacter(item))
                {
                    var data = manager.GetEquipmentData(item.ingame_id);
                    if(data.EquipmentType != EquipmentType.Weapon || IsMatchEquip(data, heroData))
                    {
                        if(userInventory.IsHighestRarity(item))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public static List<IStatModifier> GetEquipmentStatModifiers(IEquipmentData[] equipments)
        {
            List<IStatModifier> statModifierConfigs = new List<IStatModifier>();
            IStatAddedConfig config;
            // Null entries are skipped. `BonusStatIDs` and `BonusStatValues` are parallel arrays,
            // so each id needs a value at the same index and an existing config, because
            // `CreateStatModifier` reads `config.BaseStatID`.
            foreach (var item in equipments)
            {
                if (item != null)
                {
                    for (int i = 0; i < item.BonusStatIDs.Length; i++)
                    {
                        config = content.GetStatAddedConfig(item.BonusStatIDs[i]);
                        statModifierConfigs.Add(CharacterDataHelper.CreateStatModifier(config, item.BonusStatValues[i]));
                    }
                }
            }
            return statModifierConfigs;
        }
        
        public static IEquipmentData[] GetEquipmentDatas()
        {
            // Returns one config per equipped model, in the same order as the models.
            var models = UserInventoryManager.Instance.EquipInventoryData.GetsEquiped();
            var datas = new IEquipmentData[models.Count];
            for (int i = 0; i < datas.Length; i++)
            {
                datas[i] = content.GetEquipmentData(models[i].ingame_id);
            }
            return datas;
        }

        public static IEquipmentData[] GetEquipmentBasedHeroData(HeroDataModel heroData)
        {
            var models = UserInventoryManager.Instance.EquipInventoryData.GetEquippedBasedHero(heroData);
            var datas = new IEquipmentData[models.Count];
            for (int i = 0; i < datas.Length; i++)
            {
                datas[i] = content.GetEquipmentData(models[i].ingame_id);
            }
            return datas;
        }

        public static bool IsHaveNewEquipItem()
        {
            //tim xem co gi new ko
            var data = APIManager.Data.EquipmentViewModel.ListEquipmentDataModel.data;
            var isHaveNew = false;
            // Stops at the first equipment entry flagged as new.
            foreach (var item in data)
            {
                if (item.IsNew)
                {
                    isHaveNew = true;
                    break;
                }
            }
            return isHaveNew;
        }

        public static bool IsHaveNewGameItem()
        {
            var itemByItem = UserInventoryManager.Instance.UserInventory.DicItemByItem;
            var values = itemByItem.Values;
            bool isHaveNew = false;
            foreach (var item in values)
            {
                // Coin, gem and energy are excluded, and only items with a positive count and the
                // `isNew` flag count as new.
                if (IsSpecialGameItem(item.id))
                {
                    continue;
                }
                if(item.count > 0)
                {
                    if(item.isNew == true)
                    {
                        isHaveNew = true;
                        break;
                    }
                }
            }
            return isHaveNew;
        }

        private static bool IsSpecialGameItem(int id)
        {
            return id == ScriptableUserInventory.coinId
            || id == ScriptableUserInventory.gemId
            || id == ScriptableUserInventory.energyId;
        }

        public static bool IsHaveNewItem()
        {
            // Only equipment is checked; game items from `IsHaveNewGameItem` are not included.
            return IsHaveNewEquipItem();
        } 

        /// <summary>
        /// Tính tổng lượng bonus value của equip theo rarity
        /// </summary>
        public static float GetBonusRarity(int equipId, int rarityId)
        {
            // The sum is cumulative up to and including the given rarity. With entries for
            // rarities 1, 2 and 3 worth 5, 10 and 20, a `rarityId` of 2 gives 15.
            var totalRarityUpList = content.Storage.EquipRarityUpData[equipId];
            float totalBonus = 0;
            foreach (var item in totalRarityUpList)
            {
                if (item.RarityID <= rarityId)
                {
                    totalBonus += item.BaseValueBonus;
                }
            }
            return totalBonus;
        }
        public static EquipmentDataModel GetEquipModelByData(IEquipmentData data, HeroDataModel hero)
        {
            // Returns the equipment of the first hero slot whose `ingame_id` matches the config
            // `ID`, or null if no slot matches.
            return hero.equipped.Find(x => x.equipment.ingame_id == data.ID)?.equipment;
        }
        
        public static List<HeroEquipmentDataModel> GetHeroEquipDatas(HeroDataModel hero)
        {
            var datas = hero.equipped;
            return datas;
        }
        
        public static EquipmentDataModel GetItemEquip(HeroDataModel hero, EquipmentType type)
        {
            var datas = GetHeroEquipDatas(hero);
            // A null or empty loadout yields null. Otherwise the first slot whose config has the
            // requested type is returned.
            if(datas == null || datas.Count <= 0)
            {
                return null;
            }
            var item = datas.Find(x => CheckEquipmentType(x, type));
            return item?.equipment;
        }

        internal static bool CheckEquipmentType(HeroEquipmentDataModel data, EquipmentType type)
        {
            // A null slot or null equipment is logged as an error and treated as "not this type",
            // so searches skip it.
            if (data == null || data.equipment == null)
            {
                UnityEngine.Debug.LogError($"data = null or data.equipment = null");
                return false;
            }
            var itemData = ContentManager.Instance.GetEquipmentData(data.equipment.ingame_id);
            return itemData.EquipmentType == type;
        }

        public static Dictionary<int, int> GetNumberEquipSet()
        {
            Dictionary<int, int> dic = new Dictionary<int, int>();
            var equips = APIManager.Data.VmListHero.SelectedHero.HeroData.equipped;
            foreach (var item in equips)
            {
                if (item == null || item.equipment == null)
                {
                    UnityEngine.Debug.LogError($"item = null or item.equipment = null");
                    continue;
                }
                // Counts equipped items per set for the selected hero: three items in set 5 and
                // one in set 7 give {5: 3, 7: 1}. Null slots are logged and skipped.
                var setId = ContentManager.Instance.GetEquipmentData(item.equipment.ingame_id).SetID;
                if (dic.ContainsKey(setId))
                {
                    dic[setId] = dic[setId] + 1;
                }
                else
                {
                    dic.Add(setId, 1);
                }
            }
            return dic;
        }
        
        public static Dictionary<int, int> GetNumberEquipSetBasedHeroData(HeroDataModel heroData)
        {
            Dictionary<int, int> dic = new Dictionary<int, int>();
            var equips = heroData.equipped;
            for (int i = 0; i < equips.Count; i++)
            {
                var item = equips[i];
                if (item?.equipment == null)
                {
                    UnityEngine.Debug.LogError($"item = null or item.equipment = null");
                    continue;
                }
                // This is the same per-set count as `GetNumberEquipSet`, but for the hero passed
                // in.
                var setId = ContentManager.Instance.GetEquipmentData(item.equipment.ingame_id).SetID;
                if (dic.ContainsKey(setId))
                {
                    dic[setId] = dic[setId] + 1;
                }
                else
                {
                    dic.Add(setId, 1);
                }
            }
            return dic;
        }
    }
}
