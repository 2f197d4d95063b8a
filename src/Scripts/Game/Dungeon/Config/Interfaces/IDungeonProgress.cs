/*
 * Holds progress for one campaign: unlocked level, highest reward claimed and retry count.
 */
namespace LevelEditor.Core
{
    public interface IDungeonProgress
    {
        int CampaignID { get; set; }
        int UnlockedLevel {  get; set; }
        int MaxLeveLRewardClaimed { get; set; }
        int RetryCount { get; set; }
    }
}
