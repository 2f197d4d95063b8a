/*
 * Renders rows of a personal leaderboard and switches which leaderboard section is visible.
 * PersonalLeaderBoardItem holds the shared row widgets and the click handling. The campaign, hero
 * and achievement subclasses each add their own columns and call the base ApplyData for rank,
 * name, avatar and guild. The model-based overloads also mark a row as selected or highlighted by
 * comparing ranks. PersonalLeaderboardPanel keeps the current tab and, on each switch, hides the
 * old section before showing the new section's header.
 */
#region

using CombatSystem.Content;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

#endregion

public class PersonalLeaderBoardAchievementItem : PersonalLeaderBoardItem
{
    #region DEFINE METHODS
    [SerializeField]
    private TMP_Text textAchievement;

    /// <summary>
    /// Fills the shared columns through the base overload, then writes the achievement count as
    /// plain digits.
    /// </summary>
    public void ApplyData(int rank, string userName, string userAvatarUrl, string guildName, int achievement)
    {
        ApplyData(rank, userName, userAvatarUrl, guildName);
        textAchievement.text = achievement.ToString();
    }
    #endregion
}

public class PersonalLeaderBoardCampaignItem : PersonalLeaderBoardItem
{
    #region DEFINE METHODS
    [SerializeField]
    private TMP_Text textHighestValue;

    /// <summary>
    /// Binds a campaign row from a list entry, storing the index that is later reported on click.
    /// </summary>
    public void ApplyData(int index, LeaderboardCampaignItemData dataModel)
    {
        Index = index;
        // Alpha is set before the empty check, so a reused row that showed data before becomes
        // invisible. An empty placeholder then returns early, keeping its place in the layout
        // while its text stays untouched.
        canvasGroup.alpha = dataModel.isEmptyModel ? 0 : 1;
        if (dataModel.isEmptyModel)
        {
            return;
        }
        // A row is selected when its rank equals the selected rank, and it is highlighted as the
        // player's own when its rank equals the player's rank. For example, rank 3 with
        // currentUserRank 3 turns on every highlight object.
        SetSelected(dataModel.model.rank == dataModel.currentSelectedRank);
        ShowUserItem(dataModel.model.rank == dataModel.currentUserRank);
        ApplyData
        (
            dataModel.model.rank, 
            dataModel.model.userName, 
            dataModel.model.userAvatarUrl,
            dataModel.model.guildName,
            dataModel.model.highestValue
        );
    }

    public void ApplyData(int rank, string userName, string userAvatarUrl, string guildName, int highestValue)
    {
        ApplyData(rank, userName, userAvatarUrl, guildName);
        textHighestValue.text = highestValue.ToString();
    }
    #endregion
}

public class PersonalLeaderboardHeroItem : PersonalLeaderBoardItem
{
    #region DEFINE PROPS
    [SerializeField]
    private AvatarComponent heroAvatarComponent;
    [SerializeField]
    private TMP_Text textHeroName;
    [SerializeField]
    private TMP_Text textHeroLevel;
    #endregion

    #region DEFINE METHODS
    public void ApplyData(int rank, string userName, string userAvatarUrl, string guildName, string heroId, int heroLevel)
    {
        ApplyData(rank, userName, userAvatarUrl, guildName);
        ApplyHeroData(heroId);
        textHeroLevel.text = heroLevel.ToString();
    }
    /// <summary>
    /// Same flow as the campaign row: hide empty models, mark selection and the own-rank highlight
    /// by rank, then fill the hero columns.
    /// </summary>
    public void ApplyData(int index, LeaderboardHeroItemData model)
    {
        Index = index;
        canvasGroup.alpha = model.isEmptyModel ? 0 : 1;
        if (model.isEmptyModel)
        {
            return;
        }
        SetSelected(model.model.rank == model.currentSelectedRank);
        ShowUserItem(model.model.rank == model.currentUserRank);
        ApplyData(
            model.model.rank, 
            model.model.userName, 
            model.model.userAvatarUrl,
            model.model.guildName, 
            model.model.heroId, 
            model.model.heroLevel
        );
    }

