/// What a daily quest asks for; the server sends the name, and the name picks the window the "go" button opens.
public enum DailyQuestType
{
    Login,
    Energy,
    Campaign,
    Adventure,
    UpgradeHero,
    UpgradeEquipment,
    OpenBox,
    Spin,
    WatchAds,
    Arena,
    WorldBoss,
    Guild,
    Shop,
}
