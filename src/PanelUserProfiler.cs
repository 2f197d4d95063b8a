/*
 * Profile panel for the signed-in account. Awake wires the buttons, the name field and the
 * view-model change event, and OnDestroy unhooks them. Open refreshes name, email and avatar from
 * MyInfo, closes the sub-panels, and shows either a connect button or a shortened Mirai ID and
 * wallet address. Renaming starts from the name field: a select flag lets submit or deselect send
 * at most one change per edit. The change is free when free_rename allows it and otherwise costs
 * gemToChangeName gems after a confirm. Logout clears stored tokens, signs out of the guild SDK
 * and reloads the InitResource scene.
 */
using Cysharp.Threading.Tasks;
using Helper.Singleton;
using SGS;
using System;
using System.ComponentModel;
using UnityEngine;
using UnityEngine.UI;

public class PanelUserProfiler : APanel
{
    [SerializeField]
    private Image avatarIcn;
    [SerializeField]
    private Button btnClose;
    [SerializeField]
    private Button btnRestorePurchase;
    [SerializeField]
    private Button btnLogout;
    [SerializeField]
    private Button btnDeleteAccount;
    [SerializeField]
    private Button btnConnectMiraiId;
    [SerializeField]
    private Button btnConnectWallet;
    [SerializeField]
    private Button btnGiftCode;
    [SerializeField]
    private Button btnAvatar;
    [SerializeField]
    private Button btnChangeName;
    [SerializeField]
    private Button btnCopyMirai;
    [SerializeField]
    private Button btnCopyWallet;
    [SerializeField]
    private TMPro.TMP_Text txtMiraiId;
    [SerializeField]
    private TMPro.TMP_Text txtWalletAddress;
    [SerializeField]
    private TMPro.TMP_InputField ipfUserName;
    [SerializeField]
    private TMPro.TMP_InputField ipfEmail;
    [SerializeField]
    private PanelAvatar panelAvatar;
    [SerializeField]
    private PanelGiftCode panelGiftCode;
    [SerializeField]
    private PanelConfirmGoToShop panelConfirmGoToShop;
    [SerializeField]
    private PanelLinkMiraiId panelLinkMiraiId;

    /// <summary>
    /// Gem price for a paid rename, shown in the confirm text and compared against the gem count in
    /// the inventory.
    /// </summary>
    private static int gemToChangeName = 80;
    /// <summary>
    /// Set when the name field gains focus and cleared by whichever of submit or deselect comes
    /// first, so pressing submit and then losing focus does not send the name twice.
    /// </summary>
    private bool isSelectUserName = false;

    /// <summary>
    /// Both properties read the shared singletons on each access instead of caching them.
    /// </summary>
    private MyInfoViewModel VmMyInfo { get { return APIManager.Data.VmMyInfo; } }
    private ScriptableUserInventory userInventory { get { return UserInventoryManager.Instance.UserInventory; } }

