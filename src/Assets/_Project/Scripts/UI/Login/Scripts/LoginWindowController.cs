/*
 * Drives the login screen. On opening, it uses saved login data to restore a session, refresh an
 * expired token, log out, or show the login panel. Guest login, token refresh, login with a linked
 * account and new registration all go through ProcessLoginToPetopia, which stores the tokens in
 * memory and in saved data, then calls OnCheckLogin. OnCheckLogin fetches the player's data from
 * the server in sequence and switches to the tap-to-play panel. If any step fails, it logs out and
 * returns to the login panel.
 */
using System;
using System.Threading.Tasks;
using Behavior.UI.Text_Template;
using UnityEngine;
using CombatSystem.GamePlay;
using Code.GamePlay;
using Coffee.Softmask;
using Cysharp.Threading.Tasks;
using deVoid.UIFramework;
using Firebase.Crashlytics;
using Helper;
using Helper.Singleton;
using Mirai;
using Spine.Unity;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Video;

public class LoginWindow : AWindowController<LoginWindowProperties>
{
	[Header("Panels")]
	[SerializeField] private Image imageBackground;
	[SerializeField] private LoginPanel loginPanel;
	[SerializeField] private TapToPlayPanel tapToPlayPanel;
	[SerializeField] private LogoutPanel logoutPanel;
	[SerializeField] private GuestNoticePanel guestNoticePanel;
	[SerializeField] private TMP_Text textVersion;

	[SerializeField] private string textVersionFormat = "Version: {0}";

	protected override void Awake()
	{
		base.Awake();
		// Panel callbacks are wired once here; each handler starts its own async flow and returns
		// immediately.
		loginPanel.OnLoginSuccess = OnLoginSpecial;
		loginPanel.OnIngoreLogin = OnIgnoreLogin;
		logoutPanel.OnLogout = OnLogout;
		guestNoticePanel.OnLoginSuccess = OnLoginGuest;
	}

	protected override void OnPropertiesSet()
	{
		imageBackground.sprite = SingletonScriptableObject<AppThemeConfig>.GetInstance().loadingBackground;
		base.OnPropertiesSet();
		textVersion.text = string.Format(textVersionFormat, Application.version);
		var savedData = LoginSavedDataHerlper.GetSavedData();
		// With a saved token, the checks run in order. A non-guest account not authenticated with
		// the SDK helper is logged out, an expired token is refreshed, and otherwise the saved
		// session is checked. With no token, the login panel opens.
		if (!string.IsNullOrEmpty(savedData.accessToken))
		{
			if (!SdkGuildHelper.IsAuthenticated() && !savedData.isLoginGuest)
			{
				OnLogout();
				return;
			}
			if (savedData.accessToken.IsAccessTokenExpired())
			{
				RefreshGameToken(savedData.refreshToken, savedData.isLoginGuest).Forget();
				return;
			}

			OnCheckLogin().Forget();
			return;
		}

		TurnOnLoginPanel(true);
	}

	/// <summary>
	/// Shows exactly one of the two panels: true opens the login panel and closes tap-to-play, and
	/// false does the reverse.
	/// </summary>
	private void TurnOnLoginPanel(bool isOn)
	{
		if (isOn)
		{
			loginPanel.Open();
			tapToPlayPanel.Close();
		}
		else
		{
			loginPanel.Close();
			tapToPlayPanel.Open();
		}
	}

	private async UniTask RefreshGameToken(string refreshToken, bool isGuestAccount)
	{
		try
		{
			this.ShowApiLoadingScreen();
			var loginData = await APIGame.RefreshToken(refreshToken);
			await ProcessLoginToPetopia(loginData, isGuestAccount);
			this.HideApiLoadingScreen();
		}
		catch (Exception ex)
		{
			// OnCheckLogin handles its own failures, so this branch covers a failed refresh
			// request or token handling before it.
			TurnOnLoginPanel(true);
			this.HideApiLoadingScreen();
			this.ShowException(ex);
		}
	}

	private async UniTask OnCheckLogin()
	{
		try
		{
			this.ShowApiLoadingScreen();
			var savedData = LoginSavedDataHerlper.GetSavedData();
			// Tokens are read back from saved data, so callers must save them first, as
			// ProcessLoginToPetopia does.
			APIManager.Data.tokenData.access_token = savedData.accessToken;
			APIManager.Data.tokenData.refresh_token = savedData.refreshToken;
			// These two calls are not awaited. The awaited fetches that follow run one after
			// another, and the first exception jumps to the catch.
			APIManager.Data.RerollConfigViewModel.FetchConfigs();
			APIManager.Data.WorldBossViewModel.FetchWorldBossSeason();
			await APIManager.Data.EquipmentViewModel.GetListEquipmentDataModelAsync(0, 50);
			await APIManager.Data.QuestViewModel.GetDailyQuestData();
			await APIManager.Data.QuestViewModel.GetDailyQuestUserData();
			await APIManager.Data.GameViewModel.FetchAllDungeon();
			await APIManager.Data.GameViewModel.FetchDungeonUserData();
			await APIManager.Data.ShopViewModel.FetchShopList();
			await APIManager.Data.VmMyInfo.FetchMyInfo();
			await APIManager.Data.OnlineGiftViewModel.GetOnlineGiftData();
			await APIManager.Data.VmListReferralQuest.Fetch();
			await APIManager.Data.VmListGuildSeason.Fetch();
			await APIManager.Data.VmMonsterDefeat.VmListMonsterDefeat.Fetch();
			await APIManager.Data.VmListLunarCheckIn.Fetch();
			await APIManager.Data.GameViewModel.FetchAdventureChallenges();
			await APIManager.Data.VmListHero.FetchSelectedHero();

			// The tap-to-play panel opens only after every awaited fetch has finished.
			TurnOnLoginPanel(false);
			this.HideApiLoadingScreen();

			if (savedData.isFirstLogin)
			{
				savedData.isFirstLogin = false;
			}
			LoginSavedDataHerlper.SavedData(savedData);
		}
		catch (Exception ex)
		{
			// Any failed fetch clears the tokens and saved session, so the next opening starts at
			// the login panel.
			OnLogout();
			TurnOnLoginPanel(true);
			this.HideApiLoadingScreen();
			ex.ShowException();
		}
	}

