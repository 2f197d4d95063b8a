/*
 * Serializable achievement record for IAchivementData. Each auto-property's backing field is
 * marked SerializeField, so Unity stores the values in assets such as AchivementCollectionData's
 * list, which has no serialized properties of its own beyond that list.
 */
using CombatSystem.Content;
using System;
using UnityEngine;

namespace CombatSystem.Core
{
    [Serializable]
    public class AchivementData : IAchivementData
    {
        #region IAchivementData
        [field: SerializeField] public int Key { get; set; }
        [field: SerializeField] public string Id { get; set; }
        [field: SerializeField] public AchivementType AchivementType { get; set; }
        [field: SerializeField] public string Description { get; set; }
        [field: SerializeField] public int RewardId { get; set; }
        [field: SerializeField] public int RewardAmount { get; set; }
        [field: SerializeField] public int AchivementPoint { get; set; }
        [field:SerializeField] public int IdOrder { get; set; }


        #endregion
    }
}
