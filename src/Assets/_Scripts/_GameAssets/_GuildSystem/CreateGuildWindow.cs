/*
 * Runs the guild creation form and serves as datasource and delegate for its avatar picker. The
 * picker works on two indices: currentSelectAvatarIndex is the pick highlighted while the picker
 * is open, and selectedAvatarIndex is the pick committed on confirm and then submitted. Master
 * earnings, fraction-owner earnings and seat price live in fields. Each input echoes its raw text
 * to a label while typing; on end edit it validates, keeps the old value if the input is rejected,
 * and rewrites the label from the field. OnClickCreateGuild checks the form again, then closes the
 * window and invokes the Properties callback with a CreateGuildForm.
 */
using System;
using CombatSystem.GamePlay;
using deVoid.UIFramework;
using Helper.Math;
using PickerWheelUI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Submitted result; earnings are percentages (30 means 30%), and the seat owner share is not
/// included.
/// </summary>
public class CreateGuildForm
{
	public string guildName;
	public string guildDescription;
	public double seatPrice;
	public string avatar;
	public float masterEarning;
	public float fractionEarning;
}

[System.Serializable]
public class CreateGuildWindowProperties : WindowProperties
{
	public string avatarCode;
	public string guildName;
	public string guildDescription;
	public double guildMasterEarning;
	public double guildFractionOwnerEarnings;
	public double guildSeatPrice;
	
	/// <summary>
	/// Receives the form after the window has closed.
	/// </summary>
	public Action<CreateGuildForm> onSubmitCreateGuild;
}

public class CreateGuildWindow : AWindowController<CreateGuildWindowProperties>, IAvatarBrowserDatasource, IAvatarBrowserDelegate
{
	[SerializeField] private AvatarComponent guildAvatarComponent;

	[SerializeField] private TMP_InputField inputFieldGuildName;

	[SerializeField] private TMP_InputField inputFieldGuildDescription;
	[SerializeField] private TMP_InputField inputGuildMasterEarnings;
	[SerializeField] private TMP_Text textGuildMasterEarnings;
	[SerializeField] private TMP_InputField inputFractionOwnerEarnings;
	[SerializeField] private TMP_Text textFractionOwnerEarnings;
	[SerializeField] private TMP_Text textSeatOwnerEarnings;
	[SerializeField] private TMP_InputField inputSlotPrice;
	[SerializeField] private TMP_Text textSlotPrice;
	[SerializeField] private TMP_Text textCreatePrice;
	[SerializeField] private TMP_Text textSlotMinimumPrice;

	[SerializeField] private ScriptableGuildAvatarConfig guildAvatars;
	[SerializeField] private AvatarSelectHolder avatarSelectHolder;

	private float currentGuildMasterEarnings;
	private float currentGuildFractionOwnerEarnings;
	private double currentSlotPrice;

	/// <summary>
	/// Avatar index committed by confirming in the picker; it is used for the main icon and for
	/// submission.
	/// </summary>
	private int selectedAvatarIndex = 0;

	/// <summary>
	/// Avatar index highlighted in the picker before confirmation.
	/// </summary>
	private int currentSelectAvatarIndex;

	protected override void Awake()
	{
		base.Awake();
		// Registered early so that Show on the picker, which waits for both, can proceed.
		avatarSelectHolder.SetDatasource(this);
		avatarSelectHolder.SetDelegate(this);

		textCreatePrice.text = SdkGuildHelper.GetGuildCreatePriceText();
		textSlotMinimumPrice.text = SdkGuildHelper.GetGuildMinimumSlotPriceText();
	}

	protected override void OnPropertiesSet()
	{
		base.OnPropertiesSet();
		guildAvatarComponent.ShowFrameLevel(1);
		if (Properties != null)
		{
			ApplyPropertiesField();
		}
		else
		{
			// With no properties, both indices start at the config entry equal to
			// "guild_icon_carrot", or at 0 if there is none.
			selectedAvatarIndex = currentSelectAvatarIndex = FindGuildIconIndex("guild_icon_carrot");
			guildAvatarComponent.ApplyImageIcon(GetDataAt(selectedAvatarIndex).imageUrl);
		}
	}

