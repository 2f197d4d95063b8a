namespace CombatSystem.Core
{
    /// What an achievement counts; its name also picks the window the "go" button opens.
    public enum AchivementType
    {
        Login,
        Campaign,
        Adventure,
        UpgradeHero,
        UpgradeEquipment,
        OpenBox,
        Spin,
        Arena,
        WorldBoss,
        Guild,
        Shop,
    }
}
