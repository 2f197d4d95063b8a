/*
 * Drives a fixed set of tab items assigned in the inspector, so no items are created or destroyed
 * at run time. InitializeTabs numbers the items and passes no data, so they keep their own
 * content. Until it runs, every item's TabIndex is 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class StaticTabBar : MonoBehaviour, ITabBar
{
    [SerializeField] private List<BaseTabBarItem> items = new List<BaseTabBarItem>();
    
    /// <summary>
    /// -1 means no tab is selected yet.
    /// </summary>
    private int currentSelectTabIndex = -1;

    public UnityEvent<int> onSelectTab = new UnityEvent<int>();
    
    public bool IsInitialized { get; set; }

    public int TabCount { get; set; }

    public void InitializeTabs()
    {
        // TabCount is set before the loop because items such as UserProfileTabItem read it in
        // SetData.
        TabCount = items.Count;
        for (int i = 0; i < items.Count; i++)
        {
            items[i].TabIndex = i;
            items[i].SetData(i, null, this);
        }

        IsInitialized = true;
    }

    private void Awake()
    {
        foreach (var item in items)
        {
            item.onSelect.AddListener(OnTabSelected);
        }
    }

    private void OnDestroy()
    {
        foreach (var item in items)
        {
            item.onSelect.RemoveListener(OnTabSelected);
        }
    }

    /// <summary>
    /// Unlike a click, this applies the selection even when the index is already selected, and it
    /// raises onSelectTab only when asked to.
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
    /// Handles clicks on an item: a repeat click on the current tab is ignored, and a new one
    /// always raises onSelectTab before items update their looks.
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
