/*
 * Implements the game's platform interface for Android on Google Play Games, covering sign-in,
 * leaderboards, achievements driven by stats, and save data. Save data lives as XML in PlayerPrefs
 * and in one Google Play saved game. Init registers this instance with Platform and starts SignIn,
 * which sets the static signedIn flag, builds the achievement table and marks the platform
 * initialized; both load methods refuse to run before that. An online save first loads the cloud
 * copy through DoLoadOnline, merges it with the local data, reloads the merged keys into the game
 * when the cloud is ahead, then opens and writes the saved game. The result reaches the caller
 * through callback fields set in DoSaveOnline and fired by SavedGameOpenedForWrite and
 * SavedGameWritten. Resuming from pause reruns that save behind a cancelable dialog, and many
 * interface members for workshop, cloud files, DLC and user levels return fixed values.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.IO;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using GooglePlayGames.BasicApi.SavedGame;
using GooglePlayGames.BasicApi;
using System.Xml.Serialization;
using System.Numerics;

public class GooglePlayPlatform : MonoBehaviour, IPlatform
{
    /// <summary>
    /// Built in Init from Application.persistentDataPath and SAVE_FILE_NAME.
    /// </summary>
    private string saveFileLocation;
    private const string SAVE_FILE_NAME = "rts_save_local.xml";
    private const string SAVE_FILE_NAME_CLOUD = "rts_save.xml";
    private bool initialized;
    private int currentDailyLeaderboardIndex;
    private Texture2D ScreenImage;
    /// <summary>
    /// Bytes of the merged save, produced in DoSaveOnline and held here because
    /// SavedGameOpenedForWrite, an asynchronous callback, has no other way to receive them before
    /// committing.
    /// </summary>
    private byte[] save_data;
    /// <summary>
    /// Name of the single Google Play saved game slot that DoLoadOnline reads and DoSaveOnline
    /// writes.
    /// </summary>
    private const string SAVE_NAME = "RaceTheSunProgress";
    private bool mIsDemoMode = true;
    /// <summary>
    /// Maps a stat name such as "FURTHEST" to every achievement whose progress is computed from
    /// that stat; filled by InitializeAchievementRefs and read by SetStat.
    /// </summary>
    private Dictionary<string, List<GooglePlayAchievement>> GP_Achievements = new Dictionary<string, List<GooglePlayAchievement>>();
    /// <summary>
    /// Pairs an achievement id with the stat value at which it counts as complete; maxValue is the
    /// divisor SetStat uses to turn a stat into percent progress.
    /// </summary>
    private class GooglePlayAchievement
    {
        public string id;
        public string name;
        public int maxValue;

        public GooglePlayAchievement(string achievementName, int max, string achievementID)
        {
            this.name = achievementName;
            this.id = achievementID;
            this.maxValue = max;
        }
    }
    /// <summary>
    /// Static and nullable: null means SignIn has not run yet, so IsSignedIn can tell "not
    /// attempted" apart from "failed".
    /// </summary>
    private static bool? signedIn = null;
    /// <summary>
    /// These four callbacks let the asynchronous saved-game callbacks report back to whoever
    /// started the save; a save started before the previous one finishes overwrites them.
    /// </summary>
    private System.Action onOnlineSaveComplete;
    private System.Action<string> onOnlineSaveFailed;
    private System.Action<SaveGame.SaveKeyValue[]> onOnlineLoadComplete;
    private System.Action<string> onOnlineLoadFailed;
    System.DateTime AppResumeSaveTimeStamp;


    /// <summary>
    /// Must be called before any load, since DoLoadLocal and DoLoadOnline check the initialized
    /// flag that SignIn sets. StartCoroutine runs on this MonoBehaviour, so the object has to be
    /// active.
    /// </summary>
    public void Init()
    {
        Platform.SetPlatform(this);
        Application.targetFrameRate = 60;
        saveFileLocation = Application.persistentDataPath + "/" + SAVE_FILE_NAME;
        StartCoroutine(SignIn());
    }

    /// <summary>
    /// Returns the cached result of the last SignIn, not the live authentication state; see
    /// IsSignedInAndConnected for that.
    /// </summary>
    public bool? IsSignedIn()
    {
        return signedIn;
    }

    static private bool? LoggedOn()
    {
        return GooglePlayPlatform.signedIn;
    }

    /// <summary>
    /// Queries the social API's current authentication directly; leaderboard, stat and save calls
    /// use this as their gate.
    /// </summary>
    public bool IsSignedInAndConnected()
    {
        return Social.localUser.authenticated;
    }

    /// <summary>
    /// GetValueOrDefault turns null into false, so a sign-in that was never attempted counts as
    /// logged out. Server info in GameState must also be present.
    /// </summary>
    static private bool LoggedInToGPlay()
    {
        bool ? loggedIn = GooglePlayPlatform.LoggedOn();
        return  loggedIn.GetValueOrDefault() == true && loggedIn.HasValue && GameState.Instance().serverInfo != null;
    }


    /// <summary>
    /// Resets signedIn to false, calls Authenticate, then copies whatever signInSuccess holds once
    /// Authenticate returns. It then fills the achievement map and sets initialized, all within the
    /// coroutine's first step.
    /// </summary>
    public IEnumerator SignIn()
    {
        Debug.Log("GooglePlayPlatform.SignIn() start.");
        float startTime = Time.realtimeSinceStartup;

        signedIn = false;

        bool signInSuccess = false;
        Social.localUser.Authenticate((bool success) => { signInSuccess = success; });

        signedIn = signInSuccess;
        InitializeAchievementRefs();
        initialized = true;

        Debug.Log("GooglePlayPlatform.SignIn() finished. Time elapsed: " + (Time.realtimeSinceStartup - startTime));
        yield break;
    }

    /// <summary>
    /// Casts Social.Active to PlayGamesPlatform, so this throws InvalidCastException if another
    /// ISocialPlatform is active.
    /// </summary>
    public void SignOut()
    {
        ((PlayGamesPlatform)Social.Active).SignOut();
    }

    public bool IsInitialized()
    {
        return initialized;
    }

    public void Shutdown()
    {
        
    }

    public bool SupportsWorkshop()
    {
        return false;
    }

    public bool SupportsLatestNews()
    {
        return false;
    }

    public bool SupportsRichPresence()
    {
        return false;
    }

    public IEnumerator SetPresence(string presence)
    {
        yield break;
    }

    public bool TestedLocalImport()
    {
        return true;
    }


    /// <summary>
    /// Maps a built-in world's local file name to its Google Play leaderboard id. GetRank,
    /// SubmitScore and ShowLeaderboardUI index it directly, so a world not listed here throws
    /// KeyNotFoundException.
    /// </summary>
    private static Dictionary<string, string> leaderboardToGPlayIDs = new Dictionary<string, string>() {
        { "Basic", "CgkI0u3lg7kQEAIQGw" },
        { "Apocalypse", "CgkI0u3lg7kQEAIQHA" },
        { "Labyrinth", "CgkI0u3lg7kQEAIQHQ" }
    };

    public void SetLeaderboardDailyIndex(int index)
    {
        
    }

    public void DownloadScores(WorldInfo info, LeaderboardType type, int startIndex, int endIndex, LeaderboardFilter filter, System.Action<System.Collections.Generic.List<System.Collections.Hashtable>> OnComplete, System.Action<string> OnFail)
    {
        
    }

    public void CancelScoreAndAvatarDownload()
    {
        
    }

    /// <summary>
    /// Number of rotating daily leaderboards; GetServerInfo takes the daily index modulo this
    /// value.
    /// </summary>
    public int GetDailyLeaderboardHistoryCount()
    {
        return 7;
    }

    /// <summary>
    /// Runs only after the load sequence has finished and while the "disable_cloud_save" key is 0,
    /// which is its default. Stopping by name before starting keeps at most one resync alive. The
    /// string overload of StopCoroutine only stops coroutines started by name, which is why both
    /// calls use the string form.
    /// </summary>
    void CheckCloudSaveResync()
    {
        if(GameState.loadSequenceDone && SaveGame.GetInt("disable_cloud_save", 0) == 0)
        {
            StopCoroutine("resyncCloudSave");
            StartCoroutine("resyncCloudSave");
        }
    }

    /// <summary>
    /// Handle to the inner DoSaveOnline coroutine, so a new resync can stop a save still in flight.
    /// </summary>
    Coroutine resyncDownload;
    /// <summary>
    /// Shows a cancelable "Please Wait" dialog and runs DoSaveOnline on the local data with
    /// forceLocalVersion false. The cloud copy can therefore be merged in and reloaded if it is
    /// ahead.
    /// </summary>
    IEnumerator resyncCloudSave()
    {
        if(resyncDownload != null)
        {
            StopCoroutine(resyncDownload);
        }

        var canceled = false;

        NGUIManager.Instance().Dialog("Please Wait...", "Syncronizing cross save", DialogType.CANCEL, null, () => {
            canceled = true;
        });
        
        // On success the dialog closes only if the user has not pressed cancel; on failure it
        // closes unconditionally.
        resyncDownload = StartCoroutine(DoSaveOnline(SaveGame.LocalSaveData(), false, () => {
            if(!canceled)
            {
                NGUIManager.Instance().DialogClose();
            }
        }, (failreason) => {
             NGUIManager.Instance().DialogClose();
        }));

        yield return resyncDownload;
    }

    /// <summary>
    /// Re-enables NGUI input when the app regains focus, but only after the load sequence is done.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if(focus && GameState.loadSequenceDone)
        {
            UICamera.disableInput = false;
        }
    }

    /// <summary>
    /// Only a resume (pause == false) triggers the cloud resync.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (!pause) CheckCloudSaveResync();
    }

    public bool VisitUGCItemHomepage(WorldInfo info)
    {
        return false;   
    }

    public string GetLeaderboardName(WorldInfo info, LeaderboardType type)
    {
        return string.Empty;
    }

    /// <summary>
    /// In the editor, reports (-1, -1) at once. When connected, loads the local user's entry from
    /// the world's leaderboard and waits frame by frame for the callback. If that load fails or
    /// returns no scores, rank and score stay 0; they become -1 only when the first score entry is
    /// null.
    /// </summary>
    public IEnumerator GetRank(WorldInfo info, LeaderboardType type, System.Action<int, long> OnComplete)
    {
        if (Application.isEditor)
        {
            OnComplete(-1, -1);
            yield break;
        }

        if (IsSignedInAndConnected())
        {
            string gPlayID = leaderboardToGPlayIDs[info.localFile.name];
            ILeaderboard leaderboard = Social.CreateLeaderboard();
            leaderboard.id = gPlayID;
            leaderboard.SetUserFilter(new string[] { Social.localUser.id });

            int rank = 0;
            long score = 0;
            bool? proceed = null;
            leaderboard.LoadScores((bool success) => {
                proceed = success;
            });
            // proceed is nullable so that null means "callback not fired yet"; each loop pass
            // yields one frame.
            while(proceed == null)
            {
                yield return null;
            }

            if (proceed == true)
            {
                if (leaderboard.scores != null && leaderboard.scores.Length > 0)
                {
                    IScore userScore = leaderboard.scores[0];
                    if (userScore != null)
                    {
                        rank = userScore.rank;
                        score = userScore.value;
                    }
                    else
                    {
                        Debug.LogWarning("Userscore was null in GooglePlayPlatform.GetRank()");
                        rank = -1;
                        score = -1;
                    }
                }
            }
            else
            {
                Debug.LogWarning("Error calling leaderboard.LoadScores");
            }

            OnComplete(rank, score);
            yield break;
        }
        else
        {
            // When not connected, waits five seconds and then falls through to report (-1, -1).
            yield return new WaitForSeconds(5);
        }

        OnComplete(-1, -1);
    }

    /// <summary>
    /// Reports the score, then polls each frame until the report callback fires. On failure it
    /// calls OnFail and stops. On success it calls OnCompleteSubmit before looking up the rank.
    /// OnCalculatedRank fires later from the LoadScores callback, after this coroutine has ended,
    /// with -1 if that load fails.
    /// </summary>
    public IEnumerator SubmitScore(WorldInfo forWorld, long theScore, Action OnCompleteSubmit, Action<int> OnCalculatedRank, Action<string> OnFail)
    {
        // A world missing from leaderboardToGPlayIDs throws here, before any callback is invoked.
        var gPlayID = leaderboardToGPlayIDs[forWorld.localFile.name];

        bool proceed = false;
        bool submitted = false;
        Social.ReportScore(theScore, gPlayID, (bool success) => {
            submitted = success;
            proceed = true;
        });

        while(proceed == false)
        {
            yield return null;
        }

        if (!submitted)
        {
            OnFail("Could not report the score");
            yield break;
        }

        OnCompleteSubmit();


        ILeaderboard board = Social.CreateLeaderboard();
        board.id = gPlayID;
        // TimeScope.Today makes the reported rank the local user's rank for the current day only.
        board.timeScope = TimeScope.Today;
        board.SetUserFilter(new string[] { Social.localUser.id });
        board.LoadScores((bool result) =>
        {
            if (result)
            {
                OnCalculatedRank(board.localUserScore.rank);
            }
            else
            {
                Debug.Log("ERROR LOADING USER SCORE");
                OnCalculatedRank(-1);
            }
        });
    }

    public string GetDailySuffix()
    {
        // For example, an index of 3 yields "_daily3".
        return "_daily" + currentDailyLeaderboardIndex;
    }

    public string GetAllTimeSuffix()
    {
        return "_alltime";
    }


    public bool HasFriendsList()
    {
        return true;
    }

    /// <summary>
    /// Computes everything locally from the clock through GameUtilities, with no network call, and
    /// invokes infoFetched within the first step; failed is never invoked.
    /// </summary>
    public IEnumerator GetServerInfo(OnServerInfoFetched infoFetched, OnServerInfoFailedDelegate failed)
    {
        int todayCode;
        System.TimeSpan timeLeft;
        System.DateTime dailyLeaderboardResetTime;
        System.DateTime time_since_epoch_at_next_reset;

        GameUtilities.CalculateGenericDateInfo(out todayCode, out timeLeft, out time_since_epoch_at_next_reset, out dailyLeaderboardResetTime);

        CurrentServerInfo info = new CurrentServerInfo();
        info.dateCode = todayCode;
        info.currentLeaderboardDate = time_since_epoch_at_next_reset;
        info.m_GlobalResetTime = dailyLeaderboardResetTime;
        // For example, todayCode 10 gives (10 - 3) % 7 = 0, and 12 gives 2. C#'s % keeps the sign
        // of the dividend, so a todayCode below 3 would give a negative index.
        info.leaderboardIndex = (todayCode - 3) % GetDailyLeaderboardHistoryCount();
        info.leaderboardDailyCount = GetDailyLeaderboardHistoryCount();
        // The time left until the daily reset, in whole milliseconds.
        info.dateTimeLeft = (long)timeLeft.TotalMilliseconds;
        infoFetched(info);
        yield break;
    }

    /// <summary>
    /// Builds the 25 achievements with their completion thresholds, then groups them under seven
    /// stat names via the switch. The thresholds are in the stat's own units: distance level,
    /// points, or a count.
    /// </summary>
    private void InitializeAchievementRefs()
    {
        GooglePlayAchievement[] levelAchievements = new GooglePlayAchievement[]
        {
            new GooglePlayAchievement("SPARROW", 10, "CgkI0u3lg7kQEAIQAA"),
            new GooglePlayAchievement("SWALLOW", 20, "CgkI0u3lg7kQEAIQAQ"),
            new GooglePlayAchievement("NIGHTHAWK", 30, "CgkI0u3lg7kQEAIQAg"),
            new GooglePlayAchievement("FALCON", 40, "CgkI0u3lg7kQEAIQAw"),
            new GooglePlayAchievement("EAGLE", 50, "CgkI0u3lg7kQEAIQBA"),
            new GooglePlayAchievement("BISHOP", 100000, "CgkI0u3lg7kQEAIQBQ"),
            new GooglePlayAchievement("ROOK", 500000, "CgkI0u3lg7kQEAIQBg"),
            new GooglePlayAchievement("KNIGHT", 1000000, "CgkI0u3lg7kQEAIQBw"),
            new GooglePlayAchievement("KING", 5000000, "CgkI0u3lg7kQEAIQCA"),
            new GooglePlayAchievement("QUEEN", 10000000, "CgkI0u3lg7kQEAIQCQ"),
            new GooglePlayAchievement("CIRRUS", 1, "CgkI0u3lg7kQEAIQCg"),
            new GooglePlayAchievement("CUMULUS", 2, "CgkI0u3lg7kQEAIQCw"),
            new GooglePlayAchievement("CUMULONIMBUS", 3, "CgkI0u3lg7kQEAIQDA"),
            new GooglePlayAchievement("METEOROID", 4, "CgkI0u3lg7kQEAIQDQ"),
            new GooglePlayAchievement("METEOR", 5, "CgkI0u3lg7kQEAIQDg"),
            new GooglePlayAchievement("METEORITE", 6, "CgkI0u3lg7kQEAIQDw"),
            new GooglePlayAchievement("MAGELLAN", 1, "CgkI0u3lg7kQEAIQEA"),
            new GooglePlayAchievement("ARMSTRONG", 4, "CgkI0u3lg7kQEAIQEQ"),
            new GooglePlayAchievement("ALDRIN", 8, "CgkI0u3lg7kQEAIQEg"),
            new GooglePlayAchievement("MONTGOLFIER", 25, "CgkI0u3lg7kQEAIQEw"),
            new GooglePlayAchievement("WRIGHT", 50, "CgkI0u3lg7kQEAIQFA"),
            new GooglePlayAchievement("GODDARD", 100, "CgkI0u3lg7kQEAIQFQ"),
            new GooglePlayAchievement("LINDBERGH", 3, "CgkI0u3lg7kQEAIQFg"),
            new GooglePlayAchievement("YEAGER", 6, "CgkI0u3lg7kQEAIQFw"),
            new GooglePlayAchievement("GAGARIN", 9, "CgkI0u3lg7kQEAIQGA")
        };

        if (levelAchievements != null)
        {
            // Clearing first means a repeated SignIn rebuilds the map rather than appending
            // duplicate entries to each list.
            GP_Achievements.Clear();
            for (int i = 0; i < levelAchievements.Length; ++i)
            {
                string apiName = string.Empty;
                var levelAchievement = levelAchievements[i];
                switch (levelAchievement.name)
                {
                    case "SPARROW":
                    case "SWALLOW":
                    case "NIGHTHAWK":
                    case "FALCON":
                    case "EAGLE":
                        apiName = "FURTHEST";
                        break;
                    case "BISHOP":
                    case "ROOK":
                    case "KNIGHT":
                    case "KING":
                    case "QUEEN":
                        apiName = "POINTS_RUN";
                        break;
                    case "CIRRUS":
                    case "CUMULUS":
                    case "CUMULONIMBUS":
                        apiName = "CLOUDS_RUN";
                        break;
                    case "METEOROID":
                    case "METEOR":
                    case "METEORITE":
                        apiName = "APOCALYPSE";
                        break;
                    case "MAGELLAN":
                    case "ARMSTRONG":
                    case "ALDRIN":
                        apiName = "PORTALS";
                        break;
                    case "MONTGOLFIER":
                    case "WRIGHT":
                    case "GODDARD":
                        apiName = "TRIS_AIR_RUN";
                        break;
                    case "LINDBERGH":
                    case "YEAGER":
                    case "GAGARIN":
                        apiName = "PERFECT_RUN";
                        break;
                }

                // An achievement name with no case in the switch is logged and skipped rather than
                // stored under an empty key.
                if (string.IsNullOrEmpty(apiName))
                {
                    Debug.Log("NO API NAME FOR ACHIEVEMENT ID: " + levelAchievement.id);
                    continue;
                }

                // The list for a stat is created when the first achievement of that stat arrives.
                if (!GP_Achievements.ContainsKey(apiName))
                    GP_Achievements.Add(apiName, new List<GooglePlayAchievement>());

                GP_Achievements[apiName].Add(levelAchievement);
            }
        }
    }

    /// <summary>
    /// Stats cannot be read back on this platform; this always reports failure with 0.
    /// </summary>
    public bool GetStat(string statName, out int stat)
    {
        stat = 0;
        return false;
    }

    /// <summary>
    /// Only when connected and unlockAchievement is true does it report progress for each
    /// achievement under statName, and it then returns false. It returns true only for a connected
    /// call with unlockAchievement false. Report callbacks are ignored.
    /// </summary>
    public bool SetStat(string statName, int stat, bool unlockAchievement)
    {
        if (IsSignedInAndConnected())
        {
            if (unlockAchievement)
            {
                if (GP_Achievements.ContainsKey(statName))
                {
                    foreach (var achievementData in GP_Achievements[statName])
                    {
                        // Float division gives fractional percentages. For example, stat 25 on
                        // "FURTHEST" gives SPARROW (10) 250, clamped to 100; NIGHTHAWK (30) 83.3;
                        // and EAGLE (50) 50.
                        var percentComplete = ((float)stat / (float)achievementData.maxValue) * 100.0f;
                        percentComplete = Mathf.Clamp(percentComplete, 0, 100);
                        if (Debug.isDebugBuild)
                            Debug.Log(achievementData.id + " progress: " + percentComplete);
                        Social.ReportProgress(achievementData.id, percentComplete, (bool success) => {
                        });
                    }
                }
                else
                {
                    Debug.Log("Achievement Map does NOT contain key for " + statName);
                }
            }
            else
            {
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// Does nothing until SignIn has initialized the platform. Otherwise it pushes every
    /// PlayerStatType through the stats logic, then reports the two stats whose achievements are
    /// not triggered that way.
    /// </summary>
    public void StatsPostLoad(PlayerCurrentStats stats)
    {
        if (!initialized) { return; }
        {
            foreach (PlayerStatType statId in Enum.GetValues(typeof(PlayerStatType)))
            {
                GameState.Instance().mStatsLogic.SetStat(statId, true);
            }

            //Setting stats doesn't necessarily trigger achievements, so manually trigger them here.
            Platform.SetStat("FURTHEST", stats.Level, true);

            long highscore = SaveGame.GetLong("BasicHighscore", 0);
            // Clamps the long highscore before the int cast so it cannot wrap. For example,
            // 3,000,000,000 becomes 2,147,483,647, which still reports 100% for QUEEN
            // (10,000,000).
            int highScore_assumed_int_max = (int)System.Math.Min((long)int.MaxValue, highscore);
            Platform.SetStat("POINTS_RUN", highScore_assumed_int_max, true);
        }
    }

    public bool StoreStats()
    {
        return false;
    }

    public bool ShowGamerPic()
    {
        return false;
    }

    public Texture2D GetGamerPic()
    {
        return null;
    }

    public void OnProfileClicked(GameObject gobj)
    {
        
    }



    /// <summary>
    /// Copies the dictionary into a list of SaveKeyValue, XML-serializes it, and stores the whole
    /// string under the PlayerPrefs key "XmlSerializedGameData" that DoLoadLocal reads. On an
    /// exception it logs, and onComplete is not called.
    /// </summary>
    public IEnumerator DoSaveLocal(Dictionary<string, object> data, System.Action onComplete)
    {
        try
        {
            StringWriter stream = new StringWriter();
            List<SaveGame.SaveKeyValue> saveItems = new List<SaveGame.SaveKeyValue>();
            foreach (KeyValuePair<string, object> kvp in data)
            {
                saveItems.Add(new SaveGame.SaveKeyValue { Key = kvp.Key, Value = kvp.Value });
            }

            XmlSerializer serializer = new XmlSerializer(typeof(List<SaveGame.SaveKeyValue>));
            serializer.Serialize(stream, saveItems);
            string saveString = stream.ToString();
            if (saveString != null || saveString != "")
            {
                // SetString alone updates the PlayerPrefs in memory; Unity writes them to storage
                // on PlayerPrefs.Save or on a normal quit.
                PlayerPrefs.SetString("XmlSerializedGameData", saveString);
                onComplete();
                yield break;
            }
            else
            {
                Debug.LogError("local save buffer was empty!");
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError("DoSaveLocal Exception: " + ex.Message);
        }
    }


    /// <summary>
    /// Decodes both conflicting saves into key dictionaries and combines them with the same
    /// SaveGame merge that DoSaveOnline uses, converting the result back to bytes.
    /// </summary>
    public void OnConflict(IConflictResolver resolver, ISavedGameMetadata original, byte[] originalData, ISavedGameMetadata unmerged, byte[] unmergedData)
    {
        var original_saveKeysArray = SaveGame.ParseLoadedBytes(originalData);
        var unmerged_saveKeysArray = SaveGame.ParseLoadedBytes(unmergedData);

        var originalSaveKeys = SaveGame.KeyListToDictionary(original_saveKeysArray);
        var unmergedSaveKeys = SaveGame.KeyListToDictionary(unmerged_saveKeysArray);

        byte[] merged = SaveGame.ConvertKeysToBytes(SaveGame.MergeSaveDataDictionary(originalSaveKeys, unmergedSaveKeys));
    }

    /// <summary>
    /// Requires that data contains RoundsPlayed boxed as long, and level and XP boxed as int;
    /// otherwise the casts throw KeyNotFoundException or InvalidCastException. It waits for
    /// DoLoadOnline to finish before deciding what to write. If the cloud load fails, mergedKeys
    /// stays null and the save fails even when forceLocalVersion is true.
    /// </summary>
    public IEnumerator DoSaveOnline(Dictionary<string, object> data, bool forceLocalVersion, System.Action onComplete, System.Action<string> onFailed)
    {
        if (IsSignedInAndConnected())
        {
            long localRoundsPlayed = (long)data[PlayerStatType.RoundsPlayed.ToString()];
            int localPlayerLevel = (int)data[PlayerStats.STATNAME_LEVEL];
            int localXP = (int)data[PlayerStats.STATNAME_XP_TO_NEXT_LEVEL];

            Dictionary<string, object> mergedKeys = null;

            //Check  to see if there's a cloud save first, and compare round count.
            //If less than cloud save, send back cloud save to be loaded instead.
            yield return StartCoroutine(DoLoadOnline(

                    (SaveGame.SaveKeyValue[] cloudData) =>
                    {
                        if (forceLocalVersion == false)
                        {
                            var cloudAsDictionary = SaveGame.KeyListToDictionary(cloudData);
                            mergedKeys = SaveGame.MergeSaveDataDictionary(data, cloudAsDictionary);

                            //Sanity check that its complete;
                            if (mergedKeys.Count >= SaveGame.ReadOnlySaveKeys.Count)
                            {
                                long cloudRoundsPlayed = (long)cloudAsDictionary[PlayerStatType.RoundsPlayed.ToString()];
                                int cloudPlayerLevel = (int)cloudAsDictionary[PlayerStats.STATNAME_LEVEL];
                                int cloudXP = (int)cloudAsDictionary[PlayerStats.STATNAME_XP_TO_NEXT_LEVEL];

                                // The cloud counts as ahead on more rounds played, a higher level,
                                // or the same level with more XP. For example, local 40 rounds at
                                // level 5 with XP 100 versus cloud 38 rounds at level 5 with XP
                                // 150 reloads from the cloud.
                                if (cloudRoundsPlayed > localRoundsPlayed || cloudPlayerLevel > localPlayerLevel || ((cloudPlayerLevel == localPlayerLevel) && (cloudXP > localXP)))
                                {
                                    // Started without being awaited: the save below proceeds with
                                    // the same merged keys while the reload waits for any end-game
                                    // level-up to finish.
                                    StartCoroutine(ForceLoadFromMergedKeys(mergedKeys));
                                }
                            }
                        }
                        else
                        {
                            mergedKeys = data;
                        }
                    },

                    (string failReason) =>
                    {
                        Debug.Log("DoLoadOnline failed: " + failReason);
                    }

                )
             );

            if (mergedKeys != null)
            {
                // Stored in the field so SavedGameOpenedForWrite can commit these bytes once the
                // slot is open.
                save_data = SaveGame.ConvertKeysToBytes(mergedKeys);
                ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(SAVE_NAME, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseUnmerged, SavedGameOpenedForWrite);
                //Save the callbacks to save.
                onOnlineSaveComplete = onComplete;
                onOnlineSaveFailed = onFailed;
            }
            else
            {
                onFailed("Merged keys null");
            }
        }
        else
        {
            onFailed("Failed to save game online.");
        }

        yield break;
    }

    /// <summary>
    /// On success, it captures a screenshot only if none is cached, so later saves reuse the first
    /// image. It then builds metadata with a timestamped description and a PNG cover, and commits
    /// save_data; SavedGameWritten receives the commit result. On failure it reports through the
    /// callback stored by DoSaveOnline.
    /// </summary>
    public void SavedGameOpenedForWrite(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            if (ScreenImage == null)
            {
                // CaptureScreenshot reads the currently active render target into ScreenImage.
                CaptureScreenshot();
            }
            byte[] ssEncoded = (ScreenImage != null) ? ScreenImage.EncodeToPNG() : null;

            byte[] saveData = save_data;

            var stats = GameState.Instance().mStatsLogic;
            var currentLevelStats = GameState.Instance().mStats;
            var seconds_played = stats.GetStat(currentLevelStats, PlayerStatType.SecondsPlayed, true);
            // Splits the played seconds into minutes and remainder; for example, 125 seconds gives
            // 2 minutes 5 seconds.
            int minutes = (int)(seconds_played / 60);
            int seconds = (int)(seconds_played % 60);
            TimeSpan minsPlayed = new System.TimeSpan(0, minutes, seconds);

            var builder = new SavedGameMetadataUpdate.Builder();

            builder = builder.WithUpdatedDescription("Saved Game at " + DateTime.Now);

            if (ssEncoded != null)
            {
                builder = builder.WithUpdatedPngCoverImage(ssEncoded);
            }
            else
            {
                Debug.Log("No image avail");
            }

            SavedGameMetadataUpdate updatedMetadata = builder.Build();

            ((PlayGamesPlatform)Social.Active).SavedGame.CommitUpdate(game, updatedMetadata, saveData, SavedGameWritten);
        }
        else
        {
            onOnlineSaveFailed("Error opening save game: " + status);
            Debug.LogWarning("Error opening game: " + status);
        }
    }

    /// <summary>
    /// Forwards the commit status to the callbacks stored by DoSaveOnline, which ends an online
    /// save.
    /// </summary>
    public void SavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        if (status == SavedGameRequestStatus.Success)
        {
            onOnlineSaveComplete();
        }
        else
        {
            onOnlineSaveFailed("Online save failed: " + status);
            Debug.LogWarning("Error saving game: " + status);
        }
    }

    /// <summary>
    /// Waits frame by frame while the end-game level-up runs so the loaded stats do not change
    /// underneath it. It then loads the keys into SaveGame, rebuilds the stats logic from mStats,
    /// and refreshes the objectives panel if that panel is active. The implicit bool check on objs
    /// also treats a destroyed Unity object as absent.
    /// </summary>
    private IEnumerator ForceLoadFromMergedKeys(Dictionary<string, object> keys)
    {
        NGUIScreen_ObjectivesPanel objs = NGUIManager.Instance().screen_Objectives;
        while (NGUIScreen_ObjectivesPanel.doingEndGameLevelUp)
        {
            yield return null;
        }

        SaveGame.Load(keys);
        GameState.Instance().mStatsLogic.Load(GameState.Instance().mStats);
        if (objs && objs.gameObject.activeInHierarchy)
        {
            objs.ForceUpdatePanel();
        }
    }

    /// <summary>
    /// Before initialization it logs and ends without calling onComplete. Otherwise it deserializes
    /// the PlayerPrefs XML, or falls back to fresh save data if the key is absent, and calls
    /// onComplete within the first step. Deserialization exceptions propagate out of the coroutine.
    /// </summary>
    public IEnumerator DoLoadLocal(System.Action<SaveGame.SaveKeyValue[]> onComplete)
    {

        if (Debug.isDebugBuild)
            Debug.Log("DoLoadLocal");

        if (!IsInitialized())
        {
            Debug.LogError("Can't load before the platform is initialized");
            yield break;
        }

        SaveGame.SaveKeyValue[] saveKeyValues = null;

        if (PlayerPrefs.HasKey("XmlSerializedGameData"))
        {
            var serializer = new XmlSerializer(typeof(SaveGame.SaveKeyValue[]));
            using (TextReader reader = new StringReader(PlayerPrefs.GetString("XmlSerializedGameData")))
            {
                saveKeyValues = (SaveGame.SaveKeyValue[])serializer.Deserialize(reader);
            }
        }
        else
        {
            Debug.Log("No save file found locally, returning fresh save data");
            saveKeyValues = SaveGame.GetFreshSaveData();
        }

        onComplete(saveKeyValues);

        yield break;
    }

    /// <summary>
    /// Opens the slot, then reads its bytes, with each stage in its own callback. The finished flag
    /// lets callers such as DoSaveOnline yield on this coroutine until either callback completes.
    /// It fails immediately if the platform is uninitialized or the user is not connected.
    /// </summary>
    public IEnumerator DoLoadOnline(System.Action<SaveGame.SaveKeyValue[]> onComplete, System.Action<string> onFailed)
    {
        bool finished = false;

        if (Debug.isDebugBuild)
            Debug.Log("DoLoadOnline");

        if (!IsInitialized())
        {
            Debug.LogError("Can't load before the platform is initialized");
            onFailed("Platform is not initialized");
            yield break;
        }

        System.Action<SavedGameRequestStatus, byte[]> onSaveRead = (SavedGameRequestStatus status, byte[] data) =>
        {
            if (status == SavedGameRequestStatus.Success)
            {
                SaveGame.SaveKeyValue[] saveKeyValues = null;
                // SaveGame.ParseLoadedBytes turns the raw saved-game bytes into the same key/value
                // array that DoLoadLocal produces.
                saveKeyValues = SaveGame.ParseLoadedBytes(data);
                onComplete(saveKeyValues);
                finished = true;
            }
            else
            {
                Debug.LogWarning("Error getting online game: " + status);
                onFailed("Failed to retrieve online save game: " + status);
                finished = true;
            }
        };

        System.Action<SavedGameRequestStatus, ISavedGameMetadata> onSaveOpenedForRead = (SavedGameRequestStatus status, ISavedGameMetadata game) =>
        {
            if (status == SavedGameRequestStatus.Success)
            {
                ((PlayGamesPlatform)Social.Active).SavedGame.ReadBinaryData(game, onSaveRead);
            }
            else
            {
                onFailed("Failed to load game from online: " + status);
                finished = true;
            }
        };

        // ConflictResolutionStrategy.UseUnmerged makes the plugin pick the unmerged version
        // automatically when the slot is in conflict.
        if (IsSignedInAndConnected())
        {
            ((PlayGamesPlatform)Social.Active).SavedGame.OpenWithAutomaticConflictResolution(SAVE_NAME, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseUnmerged, onSaveOpenedForRead);
        }
        else
        {
            onFailed("User not logged into Google Play Games.");
            yield return null;
            yield break;
        }

        // Polls once per frame until one of the callbacks sets finished.
        while (!finished)
            yield return null;

        yield break;
    }

    /// <summary>
    /// The generic cloud-file API is not used on this platform; these members report no support,
    /// and saves go through DoSaveOnline instead.
    /// </summary>
    public bool CloudFileExists(string fileName)
    {
        return false;
    }

    public bool DownloadFromCloud(string fileName, out object data)
    {
        data = null;
        return false;
    }

    public bool SupportsSaveToCloud()
    {
        return false;
    }

    public bool SaveToCloud(string fileName, object data)
    {
        return false;
    }

    public bool SaveBytesToCloud(string fileName, byte[] bytes)
    {
        return false;
    }

    public int GetLocalFilesNotOnCloudCount()
    {
        return 0;
    }

    public void SaveLocalFilesNotOnCloud()
    {
        
    }

    public IEnumerator PublishCloudFile(string fileName, params object[] details)
    {
        yield break;
    }

    public bool DeleteCloudFile(string fileName)
    {
        return false;
    }

    public string GetCloudDirectory()
    {
        return string.Empty;
    }

    public IEnumerator SubmitUserVote(bool vote)
    {
        yield break;
    }

    public IEnumerator SubmitUserRating(WorldInfo info, float rating)
    {
        yield break;
    }

    public string[] GetTags()
    {
        return null;
    }

    public List<WorldInfo> GetLocalUserUGCLevelInfo()
    {
        return null;
    }

    public IEnumerator UnsubscribeFromLevel(WorldInfo info, System.Action<WorldInfo> onComplete, System.Action onFail)
    {
        yield break;
    }

    public IEnumerator DownloadAndPlayUGCLevel(WorldInfo info, System.Action onSuccess, System.Action onFail)
    {
        yield break;
    }


    public IEnumerator DuplicateUGCLevel(WorldInfo world, string targetFileName, System.Action OnComplete, System.Action OnFail)
    {
        yield break;
    }

    /// <summary>
    /// In Menu mode, it calls onWorldInfoFetched synchronously for each world flagged
    /// showInMainMenu. Published and Subscribed modes only log an error and fetch nothing.
    /// </summary>
    public void DownloadUGCWorldInfos(WorldBrowseMode mode, System.Action<WorldInfo> onWorldInfoFetched)
    {
        switch (mode)
        {
            case WorldBrowseMode.Menu:
                foreach (var world in GameState.Instance().mAllGameTypes)
                {
                    if (world.showInMainMenu)
                    {
                        onWorldInfoFetched(world);
                    }
                }
                break;
            case WorldBrowseMode.Published:
            case WorldBrowseMode.Subscribed:
                Debug.LogError("Android Platform does not support Custom Worlds!");
                break;
        }
    }

    public IEnumerator PrecacheWorldInfoDetails(WorldInfo info, System.Action<WorldInfo> onComplete = null)
    {
        if (info == null)
        {
            Debug.LogError("PrecacheWorldInfoDetails passed null WorldInfo!");
            yield break;
        }

        info.precacheMetadataState = WorldInfo.PrecacheState.Loading;

        if(info.previewTexture == null && info.IsBuiltInWorld())
            info.previewTexture = (Texture2D)Resources.Load("Worlds/" + info.localFile.name + "_preview", typeof(Texture2D));

        yield return null;

        info.precacheMetadataState = WorldInfo.PrecacheState.Precached;
        if (onComplete != null)
            onComplete(info);
    }

    public void UnloadWorldInfoDetails(WorldInfo info)
    {
        // Drops only this reference; the texture asset itself is left to Unity's asset unloading.
        info.previewTexture = null;
    }

    public Texture2D GetPreviewImageForWorld(WorldInfo info)
    {
        return info.previewTexture;
    }

    public ItemOwnershipState GetItemOwnershipStatus(string itemCommonID)
    {
        // Every item reports as included, so nothing is gated behind ownership here.
        return ItemOwnershipState.Included;
    }

    private string m_defaultPriceString = "$4.99";

    public void InitiateIAPPurchase(string itemID)
    {

    }

    public IEnumerator DownloadPortalLevel()
    {
        yield break;
    }

    public WorldInfo GetPortalLevelInfo()
    {
        return null;
    }

    public string GetStatusMessage()
    {
        return string.Empty;
    }

    /// <summary>
    /// Builds Hashtables with "Size", "label" and "OnClick" keys for the worlds screen. In Menu
    /// mode, a limited demo with no lives left gets a watch-ad button instead of Play, and worlds
    /// with leaderboards add a leaderboard button. Other modes log an error and return an empty
    /// list.
    /// </summary>
    public List<Hashtable> GetButtonDataForWorldInfo(WorldInfo selectedWorld, WorldBrowseMode screenMode)
    {
        var screen = NGUIManager.Instance().screen_Worlds;
        List<Hashtable> buttonDataList = new List<Hashtable>(6);

        switch (screenMode)
        {
            case WorldBrowseMode.Menu:
                if (GameState.Instance().mDemoLives <= 0 && IAPManager.IsLimitedDemo())
                {
                    buttonDataList.Add(new Hashtable()
                    {
                        {"Size", 45 },
                        {"label", "Watch ad to Play" },
                        {"OnClick", (UIEventListener.VoidDelegate)screen.OnClick_WatchAd},
                    });
                }
                else
                {
                    buttonDataList.Add(new Hashtable()
                    {
                        {"Size", 45 },
                        { "label", StringManager.GetString("menuPlay_play") },
                        { "OnClick", (UIEventListener.VoidDelegate)screen.OnClick_Play },
                    });
                }

                if (selectedWorld.hasLeaderboards)
                {
                    buttonDataList.Add(new Hashtable()
                    {
                        { "label", StringManager.GetString("menuPlay_leaderboard") },
                        {"OnClick", (UIEventListener.VoidDelegate)screen.OnClick_Leaderboard}
                    });
                }
                break;
            case WorldBrowseMode.Published:
            case WorldBrowseMode.Subscribed:
                Debug.LogError("Android Platform does not support Custom Worlds!");
                break;
        }



        return buttonDataList;
    }

    public int GetActiveControllerIndex()
    {
        return 1;
    }

    /// <summary>
    /// Allocates a screen-sized texture, copies the active render target into it, and uploads it
    /// with Apply.
    /// </summary>
    public void CaptureScreenshot()
    {
        ScreenImage = new Texture2D(Screen.width, Screen.height);
        ScreenImage.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        ScreenImage.Apply();
    }

    /// <summary>
    /// Static, so it relies on the cached signedIn flag and server info rather than live
    /// authentication. It makes the world's leaderboard the default before opening the UI, and a
    /// world missing from the map throws KeyNotFoundException.
    /// </summary>
    public static void ShowLeaderboardUI(WorldInfo info)
    {
        if (LoggedInToGPlay())
        {
            ((PlayGamesPlatform)Social.Active).SetDefaultLeaderboardForUI(leaderboardToGPlayIDs[info.localFile.name]);
            Social.ShowLeaderboardUI();
        }
    }

    public string GetUsername()
    {
        return Social.localUser.userName;
    }

    public string GetWorldPlayedSaveKey(WorldInfo info)
    {
        // The world's played-save key is simply its local file name, the same name the leaderboard
        // map uses.
        return info.localFile.name;
    }

    public string GetDLCHintFromFile(string fileName)
    {
        return string.Empty;
    }

    public IEnumerator QueryDLCInfo()
    {
        yield break;
    }

    void OpenStoreOverlayForDLC(IDLCItem item)
    {
        return;
    }

    /// <summary>
    /// Product id of the full-game purchase; internal static so other classes in the assembly can
    /// read it.
    /// </summary>
    static internal string FULLVERSION_PRODUCTID = "racethesun_full_game";
    static private string TESTING_ID = "testing_full_unlock";
    private System.Action<bool, string> mFullGamePurchaseCompleteCallback;
    private string m_LastTransactionID;
    private bool m_PurchaseInProgress;
    private IStoreController mStoreController;
    private CrossPlatformValidator validator;
}
