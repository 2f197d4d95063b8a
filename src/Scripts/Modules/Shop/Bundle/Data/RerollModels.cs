/*
 * Serializable reroll settings exposed through IBuffRerollPaymentConfig. Each interface property
 * returns one public field unchanged, so editing RerollByAds or GemPrice changes AllowAdsReroll or
 * RerolGemPrice directly.
 */
using System;
using LevelEditor.Core;
using UnityEngine;

[Serializable]
public class RerollConfigModel : IBuffRerollPaymentConfig
{
    public int RerollLimit;
    public string RerollID;
    public string AdsItemByName;

    public bool RerollByAds;
    public bool RerollByGem;
    public int AdsPrice;
    public int GemPrice;

    public int ID { get; set; }
    public bool AllowAdsReroll => RerollByAds;
    public bool AllowGemReroll => RerollByGem;
    public string AdsItemName => AdsItemByName;
    public int RerollAdPrice => AdsPrice;
    public int RerolGemPrice => GemPrice;
    public int Limit => RerollLimit;
}
