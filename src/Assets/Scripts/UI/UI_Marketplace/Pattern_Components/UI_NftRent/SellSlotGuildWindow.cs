/*
 * Runs the dialog for selling or repricing a guild seat. It shows the guild's name, leader, rank,
 * avatar and level, lets the player type a price, and returns the accepted price through
 * onConfirmAction. currentSlotPrice holds the last accepted price: it starts from guildSlotPrice
 * and changes only when an edited value meets the SdkGuildHelper minimum. Confirming checks the
 * typed text and that minimum. When editing an existing listing it then completes at once;
 * otherwise it first asks the player to agree, because selling counts as leaving the guild.
 */
using Coffee.UIEffects;
using ERC721;
using Helper.Math;
using Lean.Gui;
using System;
using System.Numerics;
using deVoid.UIFramework;
using DG.Tweening;
using Elmelor;
using Elmelor.GraphQl;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


[Serializable]
public class SellSlotGuildWindowProperties : WindowProperties
{
	public bool isEditSellingSlot;
    public string title = "Sell Seat";
	public string guildName;
	public int rank;
	public int level;
	public string guildAvatar;
	public string guildLeader;
	public double guildSlotPrice;
    public Action<double> onConfirmAction;
}
public class SellSlotGuildWindow : AWindowController<SellSlotGuildWindowProperties>
{
	[SerializeField] TMP_Text textTitle;
	[SerializeField] private TMP_Text textGuildName;
	[SerializeField] private TMP_Text textGuildRanking;
	[SerializeField] private Image imageCup;
	[SerializeField] private TMP_Text textGuildMaster;
	[SerializeField] private Sprite[] spriteCups;
	[SerializeField] private string rankingFormat = "Ranking {0}";
	[SerializeField] private TMP_InputField inputSlotPrice;
	[SerializeField] private TMP_Text textSlotPrice;
	[SerializeField] private string slotPriceFormat = "{0} ETH";
	[SerializeField] private AvatarComponent avatarComponent;
    
    /// <summary>
    /// This is the last price that passed the minimum check, and it is what confirmation sends, not
    /// the raw input text.
    /// </summary>
    private double currentSlotPrice;

    protected override void Awake()
    {
	    base.Awake();
    }

    protected override void OnPropertiesSet()
    {
	    base.OnPropertiesSet();
        
	    textTitle.text = Properties.title;
	    textGuildMaster.text = Properties.guildLeader;
	    textGuildName.text = Properties.guildName;
	    // A rank of 9999 is displayed as "--" instead of a number.
	    textGuildRanking.text = string.Format(rankingFormat, Properties.rank == 9999 ? "--" : $"{Properties.rank}");
	    
	    currentSlotPrice = Properties.guildSlotPrice;
		inputSlotPrice.text = SdkGuildHelper.GetPriceString(currentSlotPrice, 9);
		textSlotPrice.text = SdkGuildHelper.FormatSeatPrice(currentSlotPrice);
	    
	    avatarComponent.ApplyImageIcon(SdkGuildHelper.GetGuildIconPath(Properties.guildAvatar));
	    avatarComponent.ShowFrameLevel(Properties.level);
        
	    SetImageCup(Properties.rank);
    }
    
    /// <summary>
    /// Ranks 1 to 3 map to spriteCups indices 0 to 2 and show the cup, so the array needs at least
    /// three entries. Any other rank, including 0 and 9999, hides the cup. Example: rank 2 gives
    /// index 1.
    /// </summary>
    private void SetImageCup(int ranking)
    {
	    var validRanking = ranking - 1;
	    switch (validRanking)
	    {
		    case 0:
		    case 1:
		    case 2:
			    imageCup.gameObject.SetActive(true);
			    imageCup.sprite = spriteCups[validRanking];
			    break;
		    default:
			    imageCup.gameObject.SetActive(false);
			    break;
	    }
    }
    
	protected override void AddListeners()
	{
		if (inputSlotPrice != null)
		{
			inputSlotPrice.onEndEdit.AddListener(OnInputPriceEndEdit);
			inputSlotPrice.onValueChanged.AddListener(OnSlotPriceValueChanged);
		}
	}

	protected override void RemoveListeners()
	{
		if (inputSlotPrice != null)
		{
			inputSlotPrice.onEndEdit.RemoveListener(OnInputPriceEndEdit);
			inputSlotPrice.onValueChanged.RemoveListener(OnSlotPriceValueChanged);
		}
	}

	/// <summary>
	/// A non-blank price at or above the minimum becomes currentSlotPrice. A lower or blank entry
	/// shows a toast and keeps the old value. Either way the label is reformatted from
	/// currentSlotPrice, so after a rejection the label shows the previous price while the field
	/// still holds the typed text.
	/// </summary>
	private void OnInputPriceEndEdit(string value)
	{
		if (!string.IsNullOrEmpty(value) && !string.IsNullOrWhiteSpace(value))
		{
			var inputSlotPrice = MathHelper.ParseDouble(value);
			if (inputSlotPrice >= SdkGuildHelper.GetGuildMinimumSlotPrice())
			{
				currentSlotPrice = inputSlotPrice;
			}
			else
			{
				ToastNew.Show($"Seat price cannot be lower than {SdkGuildHelper.GetGuildMinimumSlotPrice()} ETH", 1.5f);
			}
		}
		else
		{
			ToastNew.Show($"This input cannot be empty", 1.5f);
		}
		textSlotPrice.text = SdkGuildHelper.FormatSeatPrice(currentSlotPrice);
	}

	/// <summary>
	/// Echoes the raw text while typing; OnInputPriceEndEdit later replaces it with the formatted
	/// accepted price.
	/// </summary>
	private void OnSlotPriceValueChanged(string value)
	{
		textSlotPrice.text = $"{value} ETH";
	}

	/// <summary>
	/// The text check rejects unparseable input, and the minimum check is repeated on
	/// currentSlotPrice. The dialog's lambda reads currentSlotPrice when the player agrees, not
	/// when the button was pressed.
	/// </summary>
	public void OnClickConfirm()
	{
		var price = inputSlotPrice.text;
		if (!ValidateSlotPrice(price))
		{
			ToastNew.Show($"Seat price is not valid", 1.5f);
			return;
		}

		if (currentSlotPrice < SdkGuildHelper.GetGuildMinimumSlotPrice())
		{
			ToastNew.Show($"Seat price cannot be lower than {SdkGuildHelper.GetGuildMinimumSlotPrice()} ETH", 1.5f);
			return;
		}

		if(Properties.isEditSellingSlot)
		{
			ConfirmAction(currentSlotPrice);
			return;
		}

		this.ShowConfirm("Selling Seats is considered quitting the Guild, do you agree?", "Notice", () =>  ConfirmAction(currentSlotPrice));
	}

	/// <summary>
	/// Closes before invoking the callback, so the callback runs after the window has been asked to
	/// close.
	/// </summary>
	private void ConfirmAction(double slotPrice)
	{
		UI_Close();
		Properties.onConfirmAction?.Invoke(slotPrice);
	}

	private bool ValidateSlotPrice(string slotPrice)
	{
		if (string.IsNullOrEmpty(slotPrice) || string.IsNullOrWhiteSpace(slotPrice))
		{
			return false;
		}

		// double.TryParse accepts the culture's NaN and infinity symbols, so those results are
		// rejected separately. Example: "0.05" passes and "abc" fails.
		if (!double.TryParse(slotPrice, out var value) || double.IsNaN(value) || double.IsInfinity(value))
		{
			return false;
		}

		return true;
	}
}
