/*
 * Flat record of an id with health, attack damage and defend values.
 */
namespace CombatSystem.Core
{
    public interface IMonsterStatModifier
    {
        int ID { get; set; }


        float HealthPoint { get; set; }

        float AttackDamage { get; set; }

        float Defend { get; set; }

    }


}
