using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestHost;

// A chapter's first-clear reward in the campaign's chapter window: it waits for the chapter's last floor, then a tap
// on it is paid once by the server; the cleared forest unlocks the next chapter.
public class CampaignServerTests
{
    public CampaignServerTests()
    {
        Begin();
        Start.Scenes.Install();
    }

    [Fact]
    public void ChapterRewardIsPaidOnceByATapWhenEveryFloorIsCleared()
    {
        // Ten floors are the whole forest chapter, so its reward is claimable and the ice cave
        // opens.
        var (forest, ice) = Chapters(floorsCleared: 10);
        var reward = Reward(forest);
        Assert.True(Field<GameObject>(reward, "objClaimable").activeSelf, "the reward is not claimable");
        Assert.False(Field<TMPro.TMP_Text>(ice, "textLockStatus").gameObject.activeSelf, "the next chapter stays locked");
        int gems = Me.gem;

        Tap(Field<UnityEngine.UI.Button>(reward, "button"));
        Assert.True(Until(() => Field<GameObject>(reward, "objClaimed").activeSelf), "the reward does not show claimed");
        Assert.Equal(gems + 50, Me.gem);
        // The claim sets the second number to the floors cleared: (10, 0) becomes (10, 10).
        Assert.Equal((10, 10), Server.DungeonProgress[(Me.id, 1)]);
        Shown<RewardCollectedPopup>();

        // A second tap after the claim. The frames give any request time to land, and the gems
        // must not change.
        Tap(Field<UnityEngine.UI.Button>(reward, "button"));
        EngineLoop.RunFrames(10);
        Assert.Equal(gems + 50, Me.gem);
    }

    [Fact]
    public void ChapterRewardWaitsForTheLastFloor()
    {
        var (forest, ice) = Chapters(floorsCleared: 9);
        var reward = Reward(forest);
        Assert.True(Field<GameObject>(reward, "objLocked").activeSelf, "the reward is not locked");
        Assert.Equal("Clear 10 floors of Green Forest", Text(ice, "textLockStatus"));
        int gems = Me.gem;
        Tap(Field<UnityEngine.UI.Button>(reward, "button"));
        EngineLoop.RunFrames(10);
        Assert.Equal(gems, Me.gem);
        // Nine floors leave the reward locked, and nothing is recorded as claimed.
        Assert.Equal((9, 0), Server.DungeonProgress[(Me.id, 1)]);
    }

    // A returning player who has cleared that many floors of the forest opens the chapter window from the main menu's
    // Campaign button: the forest's and the ice cave's chapters.
    private static (ChapterSelectionItem, ChapterSelectionItem) Chapters(int floorsCleared)
    {
        LoginAsGuest();
        // Nothing claimed yet, so the chapter's reward depends only on the floors cleared.
        lock (Server) Server.DungeonProgress[(Me.id, 1)] = (floorsCleared, 0);
        Tap(ToMainMenu().btnCampaign);
        var items = Field<List<ChapterSelectionItem>>(Shown<ChapterSelectionWindow>(), "allItems");
        return (items.Single(i => i.DungeonConfig.ID == 1), items.Single(i => i.DungeonConfig.ID == 2));
    }

    private static ChapterRewardItem Reward(ChapterSelectionItem chapter) => Field<ChapterRewardItem[]>(chapter, "rewardItems").Single();
}
