/*
 * A Behavior Designer conditional that succeeds when the local character is within a scaled cast
 * range of a spell chosen by slot or by ID. The target offset is taken once in OnStart, so
 * OnUpdate tests that snapshot.
 */
using BehaviorDesigner.Runtime.Tasks;
using CombatSystem.Core;
using UnityEngine;

namespace CombatSystem.GamePlay.AI
{
    public class CharacterIsInRangeOfSpell : BaseBotConditional
    {
        [SerializeField] private bool useSlot;
        [SerializeField] private int spellId;
        [SerializeField] private byte slot;

        /// <summary>
        /// Scales the spell's cast range; e.g. range 10 with 0.6 gives 6.
        /// </summary>
        [SerializeField] private float rangeModified = 0.6f;

        private ISpell spell;
        private IAttackableUnit mainCharacter;
        private Vector3 direct;

        public override void OnStart()
        {
            spell = useSlot ? BotCharacter.GetSpellBySlot(slot) : BotCharacter.GetSpellByID(spellId);
            mainCharacter = BotCharacter.FindLocalCharacter();
            if (mainCharacter != null)
            {
                direct = mainCharacter.Position - BotCharacter.ControllingUnit.Position;
            }
        }

        public override TaskStatus OnUpdate()
        {
            if (mainCharacter == null)
            {
                return TaskStatus.Failure;
            }

            // Squared test: range 6 gives 36, so a target 5 units away (25) succeeds, while one
            // exactly on the edge fails.
            if (Mathf.Pow(spell.GetCastRange() * rangeModified, 2) > direct.sqrMagnitude)
            {
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
}
