/*
 * Keeps one hero info tab active at a time. Each tab receives OnToggleChange as its callback,
 * which switches every other tab off. ToggleTo toggles a named tab and then applies the same rule.
 * Open always activates the first tab in the serialized list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TabGroupHeroInfo : APanel
{
    [SerializeField] List<TabHeroInfo> tabHeroInfos;
    private Dictionary<TabName, TabHeroInfo> dicTabHeroInfo;
    /// <summary>
    /// Reads the dictionary that Initialize builds on the first ToggleTo call.
    /// </summary>
    public Button HeroInventoryPos => dicTabHeroInfo[TabName.Hero_Inventory].btnToggle;
    public Button HeroLevelUpPos => dicTabHeroInfo[TabName.Hero_Upgrade].btnToggle;

    private void Initialize()
    {
        dicTabHeroInfo = new Dictionary<TabName, TabHeroInfo>();
        foreach (var item in tabHeroInfos)
        {
            item.Init(OnToggleChange);
        }
        foreach (var item in tabHeroInfos)
        {
            // Dictionary.Add throws if two tabs share a TabName.
            dicTabHeroInfo.Add(item.tabName, item);
        }
    }
    private void OnChooseEquip(object obj)
    {
        ToggleTo(TabName.Hero_Inventory);
    }
    public override void Open()
    {
        base.Open();
        int indexToOpen = 0;
        for (int i = 0; i < tabHeroInfos.Count; i++)
        {
            tabHeroInfos[i].SetState(i == indexToOpen);
        }
    }
    private void OnToggleChange(TabHeroInfo tabHeroInfo)
    {
        foreach (var item in tabHeroInfos)
        {
            if (item != tabHeroInfo)
            {
                item.SetState(false);
            }
        }
    }
    private void ToggleTo(TabName tabName)
    {
        // The name lookup is built lazily on the first switch by name.
        if (dicTabHeroInfo == null) Initialize();
        var tab = dicTabHeroInfo[tabName];
        tab.Toggle();
        OnToggleChange(tab);
    }
    public void ToggleToInventory()
    {
        ToggleTo(TabName.Hero_Inventory);
    }
    public void ToggleToInfo()
    {
        ToggleTo(TabName.Hero_Info);
    }
    public void ToggleToUpgrade()
    {
        ToggleTo(TabName.Hero_Upgrade);
    }
    public void ToggleToSkill()
    {
        ToggleTo(TabName.Hero_Skill);
    }
}
