using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Tracking
{
    /// One queued event as cached in the offline log and uploaded: the payload's fields with the device they came
    /// from, a timestamp, and the MD5 of the whole (keys sorted) that names the cache file and feeds the checksum.
    public class MobileEventDto
    {
        private static string cachedDeviceId;

        public string eventType;
        public string eventName;
        public JObject payload;
        public string deviceId;
        public string platform;
        public string appVersion;
        public long timestamp;
        public string hash;

        public MobileEventDto()
        {
        }

        public MobileEventDto(Payload payload)
        {
            eventType = payload.eventType;
            eventName = payload.eventName;
            timestamp = payload.createdAt;
            this.payload = JObject.FromObject(payload).SortByKeys();
            deviceId = cachedDeviceId ??= SystemInfo.deviceUniqueIdentifier;
            platform = Application.platform.ToString();
            appVersion = Application.version;

            var body = JObject.FromObject(this);
            body.Remove(nameof(hash));
            hash = body.SortByKeys().ToString(Formatting.None).HashMD5();
        }
    }

    /// Upload body of APITracking.SendLogs: a batch of cached events and the encrypted checksum of their hashes.
    public class TrackingMobileDto
    {
        public List<MobileEventDto> events = new List<MobileEventDto>();
        public string checksum;
    }
}
