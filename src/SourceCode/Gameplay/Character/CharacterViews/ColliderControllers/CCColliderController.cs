/*
 * Applies radius and enabled state to the serialized CharacterController. SetColliderRadius skips
 * the base call, while SetAllColliderActive calls the empty base first.
 */
using CombatSystem.Core;

using LibCommon;

using Scripts.Configs;

using UnityEngine;

namespace CombatSystem.GamePlay
{
    public class CCColliderController : BaseColliderController
    {
        [SerializeField] private CharacterController characterController;

        public override void SetColliderRadius(float value)
        {
            characterController.radius = value;
        }

        public override void SetAllColliderActive(bool value)
        {
            base.SetAllColliderActive(value);
            characterController.enabled = value;
        }
    }
}
