/*
 * Shows a guild's details from its window properties and picks which buy buttons are visible from
 * the viewer's role. All display work happens in OnPropertiesSet. The close button closes the
 * window through the UI framework.
 */
using System;
using deVoid.UIFramework;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Cysharp.Threading.Tasks;

[System.Serializable]
public class GuildInfoWindowProperties : WindowProperties
{
	public string guildId;
	public string guildIconPath;
	public string guildName;
	public int guildLevel;
	public int guildCurrentExp;
	public int guildMaxExp;
	public string guildDescription;
	public int guildRank;
	public int guildCurrentMember;
	public int guildMaxMember;
	public long guildSharePrice;
	public long guildSlotPrice;
	public int guildRole;
}

public class GuildInfoWindow : AWindowController<GuildInfoWindowProperties>
{
	[SerializeField] Button buttonClose;
	[SerializeField] RawImage imageGuildIcon;
	[SerializeField] TMP_Text textGuildName;
	[SerializeField] TMP_Text textGuildLevel;
	[SerializeField] Image guildLevelProgressBar;
	[SerializeField] TMP_Text textGuildDescription;
	[SerializeField] TMP_Text textGuildRank;
	[SerializeField] TMP_Text textGuildMember;
	[SerializeField] TMP_Text textShare;
	[SerializeField] TMP_Text textSlot;
	[SerializeField] Button buttonBuyShare;
	[SerializeField] Button buttonBuySlot;

	protected override void OnPropertiesSet()
	{
		base.OnPropertiesSet();
		
		textGuildName.text = Properties.guildName;
		SetGuildIcon(Properties.guildIconPath);
		textGuildLevel.text = Properties.guildLevel.ToString();
		// The float cast avoids integer division: 30 exp out of 120 gives a fill of 0.25.
		guildLevelProgressBar.fillAmount = (float)Properties.guildCurrentExp / Properties.guildMaxExp;
		textGuildDescription.text = Properties.guildDescription;
		// Rank 0 shows "--"; any other value, including a negative one, is printed as is.
		textGuildRank.text = Properties.guildRank == 0 ? "--" : Properties.guildRank.ToString();
		textGuildMember.text = $"{Properties.guildCurrentMember}/{Properties.guildMaxMember}";
		// The first $ marks the interpolated string; the second is a literal dollar sign before
		// the price.
		textShare.text = $"${Properties.guildSharePrice}";
		textSlot.text = $"${Properties.guildSlotPrice}";
		ApplyGuildRoleInfo(Properties.guildRole);
	}

	private void ApplyGuildRoleInfo(int guildRole)
	{
		// The int is cast to the role enum; a value that matches no case leaves both buttons as
		// they were.
		switch ((SdkGuildHelper.GuildRole) guildRole)
		{
			// Guests can buy both shares and slots.
			case SdkGuildHelper.GuildRole.Guest:
				buttonBuyShare.gameObject.SetActive(true);
				buttonBuySlot.gameObject.SetActive(true);
				break;
			// The leader gets neither button.
			case SdkGuildHelper.GuildRole.Leader:
				buttonBuyShare.gameObject.SetActive(false);
				buttonBuySlot.gameObject.SetActive(false);
				break;
			// Members can buy shares only.
			case SdkGuildHelper.GuildRole.Member:
				buttonBuyShare.gameObject.SetActive(true);
				buttonBuySlot.gameObject.SetActive(false);
				break;
		}
	}

	private void SetGuildIcon(string guildIconPath)
	{

	}

	protected override void AddListeners()
	{
		base.AddListeners();
		// Mirrored in RemoveListeners; keep both lists matching.
		buttonClose.onClick.AddListener(OnCloseClicked);
		buttonBuyShare.onClick.AddListener(OnBuyShareClick);
		buttonBuySlot.onClick.AddListener(OnBuySlotClicked);
	}

	protected override void RemoveListeners()
	{
		base.RemoveListeners();
		buttonClose.onClick.RemoveListener(OnCloseClicked);
		buttonBuyShare.onClick.RemoveListener(OnBuyShareClick);
		buttonBuySlot.onClick.RemoveListener(OnBuySlotClicked);
	}

	private void OnCloseClicked()
	{
		this.UI_Close();
	}

	private void OnBuyShareClick()
	{
	}

	private void OnBuySlotClicked()
	{
		
	}
}
