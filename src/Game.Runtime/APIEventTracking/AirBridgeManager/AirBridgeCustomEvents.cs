/// <summary>
/// This class may contain the article-defined custom events supported by Airbridge.
/// </summary>
public class AirBridgeCustomEvents
{
    /// <summary>
    /// The first_* values double as PlayerPrefs keys. AirBridgeInstance.SaveEventHistory marks all
    /// seven after sending, and HasTriggeredEvent then blocks them, so each is sent once per
    /// install. Changing a value resets that guard.
    /// </summary>
    public const string FIRST_OPEN = "first_open";
    /// <summary>
    /// all_* names are never written to PlayerPrefs, so they are submitted every time they are
    /// posted.
    /// </summary>
    public const string ALL_REGISTRATION = "all_registration";
    public const string ALL_COMPLETE_REGISTRATION = "all_complete_registration";
    public const string ALL_LOGIN = "all_login";
    public const string START_TUTORIAL = "start_tutorial";
    public const string COMPLETE_TUTORIAL = "complete_tutorial";
    public const string FIRST_START_TUTORIAL = "first_start_tutorial";
    public const string FIRST_COMPLETE_TUTORIAL = "first_complete_tutorial";
    public const string ALL_BEGIN_DUNGEON = "all_begin_dungeon";
    public const string ALL_COMPLETE_DUNGEON = "all_complete_dungeon";
    public const string FIRST_BEGIN_DUNGEON = "first_begin_dungeon";
    public const string FIRST_COMPLETE_DUNGEON = "first_complete_dungeon";
    public const string ALL_BEGIN_ADVENTURE = "all_begin_adventure_mode";
    public const string ALL_COMPLETE_ADVENTURE = "all_complete_adventure_mode";
    public const string FIRST_BEGIN_ADVENTURE = "first_begin_adventure_mode";
    public const string FIRST_COMPLETE_ADVENTURE = "first_complete_adventure_mode";
    public const string VISIT_SHOP = "visit_shop";

    /// <summary>
    /// The airbridge.-prefixed values go to AirbridgeEvent unchanged as the event category, so the
    /// string itself is the name reported.
    /// </summary>
    public const string ADD_PAYMENT_INFO = "airbridge.addPaymentInfo";
    public const string ADD_TO_WISHLIST = "airbridge.addToWishlist";
    public const string AD_IMPRESSION = "airbridge.adImpression";
    public const string AD_CLICKED = "airbridge.adClick";
    /// <summary>
    /// A separate event name from COMPLETE_TUTORIAL; posting one does not record the other.
    /// </summary>
    public const string AIRBRIDGE_COMPLETE_TUTORIAL = "airbridge.completeTutorial";
    public const string ACHIEVE_LEVEL = "airbridge.achieveLevel";
    public const string RATE = "airbridge.rate";
    public const string SHARE = "airbridge.share";
    public const string SCHEDULE = "airbridge.schedule";
    public const string SPEND_CREDIT = "airbridge.spendCredits";
    public const string INITIATE_CHECKOUT = "airbridge.initiateCheckout";
    public const string START_TRIAL = "airbridge.startTrial";
    public const string SUBCRIBE = "airbridge.subscribe";
    public const string ORDER_CANCEL = "airbridge.ecommerce.order.canceled";
    public const string UNSUBCRIBE = "airbridge.unsubscribe";
    public const string UNLOCK_ACHIEVEMENT = "airbridge.unlockAchievement";
}
