/*
 * Creates tab items from a prefab, one per data entry, and reuses and hides pooled items when the
 * data shrinks. With autoInitialize set, Awake builds the tabs from the serialized TabItems.
 * Clicks arrive through each item's onSelect, and code can select a tab with SelectTab. Both paths
 * store the selected index and then call Select on the matching item and Deselect on the others.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TabBar : MonoBehaviour , ITabBar
{
    [SerializeField] private BaseTabBarItemData[] tabsName;
    [SerializeField] private bool autoInitialize;

    [SerializeField] private Transform tabHolder;
    [SerializeField] private BaseTabBarItem itemPrefab;

    private List<BaseTabBarItem> items = new List<BaseTabBarItem>();
    /// <summary>
    /// -1 means no tab is selected yet, so the first click on any tab, including tab 0, is handled.
    /// </summary>
    private int currentSelectTabIndex = -1;

    public UnityEvent<int> onSelectTab = new UnityEvent<int>();
    
    public int TabCount { get; set; }
    public bool IsInitialized { get; set; } = false;

    public bool AutoInitialize => autoInitialize;

    public virtual BaseTabBarItemData[] TabItems
    {
        get => tabsName;
        protected set => tabsName = value;
    }

    private void Awake()
    {
        if (autoInitialize)
        {
            InitializeTabs();
        }
    }

    private void OnDestroy()
    {
        foreach (var item in items)
        {
            item.onSelect.RemoveListener(OnTabSelected);
        }
        
        items.Clear();
    }

    public BaseTabBarItem GetOptionItem(int index)
    {
        return items[index];
    }
    
    public void InitializeTabs()
    {
        // Goes through the virtual TabItems property, so a subclass such as
        // PersonalLeaderboardTabBar provides the data.
        InitializeTabs(TabItems);
    }
    
    public void InitializeTabs(BaseTabBarItemData[] tabsName)
    {
        // The given array is stored only when autoInitialize is off; with it on, TabItems keeps
        // its serialized array even if a different one is passed here.
        if (!autoInitialize)
        {
            TabItems = tabsName;
        }

        // Set before any SetData call, because items read the bar's TabCount there.
        TabCount = tabsName.Length;

        int i = 0;
        for (; i < tabsName.Length; i++)
        {
            var tabIndex = i;
            BaseTabBarItem item;
            if (i >= items.Count)
            {
                item = Instantiate(itemPrefab, tabHolder);
                // Each item is subscribed once, when it is created, so reusing it in a later
                // InitializeTabs call does not add a second listener.
                item.onSelect.AddListener(OnTabSelected);
                items.Add(item);
            }
            else
            {
                item = items[i];
            }

            item.SetData(tabIndex, tabsName[i], this);
            item.Show();
        }

        //hide all unused items
        for (; i < items.Count; i++)
        {
            items[i].Hide();
        }
        IsInitialized = true;
    }

    /// <summary>
    /// Applies the selection even when the index is already selected; onSelectTab is raised only
    /// when shouldNotify is true.
    /// </summary>
    public void SelectTab(int index, bool shouldNotify)
    {
        currentSelectTabIndex = index;
        
        if (shouldNotify)
        {
            onSelectTab?.Invoke(index);
        }

        foreach (var item in items)
        {
            if (item.TabIndex == index)
            {
                item.Select(index);
            }
            else
            {
                item.Deselect(index);
            }
        }
    }
    
    /// <summary>
    /// Handles clicks: a repeat click on the current tab does nothing, and a new one always
    /// notifies listeners before items update.
    /// </summary>
    private void OnTabSelected(int index)
    {
        //already selected
        if (currentSelectTabIndex == index)
        {
            return;
        }

        currentSelectTabIndex = index;

        onSelectTab?.Invoke(index);

        foreach (var item in items)
        {
            if (item.TabIndex == index)
            {
                item.Select(index);
            }
            else
            {
                item.Deselect(index);
            }
        }
    }
}
