/*
 * Shows a guild user's profile summary: basic info, mirai points, guild role, trophies and share
 * counts, all taken from one data model. The role and trophy text fall back to configured defaults
 * when the user is in no guild. A lease button forwards its clicks to an optional callback.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// When isInGuild is false, myGuildData is never read by GuildUserProfileDetail, so it may be null.
/// </summary>
public class GuildUserProfileDetailDataModel
{
    public UserProfileMyGuildData myGuildData;
    public string userId;
    public string userAvatarUrl;
    public string userName;
    public long joinTime;
    public long miraiPoint;
    public long trophies;
    public double totalShares;
    public long uniqueShares;
    public bool isInGuild;
}

public class GuildUserProfileDetail : MonoBehaviour
{
    /// <summary>
    /// Optional callbacks. Each is invoked with a null check, so leaving one unset is allowed.
    /// </summary>
    public Action onLeaseNft;
    public Action onSellSlot;
    
    [SerializeField]
    private UserDetailBasicInfo basicInfo;
    [SerializeField]
    private TMP_Text textMiraiPoint;
    [SerializeField]
    private TMP_Text textGuildRole;
    [SerializeField]
    private TMP_Text textTrophies;
    [SerializeField]
    private TMP_Text textTotalShares;
    [SerializeField]
    private TMP_Text textUniqueShares;
    [SerializeField]
    private Button buttonLeaseNft;
    [SerializeField] 
    private GameObject loadingObject;

    [SerializeField]
    private string defaultGuildRoleText = "Not join guild yet";
    [SerializeField]
    private string defaultTrophies = "Not join guild yet";

    private void Awake()
    {
        buttonLeaseNft.onClick.AddListener(OnLeaseNftClicked);
    }
    
    private void OnDestroy()
    {
        buttonLeaseNft.onClick.RemoveListener(OnLeaseNftClicked);
    }

    public void ShowLoadingObject(bool action)
    {
        loadingObject.gameObject.SetActive(action);
    }
   
    /// <summary>
    /// The guild role and myGuildData are read only when isInGuild is true. SetData always hides
    /// the lease button, whatever the data says.
    /// </summary>
    public void SetData(GuildUserProfileDetailDataModel data)
    {
        basicInfo.SetData(GetUserDetailBasicInfo(data));
        textMiraiPoint.text = data.miraiPoint.ToString();
        textGuildRole.text = data.isInGuild ? SdkGuildHelper.GetRoleText(data.myGuildData.guildRole) : defaultGuildRoleText;
        textTrophies.text = data.isInGuild ? data.trophies.ToString() : defaultTrophies;
        textTotalShares.text = data.totalShares.ToString();
        textUniqueShares.text = data.uniqueShares.ToString();
        buttonLeaseNft.gameObject.SetActive(false);
    }
    
    private UserDetailBasicInfoData GetUserDetailBasicInfo(GuildUserProfileDetailDataModel data)
    {
        // The guild name is an empty string when the user is in no guild.
        return new UserDetailBasicInfoData
        {
            userAvatarUrl = data.userAvatarUrl,
            userName = data.userName,
            guildName = data.isInGuild ? data.myGuildData.guildName : "",
            joinTime = data.joinTime,
            isInGuild = data.isInGuild
        };
    }

    void OnLeaseNftClicked()
    {
        onLeaseNft?.Invoke();
    }

    private void OnSellNftClicked()
    {
        onSellSlot?.Invoke();
    }
}