    private void Awake()
    {
        btnClose.onClick.AddListener(Close);
        btnRestorePurchase.onClick.AddListener(OnRestorePurchase);
        btnDeleteAccount.onClick.AddListener(OnDeleteAccount);
        // The delete-account button is visible only outside the Production environment.
        btnDeleteAccount.gameObject.SetActive(APIManager.Config.Environment != VersionEnvironment.Env.Production);
        btnLogout.onClick.AddListener(OnLogOut);
        btnConnectMiraiId.onClick.AddListener(ConnectMiraiIdClick);
        btnConnectWallet.onClick.AddListener(() => ConnectWalletClick().Forget());
        btnGiftCode.onClick.AddListener(OpenGiftCode);
        btnAvatar.onClick.AddListener(AvatarClick);
        btnChangeName.onClick.AddListener(ChangeNameClick);
        btnCopyMirai.onClick.AddListener(CopyMiraiToClipboardClick);
        btnCopyWallet.onClick.AddListener(CopyWalletToClipboardClick);
        VmMyInfo.PropertyChanged += OnMyInfoPropertyChanged;
        panelLinkMiraiId.OnLoginMiraiIDSuccess += OnLinkSuccess;
        ipfUserName.onDeselect.AddListener(UserNameOnDeselect);
        ipfUserName.onSelect.AddListener(UserNameOnSelect);
        ipfUserName.onSubmit.AddListener(UserNameOnSubmit);
        // Closing the go-to-shop prompt puts the saved name back into the field, undoing an unpaid
        // edit.
        panelConfirmGoToShop.OnClose = ResetNickName;
        // The restore-purchase button is wired but hidden.
        btnRestorePurchase.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        btnRestorePurchase.onClick.RemoveAllListeners();
        btnDeleteAccount.onClick.RemoveAllListeners();
        btnLogout.onClick.RemoveAllListeners();
        btnClose.onClick.RemoveAllListeners();
        btnConnectMiraiId.onClick.RemoveAllListeners();
        btnConnectWallet.onClick.RemoveAllListeners();
        btnGiftCode.onClick.RemoveAllListeners();
        btnChangeName.onClick.RemoveAllListeners();
        btnCopyMirai.onClick.RemoveAllListeners();
        btnCopyWallet.onClick.RemoveAllListeners();
        VmMyInfo.PropertyChanged -= OnMyInfoPropertyChanged;
        panelLinkMiraiId.OnLoginMiraiIDSuccess -= OnLinkSuccess;
        ipfUserName.onDeselect.RemoveAllListeners();
        ipfUserName.onSelect.RemoveAllListeners();
        ipfUserName.onSubmit.RemoveAllListeners();
        panelConfirmGoToShop.OnClose = null;
    }

    public override void Open()
    {
        base.Open();
        UpdateUI();
        // Sub-panels are closed on every open, so the panel always starts on its main view.
        panelAvatar.Close();
        panelGiftCode.Close();
        panelConfirmGoToShop.Close();
        panelLinkMiraiId.Close();
        SetUpMiraiId();
        SetUpWallet();
    }

    private void ConnectMiraiIdClick()
    {
        panelLinkMiraiId.Open();
    }

    /// <summary>
    /// The loading screen gets the cancellation source, so the user can abort linking. A
    /// cancellation ends in the catch block, where it is logged but not shown. A successful link
    /// refreshes the wallet row.
    /// </summary>
    private async UniTask ConnectWalletClick()
    {
        try
        {
            var cts = PetopiaExtentions.CreateCancellationTokenSource();
            this.ShowApiLoadingScreenWithCancel(cts);
            await SdkGuildHelper.LinkAddress(cts.Token);
            SetUpWallet();
            this.HideApiLoadingScreen();
        }
        catch (Exception e)
        {
            this.HideApiLoadingScreen();
            Logger.LogException(e);
            e.ShowException(isIgnoreCancelException: true);
        }
    }

    private void OpenGiftCode()
    {
        panelGiftCode.Open();
    }

    private void OnRestorePurchase()
    {
        this.ShowApiLoadingScreen();
        // The button is disabled after the callback runs; the callback does not read the result
        // argument.
        InAppPurchaseInstance.Instance.RestorePurchase((result, callback) =>
        {
            this.HideApiLoadingScreen();
            ToastNew.Show("Restore purchase done", 1.5f);
            btnRestorePurchase.interactable = false;
        });
    }

    private void OnDeleteAccount()
    {
        UIPetopiaExtionsion.ShowConfirm(this, "Are you sure you want to delete this account?", "", () =>
        {
            ProcessDeleteAccount().Forget();
        }, true, true);
    }

    private void OnLogOut()
    {
        UIPetopiaExtionsion.ShowConfirm(this, "Are you sure you want to log out of Petopia?", "Announce", () =>
        {
            ProcessLogout().Forget();
        }, true, true);
    }