	private void ApplyPropertiesField()
	{
		currentGuildMasterEarnings = (float)Properties.guildMasterEarning;
		currentGuildFractionOwnerEarnings = (float)Properties.guildFractionOwnerEarnings;
		currentSlotPrice = Properties.guildSeatPrice;
		
		selectedAvatarIndex = currentSelectAvatarIndex = FindGuildIconIndex(Properties.avatarCode);
		// The icon is applied from the avatar code itself, not from the config entry at the index
		// found above.
		guildAvatarComponent.ApplyImageIcon(Properties.avatarCode);
		inputFieldGuildName.text = Properties.guildName;
		inputFieldGuildDescription.text = Properties.guildDescription;

		inputGuildMasterEarnings.text = currentGuildMasterEarnings.ToString();
		textGuildMasterEarnings.text = SdkGuildHelper.FormatPercentInput(currentGuildMasterEarnings);
		inputFractionOwnerEarnings.text = currentGuildFractionOwnerEarnings.ToString();
		inputSlotPrice.text = currentSlotPrice.ToString();

		textFractionOwnerEarnings.text = SdkGuildHelper.FormatPercentInput(currentGuildFractionOwnerEarnings);
		// Remainder share without a floor: 30 and 20 show 50.
		textSeatOwnerEarnings.text = SdkGuildHelper.FormatPercentInput(100 - currentGuildMasterEarnings - currentGuildFractionOwnerEarnings);
		textSlotPrice.text = SdkGuildHelper.FormatSeatPrice(currentSlotPrice);
	}

	private int FindGuildIconIndex(string iconPath)
	{
		// Returns the first exact match; a missing path returns 0, the same result as a match on
		// the first entry.
		for (int i = 0; i < guildAvatars.Count; i++)
		{
			if (guildAvatars[i].Equals(iconPath))
			{
				return i;
			}
		}

		return 0;
	}

	protected override void AddListeners()
	{
		base.AddListeners();
		// Each listener added here has a matching removal in RemoveListeners; keep the two lists
		// in step.
		avatarSelectHolder.onConfirmAvatar.AddListener(OnConfirmAvatar);
		inputGuildMasterEarnings.onEndEdit.AddListener(OnInputGuildMasterEarningsEndEdit);
		inputFractionOwnerEarnings.onEndEdit.AddListener(OnFractionOwnerEarningsEndEdit);
		inputSlotPrice.onEndEdit.AddListener(OnSlotPriceEndEdit);

		inputGuildMasterEarnings.onValueChanged.AddListener(OnInputGuildMasterEarningValueChanged);
		inputFractionOwnerEarnings.onValueChanged.AddListener(OnFractionOwnerEarningValueChanged);
		inputSlotPrice.onValueChanged.AddListener(OnSlotPriceValueChanged);
	}
	
	protected override void RemoveListeners()
	{
		base.RemoveListeners();
		avatarSelectHolder.onConfirmAvatar.RemoveListener(OnConfirmAvatar);
		inputGuildMasterEarnings.onEndEdit.RemoveListener(OnInputGuildMasterEarningsEndEdit);
		inputFractionOwnerEarnings.onEndEdit.RemoveListener(OnFractionOwnerEarningsEndEdit);
		inputSlotPrice.onEndEdit.RemoveListener(OnSlotPriceEndEdit);

		inputGuildMasterEarnings.onValueChanged.RemoveListener(OnInputGuildMasterEarningValueChanged);
		inputFractionOwnerEarnings.onValueChanged.RemoveListener(OnFractionOwnerEarningValueChanged);
		inputSlotPrice.onValueChanged.RemoveListener(OnSlotPriceValueChanged);
	}

