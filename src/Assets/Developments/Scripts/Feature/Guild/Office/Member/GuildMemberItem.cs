/*
 * Renders one guild member row and opens that member's profile panel on click. SetData fills in
 * the name, the online or kicked status, the role label and color, trophies, crown and avatar
 * straight away. Only when the model's isGuildMaster flag is set does it await the model's
 * kick-info task and append a kickable marker to the role text. The stored kick info then decides
 * what the profile panel offers: the kick callback, canKick, the banned state and which trophy
 * figure is shown.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GuildMemberItem : MonoBehaviour
{
    public int Index { get; private set; }
    
    [SerializeField] private AvatarComponent imageMemberAvatar;
    [SerializeField] private TMP_Text textMemberName;
    [SerializeField] private TMP_Text textMemberStatus;
    [SerializeField] private TMP_Text textMemberRole;
    [SerializeField] private TMP_Text textMemberTrophies;
    [SerializeField] private GameObject crown;
    [SerializeField] private Color normalTextColor;
    [SerializeField] private Color guildMasterColor;
    [SerializeField] private Color onlineColor;
    [SerializeField] private string onlineText = "Online";
    [SerializeField] private string offLineText = "Offline";
    [SerializeField] private Color bannedTextColor = Color.red;
    [SerializeField] private bool isShowInfoRightSide = true;
    [SerializeField] private RectTransform roleOptionGroup;
    public RectTransform AnchoredHolder => optionAnchorHolder;
    [SerializeField] private RectTransform optionAnchorHolder;
    [SerializeField] private GameObject objBtnOption;
    private GuildMemberModel _data;
    private GuildMemberInfo _memberInfo;
    /// <summary>
    /// The scroll view sets this when it creates the holder. It is invoked from the profile panel's
    /// kick callback with this row's Index and model.
    /// </summary>
    public Action<int, GuildMemberModel> OnKickUser;

    public virtual async void SetData(GuildMemberModel memberModel, int index)
    {
        _data = memberModel;
        Index = index;
        textMemberName.text = PetopiaExtentions.Truncate(memberModel.memberName, 10, "…");
        // A banned member shows the kicked label in the banned color, whatever their online
        // status.
        if (memberModel.isBanned)
        {
            textMemberStatus.text = "Kicked";
            textMemberStatus.color = bannedTextColor;
        }
        else
        {
            textMemberStatus.text = GetMemberStatus(memberModel.memberStatus);
            // Only Online gets the online color; Offline and any other status use the normal
            // color.
            textMemberStatus.color = memberModel.memberStatus == SdkGuildHelper.MemberOnlineStatus.Online ? onlineColor : normalTextColor;
        }

        // A selling slot always reads as Seller, whatever the member's role.
        var roleName = GetRoleName(memberModel.memberRole, memberModel.isSellingSlot);
        textMemberRole.text = roleName;
        
        textMemberTrophies.text = memberModel.memberTrophies.ToString();
        textMemberRole.color = memberModel.memberRole == SdkGuildHelper.GuildRole.Leader ? guildMasterColor : normalTextColor;
        crown.gameObject.SetActive(memberModel.memberRole == SdkGuildHelper.GuildRole.Leader);
        SetAvatar(memberModel.memberAvatarPath);

        // This is cleared first so a recycled row never keeps the previous member's kick info when
        // this member's info does not load.
        _memberInfo = null;
        if (memberModel.isGuildMaster)
        {
            // If the kick-info task fails, the error is only logged, _memberInfo stays null and
            // the profile panel opens without kick options.
            try
            {
                _memberInfo = await memberModel.memberKickInfo; 
                // Example: a Member whose info has can_kick set and who is not banned reads
                // "Member (Kickable)". The leader or a banned member never gets the suffix.
                textMemberRole.text += _memberInfo.can_kick && memberModel.memberRole != SdkGuildHelper.GuildRole.Leader && !memberModel.isBanned ? " (Kickable)" : "";
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }            
        }
        
        // The option button is hidden on the row whose userId matches the signed-in user's own id.
        objBtnOption.SetActive(_data.userId != APIManager.Data.VmMyInfo.MyInfo.id);
    }

    private void SetAvatar(string memberAvatarPath)
    {
        imageMemberAvatar.ApplyImageIcon(SdkGuildHelper.GetUserAvatarUrl(memberAvatarPath));
    }
    
    /// <summary>
    /// Any role other than Leader and Member falls through to Guest.
    /// </summary>
    private string GetRoleName(SdkGuildHelper.GuildRole role, bool isSellingSlot)
    {
        if (isSellingSlot)
        {
            return "Seller";
        }
        
        switch (role)
        {
            case SdkGuildHelper.GuildRole.Leader:
                return "Guild Master";
            case SdkGuildHelper.GuildRole.Member:
                return "Member";
            default:
                return "Guest";
        }
    }

    /// <summary>
    /// Statuses other than Offline and Online produce an empty label.
    /// </summary>
    private string GetMemberStatus(SdkGuildHelper.MemberOnlineStatus memberStatus)
    {
        switch (memberStatus)
        {
            case SdkGuildHelper.MemberOnlineStatus.Offline:
                return "Offline";
            case SdkGuildHelper.MemberOnlineStatus.Online:
                return "Online";
            default:
                return "";
        }
    }

    public void OnClickShowUserProfile()
    {
        var properties = new UserInfoPanelProperties
        {
            userId = _data.userId,
            panelPosition = AnchoredHolder.position,
            isSellingSlot = _data.isSellingSlot,
            showRightArrow = isShowInfoRightSide,
            userName = _data.memberName,
            avatarPath = _data.memberAvatarPath,
        };

        // Kick options are attached only once kick info has loaded; otherwise the panel gets no
        // kick callback and canKick keeps its default.
        if (_memberInfo != null)
        {
            // The lambda reads Index and _data at the moment it is invoked, so it reports whatever
            // this row holds at that time.
            properties.onKickCallback = () => { OnKickUser?.Invoke(Index, _data); };
            properties.canKick = _memberInfo.can_kick;
            properties.isBanned = _data.isBanned;
        }
        
        // With kick info loaded, the panel shows the trophies_check amount; otherwise it shows the
        // model's trophy count.
        properties.trophy = _memberInfo != null ? _memberInfo.trophies_check.amount : _data.memberTrophies;
        
        PanelM.Open<UserInfoPanel>().Setup(properties);
    } 
}
