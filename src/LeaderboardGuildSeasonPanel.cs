/*
 * Shows the guild season leaderboard one page at a time, using the leaderboard id of the first
 * season in the shared list. Page buttons, previous/next arrows and pull-to-refresh all set
 * currentPage and call LoadData. LoadData fetches that page, computes maxPage from the returned
 * count, refreshes the scroller and rebuilds the page buttons. Each cell gets its guild data and
 * an absolute rank derived from currentPage and limit.
 */
using System;
using System.Collections.Generic;
using Com.TheFallenGames.OSA.Util.PullToRefresh;
using Cysharp.Threading.Tasks;
using EnhancedUI.EnhancedScroller;
using Mirai;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardGuildSeasonPanel : ScrollRowBasePanel<GuildScoreData, ItemUIRowGuildSeason>
{
    /// <summary>
    /// Page size, also used for maxPage and for absolute ranks.
    /// </summary>
    [SerializeField] private int limit = 20;
    [SerializeField] private int totalPageShow = 5;

    [SerializeField] private Transform buttonPageHolder;

    [SerializeField] private PullToRefreshBehaviour pullToRefreshBehaviour;
    [SerializeField] private Button prevPage;
    [SerializeField] private Button nextPage;

    private int currentPage = 1;

    private int maxPage;

    private ViewModelFetch<List<GuildSeasonDataModel>> VmGuildSeason => APIManager.Data.VmListGuildSeason;

    protected override void Awake()
    {
        base.Awake();

        pullToRefreshBehaviour.OnRefreshWithSign.AddListener(OnRefreshWithSign);

        nextPage.onClick.AddListener(NextPage);
        prevPage.onClick.AddListener(PrevPage);
    }

    private void OnDestroy()
    {
        pullToRefreshBehaviour.OnRefreshWithSign.RemoveListener(OnRefreshWithSign);
    }

    private void OnRefreshWithSign(float sign)
    {
        // Negative refresh signs are ignored; other signs reload the current page.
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
        // Waits for a load to set maxPage before laying out buttons.
        await UniTask.WaitUntil(() => maxPage > 0);
        int totalPage = Mathf.Min(totalPageShow, maxPage);
        // Keeps currentPage near the middle of the visible buttons. With 5 shown, 3 pages in total
        // and currentPage 3, min(3 - 2 - 1, 3 - 5) = -2 clamps to 0, so pages 1 to 3 appear.
        var offsetPage = Mathf.Max(0, Mathf.Min(currentPage - totalPageShow / 2 - 1, maxPage - totalPageShow));
        for (int i = 0; i < totalPage; i++)
        {
            var page = offsetPage + 1;
            GameObject newButtonPage;
            // Buttons beyond the existing children are cloned from the first child.
            if (i >= buttonPageHolder.childCount)
                newButtonPage = Instantiate(buttonPageHolder.GetChild(0).gameObject, buttonPageHolder);
            else
                newButtonPage = buttonPageHolder.GetChild(i).gameObject;

            newButtonPage.SetActive(true);
            var lean = newButtonPage.GetComponent<Lean.Gui.LeanToggle>();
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
        // Unbinds this panel from the season view model before the base close runs.
        VmGuildSeason.UnBind(this);
        base.Close();
    }

    protected override async UniTask LoadData()
    {
        try
        {
            this.ShowApiLoadingScreen();
            ListData = new();

            var serializedData =
                await SdkGuildHelper.GetLeaderboard(VmGuildSeason.Value[0].leaderboard_id, currentPage, limit);

            // Ceiling division: a count of 45 with limit 20 gives 3 pages.
            maxPage = serializedData.count / limit + (serializedData.count % limit > 0 ? 1 : 0);

            ListData = serializedData.data;

            ReloadScroll();
            ReloadButtonsPage().Forget();
            this.HideApiLoadingScreen();
        }
        catch (Exception e)
        {
            // On failure the error is shown and maxPage keeps its previous value for the arrow
            // checks below.
            this.HideApiLoadingScreen();
            e.ShowException();
        }

        prevPage.gameObject.SetActive(currentPage > 1);
        nextPage.gameObject.SetActive(currentPage < maxPage);
    }

    #region OSA Implementation

    public override EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        var cellView = scroller.GetCellView(prefabCellView);
        var itemRank = cellView.GetComponent<ItemUIRowGuildSeason>();
        var item = ListData[dataIndex];
        itemRank.LoadData(item);
        // The rank is absolute: index 4 on page 3 with limit 20 shows 45.
        itemRank.SetItemRank(dataIndex + (currentPage - 1) * limit + 1);
        cellView.gameObject.SetActive(true);
        return cellView;
    }

    #endregion

    #region Modifier

    private void NextPage()
    {
        currentPage++;
        LoadData().Forget();
    }

    private void PrevPage()
    {
        currentPage--;
        LoadData().Forget();
    }

    #endregion
}
