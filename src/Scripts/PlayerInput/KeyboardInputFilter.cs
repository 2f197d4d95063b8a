/*
 * Unity component holding keyboard input state: a movement vector, a key-up flag, the normal
 * attack key and the spell keys.
 */
using UnityEngine;
namespace CombatSystem.GamePlay
{
    public class KeyboardInputFilter : MonoBehaviour
    {
        private Vector2 moveInput;
        private bool isKeyBoardInputUp;
        private KeyCode normalAttackKey;
        private KeyCode[] spellKeys;
    }
}
