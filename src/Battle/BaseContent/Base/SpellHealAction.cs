/*
 * A heal spell action that stores the followingBuffs integer sequence by reference through
 * SetFollowingBuffs; its ExecuteAction override does nothing.
 */
using System.Collections.Generic;
using CombatSystem.Core;

namespace CombatSystem.Content {
    public class SpellHealAction : BaseSpellAction {
        private IEnumerable<int> followingBuffs;

        public void SetFollowingBuffs(IEnumerable<int> followingBuffs) {
            this.followingBuffs = followingBuffs;
        }


        public override void ExecuteAction(ISpellActionParameter parameter) {
        }
    }
}
