/*
 * No-op defaults for resizing and enabling colliders; a method a subclass does not override does
 * nothing.
 */
using CombatSystem.Core;

using LibCommon;

using Scripts.Configs;

using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class BaseColliderController : MonoBehaviour, IColliderController
    {
        public virtual void SetColliderRadius(float value)
        {
        }

        public virtual void SetAllColliderActive(bool value)
        {
        }
    }
}
