/*
 * Shows one page of a guild season activity leaderboard, filtered by whichever tab toggle is on,
 * with numbered page buttons, previous/next arrows and pull-to-refresh. Each trigger sets
 * currentTab or currentPage and then calls LoadData. LoadData fetches that page for the first
 * listed guild season and stores the rows in ListData. It then rebuilds the scroller and page
 * buttons and sends the player's own row to the myRank cell. GetCellView turns a row's index into
 * an absolute rank using currentPage and limit.
 */
using System;
using System.Collections.Generic;
using Com.TheFallenGames.OSA.Util.PullToRefresh;
using Cysharp.Threading.Tasks;
using EnhancedUI.EnhancedScroller;
using Lean.Gui;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ActivityGuildSeasonPanel :
    ScrollRowBasePanel<ActivityData.ActivityUserData, ItemUIRowGuildActivity>
{
    /// <summary>
    /// Rows per page; also used to derive maxPage and to turn page-local indexes into absolute
    /// ranks.
    /// </summary>
    [SerializeField] private int limit = 20;
    [SerializeField] private int totalPageShow = 5;

    [SerializeField] private Transform tabHolder;
    [SerializeField] private Transform buttonPageHolder;

    [SerializeField] private PullToRefreshBehaviour pullToRefreshBehaviour;
    [SerializeField] private Button prevPage;
    [SerializeField] private Button nextPage;

    [SerializeField] private EnhancedScrollerCellView myRank;

    [SerializeField] private GameObject goEmpty;

    public ActivityData.ActivityUserData PlayerData;
    private int currentPage = 1;

    private string currentTab;
    private int maxPage;

    private ViewModelFetch<List<GuildSeasonDataModel>> VmGuildSeason => APIManager.Data.VmListGuildSeason;

    protected override void Awake()
    {
        base.Awake();

        pullToRefreshBehaviour.OnRefreshWithSign.AddListener(OnRefreshWithSign);

        nextPage.onClick.AddListener(NextPage);
        prevPage.onClick.AddListener(PrevPage);

        // Each child of tabHolder is a toggle whose GameObject name is sent as the tab filter, and
        // switching tab restarts at page 1. The first child's name is the default before any
        // toggle fires.
        for (int i = 0; i < tabHolder.childCount; i++)
        {
            var tab = tabHolder.GetChild(i).GetComponent<LeanToggle>();
            tab.OnOn.AddListener(() =>
            {
                currentTab = tab.name;
                currentPage = 1;
                LoadData().Forget();
            });

            if (i == 0)
                currentTab = tab.name;
        }
    }

    private void OnDestroy()
    {
        pullToRefreshBehaviour.OnRefreshWithSign.RemoveListener(OnRefreshWithSign);
    }

    private void OnRefreshWithSign(float sign)
    {
        // Only a non-negative sign reloads the current page.
        if (sign < 0)
            return;

        LoadData();
    }

    public override async void Open()
    {
        base.Open();
        await LoadData();
    }

    private async UniTask ReloadButtonsPage()
    {
        // Waits until LoadData has computed a page count, so the layout below never runs with
        // maxPage at zero.
        await UniTask.WaitUntil(() => maxPage > 0);
        int totalPage = Mathf.Min(totalPageShow, maxPage);
        // Centres the window of buttons on currentPage, clamped to the first and last pages.
        // Example: totalPageShow 5, maxPage 10 and currentPage 7 give min(7 - 2 - 1, 10 - 5) = 4,
        // so the buttons show pages 5 to 9.
        var offsetPage = Mathf.Max(0, Mathf.Min(currentPage - totalPageShow / 2 - 1, maxPage - totalPageShow));
        for (int i = 0; i < totalPage; i++)
        {
            var page = offsetPage + 1;
            GameObject newButtonPage;
            // Existing button children are reused; extra ones are cloned from the first child, so
            // buttonPageHolder must keep at least one child.
            if (i >= buttonPageHolder.childCount)
                newButtonPage = Instantiate(buttonPageHolder.GetChild(0).gameObject, buttonPageHolder);
            else
                newButtonPage = buttonPageHolder.GetChild(i).gameObject;

            newButtonPage.SetActive(true);
            LeanToggle lean = newButtonPage.GetComponent<LeanToggle>();
            lean.OnOn.RemoveAllListeners();
            lean.OnOn.AddListener(() =>
            {
                currentPage = page;
                LoadData().Forget();
            });

            if (currentPage == page)
                lean.TurnOn();
            else
                lean.TurnOff();

            lean.GetComponentInChildren<TMP_Text>().text = page.ToString();
            offsetPage++;
        }

        for (int i = totalPage; i < buttonPageHolder.childCount; i++)
            buttonPageHolder.GetChild(i).gameObject.SetActive(false);
    }


    protected override void InitData()
    {
    }

    public override void Close()
    {
        base.Close();
    }

    protected override async UniTask LoadData()
    {
        try
        {
            this.ShowApiLoadingScreen();
            ListData = new();

            var serializedData =
                await APIGame.GetGuildLeaderboard(VmGuildSeason.Value[0].id, currentTab, (currentPage - 1) * limit, limit);

            // Ceiling division: a total of 41 with limit 20 gives 2 + 1 = 3 pages.
            maxPage = serializedData.total / limit + (serializedData.total % limit > 0 ? 1 : 0);

            ListData = serializedData.data;
            goEmpty.SetActive(ListData.Count == 0);

            ReloadScroll();
            ReloadButtonsPage().Forget();

            var myInfo = APIManager.Data.VmMyInfo.MyInfo;

            // When the response has no player row, a placeholder with rank 0 is built from the
            // local profile, and the row renders rank 0 as "--".
            PlayerData = serializedData.player ?? new ActivityData.ActivityUserData()
            {
                trophy = 0,
                user = new ActivityData.UserData()
                {
                    id = myInfo.id,
                    name = myInfo.name,
                    extra_data = myInfo.extra_data,
                    mirai_id = myInfo.mirai_id
                },
                rank = 0,
            };

            myRank.SendMessage("LoadData", PlayerData);
            this.HideApiLoadingScreen();
        }
        catch (Exception e)
        {
            // On failure the list is emptied, the page buttons are redrawn, and the loading screen
            // stays up one extra second.
            ListData.Clear();
            ReloadScroll();
            ReloadButtonsPage().Forget();
            await UniTask.Delay(1000);
            this.HideApiLoadingScreen();
        }

        // Arrow visibility is set after success or failure, from the current page and the last
        // known maxPage.
        prevPage.gameObject.SetActive(currentPage > 1);
        nextPage.gameObject.SetActive(currentPage < maxPage);
    }

    #region OSA Implementation

    public override EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        var cellView = scroller.GetCellView(prefabCellView);
        var itemRank = cellView.GetComponent<ItemUIRowGuildActivity>();
        var item = ListData[dataIndex];
        itemRank.LoadData(item);
        // The rank is absolute across pages: index 0 on page 2 with limit 20 shows 21.
        itemRank.SetItemRank(dataIndex + (currentPage - 1) * limit + 1);
        cellView.gameObject.SetActive(true);
        return cellView;
    }

    #endregion

    #region Modifier

    private void NextPage()
    {
        currentPage++;
        LoadData();
    }

    private void PrevPage()
    {
        currentPage--;
        LoadData();
    }

    #endregion
}
