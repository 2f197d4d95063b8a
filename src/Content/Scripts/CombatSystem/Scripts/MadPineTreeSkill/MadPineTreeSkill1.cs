/*
 * Summons monsters near the caster when cast. LoadAdditionalData reads the monster id, count,
 * level, level mode and spawn range from named spell data, and OnSpellCast passes them to
 * CreateMonsters. Each spawn point is posted as a SpawnMonster event rather than spawned here.
 * Spawn points alternate in front of and behind the left hand bone and are pulled back inside the
 * map bounds.
 */
using Cysharp.Threading.Tasks;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using CombatSystem.GamePlay.Controls;
using Helper;
using Mirai.Scripts.Data.GameData;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class MadPineTreeSkill1 : Spell
    {
        public int MonsterId { get; private set; }
        public int MonsterCount { get; private set; }
        public int MonsterLevel { get; private set; }
        public bool UseCurrentDungeonMonsterLevel { get; private set; }
        public float MonsterSpawnRange { get; private set; }
        public MadPineTreeSkill1(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
        }

        protected override void LoadAdditionalData(ISpellData data)
        {
            MonsterId = System.Convert.ToInt32(CombatSystem.Scripts.GameHelper.GetDataValueByName("monster_id", data.AdditionalDatas));
            MonsterCount = System.Convert.ToInt32(CombatSystem.Scripts.GameHelper.GetDataValueByName("monster_count", data.AdditionalDatas));
            MonsterLevel = System.Convert.ToInt32(CombatSystem.Scripts.GameHelper.GetDataValueByName("monster_level", data.AdditionalDatas));
            UseCurrentDungeonMonsterLevel = System.Convert.ToBoolean(CombatSystem.Scripts.GameHelper.GetDataValueByName("use_current_dungeon_monster_level", data.AdditionalDatas));
            // The range is stored as an integer scaled by 1000, so 2500 gives 2.5.
            MonsterSpawnRange = System.Convert.ToInt32(CombatSystem.Scripts.GameHelper.GetDataValueByName("monster_spawn_range", data.AdditionalDatas))/1000f;
        }

        public override void OnSpellCast()
        {
            base.OnSpellCast();
            // The level is made positive with Abs before the uint cast, so -5 becomes 5 instead of
            // wrapping.
            CreateMonsters(MonsterId, MonsterCount, (uint)Mathf.Abs(MonsterLevel), UseCurrentDungeonMonsterLevel);
        }

        /// <summary>
        /// Virtual so subclasses can choose their own spawn points; a count of zero returns before
        /// any map or bone lookup.
        /// </summary>
        protected virtual void CreateMonsters(int monsterId, int monsterCount, uint monsterLevel, bool useCurrentDungeonLevel)
        {
            if (monsterCount == 0)
                return;
            var limit = GetLimitPos();
            var ownerPos = this.Owner.BoneManager.GetBone("LeftHand").position;
            var dir = Owner.GraphicHolder.forward;
            // sign flips after each spawn, so with range 2 the spawns go 2 ahead, 2 behind, 2
            // ahead and so on; counts above two reuse the same two points.
            var sign = 1;
            var k = 1.5f;
            for (var i = 0; i < monsterCount; ++i)
            {
                var pos = ownerPos + dir * MonsterSpawnRange * sign;
                // The map limit is taken as plus or minus Width on x and plus or minus Height on z
                // around the origin. A point past it is pulled back to 1.5 inside: with Width 20,
                // x of 23 gives 18.5 and x of -23 gives -18.5.
                if (Mathf.Abs(pos.x) > limit.x)
                {
                    if (pos.x > 0)
                    {
                        pos.x = limit.x - k;
                    }
                    else
                    {
                        pos.x = -limit.x + k;
                    }
                }
                if(Mathf.Abs(pos.z) > limit.z)
                {
                    if (pos.z > 0)
                    {
                        pos.z = limit.z - k;
                    }
                    else
                    {
                        pos.z = -limit.z + k;
                    }
                }
                TriggerSpawnMonster(monsterId, pos, monsterLevel, useCurrentDungeonLevel, ownerPos);
                sign *= -1;
            }
        }

        protected void TriggerSpawnMonster(int monsterId, Vector3 position, uint monsterLevel, bool useCurrentDungeonLevel, Vector3 originPos)
        {
            // The actual spawn is left to whatever listens for SpawnMonster; originPos carries the
            // hand position.
            APIEventManager.Dispatcher.PostEvent(EventID.SpawnMonster, new SpawnMonsterParameter(monsterId, position, monsterLevel, useCurrentDungeonLevel, originPos));
        }

        private Vector3 GetLimitPos()
        {
            // Width becomes x and Height becomes z, with y kept at 0.
            var w = GameController.Instance.GameMapHandler.BuiltMapData.LevelSceneData.Width;
            var l = GameController.Instance.GameMapHandler.BuiltMapData.LevelSceneData.Height;
            return new Vector3(w, 0, l);
        }
    }
}
