namespace CombatSystem.Core
{
    public interface ISpellStateChangesParameter
    {
        ISpell Spell { get; }
        SpellState LastState { get; }      // state trước khi thay đổi
        SpellState NewState { get; }       // state hiện tại
    }
}
