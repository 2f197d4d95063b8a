/*
 * Per-run player state in a dungeon: current floor, wave and level, power and character experience
 * earned, and the collected buff list. Values are read through getters and changed through the Set
 * methods and the buff add and remove calls, and Init prepares the session.
 */
using System.Collections.Generic;
using CombatSystem.Content;

namespace CombatSystem.Core
{
    public interface IDungeonPlayerSession
    {
        int CurrentDungeonFloor { get; }
        int CurrentWave { get; }
        void SetCurrentDungeonFloor(int floor);
        /// <summary>
        /// Exposed as a List, while additions and removals also have their own methods.
        /// </summary>
        List<IDungeonBuffConfig> CollectedBuffs { get; }
        int PowerReceived { get; }
        float CharacterExpEarned { get; }
        int CurrentLevel { get; }

        void SetPowerReceived(int value);
        void SetCharacterExpEarned(float value);
        void SetCurrentLevel(int value);
        void SetCurrentWave(int wave);
        void CleanCollectedBuff();
        IDungeonBuffConfig GetParentBuff(IDungeonBuffConfig childBuff);
        /// <summary>
        /// Adding takes the full config, while removal and lookup go by buff ID, each returning a
        /// bool.
        /// </summary>
        bool AddDungeonBuff(IDungeonBuffConfig buff);
        bool RemoveBuff(int buffID);
        bool HasBuff(int buffID);
        
        void Init();
    }
}
