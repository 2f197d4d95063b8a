/*
 * Wraps the world-boss calls of APIGame: boss list, season, starting and ending a game,
 * leaderboards, and reward data and claims. It also holds selection state that callers set and
 * read around a battle. GetListWorldBoss caches its result in ListWorldBosses.
 * FetchWorldBossSeason stores the season request as a task, so several readers can await the same
 * request. The time helpers compare the current UTC timestamp with two windows of the season: the
 * show window (show_time_start to show_time_end) and the inner event window (time_start to
 * time_end). A season therefore moves through "about to start", "started" and "about to end"
 * within its show window.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

public class WorldBossViewModel : ViewModel
{
    public WorldBossListModel ListWorldBosses { get; private set; }

    /// <summary>
    /// This is null until FetchWorldBossSeason runs. If the request faults, each later await of
    /// this task rethrows the same exception until FetchWorldBossSeason is called again.
    /// </summary>
    public Task<WorldBossSeasonModel> WorldBossSeasonData { get; private set; }

    /// <summary>
    /// No method here fills or reads the reward lists or CurrentSelectRewardIndex; they are storage
    /// for callers.
    /// </summary>
    public List<KeyValuePair<int, WorldBossPersonalRewardAPIModels.WorldBossPersonalRewardModel>> PersonalRewards
    {
        get;
        set;
    }

    public List<KeyValuePair<int, WorldBossGuildRewardAPIModels.WorldBossGuildRewardModel>> GuildRewards { get; set; }

    public int CurrentSelectRewardIndex { get; set; }


    /// <summary>
    /// These plain fields are written and read by callers; no method in this class sets them.
    /// </summary>
    public int SelectedBossID;
    public float SelectedBossMaxHp;
    public float SelectedBossCurrentHP;
    public int PlayGameId;
    public int PlayHeroId;

    public async Task<WorldBossListModel> GetListWorldBoss(string code, CancellationToken cancellationToken = default)
    {
        try
        {
            ListWorldBosses = await APIGame.GetListWorldBosses(code, cancellationToken);
            return ListWorldBosses;
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async Task FetchWorldBossSeason()
    {
        // The task is stored before it is awaited, so readers of WorldBossSeasonData can await it
        // while it is still running.
        WorldBossSeasonData = GetWorldBossSeason();
        await WorldBossSeasonData;
    }


    public async Task<WorldBossSeasonModel> GetWorldBossSeason(CancellationToken cancellationToken = default)
    {
        try
        {
            return await APIGame.GetWorldBossSeason(cancellationToken);
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async Task<WorldBossGameModel> NewWorldBossGame(string seasonCode, int bossId,
        CancellationToken cancellationToken = default)
    {
        try
        {
            // The game request is sent only after PlantApple completes. If PlantApple throws, no
            // game is created.
            await FarmStatusHelper.PlantApple();
            return await APIGame.PostNewWorldBossGame(seasonCode, bossId, cancellationToken);
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async Task<WorldBossGameModel> EndWorldBossGame(int gameId, int damage, int heroId,
        CancellationToken cancellationToken = default)
    {
        try
        {
            // The method uses its own gameId and heroId arguments, not PlayGameId or PlayHeroId.
            return await APIGame.PostEndWorldBossGame(gameId, damage, heroId, cancellationToken);
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async Task<WorldBossPersonalLeaderboardModel> FetchPersonalLeaderboard(int bossId,
        CancellationToken cancellationToken = default)
    {
        try
        {
            return await APIGame.GetWorldbossPersonalLeaderboard(bossId, cancellationToken);
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async Task<WorldBossGuildLeaderboardModel> FetchWorldbossGuildLeaderboard(int bossId,
        CancellationToken cancellationToken = default)
    {
        try
        {
            return await APIGame.GetWorldbossGuildLeaderboard(bossId, cancellationToken);
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async Task<WorldBossPersonalRewardAPIModels.WorldBossPersonalRewardModel> GetPersonalRewardData(int bossId,
        CancellationToken cancellationToken = default)
    {
        try
        {
            return await APIGame.GetWorldbossPersonalReward(bossId, cancellationToken);
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async Task ClaimPersonalReward(int bossId, CancellationToken cancellationToken = default)
    {
        try
        {
            await APIGame.ClaimPersonalWorldBossReward(bossId, cancellationToken);
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public async Task<WorldBossGuildRewardAPIModels.WorldBossGuildRewardModel> GetGuildRewardData(int bossId,
        CancellationToken cancellationToken = default)
    {
        try
        {
            return await APIGame.GetWorldBossGuildReward(bossId, cancellationToken);
        }
        catch (Exception e)
        {
            throw e;
        }
    }


    public async Task ClaimGuildReward(int bossId, CancellationToken cancellationToken = default)
    {
        try
        {
            await APIGame.ClaimGuildWorldBossReward(bossId, cancellationToken);
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public bool IsSeasonOpening(WorldBossSeasonModel seasonModel)
    {
        // Each helper reads the clock separately, so two helpers called in turn can see slightly
        // different times.
        var currentTimeStamp = TimeUtil.ToTimestampSeconds(DateTime.UtcNow);

        // Both ends are inclusive.
        return currentTimeStamp >= seasonModel.season.show_time_start &&
               currentTimeStamp <= seasonModel.season.show_time_end;
    }

    public bool IsEventStarted(WorldBossSeasonModel seasonModel)
    {
        var currentTimeStamp = TimeUtil.ToTimestampSeconds(DateTime.UtcNow);

        return currentTimeStamp >= seasonModel.season.time_start && currentTimeStamp <= seasonModel.season.time_end;
    }

    public bool IsEventAboutToStart(WorldBossSeasonModel seasonModel)
    {
        var currentTimeStamp = TimeUtil.ToTimestampSeconds(DateTime.UtcNow);

        // The interval is half-open. For example, with show_time_start 100 and time_start 200, a
        // time of 150 gives true. A time of 200 gives false, and IsEventStarted then gives true.
        return currentTimeStamp >= seasonModel.season.show_time_start &&
               currentTimeStamp < seasonModel.season.time_start;
    }

    public bool IsEventAboutToEnd(WorldBossSeasonModel seasonModel)
    {
        var currentTimeStamp = TimeUtil.ToTimestampSeconds(DateTime.UtcNow);

        // The strict > means that at a time equal to time_end, IsEventStarted is still true and
        // this is false, so the two never overlap.
        return currentTimeStamp > seasonModel.season.time_end && currentTimeStamp <= seasonModel.season.show_time_end;
    }

    public float GetEventDuration(WorldBossSeasonModel seasonModel)
    {
        var currentTimeStamp = TimeUtil.ToTimestampSeconds(DateTime.UtcNow);

        // The result is not clamped, so it turns negative after time_end. For example, time_end
        // 1000 and now 940 give 60.
        return seasonModel.season.time_end - currentTimeStamp;
    }

    public float GetOpenTime(WorldBossSeasonModel seasonModel)
    {
        var currentTimeStamp = TimeUtil.ToTimestampSeconds(DateTime.UtcNow);

        // This turns negative once time_start has passed.
        return seasonModel.season.time_start - currentTimeStamp;
    }

    public float GetCloseTime(WorldBossSeasonModel seasonModel)
    {
        var currentTimeStamp = TimeUtil.ToTimestampSeconds(DateTime.UtcNow);

        // Counts down to the end of the show window, not the end of the event, and goes negative
        // afterwards.
        return seasonModel.season.show_time_end - currentTimeStamp;
    }
}
