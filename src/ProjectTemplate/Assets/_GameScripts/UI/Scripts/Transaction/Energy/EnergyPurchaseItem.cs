/*
 * Shows one energy pack in the shop with its energy amount, price or free label, icons and two
 * optional effect layers, and reports clicks to onSelect with its shop data. The overriding
 * SetData stores ShopItemData first, because the inner SetData reads ShopItemData.ItemTypePrice to
 * colour the price by whether the player holds enough of the paying item. Icons and effects load
 * asynchronously in fire-and-forget methods.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Firebase.Crashlytics;
using FrameWork;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class EnergyPurchaseItem : AShopItem
{
    [SerializeField] private string energyAmountFormat = "x{0}";
    [SerializeField] private string freeContent = "FREE";
    [SerializeField] private TMP_Text textEnergyAmount;
    [SerializeField] private TMP_Text textItemAmount;
    [SerializeField] private RawImage imageItemType;
    [SerializeField] private RawImage imgItemIcon;
    [SerializeField] private Texture2D freeImageTexture;
    [SerializeField] private Image adTag;
    [SerializeField] private RectTransform vfxBackHolder;
    [SerializeField] private RectTransform vfxFrontHolder;
    [SerializeField] private Color enoughItemAmountColor;
    [SerializeField] private Color notEnoughItemAmountColor;
    [SerializeField] private Button button;

    private void Start()
    {
        // This listener is removed in OnDestroy, so each item adds exactly one handler.
        button.onClick.AddListener(OnClick);
    }

    private void OnDestroy()
    {
        button.onClick.RemoveListener(OnClick);
    }

    private void OnClick()
    {
        onSelect?.Invoke(this, ShopItemData);
    }

    public void SetData(float energyAmount, uint payItemAmount, string itemIconPath, string vfxBackPath, string vfxFrontPath)
    {
        // A price of 0 means the pack is free: it shows the free label, the free texture and the
        // ad tag when one is assigned.
        var isFree = payItemAmount == 0;
        textEnergyAmount.text = string.Format(energyAmountFormat, energyAmount);
        textItemAmount.text = isFree ? freeContent : payItemAmount.ToString();
        imageItemType.texture = isFree ? freeImageTexture : null;
        if (adTag != null)
        {
            adTag.gameObject.SetActive(isFree);
        }
        LoadVfxBack(vfxBackPath);
        LoadVfxFront(vfxFrontPath);
        
        ApplyImageEnergyIcon(itemIconPath);
        
        if (!isFree)
        {
            // If the inventory lacks the paying item, the price uses the not-enough colour; with a
            // price of 50 and 30 held, it also uses that colour.
            var itemAmountColor = notEnoughItemAmountColor;
            if (UserInventoryManager.Instance.UserInventory.TryGetItem(ShopItemData.ItemTypePrice, out var item))
            {
                itemAmountColor = item.count >= payItemAmount ? enoughItemAmountColor : notEnoughItemAmountColor;
            }
            textItemAmount.color = itemAmountColor;
        }
    }

    public override void SetData(IShopItemData itemData, System.Func<IShopItemData, string> getLocalItemPrice, System.Predicate<IShopItemData> isPurchased)
    {
        ShopItemData = itemData;
        ShopItemId = itemData.Id.ToString();
        // Only the first ItemAmount entry is shown as the energy amount, and Price is cast to
        // uint.
        SetData(itemData.ItemAmount[0], (uint)itemData.Price, itemData.IconPath, itemData.VfxBackPath, itemData.VfxFrontPath);
        // For packs paid with a game item, that item's icon replaces the price-type image, which
        // the inner SetData set to null.
        if (itemData.Price != 0 && itemData.UseGameItem)
        {
            var itemToBuy = ContentManager.Instance.GetGameItem(itemData.ItemTypePrice);
            ApplyImageIcon(itemToBuy.IconPath);
        }
    }
    
    private async void LoadVfxBack(string vfxPath)
    {
        // The holder is cleared before loading, so an empty path leaves it empty. It is cleared
        // again after the await so an effect added while loading is replaced, which keeps one
        // effect per holder.
        ClearHolder(vfxBackHolder);
        if (string.IsNullOrEmpty(vfxPath)) return;
        var vfx = await GraphicLoader.Instance.LoadVfxAsync(vfxPath);
        if (vfx == null) return;
        ClearHolder(vfxBackHolder);
        Instantiate(vfx, vfxBackHolder);
    }

    private async void LoadVfxFront(string vfxPath)
    {
        ClearHolder(vfxFrontHolder);
        if (string.IsNullOrEmpty(vfxPath)) return;
        var vfx = await GraphicLoader.Instance.LoadVfxAsync(vfxPath);
        if (vfx == null) return;
        ClearHolder(vfxFrontHolder);
        Instantiate(vfx, vfxFrontHolder);
    }
    
    private async void ApplyImageEnergyIcon(string path)
    {
        imgItemIcon.texture = await GraphicLoader.Instance.LoadTextureAsync(path);
        // Called after the texture is assigned, so the image takes the loaded texture's pixel
        // size.
        imgItemIcon.SetNativeSize();
    }
    
    private async void ApplyImageIcon(string path)
    {
        imageItemType.texture = await GraphicLoader.Instance.LoadTextureAsync(path);
        imageItemType.SetNativeSize();
    }
}
