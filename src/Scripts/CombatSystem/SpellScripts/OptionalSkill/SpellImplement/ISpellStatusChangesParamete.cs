namespace CombatSystem.Core
{
    public interface ISpellStatusChangesParameter
    {
        ISpell Spell { get; }
        SpellStatus LastStatus { get; }      // state trước khi thay đổi
        SpellStatus NewStatus { get; }       // state hiện tại
    }
}
