/*
 * Renting screen categories with fixed values 0 to 3.
 */
namespace Game.Defines
{
    public enum RentingType {
        Market = 0,
        Renting = 1,
        Lease = 2,
        Available = 3,
    }
}
