// Stand-in for Firebase Analytics (namespace Firebase.Analytics): prints every event and screen it receives.
using System;
using System.Globalization;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal string Name, Value;
        public Parameter(string name, string value) { Name = name; Value = value; }
        public Parameter(string name, long value) { Name = name; Value = value.ToString(CultureInfo.InvariantCulture); }
        /// <summary>
        /// Doubles become text rounded to three decimals, whereas Firebase Analytics keeps them as
        /// numbers.
        /// </summary>
        public Parameter(string name, double value) { Name = name; Value = value.ToString("0.###", CultureInfo.InvariantCulture); }
    }

    /// <summary>
    /// Every method here only writes a Debug.Log line. Unlike Firebase Analytics, nothing is
    /// recorded or sent.
    /// </summary>
    public static class FirebaseAnalytics
    {
        public const string ParameterVirtualCurrencyName = "virtual_currency_name";
        public const string ParameterValue = "value";
        public const string ParameterItemName = "item_name";
        public const string ParameterLevel = "level";
        public const string EventEarnVirtualCurrency = "earn_virtual_currency";
        public const string EventSpendVirtualCurrency = "spend_virtual_currency";
        public const string EventLevelUp = "level_up";
        public const string EventPostScore = "post_score";

        public static void SetAnalyticsCollectionEnabled(bool enabled) { Debug.Log("[Firebase] collection enabled " + enabled); }
        public static void SetMinimumSessionDuration(TimeSpan duration) { Debug.Log("[Firebase] minimum session " + duration); }
        public static void SetSessionTimeoutDuration(TimeSpan duration) { Debug.Log("[Firebase] session timeout " + duration); }
        public static void LogEvent(string name) { Debug.Log("[Firebase] " + name); }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Debug.Log("[Firebase] " + name + " (" + string.Join(", ", Array.ConvertAll(parameters, p => p.Name + "=" + p.Value)) + ")");
        }

        public static void SetCurrentScreen(string screenName, string screenClass) { Debug.Log("[Firebase] screen " + screenName); }
    }
}
