/*
 * Shows a dialog for buying or selling a guild's fractions. OnPropertiesSet fills the labels from
 * the caller's properties, resets the amount to 1 and moves the confirm button to the buy or sell
 * spot. Typing an amount asks SdkGuildHelper for a fresh price and stores its price and index, and
 * drops replies for amounts no longer entered. On confirm the amount is validated and checked
 * against the held balance when selling, and a guild master may not sell every held fraction.
 * Otherwise the callback gets the amount, the stored price index and the toggle flag, and the
 * window closes.
 */
using deVoid.UIFramework;
using Lean.Gui;
using Mirai;
using System;
using TMPro;
using UnityEngine;

[Serializable]
public class GuildSellBuyFractionWindowProperties : WindowProperties
{
    public string guildId;
    public string title;
    public string guildName;
    public int rank;
    public int level;
    public string avatar;
    public string guildMaster;
    public double fractionPrice;
    public long priceIndex;
    public bool isBuyAction;
    public double fractionCountHave;
    public Action<int, long, bool> onConfirmAction;
}

public class GuildSellBuyFractionWindow : AWindowController<GuildSellBuyFractionWindowProperties>
{
    #region PROPERTIES SECTION

    [SerializeField]
    private string rankingFormat = "Rank {0}";
    [SerializeField]
    private string fractionPriceFormat = "{0}";
    [SerializeField]
    private string fractionFormat = "{0} Fractions";

    [SerializeField]
    private TMP_Text textTitle;
    [SerializeField]
    private AvatarComponent avatarComponent;
    [SerializeField]
    private TMP_Text textGuildName;
    [SerializeField]
    private TMP_Text textGuildMaster;
    [SerializeField]
    private TMP_Text textRanking;
    [SerializeField]
    private UnityEngine.UI.Image imageCup;
    [SerializeField]
    private Sprite[] cupSprites;

    [SerializeField]
    private TMP_Text textFractionPrice;

    [SerializeField]
    private TMP_InputField inputFactionCount;
    [SerializeField]
    private UnityEngine.UI.Toggle toggleCurrentPrice;
    [SerializeField]
    private UnityEngine.UI.Toggle toggleMarketPrice;
    [SerializeField]
    private RectTransform buyButtonPosition;
    [SerializeField]
    private RectTransform sellButtonPosition;

    /// <summary>
    /// Price and index from the latest price lookup, or from the properties at opening; priceIndex
    /// is what the confirm callback receives.
    /// </summary>
    private double price;
    private long priceIndex;
    /// <summary>
    /// Changed only by the current-price toggle and passed along with the confirmation.
    /// </summary>
    private bool useCurrentPrice = true;

    private int currentFractionAmount = 1;

    [SerializeField]
    private LeanButton buttonConfirm;

    #endregion

    #region Abstract methods
    protected override void OnPropertiesSet()
    {
        textTitle.text = Properties.title;
        textGuildName.text = Properties.guildName;
        // A rank of 9999 is shown as "--" instead of a number.
        textRanking.text = string.Format(rankingFormat, Properties.rank == 9999 ? "--" : $"{Properties.rank}");
        textGuildMaster.text = Properties.guildMaster;

        // Each opening starts from one fraction at the caller's price until a typed amount fetches
        // a new one.
        currentFractionAmount = 1;
        price = Properties.fractionPrice;
        priceIndex = Properties.priceIndex;
        SetTextFractionPrice(Properties.fractionPrice * currentFractionAmount);

        inputFactionCount.text = currentFractionAmount.ToString();
        avatarComponent.ApplyImageIcon(SdkGuildHelper.GetGuildIconPath(Properties.avatar));
        avatarComponent.ShowFrameLevel(Properties.level);
        SetRank(Properties.rank);
        // The confirm button moves to the buy or sell anchor, and both price toggles are visible
        // only for buying.
        buttonConfirm.transform.position = Properties.isBuyAction ? buyButtonPosition.position : sellButtonPosition.position;
        toggleCurrentPrice.gameObject.SetActive(Properties.isBuyAction);
        toggleMarketPrice.gameObject.SetActive(Properties.isBuyAction);
    }
    /// <summary>
    /// Only ranks 1 to 3 get a cup, picked as cupSprites[rank - 1], so rank 2 shows cupSprites[1]
    /// and at least three sprites are needed; other ranks hide the image.
    /// </summary>
    private void SetRank(int rank)
    {
        if (1 <= rank && rank <= 3)
        {
            imageCup.gameObject.SetActive(true);
            imageCup.sprite = cupSprites[rank - 1];
        }
        else
        {
            imageCup.gameObject.SetActive(false);
        }
    }
    protected override void AddListeners()
    {
        base.AddListeners();

        buttonConfirm.OnClick.AddListener(OnConfirmClicked);
        inputFactionCount.onValueChanged.AddListener(OnFractionAmountChanged);
        inputFactionCount.onEndEdit.AddListener(OnFractionAmountEndEdit);
        // Only toggleCurrentPrice gets a handler; toggleMarketPrice has none here.
        toggleCurrentPrice.onValueChanged.AddListener(OnUseCurrentPrice);
    }
    protected override void RemoveListeners()
    {
        base.RemoveListeners();

        buttonConfirm.OnClick.RemoveListener(OnConfirmClicked);
        inputFactionCount.onValueChanged.RemoveListener(OnFractionAmountChanged);
        inputFactionCount.onEndEdit.RemoveListener(OnFractionAmountEndEdit);
        toggleCurrentPrice.onValueChanged.RemoveListener(OnUseCurrentPrice);
    }
    #endregion

