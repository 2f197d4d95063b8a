/*
 * A tab with separate normal and highlighted title texts and splitter lines on its left and right,
 * which hide next to the selected tab and at the ends of the bar. Hide fades it out and makes it
 * non-interactable through its CanvasGroup, so the GameObject stays active.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UserProfileTabItem : BaseTabBarItem
{
    [SerializeField] protected GameObject highLightObject;
    [SerializeField] protected Button button;
    [SerializeField] protected CanvasGroup canvasGroup;

    [SerializeField] protected TMP_Text normalTitleText;
    [SerializeField] protected TMP_Text highlightedTitleText;

    [SerializeField] protected GameObject splitterLeft;
    [SerializeField] protected GameObject splitterRight;

    /// <summary>
    /// Copied from the bar in SetData; Deselect needs it to spot the last tab.
    /// </summary>
    protected int tabCount;
    
    protected virtual void Awake()
    {
        button.onClick.AddListener(OnClicked);
    }

    protected virtual void OnDestroy()
    {
        button.onClick.RemoveListener(OnClicked);
    }

    public override void SetData(int index, BaseTabBarItemData data, ITabBar tabBar)
    {
        TabIndex = index;

        if (data != null)
        {
            // Both title texts get the same string, and selection decides which one is visible.
            highlightedTitleText.text = normalTitleText.text = data.title;
        }

        tabCount = tabBar.TabCount;
    }

    public override void Select(int selectedIndex)
    {
        splitterLeft.gameObject.SetActive(false);
        splitterRight.gameObject.SetActive(false);
        highLightObject.gameObject.SetActive(true);
        highlightedTitleText.gameObject.SetActive(true);
        normalTitleText.gameObject.SetActive(false);
    }

    public override void Deselect(int selectedIndex)
    {
        // With 4 tabs and tab 2 selected: tab 0 hides its left splitter as the first tab and shows
        // its right one; tab 1 shows its left splitter and hides its right one, which touches the
        // selected tab; tab 3 hides both.
        splitterLeft.gameObject.SetActive(selectedIndex != TabIndex - 1 && TabIndex != 0);
        splitterRight.gameObject.SetActive(selectedIndex != TabIndex + 1 && TabIndex != tabCount - 1);
        highLightObject.gameObject.SetActive(false);
        highlightedTitleText.gameObject.SetActive(false);
        normalTitleText.gameObject.SetActive(true);
    }

    public override void Show()
    {
        canvasGroup.alpha = 1;
        canvasGroup.interactable = true;

    }

    public override void Hide()
    {
        canvasGroup.alpha = 0;
        canvasGroup.interactable = false;
    }

    protected virtual void OnClicked()
    {
        onSelect?.Invoke(TabIndex);
    }
}
