/*
 * Shows one daily pack slot bound to a shop item id. Init looks the id up in the shop view model
 * and shows one of three states: not yet open when the id is missing, sold out with a countdown,
 * or buyable with cost, rewards and either a buy or an ad button. Both buttons raise OnClick with
 * the bound item and leave payment to the listener. While the item is sold out, a time listener
 * updates the countdown and calls Init again when it ends, which re-reads the model. StartShine
 * returns a delayed tween that the owning panel chains.
 */
using System.Linq;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Doozy.Engine.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
public class DailyPackItem : MonoBehaviour
{
    [SerializeField]
    private RewardCell rewardCellPrefab;
    [SerializeField]
    private Transform containerReward;
    [SerializeField]
    private Button btnBuy;
    [SerializeField]
    private Button btnADs;
    [SerializeField]
    private TMP_Text txtRefreshAt;
    [SerializeField]
    private TMP_Text txtCost;
    [SerializeField]
    private TMP_Text txtOpenCondition;
    [SerializeField]
    private GameObject contentMain;
    [SerializeField]
    private GameObject contentSoldOut;
    [SerializeField]
    private GameObject contentNotYetOpen;
    [SerializeField]
    private GameObject vfx;
    public UnityEvent<IShopItemData> OnClick = new UnityEvent<IShopItemData>();
    /// <summary>
    /// The last duration that was drawn; -1 forces the first countdown tick to redraw.
    /// </summary>
    private long curTimeLeft;
    /// <summary>
    /// Buttons, cost and rewards are built only on the first Init that finds the item buyable;
    /// later buyable Inits return before touching them.
    /// </summary>
    private bool isInit;
    public IShopItemData itemData;
    private NormalTimeListener normalTimeListener = new NormalTimeListener();
    private ShopViewModel shopViewModel => APIManager.Data.ShopViewModel;
    /// <summary>
    /// Cleared at the start of Init and set again once the item lookup finishes; DailyPackPanel
    /// waits for every item to report this before starting the shine.
    /// </summary>
    public bool IsComplete;
    /// <summary>
    /// True only when the main content is showing, that is, the item was found and is not sold out.
    /// </summary>
    public bool CanBuy => contentMain.activeSelf;
    private void Awake()
    {
        btnBuy.onClick.AddListener(this.BuyClicked);
        btnADs.onClick.AddListener(this.BuyClicked);
    }
    private void OnDestroy()
    {
        btnBuy.onClick.RemoveAllListeners();
        btnADs.onClick.RemoveAllListeners();
    }
    public async void Init(string shopBundleInfo)
    {
        vfx.SetActive(false);
        IsComplete = false;
        gameObject.SetActive(false);
        itemData = null;
        if (shopViewModel.DicShopItemById.ContainsKey(shopBundleInfo))
        {
            this.itemData = shopViewModel.DicShopItemById[shopBundleInfo];
        }
        IsComplete = true;
        contentNotYetOpen.SetActive(false);

        gameObject.SetActive(true);

        if (itemData == null)
        {
            contentMain.SetActive(false);
            contentSoldOut.SetActive(false);
            contentNotYetOpen.SetActive(true);
            return;
        }

        contentMain.SetActive(!itemData.IsSoldOut);
        contentSoldOut.SetActive(itemData.IsSoldOut);

        if (itemData.IsSoldOut)
        {
            // Resetting to -1 makes the new countdown draw on its first update.
            curTimeLeft = -1;
            normalTimeListener.StartSub(itemData.RefreshAt * 1000);
            normalTimeListener.EndListener = () =>
            {
                // When the countdown ends, the same id is looked up again, so a refreshed stock
                // shows the buyable state.
                this.Init(shopBundleInfo);
            };
            normalTimeListener.UpdateProgressListener = SetRefreshAt;
        }
        else
        {
            if (isInit) return;
            isInit = true;
            this.btnBuy.gameObject.SetActive(!itemData.UseAd);
            this.btnADs.gameObject.SetActive(itemData.UseAd);
            SetCost(itemData);
            SetReward(itemData);
        }
    }
    private void OnDisable()
    {
        // Stops the countdown subscription and kills any tweens whose target is this component.
        normalTimeListener?.UnSub();
        DOTween.Kill(this);
    }
    private void SetCost(IShopItemData data)
    {
        var currency = string.Empty;
        if (!data.UseAd && !data.UseGameItem)
        {
            // Only store-bought items get a currency label; ad and game-item packs show a leading
            // space followed by the price.
            currency = "USD";
        }
        this.txtCost.text = $"{currency} {data.Price}";
    }
    private void SetRefreshAt(float percent, long duration)
    {
        // Redraws only when the duration changes. Each day of year past the first adds 24 hours,
        // so a converted date on day 2 at 03:15:09 displays 27:15:09.
        if (curTimeLeft != duration)
        {
            var date = TimeUtil.ToDateTime(duration);
            var hours = date.TimeOfDay;
            var day = (date.DayOfYear - 1) * 24;
            this.txtRefreshAt.text = $"{(hours.Hours + Mathf.Max(0, day)):00}:{hours.Minutes:00}:{hours.Seconds:00}";
        }
        curTimeLeft = duration;
    }
    private void SetReward(IShopItemData data)
    {
        RewardCollectedPopup.SetRewardContainer(data, this.rewardCellPrefab, this.containerReward);
    }
    private void BuyClicked()
    {
        if (itemData != null)
        {
            OnClick?.Invoke(itemData);
        }
    }
    public Tween StartShine(float time)
    {
        // The effect is hidden immediately, and the returned tween turns it on after the given
        // number of seconds.
        vfx.SetActive(false);
        return DOVirtual.DelayedCall(time, () =>
        {
            vfx.SetActive(true);
        });
    }
}
