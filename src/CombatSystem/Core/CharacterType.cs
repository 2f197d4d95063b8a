/*
 * Unit categories: 0 Undefined, 1 champion, 2 to 4 monster tiers.
 */
namespace CombatSystem.Core
{
    public enum CharacterType
    {
        Undefined = 0,
        Champion = 1,
        NormalMonster = 2,
        EliteMonster = 3,
        BossMonster = 4,
    }
}
