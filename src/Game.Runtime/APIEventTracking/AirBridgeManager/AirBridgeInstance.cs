using System.Collections.Generic;
using Game.Runtime;
using UnityEngine;
using System;
using CWS;
using Cysharp.Threading.Tasks;

public class AirBridgeInstance : MonoBehaviour
{

    /// <summary>
    /// Manager class responsible for integration and control with Airbridge analytics SDK.
    /// Handles event tracking, user identification, and monetization events.
    /// </summary>
    public static AirBridgeInstance Instance { get; private set; }
    public static System.Action<Dictionary<string, string>> OnDeepLinkCallback;

    /// <summary>
    /// Gets whether the Airbridge SDK has been initialized successfully
    /// </summary>
    public bool Initialized { get; private set; }

    /// <summary>
    /// Gets the unique identifier assigned by Airbridge SDK
    /// </summary>
    public string AirBridgeUUID { get; private set; }


    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            return;
        }

        GameObject.Destroy(gameObject);
    }

    
    /// <summary>
    /// Initializes the Airbridge SDK and sets up event tracking listeners
    /// </summary>
    public async UniTask Init()
    {
        Initialized = false;
        await ATTPermissionRequest.AskForPermission();
        AirbridgeUnity.FetchAirbridgeGeneratedUUID(gameObject.name);
        InitializeAirbrideDeeplink();
        RegisterListeners();

        Initialized = true;
       Debug.Log("Init done Airbridge");
    }

    /// <summary>
    /// Registers event listeners for GameEvent and monetization events
    /// </summary>
    private void RegisterListeners()
    {
        APIEventManager.TrackingDispatcher.RegisterListener(TrackingEventID.AirBridgeEvent, OnAirBridgeEvent);
        APIEventManager.TrackingDispatcher.RegisterListener(TrackingEventID.ScreenView, OnScreenViewEvent);
    }


    // This callback function receives UUID only after it is issued, which may take time.
    private void OnFetchAirbridgeGeneratedUUID(string uuid)
    {
        Debug.LogError("Airbridge ID: " + uuid);
        AirBridgeUUID = uuid;
    }

    /// <summary>
    /// Handles screen view events and tracks main menu views.
    /// Only tracks when screen name matches main menu window.
    /// </summary>
    private void OnScreenViewEvent(object data)
    {
        var screenViewData = (ScreenViewTrackingData)data;
        if (screenViewData.screenName != UINameType.MainMenuWindow.ToString())
        {
            return;
        }
        SubmitEvent("airbridge.ecommerce.home.viewed");
    }


    /// <summary>
    /// Processes Airbridge events with customization and business rules:
    ///  - Sends events with optional values and custom attributes
    ///  - Records first-time event occurrence in PlayerPrefs for persistence
    ///  - Prevents duplicate tracking of first-occurrence events
    /// </summary>
    private void OnAirBridgeEvent(object data)
    {
        BaseAirBridgeEventData baseAirBridgeEventData = (BaseAirBridgeEventData)data;
        var eventName = baseAirBridgeEventData.eventName;


        if (HasTriggeredEvent(eventName))
        {
            return;
        }

        SubmitEvent(eventName, baseAirBridgeEventData.value, baseAirBridgeEventData.customAttributes);

        SaveEventHistory(eventName);
    }




    private bool HasTriggeredEvent(string eventName)
    {
        return PlayerPrefs.HasKey(eventName);
    }

    private void SaveEventHistory(string eventName)
    {
        switch (eventName)
        {
            case AirBridgeCustomEvents.FIRST_OPEN:
            case AirBridgeCustomEvents.FIRST_COMPLETE_ADVENTURE:
            case AirBridgeCustomEvents.FIRST_START_TUTORIAL:
            case AirBridgeCustomEvents.FIRST_COMPLETE_TUTORIAL:
            case AirBridgeCustomEvents.FIRST_BEGIN_ADVENTURE:
            case AirBridgeCustomEvents.FIRST_BEGIN_DUNGEON:
            case AirBridgeCustomEvents.FIRST_COMPLETE_DUNGEON:
                PlayerPrefs.SetInt(eventName, 1);
                break;
        }
    }


    /// <summary>
    /// Sets up Airbridge deeplink handling with callback registration
    /// </summary>
    private void InitializeAirbrideDeeplink()
    {
        AirbridgeUnity.SetDeeplinkCallback(nameof(AirBridgeInstance));
    }

    /// <summary>
    /// Registers device push notification token with Airbridge for targeting
    /// </summary>
    public static void RegisterPushToken(string token)
    {
        AirbridgeUnity.RegisterPushToken(token);
    }


    /// <summary>
    /// Processes deeplink callback from Airbridge SDK, parsing URL parameters
    /// and dispatching parameters through event system if valid
    /// </summary>
    /// <param name="url">Deeplink URL containing intent parameters</param>
    private void OnTrackingLinkResponse(string url)
    {
        Debug.Log("Deep link detected: " + url);
        var query = GetDeepLinkParams(url);
        if (query == null)
        {
            return;
        }
        APIEventManager.TrackingDispatcher.PostEvent(TrackingEventID.OnDeepLinkCallback, query);
        OnDeepLinkCallback?.Invoke(query);
    }

    /// <summary>
    /// Parses URL query parameters for Airbridge deeplinks.
    /// Format: {scheme}://{host}?{params}
    /// </summary>
    private Dictionary<string, string> GetDeepLinkParams(string url)
    {
        if (!url.StartsWith("petopia://"))
        {
            return null;
        }
        string query = url;
        
        var mode = query.ToParams();
        return mode;
    }

    /// <summary>
    /// Gets event ID for in-app purchases
    /// </summary>
    /// <param name="productId">Product identifier</param>
    /// <returns>Airbridge IAP event identifier</returns>
    public static string GetInAppPurchaseEventId(string productId)
    {
        return productId;
    }


    /// <summary>
    /// Creates and submits an Airbridge event with optional value and custom attributes
    /// </summary>
    public void SubmitEvent(string eventCategory, double value = 0, Dictionary<string, string> customAttributes = null)
    {
        var airbridgeEvent = new AirbridgeEvent(eventCategory);
        airbridgeEvent.SetValue(value);

        if (customAttributes != null)
        {
            foreach (var attribute in customAttributes)
            {
                airbridgeEvent.AddCustomAttribute(attribute.Key, attribute.Value);
            }
        }
        
        AirbridgeUnity.TrackEvent(airbridgeEvent);
        Debug.Log($"Airbridge track event: {eventCategory} {value}");
    }

    /// <summary>
    /// Tracks in-app purchases with additional chain integration fields
    /// </summary>
    public void SubmitIAPEvent(string productName, float price, string itemOnChainID = "")
    {
        var iapEvent = new AirbridgeEvent("iap_purchase");
        iapEvent.SetLabel(productName);
        iapEvent.SetValue(price);
        iapEvent.AddCustomAttribute("platform", Application.platform == RuntimePlatform.Android ? "android" : "ios");
        iapEvent.AddCustomAttribute("price", price);
        if (!string.IsNullOrEmpty(itemOnChainID))
        {
            iapEvent.AddCustomAttribute("onchain_item_id", itemOnChainID);
        }
        AirbridgeUnity.TrackEvent(iapEvent);
    }

}
