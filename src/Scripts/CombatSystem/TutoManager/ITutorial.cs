/*
 * One tutorial with an ID and a current step; it can be initialised, activated at a step, updated
 * and completed.
 */
namespace CombatSystem.Core
{
    public interface ITutorial
    {
        int CurStep { get; set; }
        E_Tutorial Id { get; set; }

        void Active(int step);
        void Complete();
        void OnUpdate();
        void Init();
    }
}
