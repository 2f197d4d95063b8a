/*
 * Read-only view of a guild's settings: avatar, name, description, earnings split and seat price,
 * all written in OnPropertiesSet.
 */
using CombatSystem.GamePlay;
using deVoid.UIFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GuildInformationWindowProperties : WindowProperties
{
	public string guildId;
	public string avatarCode;
	public string guildName;
	public string guildDescription;
	public double guildMasterEarning;
	public double guildFractionOwnerEarnings;
	public double guildSeatPrice;
}
	
public class GuildInformationWindow : AWindowController<GuildInformationWindowProperties>
{
	[SerializeField] AvatarComponent guildAvatarComponent;
	[SerializeField] TMP_Text textGuildName;
	[SerializeField] TMP_Text textGuildDescription;
	
	[SerializeField] TMP_Text textGuildMasterEarnings;
	[SerializeField] TMP_Text textFractionOwnerEarnings;
	[SerializeField] TMP_Text textSeatOwnerEarnings;
	[SerializeField] TMP_Text textSlotPrice;

	protected override void OnPropertiesSet()
	{
		base.OnPropertiesSet();
		guildAvatarComponent.ApplyImageIcon(Properties.avatarCode);
		textGuildName.text = Properties.guildName;
		textGuildDescription.text = Properties.guildDescription;
		
		textSlotPrice.text = Properties.guildSeatPrice.ToString();

		// Earnings arrive as doubles and are cast to float for formatting.
		textGuildMasterEarnings.text = SdkGuildHelper.FormatPercentInput((float)Properties.guildMasterEarning);
		textFractionOwnerEarnings.text = SdkGuildHelper.FormatPercentInput((float)Properties.guildFractionOwnerEarnings);
		// The seat owner share is the unclamped remainder: 30 and 20 show 50, and 60 and 50 show
		// -10.
		textSeatOwnerEarnings.text = SdkGuildHelper.FormatPercentInput(100f - (float)(Properties.guildMasterEarning + Properties.guildFractionOwnerEarnings));
		// Overwrites the plain ToString value set above with the formatted seat price.
		textSlotPrice.text = SdkGuildHelper.FormatSeatPrice(Properties.guildSeatPrice);
	}
}
