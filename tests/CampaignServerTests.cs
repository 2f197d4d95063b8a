using System.Linq;
using GameServer;
using Xunit;
using static TestHost;

// The campaign's view model against the server: dungeons and progress, games that cost energy and pay per floor, and
// the first-clear reward of a dungeon and the next dungeon once all its floors are cleared.
public class CampaignServerTests
{
    public CampaignServerTests() => Begin();

    [Fact]
    public void GamesRecordTheFloorReachedAndTheFirstClearRewardWaitsForTheLastFloor()
    {
        LoginAsGuest();
        var vm = APIManager.Data.GameViewModel;
        Wait(vm.FetchAllDungeon());
        Wait(vm.FetchDungeonUserData());
        var forest = vm.GetDungeonConfigById(1);
        Assert.Null(vm.GetDungeonProgress(1));

        int energy = Me.energy, gold = Me.gold;
        var game = Wait(vm.PostNewGame(1));
        Assert.Equal(energy - forest.PlayCostItemAmount, Me.energy);
        Wait(vm.PostEndGame(game.id, 4, TypeModeGame.CAMPAIGN));
        Assert.Equal(gold + 4 * PlayRoutes.GoldPerFloor, Me.gold);
        Wait(vm.FetchDungeonUserData());
        Assert.Equal(4, vm.GetDungeonProgress(1).UnlockedLevel);
        Assert.False(vm.CheckUnlockedDungeon(vm.GetDungeonConfigById(2)));
        Refused(() => Wait(vm.ClaimDungeonFirstReward(1)));

        game = Wait(vm.PostNewGame(1));
        Wait(vm.PostEndGame(game.id, forest.FloorNum, TypeModeGame.CAMPAIGN));
        Wait(vm.FetchDungeonUserData());
        Assert.Equal(forest.FloorNum, vm.GetDungeonProgress(1).UnlockedLevel);
        Assert.True(vm.CheckUnlockedDungeon(vm.GetDungeonConfigById(2)));
        int gems = Me.gem;
        Wait(vm.ClaimDungeonFirstReward(1));
        Assert.Equal(gems + vm.GetAllDungeonReward(1).Single().FirstRewardValues.Single(), Me.gem);
        Refused(() => Wait(vm.ClaimDungeonFirstReward(1)));
    }
}