	void OnConfirmAvatar()
	{
		// Commits the provisional pick; closing the picker without confirming leaves
		// selectedAvatarIndex unchanged.
		selectedAvatarIndex = currentSelectAvatarIndex;
		guildAvatarComponent.ApplyImageIcon(GetDataAt(selectedAvatarIndex).imageUrl);
		avatarSelectHolder.Hide();
	}

	private void OnInputGuildMasterEarningsEndEdit(string value)
	{
		if (!string.IsNullOrEmpty(value)
		    && string.IsNullOrWhiteSpace(value) == false)
		{
			// float.Parse uses the current culture and throws on non-numeric text; nothing here
			// catches it.
			var parsedValue = float.Parse(value);
			// Accepts 10 through 80 inclusive; 85 shows a toast and keeps the previous value.
			if (parsedValue < 10f || parsedValue > 80f)
			{
				ToastNew.Show("Guild Master Earning must greater than 10% and less than 80%");
			}
			else
			{
				currentGuildMasterEarnings = parsedValue;
			}
		}
		else
		{
			ToastNew.Show("This input cannot be empty");
		}
		
		// Rewrites the input from the stored value so that a rejected entry visibly reverts.
		inputGuildMasterEarnings.text =  currentGuildMasterEarnings.ToString();
		textGuildMasterEarnings.text = SdkGuildHelper.FormatPercentInput(currentGuildMasterEarnings);

		// Seat owner share has a floor of 10: master 80 with fraction 20 gives 0, shown as 10.
		var seatOwnerEarnings = Mathf.Max(100 - (currentGuildMasterEarnings + currentGuildFractionOwnerEarnings), 10);
		textSeatOwnerEarnings.text = SdkGuildHelper.FormatPercentInput(seatOwnerEarnings);
	}

	private void OnInputGuildMasterEarningValueChanged(string value)
	{
		textGuildMasterEarnings.text = $"{value} %";
	}

	private void OnFractionOwnerEarningsEndEdit(string value)
	{
		// Shown only briefly; the label is overwritten from the stored value below.
		textFractionOwnerEarnings.text = $"{value} %";
		if (!string.IsNullOrEmpty(value)
		    && string.IsNullOrWhiteSpace(value) == false)
		{
			var parsedValue = float.Parse(value);
			if (parsedValue < 10f || parsedValue > 80f)
			{
				ToastNew.Show("Fraction Owners must greater than 10% and less than 80%");
			}
			else
			{
				currentGuildFractionOwnerEarnings = parsedValue;
			}
		}
		else
		{
			ToastNew.Show("This input cannot be empty");
		}
		
		inputFractionOwnerEarnings.text =  currentGuildFractionOwnerEarnings.ToString();
		textFractionOwnerEarnings.text = SdkGuildHelper.FormatPercentInput(currentGuildFractionOwnerEarnings);

		var val = Mathf.Max(100 - (currentGuildMasterEarnings + currentGuildFractionOwnerEarnings), 10);
		textSeatOwnerEarnings.text = SdkGuildHelper.FormatPercentInput(val);
	}

	private void OnFractionOwnerEarningValueChanged(string value)
	{
		textFractionOwnerEarnings.text = $"{value} %";
	}

	private void OnSlotPriceEndEdit(string value)
	{
		if (!string.IsNullOrEmpty(value)
		    && string.IsNullOrWhiteSpace(value) == false)
		{
			var parsedValue = MathHelper.ParseDouble(value);
			Debug.Log($"seat price parsed: {parsedValue}");
			// The minimum comes from SdkGuildHelper; lower values keep the previous price.
			if (parsedValue >= SdkGuildHelper.GetGuildMinimumSlotPrice())
			{
				currentSlotPrice = parsedValue;
			}
			else
			{
				ToastNew.Show("Seat price cannot be lower than  0.0005 ETH");
			}
		}
		else
		{
			ToastNew.Show("This input cannot be empty");
		}

		// Only the label is reset; unlike the earnings handlers, the input text is left as typed.
		textSlotPrice.text = SdkGuildHelper.FormatSeatPrice(currentSlotPrice);
	}
	
