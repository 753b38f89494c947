/*
 * Shows ads from two services. AdMob rewarded video runs through one static RewardBasedVideoAd,
 * and Unity Ads runs through ShowAd. Every show method stores its AdCallback in the shared static
 * finishedCallback, which the AdMob event handlers or HandleShowResult later invoke, so only the
 * most recent caller is notified. If the first AdMob load has not finished, ShowRewaredAd opens a
 * wait dialog and runs InitalizeThenPlayAd on the scene instance. That coroutine polls the
 * mInitalized and mLoadFailed flags that the load handlers set. A stored timestamp separately
 * limits how often the ad for tris can be watched.
 */
using System;
using System.Collections;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdManager : MonoBehaviour 
{
	// All callbacks are in the form (bool success, string error);
	public delegate void AdCallback(bool success, string error);
	/// <summary>
	/// Shared by both ad services and overwritten on each show request; a result from an earlier
	/// request reaches whichever callback was stored last.
	/// </summary>
	public static AdCallback finishedCallback = null;

	public static string skippable = "video";
	public static string unskippable = "rewardedVideo";
	/// <summary>
	/// Hours that must pass after WatchedAdForTris before CanWatchAdForTris reports the wait as
	/// over.
	/// </summary>
	public static float AD_RESET_TIME = 2;

    private static RewardBasedVideoAd m_RewardBasedVideo;
    public static string REWARDED_AD;

    private static AdManager _instance;

	/// <summary>
	/// Only the first AdManager to start becomes _instance, and ShowRewaredAd needs it to run its
	/// coroutine, so one must exist before an ad is requested while AdMob has not yet loaded.
	/// </summary>
	private void Start()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}

    /// <summary>
    /// Does nothing while offline, so a later ShowRewaredAd call has to retry it.
    /// </summary>
    public static void InitAds()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
            return;

        // Initialization and handler subscription happen only on the first successful call; later
        // calls just request another ad, so the handlers are never attached twice.
        if (m_RewardBasedVideo != null)
        {
            LoadRewardedVideoAd();
            return;
        }

        const string appID = "ADMOB_APP_ID_PLACEHOLDER";
        REWARDED_AD = "ADMOB_REWARDED_AD_UNIT_ID_PLACEHOLDER";
        MobileAds.Initialize(appID);
        m_RewardBasedVideo = RewardBasedVideoAd.Instance;
        m_RewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
        m_RewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        m_RewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
        m_RewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
        m_RewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        m_RewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        m_RewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
        LoadRewardedVideoAd();
    }

    static void HandleRewardBasedVideoLeftApplication(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Starts loading the next ad as soon as one closes, so a later ShowRewaredAd can usually show
    /// it straight away.
    /// </summary>
    static void HandleRewardBasedVideoClosed(object sender, EventArgs e)
    {
       LoadRewardedVideoAd();
    }

    /// <summary>
    /// Success is reported only when AdMob grants the reward, not when the ad closes.
    /// </summary>
    static void HandleRewardBasedVideoRewarded(object sender, Reward e)
    {
        if (finishedCallback != null)
            finishedCallback(true, "");
    }

    static void HandleRewardBasedVideoStarted(object sender, EventArgs e)
    {
    }

    static void HandleRewardBasedVideoOpened(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Setting mLoadFailed ends the wait loop in InitalizeThenPlayAd, which then closes the dialog
    /// without showing anything. The caller also gets the SDK's error message here.
    /// </summary>
    static void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs e)
    {
        mLoadFailed = true;
        if (finishedCallback != null)
            finishedCallback(false, e.Message);
    }

    /// <summary>
    /// mInitalized is never reset here, so after the first load ShowRewaredAd skips the wait path
    /// for the rest of the session.
    /// </summary>
    static void HandleRewardBasedVideoLoaded(object sender, EventArgs e)
    {
        Debug.Log("Ad loaded");
        mInitalized = true;
    }

    /// <summary>
    /// Needs m_RewardBasedVideo, which only InitAds sets, so InitAds must run before this.
    /// </summary>
    public static void LoadRewardedVideoAd()
    {
        AdRequest request = new AdRequest.Builder().Build();
        m_RewardBasedVideo.LoadAd(request, REWARDED_AD);
    }

    private static bool mInitalized = false;
    private static bool mLoadFailed = false;

    /// <summary>
    /// mLoadFailed is cleared first so a failure from an earlier attempt does not end the wait
    /// immediately. The loop then yields one frame at a time until a load handler sets a flag.
    /// </summary>
    IEnumerator InitalizeThenPlayAd()
    {
        mLoadFailed = false;
        InitAds();
        while (!mInitalized && !mLoadFailed)
        {
            yield return null;
        }
        // The dialog closes whichever way the wait ended. Calling ShowRewaredAd again, now with
        // mInitalized true, takes its IsLoaded branch.
        NGUIManager.Instance().DialogClose();
        if (mInitalized)
            AdManager.ShowRewaredAd(AdManager.finishedCallback);
    }

    /// <summary>
    /// There are three outcomes. Offline before the first load gives an immediate "Offline" result.
    /// A load still pending shows a dialog and waits. A loaded ad is shown, and its result arrives
    /// later through the AdMob handlers.
    /// </summary>
    public static void ShowRewaredAd(AdCallback callback)
    {
        finishedCallback = callback;
        if (!mInitalized)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                finishedCallback(false, "Offline");
                return;
            }
            NGUIManager.Instance().Dialog("Loading Ad", "Please wait", DialogType.NO_BUTTONS);
            _instance.StartCoroutine(_instance.InitalizeThenPlayAd());
        } else if (m_RewardBasedVideo.IsLoaded())
        {
            m_RewardBasedVideo.Show();
        } else
        {
            callback(false, "Ad is not loaded");
        }
    }

	/// <summary>
	/// Returns -1 if no ad was ever recorded; otherwise the hours left, rounded up. Example:
	/// watched at 10:00 with AD_RESET_TIME 2 gives a next time of 12:00. At 11:20, the 0.67 h left
	/// becomes 1. At 12:30, -0.5 becomes 0. At 14:30, -2.5 becomes -2.
	/// </summary>
	public static int CanWatchAdForTris()
	{
		long lastDate = SaveGame.GetLong("lastAdForTri", 0);
		if (lastDate == 0)
			return -1;

		DateTime nextAdTime = new DateTime(lastDate).AddHours(AD_RESET_TIME);
		int hours = (int)Math.Ceiling((nextAdTime - DateTime.Now).TotalHours);
		return hours;
	}

	public static void WatchedAdForTris()
	{
		// Stores local-time ticks, matching DateTime.Now in CanWatchAdForTris, and saves right
		// away.
		SaveGame.SetLong("lastAdForTri", DateTime.Now.Ticks);
		SaveGame.Save();
	}

	/// <summary>
	/// For Unity Ads. A placement that is not ready fails through the callback immediately, and
	/// Advertisement.Show is never called.
	/// </summary>
	public static void ShowAd(string adType, AdCallback callback)
	{
		finishedCallback = callback;

		// Check if UnityAds ready before calling Show method:
		if (!Advertisement.IsReady(adType))
		{
			Debug.Log(String.Format("Ads not ready for placement"));
			finishedCallback(false, "Ads not ready");
			return;

		}

		ShowOptions options = new ShowOptions
		{
			resultCallback = HandleShowResult
		};

		Advertisement.Show(adType, options);
	}

	/// <summary>
	/// Maps Finished to (true, ""), Skipped to (false, "Skipped ad") and Failed to (false, "Failed
	/// to show").
	/// </summary>
	private static void HandleShowResult(ShowResult result)
	{
		bool success = false;
		string error = "";

		switch (result)
		{
			case ShowResult.Finished:
				Debug.Log("The ad was successfully shown.");
				success = true;
				break;
			case ShowResult.Skipped:
				Debug.Log("The ad was skipped before reaching the end.");
				error = "Skipped ad";
				break;
			case ShowResult.Failed:
				Debug.LogError("The ad failed to be shown.");
				error = "Failed to show";
				break;
		}

		finishedCallback(success, error);
	}
}
