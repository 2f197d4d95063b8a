/*
 * Default animation hook that does nothing and never invokes the callback.
 */
using System;
using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class TextFloaterAnimation : MonoBehaviour
    {
        public virtual void Animate(Action onFinishedCallback = null)
        {
        }
    }
}
