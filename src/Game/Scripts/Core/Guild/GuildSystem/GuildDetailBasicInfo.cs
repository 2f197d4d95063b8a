/*
 * Shows a guild's basic details and exposes its three buttons as actions. Start subscribes the
 * button handlers and OnDestroy removes them, and each handler invokes its action only when one is
 * assigned. SetRoleFunction picks which buttons are visible for a role. SetData fills the name,
 * level, progress bar, rank, avatar, founder bar and member count from the supplied data.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GuildDetailBasicInfo : MonoBehaviour {
    [SerializeField]
    private string textGuildRankFormat = "Rank {0}";

    [SerializeField]
    private string textGuildMemberFormat = "{0}/{1}";

    [SerializeField]
    private string textGuildLevelProgressFormat = "{0}/{1}";

    [SerializeField]
    private AvatarComponent avatarComponent;

    [SerializeField]
    private Button buttonViewInfo;

    [SerializeField]
    private Button buttonViewSettings;

    [SerializeField]
    private GuildFounderBar guildFounderBar;

    [SerializeField]
    private TMP_Text textGuildName;

    [SerializeField]
    private TMP_Text textGuildRank;

    [SerializeField]
    private TMP_Text textGuildMember;

    [SerializeField]
    private TMP_Text textGuildLevel;

    [SerializeField]
    private Image guildLevelProgressBar;

    [SerializeField]
    private TMP_Text textGuildLevelProgress;
    [SerializeField] private Button buttonLevelUp;

    public Action onViewInfo;

    public Action onViewSetting;
    public Action onLevelUp;

    private void Start() {
        buttonViewInfo.onClick.AddListener(OnViewInfoClicked);
        buttonViewSettings.onClick.AddListener(OnViewSettingsClicked);
        buttonLevelUp.onClick.AddListener(OnLevelUpClicked);
    }

    private void OnDestroy() {
        buttonViewInfo.onClick.RemoveListener(OnViewInfoClicked);
        buttonViewSettings.onClick.RemoveListener(OnViewSettingsClicked);
        buttonLevelUp.onClick.RemoveListener(OnLevelUpClicked);
    }

    private void OnViewInfoClicked() {
        onViewInfo?.Invoke();
    }

    private void OnViewSettingsClicked() {
        onViewSetting?.Invoke();
    }

    private void OnLevelUpClicked() {
        onLevelUp?.Invoke();
    }

    /// <summary>
    /// A leader sees settings and level-up but not view info; any other role sees only view info.
    /// </summary>
    public void SetRoleFunction(SdkGuildHelper.GuildRole guildRole) {
        if (guildRole == SdkGuildHelper.GuildRole.Leader) {
            buttonViewSettings.gameObject.SetActive(true);
            buttonViewInfo.gameObject.SetActive(false);
            buttonLevelUp.gameObject.SetActive(true);
        }
        else {
            buttonLevelUp.gameObject.SetActive(false);
            buttonViewInfo.gameObject.SetActive(true);
            buttonViewSettings.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only toggles whether level-up can be pressed; whether it is shown is decided by
    /// SetRoleFunction.
    /// </summary>
    public void ShowButtonLevelUp(bool action) {
        buttonLevelUp.interactable = action;
    }
    
    public virtual void SetData(GuildDetailBasicInfoData data, GuildFounderSocialViewData socialData) {
        guildFounderBar.SetData(data.guildMaster, socialData);
        textGuildName.text  = data.guildName;
        textGuildLevel.text = data.guildLevel.ToString();

        // A null max exp means no further level: the bar is full and the text reads Max. Otherwise
        // the fill is current over max, clamped to 0..1, so 150 of 200 gives 0.75. A max of 0 or
        // less gives an empty bar.
        if (data.guildMaxExp != null) {
            guildLevelProgressBar.fillAmount = Mathf.Clamp01(data.guildMaxExp.Value > 0 ? (float)data.guildCurrentExp / data.guildMaxExp.Value : 0);
            textGuildLevelProgress.text      = string.Format(textGuildLevelProgressFormat, data.guildCurrentExp, data.guildMaxExp);
        } else {
            guildLevelProgressBar.fillAmount = 1;
            textGuildLevelProgress.text      = "Max";
        }

        // A rank of 9999 is shown as -- rather than as a number.
        textGuildRank.text = string.Format(textGuildRankFormat, data.guildRank == 9999 ? "--" : string.Format("{0}", data.guildRank));
        avatarComponent.ApplyImageIcon(SdkGuildHelper.GetGuildIconPath(data.guildAvatar));
        avatarComponent.ShowFrameLevel(data.guildLevel);

        // The member text is optional and is skipped when it is not assigned.
        if (textGuildMember != null)
            textGuildMember.text = string.Format(textGuildMemberFormat, data.guildMemberCurrent, data.guildMemberMax);
    }
}
