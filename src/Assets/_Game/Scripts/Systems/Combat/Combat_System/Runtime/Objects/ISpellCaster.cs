/*
 * Receives joystick input for spell casting: press down on a byte spell slot, drag direction,
 * hold, and release with a dead-zone flag.
 */
using UnityEngine;

namespace CombatSystem.Core
{
    public interface ISpellCaster
    {

        IAttackableUnit Actor { get; }

        void OnSpellJoyStickPressDown(byte spellSlot);
        void OnSpellJoyStickDrag(Vector2 direct);
        void OnSpellJoyStickPressUp(bool isInDeadZone);
        void OnSpellJoyStickHold();
    }

}
