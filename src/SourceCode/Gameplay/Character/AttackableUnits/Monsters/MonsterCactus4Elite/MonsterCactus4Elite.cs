/*
 * Runs a two-stage death for this monster. The first Die call cancels the current spell, plays the
 * death effect, waits 200 ms and casts a configured blow skill. The actual death steps (event,
 * colliders off, die animation and VFX) run only on a Die call made while IsBlown is true. Init
 * clears both flags, so a reused unit starts over.
 */
using CombatSystem.Core;

using Cysharp.Threading.Tasks;
using Helper;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class MonsterCactus4Elite : AttackableUnit {

        [SerializeField]
        private int blowSkillId;

        public bool IsBlown {
            get; set;
        }

        /// <summary>
        /// Set on the first Die call, so the blow skill is cast at most once per Init.
        /// </summary>
        private bool isBlowCasted;

        public override void Init(Vector3 position, Quaternion rotation, object additionalData) {
            IsBlown = false;
            isBlowCasted = false;
            base.Init(position, rotation, additionalData);
        }

        public override async void Die(ICharacterDieParameter dieParameter) {

            if (!isBlowCasted) {

                isBlowCasted = true;

                CancelCurrentSpell();

                if (this.VisualEffectFeedback != null) await this.VisualEffectFeedback.PlayDeathEffectAsync(dieParameter);

                await UniTask.Delay(200);

                CastBlowSkill();
            }

            // Until IsBlown is true the unit stays alive after the blow; IsDead keeps the death
            // steps from running twice.
            if (!IsBlown) return;
            if (IsDead || IsUndying) return;
            IsDead = true;
            APIEventManager.Dispatcher.PostEvent(EventID.CharacterDie, dieParameter);
            StopMovement();
            StopDashing();
            ColliderController.SetAllColliderActive(false);
            CharacterBuff?.ProcessEvents(BuffEventType.OnCharacterDie);
            PlayDieSfx();
            AnimationController?.ResetTriggerAnimation(AnimationStates.hit.ToString());
            PlayAnimation(AnimationStates.die.ToString(), 1);
            if (CharacterDataHelper.HasDieVfx(CharData))
            {
                VfxManager.Instance.VisualizeVfx(CharData.DieVfxID, Position, Quaternion.identity, this);
            }
        }


        private void CastBlowSkill() {

            var blowSkill = GetSpellByID(blowSkillId);

            this.Cast(blowSkill, null, Vector3.zero);
        }
    }
}
