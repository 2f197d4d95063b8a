/*
 * Abstract component base for death and hit feedback that holds an inspector-assigned graphic
 * object. Subclasses supply both callback-based and Task-based versions of each effect.
 */
using CombatSystem.Core;
using System;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public abstract class AVisualEffectFeedBack : MonoBehaviour, IVisualEffectFeedback
    {
        [SerializeField]
        private GraphicObject graphicObject;
        public IGraphicObject GraphicObject => graphicObject;

        public abstract void PlayDeathEffect(ICharacterDieParameter dieParameter, Action callback = null);

        public abstract System.Threading.Tasks.Task PlayDeathEffectAsync(ICharacterDieParameter dieParameter);

        public abstract void PlayHitEffect(Action callback = null);

        public abstract System.Threading.Tasks.Task PlayHitEffectAsync(IGraphicObject graphicObject);
    }
}
