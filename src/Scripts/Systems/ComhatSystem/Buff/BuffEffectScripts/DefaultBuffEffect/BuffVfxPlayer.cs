/*
 * Buff effect that plays a visual effect on its target each time it triggers, using an effect ID
 * taken from the effect data when the object is constructed.
 */
using CombatSystem.Core;
using CombatSystem.GamePlay;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class BuffVfxPlayer : ABuffEffect
    {
        private int vfxID;
        public BuffVfxPlayer(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit,
            IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
            // Cookie1 is truncated to an int, so 12.9 gives ID 12.
            vfxID = (int)BuffEffectData.Cookie1;
        }

        public override BuffEffectType GetType() => BuffEffectType.None;

        public override void OnTrigger()
        {
            base.OnTrigger();
            
            // Spawned at the target's position with identity rotation, credited to the source unit
            // and attached to the target.
            VfxManager.Instance.VisualizeVfx(
                vfxID: vfxID,
                position: TargetUnit.Position,
                rotation: Quaternion.identity,
                actor: FromUnit,
                projectile: null,
                attachObject: TargetUnit
            );
        }
    }
}
