/*
 * A basic tab button with a title, an optional icon and a highlight object. A button click raises
 * onSelect with the tab's index, selection toggles the highlight, and showing or hiding turns the
 * whole GameObject on or off.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TabBarItem : BaseTabBarItem
{
    [SerializeField] protected TMP_Text textTitle;
    [SerializeField] protected Image imageIcon;
    [SerializeField] protected GameObject highLightObject;
    [SerializeField] protected RectTransform background;
    [SerializeField] protected Button button;
    
    protected virtual void Awake()
    {
        button.onClick.AddListener(OnClicked);
    }

    protected virtual void OnDestroy()
    {
        button.onClick.RemoveListener(OnClicked);
    }

    public override void Select(int selectedIndex)
    {
        highLightObject.gameObject.SetActive(true);
    }

    public override void Deselect(int selectedIndex)
    {
        highLightObject.gameObject.SetActive(false);
    }

    public override void SetData(int index, BaseTabBarItemData data, ITabBar tabBar)
    {
        TabIndex = index;

        // Null data, as passed by StaticTabBar, keeps the title and icon set in the inspector.
        if (data != null)
        {
            textTitle.text = data.title;
            
            if (imageIcon != null)
            {
                imageIcon.sprite = data.icon;
            }
        }
    }

    public virtual void SetTitle(string title)
    {
        textTitle.text = title;
        // Also renames the GameObject, for example "Shop" gives "Tab_Shop".
        name = "Tab_" + title;
    }
    
    public override void Show()
    {
        gameObject.SetActive(true);
    }

    public override void Hide()
    {
        gameObject.SetActive(false);
    }

    protected virtual void OnClicked()
    {
        onSelect?.Invoke(TabIndex);
    }
}
