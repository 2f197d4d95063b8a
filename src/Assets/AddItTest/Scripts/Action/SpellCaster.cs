/*
 * Turns spell-joystick input into casts for the AttackableUnit on the same GameObject. A press
 * picks the spell in a slot and clears the stored direction. Drags write the stick vector into
 * currentSelectDirect and, for some spells, re-aim them live through HoldCastingSpell; release and
 * hold call Cast. Both cast paths use the same gate: the actor must allow the cast, auto-targeting
 * spells first look up and announce the nearest valid unit, and a refused cast during a forced
 * full reload posts a reloading text event instead.
 */
using System.Threading;
using CombatSystem.Content;
using CombatSystem.Core;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Assertions;

namespace CombatSystem.GamePlay
{
    /// <summary>
    /// RequireComponent guarantees that the GetComponent in Awake finds an AttackableUnit, so Actor
    /// is set before any input handler runs.
    /// </summary>
    [RequireComponent(typeof(AttackableUnit))]
    public class SpellCaster : MonoBehaviour, ISpellCaster
    {

        public IAttackableUnit Actor { get; private set; }

        private ISpell currentSpellToCast;

        private CancellationTokenSource cancelTokenSource;

        private void Awake()
        {
            Actor = GetComponent<AttackableUnit>();

            APIEventManager.Dispatcher.RegisterListener(EventID.CharacterDie, OnCharacterDie);

        }

        private void OnDestroy()
        {

            if (cancelTokenSource != null)
            {
                cancelTokenSource.Cancel();

            }

            // Paired with the RegisterListener in Awake, so the dispatcher stops calling
            // OnCharacterDie on a destroyed component.
            APIEventManager.Dispatcher.RemoveListener(EventID.CharacterDie, OnCharacterDie);

        }

        private void OnCharacterDie(object e)
        {
            var victim = ((ICharacterDieParameter)e).Victim;
            var character = Actor;
        }

        /// <summary>
        /// Starts every input sequence. An empty slot leaves currentSpellToCast null, which makes
        /// drag, release and hold return early until the next press.
        /// </summary>
        public void OnSpellJoyStickPressDown(byte slot)
        {
            currentSpellToCast = Actor.GetSpellBySlot(slot);

            // Cleared so that a press and release with no drag passes a zero stick vector rather
            // than the previous spell's direction.
            currentSelectDirect = Vector3.zero;

            if (currentSpellToCast == null) return;

            if (currentSpellToCast.SpellData.IsSupportHoldingLogic)
            {
                Debug.Log("trigger cast press down");
                TriggerCastSpell(currentSpellToCast);
            }
        }

        /// <summary>
        /// Only x and z are ever written, so y stays 0. Stick X maps to world x and stick Y to
        /// world z before the view correction at cast time.
        /// </summary>
        private Vector3 currentSelectDirect = Vector3.zero;
        public void OnSpellJoyStickDrag(Vector2 direct)
        {
            currentSelectDirect.x = direct.x;
            currentSelectDirect.z = direct.y;

            if (currentSpellToCast == null) return;

            // Live re-aiming is limited to the normal attack and to spells whose data supports
            // holding. Other spells only record the direction here for use on release.
            if (currentSpellToCast != Actor.NormalAttackSpell && !currentSpellToCast.SpellData.IsSupportHoldingLogic) return;

            TriggerChangeDirectSpell(currentSpellToCast);
        }

        public void OnSpellJoyStickPressUp(bool isInDeadZone)
        {
            if (currentSpellToCast == null) return;

            // A release inside the dead zone drops a non-hold spell uncast. Hold-supporting
            // spells, already cast once on press-down, cast again here.
            if (isInDeadZone && !currentSpellToCast.SpellData.IsSupportHoldingLogic) return;
            // Run casting
            TriggerCastSpell(currentSpellToCast);
        }

        /// <summary>
        /// Casts on every call with no holding or dead-zone check, unlike the drag and release
        /// paths.
        /// </summary>
        public void OnSpellJoyStickHold()
        {
            if (currentSpellToCast == null) return;

            TriggerCastSpell(currentSpellToCast);
        }

        private void TriggerCastSpell(ISpell spell)
        {
            // When CanCast refuses, nothing is cast, and the only feedback is the reload text
            // below.
            if (Actor.CanCast(spell))
            {
                IAttackableUnit foundTarget = null;

                Vector3 castDirect = currentSelectDirect;

                if (spell.SpellData.AutoFindTarget)
                {
                    foundTarget = AutoFindTarget(spell);
                    // Posted even when no unit is in range, so listeners can receive a null
                    // target.
                    APIEventManager.Dispatcher.PostEvent(EventID.AutoAimSelected, foundTarget);
                }

                // castDirect is the raw stick vector; GameHelper converts it to the current view
                // before the actor receives it.
                Actor.Cast(spell, foundTarget, GameHelper.ModifyDirectByCurrentView(castDirect));
            }
            else
            {
                if (spell.State == SpellState.Reload && spell.SpellData.ForceFullReload)
                {
                    // post event reload show spell
                    APIEventManager.Dispatcher.PostEvent(EventID.TriggerReloadText, new ReloadTextTriggerData(Actor, "reloading", Color.white));
                }
            }
        }

        /// <summary>
        /// Mirrors TriggerCastSpell step for step but calls HoldCastingSpell, which passes an
        /// updated aim instead of calling Cast.
        /// </summary>
        private void TriggerChangeDirectSpell(ISpell spell)
        {
            if (Actor.CanCast(spell))
            {
                IAttackableUnit foundTarget = null;

                Vector3 castDirect = currentSelectDirect;

                if (spell.SpellData.AutoFindTarget)
                {
                    foundTarget = AutoFindTarget(spell);
                    APIEventManager.Dispatcher.PostEvent(EventID.AutoAimSelected, foundTarget);
                }

                Actor.HoldCastingSpell(spell, foundTarget, GameHelper.ModifyDirectByCurrentView(castDirect));
                Debug.Log("cast spell");
            }
            else
            {
                if (spell.State == SpellState.Reload && spell.SpellData.ForceFullReload)
                {
                    // post event reload show spell
                    APIEventManager.Dispatcher.PostEvent(EventID.TriggerReloadText, new ReloadTextTriggerData(Actor, "reloading", Color.white));
                }
            }

        }

        private IAttackableUnit AutoFindTarget(ISpell spell)
        {
            var data = spell.SpellData;
            var actorPosition = spell.GetActorPosition();

            // Searches from the spell's actor position, filtering against the spell owner and
            // TargetFilterFlags, limited to CastRange, and passes the raycast flag through.
            return GameController.Instance.FindNearestUnit(actorPosition, new TargetFilterParameter(spell.Owner, data.TargetFilterFlags),
                    data.CastRange, data.UseRaycastFindTarget);
        }

        private Vector3? AutoFindCastDirect(ISpell spell, IAttackableUnit foundTarget)
        {
            var data = spell.SpellData;
            var actorPosition = spell.GetActorPosition();
            if (foundTarget != null)
            {
                return Vector3.Normalize(foundTarget.Position - actorPosition);
            }

            if (data.UseFaceDirectionDefault)
            {
                return spell.Owner.FaceDirection;
            }

            return null;
        }

    }
}