    #region Values change
    private void OnUseCurrentPrice(bool value)
    {
        useCurrentPrice = value;
        Debug.Log($"Use current price: {value}");
    }

    /// <summary>
    /// When editing ends, a positive whole number becomes the current amount and is priced; zero,
    /// negative or blank input only shows a toast and keeps the previous amount and price.
    /// </summary>
    private async void OnFractionAmountEndEdit(string value)
    {
        if (!string.IsNullOrEmpty(value) && !string.IsNullOrWhiteSpace(value))
        {
            var amount = int.Parse(value);
            if (amount > 0)
            {
                currentFractionAmount = amount;
                var priceData = await SdkGuildHelper.GetGuildSharePrice(Properties.guildId, amount, Properties.isBuyAction);
                price = priceData.price;
                priceIndex = priceData.index;
                SetTextFractionPrice(priceData.price);
            }
            else
            {
                ToastNew.Show("Fraction amount cannot be equal or lower than zero", 1.5f);
            }
        }
        else
        {
            ToastNew.Show("This input cannot be empty", 1.5f);
        }
    }


    /// <summary>
    /// Runs on each edit: blank or zero shows a price of 0 without a lookup, and a negative value
    /// is priced by its magnitude, so "-5" asks for 5.
    /// </summary>
    private async void OnFractionAmountChanged(string text)
    {
        if (string.IsNullOrEmpty(text) || string.IsNullOrWhiteSpace(text))
        {
            SetTextFractionPrice(0);
            return;
        }

        var rootValue = int.Parse(text);
        if (rootValue == 0)
        {
            SetTextFractionPrice(0);
            return;
        }

        try
        {
            textFractionPrice.text = "Loading...";
            var requestedAmount = Mathf.Abs(rootValue);
            // Recording the amount before awaiting lets the check below drop a slower reply: if 5
            // is typed then 50, the reply for 5 finds currentFractionAmount is 50 and is ignored.
            currentFractionAmount = requestedAmount;
            var priceData = await SdkGuildHelper.GetGuildSharePrice(Properties.guildId, requestedAmount, Properties.isBuyAction);
            if (requestedAmount != currentFractionAmount)
            {
                return;
            }
            price = priceData.price;
            priceIndex = priceData.index;
            SetTextFractionPrice(priceData.price);
        }
        catch (Exception e)
        {
            // Lookup failures are only logged, so the label keeps the loading text.
            Logger.LogError("Load fraction amount error | " + e.Message);
            Logger.LogException(e);
        }
    }
    #endregion

    #region Utility method
    private void SetTextFractionPrice(double price)
    {
        textFractionPrice.text = string.Format(fractionPriceFormat, SdkGuildHelper.GetPriceString(price, 9));
    }
    #endregion

    #region Button handler
    private async void OnConfirmClicked()
    {
        var fractionAmountText = inputFactionCount.text;
        if (!ValidateSlotPrice(fractionAmountText)) // use as same validate method from slot price
        {
            ToastNew.Show("Fraction amount is not valid.", 1.5f);
            return;
        }

        // This parse cannot fail because ValidateSlotPrice accepted the text as a positive int;
        // the balance check applies only to selling.
        var fractionAmount = int.Parse(fractionAmountText);
        if (!Properties.isBuyAction && fractionAmount > Properties.fractionCountHave)
        {
            ToastNew.Show("Insufficient balance, you do not have enough Fractions in your wallet.", 1.5f);
            return;
        }

        try
        {
            // kiem tra nếu là master thì ko cho bán hết
            var haveValue = await SdkGuildHelper.GetMyBoughtShareOfGuild(Properties.guildId);
            // A master selling exactly the held amount is stopped with a message and the window
            // stays open.
            if (SdkGuildHelper.IsMasterOfGuild(Properties.guildId))
            {
                if (fractionAmount == haveValue && !Properties.isBuyAction)
                {
                    this.ShowConfirm("You cannot sell all of your Fractions if you are owner of this guild.");
                    return;
                }
            }

            // The price index sent is the one stored by the latest lookup.
            Properties.onConfirmAction(fractionAmount, priceIndex, useCurrentPrice);
            UI_Close();
        }
        catch (Exception exception)
        {
            // Any failure, including one from the callback, closes the window before the error is
            // shown.
            UI_Close();
            this.ShowException(exception);
        }
    }
    #endregion

    #region Supporter method
    /// <summary>
    /// Returns true only for text that parses as an int greater than zero.
    /// </summary>
    private bool ValidateSlotPrice(string slotPrice)
    {
        // Kiem tra text nhập
        if (string.IsNullOrEmpty(slotPrice) || string.IsNullOrWhiteSpace(slotPrice))
        {
            return false;
        }

        // Kiem tra xem có phai so không
        if (!int.TryParse(slotPrice, out int number) || number <= 0)
        {
            return false;
        }

        return true;
    }
    #endregion
}
