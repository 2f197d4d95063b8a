/*
 * Names the remote config entry kinds, from core feature status to version.
 */
namespace ThirdPartyServices.Firebase
{
    public enum RemoteConfigType
    {
        CoreFeatureStatus, Environment, GuildSeasonPoolReward, InAppPurchaseProduct, KeyStoreConfig, MaintainingMode, Version
    }
}
