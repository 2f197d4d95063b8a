/*
 * Shows a guild's details before the player buys a seat in it. OnPropertiesSet copies the supplied
 * properties into the labels, the avatar and the cup image every time new properties are set. The
 * two buttons open and close a single extra panel, and their listeners are added and removed in
 * matching pairs. Confirming closes the window and then runs the caller's callback.
 */
using System;
using deVoid.UIFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class GuildBuySeatWindowProperties : WindowProperties
{
    public string guildName;
    public int rank;
    public int level;
    public string avatar;
    public string guildMaster;
    public int trophiesMinimum;
    /// <summary>
    /// Rendered through seatPriceFormat, so with the default format a price of 12.5 shows as
    /// "$12.5" under a culture that uses a dot for decimals.
    /// </summary>
    public double seatPrice;

    /// <summary>
    /// Optional; only OnClickConfirmBuy invokes it, after requesting the window close.
    /// </summary>
    public Action onConfirmAction;
}

public class GuildBuySeatWindow : AWindowController<GuildBuySeatWindowProperties>
{
    [SerializeField] private AvatarComponent avatarComponent;
    [SerializeField] private TMP_Text textGuildName;
    [SerializeField] private TMP_Text textGuildMaster;
    [SerializeField] private TMP_Text textRanking;
    [SerializeField] private TMP_Text textLevel;
    [SerializeField] private TMP_Text textMinimumTrophiesDay;
    [SerializeField] private Button buttonButtonQuestion;
    [SerializeField] private Image imageCup;
    [SerializeField] private Sprite[] cupSprites;
    [SerializeField] private TMP_Text textSeatPrice;
    [SerializeField] private GameObject kickPoliciesObject;
    [SerializeField] private Button buttonCloseKickPolicies;

    [SerializeField] private string levelFormat = "Level {0}";
    [SerializeField] private string rankingFormat = "Rank {0}";
    [SerializeField] private string seatPriceFormat = "${0}";

    protected override void OnPropertiesSet()
    {
        // Each new set of properties starts with the extra panel hidden, even if it was left open
        // last time.
        kickPoliciesObject.gameObject.SetActive(false);
        textGuildName.text = Properties.guildName;
        textRanking.text = string.Format(rankingFormat, Properties.rank);
        textGuildMaster.text = Properties.guildMaster;
        textSeatPrice.text = string.Format(seatPriceFormat, Properties.seatPrice);
        avatarComponent.ApplyImageIcon(SdkGuildHelper.GetGuildIconPath(Properties.avatar));
        avatarComponent.ShowFrameLevel(Properties.level);
        textLevel.text = string.Format(levelFormat, Properties.level);
        textMinimumTrophiesDay.text = Properties.trophiesMinimum.ToString();

        SetRank(Properties.rank);
    }

    protected override void AddListeners()
    {
        buttonButtonQuestion.onClick.AddListener(OnQuestionClicked);
        buttonCloseKickPolicies.onClick.AddListener(OnCloseKickPolices);
    }

    protected override void RemoveListeners()
    {
        buttonButtonQuestion.onClick.RemoveListener(OnQuestionClicked);
        buttonCloseKickPolicies.onClick.RemoveListener(OnCloseKickPolices);
    }

    private void OnCloseKickPolices()
    {
        kickPoliciesObject.gameObject.SetActive(false);
    }

    private void OnQuestionClicked()
    {
        kickPoliciesObject.gameObject.SetActive(true);
    }

    private void SetRank(int rank)
    {
        // Only ranks 1 to 3 get a cup. Rank 2 shows cupSprites[1], so cupSprites needs at least
        // three entries. Rank 0, rank 4 or a negative rank hides the image instead.
        if (rank is >= 1 and <= 3)
        {
            imageCup.gameObject.SetActive(true);
            imageCup.sprite = cupSprites[rank - 1];
            return;
        }

        imageCup.gameObject.SetActive(false);
    }

    public void OnClickConfirmBuy()
    {
        // The window close is requested before the callback runs; a null callback is simply
        // skipped.
        UI_Close();
        Properties.onConfirmAction?.Invoke();
    }
}
