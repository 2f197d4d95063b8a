/*
 * ScriptableObject holding the serialized list of AchivementData entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CombatSystem.Core
{

    public class AchivementCollectionData : ScriptableObject
    {
        [field: SerializeField] public List<AchivementData> AchivementDatas { get; set; }
    }
}
