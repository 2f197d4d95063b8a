/*
 * A TabBar whose serialized tab data carries a per-tab lock flag.
 */
using System.Linq;
using UnityEngine;

public class PersonalLeaderboardTabBar : TabBar
{
    [SerializeField] private PersonalLeaderItemData[] tabItems;

    public override BaseTabBarItemData[] TabItems
    {
        get => tabItems;
        // Each element has to be a PersonalLeaderItemData, or the cast throws an
        // InvalidCastException.
        protected set => tabItems = value.Select(item => (PersonalLeaderItemData)item).ToArray();

    }
}

[System.Serializable]
public class PersonalLeaderItemData : BaseTabBarItemData
{
    public bool isLocked = false;
}
