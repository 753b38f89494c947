/*
 * Sends the game's platform calls (status, stats, scores, server info, local saves and user
 * worlds) through one static entry point to the IPlatform last passed to SetPlatform. The
 * IEnumerator members only return the platform's enumerator, and callers run it as a coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// The game's static face over the platform that GooglePlayPlatform.Init sets.
public static class Platform
{
    private static IPlatform mPlatform;

    /// <summary>
    /// A later call replaces the platform; the other members read mPlatform with no null check, so
    /// calling one before this throws NullReferenceException.
    /// </summary>
    public static void SetPlatform(IPlatform platform) { mPlatform = platform; }
    public static bool IsInitialized() { return mPlatform.IsInitialized(); }
    /// <summary>
    /// Passes the platform's three-valued answer through unchanged.
    /// </summary>
    public static bool? IsSignedIn() { return mPlatform.IsSignedIn(); }
    public static string GetStatusMessage() { return mPlatform.GetStatusMessage(); }
    public static bool SupportsLatestNews() { return mPlatform.SupportsLatestNews(); }
    public static void OnProfileClicked(GameObject gobj) { mPlatform.OnProfileClicked(gobj); }
    public static bool SetStat(string statName, int stat, bool unlockAchievement) { return mPlatform.SetStat(statName, stat, unlockAchievement); }
    public static void StatsPostLoad(PlayerCurrentStats stats) { mPlatform.StatsPostLoad(stats); }

    /// <summary>
    /// Returns the enumerator without running it; the caller must start it, as NGUIScreen_Worlds
    /// does with PrecacheWorldInfoDetails on GameState.
    /// </summary>
    public static IEnumerator SubmitScore(WorldInfo forWorld, long theScore, System.Action OnCompleteSubmit, System.Action<int> OnCalculatedRank, System.Action<string> OnFail)
    {
        return mPlatform.SubmitScore(forWorld, theScore, OnCompleteSubmit, OnCalculatedRank, OnFail);
    }

    public static IEnumerator GetServerInfo(OnServerInfoFetched infoFetched, OnServerInfoFailedDelegate failed) { return mPlatform.GetServerInfo(infoFetched, failed); }
    public static IEnumerator DoSaveLocal(Dictionary<string, object> data, System.Action onComplete) { return mPlatform.DoSaveLocal(data, onComplete); }
    public static IEnumerator DoLoadLocal(System.Action<SaveGame.SaveKeyValue[]> onComplete) { return mPlatform.DoLoadLocal(onComplete); }

    /// <summary>
    /// Not a coroutine: the platform reports worlds through the callback, and NGUIScreen_Worlds
    /// lists the ones delivered before this returns.
    /// </summary>
    public static void DownloadUGCWorldInfos(WorldBrowseMode mode, System.Action<WorldInfo> onWorldInfoFetched) { mPlatform.DownloadUGCWorldInfos(mode, onWorldInfoFetched); }
    public static IEnumerator PrecacheWorldInfoDetails(WorldInfo info, System.Action<WorldInfo> onComplete) { return mPlatform.PrecacheWorldInfoDetails(info, onComplete); }
    public static List<Hashtable> GetButtonDataForWorldInfo(WorldInfo selectedWorld, WorldBrowseMode screenMode) { return mPlatform.GetButtonDataForWorldInfo(selectedWorld, screenMode); }
    public static string GetWorldPlayedSaveKey(WorldInfo info) { return mPlatform.GetWorldPlayedSaveKey(info); }
}
