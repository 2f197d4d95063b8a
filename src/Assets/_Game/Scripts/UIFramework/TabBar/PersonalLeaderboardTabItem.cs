/*
 * A profile-style tab that can be locked: a locked tab shows a lock object and ignores clicks. Its
 * selected look switches only the splitters and the highlight, not the title texts.
 */
using UnityEngine;

public class PersonalLeaderboardTabItem : UserProfileTabItem
{
    [SerializeField] private GameObject lockObject;
    private bool isLocked;

    public override void SetData(int index, BaseTabBarItemData data, ITabBar tabBar)
    {
        base.SetData(index, data, tabBar);
        
        if (data != null)
        {
            // isLocked changes only for PersonalLeaderItemData; other data leaves the previous
            // lock state as it was.
            if (data is PersonalLeaderItemData customTabData)
            {
                isLocked = customTabData.isLocked;
                lockObject.SetActive(customTabData.isLocked);
            }
        }
    }

    protected override void OnClicked()
    {
        // Only clicks are blocked, so a locked tab can still be selected through SelectTab.
        if (isLocked)
        {
            return;
        }
        
        base.OnClicked();
    }

    public override void Select(int selectedIndex)
    {
        splitterLeft.gameObject.SetActive(false);
        splitterRight.gameObject.SetActive(false);
        highLightObject.gameObject.SetActive(true);
    }

    public override void Deselect(int selectedIndex)
    {
        splitterLeft.gameObject.SetActive(selectedIndex != TabIndex - 1 && TabIndex != 0);
        splitterRight.gameObject.SetActive(selectedIndex != TabIndex + 1 && TabIndex != tabCount - 1);
        highLightObject.gameObject.SetActive(false);
    }
}
