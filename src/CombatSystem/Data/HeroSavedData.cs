/*
 * Two save records for a character. CharacterSavedData keeps level, unlock state, rarity and the
 * equipped weapon key in its own serialized fields under a save code. CharacterSavedServerData
 * reads level, unlock state and rarity from cached server hero data, found by hero id. Unlocking
 * either record adds a new weapon to the inventory from a default weapon id, stores that weapon's
 * KeySave as the equipped weapon, and then saves through LocalSaveManager.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CombatSystem.Data
{
    [System.Serializable]
    public class CharacterSavedData : ICharacterSaveData
    {
        /// <summary>
        /// savedCode is what GetKey returns, and only the constructor sets it.
        /// </summary>
        [SerializeField] string savedCode;
        [SerializeField] int level;
        [SerializeField] bool isUnlock;
        [SerializeField] int rarityId;
        [SerializeField] string idWeaponEquip;

        public int Level { get => level; set => level = value; }
        public bool IsUnlock { get => isUnlock; set => isUnlock = value; }
        public int RarityID { get => rarityId; set => rarityId = value; }
        public string IdWeaponEquips { get => idWeaponEquip; set => idWeaponEquip = value; }

        public CharacterSavedData(string savedCode, int level, bool isUnlock, int rarityID)
        {
            this.savedCode = savedCode;
            this.Level = level;
            this.IsUnlock = isUnlock;
            this.RarityID = rarityID;
            // The record starts with no weapon equipped; Unlock fills this field.
            idWeaponEquip = string.Empty;
        }

        public void SaveData()
        {
            LocalSaveManager.GetInstance().Save(this);
        }

        public string GetKey()
        {
            return savedCode;
        }

        public void Unlock(ICharacterData data)
        {

            Unlock(data.DefaultWeaponId);
        }

        /// <summary>
        /// The order matters: the weapon is created first so that its KeySave is stored before the
        /// record is saved.
        /// </summary>
        public void Unlock(int equipDefaultId)
        {
            isUnlock = true;

            EquipmentSaveData newSaveData = UserInventoryManager.Instance.EquipInventoryData.AddNewWeapon(equipDefaultId, 1);
            idWeaponEquip = newSaveData.KeySave;
            SaveData();

        }

    }

    [System.Serializable]
    public class CharacterSavedServerData : ICharacterSaveData
    {
        [SerializeField] int level;
        [SerializeField] bool isUnlock;
        [SerializeField] int rarityId;
        [SerializeField] string idWeaponEquip;

        /// <summary>
        /// Hero id used to find this character's entry among the cached server heroes.
        /// </summary>
        private int key;
        Dictionary<int, HeroInfoViewModel> DicHeroDataModel => APIManager.Data.VmListHero.DictCachedHero;
        /// <summary>
        /// Scans the whole cached dictionary on every read, matching HeroData.id rather than the
        /// dictionary key; the result is null when the hero is not cached.
        /// </summary>
        HeroDataModel heroDataModel => DicHeroDataModel.Where( x=> x.Value.HeroData.id == key).Select(x=>x.Value.HeroData).FirstOrDefault();
        /// <summary>
        /// Getters read the server data and fall back to 1 when the hero is not cached. Setters
        /// write local fields that these getters never read, so a value that is set does not come
        /// back from the getter.
        /// </summary>
        public int Level { get { if (heroDataModel != null) return heroDataModel.level; return 1; } set => level = value; }
        /// <summary>
        /// Counts as unlocked exactly when the hero appears in the cache; the isUnlock field has no
        /// effect here.
        /// </summary>
        public bool IsUnlock { get { return heroDataModel != null; } set => isUnlock = value; }
        public int RarityID { get { if (heroDataModel != null) return heroDataModel.rarity; return 1; } set => rarityId = value; }
        public string IdWeaponEquips { get => idWeaponEquip; set => idWeaponEquip = value; }
        


        public CharacterSavedServerData(int key)
        {
            this.key = key;
        }


        public void SaveData()
        {
            LocalSaveManager.GetInstance().Save(this);
        }

        /// <summary>
        /// Returns an empty key, unlike the local record, which returns its saved code.
        /// </summary>
        public string GetKey()
        {
            return string.Empty;
        }

        public void Unlock(ICharacterData data)
        {

            Unlock(data.DefaultWeaponId);
        }

        /// <summary>
        /// Sets isUnlock, which the IsUnlock getter does not read. The new weapon's key goes into
        /// idWeaponEquip, which IdWeaponEquips returns.
        /// </summary>
        public void Unlock(int equipDefaultId)
        {
            isUnlock = true;

            EquipmentSaveData newSaveData = UserInventoryManager.Instance.EquipInventoryData.AddNewWeapon(equipDefaultId, 1);
            idWeaponEquip = newSaveData.KeySave;
            SaveData();

        }

    }



}
