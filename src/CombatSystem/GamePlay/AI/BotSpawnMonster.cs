/*
 * Asks the game to spawn monsters around the controlled unit by posting one SpawnMonster event per
 * monster. The actual spawning is done by whatever listens for that event. Each event carries the
 * monster ID, a random position near the unit, the level settings and the unit's position as
 * origin. With runOnceOnly set, only the first update posts events.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using CombatSystem.Content;
using UnityEngine;

namespace CombatSystem.GamePlay.AI
{
    public class BotSpawnMonster : BaseBotAction
    {
        public SharedInt    spawnMonsterId;
        public SharedInt    monsterCount;
        public SharedUInt   monsterLevel;
        public SharedBool   useCurrentDungeonLevel;
        public SharedBool   runOnceOnly;

        public SharedFloat spawnRange;
        
        private bool isExecuted;
        
        public override TaskStatus OnUpdate()
        {
            // isExecuted is never reset here. Without runOnceOnly, every update spawns a new
            // batch.
            if (isExecuted && runOnceOnly.Value) return TaskStatus.Success;
            isExecuted = true;
            
            CreateMonsters(spawnMonsterId.Value, monsterCount.Value);
            return TaskStatus.Success;
        }

        void CreateMonsters(int monsterId, int monsterCount)
        {
            // A count of zero returns here. A negative count skips the loop, so it also spawns
            // nothing.
            if (monsterCount == 0) return;
            
            Vector3 spawnCenter = BotCharacter.ControllingUnit.Position;
            
            for (int i = 0; i < monsterCount; i++)
            {
                // The two-argument Vector3 constructor sets only x and y and leaves z at 0, so the
                // offset lies in the XY plane. For example, spawnRange 2 can give (1.5, -0.7, 0).
                var randomPosOffset = new Vector3(Random.Range(-spawnRange.Value, spawnRange.Value), Random.Range(-spawnRange.Value, spawnRange.Value));
                var spawnPosition   = spawnCenter + randomPosOffset;

                TriggerSpawnMonster(monsterId, spawnPosition, spawnCenter);
            }
        }
        
        void TriggerSpawnMonster(int monsterId, Vector3 position, Vector3 originPos)
        {
            APIEventManager.Dispatcher.PostEvent(EventID.SpawnMonster, 
                new SpawnMonsterParameter(monsterId, 
                    position, 
                    monsterLevel.Value, 
                    useCurrentDungeonLevel.Value,
                    originPos));
        }
    }
}
