/*
 * Holds one dungeon run's progress: the collected buffs plus counters for power, experience,
 * level, floor and wave. The counters sit in SafeInt and SafeFloat wrappers behind the base class
 * properties. Buffs are kept in a serialized list of scriptable configs. AddDungeonBuff rejects
 * duplicates and replaces a parent buff that is already held, using HasBuff and RemoveBuff, which
 * search the interface view of that list.
 */
namespace CombatSystem.GamePlay
{
    using System.Collections.Generic;
    using System.Linq;
    using CombatSystem.Content.Scriptable;
    using CombatSystem.Core;
    using Med.SafeValue;
    using UnityEngine;

    public class NormalDungeonPlayerSession : ADungeonPlayerSession
    {
        /// <summary>
        /// Only ScriptableDungeonBuffConfig instances can be stored; any other IDungeonBuffConfig
        /// becomes null through the as casts.
        /// </summary>
        [SerializeField] List<ScriptableDungeonBuffConfig> collectedBuffs = new List<ScriptableDungeonBuffConfig>();
        public override List<IDungeonBuffConfig> CollectedBuffs
        {
            get
            {
                // Builds a new list on every read, so adding to or removing from the returned list
                // does not change the stored buffs.
                return collectedBuffs.Select(buff => buff as IDungeonBuffConfig).ToList();
            }
            protected set
            {
                collectedBuffs = value.Select(buff => buff as ScriptableDungeonBuffConfig).ToList();
            }
        }

        protected SafeInt powerReceived;

        public override int PowerReceived
        {
            get
            {
                return powerReceived.Value;
            }
            protected set
            {
                powerReceived.Value = value;
            }
        }

        protected SafeFloat characterExpEarned;

        public override float CharacterExpEarned
        {
            get
            {
                return characterExpEarned.Value;
            }
            protected set
            {
                characterExpEarned.Value = value;
            }
        }

        protected SafeInt currentLevel;

        public override int CurrentLevel
        {
            get
            {
                return currentLevel.Value;
            }
            protected set
            {
                currentLevel.Value = value;
            }
        }

        protected SafeInt currentDungeonFloor;

        public override int CurrentDungeonFloor
        {
            get
            {
                return currentDungeonFloor.Value;
            }
            protected set
            {
                currentDungeonFloor.Value = value;
            }
        }
        protected SafeInt currentWave;

        public override int CurrentWave
        {
            get
            {
                return currentWave.Value;
            }
            protected set
            {
                currentWave.Value = value;
            }
        }

        public override bool AddDungeonBuff(IDungeonBuffConfig buff)
        {
            // A buff id can be held only once; adding it a second time returns false and changes
            // nothing.
            if (HasBuff(buff.BuffID)) return false;

            // A ParentBuffID of -1 means the buff has no parent. Otherwise the held parent is
            // replaced: holding buff 10 and adding buff 11, whose parent is 10, leaves only 11.
            if (buff.ParentBuffID != -1 && HasBuff(buff.ParentBuffID))
            {
                RemoveBuff(buff.ParentBuffID);
            }

            collectedBuffs.Add(buff as ScriptableDungeonBuffConfig);
            return true;
        }

        public override void CleanCollectedBuff()
        {
            collectedBuffs.Clear();
        }

        public override IDungeonBuffConfig GetParentBuff(IDungeonBuffConfig childBuff)
        {
            // Returns the first held buff whose id equals the child's ParentBuffID, or null if
            // none is held.
            foreach (var b in CollectedBuffs)
            {
                if (b.BuffID == childBuff.ParentBuffID)
                {
                    return b;
                }
            }
            return null;
        }

        public override bool HasBuff(int buffID)
        {
            foreach (var b in CollectedBuffs)
            {
                if (b.BuffID == buffID)
                {
                    return true;
                }
            }
            return false;
        }

        public override bool RemoveBuff(int buffID)
        {
            // The loop runs over the copy from CollectedBuffs, so removing from the stored list
            // inside it is allowed. Only the first matching entry is removed.
            foreach (var b in CollectedBuffs)
            {
                if (b.BuffID == buffID)
                {
                    collectedBuffs.Remove(b as ScriptableDungeonBuffConfig);
                    return true;
                }
            }
            return false;
        }
    }
}
