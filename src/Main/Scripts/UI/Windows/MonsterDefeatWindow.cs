/*
 * Shows a scrolling list of monster defeat entries in a main-menu window. The properties class
 * sets up the header bar and makes Back post an event that opens the main menu window. When
 * properties are set, the window binds to a shared view-model list, and each change to its value
 * that is not an empty list runs LoadData, which copies the list and reloads the scroller behind a
 * loading screen. The scroller then asks the window, as its delegate, for the row count, row size
 * and cell views, each filled from the copied list. Closing the window removes the binding.
 */
using System;
using System.Collections.Generic;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class MonsterDefeatWindowProperties : BaseMenuWindowProperties
{
    public MonsterDefeatWindowProperties()
    {
        HeaderBarWindowName = "Monster Defeat";
        ShouldHeaderBarShowCurrencyButtons = true;
        ShouldHeaderBarShowOptionButtons = true;
        ShouldHeaderBarShowWindowName = true;
        ShouldHeaderBarShowButtonBack = true;
        OnBackAction = OnClickBack;
    }

    private void OnClickBack()
    {
        APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.MainMenuWindow));
    }
}

public class MonsterDefeatWindow : BaseMainMenuWindow<MonsterDefeatWindowProperties>, IEnhancedScrollerDelegate
{
    [SerializeField] protected EnhancedScroller scroller;
    [SerializeField] protected EnhancedScrollerCellView prefabCellView;
    [SerializeField] protected int cellPerRow = 1;
    [SerializeField] protected bool isVerticalScroll = true;

    private List<MonsterDefeatData> _listData = new List<MonsterDefeatData>();
    private float _rowValueWidthHeight;

    private ViewModelFetch<List<MonsterDefeatData>> VmListMonsterDefeat => APIManager.Data.VmMonsterDefeat.VmListMonsterDefeat;

    protected override async void Awake()
    {
        // InitializeScroller is async void and is not awaited, so base.Awake runs at once while
        // the alignment step may finish on a later frame.
        InitializeScroller();
        base.Awake();
    }

    private async void InitializeScroller()
    {
        if (scroller.Container == null)
        {
            // The layout group is read from the container, so the code polls each frame until the
            // scroller has created it.
            await UniTask.WaitUntil(() => scroller.Container != null);
        }

        scroller.Container.GetComponent<HorizontalOrVerticalLayoutGroup>().childAlignment = TextAnchor.MiddleCenter;
    }

    protected override void AddListeners()
    {
        base.AddListeners();
        scroller.Delegate = this;
    }

    protected override void OnSetProperties(MonsterDefeatWindowProperties props)
    {
        // The prefab is only a template passed to scroller.GetCellView, so the original is hidden.
        prefabCellView.gameObject.SetActive(false);

        VmListMonsterDefeat.Bind(this, "Value", () =>
        {
            // A lifted comparison with a null list yields false, so only an existing empty list
            // returns early here.
            if (VmListMonsterDefeat.Value?.Count <= 0)
            {
                return;
            }

            LoadData().Forget();
        });
    }

    public override void UI_Close()
    {
        // Removing the binding keeps later value changes from reloading a closed window.
        VmListMonsterDefeat.UnBind(this);
        base.UI_Close();
    }

    private async UniTask LoadData()
    {
        this.ShowApiLoadingScreen(true);

        try
        {
            _listData = VmListMonsterDefeat.Value;
            if (_listData?.Count <= 0)
            {
                this.HideApiLoadingScreen();
                return;
            }

            scroller.ReloadData();
            this.HideApiLoadingScreen();
        }
        catch (Exception e)
        {
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        // The list size is rounded up to whole rows; for example, 5 entries with cellPerRow 2
        // gives ceil(2.5) = 3.
        return Mathf.CeilToInt(1f * _listData.Count / cellPerRow);
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        // The prefab size is read once and cached; a zero size is never cached and is read again
        // on each call.
        if (_rowValueWidthHeight > 0)
        {
            return _rowValueWidthHeight;
        }

        Vector2 prefabSizeDelta = ((RectTransform)prefabCellView.transform).sizeDelta;
        _rowValueWidthHeight = isVerticalScroll ? prefabSizeDelta.y : prefabSizeDelta.x;
        return _rowValueWidthHeight;
    }

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        EnhancedScrollerCellView cellView = scroller.GetCellView(prefabCellView);
        ItemUIMonsterDefeat itemUI = cellView.GetComponent<ItemUIMonsterDefeat>();

        MonsterDefeatData itemData = _listData[dataIndex];
        itemUI.LoadData(dataIndex, itemData).Forget();

        itemUI.OnSuccessRegister = () => { };
        // A refresh from any item reloads the whole list from the view model.
        itemUI.OnRefreshData = () => { LoadData().Forget(); };
        return cellView;
    }
}
