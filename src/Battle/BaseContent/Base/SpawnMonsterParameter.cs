/*
 * An immutable request to spawn a monster, set once by the constructor: the monster ID, the spawn
 * position, a level, a UseDungeonLevel flag and an origin position.
 */
using UnityEngine;
using CombatSystem.Core;

namespace CombatSystem.Content {
    public class SpawnMonsterParameter : ISpawnMonsterParameter {
        public int MonsterID { get; }
        public Vector3 Position { get; }
        /// <summary>
        /// Unsigned, so a negative level cannot be passed.
        /// </summary>
        public uint Level { get; }
        public bool UseDungeonLevel { get; }
        public Vector3 OriginPos { get; }

        public SpawnMonsterParameter(int monsterID, Vector3 position, uint level, bool useDungeonLevel, Vector3 originPos) {
            MonsterID = monsterID;
            Position = position;
            Level = level;
            UseDungeonLevel = useDungeonLevel;
            OriginPos = originPos;
        }
    }
}
