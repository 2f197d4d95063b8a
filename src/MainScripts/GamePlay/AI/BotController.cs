/*
 * Unity component that links one attackable unit to its behavior tree and exposes, through
 * IBotController, the unit, its spells and the local character read from a shared variable. While
 * enabled, it listens for after-take-damage events. When a hit that was neither blocked nor missed
 * lands on its own unit, it sets a named bool on the BehaviorTree of the same GameObject so the
 * tree can react. State and CurrentDestination are plain settable values that tasks share.
 */
using BehaviorDesigner.Runtime;
using CombatSystem.Core;
using CombatSystem.Core.AI;
using UnityEngine;

namespace CombatSystem.GamePlay.AI
{
    public class BotController : MonoBehaviour, IBotController
    {
        [SerializeField] private AttackableUnitVariable localCharacterVariable;
        [SerializeField] private AttackableUnit attackableUnit;
        [SerializeField] private string takeDamageVariableName = "take_damage";
        
        
        private BehaviorTree behaviorTree;
        
        public IAttackableUnit ControllingUnit => attackableUnit;
        
        public BotState State { get; set; }
        public Vector3 CurrentDestination { get; set; }

        private void OnEnable()
        {
            // Registration here and removal in OnDisable are paired, so a disabled bot receives no
            // damage callbacks.
            APIEventManager.Dispatcher.RegisterListener(EventID.AfterTakeDamageEvent, OnTakeDamageEvent);
        }

        private void OnDisable()
        {
            APIEventManager.Dispatcher.RemoveListener(EventID.AfterTakeDamageEvent, OnTakeDamageEvent);
        }

        private void OnTakeDamageEvent(object e)
        {
            // Assumes every payload of this event is an IDamageInfo; any other type throws
            // InvalidCastException.
            var damageInfo = (IDamageInfo)e;
            if (damageInfo.IsBlocked || damageInfo.IsMissed)
            {
                return;
            }
            if (damageInfo.TargetUnit != ControllingUnit)
            {
                return;
            }
            // The tree is looked up on the first counted hit and cached; if the GameObject has
            // none, the variable is not set.
            if (!behaviorTree)
            {
                behaviorTree = GetComponent<BehaviorTree>();
            }

            // Nothing in this class sets the flag back to false.
            SharedBool param = true;
            behaviorTree?.SetVariable(takeDamageVariableName, param);
        }

        public ISpell GetSpellByID(int spellID)
        {
            return attackableUnit.GetSpellByID(spellID);
        }

        public ISpell GetSpellBySlot(byte slot)
        {
            return attackableUnit.GetSpellBySlot(slot);
        }

        public IAttackableUnit FindLocalCharacter()
        {
            return localCharacterVariable.Value;
        }
    }
}