	private void OnSlotPriceValueChanged(string value)
	{
		textSlotPrice.text = $"{value} ETH";
	}

	private bool ValidateFormData(string guildName, string guildDescription)
	{
		// IsNullOrWhiteSpace also covers null and empty, so whitespace-only names are rejected.
		if (string.IsNullOrEmpty(guildName) || string.IsNullOrWhiteSpace(guildName))
		{
			ToastNew.Show("Guild name cannot be empty");
			return false;
		}
		
		// Length counts UTF-16 chars; 6 through 25 inclusive pass.
		if (guildName.Length < 6 || guildName.Length > 25)
		{
			ToastNew.Show("Guild name must have 6 to 25 characters");
			return false;
		}
		
		// Exactly 500 characters passes.
		if (guildDescription.Length > 500)
		{
			ToastNew.Show("Guild description must have less than 500 characters");
			return false;
		}

		return true;
	}

	public void OnItemClicked(int index)
	{
		// Only the provisional index changes; the refresh moves the highlight in the grid.
		currentSelectAvatarIndex = index;
		avatarSelectHolder.RefreshView();
	}

	public AvatarModel GetDataAt(int index)
	{
		// Builds a new model on every call from the config entry at index, which must be within
		// GetDataCount.
		return new AvatarModel
		{
			imageUrl = guildAvatars[index],
			isTemporarySelected = index == currentSelectAvatarIndex,
			isSelected = index == selectedAvatarIndex
		};
	}

	public bool IsIndexSelected(int index)
	{
		// Reports the provisional pick, not the committed one.
		return currentSelectAvatarIndex == index;
	}

	public int GetDataCount()
	{
		return guildAvatars.Count;
	}

	#region OnClick
	public void OnClickChangeGuildIcon()
	{
		avatarSelectHolder.Show();
	}

	public void OnClickCreateGuild()
	{
		try
		{
			var guildName = inputFieldGuildName.text;
			var guildDescription = inputFieldGuildDescription.text;
			var slotPriceText = inputGuildMasterEarnings.text;
			var fractionEarningText = inputFractionOwnerEarnings.text;
			
			if (ValidateFormData(guildName, guildDescription) == false)
			{
				return;
			}
			
			var masterEarnings = currentGuildMasterEarnings;
			var fractionOwnerEarnings = currentGuildFractionOwnerEarnings;

			// Because of the floor of 10, the sum below equals 100 unless master plus fraction
			// exceeds 90: 50 and 45 give 5, raised to 10, so the total is 105 and the form is
			// rejected.
			var seatOwnerEarnings = Mathf.Max(100 - masterEarnings - fractionOwnerEarnings, 10);
			var slotPrice = currentSlotPrice;
			var selectedAvatarIcon = GetDataAt(selectedAvatarIndex).imageUrl;

			// Checks again here, because end edit keeps the last accepted price, which starts at
			// whatever Properties or the default set.
			if (slotPrice < SdkGuildHelper.GetGuildMinimumSlotPrice())
			{
				ToastNew.Show("Seat price cannot be lower than  0.0005 ETH");
				return;
			}

			if (masterEarnings + fractionOwnerEarnings + seatOwnerEarnings > 100)
			{
				ToastNew.Show("Total guild earnings cannot be over 100%");
				return;
			}

			// The window closes before the callback runs; any exception from the callback is
			// reported through ShowException.
			this.UI_Close();
			Properties.onSubmitCreateGuild?.Invoke(new CreateGuildForm()
			{
				guildName = guildName,
				guildDescription = guildDescription,
				seatPrice = slotPrice,
				avatar = selectedAvatarIcon,
				masterEarning = masterEarnings,
				fractionEarning = fractionOwnerEarnings
			});
		}
		catch (Exception e)
		{
			this.ShowException(e);
		}
	}
	#endregion
}
