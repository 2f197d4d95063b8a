/*
 * Per-session adventure state: a read-only ID, plus floor selection and a play-again flag, each
 * with its own setter method.
 */
namespace CombatSystem.Core
{
    public interface IAdventureSessionState
    {
        int AdventureID { get; }
        int SelectedFloor { get; }
        bool IsPlayAgain { get; }
        void SetSelectedFloor(int floor);
        void SetIsPlayAgain(bool value);
    }
}
