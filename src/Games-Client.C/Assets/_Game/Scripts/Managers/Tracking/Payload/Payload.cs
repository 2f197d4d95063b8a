/*
 * Defines the tracked event types. An abstract base stamps each event with a fresh id and its
 * creation time. Each subclass fixes its own eventType string and copies its fields from a
 * tracking-data object, so only eventName varies from call to call. The public fields are what
 * gets serialized into the upload.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Tracking
{
    /// One tracked event as the game describes it; Queue() wraps it in a MobileEventDto for the upload.
    public abstract class Payload
    {
        /// <summary>
        /// Field initializers run before the constructor body, so every instance gets a new
        /// 32-character hex id with no dashes, the "N" format.
        /// </summary>
        public string eventId = Guid.NewGuid().ToString("N");
        public string eventType;
        public string eventName;
        /// <summary>
        /// Milliseconds since the Unix epoch, taken when the object is built rather than when it is
        /// sent.
        /// </summary>
        public long createdAt = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        protected Payload(string eventType, string eventName)
        {
            this.eventType = eventType;
            this.eventName = eventName;
        }
    }

    public abstract class AppStatePayload : Payload
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public Action action;
        public string sceneName;

        protected AppStatePayload(string eventType, string name, Action action, string sceneName) : base(eventType, name)
        {
            this.action = action;
            this.sceneName = sceneName;
        }
    }

    public class OpenAppPayload : AppStatePayload
    {
        public OpenAppPayload(string name, Action action, string sceneName)
            : base("v2mobile_openAppEvent", name, action, sceneName)
        {
        }
    }

    public class QuitAppPayload : AppStatePayload
    {
        public QuitAppPayload(string name, Action action, string sceneName)
            : base("v2mobile_quitAppEvent", name, action, sceneName)
        {
        }
    }

    public class ScreenViewPayload : Payload
    {
        public string screenName;
        public string subScreenName;

        /// <summary>
        /// subScreenName stays null on this path; only the second constructor sets it.
        /// </summary>
        public ScreenViewPayload(string eventName, string screenName) : base("v2mobile_screenViewEvent", eventName)
        {
            this.screenName = screenName;
        }

        /// <summary>
        /// The argument order differs from the first constructor: window name comes first, and the
        /// event name comes last with a default value, before chaining to this(eventName,
        /// WindowName).
        /// </summary>
        public ScreenViewPayload(string WindowName, string WindowSubName, string eventName = "Screen View") : this(eventName, WindowName)
        {
            subScreenName = WindowSubName;
        }
    }

    public class ButtonClickPayload : Payload
    {
        public string targetScreen;

        public ButtonClickPayload(string eventName, string targetScreen) : base("v2mobile_buttonClickEvent", eventName)
        {
            this.targetScreen = targetScreen;
        }
    }

    public class ErrorPayload : Payload
    {
        public string apiCall;
        public string apiPayload;
        public string errorCode;
        public string errorMessage;
        public string responseJson;

        public ErrorPayload(string eventName, ErrorTrackingData data) : base("v2mobile_errorEvent", eventName)
        {
            apiCall = data.apiCall;
            apiPayload = data.apiPayload;
            errorCode = data.errorCode;
            errorMessage = data.errorMessage;
            responseJson = data.responseJson;
        }
    }

    public class NotificationPayload : Payload
    {
        public string alertMessage;
        public string alertType;

        public NotificationPayload(string eventName, NotificationTrackingData data) : base("v2mobile_notificationEvent", eventName)
        {
            alertMessage = data.alertMessage;
            alertType = data.alertType;
        }
    }

    public class CustomPayload : Payload
    {
        public string attr1;
        public string attr2;
        public string attr3;
        public string attr4;
        public string attr5;
        public string extraJson;

        /// <summary>
        /// extraJson is held as a string, so it is serialized as an escaped string rather than as a
        /// nested JSON object.
        /// </summary>
        public CustomPayload(string eventName, CustomTrackingData data) : base("v2mobile_customEvent", eventName)
        {
            attr1 = data.attr1;
            attr2 = data.attr2;
            attr3 = data.attr3;
            attr4 = data.attr4;
            attr5 = data.attr5;
            extraJson = data.extraJson;
        }
    }

    public class FindMatchPayload : Payload
    {
        public int heroId;
        public int matchId;
        public long processTimeStart;
        public long processTimeEnd;
        /// <summary>
        /// StringEnumConverter writes the value as its member name instead of its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public Status status;

        /// <summary>
        /// processTimeStart and processTimeEnd are copied unchanged; no duration is computed here.
        /// </summary>
        public FindMatchPayload(string eventName, FindMatchTrackingData data) : base("v2mobile_findMatchEvent", eventName)
        {
            heroId = data.heroId;
            matchId = data.matchId;
            processTimeStart = data.processTimeStart;
            processTimeEnd = data.processTimeEnd;
            status = data.status;
        }
    }

    public class StartMatchPayload : Payload
    {
        public int heroId;
        public int matchId;
        public long processTimeMatchStart;
        public long processTimeInMatch;
        [JsonConverter(typeof(StringEnumConverter))]
        public Status status;

        public StartMatchPayload(string eventName, StartMatchTrackingData data) : base("v2mobile_startMatchEvent", eventName)
        {
            heroId = data.heroId;
            matchId = data.matchId;
            processTimeMatchStart = data.processTimeMatchStart;
            processTimeInMatch = data.processTimeInMatch;
            status = data.status;
        }
    }
}
