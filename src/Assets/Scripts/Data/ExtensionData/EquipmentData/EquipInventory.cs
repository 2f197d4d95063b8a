/*
 * EquipInventory wraps an IEquipmentData for the IEquipInventory interface.
 * EquipInventorySavedData is the serializable saved form of an inventory: a key, the owned
 * EquipmentSaveData records, six string slots for equipped ids, and a running counter.
 * AddEquipment looks up the item's default rarity through ContentManager and builds a level-1
 * record. It then appends the record and stamps it with a key derived from that counter.
 */
using System.Collections.Generic;
using UnityEngine;
using CombatSystem.Content.ModuleContent;
using System;
using CombatSystem.Content;

namespace CombatSystem.Core
{
    public class EquipInventory : IEquipInventory
    {
        public IEquipmentData Data { get; }

        public EquipInventory(IEquipmentData data)
        {
            this.Data = data;
        }


        public void Equip()
        {

        }

        public void Unequip()
        {

        }

        public void InitData(string id)
        {

        }


        public void SaveData()
        {

        }
    }
    [Serializable]
    public class EquipInventorySavedData
    {
        [SerializeField] private string keySave;
        [SerializeField] private List<EquipmentSaveData> saveEquips;
        [SerializeField] private List<string> idEquips;
        [SerializeField] private int count;

        public List<EquipmentSaveData> SaveEquips { get => saveEquips; set => saveEquips = value; }
        public List<string> IdEquips { get => idEquips; set => idEquips = value; }
        public int Count { get => count; set => count = value; }

        /// <summary>
        /// Fills IdEquips with six empty strings, so slot indexes 0 to 5 already exist before
        /// anything is equipped.
        /// </summary>
        public EquipInventorySavedData(string keySave)
        {
            this.keySave = keySave;
            SaveEquips = new List<EquipmentSaveData>();
            IdEquips = new List<string>();
            for (int i = 0; i < 6; i++)
            {
                IdEquips.Add(string.Empty);
            }
            Count = 0;
        }

        /// <summary>
        /// Rarity is the content data's rarity when the id is found, otherwise 1, and any
        /// rarityChange other than 1 overrides it. With content rarity 3, rarityChange 1 keeps 3
        /// and rarityChange 5 gives 5. Passing 1 cannot force rarity 1 on an item whose content
        /// rarity is higher.
        /// </summary>
        public EquipmentSaveData AddEquipment(int id, int rarityChange = 1)
        {

            IEquipmentData equipData = ContentManager.Instance.GetEquipmentData(id);
            int rarity = 1;
            if (equipData != null)
            {
                rarity = (int)equipData.Rarity;

            }

            if (rarityChange != 1)
            {
                rarity = rarityChange;
            }

            EquipmentSaveData data = new EquipmentSaveData(id, 1, rarity);

            this.saveEquips.Add(data);
            // The key uses Count before the increment: id 12 added while Count is 4 gets "12_4",
            // and Count becomes 5. As long as Count only grows, repeated ids still get distinct
            // keys.
            data.KeySave = string.Format("{0}_{1}", data.Id, Count);
            this.Count++;
            return data;
        }


        public string GetKey()
        {
            return this.keySave;
        }
    }
}
