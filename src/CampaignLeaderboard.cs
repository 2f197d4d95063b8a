/*
 * Shows the campaign ranking for the cached personal leaderboard in pages of pageSize records. It
 * also keeps a pinned row and a detail panel for the signed-in player. Opening the view or
 * changing page runs OnPagingChanged. That calls LoadData, which slices the page into
 * dataShouldShow and fills the pinned row, and then RefreshPage, which rebuilds the scroll view.
 * The scroll view reads rows back through GetDataCount and GetDataAt. Row clicks and pinned-row
 * clicks set selectedRank, which every row receives to draw its highlight, and fill the detail
 * panel through ShowUserData. currentUserRank, willShowMyPosition and isShowMyPosition together
 * decide whether the pinned row is active and whether one empty padding item is appended to the
 * list.
 */
using Com.Reneverse.GamedevEssentials.HRZ_Leaderboard;
using Doozy.Runtime.UIManager.Components;
using System.Collections.Generic;
using UnityEngine;
using Cysharp.Threading.Tasks;
using BestHTTP.SignalRCore;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Threading.Tasks;
using BehaviorDesigner.Runtime;

/// <summary>
/// Acts as its own scroll view's datasource and delegate, so the scroll view calls back into
/// GetDataCount, GetDataAt and OnItemSelect.
/// </summary>
public class CampaignLeaderboard : BaseLeaderboardView,
    ILeaderboardCampaignBrowserScrollViewDatasource,
    LeaderboardCampaignBrowserScrollViewDelegate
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
    /// Inspector references; Awake uses scrollView, pagination and currentUserItem directly, so all
    /// three must be assigned in the scene.
    /// </summary>
    [SerializeField] private LeaderboardCampaignBrowserScrollView scrollView;
    [SerializeField] private PaginationHolder pagination;
    [SerializeField] private PersonalLeaderBoardCampaignItem currentUserItem;
    [SerializeField] private RectTransform boardRectTransform;
    /// <summary>
    /// Captured on the first ShowPagination call and reused as the base size afterwards, so
    /// repeated page changes never stack the bonus height.
    /// </summary>
    private Vector2? defaultTableSize = null;
    /// <summary>
    /// Height added to the board while pagination is hidden, letting the table fill the freed
    /// space.
    /// </summary>
    [SerializeField] private float hidePaginationBonusHeight;

    /// <summary>
    /// Leaderboard's data of the user
    /// </summary>
    private PersonalLeaderboardViewModel personalLeaderboard;

    /// <summary>
    /// Wires this view into the scroll view and the pagination and pinned-row callbacks; OnDestroy
    /// clears the same four references.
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
    /// How many campaign item per page 
    /// </summary>
    private int pageSize = 20;
    /// <summary>
    /// Current shown page 
    /// </summary>
    private int currentPageIndex = 1;

    /// <summary>
    /// List campaign records will show 
    /// </summary>
    private List<CampaignLeaderboardRecordData> dataShouldShow = new();

    /// <summary>
    /// Clearing selectedRank makes LoadData show the player's own data in the panel.
    /// currentPageIndex keeps its value between openings, so the page last viewed is loaded again.
    /// </summary>
    public override void Open()
    {
        base.Open();
        selectedRank = -1;
        personalLeaderboard = APIManager.Data.PersonalLeaderboardViewModel;
        OnPagingChanged(currentPageIndex);
    }

    /// <summary>
    /// Display/ hide paging based on pageCount
    /// </summary>
    /// <param name="page"></param>
    /// <param name="pageCount"></param>
    private void ShowPagination(int page, int pageCount)
    {
        // Taken lazily so the stored size is the layout value before this method ever changes it.
        if (defaultTableSize == null)
        {
            defaultTableSize = boardRectTransform.sizeDelta;
        }

        // With 0 or 1 pages the pagination is hidden and the board grows. For example, a base
        // height of 600 with a bonus of 80 gives 680, and a later multi-page call restores 600.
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
    /// Fetch user's data if exists and show it in special column 
    /// </summary>
    /// <param name="page"></param>
    /// <param name="pageSize"></param>
    public async void LoadData(int page = 1, int pageSize = 20)
    {
        dataShouldShow ??= new List<CampaignLeaderboardRecordData>();
        dataShouldShow.Clear();

        // Ceiling division. 45 records with pageSize 20 give 45/20 = 2, plus 1 for the remainder
        // 5, so 3 pages. 40 records give exactly 2, and an empty list gives 0, which hides
        // pagination.
        var pageCount = personalLeaderboard.CampaignLeaderboard.listRanks.Count /
                        pageSize + (personalLeaderboard.CampaignLeaderboard.listRanks.Count % pageSize > 0 ? 1 : 0);
        ShowPagination(page, pageCount);

        if (personalLeaderboard.CampaignLeaderboard.listRanks.Count > 0)
        {
            // Pages are 1-based: page 3 scans indexes 40 to 59, and the bounds check keeps only 40
            // to 44 when there are 45 records.
            for (int i = pageSize * (page - 1); i < pageSize * page; i++)
            {
                if (i < personalLeaderboard.CampaignLeaderboard.listRanks.Count)
                    dataShouldShow.Add(personalLeaderboard.CampaignLeaderboard.listRanks[i]);
            }
        }

        // setup first user row information
        if (personalLeaderboard.CampaignLeaderboard.userRank != null)
        {
            // Stored even while another row is selected, because the pinned-row visibility and
            // highlight both compare against it.
            currentUserRank = personalLeaderboard.CampaignLeaderboard.userRank.rank;
            // The panel and pinned row are rewritten only while nothing is selected, so turning
            // pages keeps a chosen row's details on screen.
            if (selectedRank == -1)
            {
                ShowUserData(new LeaderboardCampaignViewData()
                {
                    userName = personalLeaderboard.CampaignLeaderboard.userRank.user.GetUserName(),
                    rank = personalLeaderboard.CampaignLeaderboard.userRank.rank,
                    highestValue = personalLeaderboard.CampaignLeaderboard.userRank.max_campaign_dungeon_id,
                    guildName = personalLeaderboard.CampaignLeaderboard.userRank.GetGuildName(),
                    userAvatarUrl = personalLeaderboard.CampaignLeaderboard.userRank.user.GetUserAvatarUrl(),
                    userDescription = personalLeaderboard.CampaignLeaderboard.userRank.user.GetUserDescription()
                },
                    personalLeaderboard.CampaignLeaderboard.userRank.hero.ingame_id,
                    personalLeaderboard.CampaignLeaderboard.userRank.hero.equipped, isMyUser: true);
            }
        }
        else
        {
            // The pinned row is activated before the await, so GetDataCount already counts the
            // padding item while the profile fetch is pending.
            ShowMyPosition(true);

            currentUserRank = -1;
            await ShowDefaultUserInfo();
        }
        // True when the player has no rank or the rank lies outside this page's span. For page 2
        // of size 20 that means a rank below 20 or above 40, so rank 15 gives true and rank 25
        // gives false.
        willShowMyPosition = currentUserRank == -1
            || currentUserRank < pageSize * (page - 1)
            || currentUserRank > pageSize * page;
        // Highlighted only when the selection is the player's own rank; with no record both values
        // are -1 after Open, so the pinned row starts highlighted.
        currentUserItem.SetSelected(currentUserRank == selectedRank);
    }

    /// <summary>
    /// Show user's default data if user wasn't record any campaign before 
    /// Example: new player or setup server problem 
    /// </summary>
    /// <returns></returns>
    private async Task ShowDefaultUserInfo()
    {
        // Fallback for a player without a campaign record: the fetched profile is paired with the
        // highest-level cached hero.
        var myData = await APIManager.Data.VmMyInfo.FetchMyInfo();
        var listHeroInfo = APIManager.Data.VmListHero.DictCachedHero;
        HeroDataModel heroDataShouldShow = null;
        // Strict greater-than keeps the first hero met among equal levels, so levels 5, 8, 8 pick
        // the first level-8 hero. At least one cached hero is expected, as the chosen hero is read
        // without a null check.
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

        // Rank -1 and highestValue 0 mark the no-record state. The hero's equipment is reduced to
        // rarity and in-game id in the leaderboard's equipped shape.
        ShowUserData(new LeaderboardCampaignViewData()
        {
            userName = myData.Name,
            rank = -1,
            highestValue = 0,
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
            }).ToList(), isMyUser: true);
    }

    /// <summary>
    /// Paging change action 
    /// </summary>
    /// <param name="index"></param>
    private void OnPagingChanged(int index)
    {
        currentPageIndex = index;
        // LoadData is async void and not awaited. It fills dataShouldShow and the pagination
        // before RefreshPage starts, but its no-rank branch finishes only after the profile fetch.
        LoadData(index, pageSize);
        RefreshPage();
    }

    /// <summary>
    /// Show user data and equipped data on the display
    /// </summary>
    /// <param name="dataModel"></param>
    /// <param name="ingame_id"></param>
    /// <param name="equipped"></param>
    protected override void ShowUserData(BaseLeaderboardItemModel dataModel, string ingame_id,
        List<BaseLeaderboardEquippedData> equipped, bool isMyUser = false, bool showUserDataRow = true)
    {
        // The base draws the detail panel. The cast then requires a LeaderboardCampaignViewData
        // and throws InvalidCastException for any other model.
        base.ShowUserData(dataModel, ingame_id, equipped, isMyUser);
        LeaderboardCampaignViewData viewModel = (LeaderboardCampaignViewData)dataModel;
        // Row selections pass false, so the pinned row keeps the player's own data while the panel
        // shows another entry.
        if (showUserDataRow)
        {
            currentUserItem.ApplyData(dataModel.rank, dataModel.userName, dataModel.userAvatarUrl,
            dataModel.guildName, viewModel.highestValue);
            currentUserItem.ShowUserItem(true);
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
            // Init and RefreshView wait until the scroll view is active; the caller resumes at
            // this await.
            await UniTask.WaitUntil(() => scrollView.gameObject.activeInHierarchy);
        }

        // Restores the datasource if it was cleared, for example by OnDestroy, because RefreshView
        // reads it directly.
        if (scrollView.Datasource == null)
        {
            scrollView.Datasource = this;
        }

        // Init runs once; later calls only reset the item count.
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
    public LeaderboardCampaignItemData GetDataAt(int index)
    {
        // Indexes past the page's records are the padding slot added by GetDataCount, drawn as an
        // empty model.
        if (index >= dataShouldShow.Count)
        {
            return new LeaderboardCampaignItemData()
            {
                isEmptyModel = true
            };
        }

        // The rank is shifted by one to a list index. Rank 25 gives index 24, and 24 % 20 = 4 is
        // the row position checked for visibility.
        int selectedRankIndex = currentUserRank - 1;
        // Each row request also updates the pinned row, so its visibility follows the rows the
        // scroll view is currently binding.
        if (willShowMyPosition)
        {
            ShowMyPosition(true);
        }
        else
        {
            // When the rank falls on this page, the pinned row stays active only if that row is
            // not visible and the rank is also negative.
            ShowMyPosition(!scrollView.CheckItemVisible(selectedRankIndex % pageSize) && currentUserRank < 0);
        }

        // Each item carries both the selected and own ranks so the row can decide its own
        // highlight.
        return new LeaderboardCampaignItemData()
        {
            currentSelectedRank = selectedRank,
            currentUserRank = currentUserRank,
            model = new LeaderboardCampaignViewData()
            {
                userName = dataShouldShow[index].user.GetUserName(),
                rank = dataShouldShow[index].rank,
                highestValue = dataShouldShow[index].max_campaign_dungeon_id,
                guildName = dataShouldShow[index].GetGuildName(),
                userAvatarUrl = dataShouldShow[index].user.GetUserAvatarUrl()
            }
        };
    }


    /// <summary>
    /// Set by LoadData: true when the player's rank is absent or off the current page.
    /// </summary>
    private bool willShowMyPosition;
    /// <summary>
    /// Last value given to ShowMyPosition, matching whether the pinned row is active.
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
        // Adds one padding slot while the pinned row is shown or due. For example, 20 records plus
        // the pinned row give 21 items, the last drawn empty.
        return dataShouldShow.Count + ((willShowMyPosition || isShowMyPosition) ? 1 : 0);
    }
    /// <summary>
    /// Pinned-row click: the panel shows the player's record without rewriting the pinned row, or
    /// the fallback profile when there is no record.
    /// </summary>
    private async void OnCurrentUserClicked(int index, PersonalLeaderBoardItem item)
    {
        var data = personalLeaderboard.CampaignLeaderboard.userRank;
        if (data != null)
        {
            selectedRank = data.rank;
            ShowUserData(new LeaderboardCampaignViewData()
            {
                userName = data.user.GetUserName(),
                rank = data.rank,
                highestValue = data.max_campaign_dungeon_id,
                guildName = data.GetGuildName(),
                userAvatarUrl = data.user.GetUserAvatarUrl(),
                userDescription = data.user.GetUserDescription()
            },
            data.hero.ingame_id, data.hero.equipped, isMyUser: data.rank == currentUserRank, showUserDataRow: false);
        }
        else
        {
            selectedRank = -1;
            await ShowDefaultUserInfo();
        }
        // Rebinds the visible rows so their highlights follow the new selectedRank.
        scrollView.Refresh(false);

        currentUserItem.SetSelected(true);
    }

    /// <summary>
    /// Row click from the scroll view; the padding slot has no record and is ignored.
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
        // The pinned row stays highlighted only when the chosen row carries the player's own rank.
        currentUserItem.SetSelected(data.rank == currentUserRank);
        ShowUserData(new LeaderboardCampaignViewData()
        {
            userName = data.user.GetUserName(),
            rank = data.rank,
            highestValue = data.max_campaign_dungeon_id,
            guildName = data.GetGuildName(),
            userAvatarUrl = data.user.GetUserAvatarUrl(),
            userDescription = data.user.GetUserDescription()
        },
            data.hero.ingame_id, data.hero.equipped, isMyUser: data.rank == currentUserRank, showUserDataRow: false);
    }
}
