/*
 * Stores and requests dungeon, adventure and event run data for the client. The Fetch methods
 * download config and user data into private properties, and the public enumerable views and
 * lookup helpers read from those properties, so the fetches must finish before the lookups are
 * used. Starting a dungeon or event run caches the returned game under its dungeon ID. Ending a
 * run posts the collected monster kills, then refreshes player info before returning the server
 * result. Calls of the same kind share one CancellationTokenSource, and request failures are
 * rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LevelEditor.Content.Scriptable;
using LevelEditor.Core;

[Serializable]
public class DungeonGameViewModel : ViewModel
{
    /// <summary>
    /// Shared by PostNewGame, PostNewGameEvent, PostEndGame and PostEndGameEvent, so starting any
    /// of them cancels the source of whichever one is still pending.
    /// </summary>
    CancellationTokenSource fetchingTokenSource;
    private CancellationTokenSource fetchDungeonsTokenSource;
    private CancellationTokenSource claimDungeonFirstRewardTokenSource;
    private CancellationTokenSource fetchAdventureChallenge;

    /// <summary>
    /// These views read DungeonDatas without a null check, so reading them before FetchAllDungeon
    /// has set it throws. The as casts give null when the stored collection does not match the
    /// interface sequence, and the null checks in GetDungeonConfigById and GetAllDungeonReward
    /// handle that case.
    /// </summary>
    public IEnumerable<IDungeonConfig> allDungeons => DungeonDatas.DungeonConfigs as IEnumerable<IDungeonConfig>;
    public IEnumerable<IDungeonRewardConfig> allDungeonRewards => DungeonDatas.DungeonRewards as IEnumerable<IDungeonRewardConfig>;
    /// <summary>
    /// Reads UserData, so FetchDungeonUserData has to run first.
    /// </summary>
    public IEnumerable<int> unlockedDungeonConditions => UserData.UnlockedDungeonConditions;
    public IEnumerable<DungeonUnlockModel> dungeonUnlockConditions => DungeonDatas.UnlockedDungeonUnlockConditions;
    public IEnumerable<IDungeonProgress> dungeonProgresses => UserData.DungeonProgresses;
    public IEnumerable<IAdventureConfig> adventureConfigs => DungeonDatas.AdventureDungeonData;
    /// <summary>
    /// Needs FetchAdventureChallenges to have set AdventureV2Datas.
    /// </summary>
    public IEnumerable<IChallengeAdventureConfig> adventureChallengeConfigs => AdventureV2Datas.Challenges;

    [NonSerialized]
    private Dictionary<int, DungeonGameModel> cachedGames = new Dictionary<int, DungeonGameModel>();

    public IDungeonConfig SelectedDungeon { get; set; }
    public IChallengeAdventureConfig ChallengeAdventureConfig { get; set; }
    public int SelectedDifficult { get; set; }
    public DungeonGameModel SelectedDungeonGameData { get; set; }
    [field:NonSerialized]
    DungeonPlayDataModel DungeonDatas { get; set; }
    [field: NonSerialized]
    DungeonUserDataModel UserData { get; set; }

    [field: NonSerialized]
    AdventureV2Model AdventureV2Datas { get; set; }
    [field: NonSerialized]
    public AdventureV2UserData AdventureV2UserData { get; set; }

    /// <summary>
    /// Inserts or overwrites, so a second start for the same dungeon replaces the cached game.
    /// </summary>
    private void SetGame(int id, DungeonGameModel model)
    {
        if (cachedGames.ContainsKey(id))
        {
            cachedGames[id] = model;
        }
        else
        {
            cachedGames.Add(id, model);
        }
    }

    public async Task<DungeonGameModel> PostNewGame(int dungeonId, int floor = 1)
    {
        fetchingTokenSource?.Cancel();
        try
        {
            fetchingTokenSource = new CancellationTokenSource();
            // Awaited before the start request, so a failure here means the game is never
            // requested.
            await FarmStatusHelper.PlantApple();
            DungeonGameModel dungeonGame = await APIGame.PostStartGame(dungeonId, floor, fetchingTokenSource.Token);
            // Only games from PostNewGame and PostNewGameEvent are cached; adventure V2 starts are
            // not.
            SetGame(dungeonId, dungeonGame);
            return dungeonGame;
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async Task<DungeonGameModel> PostNewGameAdventureV2(string challengeId, int heroId)
    {
        try
        {
            await FarmStatusHelper.PlantApple();
            DungeonGameModel dungeonGame = await APIGame.PostStartGameAdventureV2(challengeId, heroId);
            return dungeonGame;
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async Task<DungeonGameModel> PostNewGameEvent(string eventId, int dungeonId)
    {
        fetchingTokenSource?.Cancel();
        try
        {
            fetchingTokenSource = new CancellationTokenSource();
            await FarmStatusHelper.PlantApple();
            DungeonGameModel dungeonGame = await APIGame.PostStartGameEvent(eventId, dungeonId, fetchingTokenSource.Token);
            SetGame(dungeonId, dungeonGame);
            return dungeonGame;
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async Task<DungeonGameModel> PostEndGame(int gameId, int highGetFloor, TypeModeGame modeGame)
    {
        fetchingTokenSource?.Cancel();
        try
        {
            fetchingTokenSource = new CancellationTokenSource();
            var monsterDefeats = new List<MonsterDefeatExtraData>();
            // Kill data is sent only for CAMPAIGN and ADVENTURE; any other mode posts an empty
            // list.
            switch (modeGame)
            {
                case TypeModeGame.CAMPAIGN:
                case TypeModeGame.ADVENTURE:
                    var DictMonsterDefeated = MonsterDefeatViewModel.DictMonsterDefeated;
                    if (DictMonsterDefeated != null)
                    {
                        foreach (var monsterDefeate in DictMonsterDefeated)
                        {
                            // Entries with isEnd set are left out. Each remaining entry adds its
                            // monster_id and its accumulateKilled count.
                            if (monsterDefeate.Value.isEnd == false)
                            {
                                monsterDefeats.Add(new MonsterDefeatExtraData
                                {
                                    monster_id = monsterDefeate.Value.dataDisplay.monster_id,
                                    killed = monsterDefeate.Value.accumulateKilled
                                });
                            }
                        }
                    }

                    break;
                default:
                    break;
            }


            DungeonGameModel result =
                await APIGame.PostEndGame(gameId, highGetFloor, monsterDefeats, fetchingTokenSource.Token);

            // Both refreshes run in order after the end request, and the result is returned only
            // once they finish. If a refresh fails, its exception propagates instead of the
            // result.
            await APIManager.Data.VmMyInfo.FetchMyInfo();
            await APIManager.Data.VmMonsterDefeat.VmListMonsterDefeat.Fetch();
            return result;
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async Task<DungeonGameModel> PostEndGameEvent(int gameId, int highGetFloor, DungeonEventData eventData)
    {
        fetchingTokenSource?.Cancel();
        try
        {
            fetchingTokenSource = new CancellationTokenSource();
            DungeonGameModel result =
                await APIGame.PostEndGameEvent(gameId, highGetFloor, eventData, fetchingTokenSource.Token);

            // Event runs refresh only player info, not the monster defeat list.
            await APIManager.Data.VmMyInfo.FetchMyInfo();
            return result;
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async Task<AdventureV2EndgameModel> PostEndGameAdventureV2(int gameId, int heroId, int time)
    {
        try
        {
            var monsterDefeats = new List<MonsterDefeatExtraData>();
            // Collects kills for every call, whatever the mode, with the same isEnd filter as
            // PostEndGame.
            var DictMonsterDefeated = MonsterDefeatViewModel.DictMonsterDefeated;
            if (DictMonsterDefeated != null)
            {
                foreach (var monsterDefeate in DictMonsterDefeated)
                {
                    if (monsterDefeate.Value.isEnd == false)
                    {
                        monsterDefeats.Add(new MonsterDefeatExtraData
                        {
                            monster_id = monsterDefeate.Value.dataDisplay.monster_id,
                            killed = monsterDefeate.Value.accumulateKilled
                        });
                    }
                }
            }

            AdventureV2EndgameModel result =
                await APIGame.PostEndGameAdventureV2(gameId, heroId, time, monsterDefeats);

            await APIManager.Data.VmMyInfo.FetchMyInfo();
            await APIManager.Data.VmMonsterDefeat.VmListMonsterDefeat.Fetch();

            return result;
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async Task<DungeonPlayDataModel> FetchAllDungeon()
    {
        fetchDungeonsTokenSource?.Cancel();
        try
        {
            fetchDungeonsTokenSource = new CancellationTokenSource();
            var dungeonData = await APIGame.FetchDungeons(default);
            // Replacing DungeonDatas changes what every dungeon, reward, unlock-condition and
            // adventure view returns.
            DungeonDatas = dungeonData;

            return dungeonData;
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async Task<AdventureV2Model> FetchAdventureChallenges()
    {
        fetchAdventureChallenge?.Cancel();
        try
        {
            fetchAdventureChallenge = new CancellationTokenSource();
            var dungeonData = await APIGame.FetctAdventureV2Challenge(default);
            // Backs adventureChallengeConfigs.
            AdventureV2Datas = dungeonData;

            return dungeonData;
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async Task<DungeonUserDataModel> FetchDungeonUserData()
    { 
        try
        {
            var dungeonData = await APIGame.FetchDungeonUserData();
            // Backs unlockedDungeonConditions and dungeonProgresses.
            UserData = dungeonData;

            return dungeonData;
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async Task<AdventureV2UserData> FetchAdventureV2UserData()
    {
        try
        {
            var advenUserData = await APIGame.FetchAdventureV2UserData();
            this.AdventureV2UserData = advenUserData;

            return advenUserData;
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async Task ClaimDungeonFirstReward(int dungeonId)
    {
        claimDungeonFirstRewardTokenSource?.Cancel();
        try
        {
            claimDungeonFirstRewardTokenSource = new CancellationTokenSource();
            await APIGame.PostClaimDungeonFirstReward(dungeonId);
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async Task PostRevive()
    {
        try
        {
            await APIGame.PostRevive();
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async Task SweepDungeon(int dungeonId, int level, int sweepCount)
    {
        // Uses the same source as ClaimDungeonFirstReward, so a sweep and a first-reward claim
        // cancel each other's source.
        claimDungeonFirstRewardTokenSource?.Cancel();
        try
        {
            claimDungeonFirstRewardTokenSource = new CancellationTokenSource();
            await APIGame.PostSweepDungeon(dungeonId, level, sweepCount);
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async Task<AdventureV2LeaderboardModel> GetAdventureV2RankByChallengeID(string challenge_id)
    {
        try
        {
            var result = await APIGame.GetAdventureV2RanksById(challenge_id);
            return result;
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async Task<AdventureV2Rank> GetAdventureV2UserRank(string challenge_id)
    {
        try
        {
            var result = await APIGame.GetAdventureV2UserRank(challenge_id);
            return result;
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async Task<AdventureV2ClaimRewardModel> PostAdventureV2ClaimReward()
    {
        try
        {

            var result = await APIGame.PostAdventureV2ClaimReward();
            return result;
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    /// <summary>
    /// Keyed by the dungeon ID that SetGame received, not by floor. Returns null when that dungeon
    /// has no cached game.
    /// </summary>
    public DungeonGameModel GetNewGameModelByFloor(int dungeon)
    {
        if (cachedGames.ContainsKey(dungeon))
        {
            return cachedGames[dungeon];
        }

        return null;
    }

    /// <summary>
    /// A linear scan that returns the first config with a matching ID, or null when none matches or
    /// the config list is null.
    /// </summary>
    public IDungeonConfig GetDungeonConfigById(int id)
    {
        if (allDungeons == null)
        {
            return null;
        }
        foreach (var item in allDungeons)
        {
            if (item.ID == id)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// A lazy iterator: the filter runs again on each enumeration against the current DungeonDatas,
    /// and it yields nothing when the rewards are null.
    /// </summary>
    public IEnumerable<IDungeonRewardConfig> GetAllDungeonReward(int dungeonId)
    {
        if (allDungeonRewards == null)
        {
            yield break;
        }

        foreach (var item in allDungeonRewards)
        {
            if (item.DungeonID == dungeonId)
            {
                yield return item;
            }
        }
    }

    public bool CheckUnlockedDungeon(IDungeonConfig dungeonConfig)
    {
        if (dungeonConfig == null)
        {
            return false;
        }
        // A dungeon counts as unlocked when its UnlockConditionID is in the user's unlocked
        // condition list.
        return unlockedDungeonConditions.Contains(dungeonConfig.UnlockConditionID);
    }

    public string GetDungeonUnlockText(IDungeonConfig dungeonConfig)
    {
        if (dungeonConfig == null)
        {
            return "";
        }

        var unlockedText = "";
        // Uses the first condition whose ID equals the dungeon's UnlockConditionID and fills its
        // lockFormat with the previous dungeon's name. For example, format "Clear {0}" with name
        // "Cave" gives "Clear Cave", and no match returns an empty string. previousDungeonId has
        // to resolve through GetDungeonConfigById, because Name is read from the result directly.
        foreach (var item in dungeonUnlockConditions)
        {
            if (item.ID == dungeonConfig.UnlockConditionID)
            {
                var preDungeon = GetDungeonConfigById(item.previousDungeonId);
                unlockedText = string.Format(item.lockFormat, preDungeon.Name);
                break;
            }
        }

        return unlockedText;
    }

    public IAdventureConfig GetAdventureConfig(int id)
    {
        // FirstOrDefault gives null when no config has that ID.
        return adventureConfigs.FirstOrDefault(c => c.ID == id);
    }

    public IDungeonProgress GetDungeonProgress(int idDungeon)
    {
        return dungeonProgresses.FirstOrDefault(d => d.CampaignID == idDungeon);
    }

    public bool IsAvailableAdventureDungeon(IAdventureConfig config)
    {
        // Returns true for any config, including null.
        return true;
    }

    public async Task PostEndGameBossGuild(int gameId, int damage)
    {
        // Only logs the game ID and damage; with no await, it completes synchronously.
        UnityEngine.Debug.Log($"endgame boss {gameId} {damage}");
        
    }
}