    private async UniTask ProcessDeleteAccount()
    {

        try
        {
            this.ShowApiLoadingScreen();
            var rs = await APIGame.DeleteAccount(VmMyInfo.MyInfo.id.ToString(), "1234");
            if (rs)
            {
                this.HideApiLoadingScreen();
                await ProcessLogout();
            }
            else
            {
                // A false result is turned into an exception so it shares the catch path that
                // hides the loading screen and shows the error.
                throw new Exception("Can not delete account!");
            }
        }
        catch (Exception e)
        {
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }

    private async UniTask ProcessLogout()
    {
        this.ShowApiLoadingScreen();
        // Tokens are cleared both in memory and in the saved login data, so the saved data no
        // longer holds the old tokens.
        APIManager.Data.tokenData.access_token = "";
        APIManager.Data.tokenData.refresh_token = "";
        APIManager.Data.VmListHero.ClearSelectedHero();
        APIManager.ClearLogout();
        var data = LoginSavedDataHerlper.GetSavedData();
        data.accessToken = "";
        data.refreshToken = "";
        LoginSavedDataHerlper.SavedData(data);

        // Logout guild
        await SdkGuildHelper.Logout();

        Close();
        this.HideApiLoadingScreen();
        // Returning to the InitResource scene restarts the game flow after logout.
        Singleton<GameSceneManager>
            .Instance
            .LoadScene(new CombatSystem.Content.SceneLoadParameters()
            {
                SceneType = SceneNameType.InitResource,
                ShowLoadingScreen = true,
                AutoHideLoadingScreen = true
            });
    }

    private void CopyMiraiToClipboardClick()
    {
        ToastNew.Show($"Copied Mirai Id: {VmMyInfo.MyInfo.mirai_id}", 1.5f);
        GUIUtility.systemCopyBuffer = VmMyInfo.MyInfo.mirai_id;
    }

    private void CopyWalletToClipboardClick()
    {
        var wallet = SdkGuildHelper.GetUserProfile().address;

        ToastNew.Show($"Copied wallet: {wallet}", 1.5f);
        GUIUtility.systemCopyBuffer = wallet;
    }

    private void ResetNickName()
    {
        ipfUserName.text = VmMyInfo.MyInfo.Name;
    }

    private void UserNameOnSelect(string arg0)
    {
        isSelectUserName = true;
    }

    private void UserNameOnSubmit(string arg0)
    {
        if (isSelectUserName)
        {
            isSelectUserName = false;
            // An unchanged name sends nothing.
            if (string.Compare(arg0, VmMyInfo.MyInfo.Name) == 0) return;
            ChangeName(arg0);
        }
    }

    private void UserNameOnDeselect(string arg0)
    {
        if (isSelectUserName)
        {
            isSelectUserName = false;
            if (string.Compare(arg0, VmMyInfo.MyInfo.Name) == 0) return;
            ChangeName(arg0);
        }
    }

    private void OnMyInfoPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        // Any property change on the view model refreshes the whole panel, as long as MyInfo
        // exists.
        if (VmMyInfo?.MyInfo == null) return;
        UpdateUI();
    }

    private void UpdateUI()
    {
        var data = VmMyInfo.MyInfo;
        // Without a Mirai ID the email field shows a prompt to connect instead of the email.
        ipfEmail.text = string.IsNullOrEmpty(VmMyInfo.MyInfo.mirai_id) ? "Connect to mirai ID to link your email" : data.email;
        ipfUserName.text = VmMyInfo.MyInfo.Name;
        SetAvatar();
    }

    private void SetUpWallet()
    {
        // The wallet counts as linked when the profile exists and its address is not empty.
        var haveWallet = !string.IsNullOrEmpty(SdkGuildHelper.GetUserGasofiProfile()?.address);
        SetWalletAddressUI(haveWallet);
    }

    private void SetUpMiraiId()
    {
        var haveMirai = !string.IsNullOrEmpty(VmMyInfo.MyInfo.mirai_id);
        SetMiraiIdUI(haveMirai);
    }

    private void SetMiraiIdUI(bool isMirai)
    {
        btnConnectMiraiId.gameObject.SetActive(!isMirai);
        txtMiraiId.transform.parent.gameObject.SetActive(isMirai);
        var userMiraiId = VmMyInfo.MyInfo.mirai_id;
        txtMiraiId.text = string.Empty;
        if (!string.IsNullOrEmpty(userMiraiId))
        {
            txtMiraiId.text = "Mirai ID: ";
            // The ID is shortened to its first 6 and last 5 characters; a 20-character ID shows
            // characters 0–5, "...", then 15–19.
            txtMiraiId.text += userMiraiId.Substring(0, 6) + "...";
            txtMiraiId.text += userMiraiId.Substring(userMiraiId.Length - 5);
        }
    }

