/*
 * Lowercase animation state identifiers, implicitly numbered 0 to 5 in declaration order.
 */
namespace CombatSystem.Core
{
    public enum AnimationStates
    {
        idle,
        running,
        die,
        stun,
        hit,
        idle_lobby,
    }
}
