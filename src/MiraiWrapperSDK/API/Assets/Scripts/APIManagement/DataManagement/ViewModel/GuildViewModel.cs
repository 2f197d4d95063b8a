/*
 * Wraps APIGame's guild calls: guild info and members, updates, donations, level upgrades, bosses
 * and their leaderboard, user search, config, quests, kicks and join requests. Each method awaits
 * its request and returns the result unchanged, and none of them reads or writes the class's
 * properties. Failures propagate to the caller; the methods from GetGuildInfo through
 * GetGuildGameConfig first write the exception to the Unity console, and the join-request methods
 * have no handler at all. Starting a boss game is the one place where two awaited calls run in a
 * fixed order.
 */
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using System;

public class GuildViewModel : ViewModel
{
    public const string GUILD_MASTER = "GUILD_MASTER";
    /// <summary>
    /// Neither this nor GuildBossData is read or written by the methods of this class.
    /// </summary>
    public GuildNewBossGameData SelectedGuildBossItemModel { get; set; } = null;
    public GuildBossItemModel GuildBossData { get; set; }

    public async Task<GameServerGuildInfo> GetGuildInfo(string miraiGuildId)
    {
        try
        {
            var result = await APIGame.GetGuildInfo(miraiGuildId);
            return result;
        }
        catch (Exception e)
        {
            // Logged before rethrowing so the error reaches the console even if a caller swallows
            // it.
            Debug.LogError(e);
            throw e;
        }
    }
    /// <summary>
    /// isOfficePage defaults to false and is forwarded unchanged.
    /// </summary>
    public async Task<List<GuildMemberModelData>> GetGuildMember(string gameServerGuildId, bool isOfficePage = false)
    {
        try
        {
            var result = await APIGame.GetGuildMember(gameServerGuildId, isOfficePage);
            return result;
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            throw e;
        }
    }

    public async Task<GameServerGuildInfo> UpdateGuildInfo(string guildId, string guildDescription, string guildSymbol)
    {
        try
        {
            var result = await APIGame.PostUpdateGuild(guildId, guildDescription, guildSymbol);
            return result;
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            throw e;
        }
    }
    public async Task<DonateResultData> DonateGuild(string guildId, string itemId, int amount)
    {
        try
        {
            var result = await APIGame.PostDonateGuild(guildId, itemId, amount);
            return result;
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            throw e;
        }
    }
    /// <summary>
    /// The upgrade result comes back as a plain object, so callers must cast it before using any of
    /// its fields.
    /// </summary>
    public async Task<object> UpgradeGuildLevel(string guildId)
    {
        try
        {
            var result = await APIGame.PostUpgradeGuildLevel(guildId);
            return result;
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            throw e;
        }
    }
    public async Task<GuildBossData> GetGuildBosses(string guildId)
    {
        try
        {
            var result = await APIGame.GetGuildBosses(guildId);
            return result;
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            throw e;
        }
    }
    public async Task<GuildBossLeaderboardData> GetGuildBossLeaderboard(string guildId, int dungeonId)
    {
        try
        {
            var result = await APIGame.GetGuildBossLeaderboard(guildId, dungeonId);
            return result;
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            throw e;
        }
    }
    /// <summary>
    /// Takes the users' Mirai ids in any enumerable form and passes them to a single SearchUserInfo
    /// call.
    /// </summary>
    public async Task<List<SearchedUserData>> SearchUsers(IEnumerable<string> miraiUserIds)
    {
        try
        {
            var result = await APIGame.SearchUserInfo(miraiUserIds);
            return result;
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            throw e;
        }
    }
    public async Task<GuildGameConfigData> GetGuildGameConfig(string guildId)
    {
        try
        {
            GuildGameConfigData result = await APIGame.GetGuildGameConfig(guildId);
            return result;
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            throw e;
        }
    }

    public async Task<List<GuildQuestData>> GetGuildQuestData(string guildId)
    {
        try
        {
            var result = await APIGame.GetGuildQuestData(guildId);
            return result;
        }
        catch (Exception e)
        {
            // From here down, failures are rethrown without being logged.
            throw e;
        }
    }
    public async Task PostClaimGuildQuest(string guildId, string questId)
    {
        try
        {
            await APIGame.PostClaimGuildQuest(guildId, questId);
        }
        catch (Exception e)
        {
            throw e;
        }
    }
    public async Task<GuildNewBossGameData> PostNewGuildBossGame(int dungeonId)
    {
        try
        {
            // PlantApple is awaited first, so if it throws, the boss game is never requested and
            // that exception reaches the caller.
            await FarmStatusHelper.PlantApple();
            var result = await APIGame.PostNewGuildBoss(dungeonId);
            return result;
        }
        catch (Exception e)
        {
            throw e;
        }
    }
    public async Task<GuildEndGameBossData> PostEndGameBossGuild(int gameId, int damage)
    {
        try
        {
            // gameId and damage go to the server unchanged; no range check happens here.
            var result = await APIGame.PostEndGameGuildBoss(gameId, damage);
            return result;
        }
        catch (Exception e)
        {
            throw e;
        }
    }
    public async Task PostKickMember(string guildId, int userId, string reason, CancellationToken cancellationToken = default)
    {
        try
        {
            // The cancellation token, none by default, is forwarded so the caller can abandon the
            // kick request.
            await APIGame.PostKickGuildMember(guildId, userId, reason, cancellationToken);
        }
        catch (Exception e)
        {
            throw e;
        }
    }
    public async Task<GuildMemberInfo> GetGuildMemberInfo(string guildId, int memberId)
    {
        try
        {
            var result = await APIGame.GetGuildMemberInfo(guildId, memberId);
            return result;
        }
        catch (Exception e)
        {
            throw e;
        }
    }
    public async Task ApproveJoinRequest(string guildId, int memberId, bool approve, CancellationToken cancellationToken = default)
    {
        // approve picks the endpoint: true accepts the member's request and false rejects it, with
        // the same guild, member and token either way.
        if (approve)
        {
            await APIGame.PostApproveJoinRequest(guildId, memberId, cancellationToken);
        }
        else
        {
            await APIGame.PostRejectJoinRequest(guildId, memberId, cancellationToken);
        }
    }
    /// <summary>
    /// Paging here starts at page 1 with up to 100 requests per page, unlike the zero-based
    /// pageIndex of the equipment list.
    /// </summary>
    public async Task<GuildJoinRequestData> GetGuildJoinRequest(string guildId, int page = 1, int limit = 100, CancellationToken cancellationToken = default)
    {
        var result = await APIGame.GetGuildJoinRequests(guildId, page, limit, cancellationToken);
        return result;
    }
    /// <summary>
    /// There is no try block here or in the two methods above, so exceptions reach the caller
    /// without being logged.
    /// </summary>
    public async Task<UserGuildJoinRequestStatus> GetJoinGuildRequestStatus(string guildId, CancellationToken cancellationToken = default)
    {
        var result = await APIGame.GetuserGuildJoinRequestStatus(guildId, cancellationToken);
        return result;
    }
}
