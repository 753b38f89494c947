// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms); the active platform is
// the Google Play Games stand-in, as the game's Play Games plug-in makes it.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public enum TimeScope { Today, Week, AllTime }

    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(System.Action<bool> callback);
        string id { get; }
        string userName { get; }
    }

    public interface IScore
    {
        int rank { get; }
        long value { get; }
    }

    public interface ILeaderboard
    {
        string id { get; set; }
        TimeScope timeScope { get; set; }
        IScore[] scores { get; }
        IScore localUserScore { get; }
        void SetUserFilter(string[] userIDs);
        void LoadScores(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        ILeaderboard CreateLeaderboard();
        void ShowLeaderboardUI();
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform mActive;
        public static ISocialPlatform Active
        {
            // With no platform set, this falls back to Play Games, unlike Unity, whose Android
            // default is a local platform until a plug-in replaces it.
            get { return mActive ?? (mActive = GooglePlayGames.PlayGamesPlatform.Instance); }
            set { mActive = value; }
        }
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static ILeaderboard CreateLeaderboard() { return Active.CreateLeaderboard(); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}
