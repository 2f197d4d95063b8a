/*
 * Tracks a cooldown shared by buffs with the same group id. Elapsed time counts up from a restart,
 * and the group is ready once it reaches CooldownTime.
 */
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class GroupCooldownBuff : IGroupCooldownBuff, IUpdate
    {
        public int GroupCooldownID { get; protected set; }

        public float CooldownTime { get; protected set; }
        public float TimeRemaining { get; protected set; }

        public GroupCooldownBuff(int groupCooldownID, float cooldownTime)
        {
            GroupCooldownID = groupCooldownID;
            CooldownTime = cooldownTime;
            // Starting above CooldownTime makes a new group ready at once.
            TimeRemaining = CooldownTime + 1;
        }

        public void OnUpdate(float deltaTime)
        {
            // Grows by deltaTime times 1000. With CooldownTime 500 and deltaTime 0.1, it is ready
            // again five ticks after Restart.
            TimeRemaining += (deltaTime * 1000);
        }

        public bool IsAlreadyCooldown()
        {
            return TimeRemaining >= CooldownTime;
        }

        public void Restart()
        {
            // While cooling down this does nothing, so a running cooldown is never extended.
            if (IsAlreadyCooldown())
            {
                TimeRemaining = 0;
            }
        }
    }
}
