/*
 * Mutable achievement record holding a key, order index, string ID, type, description, reward ID
 * and amount, and achievement points.
 */
namespace CombatSystem.Core
{
    public interface IAchivementData
    {
        int Key { get; set;}
        int IdOrder { get; set;}
        string Id { get; set;}
        AchivementType AchivementType { get; set;}
        string Description { get; set;}
        int RewardId { get; set;}
        int RewardAmount { get; set;}
        int AchivementPoint { get; set; }
    }
}
