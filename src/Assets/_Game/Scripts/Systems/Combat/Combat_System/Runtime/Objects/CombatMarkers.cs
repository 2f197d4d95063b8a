namespace CombatSystem.Core
{
    /// A service the ServiceManager hands out by its interface type.
    public interface IService
    {
    }

    /// A player-controlled unit (a hero), as opposed to monsters and NPCs.
    public interface IChampion : IAttackableUnit
    {
    }

    /// The runtime state of an equipment piece (IEquipment.Status).
    public interface IEquipmentStatus
    {
    }

    /// A heart a level drops: picking it up heals by Data.PercentHeal.
    public interface IHeartDropable : ILevelDropable, IDataWrapper<IHeartDropableData>
    {
    }
}
