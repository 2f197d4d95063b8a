/*
 * Plays a knock-up animation on the target unit's graphic by raising its GraphicHolder to a
 * configured height and dropping it back. Height and duration come from the effect's additional
 * data as whole numbers divided by 1000. A character-die listener stops the animation and resets
 * the graphic if the target dies mid-flight. Each trigger replaces any sequence still running.
 */
using System;
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Helper;
using DG.Tweening;
using UnityEngine;

namespace CombatSystem.Scripts
{
    public class KnockInAirborneBuffEffect : ABuffEffect
    {
        private float height;
        private float duration;
        private Sequence knockInAirborneSequence;
        
        public KnockInAirborneBuffEffect(IBuff buff, IAttackableUnit fromUnit, IAttackableUnit targetUnit, IBuffEffectData buffEffectData) : base(buff, fromUnit, targetUnit, buffEffectData)
        {
            // Stored values are in thousandths, so 1500 gives a height of 1.5 units.
            height = Convert.ToInt32(GameHelper.GetDataValueByName("height", BuffEffectData.AdditionalData)) / 1000f;
            // For example, 800 gives 0.8 seconds in total, which is 0.4 seconds up and 0.4 seconds
            // down.
            duration = Convert.ToInt32(GameHelper.GetDataValueByName("duration", BuffEffectData.AdditionalData)) / 1000f;
            APIEventManager.Dispatcher.RegisterListener(EventID.CharacterDie, OnCharacterDie);
        }

        ~KnockInAirborneBuffEffect()
        {
            APIEventManager.Dispatcher.RemoveListener(EventID.CharacterDie, OnCharacterDie);
        }

        public override void OnAdd()
        {
            base.OnAdd();
            APIEventManager.Dispatcher.RegisterListener(EventID.CharacterDie, OnCharacterDie);
        }

        public override void OnEnd()
        {
            base.OnEnd();
            APIEventManager.Dispatcher.RemoveListener(EventID.CharacterDie, OnCharacterDie);
        }
        
        public override BuffEffectType GetType()
        {
            return BuffEffectType.Knock;
        }

        public override void OnTrigger()
        {
            base.OnTrigger();
            DoKnockInAirborne(height, duration);
        }

        private void OnCharacterDie(object e)
        {
            ICharacterDieParameter dieParameter = (ICharacterDieParameter) e;
            // Deaths of any other unit are ignored.
            if (dieParameter.Victim != TargetUnit) return;
            InGameObject targetObject = dieParameter.Victim as InGameObject;
            if (knockInAirborneSequence != null && targetObject != null)
            {
                // Killing the sequence stops further movement, and the reset puts the graphic back
                // at rest instead of leaving it in mid-air.
                knockInAirborneSequence.Kill();
                targetObject.GraphicHolder.localPosition = Vector3.zero;
            }
        }
        
        private async void DoKnockInAirborne(float height, float duration)
        {
            InGameObject targetObject = TargetUnit as InGameObject;
            // The old sequence is killed first so two tweens never drive the same transform at
            // once.
            if (knockInAirborneSequence != null)
                knockInAirborneSequence.Kill();
            if (targetObject == null) return;
            knockInAirborneSequence = DOTween.Sequence();
            // The rise and the fall each take half the duration.
            knockInAirborneSequence.Append(targetObject.GraphicHolder.DOLocalMoveY(height, duration * 0.5f).SetEase(Ease.OutQuint));
            knockInAirborneSequence.Append(targetObject.GraphicHolder.DOLocalMoveY(0, duration * 0.5f).SetEase(Ease.OutQuint));
            // Both the completion and kill callbacks zero the position, so the graphic ends at
            // rest whether the sequence finishes or is interrupted.
            knockInAirborneSequence.OnComplete(() =>
            {
                if (targetObject != null) targetObject.GraphicHolder.localPosition = Vector3.zero;
            });
            knockInAirborneSequence.OnKill(() =>
            {
                if (targetObject != null) targetObject.GraphicHolder.localPosition = Vector3.zero;
            });
            
            knockInAirborneSequence.Play();
        }
    }
}
