/*
 * Keeps the caster turned toward the local player while the spell is casting. On each casting
 * update it sets both the cast direction and the owner's yaw. It stops steering once the cast is
 * interrupted, or when no local player exists.
 */
using Cysharp.Threading.Tasks;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Helper;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class MadPineTreeSkill3 : Spell
    {
        public MadPineTreeSkill3(IAttackableUnit owner, ISpellData data, IEquipment equipment = null) : base(owner, data, equipment)
        {
        }

        protected override void CastingUpdate(float deltaTime)
        {
            base.CastingUpdate(deltaTime);
            if (this.interrupted == true)
            {
                return;
            }
            var target = GameController.Instance.GameControllerStates.LocalPlayer;
            if(target == null)
            {
                return;
            }
            var dir = target.Position - this.Owner.Position;
            var angle = Helper.GameHelper.Angle(dir);
            this.castInfo.CastDirection = dir;
            this.Owner.RotateTo(0, angle, 0, true);
        }
    }
}
