/*
 * Base for tab buttons: the tab bars give each item its index and data, call Select and Deselect
 * when the selection changes, and listen to onSelect for clicks. All the virtual hooks here do
 * nothing until a subclass overrides them.
 */
using UnityEngine;
using UnityEngine.Events;

public class BaseTabBarItem : MonoBehaviour
{
    public int TabIndex { get; set; }

    /// <summary>
    /// Raised with the item's TabIndex; TabBar and StaticTabBar subscribe to it.
    /// </summary>
    public UnityEvent<int> onSelect = new();

    public virtual void Select(int selectedIndex)
    {
    }

    public virtual void Deselect(int selectedIndex)
    {
    }

    public virtual void SetData(int index, BaseTabBarItemData data, ITabBar tabBar)
    {
    }

    public virtual void Show()
    {
    }

    public virtual void Hide()
    {
    }
}

[System.Serializable]
public class BaseTabBarItemData
{
    public string title;
    public Sprite icon;
}
