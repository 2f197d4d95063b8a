/*
 * Shows the hero ranking in pages taken from the cached personal leaderboard, alongside a pinned
 * row and detail panel for the signed-in player. Opening or paging runs OnPagingChanged. LoadData
 * slices the page into dataShouldShow and fills the pinned row, then RefreshPage rebuilds the
 * scroll view, which reads rows through GetDataCount and GetDataAt. Clicks set selectedRank and
 * refresh the panel through ShowUserData, and each row compares its rank with selectedRank and
 * currentUserRank for highlighting. Compared with the campaign view, rows here carry a hero id and
 * level, and the pinned row is marked selected whenever it is rewritten.
 */
using Com.Reneverse.GamedevEssentials.HRZ_Leaderboard;
using Doozy.Runtime.UIManager.Components;
using System.Collections.Generic;
using UnityEngine;
using Cysharp.Threading.Tasks;
using System.Linq;
using System.Threading.Tasks;

/// <summary>
/// Serves as both datasource and delegate of its own scroll view.
/// </summary>
public class HeroLeaderboard : BaseLeaderboardView,
    ILeaderboardHeroBrowserScrollViewDatasource,
    ILeaderboardHeroBrowserScrollViewDelegate
{
    /// <summary>
    /// Stat the player's position during current loading
    /// </summary>
    private int currentUserRank = -1;
    /// <summary>
    /// Whether it's show my self or selected item 
    /// </summary>
    private int selectedRank = -1;
    
    /// <summary>
    /// Inspector references that Awake uses directly, so all must be assigned.
    /// </summary>
    [SerializeField] private LeaderboardHeroBrowserScrollView scrollView;
    [SerializeField] private PaginationHolder pagination;
    [SerializeField] private PersonalLeaderboardHeroItem currentUserItem;
    [SerializeField] private RectTransform boardRectTransform;
    /// <summary>
    /// Stored on the first ShowPagination call and reused, so the bonus height is added to the
    /// original size rather than compounded.
    /// </summary>
    private Vector2? defaultTableSize = null;
    [SerializeField] private float hidePaginationBonusHeight;

    /// <summary>
    /// Leaderboard's data of the user
    /// </summary>
    private PersonalLeaderboardViewModel personalLeaderboard;

    /// <summary>
    /// Connects this view to the scroll view, pagination and pinned-row callbacks; OnDestroy
    /// disconnects the same four.
    /// </summary>
    private void Awake()
    {
        scrollView.Datasource = this;
        scrollView.Delegate = this;
        pagination.onSelectIndex = OnPagingChanged;
        currentUserItem.onSelected = OnCurrentUserClicked;
    }

    private void OnDestroy()
    {
        scrollView.Datasource = null;
        scrollView.Delegate = null;
        pagination.onSelectIndex = null;
        currentUserItem.onSelected = null;
    }

    /// <summary>
    /// Clearing the selection makes LoadData fill the panel with the player's own data. The page
    /// last shown is reloaded because currentPageIndex persists between openings.
    /// </summary>
    public override void Open()
    {
        base.Open();
        selectedRank = -1;
        personalLeaderboard = APIManager.Data.PersonalLeaderboardViewModel;
        OnPagingChanged(currentPageIndex);
    }

    /// <summary>
    /// Paging change action 
    /// </summary>
    /// <param name="index"></param>
    private void OnPagingChanged(int index)
    {
        currentPageIndex = index;
        // Not awaited: the page slice and pagination are ready before RefreshPage, while the
        // no-rank branch of LoadData completes after its fetch.
        LoadData(currentPageIndex, pageSize);
        RefreshPage();
    }

    /// <summary>
    /// Display/ hide paging based on pageCount
    /// </summary>
    /// <param name="page"></param>
    /// <param name="pageCount"></param>
    private void ShowPagination(int page, int pageCount)
    {
        if (defaultTableSize == null)
        {
            defaultTableSize = boardRectTransform.sizeDelta;
        }

        // One page or none hides pagination and enlarges the board by hidePaginationBonusHeight.
        // Otherwise the stored size is restored and the pager is updated.
        if (pageCount <= 1)
        {
            boardRectTransform.sizeDelta = defaultTableSize.Value + Vector2.up * hidePaginationBonusHeight;
            pagination.gameObject.SetActive(false);
        }
        else
        {
            boardRectTransform.sizeDelta = defaultTableSize.Value;
            pagination.gameObject.SetActive(true);
            pagination.SetData(page, pageCount);
        }
    }

    /// <summary>
    /// How many hero item per page 
    /// </summary>
    private int pageSize = 20;
    /// <summary>
    /// Current shown page 
    /// </summary>
    private int currentPageIndex = 1;

    /// <summary>
    /// List hero records will show 
    /// </summary>
    private List<HeroLeaderboardRecordData> dataShouldShow = new();

    /// <summary>
    /// Fetch user's data if exists and show it in special column 
    /// </summary>
    /// <param name="page"></param>
    /// <param name="pageSize"></param>
    public async void LoadData(int page = 1, int pageSize = 20)
    {
        dataShouldShow ??= new List<HeroLeaderboardRecordData>();
        dataShouldShow.Clear();

        // Rounds up: 41 records at 20 per page give 2 + 1 = 3 pages, and 0 records give 0 pages.
        var pageCount = personalLeaderboard.HeroLeaderboard.listRanks.Count /
                        pageSize + (personalLeaderboard.HeroLeaderboard.listRanks.Count % pageSize > 0 ? 1 : 0);
        ShowPagination(page, pageCount);

        if (personalLeaderboard.HeroLeaderboard.listRanks.Count > 0)
        {
            // 1-based page: page 2 reads indexes 20 to 39, skipping any beyond the list.
            for (int i = pageSize * (page - 1); i < pageSize * page; i++)
            {
                if (i < personalLeaderboard.HeroLeaderboard.listRanks.Count)
                    dataShouldShow.Add(personalLeaderboard.HeroLeaderboard.listRanks[i]);
            }
        }

        // setup first user row information
        if (personalLeaderboard.HeroLeaderboard.userRank != null)
        {
            // Kept regardless of selection, since the pinned-row visibility and highlight are
            // computed from it.
            currentUserRank = personalLeaderboard.HeroLeaderboard.userRank.rank;
            // Leaves the panel alone while a row is selected, so paging does not discard the
            // chosen row's details.
            if (selectedRank == -1)
            {
                ShowUserData(new LeaderboardHeroViewData()
                {
                    userName = personalLeaderboard.HeroLeaderboard.userRank.user.GetUserName(),
                    rank = personalLeaderboard.HeroLeaderboard.userRank.rank,
                    heroLevel = personalLeaderboard.HeroLeaderboard.userRank.level,
                    guildName = personalLeaderboard.HeroLeaderboard.userRank.GetGuildName(),
                    userAvatarUrl = personalLeaderboard.HeroLeaderboard.userRank.user.GetUserAvatarUrl(),
                    heroId = personalLeaderboard.HeroLeaderboard.userRank.hero.ingame_id,
                    userDescription = personalLeaderboard.HeroLeaderboard.userRank.user.GetUserDescription()
                },
                    personalLeaderboard.HeroLeaderboard.userRank.hero.ingame_id,
                    personalLeaderboard.HeroLeaderboard.userRank.hero.equipped, isMineUser: true);
            }
        }
        else
        {
            // Activated before the await, so the padding slot is counted while the profile fetch
            // is pending.
            ShowMyPosition(true);
            currentUserRank = -1;
            await ShowDefaultUserInfo();
        }
        // For page 3 of size 20, rank 45 lies within 40 to 60 and gives false, while rank 70 or no
        // rank gives true.
        willShowMyPosition = currentUserRank == -1
                             || currentUserRank < pageSize * (page - 1)
                             || currentUserRank > pageSize * page;
        // After Open, with no record, both ranks are -1 and the pinned row is highlighted.
        currentUserItem.SetSelected(currentUserRank == selectedRank);
    }

    /// <summary>
    /// Show user's default data if user wasn't record any hero before 
    /// Example: new player or setup server problem 
    /// </summary>
    /// <returns></returns>
    private async Task ShowDefaultUserInfo()
    {
        // Fallback for a player with no hero record: the profile is combined with the strongest
        // cached hero.
        var myData = await APIManager.Data.VmMyInfo.FetchMyInfo();
        var listHeroInfo = APIManager.Data.VmListHero.DictCachedHero;
        HeroDataModel heroDataShouldShow = null;
        // Only a strictly higher level replaces the current choice, so the earliest hero wins a
        // tie. The loop expects at least one cached hero.
        foreach (var hero in listHeroInfo.Values)
        {
            if (heroDataShouldShow == null)
            {
                heroDataShouldShow = hero.HeroData;
            }
            else if (hero.HeroData.level > heroDataShouldShow.level)
            {
                heroDataShouldShow = hero.HeroData;
            }
        }

        // Rank -1 marks the missing record. heroLevel and heroId come from the chosen hero, and
        // its equipment is mapped to rarity and in-game id.
        ShowUserData(new LeaderboardHeroViewData()
        {
            userName = myData.Name,
            rank = -1,
            heroLevel = heroDataShouldShow.level,
            heroId = heroDataShouldShow.ingame_id.ToString(),
            guildName = myData.user_guild_profile?.guild?.name,
            userAvatarUrl = myData.extra_data.avatar_code,
            userDescription = myData.extra_data.leaderboard_intro
        },
            heroDataShouldShow.ingame_id.ToString(), heroDataShouldShow.equipped.Select(equipped => new BaseLeaderboardEquippedData()
            {
                equipment = new BaseLeaderboardEquipppedDetailData()
                {
                    rarity = equipped.equipment.rarity
                },
                equipment_id = equipped.equipment.ingame_id
            }).ToList(), isMineUser: true);
    }

    /// <summary>
    /// Show user data and equipped data on the display
    /// </summary>
    /// <param name="dataModel"></param>
    /// <param name="heroId"></param>
    /// <param name="equipped"></param>
    protected override void ShowUserData(BaseLeaderboardItemModel dataModel, string heroId,
        List<BaseLeaderboardEquippedData> equipped, bool isMineUser = false, bool applyUserDataRow = true)
    {
        // applyUserDataRow is forwarded to the base here. The cast throws InvalidCastException
        // unless the model is a LeaderboardHeroViewData.
        base.ShowUserData(dataModel, heroId, equipped, isMineUser, applyUserDataRow);
        LeaderboardHeroViewData viewModel = (LeaderboardHeroViewData)dataModel;
        // When applied, the pinned row shows the hero id and level and is marked selected; row
        // clicks pass false to keep it unchanged.
        if (applyUserDataRow)
        {
            currentUserItem.ApplyData(dataModel.rank, dataModel.userName, dataModel.userAvatarUrl,
            dataModel.guildName, heroId, viewModel.heroLevel);
            currentUserItem.SetSelected(true);
        }
    }

    /// <summary>
    /// Force Refresh current displaying page
    /// </summary>
    private async void RefreshPage()
    {
        // case our gameobject is not active/visible
        if (!scrollView.gameObject.activeInHierarchy)
        {
            // Defers Init and RefreshView until the scroll view is active in the hierarchy.
            await UniTask.WaitUntil(() => scrollView.gameObject.activeInHierarchy);
        }

        // Reassigns the datasource if it was cleared, because RefreshView reads it directly.
        if (scrollView.Datasource == null)
        {
            scrollView.Datasource = this;
        }

        // Initialises once; later calls only refresh the count.
        if (!scrollView.IsInitialized)
        {
            scrollView.Init();
        }
        scrollView.RefreshView();
    }

    /// <summary>
    /// Scroll view datasource: item data at the given index
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public LeaderboardHeroItemData GetDataAt(int index)
    {
        // The extra padding index has no record and becomes an empty model.
        if (index >= dataShouldShow.Count)
        {
            return new LeaderboardHeroItemData()
            {
                isEmptyModel = true,
            };
        }

        if (willShowMyPosition)
        {
            ShowMyPosition(true);
        }
        else
        {
            // Takes the rank itself modulo pageSize, so rank 25 checks row 5. The pinned row is
            // active when that row is not visible or the rank is negative.
            ShowMyPosition(!scrollView.CheckItemVisible(currentUserRank % pageSize) || currentUserRank < 0);
        }

        // Selected and own ranks travel with every item for row highlighting.
        return new LeaderboardHeroItemData()
        {
            currentSelectedRank = selectedRank,
            currentUserRank = currentUserRank,
            model = new LeaderboardHeroViewData()
            {
                userName = dataShouldShow[index].user.GetUserName(),
                rank = dataShouldShow[index].rank,
                heroLevel = dataShouldShow[index].level,
                guildName = dataShouldShow[index].GetGuildName(),
                userAvatarUrl = dataShouldShow[index].user.GetUserAvatarUrl(),
                heroId = dataShouldShow[index].hero.ingame_id
            }
        };
    }


    /// <summary>
    /// True after LoadData when the player has no rank or the rank falls off this page.
    /// </summary>
    private bool willShowMyPosition;
    /// <summary>
    /// Mirrors the pinned row's active state as last set by ShowMyPosition.
    /// </summary>
    private bool isShowMyPosition;
    private void ShowMyPosition(bool action)
    {
        isShowMyPosition = action;
        currentUserItem.gameObject.SetActive(action);
    }

    /// <summary>
    /// Scroll view datasource: number of items to show
    /// </summary>
    /// <returns></returns>
    public int GetDataCount()
    {
        // 20 records plus a shown or due pinned row give 21 items, the last being padding.
        return dataShouldShow.Count + ((willShowMyPosition || isShowMyPosition) ? 1 : 0);
    }
    /// <summary>
    /// Pinned-row click shows the player's own record in the panel, or the fallback profile when
    /// none exists.
    /// </summary>
    private async void OnCurrentUserClicked(int index, PersonalLeaderBoardItem item)
    {
        var data = personalLeaderboard.HeroLeaderboard.userRank;
        if (data != null)
        {
            selectedRank = data.rank;
            ShowUserData(new LeaderboardHeroViewData()
            {
                userName = data.user.GetUserName(),
                rank = data.rank,
                heroLevel = data.level,
                guildName = data.GetGuildName(),
                userAvatarUrl = data.user.GetUserAvatarUrl(),
                heroId = data.hero.ingame_id,
                userDescription = data.user.GetUserDescription()
            },
            data.hero.ingame_id, data.hero.equipped, isMineUser: data.rank == currentUserRank, applyUserDataRow: false);
        }
        else
        {
            selectedRank = -1;
            await ShowDefaultUserInfo();
        }
        // Rebinds visible rows so highlights reflect the new selection.
        scrollView.Refresh(false);

        currentUserItem.SetSelected(true);
    }

    /// <summary>
    /// Ignores the padding slot, which has no record behind it.
    /// </summary>
    public void OnItemSelect(int index, PersonalLeaderBoardItem item)
    {
        if (index >= dataShouldShow.Count)
        {
            return;
        }
        var data = dataShouldShow[index];
        selectedRank = data.rank;
        scrollView.Refresh(false);
        // The pinned row is highlighted only if the chosen row is the player's own rank.
        currentUserItem.SetSelected(data.rank == currentUserRank);
        ShowUserData(new LeaderboardHeroViewData()
        {
            userName = data.user.GetUserName(),
            rank = data.rank,
            heroLevel = data.level,
            guildName = data.GetGuildName(),
            userAvatarUrl = data.user.GetUserAvatarUrl(),
            heroId = data.hero.ingame_id,
            userDescription = data.user.GetUserDescription()
        },
            data.hero.ingame_id, data.hero.equipped, isMineUser: data.rank == currentUserRank, applyUserDataRow: false);
    }
}
