// Stand-in for the Unity engine: the analytics service (UnityEngine.Analytics), recording events in StandIn.Engine.AnalyticsEvents.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok = 0,
        NotInitialized = 1,
        AnalyticsDisabled = 2,
        TooManyItems = 3,
        SizeLimitReached = 4,
        TooManyRequests = 5,
        InvalidData = 6,
        UnsupportedPlatform = 7
    }

    public static class Analytics
    {
        const int MaxParameters = 10;

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (string.IsNullOrEmpty(customEventName))
            {
                return AnalyticsResult.InvalidData;
            }
            if (eventData != null && eventData.Count > MaxParameters)
            {
                return AnalyticsResult.TooManyItems;
            }
            Dictionary<string, object> copy = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData);
            StandIn.Engine.AnalyticsEvents.Add((customEventName, copy));
            Console.WriteLine("[analytics] " + customEventName + " {" + string.Join(", ", copy.Select(p => p.Key + "=" + Format(p.Value))) + "}");
            // Every accepted event gives Ok here and nothing is sent. Unity's service can also
            // answer with results such as AnalyticsDisabled or TooManyRequests.
            return AnalyticsResult.Ok;
        }

        static string Format(object value)
        {
            return value == null ? "null" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
