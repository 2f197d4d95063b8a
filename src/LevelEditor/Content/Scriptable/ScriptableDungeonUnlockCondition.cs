/*
 * An abstract asset base for rules that decide whether a dungeon is unlocked; each subclass
 * supplies the check and the reason shown when it fails.
 */
using System.Collections.Generic;
using LevelEditor.Core;
using UnityEngine;

namespace LevelEditor.Content.Scriptable
{
    public abstract class ScriptableDungeonUnlockCondition : ScriptableObject, IDungeonUnlockCondition
    {
        [field: SerializeField]
        public int ID { get; set; }
        
        public abstract string GetLockReason();
        
        /// <summary>
        /// Receives the dungeon and its play history, so a rule can look at earlier dungeon
        /// progress.
        /// </summary>
        public abstract bool ValidateCondition(IDungeonConfig dungeon, IEnumerable<IDungeonProgress> dungeonPlayHistory);
    }
}
