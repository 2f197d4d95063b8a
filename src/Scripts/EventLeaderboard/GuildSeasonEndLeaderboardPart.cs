/*
 * Scroll panel for the guild season-end leaderboard rows plus an optional pinned row for the
 * player's guild. Opening takes the page's rows as its first parameter, clears the list and
 * reloads the scroller; the async load then swaps the stored rows in and reloads again.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using EnhancedUI.EnhancedScroller;
using Mirai;
using UnityEngine;

public class GuildSeasonEndLeaderboardPart : ScrollRowBasePanel<GuildScoreData, ItemUIGuildSeasonEndRow>
{
    public Sprite sprFrameBackground;
    public Sprite sprFrameHeader;
    
    [SerializeField] private ItemUIGuildSeasonEndRow itemMyRank;
    [SerializeField] private int paddingBottom = 100;
    
    private List<GuildScoreData> _listData;


    /// <summary>
    /// ListData is emptied and the scroller reloaded before the base open, so old rows are not
    /// shown; with no parameters, _listData keeps the rows from the previous open.
    /// </summary>
    public override void OpenWithParam(params object[] instantiateData)
    {
        ListData = new List<GuildScoreData>();
        if (instantiateData.Length > 0)
        {
            _listData = (List<GuildScoreData>) instantiateData[0];
        }
        scroller.ReloadData();
        base.OpenWithParam(instantiateData);
        LoadData().Forget();
    }

    protected override void InitData()
    {
    }
    
    public void LoadMyRank(GuildScoreData data)
    {
        if (data != null)
        {
            itemMyRank.LoadData(data);
        }
    }
    public void ActiveMyRank(bool isOn)
    {
        itemMyRank.gameObject.SetActive(isOn);
        // Bottom padding of paddingBottom is reserved only while the pinned row is visible.
        scroller.padding.bottom = isOn ? paddingBottom : 0;
    }

    protected override async UniTask LoadData()
    {
        try
        {
            ListData = _listData;
            ReloadScroll();
        }
        catch (System.Exception exception)
        {
            exception.ShowException(null, true);
        }
    }

    public override EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        // Cells are recycled from the scroller's pool of prefabCellView and refilled with the row
        // at dataIndex.
        EnhancedScrollerCellView cellView = scroller.GetCellView(prefabCellView);
        ItemUIGuildSeasonEndRow itemUI = cellView.GetComponent<ItemUIGuildSeasonEndRow>();
        GuildScoreData data = ListData[dataIndex];
        itemUI.LoadData(data);
        cellView.gameObject.SetActive(true);
        return cellView;
    }
}
