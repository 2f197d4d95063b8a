/*
 * Shows another user's profile once its properties are set: the name is displayed at once, then
 * that user's hero list is fetched and the hero flagged as shown fills the character view, info
 * sheet and general info panel. A loading screen covers the fetch until success plus a short
 * delay, or until an exception.
 */
using Cysharp.Threading.Tasks;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class OtherUserProfilePopupProperties : deVoid.UIFramework.WindowProperties
{
	/// <summary>
	/// Used as the argument to the detail request in LoadData.
	/// </summary>
	public int userID;
	public string userName;
}
public class OtherUserProfilePopup : deVoid.UIFramework.AWindowController<OtherUserProfilePopupProperties>
{
	[SerializeField] private PanelHeroGeneralInfo panelHeroGeneralInfo;
	[SerializeField] private SheetUIContainer sheetContainer;
	[SerializeField] private CharVisualComponent charVisual;
	[SerializeField] private TMP_Text txtUserName;
	[SerializeField] private Transform posShowEquipInfoAtEquipSlot;

	private void Start()
	{
		this.panelHeroGeneralInfo.InitPosSeeEquipInfo(this.posShowEquipInfoAtEquipSlot.position);
	}

	protected override void OnPropertiesSet()
	{
		base.OnPropertiesSet();
		this.txtUserName.text = Properties.userName;
		this.LoadData();
	}

	async void LoadData()
	{
		this.ShowApiLoadingScreen();
		try
		{
			ListHeroDataModel listHero = await APIGame.GetUserDetailInfo(Properties.userID);
			var lstData = listHero.data;
			// With no hero flagged as shown, Find yields null, the next line throws, and the catch
			// hides the loading screen and shows the exception.
			HeroDataModel currentHero = lstData.Find(x => x.shown == true);
			await charVisual.ShowCharacter(currentHero.ingame_id, currentHero.equipped);

			sheetContainer.Open<HeroInfoSheet>().Setup(new HeroInfoViewModel { HeroData = currentHero });
			this.panelHeroGeneralInfo.Setup(new HeroGeneralInfoProperties() { heroData = currentHero, isOtherUserProfile = true });
			this.panelHeroGeneralInfo.Open();
			await UniTask.Delay(100);
			this.HideApiLoadingScreen();
			currentHero = null;
		}
		catch (Exception ex)
		{
			this.HideApiLoadingScreen();
			ex.ShowException();
		}
	}

	public void OnClickReport()
	{
		ToastNew.ShowToastMaintenance();
	}
}
