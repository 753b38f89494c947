// Stands in for Unity Analytics (UnityEngine.Analytics): prints each custom event while enabled;
// DataPrivacy answers this device's data-privacy address (or fails offline) on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled }

    public static class Analytics
    {
        public static bool enabled = true;
        public static bool deviceStatsEnabled = true;

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (!enabled)
                return AnalyticsResult.AnalyticsDisabled;
            string data = eventData == null ? "" : string.Join(", ", eventData.Select(kv => kv.Key + "=" + kv.Value));
            // Only printed, unlike Unity Analytics, which queues the event for upload.
            Debug.Log("[Analytics] " + customEventName + " {" + data + "}");
            return AnalyticsResult.Ok;
        }

        public static void SetUserId(string userId) { Debug.Log("[Analytics] user " + userId); }

        public static void FlushEvents() { Debug.Log("[Analytics] flush"); }
    }

    public static class DataPrivacy
    {
        public static void FetchPrivacyUrl(Action<string> success, Action<string> failure = null)
        {
            EngineHost.Later(() =>
            {
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    Debug.Log("[DataPrivacy] network unreachable");
                    if (failure != null) failure("network unreachable");
                    return;
                }
                string url = "https://dataprivacy.example/device/" + SystemInfo.deviceUniqueIdentifier;
                Debug.Log("[DataPrivacy] " + url);
                success(url);
            });
        }
    }
}
