/*
 * Displays a hero's stats in a grid list. The window's properties carry an IStat array, and
 * HeroStatsDatasource reads it back through GetHeroStatData whenever the list asks for a count or
 * a cell. Each cell shows the stat's code name and total. The list view gets the datasource only
 * on the first OnPropertiesSet and is refreshed on every later one. The header-bar settings for
 * the hero selection window are also defined here.
 */
using CombatSystem.Core;
using deVoid.UIFramework;
using static ModifiedGridListView;
using System;
using UnityEngine;
using UnityEngine.UI;

public class HeroStatsDatasource : IModifiedGridListViewDatasource
{
    HeroMoreDetailWindow detailWindow;
    public HeroStatsDatasource(HeroMoreDetailWindow detailWindow)
    {
        this.detailWindow = detailWindow;
    }

    public int GetItemCount()
    {
        // A null stats array counts as zero rows instead of throwing.
        return detailWindow.GetHeroStatData()?.Length ?? 0;
    }

    public void SetCellData(IModifiedGridListViewItem cell, int index)
    {
        if(index >= GetItemCount())
        {
            return;
        }

        var item = cell as HeroDetailInfoItem;
        // Unity's bool conversion rejects both a cell of another type and a destroyed component.
        if (!item) return;

        var currStat = detailWindow.GetHeroStatData()[index];
        item.SetLabel(currStat.StatData.CodeName);
        item.SetValue(currStat.Total.ToString());
    }
}

public class HeroMoreDetailWindow : AWindowController<HeroMoreDetailWindowProperties>
{
    [SerializeField]
    private Button buttonClose;

    [SerializeField]
    private ModifiedGridListView heroStatListView;
    IModifiedGridListViewDatasource heroStatDatasource;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        // Init runs only once. Later property sets reuse the same datasource, which always reads
        // the window's current Properties, so a refresh is enough.
        if (!heroStatListView.IsInitialized)
        {
            heroStatDatasource = new HeroStatsDatasource(this);
            heroStatListView.Init(heroStatDatasource);
        }

        heroStatListView.RefreshData();
    }

    protected override void AddListeners()
    {
        base.AddListeners();
        buttonClose.onClick.AddListener(OnCloseClicked);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        buttonClose.onClick.RemoveListener(OnCloseClicked);
    }

    private void OnCloseClicked()
    {
        UI_Close();
    }

    public IStat[] GetHeroStatData()
    {
        return Properties.stats;
    }
}

[Serializable]
public class HeroSelectionWindowProperties : BaseMenuWindowProperties
{
    public int? initTab;
    public HeroInfoViewModel vmHeroInfo;

    public HeroSelectionWindowProperties()
    {
        HeaderBarWindowName = "Hero Selection";
        ShouldHeaderBarShowCurrencyButtons = true;
        ShouldHeaderBarShowOptionButtons = true;
        ShouldHeaderBarShowWindowName = true;
        ShouldHeaderBarShowButtonBack = true;
        HideBackButton = true;
    }
}
