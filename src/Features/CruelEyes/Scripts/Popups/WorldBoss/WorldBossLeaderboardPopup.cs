/*
 * Popup that switches between guild and personal world-boss rankings for the boss id in its
 * properties. The tab bar is set up in Awake. Tab content is shown when properties arrive and
 * again on each tab change, since both paths end in OnTabSelect.
 */
using deVoid.UIFramework;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;

[System.Serializable]
public class WorldBossLeaderboardPopupProperties : WindowProperties
{
    public int bossId;
}

public class WorldBossLeaderboardPopup : AWindowController<WorldBossLeaderboardPopupProperties>
{
    /// <summary>
    /// The values match tab bar indices, so Guild is tab 0 and Personal is tab 1.
    /// </summary>
    public enum TabName
    {
        Guild,
        Personal
    }

    [SerializeField] private TMP_Text textTitle;
    [SerializeField] private TabBar tabBar;
    [SerializeField] private WorldBossPersonalLeaderboardPart personalPart;
    [SerializeField] private WorldBossGuildLeaderboardPart guildPart;

    private int currentTabIndex;

    protected override void Awake()
    {
        tabBar.InitializeTabs();
        tabBar.SelectTab(currentTabIndex, false);

        base.Awake();
    }

    protected override void OnPropertiesSet()
    {
        base.OnPropertiesSet();
        // currentTabIndex keeps its value between property sets, so the popup shows the last
        // chosen tab again.
        OnTabSelect(currentTabIndex);
    }

    protected override void AddListeners()
    {
        base.AddListeners();
        tabBar.onSelectTab.AddListener(OnTabSelect);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        tabBar.onSelectTab.RemoveListener(OnTabSelect);
    }

    void OnTabSelect(int index)
    {
        currentTabIndex = index;
        // An index outside the enum matches no case, so only currentTabIndex changes.
        switch ((TabName)index)
        {
            case TabName.Guild:
                textTitle.text = "Guild Ranking";
                personalPart.Hide();
                guildPart.Show(Properties.bossId);
                break;
            case TabName.Personal:
                textTitle.text = "Personal Ranking";
                guildPart.Hide();
                personalPart.Show(Properties.bossId);
                break;
        }
    }
}
