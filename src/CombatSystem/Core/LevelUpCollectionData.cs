/*
 * Asset that groups LevelUpData entries into one serialized list for lookup elsewhere.
 */
using System.Collections.Generic;
using CombatSystem.Core;
using UnityEngine;
using CombatSystem.GamePlay;

namespace CombatSystem.Core
{
    public class LevelUpCollectionData : ScriptableObject
    {
        [field: SerializeField]
        public List<LevelUpData> LevelUpDatas { get; set; }
    }

}
