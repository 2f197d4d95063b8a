/*
 * Shows a world boss guild leaderboard in a scroll view, plus a pinned row for the player's own
 * guild. Show stores the boss id, makes this part the scroll view's data source and starts an
 * async load. The load fetches the leaderboard, fills the pinned row from the guild's own rank or
 * from the player's guild info, then refreshes the view. The scroll view then pulls rows through
 * GetDataCount and GetDataAt, which read the fetched leaderboard. willShowMyPosition and
 * isShowMyPosition together decide whether the pinned row is shown and whether one extra row is
 * counted.
 */
using Cysharp.Threading.Tasks;
using System.Threading.Tasks;
using UnityEngine;

public class WorldBossGuildLeaderboardPart : MonoBehaviour, IWorldBossGuildLeaderBoardDatasource
{
	[SerializeField] protected WorldBossGuildLeaderboardScrollView scrollView;
	[SerializeField] protected WorldBossLeaderboardBrowserItem currentGuildItem;
	protected WorldBossGuildLeadboardDataModel currentGuildDataModel;
	protected bool willShowMyPosition;
	protected bool isShowMyPosition;
	protected int currentGuildRank;
	protected int bossId;
	protected WorldBossGuildLeaderboardModel leaderboard;

	public async void Show(int bossId)
    {
		this.bossId = bossId;
		if (scrollView.Datasource == null)
		{
			scrollView.Datasource = this;
		}
		// LoadData is not awaited, so the part becomes active before the fetch completes and the
		// list fills in later.
		LoadData();
		gameObject.SetActive(true);
    }

	public void SetIsInGuild(bool value)
	{
		// Also shows or hides the pinned row at once, before any load result.
		willShowMyPosition = value;
		ShowMyGuildPosition(value);
	}

	private async void LoadData()
    {
		try
		{
			// Show assigns the data source before calling LoadData, so this wait normally finishes
			// immediately.
			await UniTask.WaitUntil(() => scrollView.Datasource != null);
			if (!scrollView.IsInitialized)
			{
				scrollView.Init();
			}
			var leaderboard = await APIManager.Data.WorldBossViewModel.FetchWorldbossGuildLeaderboard(bossId);
			this.leaderboard = leaderboard;
			// A non-null guildRank means the server returned this player's guild standing, so the
			// pinned row uses real ranking data.
			if (leaderboard.guildRank != null)
            {
				currentGuildRank = leaderboard.guildRank.rank;
				ShowMyGuildPosition(true);
				SetMyGuildRanking(GetMyGuildRanking());
			}
            else
            {
				// -1 marks an unranked guild and is copied into the placeholder row built by
				// ShowDefaultGuildInfo.
				currentGuildRank = -1;
				var data = await APIManager.Data.VmMyInfo.FetchMyInfo();
				if (data.user_guild_profile != null && data.user_guild_profile.guild != null)
				{
					ShowMyGuildPosition(true);
					await ShowDefaultGuildInfo();
					// currentGuildRank is still -1 here, so this comparison gives false.
					willShowMyPosition = currentGuildRank > 100;
				}
                else
                {
					ShowMyGuildPosition(false);
					willShowMyPosition = false;
                }

			}
			scrollView.RefreshView();
		}
		catch(System.Exception e)
        {
			// Any failure skips RefreshView and is only logged.
			Debug.LogError(e);
        }
	}

	/// <summary>
	/// Builds a placeholder pinned row from the cached player info, with zero damage and trophies.
	/// It uses empty strings and level 1 when no guild info is fetched.
	/// </summary>
	protected async Task ShowDefaultGuildInfo()
    {
		var myInfo = APIManager.Data.VmMyInfo.MyInfo;
		GameServerGuildInfo guildInfo = null;
		
		if (myInfo.user_guild_profile != null && myInfo.user_guild_profile.guild != null)
		{
			guildInfo = await APIManager.Data.GuildViewModel.GetGuildInfo(myInfo.user_guild_profile.guild_id);
		}

		var guildName = guildInfo == null ? "" : guildInfo.name;
		var guildMasterName = guildInfo == null ? "" : guildInfo.owner.name;
		var guildAvatarUrl = guildInfo == null ? "" : guildInfo.extra_data.guild_symbol;
		var guildId = guildInfo == null ? "" : guildInfo.guild_mirai_id;
		var level = guildInfo != null ? guildInfo.level : 1;

		ShowMyGuildPosition(true);

		SetMyGuildRanking(new WorldBossGuildLeadboardDataModel()
		{
			isEmptyModel = false,
			currentGuildRank = currentGuildRank,
			model = new WorldBossGuildLeadboardViewModel
			{
				rank = currentGuildRank,
				guildId = guildId,
				bossDamage = 0,
				guildAvatarUrl = guildAvatarUrl,
				guildName = guildName,
				guildMasterName = guildMasterName,
				level = level,
				trophiesRewarded = 0
			}
		});
	}

	private WorldBossGuildLeadboardDataModel GetMyGuildRanking()
    {
		return new WorldBossGuildLeadboardDataModel()
		{
			isEmptyModel = false,
			currentGuildRank = currentGuildRank,
			model = CreateItemModel(leaderboard.guildRank)
		};
	}

	public void Hide()
    {
		gameObject.SetActive(false);
    }

    public virtual WorldBossGuildLeadboardDataModel GetDataAt(int index)
    {
		// Indexes past the real ranks fall into the extra slot counted by GetDataCount and get an
		// empty model.
		if (index >= leaderboard.ranks.Count)
        {
            return new WorldBossGuildLeadboardDataModel
            {
				isEmptyModel = true,
				model = null
			};
        }
		var currentIndex = currentGuildRank - 1;
		if (willShowMyPosition)
        {
			ShowMyGuildPosition(true);
		}
		else
        {
			// Example: rank 5 with 50 ranks checks item 4. The pinned row appears only while that
			// row is off screen.
			ShowMyGuildPosition(!scrollView.CheckItemVisible(currentIndex % leaderboard.ranks.Count) && currentGuildRank != 0);
		}
		return new WorldBossGuildLeadboardDataModel
		{
			isEmptyModel = false,
			currentGuildRank = currentGuildRank,
			model = CreateItemModel(leaderboard.ranks[index])
		};
    }

	protected WorldBossGuildLeadboardViewModel CreateItemModel(WorldBossGuildLeaderboardRankData data)
    {
		return new WorldBossGuildLeadboardViewModel()
		{
			bossDamage = data.max_total_damage,
			guildName = data.guild.name,
			guildId = data.guild.id,
			guildAvatarUrl = data.guild.extra_data.guild_symbol,
			guildMasterName = data.guild.owner.GetOwnerName(),
			level = data.guild.level,
			rank = data.rank,
			trophiesRewarded = data.reward.trophies
		};
	}

	public void ShowMyGuildPosition(bool value, bool force = false)
    {
		isShowMyPosition = value;
		// isShowMyPosition feeds GetDataCount, so toggling this changes the row count on the next
		// refresh.
		currentGuildItem.gameObject.SetActive(value);
    }

	public void SetMyGuildRanking(WorldBossGuildLeadboardDataModel data)
    {
		if (data == null)
		{
			currentGuildDataModel = null;
			return;
		}
		currentGuildDataModel = data;
		// -1 is passed as the index because the pinned item is not a list row.
		currentGuildItem.ApplyData(-1, currentGuildDataModel);
	}

	public virtual int GetDataCount()
    {
		var count = leaderboard.ranks.Count;
		// Example: 100 ranks with the pinned row shown gives 101.
		return count + ((willShowMyPosition || isShowMyPosition) ? 1 : 0);
    }
}
