using LevelEditor.Core;

/// What the adventure floor detail shows for one floor: its configs, the player's record and what they can afford.
public class AdventureChallengeInfo
{
    public IAdventureConfig adventureConfig;
    public IDungeonProgress historyRecord;
    public IAdventureMode1AdditionalConfig floorConfig;
    public IDungeonRewardConfig currentReward;
    public bool isLevelUnlocked;
    public int remainSweepCount;
    public int defaultFastSweepTime;
    public int adventureRetryCount;
    public int currentRetryTime;
    public int availableFreeRetryCount;
    public bool enoughResourceToChallenge;
    public bool enoughResourceToSweep;
}
