/*
 * Plays hit and death feedback for a graphic object, either as awaitable tasks or with an optional
 * completion callback.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace CombatSystem.Core
{
    public interface IVisualEffectFeedback
    {
        IGraphicObject GraphicObject { get; }
        Task PlayHitEffectAsync(IGraphicObject graphicObject);
        Task PlayDeathEffectAsync(ICharacterDieParameter dieParameter);
        /// <summary>
        /// The callback variants suit callers that cannot await, such as code outside an async
        /// method.
        /// </summary>
        void PlayHitEffect(System.Action callback = null);
        void PlayDeathEffect(ICharacterDieParameter dieParameter, System.Action callback = null);
    }
}
