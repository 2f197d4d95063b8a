/*
 * Fills the guild founder bar with the guild master's name and, when linked social data is given,
 * the founder's social profile. SetData is the entry point: it stores the social data, switches
 * between the profile block and a not-linked notice, and starts an avatar download. ApplyAvatar
 * builds a sprite from the downloaded texture. The bar owns that sprite and destroys it when it is
 * replaced and when the bar is destroyed. The more-info button opens the URL taken from the data
 * stored by the most recent SetData call.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GuildFounderBar : MonoBehaviour
{
    [SerializeField]
    private string socialTypeFormat = "{0} information";
    /// <summary>
    /// This field is not serialized, so the inspector cannot change it and the prefix format is
    /// fixed in code.
    /// </summary>
    private string socialAccountFormat = "@{0}";
    [SerializeField]
    private Image titleBarImage;
    [SerializeField]
    private Color linkedSocialColor;
    [SerializeField]
    private Color notLinkedSocialColor;

    [SerializeField]
    private TMP_Text textGuildMaster;
    [SerializeField]
    private TMP_Text textSocialType;

    [SerializeField]
    private GameObject socialContent;

    [SerializeField]
    private Image socialAvatarFrame;
    [SerializeField]
    private Sprite individualAvatarFrame;
    [SerializeField]
    private Sprite organizerAvatarFrame;

    [SerializeField]
    private TMP_Text textUsernameSocial;
    [SerializeField]
    private TMP_Text textUserAccountSocial;
    [SerializeField]
    private Image imageSocialAvatar;
    [SerializeField]
    private GameObject loadingAvatarObject;

    [SerializeField]
    private Image imageVerifiedTick;
    [SerializeField]
    private Color individualTickColor;
    [SerializeField]
    private Color organizerTickColor;

    /// <summary>
    /// Not linked announce
    /// </summary>
    [SerializeField]
    private TMP_Text textNotLinkedAnnounce;

    [SerializeField]
    private Button buttonMoreInfo;

    /// <summary>
    /// Sprite made by ApplyAvatar and owned by this bar; it is released explicitly because
    /// Sprite.Create allocates a new asset each time.
    /// </summary>
    private Sprite userAvatarSprite = null;
    private GuildFounderSocialViewData socialData;

    // Start is called before the first frame update
    void Start()
    {
        buttonMoreInfo.onClick.AddListener(OnMoreInfoClicked);
    }

    private void OnDestroy()
    {
        buttonMoreInfo.onClick.RemoveListener(OnMoreInfoClicked);
        if (userAvatarSprite != null)
        {
            Destroy(userAvatarSprite);
        }
    }

    private void OnMoreInfoClicked()
    {
        // Reads the socialData kept by the latest SetData call.
        SdkGuildHelper.OpenUrl(socialData.GetUrlToSocial());
    }

    public void SetData(string guildMasterName, GuildFounderSocialViewData socialData)
    {
        this.socialData = socialData;
        // Names of 12 or more characters are cut to 12 and get "..." appended; a 15-character name
        // shows its first 12 characters plus "...", and a name of exactly 12 also gets the suffix.
        if (guildMasterName.Length < 12)
            textGuildMaster.text = guildMasterName;
        else
            textGuildMaster.text = guildMasterName.Substring(0, 12) + "...";

        // A null socialData means no linked account, so the not-linked notice replaces the profile
        // block.
        socialContent.gameObject.SetActive(socialData is not null);
        textNotLinkedAnnounce.gameObject.SetActive(socialData is null);

        titleBarImage.color = socialData is null ? notLinkedSocialColor : linkedSocialColor;
        // Reset to the generic label first so an unlinked founder does not keep a previous
        // founder's social type.
        textSocialType.text = "Social information";
        if (socialData is not null)
        {
            // Falls back to the account name when the nickname is null, empty or whitespace.
            textUsernameSocial.text = string.IsNullOrWhiteSpace(socialData.socialNickName) ? socialData.socialAccountName : socialData.socialNickName;
            textSocialType.text = string.Format(socialTypeFormat, socialData.socialType);
            textUserAccountSocial.text = string.Format(socialAccountFormat, socialData.socialAccountName);

            imageVerifiedTick.gameObject.SetActive(socialData.hasVerifiedTick);
            imageVerifiedTick.color = socialData.isOrganizer ? organizerTickColor : individualTickColor;

            socialAvatarFrame.sprite = socialData.isOrganizer ? organizerAvatarFrame : individualAvatarFrame;

            // Not awaited; the avatar fills in later while a loading indicator shows.
            ApplyAvatar(socialData.socialAvatarUrl);
        }
    }

    /// <summary>
    /// Async void, so failures are caught and logged here; after a failure the avatar image stays
    /// hidden and the loader is turned off.
    /// </summary>
    private async void ApplyAvatar(string pictureUrl)
    {
        try
        {
            loadingAvatarObject.SetActive(true);
            imageSocialAvatar.gameObject.SetActive(false);
            var texture =  await SdkGuildHelper.GetTexture(pictureUrl);

            // Destroys the previous avatar sprite before it is replaced so repeated SetData calls
            // do not leak sprites.
            if (userAvatarSprite != null)
            {
                Destroy(userAvatarSprite);
            }
            
            // Uses the whole texture with a centered pivot.
            userAvatarSprite = Sprite.Create(texture as Texture2D, new Rect(0, 0, texture.width, texture.height), Vector2.one / 2);
            imageSocialAvatar.gameObject.SetActive(true);
            imageSocialAvatar.sprite = userAvatarSprite;
            loadingAvatarObject.SetActive(false);
        }
        catch (Exception e)
        {
            Debug.LogError(e);
            loadingAvatarObject.SetActive(false);
        }
    }
}
