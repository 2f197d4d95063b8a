/*
 * Base result panel for a finished event, plus the LeaderboardExtraData block it owns. Awake binds
 * the claim button to the subclass's ClaimListener and the close button to OnClose. Open runs the
 * base open, then the subclass Init, then leaderboardExtraData.Init. This order lets the subclass
 * set rank and claim state before the player's rank, reward cells, leaderboard list and hero
 * preview are drawn. Both classes read the leaderboard already held by APIManager.Data's event
 * view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public abstract class BaseEventResultPanel : APanel
{
    public UnityEngine.Events.UnityEvent OnClose;
    [SerializeField] protected Button btnClaim;
    [SerializeField] protected Button btnClose;
    [SerializeField] protected LeaderboardExtraData leaderboardExtraData;
    public Rank rank;
    protected bool IsInRank;
    protected bool isClaimClick;
    protected abstract void Init();
    protected abstract void ClaimListener();
    protected abstract void SetReward();
    private void Awake()
    {
        btnClaim.onClick.AddListener(ClaimListener);
        btnClose.onClick.AddListener(() => { OnClose?.Invoke(); });
    }

    private void OnDestroy()
    {
        btnClaim.onClick.RemoveAllListeners();
        btnClose.onClick.RemoveAllListeners();
    }

    public override void Open()
    {
        base.Open();
        Init();
        leaderboardExtraData.Init();
    }
}
/// <summary>
/// Serializable so its scene references show in the Unity inspector; the [NonSerialized] fields
/// rankingReward and rewards are runtime state only.
/// </summary>
[Serializable]
public class LeaderboardExtraData
{
    public CharVisualComponent charVisual;
    public RankComponent rankComponent;
    public TMPro.TMP_Text txtPlayerName;
    [NonSerialized]
    public RankingReward rankingReward;
    [NonSerialized]
    public List<RewardCell> rewards = new List<RewardCell>();
    public RewardCell rewardPrefab;
    public RectTransform rewardContainer;
    public EventLeaderboardPart eventLeaderBoardPart;
    /// <summary>
    /// Read from APIManager on every access, so it follows the latest fetched leaderboard rather
    /// than a snapshot.
    /// </summary>
    public List<RankingReward> rankingRewards { get { return APIManager.Data.EventViewModel.LeaderboardModel.rewards; } }
    BaseEventViewModel racingEventViewModel { get { return APIManager.Data.EventViewModel; } }

    /// <summary>
    /// When true, SetUserReward shows rewards without checking rank.extra_data.finished.
    /// </summary>
    public bool IsSurvival { get; set; }
    /// <summary>
    /// Looks the player up in dicRankByUserId; a player who is absent gets rank -1 and no reward
    /// cells. Unlike the overload, it also fills and opens eventLeaderBoardPart with the view
    /// model's leaderboard.
    /// </summary>
    public void Init()
    {
        var userId = APIManager.Data.VmMyInfo.MyInfo.id;
        txtPlayerName.text = APIManager.Data.VmMyInfo.MyInfo.Name;
        var isInRank = racingEventViewModel.dicRankByUserId.ContainsKey(userId);
        if (isInRank)
        {
            var rank = racingEventViewModel.dicRankByUserId[userId];
            rankComponent.SetRank(rank.rank);
            SetUserReward(rank, isInRank);
        }
        else
        {
            rankComponent.SetRank(-1);
            ClearReward();
        }
        eventLeaderBoardPart.SetData(racingEventViewModel.LeaderboardModel.leaderboard);
        eventLeaderBoardPart.Open();

        SetCharVisual();
    }
    /// <summary>
    /// Searches the given model's leaderboard by user_id instead of the view model's dictionary,
    /// and leaves eventLeaderBoardPart untouched.
    /// </summary>
    public void Init(LeaderboardModel leaderboardModel)
    {
        var userId = APIManager.Data.VmMyInfo.MyInfo.id;
        txtPlayerName.text = APIManager.Data.VmMyInfo.MyInfo.Name;
        SetCharVisual();
        var rank = leaderboardModel.leaderboard.FirstOrDefault(x => x.user_id == userId);
        if (rank != null)
        {
            rankComponent.SetRank(rank.rank);
            SetUserReward(rank, true);
        }
        else
        {
            rankComponent.SetRank(-1);
            ClearReward();
        }
    }

    /// <summary>
    /// Rebuilds the cells for the reward entry whose Rank equals rank.rank: one cell per ItemIDs
    /// entry, paired by position with ItemValues, then one for equipment and one for trophies. For
    /// example, rank 2 matching ItemIDs [5,7] with ItemValues [100,3] yields cells (5,100) and
    /// (7,3).
    /// </summary>
    public void SetUserReward(Rank rank, bool isInRank)
    {
        ClearReward();
        var isFinished = true;
        if (!IsSurvival)
        {
            isFinished = rank.extra_data.finished;
        }
        if (isFinished)
        {

            if (isInRank)
            {
                rankingReward = null;
                foreach (var rankReward in rankingRewards)
                {
                    if (rank.rank == rankReward.Rank)
                    {
                        rankingReward = rankReward;
                        break;
                    }
                }
                if (rankingReward != null && rank.rank == rankingReward.Rank)
                {
                    int index = 0;
                    foreach (int id in rankingReward.ItemIDs)
                    {
                        var itemUI = GameObject.Instantiate(rewardPrefab, rewardContainer);
                        itemUI.InitGameItem(id, rankingReward.ItemValues[index]);
                        rewards.Add(itemUI);
                        index++;
                    }
                    if (int.TryParse(rankingReward.EquipmentIDs, out int heroId))
                    {
                        var itemUI = GameObject.Instantiate(rewardPrefab, rewardContainer);
                        itemUI.InitEquip(heroId, rankingReward.EquipmentRarities);
                        rewards.Add(itemUI);
                    }
                    if (rankingReward.GuildTrophies > 0)
                    {
                        var itemUI = GameObject.Instantiate(rewardPrefab, rewardContainer);
                        itemUI.SetTrophy(rankingReward.GuildTrophies);
                        rewards.Add(itemUI);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Destroys the cell GameObjects and empties the list, so repeated Init calls don't stack
    /// cells.
    /// </summary>
    public void ClearReward()
    {
        foreach (var reward in rewards)
        {
            GameObject.Destroy(reward.gameObject);
        }
        rewards.Clear();
    }

    /// <summary>
    /// Previews the currently selected hero with its equipped items, not the hero recorded in the
    /// rank.
    /// </summary>
    public void SetCharVisual()
    {
        var hero = APIManager.Data.VmListHero.SelectedHero.HeroData;
        int heroID = hero.ingame_id;
        List<HeroEquipmentDataModel> equippedData = hero.equipped;
        charVisual.ShowCharacter(heroID, equippedData, default);
    }
}
