/*
 * Declares a callback for fixed time-step updates that receives the step length.
 */
namespace CombatSystem.Core
{
    public interface IFixedUpdate
    {
        void OnFixedUpdate(float deltaTime);
    }
}
