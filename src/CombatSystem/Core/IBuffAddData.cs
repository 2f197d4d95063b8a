/*
 * Data row linking an ID to a buff ID, an add mode of type SpellBuffAddType (not the BuffAddType
 * enum) and a float delay.
 */
namespace CombatSystem.Core
{
    public interface IBuffAddData
    {
        int ID { get; set; }
        int BuffID { get; set; }
        SpellBuffAddType BuffAddType { get; set; }
        float Delay { get; set; }
    }
}
