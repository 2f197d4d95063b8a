/*
 * Initialises tutorial tracking and checks or marks completion per E_Tutorial ID.
 */
namespace CombatSystem.Core
{
    public interface ITutorialSystem
    {
        void Init();
        bool IsCompleteTut(E_Tutorial tutId);
        void CompleteTut(E_Tutorial tutId);
    }
}
