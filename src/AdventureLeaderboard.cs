/*
 * Shows a paged challenge leaderboard. SetLeaderboard must run before Open, because Open checks
 * the stored model, fills the user's own row and then calls Init. Init takes one 50-entry page of
 * the rank list, pairs each rank with the first reward tier that matches it, and feeds the rows to
 * the scroller and the page count to the pagination. Picking a page re-runs Init with the new page
 * number.
 */
using System.Collections.Generic;
using System.Linq;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

public class AdventureChallengeLeaderboard : MonoBehaviour
{
	[SerializeField] private ChallengeLeaderboardScroller scroller;

	[SerializeField] private Button btnClose;
	[SerializeField] private ChallengeLeaderboardItem userLeaderboard;
	[SerializeField] private PaginationHolder pagination;

	private LevelEditor.Content.Scriptable.AdventureV2LeaderboardModel leaderBoard;
	private IChallengeAdventureConfig adventureConfig;
	/// <summary>
	/// The page number starts at 1. Init turns it into a start index with (curPage - 1) * 50.
	/// </summary>
	private int curPage;

	private void Awake()
	{
		btnClose.onClick.AddListener(OnClose);
		pagination.onSelectIndex += PageSelect;
	}

	private void OnDestroy()
	{
		btnClose.onClick.RemoveAllListeners();
		// Removes the handler added in Awake, so pagination events stop calling into a destroyed
		// panel.
		pagination.onSelectIndex -= PageSelect;
	}

	private void OnClose()
	{
		Close();
	}

	public void Open()
	{
		// The panel is activated before validation. With missing data it still shows, but its rows
		// are not rebuilt.
		gameObject.SetActive(true);
		if (!ValidateData())
		{
			return;
		}
		ChallengeLeaderboardData data = new ChallengeLeaderboardData()
		{
			rank = leaderBoard.user_rank,
			reward = GetRewardByRank(leaderBoard.user_rank),
		};
		userLeaderboard.UpdateContent(data);
		curPage = 1;
		Init();
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	private void Init()
	{
		var items = new List<ChallengeLeaderboardData>();
		var pageInfo = 50;
		// Example: page 3 gives start index 100, so the page holds entries 100 to 149.
		var startIndex = (curPage - 1) * pageInfo;
		for (int i = startIndex; i < startIndex + pageInfo; i++)
		{
			// The last page can be short, so the loop stops at the end of the list.
			if (i >= leaderBoard.list_ranks.Count)
			{
				break;
			}
			ChallengeLeaderboardData data = new ChallengeLeaderboardData()
			{
				rank = leaderBoard.list_ranks[i],
				reward = GetRewardByRank(leaderBoard.list_ranks[i])
			};
			items.Add(data);
		}

		scroller.UpdateData(items);
		if (leaderBoard.list_ranks.Count > 0)
		{
			// Rounds the page count up. Example: 120 ranks give 2 full pages, and the remainder of
			// 20 adds a third.
			var pageCount = leaderBoard.list_ranks.Count / pageInfo;
			if (leaderBoard.list_ranks.Count % pageInfo > 0)
			{
				pageCount++;
			}
			pagination.SetData(1, pageCount);
			pagination.gameObject.SetActive(pageCount > 1);
		}
		else
		{
			pagination.gameObject.SetActive(false);
		}
	}

	private void PageSelect(int obj)
	{
		curPage = obj;
		Init();
	}

	public void SetLeaderboard(LevelEditor.Content.Scriptable.AdventureV2LeaderboardModel leaderBoard,
	                           IChallengeAdventureConfig config)
	{
		this.leaderBoard = leaderBoard;
		this.adventureConfig = config;
	}

	private bool ValidateData()
	{
		if (leaderBoard == null || leaderBoard.list_ranks == null)
		{
			return false;
		}

		return true;
	}

	private IChallengeRankingReward GetRewardByRank(LevelEditor.Content.Scriptable.AdventureV2Rank rankModel)
	{
		// A null rank entry gets a null reward rather than a config lookup.
		if (rankModel == null)
		{
			return null;
		}

		var rank = rankModel.rank;
		// Tiers are checked in config order and the first one where IsInRank is true wins. If no
		// tier matches, the reward is null.
		foreach (var rankingReward in adventureConfig.Challenge_reward_ranking)
		{
			if (rankingReward.IsInRank(rank))
			{
				return rankingReward;
			}
		}

		return null;
	}
}
