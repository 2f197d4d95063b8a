/*
 * A shop card for one group of chest entries. The section fills shopItemDatas with the group, then
 * calls SetData with the group's first entry as the displayed item. SetData colors the name and
 * picks a looping Spine animation from rarity data, looked up by the id segment before the first
 * underscore. SetUpButton shows either the free (ad) button or the buy-one button, and adds a
 * buy-more button only when a second entry exists. Clicks pass the chosen entry to onSelect. When
 * onPurchaseSuccess fires, OnPurchaseSuccess opens the boxes on the server, re-fetches equipment
 * and profile data, and opens the box-open panel.
 */
using CombatSystem.Content;
using CombatSystem.Core;
using CombatSystem.GamePlay;
using Cysharp.Threading.Tasks;
using Spine.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShopChestItem : AShopItem
{
    [SerializeField] private Image icnChest;
    [SerializeField] private TMP_Text txtName;
    [SerializeField] private Button btnFree;
    [SerializeField] private Button btnBuyOne;
    [SerializeField] private Button btnBuyMore;
    [SerializeField] private SkeletonGraphic skel;

    private ButtonFreeHandle btnFreeHandle;
    private ButtonBuyHandle btnBuyOneHandle;
    private ButtonBuyHandle btnBuyMoreHandle;
    /// <summary>
    /// Must be filled before SetData, which returns silently while this list is empty. Index 0
    /// matches the entry the section passes to SetData and backs the free and buy-one buttons;
    /// index 1, if present, backs the buy-more button.
    /// </summary>
    public List<IShopItemData> shopItemDatas = new List<IShopItemData>();
    /// <summary>
    /// The three handles are built on first access and then cached, so their child lookups run only
    /// when SetUpButton first needs that button.
    /// </summary>
    private ButtonFreeHandle BtnFreeHandle
    {
        get
        {
            return btnFreeHandle ?? (btnFreeHandle = new ButtonFreeHandle(btnFree.gameObject));
        }
    }

    private ButtonBuyHandle BtnBuyOneHandle
    {
        get
        {
            return btnBuyOneHandle ?? (btnBuyOneHandle = new ButtonBuyHandle(btnBuyOne.gameObject));
        }
    }
    private ButtonBuyHandle BtnBuyMoreHandle
    {
        get
        {
            return btnBuyMoreHandle ?? (btnBuyMoreHandle = new ButtonBuyHandle(btnBuyMore.gameObject));
        }
    }

    private IRarityService rartiyService;
    /// <summary>
    /// Resolved from ServiceManager on first access and cached in rartiyService for later SetData
    /// and purchase calls.
    /// </summary>
    private IRarityService RarityService
    {
        get
        {
            return rartiyService ?? (rartiyService = ServiceManager.Instance.GetService<IRarityService>());
        }    
    }
    /// <summary>
    /// Each subscription here has a matching removal in OnDestroy, so a destroyed card no longer
    /// receives purchase callbacks.
    /// </summary>
    private void Awake()
    {
        btnFree.onClick.AddListener(FreeOnclick);
        btnBuyOne.onClick.AddListener(BuyOneOnclick);
        btnBuyMore.onClick.AddListener(BuyMoreOnclick);
        onPurchaseSuccess += OnPurchaseSuccess;
    }

    private void OnDestroy()
    {
        // RemoveAllListeners drops every listener on these buttons, including any added outside
        // this class.
        btnFree.onClick.RemoveAllListeners();
        btnBuyOne.onClick.RemoveAllListeners();
        btnBuyMore.onClick.RemoveAllListeners();
        onPurchaseSuccess -= OnPurchaseSuccess;
    }

    /// <summary>
    /// Selects the second entry of the group; with zero or one entries the click is ignored.
    /// </summary>
    private void BuyMoreOnclick()
    {
        if (shopItemDatas.Count <= 1)
        {
            return;
        }
        onSelect?.Invoke(this, shopItemDatas[1]);
    }

    /// <summary>
    /// Free and buy-one both forward the displayed entry; SetUpButton shows only one of the two,
    /// depending on UseAd.
    /// </summary>
    private void BuyOneOnclick()
    {
        if (ShopItemData == null)
        {
            return;
        }
        onSelect?.Invoke(this, ShopItemData);
    }

    private void FreeOnclick()
    {
        if (ShopItemData == null)
        {
            return;
        }
        onSelect?.Invoke(this, ShopItemData);
    }

    /// <summary>
    /// Only the first id and first amount of the purchased entry are sent; e.g. ItemIds ["12"] and
    /// ItemAmount [10] request ten openings of box "12". FirstOrDefault yields null or 0 on empty
    /// lists.
    /// </summary>
    private async void OnPurchaseSuccess(IShopItemData itemData, Action complete = null)
    {
        var boxId = itemData.ItemIds.FirstOrDefault();
        var boxAmount = itemData.ItemAmount.FirstOrDefault();
        try
        {
            // The loading screen covers three API calls awaited in order: open the boxes, then
            // fetch the equipment list with arguments 0 and 50, then fetch profile info.
            this.ShowApiLoadingScreen(true);
            var rewards = await APIManager.Data.ShopViewModel.PostOpenBoxes(boxId, boxAmount);
            await APIManager.Data.EquipmentViewModel.GetListEquipmentDataModelAsync(0, 50);
            await APIManager.Data.VmMyInfo.FetchMyInfo();
            this.HideApiLoadingScreen();
            // complete runs before the box-open panel is requested.
            complete?.Invoke();
            // The rarity key is the segment before the first underscore, the same key SetData
            // uses; e.g. "abc_1_2" gives "abc".
            var parse = itemData.Id.Split('_');
            var rarityData = RarityService.GetRarityData(parse[0]);
            APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.BoxOpenPanel,
                new BoxOpenProperties() { rarityData = rarityData, equipments = GetEquip(rewards), items = null, heroes = null }));
        }
        catch (Exception e)
        {
            // Reached on any exception in the try block, including one thrown after the API calls
            // succeed. If boxId parses as an int, a reward popup lists the boxes as one pack of
            // boxAmount with no equipment, and then the exception is shown.
            this.HideApiLoadingScreen();
            if (int.TryParse(boxId, out var id))
            {
                List<KeyValuePair<int, int>> equips = new();
                var pack = new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(id, boxAmount) };
                RewardCollectedPopupProperties property = new(equips, pack);
                APIEventManager.Dispatcher.PostEvent(EventID.OpenWindow, new OpenWindowEventData(UINameType.RewardCollectedPopup, property));
            }
            this.ShowException(e, null);
        }
    }

    /// <summary>
    /// Expands each reward into one (id, rarity) pair per unit; e.g. id 7, rarity 3, amount 2 gives
    /// two (7, 3) entries. An amount of 0 or less gives none.
    /// </summary>
    private List<KeyValuePair<int, int>> GetEquip(List<OpenBoxReward> rewards)
    {
        var equipments = new List<KeyValuePair<int, int>>();
        foreach (var reward in rewards)
        {
            for (int i = 0; i < reward.amount; i++)
            {
                equipments.Add(new KeyValuePair<int, int>(reward.id, reward.rarity));
            }
        }
        return equipments;
    }

   

    /// <summary>
    /// A null itemData logs an error and returns. An empty shopItemDatas returns without logging
    /// and leaves the card as it was.
    /// </summary>
    public override void SetData(IShopItemData itemData, Func<IShopItemData, string> getLocalItemPrice, Predicate<IShopItemData> isPurchased)
    {
        if (itemData == null)
        {
            Debug.LogError("gem item data == null");
            return;
        }
        if (shopItemDatas.Count <= 0)
        {
            return;
        }
        txtName.text = itemData.Name;
        var parse = itemData.Id.Split('_');
        var rarityData = RarityService.GetRarityData(parse[0]);
        // Without rarity data the name keeps its prefab colors and the skeleton is hidden.
        if(rarityData != null)
        {
            txtName.color = rarityData.shopNameColor;
            txtName.outlineColor = rarityData.shopNameOutline;
        }
        gameObject.SetActive(true);
        ShopItemData = itemData;
        ShopItemId = itemData.Id;
        SetUpButton();
        var canAnimation = rarityData != null && rarityData.boxShop != null;
        skel.gameObject.SetActive(canAnimation);
        if (canAnimation)
        {
            skel.skeletonDataAsset = rarityData.boxShop;
            // Tracks are cleared before setting looping "animation" on track 0, so nothing from
            // the previous skeleton stays queued.
            skel.AnimationState.ClearTracks();
            skel.AnimationState.SetAnimation(0, "animation", true);
        }
    }
    /// <summary>
    /// Awaited by the section after SetData; it returns early until SetData has stored an id. A
    /// null sprite keeps the previous one, but the image is still resized to its native size.
    /// </summary>
    public async UniTask SetIcon()
    {
        if (ShopItemId == null)
        {          
            Debug.LogError("gem item data == null");
            return;
        }
        var sprite = await GraphicLoader.Instance.LoadSpriteAsync(ShopItemData.IconPath);

        if (sprite != null)
        {
            icnChest.sprite = sprite;
        }
        icnChest.SetNativeSize();
    }
    private void SetUpButton()
    {
        var shop2 = shopItemDatas.Count > 1;
        bool useAd = ShopItemData.UseAd;
        btnBuyMore.gameObject.SetActive(shop2);        
        btnFree.gameObject.SetActive(useAd);
        btnBuyOne.gameObject.SetActive(!useAd);
        if (useAd)
        {
            BtnFreeHandle.SetTxt(ShopItemData.Limit, ShopItemData.TodayPurchasedCount);
        }
        else
        {
            // Amount falls back to -1 when ItemAmount is empty, which displays "Open -1 time(s)".
            // The int cast truncates the price, so 99.9 shows 99.
            int amount = ShopItemData.ItemAmount.Count > 0 ? ShopItemData.ItemAmount[0] : -1;
            BtnBuyOneHandle.SetUp(amount, (int)ShopItemData.Price);
            BtnBuyOneHandle.SetIcon(ShopItemData.ItemTypePrice);
        }

        if (shop2)
        {
            var item2 = shopItemDatas[1];
            int amount = item2.ItemAmount.Count > 0 ? item2.ItemAmount[0] : -1;
            BtnBuyMoreHandle.SetUp(amount, (int)item2.Price);
            BtnBuyMoreHandle.SetIcon(item2.ItemTypePrice);
        }
    }




    /// <summary>
    /// Wraps the free button and the first TMP_Text found among its children.
    /// </summary>
    private class ButtonFreeHandle
    {
        public GameObject go;
        public TMP_Text txtFree;

        public ButtonFreeHandle(GameObject go)
        {
            this.go = go;
            txtFree = go.GetComponentInChildren<TMP_Text>();
        }

        public void SetTxt(int total, int watchedCount)
        {
            if(txtFree == null)
            {
                return;
            }
            // Shows remaining over total; e.g. Limit 3 with 1 used gives "2/3" in green, and 3
            // used gives "0/3" in red.
            var color = (watchedCount >= total) ? "red" : "green";
            txtFree.text = $"FREE <color={color}>{total - watchedCount}/{total}";
        }

    }
    /// <summary>
    /// Finds the amount text, cost text and currency icon by fixed child paths under the button.
    /// </summary>
    private class ButtonBuyHandle
    {
        public GameObject go;
        public TMP_Text txtAmout;
        public TMP_Text txtCost;
        public Image icnCurrency;
        public ButtonBuyHandle(GameObject go)
        {
            this.go = go;
            txtAmout = go.transform.Find("txt_amount").GetComponent<TMP_Text>();
            txtCost = go.transform.Find("part_cost/frame/txt_cost").GetComponent<TMP_Text>();
            icnCurrency = go.transform.Find("part_cost/icn_currency").GetComponent<Image>();
        }

        public void SetUp(int amount, int cost)
        {
            if(txtAmout != null)
            {
                txtAmout.text = $"Open {amount} time(s)";
            }
            if(txtCost != null)
            {
                txtCost.text = cost.ToString();
            }
        }

        /// <summary>
        /// async void: looks up the game item by ItemTypePrice and loads its icon. A null sprite
        /// leaves the current icon in place.
        /// </summary>
        public async void SetIcon(int itemTypePrice)
        {
            var item = ContentManager.Instance.GetGameItem(itemTypePrice);    
            var sprite = await GraphicLoader.Instance.LoadSpriteAsync(item.IconPath);
            if(sprite == null)
            {
                return;
            }
            icnCurrency.sprite = sprite;
        }
    }

}
