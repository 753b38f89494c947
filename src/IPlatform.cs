/*
 * Covers sign-in state, stats and achievements, score submission, server info, local save and
 * load, and browsing of user-made worlds. Long-running calls return an IEnumerator for the caller
 * to run as a coroutine and report back through the callbacks passed in.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// What the game calls on its platform layer (GooglePlayPlatform on Android), through Platform.
public interface IPlatform
{
    bool IsInitialized();
    bool? IsSignedIn();
    string GetStatusMessage();
    bool SupportsLatestNews();
    void OnProfileClicked(GameObject gobj);
    bool SetStat(string statName, int stat, bool unlockAchievement);
    void StatsPostLoad(PlayerCurrentStats stats);
    IEnumerator SubmitScore(WorldInfo forWorld, long theScore, System.Action OnCompleteSubmit, System.Action<int> OnCalculatedRank, System.Action<string> OnFail);
    IEnumerator GetServerInfo(OnServerInfoFetched infoFetched, OnServerInfoFailedDelegate failed);
    IEnumerator DoSaveLocal(Dictionary<string, object> data, System.Action onComplete);
    IEnumerator DoLoadLocal(System.Action<SaveGame.SaveKeyValue[]> onComplete);
    void DownloadUGCWorldInfos(WorldBrowseMode mode, System.Action<WorldInfo> onWorldInfoFetched);
    IEnumerator PrecacheWorldInfoDetails(WorldInfo info, System.Action<WorldInfo> onComplete);
    List<Hashtable> GetButtonDataForWorldInfo(WorldInfo selectedWorld, WorldBrowseMode screenMode);
    string GetWorldPlayedSaveKey(WorldInfo info);
}
