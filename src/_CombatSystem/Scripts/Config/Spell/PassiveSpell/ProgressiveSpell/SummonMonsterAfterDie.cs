/*
 * Spawns monsters beside the owner after the owner dies. LoadAdditionalData reads the monster id,
 * count, level, level mode and spawn range. While the spell is active, a death listener checks
 * that the victim is the owner. After a short delay it posts one SpawnMonster event per monster,
 * alternating sides along the owner's right axis.
 */
using System;
using CombatSystem.Content;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class SpawnMonsterAfterDie : PassiveSpell
    {
        /// <summary>
        /// Filled only by LoadAdditionalData; the setters are private.
        /// </summary>
        public int MonsterId { get; private set; }
        public int MonsterCount { get; private set; }
        public int MonsterLevel { get; private set; }
        public bool UseCurrentDungeonMonsterLevel { get; private set; }
        public float MonsterSpawnRange { get; private set; }

        public SpawnMonsterAfterDie(IAttackableUnit owner, ISpellData data,
            IEquipment equipment = null) : base(owner, data, equipment)
        {
        }

        public override void Active()
        {
            base.Active();
            APIEventManager.Dispatcher.RegisterListener(EventID.CharacterDie,
                OnCharacterDie);
        }

        public override void Disable()
        {
            base.Disable();
            APIEventManager.Dispatcher.RemoveListener(EventID.CharacterDie,
                OnCharacterDie);
        }

        protected override void LoadAdditionalData(ISpellData data)
        {
            MonsterId = Convert.ToInt32(GameHelper.GetDataValueByName("monster_id",
                data.AdditionalDatas));
            MonsterCount = Convert.ToInt32(GameHelper.GetDataValueByName("monster_count",
                data.AdditionalDatas));
            MonsterLevel = Convert.ToInt32(GameHelper.GetDataValueByName("monster_level",
                data.AdditionalDatas));
            UseCurrentDungeonMonsterLevel =
                Convert.ToBoolean(GameHelper.GetDataValueByName(
                    "use_current_dungeon_monster_level",
                    data.AdditionalDatas));
            // Range is stored in thousandths; example: 1500 becomes 1.5 units.
            MonsterSpawnRange =
                Convert.ToInt32(GameHelper.GetDataValueByName("monster_spawn_range",
                    data.AdditionalDatas)) / 1000f;
        }

        /// <summary>
        /// Every character death reaches this handler, so it returns unless the victim is this
        /// spell's owner.
        /// </summary>
        private void OnCharacterDie(object e)
        {
            if (((ICharacterDieParameter)e).Victim != Owner)
            {
                return;
            }

            // The level is made non-negative with Mathf.Abs before the uint cast, so -5 becomes 5.
            CreateMonsters(MonsterId, MonsterCount, (uint)Mathf.Abs(MonsterLevel), UseCurrentDungeonMonsterLevel);
        }

        private async void CreateMonsters(
            int monsterId,
            int monsterCount,
            uint monsterLevel,
            bool useCurrentDungeonLevel
        )
        {
            // A count of 0 returns before waiting; a negative count also spawns nothing because
            // the loop never runs.
            if (monsterCount == 0)
            {
                return;
            }

            // Waits 300 ms on FixedUpdate timing without ignoring time scale, so slowed time
            // lengthens the wait.
            await UniTask.Delay(300, false, PlayerLoopTiming.FixedUpdate);

            // Position and facing are read after the delay, not at the moment of death.
            var originPos = Owner.Position;
            var direction = Owner.GraphicHolder.right;
            var odd = 1;
            // The side flips each step; example: 3 monsters with range 2 land at +2, -2 and +2
            // along the right axis, so the first and third share a spot.
            for (var i = 0; i < monsterCount; i++)
            {
                var pos = originPos + direction * MonsterSpawnRange * odd;
                TriggerSpawnMonster(monsterId, pos,
                    monsterLevel, useCurrentDungeonLevel, originPos);
                odd *= -1;
            }
        }

        /// <summary>
        /// Spawning is left to whatever listens for the SpawnMonster event; the death position goes
        /// along as the origin.
        /// </summary>
        private void TriggerSpawnMonster(int monsterId, Vector3 position, uint monsterLevel,
            bool useCurrentDungeonLevel, Vector3 originPos)
        {
            APIEventManager.Dispatcher.PostEvent(EventID.SpawnMonster,
                new SpawnMonsterParameter(
                    monsterId,
                    position, monsterLevel,
                    useCurrentDungeonLevel,
                    originPos
                ));
        }
    }
}
