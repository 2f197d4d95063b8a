/*
 * Plain data classes describing tracking events. BaseTrackingData holds the id, type, name,
 * creation time and extra JSON. Each subclass adds fields for one kind of event: errors, button
 * clicks, screen views, match finding, match start, notifications, or free-form attributes. Some
 * constructors chain to the full base constructor, while others use the empty one and set only
 * eventName, leaving the other base fields at their defaults.
 */
using Newtonsoft.Json.Linq;

public class BaseTrackingData
{
    public string eventId;
    public string eventType;
    public string eventName;
    /// <summary>
    /// The UI trackers fill this with Unix time in milliseconds.
    /// </summary>
    public long createdAt;
    public string extraJson;

    /// <summary>
    /// Subclasses that set their own fields use this constructor, so the base strings stay null and
    /// createdAt stays 0 unless assigned.
    /// </summary>
    public BaseTrackingData()
    {
    }

    public BaseTrackingData(string eventId, string eventType, string eventName, long createdAt, string extraJson)
    {
        this.eventId = eventId;
        this.eventType = eventType;
        this.eventName = eventName;
        this.createdAt = createdAt;
        this.extraJson = extraJson;
    }
}

public class ErrorTrackingData : BaseTrackingData
{
    public string apiCall;
    public string apiPayload;
    public string errorCode;
    public string errorMessage;
    public string responseJson;

    /// <summary>
    /// The parameterless base constructor runs implicitly, so eventId, eventType, createdAt and
    /// extraJson keep their defaults; eventName is the only base field set. responseJson is null
    /// when not passed.
    /// </summary>
    public ErrorTrackingData(string apiCall, string apiPayload, string errorCode, string errorMessage, string eventName, string responseJson = null)
    {
        this.apiCall = apiCall;
        this.apiPayload = apiPayload;
        this.errorCode = errorCode;
        this.errorMessage = errorMessage;
        this.eventName = eventName;
        this.responseJson = responseJson;
    }
}

public class ButtonClickTrackingData : BaseTrackingData
{
    public string targetScreen;

    /// <summary>
    /// extraJson defaults to an empty string here, whereas base strings that are never set stay
    /// null.
    /// </summary>
    public ButtonClickTrackingData(string targetScreen, string eventId, string eventType, string eventName, long createdAt,
        string extraJson = "") : base(eventId, eventType,
        eventName, createdAt, extraJson)
    {
        this.targetScreen = targetScreen;
    }
}

public class ScreenViewTrackingData : BaseTrackingData
{
    public string screenName;
    /// <summary>
    /// The screen tracker passes the same current time for loadStart and loadEnd, so the two can be
    /// equal.
    /// </summary>
    public long loadStart;
    public long loadEnd;
    public bool onlyAirBridge;

    public ScreenViewTrackingData(string screenName, long loadStart, long loadEnd, bool onlyAirBridge, string eventId, string eventType,
        string eventName, long createdAt,
        string
            extraJson) : base(
        eventId, eventType,
        eventName, createdAt, extraJson)
    {
        this.screenName = screenName;
        this.loadStart = loadStart;
        this.loadEnd = loadEnd;
        this.onlyAirBridge = onlyAirBridge;
    }
}

public class FindMatchTrackingData : BaseTrackingData
{
    public int heroId;
    public long processTimeStart;
    public long processTimeEnd;
    public int matchId;
    public Tracking.Status status;

    /// <summary>
    /// status is not assigned here and keeps the enum's default value until set separately.
    /// </summary>
    public FindMatchTrackingData(int heroId, long processTimeStart, long processTimeEnd, int matchId, string eventName) : base()
    {
        this.heroId = heroId;
        this.matchId = matchId;
        this.processTimeStart = processTimeStart;
        this.processTimeEnd = processTimeEnd;
        this.eventName = eventName;
    }
}

public class StartMatchTrackingData : BaseTrackingData
{
    public int heroId;
    public int matchId;
    public long processTimeMatchStart;
    public long processTimeInMatch;
    public Tracking.Status status;

    /// <summary>
    /// Parameter order differs from field order: processTimeInMatch comes before
    /// processTimeMatchStart, so positional callers must keep that order.
    /// </summary>
    public StartMatchTrackingData(string eventName, int heroId, int matchId, long processTimeInMatch, long processTimeMatchStart,
        Tracking.Status status) : base()
    {
        this.heroId = heroId;
        this.eventName = eventName;
        this.matchId = matchId;
        this.processTimeInMatch = processTimeInMatch;
        this.processTimeMatchStart = processTimeMatchStart;
        this.status = status;
    }
}

/// <summary>
/// There is no constructor, so instances come from the implicit parameterless one and the caller
/// assigns the five attributes.
/// </summary>
public class CustomTrackingData : BaseTrackingData
{
    public string attr1;
    public string attr2;
    public string attr3;
    public string attr4;
    public string attr5;
}

public class NotificationTrackingData : BaseTrackingData
{
    public string alertMessage;
    public string alertType;

    /// <summary>
    /// As with the error and match types, eventName is the only base field set.
    /// </summary>
    public NotificationTrackingData(string alertMessage, string alertType, string eventName) : base()
    {
        this.alertMessage = alertMessage;
        this.alertType = alertType;
        this.eventName = eventName;
    }
}
