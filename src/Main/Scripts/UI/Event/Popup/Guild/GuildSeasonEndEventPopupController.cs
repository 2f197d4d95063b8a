/*
 * Drives the guild season-end leaderboard popup through a delegate that owns the popup view.
 * Setting properties resets paging to the first page, swaps in the mode icon and a leaderboard
 * content prefab, then starts two independent loads. One load fills the current page of the scroll
 * list and the pagination. The other looks for the player's guild in the top 100 and shows a
 * guild's avatar, rank and name in the header. Page changes from the delegate re-run only the page
 * load, and both loads read the leaderboard id from the first entry of the shared guild season
 * view model.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Mirai;
using Mirai.Core;
using Mirai.Data;
using UnityEngine;

/// <summary>
/// Settings for one showing of the popup; Limit is the page size used both for the request and for
/// the page-count calculation, so it must be positive.
/// </summary>
public class GuildSeasonEndEventPopupProperties : IEventLeaderboardRewardPopupPropertyData
{
    public string Title {get; set;}
    public string Subtitle { get; set; }
    public string TableTitle { get; set; }
    public int Limit = 20;
}

public class GuildSeasonEndEventPopupController : IEventLeaderboardRewardPopupController
    {
        private const string CONTENT_OBJECT_PATH = "UI/Other/GuildSeasonEnd/GuildSeasonEndScrollViewHolder";
        private const string MODE_ICON_OBJECT_PATH = "UI/Other/GuildSeasonEnd/GuildSeasonEnd_Mode_Icon";
        private GuildSeasonEndLeaderboardPart leaderboardPart;
        private GuildSeasonEndEventPopupProperties properties;

        public ILeaderboardRewardPopupDelegate Delegate {get; set;}

        private ViewModelFetch<List<GuildSeasonDataModel>> VmGuildSeason => APIManager.Data.VmListGuildSeason;
        
        /// <summary>
        /// Overwritten from the response total on each page load before it is passed to the
        /// pagination, so the initial value is never shown.
        /// </summary>
        int pageCount = 5;
        int currentPage = 1;

        /// <summary>
        /// Called by the delegate with a 1-based page number; only the list is reloaded, and the
        /// header guild stays as it was.
        /// </summary>
        public void OnChangePagination(int page)
        {
            currentPage = page;
            LoadData().Forget();
        }

        /// <summary>
        /// Plays the claim effect and reports completion once it finishes; no reward request is
        /// sent here, which matches the Close label set on the button.
        /// </summary>
        public void OnClaimAction()
        {
            Delegate.PlayEffectClaim(() =>
            {
                Delegate.OnClaimRewardDone();
            });
        }
        
        /// <summary>
        /// The cast assumes the caller passes this popup's own property type. CreateContent must
        /// run before the background, header and list loads because it assigns leaderboardPart,
        /// which those calls read; a missing prefab throws and skips every step after it.
        /// </summary>
        public void OnSetProperties(IEventLeaderboardRewardPopupPropertyData property)
        {
            this.properties = (GuildSeasonEndEventPopupProperties)property;
            currentPage = 1;
            this.Delegate.ActiveCharacterRenderer(false);
            this.Delegate.ShowCurrentRewardedItem(null);
            this.Delegate.SetClaimButtonText("Close");
            ClearUI();
            CreateIconContent();
            CreateContent();
            
            this.Delegate.SetFrameBackground(leaderboardPart.sprFrameBackground);
            this.Delegate.SetHeaderLeaderboard(leaderboardPart.sprFrameHeader);
            // Both loads run fire-and-forget in parallel, and each catches and logs its own
            // failures.
            LoadData().Forget();
            LoadMyRank().Forget();
        }

        private void ClearUI()
        {
            this.Delegate.ActiveGuildDes(false);
            this.Delegate.ActiveGuildAvatarRenderer(false);
        }

        
        private async UniTask LoadData()
        {
            this.ShowApiLoadingScreen();
            try
            {
                var data = await SdkGuildHelper.GetLeaderboard(VmGuildSeason.Value[0].leaderboard_id, currentPage,
                    properties.Limit);
                // Ceiling division of the total entry count by the page size: 45 entries with
                // Limit 20 gives 2 full pages plus 1 for the remaining 5, so 3 pages, while
                // exactly 40 gives 2.
                this.pageCount = (data.count / properties.Limit) + (data.count % properties.Limit > 0 ? 1 : 0);
            
                this.Delegate.SetPagination(currentPage, pageCount);
                this.Delegate.ActivePagination(true);
                this.leaderboardPart.OpenWithParam(data.data);
                this.HideApiLoadingScreen();
            }
            catch (System.Exception exception)
            {
                // The loading screen is hidden on failure too, so it does not stay up after an
                // error.
                this.HideApiLoadingScreen();
                Logger.LogException(exception, null);
            }
            
        }

        private async UniTask LoadMyRank()
        {
            try
            {
                var myGuild = SdkGuildHelper.GetMyGuild();
                // Uses a fixed first page of 100 entries regardless of the popup's paging, so a
                // guild ranked below 100 is treated as not found.
                var data = await SdkGuildHelper.GetLeaderboard(VmGuildSeason.Value[0].leaderboard_id, 1, 100, "");
                //load my guild rank in top leaderboard
                var myRank = data.data.Find(x => x.guild._id.Equals(myGuild.Data._id));
                // The pinned my-rank row is shown only when the player's guild is in that range;
                // otherwise the header falls back to the first entry.
                this.leaderboardPart.ActiveMyRank(myRank != null);
                if (myRank != null)
                {
                    this.leaderboardPart.LoadMyRank(myRank);
                    LoadGuildData(myRank);
                }
                else
                {
                    //load top 1
                    var guild = data.data[0];
                    if (guild != null)
                    {
                        LoadGuildData(guild);
                    }
                }
                // Re-enables the description and avatar hidden by ClearUI as soon as a guild is
                // chosen, before its async details finish loading.
                this.Delegate.ActiveGuildDes(true);
                this.Delegate.ActiveGuildAvatarRenderer(true);

            }
            catch (System.Exception exception)
            {
                Logger.LogException(exception, null);
            }
        }

        /// <summary>
        /// Runs without being awaited: the avatar is applied at once, while the rank and name wait
        /// for the game-server lookup; when that lookup returns null the rank component falls back
        /// to 1.
        /// </summary>
        private async void LoadGuildData(GuildScoreData data)
        {
            var metadata = SdkGuildHelper.GetGuildMetadata(data.guild);
            if (metadata != null)
            {
                this.Delegate.ApplyGuildAvatar(metadata.avatar);   
            }

            var guildServerInfo = await GetGameServerGuildInfo(data.guild._id);
            if (guildServerInfo != null)
            {
                this.Delegate.SetRankComponent(guildServerInfo.rank);       
            }
            else
            {
                this.Delegate.SetRankComponent(1);  
            }
            this.Delegate.SetTextCurrentTargetName(data.guild.name);
        }
        
        /// <summary>
        /// Get GameServer required info, in all of those requests are returned on <see cref="GameServerGuildInfo" />
        /// </summary>
        /// <param name="guildId">Target GuildId</param>
        /// <param name="forcedFetch">If exists in cache, don't cache it again</param>
        /// <param name="throwException">whether this method should throw exception or not</param>
        /// <returns>Null if fails and <paramref name="throwException" />is false</returns>
        private async System.Threading.Tasks.Task<GameServerGuildInfo> GetGameServerGuildInfo(string guildId, bool forcedFetch = false, bool throwException = false)
        {
            try
            {
                return await SdkGuildHelper.GetGameServerGuildInfo(guildId, forcedFetch);
            }
            catch (System.Exception exception)
            {
                if (throwException)
                {
                    throw exception;
                }
                return null;
            }
        }

        public void OnWindowClose()
        {
        }

        /// <summary>
        /// Throws when the icon prefab is absent from Resources; the object the delegate spawns
        /// from it is discarded.
        /// </summary>
        private void CreateIconContent()
        {
            var iconPrefab = Resources.Load<GameObject>(MODE_ICON_OBJECT_PATH);
            if (iconPrefab == null)
            {
                throw new System.Exception($"Cannot find prefab for path {MODE_ICON_OBJECT_PATH}");
            }

            this.Delegate.ReplaceTitleIconObject(iconPrefab, out _);
        }
        
        private void CreateContent()
        {
            var prefab = Resources.Load<GameObject>(CONTENT_OBJECT_PATH);
            if (prefab == null)
            {
                throw new System.Exception($"Cannot find prefab for path {CONTENT_OBJECT_PATH}");
            }

            // The delegate instantiates the prefab and hands back the spawned object;
            // leaderboardPart is taken from it and is null if the object lacks that component.
            this.Delegate.ReplaceContentObject(prefab, out var content);
            if (content == null)
            {
                throw new System.Exception("Spawned content object is null");
            }
            leaderboardPart = content.GetComponent<GuildSeasonEndLeaderboardPart>();
        }
              
    }
