/*
 * Shows one campaign offer in the shop. SetData fills the price text, reward cells and icon, then
 * loads a front effect under containerVfx. The buy button forwards this item and its data to
 * onSelect. Clicks do nothing until SetData has stored ShopItemData.
 */
using CombatSystem.GamePlay;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ShopCampaignItem : AShopItem
{
    [SerializeField]
    private RewardCell rewardCellPrefab;
    [SerializeField]
    private Button btnBuy;
    [SerializeField] 
    private TMP_Text txtCost;
    [SerializeField]
    private Image imgIcon;

    [SerializeField]
    private Transform containerVfx;
    [SerializeField]
    private Transform containerReward;

    private void Start()
    {
        btnBuy.onClick.AddListener(OnItemClicked);
    }

    private void OnDestroy()
    {
        btnBuy.onClick.RemoveListener(OnItemClicked);
    }

    private void OnItemClicked()
    {
        if (ShopItemData == null)
        {
            return;
        }
        
        onSelect?.Invoke(this, ShopItemData);
    }

    public override async void SetData(IShopItemData itemData, System.Func<IShopItemData, string> getLocalItemPrice, System.Predicate<IShopItemData> isPurchased)
    {
        if (itemData == null)
        {
            Debug.LogError($"gem item data == null");
            return;
        }
        
        gameObject.SetActive(true);
        ShopItemData = itemData;
        ShopItemId = itemData.Id;
        // The price comes from textPriceFormat, filled with the data's Price and the caller's
        // local price string in upper case.
        txtCost.text =  string.Format(textPriceFormat, ShopItemData.Price, getLocalItemPrice(itemData).ToUpper());
        RewardCollectedPopup.SetRewardContainer(itemData, rewardCellPrefab, containerReward);
        // The icon loads asynchronously; if the load returns null, the previous sprite stays.
        var icon = await GraphicLoader.Instance.LoadSpriteAsync(itemData.IconPath);
        if (icon != null)
        {
            imgIcon.sprite = icon;
        }

        LoadVfx(itemData.VfxFrontPath);
    }

    private async void LoadVfx(string path)
    {
        var go = await GraphicLoader.Instance.LoadVfxAsync(path);
        if (go == null)
        {
            return;
        }
        Instantiate(go, containerVfx);
    }
}
