/*
 * Ways a hero becomes available, implicitly numbered 0 (Default) to 4 (Login7Day).
 */
namespace CombatSystem.Core
{
    public enum HeroUnlockType
    {
        Default,
        Campaign,
        ShopIAPPack,
        Shop,
        Login7Day
    }
}