    private void SetWalletAddressUI(bool isHaveWallet)
    {
        btnConnectWallet.gameObject.SetActive(!isHaveWallet);
        txtWalletAddress.transform.parent.gameObject.SetActive(isHaveWallet);
        if (isHaveWallet)
        {
            string walletAddress = SdkGuildHelper.GetUserGasofiProfile().address;
            txtWalletAddress.text = "Mirai Wallet: ";
            // The address is shortened to its first 8 and last 5 characters, joined by "...".
            txtWalletAddress.text += walletAddress.Substring(0, 8) + "...";
            txtWalletAddress.text += walletAddress.Substring(walletAddress.Length - 5);
        }
        else
            txtWalletAddress.text = string.Empty;
    }

    private void AvatarClick()
    {
        panelAvatar.Open();
    }

    private void ChangeNameClick()
    {
        ipfUserName.Select();
        ipfUserName.ActivateInputField();
    }

    private void ChangeName(string newName)
    {
        // Surrounding spaces are trimmed first, so a name of only spaces is rejected and the field
        // is reset.
        newName = newName.Trim();
        if (string.IsNullOrEmpty(newName))
        {
            ToastNew.Show("Invalid Name", 1.5f);
            ResetNickName();
            return;
        }
        var freeRename = VmMyInfo.MyInfo.free_rename;
        // A rename that free_rename reports as free is sent without a confirm or gem check.
        if (freeRename != null && freeRename.IsFree())
        {
            PostChangeName(newName);
        }
        else
        {
            UIPetopiaExtionsion.ShowConfirm(this, $"Spend <sprite=3> <color=#BD7E37>{gemToChangeName}</color> to change your name", "Notification", () =>
            {
                SavedInventoryItem gem = null;
                // A missing gem item and too few gems both open the go-to-shop prompt, whose shop
                // button opens the shop window.
                if (userInventory.TryGetItem(ScriptableUserInventory.gemId, out gem) == true)
                {
                    if (gem.count >= gemToChangeName)
                    {
                        PostChangeName(newName);
                    }
                    else
                    {
                        panelConfirmGoToShop.Open();
                        panelConfirmGoToShop.OnGoToShopClick = MoveToShop;
                    }
                }
                else
                {
                    panelConfirmGoToShop.Open();
                    panelConfirmGoToShop.OnGoToShopClick = MoveToShop;
                }
            },
            true, true, () => { ResetNickName(); }, "Confirm");
        }
    }

    /// <summary>
    /// The field is set to the new name only after the server call succeeds; on failure it keeps
    /// the edited text and the error is shown.
    /// </summary>
    private async void PostChangeName(string name)
    {
        try
        {
            this.ShowApiLoadingScreen();
            await APIManager.Data.VmMyInfo.UpdateNickName(name);
            this.HideApiLoadingScreen();
            ipfUserName.text = name;
            ToastNew.Show("Change name success", 1.5f);
        }
        catch (Exception e)
        {
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }

    private void MoveToShop()
    {
        UIPetopiaExtionsion.ShowWindow(this, UINameType.ShopWindow);
    }

    private void OnLinkSuccess()
    {
        LinkMiraiId();
    }

    /// <summary>
    /// Refetches MyInfo after a Mirai ID link so the ID row, email and name reflect the linked
    /// account, then closes the link panel.
    /// </summary>
    private async UniTask LinkMiraiId()
    {
        try
        {
            this.ShowApiLoadingScreen();
            await APIManager.Data.VmMyInfo.FetchMyInfo();
            this.HideApiLoadingScreen();
            SetUpMiraiId();
            UpdateUI();
            panelLinkMiraiId.Close();
        }
        catch (Exception e)
        {
            this.HideApiLoadingScreen();
            this.ShowException(e);
        }
    }

    private void SetAvatar()
    {
        // The avatar is looked up from avatar_code; when no character matches, the current icon is
        // left as it is.
        var icon = DataMyInfo.GetCharacterByAvatarID(VmMyInfo.MyInfo.extra_data.avatar_code);
        if (icon != null)
        {
            SetIconAsync(icon);
        }
    }

    private async void SetIconAsync(CombatSystem.Core.ICharacterData data)
    {
        Sprite spr = await CombatSystem.GamePlay.GraphicLoader.Instance.LoadSpriteAsync(data.IconPath);
        if (spr != null)
        {
            avatarIcn.sprite = spr;
        }
    }
}
