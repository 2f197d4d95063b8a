/*
 * Behavior-tree action that sets IsHit when the controlled unit's current spell did not miss, and
 * always succeeds, even with no spell.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay.AI
{
    public class SetSharedBotAttackHit : BaseBotAction
    {
        public SharedBool IsHit;
        public override TaskStatus OnUpdate()
        {
            IAttackableUnit unit = BotCharacter.ControllingUnit;
            if (unit.CurrentSpell != null)
            {
                ISpell spell = unit.CurrentSpell;
                // One non-missing mode is enough; this task only ever writes true, never false.
                if (spell.IsProjectileMiss == false || spell.IsAoeMiss == false)
                    IsHit.Value = true;
            }
            return TaskStatus.Success;
        }

    }
}