	private async UniTaskVoid LoginAsGuest()
	{
		try
		{
			this.ShowApiLoadingScreen();
			// The guest account is keyed by the device ID, and the session is saved with the guest
			// flag set.
			var loginData = await APIGame.LoginAsGuest(PetopiaExtentions.DeviceID);
			await ProcessLoginToPetopia(loginData, true);
			this.HideApiLoadingScreen();
		}
		catch (Exception ex)
		{
			this.HideApiLoadingScreen();
			this.ShowException(ex);
		}
	}

	private async UniTaskVoid LoginSpecial(string miraiIdAccessToken)
	{
		try
		{
			this.ShowApiLoadingScreen();
			var data = await APIGame.LoginByMiraiID(miraiIdAccessToken);
			await ProcessLoginToPetopia(data);
			this.HideApiLoadingScreen();
		}
		catch (Exception e)
		{
			SdkGuildHelper.Logout().Forget();
			this.HideApiLoadingScreen();
			this.ShowException(e);
		}
	}

	private async UniTask CheckExistMiraiIDAccount(string miraiToken)
	{
		APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent, new BaseAirBridgeEventData("all_login", 0));
	
		try
		{
			// A linked account logs in directly; otherwise a new account is registered with the
			// same token.
			if (await APIGame.CheckLinkedMiraiID(miraiToken))
			{
				LoginSpecial(miraiToken).Forget();
				return;
			}

			RegisterPetopiaAccountByMiraiID(miraiToken);
		}
		catch (Exception e)
		{
			SdkGuildHelper.Logout().Forget();
			this.ShowException(e);
		}
	}

	private async Task RegisterPetopiaAccountByMiraiID(string token)
	{
		try
		{
			APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent, new BaseAirBridgeEventData("all_registration", 0));
			
			var profile = await APIGame.RegisterByMiraiId(token);
			if (profile != null)
			{
				APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.AirBridgeEvent, new BaseAirBridgeEventData("all_complete_registration", 0));
			}

			await ProcessLoginToPetopia(profile);
		}
		catch (Exception e)
		{
			this.ShowException(e);
		}
	}

	/// <summary>
	/// Saving before OnCheckLogin is required because OnCheckLogin reads the tokens back from saved
	/// data; loginGuest stays false for non-guest accounts.
	/// </summary>
	private async UniTask ProcessLoginToPetopia(DataLoginToken dataLoginToken, bool loginGuest = false)
	{
		APIManager.Data.tokenData.access_token = dataLoginToken.access_token;
		APIManager.Data.tokenData.refresh_token = dataLoginToken.refresh_token;

		var saveData = LoginSavedDataHerlper.GetSavedData();
		saveData.isLoginGuest = loginGuest;
		saveData.accessToken = dataLoginToken.access_token;
		saveData.refreshToken = dataLoginToken.refresh_token;
		LoginSavedDataHerlper.SavedData(saveData);
		await OnCheckLogin();
	}

	private void OnIgnoreLogin()
	{
		TurnOnLoginPanel(false);
	}

	private void OnLoginGuest()
	{
		LoginAsGuest().Forget();
	}

	private void OnLoginSpecial(string miraiToken)
	{
		CheckExistMiraiIDAccount(miraiToken).Forget();
	}

	/// <summary>
	/// Clears tokens in memory and in saved data but keeps other saved fields such as the guest
	/// flag. It then logs out through the SDK helper and shows the login panel.
	/// </summary>
	private void OnLogout()
	{
		APIManager.Data.tokenData.access_token = "";
		APIManager.Data.tokenData.refresh_token = "";
		APIManager.Data.VmListHero.ClearSelectedHero();
		APIManager.ClearLogout();

		var saveData = LoginSavedDataHerlper.GetSavedData();
		saveData.accessToken = "";
		saveData.refreshToken = "";
		LoginSavedDataHerlper.SavedData(saveData);
		SdkGuildHelper.Logout().Forget();
		TurnOnLoginPanel(true);
	}
}