    /// <summary>
    /// Resolves the hero name and avatar from a hero id string through the character content
    /// lookup.
    /// </summary>
    private void ApplyHeroData(string hero_id)
    {
        // A null or empty id falls back to the id 101002.
        if (string.IsNullOrEmpty(hero_id))
        {
            hero_id = "101002";
        }

        int tid;
        // A non-numeric id such as "abc" is logged, and the numeric lookup uses 101002 instead;
        // hero_id itself keeps its original text.
        try
        {
            tid = Convert.ToInt32(hero_id);
        }
        catch (Exception)
        {
            Debug.LogError("convert hero id failed: " + hero_id);
            tid = 101002;
        }

        var heroData = ContentManager.Instance.GetCharacterData(tid);
        // When the content has no such character, the method returns early and leaves the row's
        // previous hero name and avatar in place.
        if (heroData == null)
        {
            Debug.LogError("Cannot find hero with id: " + hero_id);
            return;
        }

        textHeroName.text = heroData.CharacterName;
        // The avatar code is built from the id string, not from the parsed number.
        heroAvatarComponent.ApplyImageIcon(SdkGuildHelper.ConvertHeroAvatarCode(hero_id.ToString()));
    }
    #endregion
}

/// <summary>
/// Base row that stores Index for click callbacks and shows rank, user name, avatar and guild name.
/// </summary>
public class PersonalLeaderBoardItem : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Invoked on button click with the row's Index and the row itself, so a listener can tell
    /// which entry was chosen.
    /// </summary>
    public Action<int, PersonalLeaderBoardItem> onSelected;
    [SerializeField]
    protected CanvasGroup canvasGroup;
    [SerializeField]
    protected RankComponent rankComponent;
    [SerializeField]
    protected AvatarComponent userAvatarComponent;
    [SerializeField]
    protected TMP_Text textUserName;
    [SerializeField]
    protected TMP_Text textGuildName;
    public GameObject[] highlighObjects;
    [SerializeField]
    protected GameObject selectdObject;
    [SerializeField]
    protected Button button;
    [SerializeField]
    protected string notInGuildText = "not participate";

    /// <summary>
    /// Set by the subclasses when binding and reported through onSelected.
    /// </summary>
    public int Index { get; protected set; }
    #endregion

    #region Functions
    private void Awake()
    {
        // The listener is added in Awake and removed in OnDestroy, so the click handler lives
        // exactly as long as the row.
        button.onClick.AddListener(OnClicked);
    }
    private void OnDestroy()
    {
        button.onClick.RemoveListener(OnClicked);
    }
    private void OnClicked()
    {
        onSelected?.Invoke(Index, this);
    }
    public void ApplyData(int rank, string userName, string userAvatarUrl, string guildName)
    {
        rankComponent.SetRank(rank);
        textUserName.text = userName;
        // A null avatar url is passed on as an empty string.
        userAvatarComponent.ApplyImageIcon(SdkGuildHelper.GetUserAvatarUrl(userAvatarUrl ?? ""));
        textGuildName.text = string.IsNullOrEmpty(guildName) ? notInGuildText : guildName;
    }

    public void SetSelected(bool value)
    {
        selectdObject.SetActive(value);
    }
    /// <summary>
    /// Switches every object in highlighObjects together to mark the current player's row.
    /// </summary>
    public void ShowUserItem(bool value)
    {
        foreach (var item in highlighObjects)
        {
            item.SetActive(value);
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }
    public void Hide()
    {
        gameObject.SetActive(false);
    }
    #endregion
}

public class PersonalLeaderboardPanel : MonoBehaviour
{
    private enum Tab
    {
        Campaign,
        Hero,
        HeroNFT,
        PetNFT,
    }

    #region DEFINE PROPS

    /// <summary>
    /// Starts at Campaign, so the first ShowTab call hides the campaign section before opening the
    /// requested one.
    /// </summary>
    private Tab currentTab = Tab.Campaign;

    [SerializeField]
    private Transform scrollViewContent;
    [SerializeField]
    private GameObject heroHeader;
    [SerializeField]
    private GameObject campaignHeader;
    [SerializeField]
    private GameObject achievementHeader;

