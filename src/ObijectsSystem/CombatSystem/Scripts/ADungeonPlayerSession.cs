/*
 * Abstract base for the player's dungeon session. Subclasses own the storage behind the progress
 * counters (power received, experience earned, level, wave and floor) and implement buff
 * collection, lookup and removal. Each virtual setter writes through the abstract property's
 * protected setter, so an override of a setter or of the property is still used by callers and by
 * Init.
 */
using System.Collections.Generic;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public abstract class ADungeonPlayerSession : MonoBehaviour, IDungeonPlayerSession
    {
        public abstract List<IDungeonBuffConfig> CollectedBuffs { get; protected set; }

        public abstract int PowerReceived { get; protected set; }
        
        public abstract float CharacterExpEarned { get; protected set; }

        public abstract int CurrentLevel { get; protected set; }

        public abstract int CurrentWave { get; protected set; }

        public abstract int CurrentDungeonFloor { get; protected set; }

        public abstract bool AddDungeonBuff(IDungeonBuffConfig buff);

        public abstract void CleanCollectedBuff();

        public abstract IDungeonBuffConfig GetParentBuff(IDungeonBuffConfig childBuff);

        public abstract bool HasBuff(int buffID);

        public abstract bool RemoveBuff(int buffID);
        
        public virtual void SetCharacterExpEarned(float value)
        {
            CharacterExpEarned = value;
        }

        public virtual void SetCurrentDungeonFloor(int floor)
        {
            CurrentDungeonFloor = floor;
        }

        public virtual void SetCurrentLevel(int value)
        {
            CurrentLevel = value;
        }

        public virtual void SetPowerReceived(int value)
        {
            PowerReceived = value;
        }
        
        public virtual void SetCurrentWave(int wave)
        {
            CurrentWave = wave;
        }

        /// <summary>
        /// Resets only the wave to 0, and does it through the virtual SetCurrentWave so subclass
        /// overrides run. Level, floor, power, experience and buffs keep their values.
        /// </summary>
        public void Init()
        {
            SetCurrentWave(0);
        }
    }
}
