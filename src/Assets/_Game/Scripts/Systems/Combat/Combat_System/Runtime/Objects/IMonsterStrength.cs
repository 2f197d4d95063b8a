/*
 * Health, attack damage and defend values tied to an unsigned level.
 */
namespace CombatSystem.Core
{
    public interface IMonsterStrength
    {
        uint Level { get; set; }

        float HealthPoint { get; set; }

        float AttackDamage { get; set; }

        float Defend { get; set; }

    }


}
