/*
 * Window showing the player's own profile panel next to leaderboard tabs. When properties are set,
 * it selects the remembered tab on the tab bar and fills the profile from cached user info and the
 * highest-level hero. It then loads that tab's leaderboard directly. Only the Campaign and Hero
 * tabs load anything; each fetches under a loading screen and then swaps which leaderboard view is
 * open. Description edits made in the profile panel are sent to the server.
 */
using System;
using CombatSystem.UIComponent;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

public class PersonalLeaderboardWindow : BaseMainMenuWindow<PersonalLeaderboardWindowProperties>
{
    [SerializeField] private UserInfoViewPanel userInfoViewPanel;
    [SerializeField] private TabBar tabBar;
    [SerializeField] private BaseLeaderboardView leaderboardCampaign;
    [SerializeField] private BaseLeaderboardView leaderboardHero;

    /// <summary>
    /// Defaults to Campaign and keeps the last selected tab while the component lives, so reopening
    /// the window returns to it.
    /// </summary>
    private Tab currentTab;

    protected override void AddListeners()
    {
        tabBar.onSelectTab.AddListener(OnSelectTab);
        // Assigned rather than added, so this window is the only receiver of edit callbacks while
        // open, and RemoveListeners clears it.
        userInfoViewPanel.onUserEndEdit = OnUserEditDescription;
        base.AddListeners();
    }

    protected override void RemoveListeners()
    {
        tabBar.onSelectTab.RemoveListener(OnSelectTab);
        userInfoViewPanel.onUserEndEdit = null;
        base.RemoveListeners();
    }

    protected override void OnSetProperties(PersonalLeaderboardWindowProperties props)
    {
        ShowTab(currentTab);
        InitShowUserInfo();
        // The leaderboard is opened by calling OnSelectTab directly, not through the tab bar.
        // ShowTab is async and may still be waiting when this runs.
        OnSelectTab((int)currentTab);
    }

    void InitShowUserInfo()
    {
        var myInfo = APIManager.Data.VmMyInfo.MyInfo;

        var dicHeroInfo = APIManager.Data.VmListHero.DictCachedHero;
        HeroDataModel selectHero = null;

        // Keeps the hero with the strictly highest level; on a tie the first one enumerated stays
        // selected.
        foreach (var heroInfo in dicHeroInfo.Values)
        {
            if (selectHero == null)
            {
                selectHero = heroInfo.HeroData;
            }
            else
            {
                if (heroInfo.HeroData.level > selectHero.level)
                {
                    selectHero = heroInfo.HeroData;
                }
            }
        }

        // The profile is always shown with rank 1 and no description.
        userInfoViewPanel.Show(new UserInfoViewPanel.UserInfoViewData()
        {
            userName = myInfo.Name,
            guildName = myInfo.user_guild_profile?.guild?.name,
            userAvatarUrl = myInfo.extra_data.avatar_code,
            selectedCharacter = selectHero.ingame_id,
            equipments = selectHero.equipped,
            rank = 1
        });
        userInfoViewPanel.Open();
    }

    public enum Tab
    {
        Campaign,
        Hero,
        HeroNFT,
        PetNFT,
        Achivement
    }

    public async void ShowTab(Tab tabIndex)
    {
        // A tab bar that initializes itself is awaited until ready; otherwise it is initialized
        // here before the selection.
        if (!tabBar.IsInitialized)
        {
            if (tabBar.AutoInitialize)
            {
                await UniTask.WaitUntil(() => tabBar.IsInitialized);
            }
            else
            {
                tabBar.InitializeTabs();
            }
        }

        tabBar.SelectTab((int)tabIndex, false);
    }

    void OnSelectTab(int tab)
    {
        currentTab = (Tab)tab;
        // HeroNFT, PetNFT and Achivement have no case, so selecting them only updates currentTab.
        switch (currentTab)
        {
            case Tab.Campaign:
                OpenCampaignTab();
                break;
            case Tab.Hero:
                OpenHeroTab();
                break;
        }
    }

    private async void OpenHeroTab()
    {
        try
        {
            this.ShowApiLoadingScreen();
            await APIManager.Data.PersonalLeaderboardViewModel.FetchPersonalHeroLeaderboard();
            // Views are swapped only after the fetch succeeds; on failure the previously open view
            // stays visible.
            leaderboardCampaign.Close();
            leaderboardHero.Open();
            this.HideApiLoadingScreen();
        }
        catch (Exception e)
        {
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }

    private async void OpenCampaignTab()
    {
        try
        {
            this.ShowApiLoadingScreen();
            await APIManager.Data.PersonalLeaderboardViewModel.FetchPersonalCampaignLeaderboard();
            leaderboardHero.Close();
            leaderboardCampaign.Open();
            this.HideApiLoadingScreen();
        }
        catch (Exception e)
        {
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }

    /// <summary>
    /// Receives the text from UserInfoViewPanel's end-edit callback and sends it to the server
    /// unchanged.
    /// </summary>
    private async void OnUserEditDescription(string description)
    {
        try
        {
            Debug.Log("user edit " + description);
            this.ShowApiLoadingScreen();
            await APIManager.Data.PersonalLeaderboardViewModel.UpdatePersonalIntroduction(description);
            this.HideApiLoadingScreen();
        }
        catch (Exception e)
        {
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }
}
