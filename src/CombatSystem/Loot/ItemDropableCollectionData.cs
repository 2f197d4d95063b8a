/*
 * Asset holding a list of item drop data entries, editable in the Unity inspector.
 */
using System.Collections.Generic;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Core
{
    public class ItemDropableCollectionData : ScriptableObject
    {
        [field: SerializeField] public List<ItemDropableData> ItemDropableDatas { get; set; }
    }
}
