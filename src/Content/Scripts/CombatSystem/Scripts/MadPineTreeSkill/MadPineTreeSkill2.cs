/*
 * Variant of the monster summon that spawns around the map center instead of the caster.
 * LoadAdditionalData precomputes two four-point patterns at MonsterSpawnRange from the center, one
 * on the axes and one on the diagonals. CreateMonsters alternates between the two patterns on
 * successive casts, using countSpawn. Four spawn events are posted per cast whatever MonsterCount
 * is, as long as it is not zero, and the right hand bone position is sent as the origin.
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
    public class MadPineTreeSkill2 : MadPineTreeSkill1
    {
        private Vector3[] posSpawn;
        private Vector3[] posSpawn1;
        private int countSpawn;
        public MadPineTreeSkill2(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
        }

        protected override void LoadAdditionalData(ISpellData data)
        {
            // The base call comes first so MonsterSpawnRange is loaded before the points are
            // built. The map size is read once here, so the points keep the size seen at load. For
            // example, Width 20, Height 30 and range 3 give a center of (10,0,15), axis points
            // (13,0,15), (10,0,18), (7,0,15) and (10,0,12), and diagonal points (13,0,18),
            // (7,0,12), (13,0,12) and (7,0,18).
            base.LoadAdditionalData(data);
            this.countSpawn = 0;
            this.posSpawn = new Vector3[4];
            var center = this.GetCenterPos();
            this.posSpawn[0] = center;
            this.posSpawn[0].x = center.x + this.MonsterSpawnRange;
            this.posSpawn[1] = center;
            this.posSpawn[1].z = center.z + this.MonsterSpawnRange;
            this.posSpawn[2] = center;
            this.posSpawn[2].x = center.x - this.MonsterSpawnRange;
            this.posSpawn[3] = center;
            this.posSpawn[3].z = center.z - this.MonsterSpawnRange;
            this.posSpawn1 = new Vector3[4];
            this.posSpawn1[0] = center;
            this.posSpawn1[0].x = center.x + this.MonsterSpawnRange;
            this.posSpawn1[0].z = center.z + this.MonsterSpawnRange;
            this.posSpawn1[1] = center;
            this.posSpawn1[1].x = center.x - this.MonsterSpawnRange;
            this.posSpawn1[1].z = center.z - this.MonsterSpawnRange;
            this.posSpawn1[2] = center;
            this.posSpawn1[2].x = center.x + this.MonsterSpawnRange;
            this.posSpawn1[2].z = center.z - this.MonsterSpawnRange;
            this.posSpawn1[3] = center;
            this.posSpawn1[3].x = center.x - this.MonsterSpawnRange;
            this.posSpawn1[3].z = center.z + this.MonsterSpawnRange;
        }

        protected override void CreateMonsters(
          int monsterId,
          int monsterCount,
          uint monsterLevel,
          bool useCurrentDungeonLevel)
        {
            if (monsterCount == 0)
                return;
            Vector3 worldPos = this.Owner.BoneManager.GetBone("RightHand").position;
            // An even countSpawn selects the axis pattern and an odd one the diagonal pattern, so
            // casts alternate between the two.
            Vector3[] vector3Array = this.countSpawn % 2 == 0 ? this.posSpawn : this.posSpawn1;
            foreach (Vector3 pos in vector3Array)
                this.TriggerSpawnMonster(monsterId, pos, monsterLevel, useCurrentDungeonLevel, worldPos);
            ++this.countSpawn;
        }

        private Vector3 GetCenterPos()
        {
            float width = GameController.Instance.GameMapHandler.BuiltMapData.LevelSceneData.Width;
            float height = GameController.Instance.GameMapHandler.BuiltMapData.LevelSceneData.Height;
            return new Vector3(width / 2f, 0.0f, height / 2f);
        }
    }
}
