// Stands in for Unity Ads (UnityEngine.Advertisements): a placement is ready while the network is reachable;
// a shown ad reports what the viewer did (viewerAction) on the next frame, Failed when offline.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        // What the viewer does with a shown ad (tests may set Skipped).
        public static ShowResult viewerAction = ShowResult.Finished;

        static bool Online() { return Application.internetReachability != NetworkReachability.NotReachable; }

        public static bool IsReady(string placementId) { return Online(); }

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("[UnityAds] showing " + placementId);
            ShowResult result = Online() ? viewerAction : ShowResult.Failed;
            EngineHost.Later(() =>
            {
                Debug.Log("[UnityAds] " + placementId + ": " + result);
                if (options != null && options.resultCallback != null)
                    options.resultCallback(result);
            });
        }
    }
}
