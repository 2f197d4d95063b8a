/*
 * Asset that groups CoinDropableData records into one serialized list.
 */
using System.Collections.Generic;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Core
{
    public class CoinDropableCollectionData : ScriptableObject
    {
        [field: SerializeField]
        public List<CoinDropableData> CoinDropableDatas { get; set; }
    }
}
