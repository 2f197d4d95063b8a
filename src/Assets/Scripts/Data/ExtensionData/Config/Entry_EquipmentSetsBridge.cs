/*
 * Serializable save record for one owned equipment item: id, level, rarity id, a KeySave string
 * and an IsNew flag. Both constructors set IsNew to true.
 */
using CombatSystem.Content;
using UnityEngine;

using CombatSystem.Core;
using System;
using UnityEngine.Device;

namespace CombatSystem.Core
{
    #region storage_data
    [Serializable]
    public class EquipmentSaveData
    {
        public string KeySave;
        public int Id;
        public int Level;
        public int RarityId;
        public bool IsNew;

        public EquipmentSaveData(int id, int level, int rarityId)
        {
            this.Id = id;
            this.Level = level;
            this.RarityId = rarityId;
            IsNew = true;
        }
        /// <summary>
        /// Copies Id, Level and RarityId only. KeySave stays unset, and IsNew is reset to true
        /// rather than copied from the source.
        /// </summary>
        public EquipmentSaveData(EquipmentSaveData cloneData)
        {
            this.Id = cloneData.Id;
            this.Level = cloneData.Level;
            this.RarityId = cloneData.RarityId;
            IsNew = true;
        }

    }
    #endregion

}
