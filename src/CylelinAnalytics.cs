/*
 * Sends gameplay events to two services at once: Unity Analytics as a custom event with a
 * dictionary, and Firebase Analytics as a Parameter array. Firebase sends depend on
 * mFirebaseInitalized. Until InitializeFirebase runs, LogFirebaseEvent_Internal queues each event
 * and SetScreen keeps only the latest screen; InitializeFirebase then replays the queue in order,
 * followed by that screen. Playtime is a static float that is loaded from SaveGame, advanced by
 * UpdatePlaytime while playing and saved back as whole seconds, and most events attach it as
 * minutes. Round stats live in a static dictionary that StartRound refills with a fixed key set,
 * and SendAndClearRoundTotal sends them as one end-of-round event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

using Firebase;
using Firebase.Analytics;

/// <summary>
/// Empty base type; SetGameSpecificStats stores an instance of it in gameStats.
/// </summary>
public abstract class GameSpecificStats
{

}

/// <summary>
/// Every member is static, so state is shared across the whole app no matter how many instances of
/// this component exist.
/// </summary>
public class CylelinAnalytics : MonoBehaviour
{

    /// <summary>
    /// Holds only the keys InitCumulativeStats adds; values are doubles so they can be passed
    /// unchanged to both Unity and Firebase.
    /// </summary>
    private static Dictionary<string, double> roundTotals = new Dictionary<string, double>();
    public const string ROUND_END = "RoundEnd";
    /// <summary>
    /// Firebase receives round keys lowercased, so this key arrives there as "roundtime" and
    /// TRI_COUNT as "roundtricount".
    /// </summary>
    public const string ROUND_TIME = "RoundTIME";
    public const string TRI_COUNT = "RoundTriCount";
    public const string LIFETIME_TRIS = "LifetimeTriCount";
    /// <summary>
    /// Not among the keys InitCumulativeStats adds, so SetRoundTotal or AddToCumulativeStat with
    /// this key only logs "Not found".
    /// </summary>
    public const string LIFE_TIME_ROUND_EARNED_TRIS = "LifetimeTriCount_Collected";
    public const string REGIONS = "RegionsCleared";
    public const string SCORE = "Score";
    /// <summary>
    /// Time.realtimeSinceStartup captured by StartRound and subtracted in EndRound.
    /// </summary>
    static float roundStartTime;
    static GameSpecificStats gameStats;

    public enum UnlockType
    {
        LEVEL,
    }

    public const float SAVE_RATE = 5; //in seconds
    /// <summary>
    /// Kept as a float in memory but saved as whole seconds, so the fraction is dropped on each
    /// save.
    /// </summary>
    static float playtimeSeconds;

    static float startPlayTime;
    static bool playing;

    /// <summary>
    /// Once true, Firebase events go out directly instead of being queued.
    /// </summary>
    public static bool mFirebaseInitalized = false;

    /// <summary>
    /// m_Parms can be null, and the replay loop then uses the name-only LogEvent overload.
    /// </summary>
    struct QueuedFirebaseEvent
    {
        public string m_Name;
        public Parameter[] m_Parms;
    };
    /// <summary>
    /// Starts with capacity 10 but grows without limit until InitializeFirebase empties it.
    /// </summary>
    static List<QueuedFirebaseEvent> m_QueuedEvents = new List<QueuedFirebaseEvent>(10);

    /// <summary>
    /// Overwritten by every SetScreen call, so only the most recent screen survives until Firebase
    /// is ready.
    /// </summary>
    static string m_QueuedScreenName;
    static string m_QueuedScreenClass;

    #region Firebase

    /// <summary>
    /// The flag must be set before the replay, because SetScreen at the end only forwards to
    /// Firebase when it sees the flag as true and would otherwise just store the screen again.
    /// </summary>
    public static void InitializeFirebase()
    {
        UnityEngine.Debug.Log("Enabling data collection.");
        FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);

        // Sessions shorter than 10 seconds are not counted, and 30 minutes without activity ends a
        // session.
        FirebaseAnalytics.SetMinimumSessionDuration(new System.TimeSpan(0, 0, 10));
        FirebaseAnalytics.SetSessionTimeoutDuration(new System.TimeSpan(0, 30, 0));

        mFirebaseInitalized = true;


        //Send all the queued events that happened while the app was loading
        for( int i = 0; i < m_QueuedEvents.Count; ++i)
        {
            // Null parameters are handled separately so a queued event without parameters is still
            // sent.
            if( m_QueuedEvents[i].m_Parms != null)
            {
                FirebaseAnalytics.LogEvent(m_QueuedEvents[i].m_Name, m_QueuedEvents[i].m_Parms);
            }
            else
            {
                FirebaseAnalytics.LogEvent(m_QueuedEvents[i].m_Name);
            }
        }
        // Cleared after the replay so a second InitializeFirebase call does not send the same
        // events twice.
        m_QueuedEvents.Clear();
        //If we had a screen split event in the queue, send it
        if( !string.IsNullOrEmpty(m_QueuedScreenName))
        {
            SetScreen(m_QueuedScreenName, m_QueuedScreenClass);
            // Reset after the call because SetScreen itself writes these fields again.
            m_QueuedScreenName = null;
            m_QueuedScreenClass = null;
        }
    }

    /// <summary>
    /// Always records the screen, so a screen set before initialization is replayed once
    /// InitializeFirebase runs.
    /// </summary>
    public static void SetScreen(string screenName, string className)
    {
        m_QueuedScreenName = screenName;
        m_QueuedScreenClass = className;

        if (mFirebaseInitalized)
        {
            FirebaseAnalytics.SetCurrentScreen(screenName, className);
        }
        //If not initialized, it will be sent next time we see mFirebaseInitalized as true
    }
    #endregion
    #region Playtime
    /// <summary>
    /// Adds Time.deltaTime, so it measures real play time only when called once per frame; it saves
    /// on every 60th frame, which is about once a second at 60 fps.
    /// </summary>
    public static void UpdatePlaytime()
    {
        if (playing)
        {
            playtimeSeconds += Time.deltaTime;

            if(Time.frameCount % 60 == 0)
            {
                SavePlaytime();
            }
        }
    }
    #endregion
    #region Custom Events


    //Custom event is required to be subscribed "Start_Game" event for it to be able to use the segments.
    //Must be sent right after install, or not at all, before any other event is sent for it to work.
    public static void LogFirstStartGame()
    {
        // Values strictly above 0.5 pick segment B2; 0.5 or below keeps A2.
        float val = UnityEngine.Random.Range(0.0f, 1.0f);
        string seg = "A2";

        if (val > .5f)
        {
            seg = "B2";
        }
        // Saves the app version at first start in SaveGame under "StartVersion".
        SaveGame.SetString("StartVersion", Application.version);

        Dictionary<string, object> eventVariables = new Dictionary<string, object>();
        eventVariables.Add("Version", Application.version);
        eventVariables.Add("Segment", seg);
        Analytics.CustomEvent("Start_Game", eventVariables);

        // Firebase gets the version and the segment as two separate single-parameter events.
        LogFirebaseEvent_Internal("Start_Game", "Version", Application.version);
        //For firebase we use event user parameters since firebase doesn't support them right now
        LogFirebaseEvent_Internal("Random_Segment", "segment_name", seg);

    }

    //Able to use the same "Start_Session" event with multiple conditions
    public static void StartSession(int currentTris)
    {
        Dictionary<string, object> eventVariables = new Dictionary<string, object>();
        eventVariables.Add("current_tris", currentTris);
        eventVariables.Add("Version", Application.version);
        Analytics.CustomEvent("Start_Session", eventVariables);

        // Replaces the in-memory counter with the saved whole seconds, so playtime_minutes
        // reflects the last save; for example, 330 saved seconds is sent as 5.5.
        playtimeSeconds = SaveGame.GetInt("playtimeSeconds", 0);

        Parameter[] eventParameters = new Parameter[]
        {
            new Parameter ("current_tris", currentTris),
            new Parameter ("version", Application.version),
            new Parameter ("playtime_minutes", playtimeSeconds / 60.0f)
        };
        LogFirebaseEvent_Internal("start_session", eventParameters);
    }
    #endregion

    #region Firebase Custom Events

    
    /// <summary>
    /// Wraps a single float parameter in an array and forwards it to the array overload; the string
    /// and int overloads below do the same.
    /// </summary>
    private static void LogFirebaseEvent_Internal(string eventName, string parameter, float value)
    {
        Parameter[] eventParameters = new Parameter[]
        {
            new Parameter (parameter, value)
        };
        LogFirebaseEvent_Internal(eventName, eventParameters);
    }

    private static void LogFirebaseEvent_Internal(string eventName, string parameter, string value)
    {
        Parameter[] eventParameters = new Parameter[]
        {
            new Parameter (parameter, value)
        };
        LogFirebaseEvent_Internal(eventName, eventParameters);
    }

    private static void LogFirebaseEvent_Internal(string eventName, string parameter, int value)
    {
        Parameter[] eventParameters = new Parameter[]
        {
            new Parameter (parameter, value)
        };
        LogFirebaseEvent_Internal(eventName, eventParameters);
    }

    /// <summary>
    /// Either logs the event now or queues the name and the same array reference for
    /// InitializeFirebase to replay.
    /// </summary>
    private static void LogFirebaseEvent_Internal(string eventName, Parameter[] parameters)
    {
        if (mFirebaseInitalized)
        {
            FirebaseAnalytics.LogEvent(eventName, parameters);
        }
        else
        {
            //Queue it for when we get around to the deferred loading after everything is done
            var eventInfo = new QueuedFirebaseEvent();
            eventInfo.m_Name = eventName;
            eventInfo.m_Parms = parameters;
            m_QueuedEvents.Add(eventInfo);
        }

    }
    #endregion
    /// <summary>
    /// Loads the saved seconds before enabling accumulation so UpdatePlaytime continues from the
    /// stored total.
    /// </summary>
    public static void StartPlaying()
    {
        playtimeSeconds = SaveGame.GetInt("playtimeSeconds", 0);
        playing = true;
    }

    public static void StopPlaying()
    {
        playing = false;
    }

    /// <summary>
    /// Zeroes both the saved value and the in-memory counter so the next save does not bring the
    /// old total back.
    /// </summary>
    public static void ResetPlaytime()
    {
        SaveGame.SetInt("playtimeSeconds", 0);
        CylelinAnalytics.playtimeSeconds = 0;
        startPlayTime = Time.time;
    }

    public static void SavePlaytime()
    {
        // The cast truncates; for example, 125.9 seconds is stored as 125.
        SaveGame.SetInt("playtimeSeconds", (int)playtimeSeconds);
    }

    #region Analytics Logging
    /// <summary>
    /// Affects only Unity Analytics; Firebase calls keep going through LogFirebaseEvent_Internal.
    /// </summary>
    public static void Disable()
    {
        Analytics.enabled = false;
        Analytics.deviceStatsEnabled = false;
    }

    public static void Enable()
    {
        Analytics.enabled = true;
        Analytics.deviceStatsEnabled = true;

        // Editor runs report under the user id "Editor".
        if (Application.isEditor)
        {
            //No longer logging editor sessions as real
            Analytics.SetUserId("Editor");
        }
    }

    public static void SetGameSpecificStats(GameSpecificStats statInstance)
    {
        gameStats = statInstance;
    }

    /// <summary>
    /// Unity receives this as "cleard_region" and Firebase as "cleared_region", so each dashboard
    /// uses its own name.
    /// </summary>
    public static void ClearedRegion(int region)
    {
        Dictionary<string, object> eventVariables = new Dictionary<string, object>();
        eventVariables["region"] = region;
        eventVariables.Add("playtime_minutes", playtimeSeconds / 60.0f);
        Analytics.CustomEvent("cleard_region", eventVariables);

        //Equivalent log to firebase "cleared_region"
        Parameter[] eventParameters = new Parameter[]
        {
            new Parameter ("region", region),
            new Parameter ("playtime_minutes", playtimeSeconds / 60.0f)
        };

        LogFirebaseEvent_Internal("cleared_region", eventParameters);
    }

    public static void EnterItemStore(int itemCount, int triCount)
    {
        Dictionary<string, object> eventVariables = new Dictionary<string, object>();
        eventVariables.Add("items_owned", itemCount);
        eventVariables.Add("current_tris", triCount);
        eventVariables.Add("playtime_minutes", playtimeSeconds / 60.0f);
        Analytics.CustomEvent("enter_item_store", eventVariables);

        Parameter[] eventParameters = new Parameter[]
        {
            new Parameter ("items_owned", itemCount),
            new Parameter ("current_tris", triCount),
            new Parameter ("playtime_minutes", playtimeSeconds / 60.0f)
        };

        LogFirebaseEvent_Internal("enter_item_store", eventParameters);
    }

    public static void StartAppPurchase(string id)
    {
        Dictionary<string, object> eventVariables = new Dictionary<string, object>();
        eventVariables.Add("playtime_minutes", playtimeSeconds / 60.0f);
        eventVariables.Add("purchase_id", id);
        Analytics.CustomEvent("start_app_purchase", eventVariables);
        Parameter[] eventParameters = new Parameter[]
        {
            new Parameter ("purchase_id", id),
            new Parameter ("playtime_minutes", playtimeSeconds / 60.0f)
        };
        LogFirebaseEvent_Internal("start_app_purchase", eventParameters);
    }

    /// <summary>
    /// Firebase gets the standard earn-virtual-currency event, with currency "Tris" and amount as
    /// its value; Unity gets "Tris_gained".
    /// </summary>
    public static void AddedTris(int amount, int total, string source, int multiplier, int lifetimeTotal)
    {
        Dictionary<string, object> eventVariables = new Dictionary<string, object>();
        eventVariables.Add("playtime_minutes", playtimeSeconds / 60.0f);
        eventVariables.Add("amount", amount);
        eventVariables.Add("totalOwned", total);
        eventVariables.Add("triMultiplier", multiplier);
        eventVariables.Add("source", source);
        eventVariables.Add("lifeTimeTotal", lifetimeTotal);
        Analytics.CustomEvent("Tris_gained", eventVariables);

        Parameter[] eventParameters = new Parameter[]
        {
            new Parameter (FirebaseAnalytics.ParameterVirtualCurrencyName, "Tris"),
            new Parameter (FirebaseAnalytics.ParameterValue, amount),
            new Parameter ("totalOwned", total),
            new Parameter ("triMultiplier", multiplier),
            new Parameter ("source", source),
            new Parameter ("lifeTimeTotal", lifetimeTotal),
            new Parameter ("playtime_minutes", playtimeSeconds / 60.0f)
        };
        LogFirebaseEvent_Internal(FirebaseAnalytics.EventEarnVirtualCurrency, eventParameters);
    }

    /// <summary>
    /// Sent to Unity Analytics only; no Firebase event is logged here.
    /// </summary>
    public static void AppPurchase(string id)
    {
        Dictionary<string, object> eventVariables = new Dictionary<string, object>();
        eventVariables.Add("playtime_minutes", playtimeSeconds / 60.0f);
        eventVariables.Add("purchase_id", id);
        Analytics.CustomEvent("IAP_purchase", eventVariables);
    }

    /// <summary>
    /// Unity receives "app_purchase"; Firebase gets the standard spend-virtual-currency event with
    /// cost as its value.
    /// </summary>
    public static void ItemPurchase(string name, int cost, int itemCount)
    {
        Dictionary<string, object> eventVariables = new Dictionary<string, object>();
        eventVariables.Add("playtime_minutes", playtimeSeconds / 60.0f);
        eventVariables.Add("item_name", name);
        eventVariables.Add("cost", cost);
        eventVariables.Add("items_owned", itemCount);
        Analytics.CustomEvent("app_purchase", eventVariables);

        Parameter[] eventParameters = new Parameter[]
        {
            new Parameter (FirebaseAnalytics.ParameterItemName, name),
            new Parameter (FirebaseAnalytics.ParameterValue, cost),
            new Parameter ("items_owned", itemCount),
            new Parameter ("playtime_minutes", playtimeSeconds / 60.0f)
        };
        LogFirebaseEvent_Internal(FirebaseAnalytics.EventSpendVirtualCurrency, eventParameters);
    }

    /// <summary>
    /// Sent to Unity Analytics only.
    /// </summary>
    public static void WatchedAd(string location, string type)
    {
        Dictionary<string, object> eventVariables = new Dictionary<string, object>();
        eventVariables.Add("playtime_minutes", playtimeSeconds / 60.0f);
        eventVariables.Add("location", location);
        eventVariables.Add("type", type);
        Analytics.CustomEvent("Watch_Ad", eventVariables);
    }

    public static void SendLevelUp(int level)
    {
        Dictionary<string, object> eventVariables = new Dictionary<string, object>();
        eventVariables.Add("level", level);
        eventVariables.Add("playtime_minutes", playtimeSeconds / 60.0f);
        Analytics.CustomEvent("Level_Up", eventVariables);

        Parameter[] eventParameters = new Parameter[]
        {
            new Parameter (FirebaseAnalytics.ParameterLevel, level),
            new Parameter ("playtime_minutes", playtimeSeconds / 60.0f)
        };
        LogFirebaseEvent_Internal(FirebaseAnalytics.EventLevelUp, eventParameters);
    }

    public static void SendLifetimeSpend(int amount)
    {
        Dictionary<string, object> eventVariables = new Dictionary<string, object>();
        eventVariables.Add("total", amount);
        eventVariables.Add("playtime_minutes", playtimeSeconds / 60.0f);
        Analytics.CustomEvent("lifetime_tris_spent", eventVariables);

        Parameter[] eventParameters = new Parameter[]
        {
            new Parameter ("total", amount),
            new Parameter ("playtime_minutes", playtimeSeconds / 60.0f)
        };
        LogFirebaseEvent_Internal("lifetime_tris_spent", eventParameters);
    }
    #endregion

    #region UACRetention events
    /// <summary>
    /// The Unity and Firebase event names differ, as written.
    /// </summary>
    public static void SendNotificationClick(string id)
    {
        Dictionary<string, object> eventVariables = new Dictionary<string, object>();
        eventVariables.Add("id", id);

        Analytics.CustomEvent("notification_clickedV2", eventVariables);
        LogFirebaseEvent_Internal("notification_clicked", "id", id);
    }
    #endregion


    #region Utility events
    /// <summary>
    /// Uses the same event name on both services and attaches only playtime in minutes.
    /// </summary>
    public static void SendEvent(string eventName)
    {
        Dictionary<string, object> eventVariables = new Dictionary<string, object>();
        eventVariables.Add("playtime_minutes", playtimeSeconds / 60.0f);

        Analytics.CustomEvent(eventName, eventVariables);
        LogFirebaseEvent_Internal(eventName, "playtime_minutes", playtimeSeconds / 60.0f);
    }

    /// <summary>
    /// If valueName is "playtime_minutes", the second Dictionary.Add throws ArgumentException for
    /// the duplicate key.
    /// </summary>
    public static void SendEvent(string eventName, string valueName, int value)
    {
        Dictionary<string, object> eventVariables = new Dictionary<string, object>();
        eventVariables.Add(valueName, value);
        eventVariables.Add("playtime_minutes", playtimeSeconds / 60.0f);

        Analytics.CustomEvent(eventName, eventVariables);
        Parameter[] eventParameters = new Parameter[]
        {
            new Parameter (valueName, value),
            new Parameter ("playtime_minutes", playtimeSeconds / 60.0f)
        };
        LogFirebaseEvent_Internal(eventName, eventParameters);
    }
    #endregion

    #region Cumulative totals

    /// <summary>
    /// Overwrites the stored value; keys not added by InitCumulativeStats are logged and ignored,
    /// so this only works after StartRound.
    /// </summary>
    public static void SetRoundTotal(string key, double value)
    {
        Debug.Log("Set Round Total " + key + "_total");
        if (!roundTotals.ContainsKey(key))
        {
            Debug.Log("Stat " + key + " Not found! Not logged!");
            return;
        }
        roundTotals[key] = value;
    }

    /// <summary>
    /// Clear comes first because Add throws on a key that already exists, which would happen when a
    /// second round starts.
    /// </summary>
    public static void InitCumulativeStats()
    {
        //reinit dict for good measure
        roundTotals.Clear();
        //setup keys to be added to analytics
        roundTotals.Add(TRI_COUNT, 0);
        roundTotals.Add(LIFETIME_TRIS, 0);
        roundTotals.Add(SCORE, 0);
        roundTotals.Add(REGIONS, 0);
        roundTotals.Add(ROUND_TIME, 0);

    }

    /// <summary>
    /// The sum is computed in float and stored back as a double; for example, a total of 2.5 plus
    /// 1.5 stores 4.0, and an unknown key is only logged.
    /// </summary>
    public static void AddToCumulativeStat(string key, float value)
    {
        if (roundTotals.TryGetValue(key, out var total))
        {
            roundTotals[key] = (float)total + value;
            return;
        }
        Debug.Log("Stat " + key + " Not found! Not logged!");
    }
    #endregion


    /// <summary>
    /// Sends every round key to Unity as "RoundEnd" and to Firebase as the standard post-score
    /// event with lowercased keys, then flushes Unity's queue so the event is dispatched right
    /// away.
    /// </summary>
    public static void SendAndClearRoundTotal()
    {
        Debug.Log("Sending end of round stats");
        var keyedData = new Dictionary<string, object>();
        // The array is sized to the key count, so the loop's index fills it exactly.
        var paramData = new Parameter[roundTotals.Count];
        int index = 0;

        foreach (var key in roundTotals.Keys)
        {
            keyedData.Add(key, roundTotals[key]);
            paramData[index] = new Parameter(key.ToLower(), roundTotals[key]);
            index++;
        }

        var res = Analytics.CustomEvent(ROUND_END, keyedData);
        Debug.Log("Custom Event: " + res);

        Analytics.FlushEvents();

        LogFirebaseEvent_Internal(FirebaseAnalytics.EventPostScore, paramData);
    }

    /// <summary>
    /// Must run before any SetRoundTotal or AddToCumulativeStat call for the round, because those
    /// ignore keys the dictionary does not hold.
    /// </summary>
    public static void StartRound()
    {
        roundStartTime = Time.realtimeSinceStartup;
        InitCumulativeStats();
    }

    /// <summary>
    /// Uses real time, so time scale has no effect; for example, a start of 12.0 and an end of 95.5
    /// stores 83.5 seconds, and this must run before SendAndClearRoundTotal for the time to be
    /// included.
    /// </summary>
    public static void EndRound()
    {
        //Set time spent in round
        var roundEndTime = Time.realtimeSinceStartup;
        SetRoundTotal(ROUND_TIME, roundEndTime - roundStartTime);
    }


}