    [SerializeField]
    private PersonalLeaderboardHeroItem heroItemPrefab;
    [SerializeField]
    private PersonalLeaderBoardCampaignItem campaignItemPrefab;
    [SerializeField]
    private PersonalLeaderBoardAchievementItem achievementItemPrefab;

    [SerializeField]
    private PersonalLeaderboardHeroItem currentHeroItem;
    [SerializeField]
    private PersonalLeaderBoardCampaignItem currentCampaignItem;
    [SerializeField]
    private PersonalLeaderBoardAchievementItem currentAchievementItem;

    /// <summary>
    /// Rows that each tab hides when it is left; nothing in this class adds rows to these lists.
    /// </summary>
    private List<PersonalLeaderboardHeroItem> heroItems = new List<PersonalLeaderboardHeroItem>();

    private List<PersonalLeaderboardHeroItem> campaignItems = new List<PersonalLeaderboardHeroItem>();

    private List<PersonalLeaderboardHeroItem> achievementItems = new List<PersonalLeaderboardHeroItem>();

    [SerializeField]
    private int pageLimit = 20;
    private int currentPage;
    #endregion

    #region Functions
    public void ShowTab(int tabIndex) => OnSelectTab(tabIndex);
    /// <summary>
    /// Takes the tab as an int index into Tab: 0 Campaign, 1 Hero, 2 HeroNFT, 3 PetNFT. For
    /// example, going from Campaign to 1 hides the campaign header, its rows and
    /// currentCampaignItem, then shows the hero header. An out-of-range value is still stored and
    /// logs an error, so the next switch logs again in its disable step.
    /// </summary>
    private void OnSelectTab(int tab)
    {
        switch (currentTab)
        {
            case Tab.Campaign:
                DisableCampaignTab();
                break;
            case Tab.Hero:
                DisableHeroTab();
                break;
            case Tab.PetNFT:
                DisablePetTab();
                break;
            case Tab.HeroNFT:
                // Leaving HeroNFT hides the achievement section, to match OpenHeroNftTab, which
                // shows the achievement header.
                DisableAchievementTab();
                break;
            default:
                Debug.LogError($"Not handle tab: {currentTab}");
                break;
        }
        currentTab = (Tab)tab;
        switch (currentTab)
        {
            case Tab.Campaign:
                OpenCampaignTab();
                break;
            case Tab.Hero:
                OpenHeroTab();
                break;
            case Tab.HeroNFT:
                OpenHeroNftTab();
                break;
            case Tab.PetNFT:
                OpenPetTab();
                break;
            default:
                Debug.LogError($"Not handle tab: {currentTab}");
                break;
        }
    }
    private void DisableCampaignTab()
    {
        campaignHeader.SetActive(false);
        foreach (var item in campaignItems)
        {
            item.Hide();
        }
        currentCampaignItem.Hide();
    }
    private void OpenCampaignTab()
    {
        // Opening only shows the header; rows hidden when the tab was left are not shown again
        // here.
        campaignHeader.SetActive(true);
    }
    private void DisableHeroTab()
    {
        heroHeader.SetActive(false);
        foreach (var item in heroItems)
        {
            item.Hide();
        }
        currentHeroItem.Hide();
    }
    private void OpenHeroTab()
    {
        heroHeader.SetActive(true);
    }
    private void DisablePetTab()
    {
        // not supported yet
    }
    private void OpenPetTab()
    {
        // not supported yet
    }

    private void DisableAchievementTab()
    {
        achievementHeader.SetActive(false);
        foreach (var item in achievementItems)
        {
            item.Hide();
        }
        currentAchievementItem.Hide();
    }
    private void OpenHeroNftTab()
    {
        achievementHeader.SetActive(true);
    }
    public void ShowPageIndex(int index) => OnSelectPageIndex(index);
    /// <summary>
    /// Stores the requested page index in currentPage.
    /// </summary>
    private void OnSelectPageIndex(int index)
    {
        currentPage = index;
        switch (currentTab)
        {
            case Tab.Campaign:
                break;
            case Tab.Hero:
                break;
            case Tab.HeroNFT:
                break;
            case Tab.PetNFT:
                break;
            default:
                break;
        }
    }
    #endregion
}
