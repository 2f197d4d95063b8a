/*
 * Shows the first purchase reward panel with one of three buttons: claim, already claimed, or go
 * to the shop. The status comes from the shop model's purchased ids and bundle list. Claiming buys
 * the fixed bundle id through the non-IAP call, reloads the shop list, re-runs Init to update the
 * buttons, and shows the reward popup. The reward preview is built once, and the bundle info is
 * fetched first if the view model does not have it yet.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
public class FirstPruchasePanel : MonoBehaviour
{
    private enum PurchaseStatus
    {
        None, CanClaim, Claimed
    }
    /// <summary>
    /// Serves both as the bundle id purchased on claim and as the id looked up for the reward
    /// preview.
    /// </summary>
    public static string firstPurchaseId = "first_purchase_reward";
    [SerializeField]
    private Button btnClaim;
    [SerializeField]
    private Button btnClaimed;
    [SerializeField]
    private Button btnGotoShop;
    [SerializeField]
    private RewardCell rewardCellPrefab;
    [SerializeField]
    private Transform containerReward;
    /// <summary>
    /// Once set, SetButton shows Claimed without checking the model again.
    /// </summary>
    private bool isClaimed;
    /// <summary>
    /// Set before the awaited fetch, so the preview is attempted only once, even if that fetch
    /// fails.
    /// </summary>
    private bool isInitialData;
    private ShopViewModel shopViewModel => APIManager.Data.ShopViewModel;
    private void Awake()
    {
        btnClaim.onClick.AddListener(this.ClaimClicked);
        btnGotoShop.onClick.AddListener(this.GotoShopClicked);
    }
    private void OnDestroy()
    {
        btnClaim.onClick.RemoveAllListeners();
        btnGotoShop.onClick.RemoveAllListeners();
    }
    private void GotoShopClicked()
    {
        QuestHelper.GoToShop();
    }


    private async void ClaimClicked()
    {
        try
        {
            UIPetopiaExtionsion.ShowApiLoadingScreen(this);
            // The purchase response carries the granted bundle, which feeds the popup after the
            // list refresh and redraw.
            var reward = await shopViewModel.PurchaseNonIAp(firstPurchaseId);
            await shopViewModel.FetchShopList();
            this.Init();
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            RewardCollectedPopup.SetRewardPopup(reward.bundle_data);
        }
        catch (System.Exception e)
        {
            UIPetopiaExtionsion.HideApiLoadingScreen(this);
            UIPetopiaExtionsion.ShowException(this, e);
        }
    }
    public void Init()
    {
        SetButton();
        this.gameObject.SetActive(true);
        this.SetReward();
    }

    private async void SetReward()
    {
        if (isInitialData) return;
        isInitialData = true;
        if (shopViewModel.FirstPurchaseShopItemData == null)
        {
            try
            {
                UIPetopiaExtionsion.ShowApiLoadingScreen(this);
                await shopViewModel.GetShopInfo(firstPurchaseId);
                UIPetopiaExtionsion.HideApiLoadingScreen(this);
            }
            catch (System.Exception e)
            {
                UIPetopiaExtionsion.HideApiLoadingScreen(this);
                UIPetopiaExtionsion.ShowException(this, e);
            }
        }

        // If the fetch failed or returned nothing, the reward container is left as it was.
        if (shopViewModel.FirstPurchaseShopItemData != null)
        {
            RewardCollectedPopup.SetRewardContainer(shopViewModel.FirstPurchaseShopItemData, this.rewardCellPrefab, this.containerReward);
        }
    }
    private void SetButton()
    {
        if (!isClaimed)
        {
            var shopModel = shopViewModel.shopModel;
            // A purchased id means Claimed. If it is not purchased but listed in the bundles, the
            // status is CanClaim. Otherwise it is None, which offers the shop; a null bundle list
            // counts as not listed.
            if (!shopModel.PurchasedIds.Contains(firstPurchaseId))
            {
                var status = shopModel.BundleDatas?.Select(x => x.Id).Contains(firstPurchaseId) ?? false;
                SetButtonStatus(status ? PurchaseStatus.CanClaim : PurchaseStatus.None);
            }
            else
            {
                this.isClaimed = true;
                SetButtonStatus(PurchaseStatus.Claimed);
            }
        }
        else
        {
            SetButtonStatus(PurchaseStatus.Claimed);
        }
    }
    /// <summary>
    /// Exactly one of the three buttons is active for any status.
    /// </summary>
    private void SetButtonStatus(PurchaseStatus status)
    {
        this.btnClaim.gameObject.SetActive(status == PurchaseStatus.CanClaim);
        this.btnGotoShop.gameObject.SetActive(status == PurchaseStatus.None);
        this.btnClaimed.gameObject.SetActive(status == PurchaseStatus.Claimed);
    }
}
