/*
 * Shows one special shop offer. The public SetData stores the item data, fills the price texts
 * using a callback that supplies the currency string, and records when the offer ends. Update
 * refreshes a countdown no more than once per updateTick seconds while the clock object is active.
 * A button click passes this item and its data to onSelect.
 */
using System;
using TMPro;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ShopSpecialItem : AShopItem
{
    [SerializeField] private TMP_Text textTitle;
    [SerializeField] private Button button;
    [SerializeField] private TMP_Text textPrice;
    [SerializeField] private TMP_Text textSaleOffPrice;
    [SerializeField] private TMP_Text textClock;
    [SerializeField] private GameObject clockObj;
    [SerializeField] private string textClockFormat = "{0}h {1}m";
    [SerializeField] private float updateTick = 1f;

    private DateTimeOffset endDateTime;
    private float currentUpdateTick = 0f;

    private void Start()
    {
        button.onClick.AddListener(OnItemClicked);
    }

    private void OnDestroy()
    {
        button.onClick.RemoveListener(OnItemClicked);
    }

    private void OnItemClicked()
    {
        onSelect?.Invoke(this, ShopItemData);
    }

    public override void SetData(IShopItemData itemData, Func<IShopItemData, string> getLocalItemPrice, Predicate<IShopItemData> isPurchased)
    {
        // Null data logs an error and leaves the previous display and ShopItemData unchanged.
        if (itemData == null)
        {
            Debug.LogError("gem item data == null");
            return;
        }

        this.ShopItemData = itemData;
        SetData(
            id: itemData.Id.ToString(),
            price: itemData.Price,
            priceCurrency: getLocalItemPrice(itemData),
            hasSaleOffPrice: itemData.HasSaleOffPrice,
            saleOffPrice: itemData.SaleOffPrice,
            timeEnd: itemData.TimeEnd
        );
    }

    private void Update()
    {
        if (clockObj.activeSelf)
        {
            currentUpdateTick = Mathf.Min(currentUpdateTick += Time.deltaTime);

            // Frame time accumulates, so the clock text is rebuilt only once per updateTick
            // seconds (1 by default).
            if (currentUpdateTick < updateTick)
            {
                return;
            }

            currentUpdateTick = 0f;

            var leftOver = endDateTime - DateTimeOffset.Now;
            // A past end time is clamped to zero so the clock never shows negative values.
            // TotalHours is cast instead of using Hours, so 27 hours and 5 minutes left reads "27h
            // 5m".
            if (leftOver < TimeSpan.Zero) leftOver = TimeSpan.Zero;
            textClock.text = string.Format(textClockFormat, (int)leftOver.TotalHours, leftOver.Minutes);
        }
    }

    private void SetData(string id,
        float price,
        string priceCurrency,
        bool hasSaleOffPrice,
        double saleOffPrice,
        long? timeEnd)
    {
        ShopItemId = id;
        textPrice.text = string.Format(textPriceFormat, price, priceCurrency.ToUpper());

        textSaleOffPrice.gameObject.SetActive(hasSaleOffPrice);
        // With a discount, textSaleOffPrice shows the full price and textPrice the reduced one.
        // For example, price 10 with saleOffPrice 20 shows 10 and 8.
        if (hasSaleOffPrice)
        {
            textSaleOffPrice.text = string.Format(textPriceFormat, price, priceCurrency.ToUpper());
            textPrice.text = string.Format(textPriceFormat, price * (1d - saleOffPrice/100d), priceCurrency.ToUpper());
        }

        clockObj.SetActive(false);
        // A null timeEnd becomes Unix time 0, which the clock then shows as 0h 0m.
        endDateTime = DateTimeOffset.FromUnixTimeMilliseconds(timeEnd ?? 0L);
    }
}
