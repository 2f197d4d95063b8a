/*
 * Describes buff reroll limits, which payment routes are allowed for rerolls, and the ad and gem
 * prices.
 */
namespace LevelEditor.Core
{
    public interface IBuffRerollPaymentConfig
    {
        int ID { get; }
        int Limit { get; }
        bool AllowAdsReroll { get; }
        bool AllowGemReroll { get; }
        string AdsItemName { get; }
        int RerollAdPrice { get; }
        int RerolGemPrice { get; }

    }
}
