// Stand-in for Unity Analytics (UnityEngine.Analytics: Analytics, AnalyticsResult, DataPrivacy), a
// cloud service: custom events are kept in Analytics.Events and logged, nothing is sent; the privacy
// page is a local address.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        /// <summary>Every custom event recorded so far: its name and data, in order.</summary>
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> Events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName, eventData));
            string data = "";
            if (eventData != null)
                foreach (KeyValuePair<string, object> pair in eventData)
                    data += " " + pair.Key + "=" + pair.Value;
            Debug.Log("Analytics event: " + customEventName + data);
            return AnalyticsResult.Ok;
        }
    }

    public static class DataPrivacy
    {
        /// <summary>The privacy page's address; by default a file: URL of privacy.html in the data folder.</summary>
        public static string PrivacyUrl;

        public static void FetchPrivacyUrl(Action<string> success, Action<string> failure = null)
        {
            string url = PrivacyUrl ?? new Uri(Path.Combine(Application.persistentDataPath, "privacy.html")).AbsoluteUri;
            if (success != null)
                success(url);
        }
    }
}
