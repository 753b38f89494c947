// Stand-in for the Google Play Games plug-in (GooglePlayGames, .BasicApi, .BasicApi.SavedGame): a signed-in
// device user; everything is kept in Application.persistentDataPath + "/playgames", so a second start sees it:
//   scores.txt        a line per submitted score: board<TAB>user id<TAB>value<TAB>yyyy-MM-dd HH:mm:ss (local time)
//   achievements.txt  a line per achievement: id<TAB>highest percent
//   saves/<name>.bin  saved game data (+ <name>.png cover image, <name>.txt description)
// Offline, saved-game calls answer TimeoutError and scores answer false.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public enum DataSource { ReadCacheOrNetwork, ReadNetworkOnly }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum ConflictResolutionStrategy { UseLongestPlaytime, UseOriginal, UseUnmerged, UseManual, UseLastKnownGood, UseMostRecentlySaved }
    public enum SavedGameRequestStatus { Success, TimeoutError, InternalError, AuthenticationError, BadInputError }

    public interface IConflictResolver { }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
        bool IsOpen { get; }
    }

    public class SavedGameMetadataUpdate
    {
        public string UpdatedDescription { get; private set; }
        public byte[] UpdatedPngCoverImage { get; private set; }

        public class Builder
        {
            SavedGameMetadataUpdate mUpdate = new SavedGameMetadataUpdate();
            public Builder WithUpdatedDescription(string description) { mUpdate.UpdatedDescription = description; return this; }
            public Builder WithUpdatedPngCoverImage(byte[] png) { mUpdate.UpdatedPngCoverImage = png; return this; }
            public SavedGameMetadataUpdate Build() { return mUpdate; }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback);
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform();
        readonly DeviceUser mUser = new DeviceUser();
        readonly SavedGameClient mSaves = new SavedGameClient();
        string mDefaultBoard;

        public ILocalUser localUser { get { return mUser; } }
        public ISavedGameClient SavedGame { get { return mSaves; } }

        internal static string Folder { get { return Application.persistentDataPath + "/playgames"; } }
        internal static bool Offline { get { return Application.internetReachability == NetworkReachability.NotReachable; } }

        internal static string[] ReadLines(string file)
        {
            return File.Exists(Folder + "/" + file) ? File.ReadAllLines(Folder + "/" + file) : new string[0];
        }

        public void SignOut()
        {
            Debug.Log("[PlayGames] sign out");
            mUser.signedOutIn = Application.persistentDataPath;
        }

        public void SetDefaultLeaderboardForUI(string board) { mDefaultBoard = board; }
        /// <summary>
        /// Only logs the default board set for the UI, unlike the plug-in, which opens the Play
        /// Games leaderboard screen.
        /// </summary>
        public void ShowLeaderboardUI() { Debug.Log("[PlayGames] leaderboard UI " + mDefaultBoard); }
        public ILeaderboard CreateLeaderboard() { return new Leaderboard(); }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Debug.Log("[PlayGames] score " + score + " on " + board + (Offline ? ": offline" : ""));
            if (!Offline)
            {
                Directory.CreateDirectory(Folder);
                File.AppendAllText(Folder + "/scores.txt", board + "\t" + mUser.id + "\t" + score + "\t"
                    + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "\n");
            }
            if (callback != null) callback(!Offline);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Dictionary<string, double> best = new Dictionary<string, double>();
            foreach (string[] f in ReadLines("achievements.txt").Select(l => l.Split('\t')).Where(f => f.Length == 2))
                best[f[0]] = double.Parse(f[1], CultureInfo.InvariantCulture);
            double old;
            if (!best.TryGetValue(achievementID, out old) || progress > old) best[achievementID] = progress;
            Directory.CreateDirectory(Folder);
            File.WriteAllLines(Folder + "/achievements.txt", best.Select(p => p.Key + "\t" + p.Value.ToString(CultureInfo.InvariantCulture)));
            Debug.Log("[PlayGames] achievement " + achievementID + " " + progress.ToString("0.##", CultureInfo.InvariantCulture) + "%");
            if (callback != null) callback(true);
        }

        class DeviceUser : ILocalUser
        {
            internal string signedOutIn;
            public bool authenticated { get { return signedOutIn != Application.persistentDataPath; } }
            // The device's user signs in (again) with the device's account.
            public void Authenticate(Action<bool> callback)
            {
                signedOutIn = null;
                Debug.Log("[PlayGames] signed in as " + userName);
                // Sign-in always succeeds here with the fixed id and name below, unlike the
                // plug-in, where sign-in can fail or be cancelled and the callback then gets
                // false.
                callback(true);
            }
            public string id { get { return "device-user"; } }
            public string userName { get { return "Player"; } }
        }

        class Score : IScore
        {
            public int rank { get; set; }
            public long value { get; set; }
            public string userID { get; set; }
        }

        class Leaderboard : ILeaderboard
        {
            string[] mFilter;
            public string id { get; set; }
            public TimeScope timeScope { get; set; } = TimeScope.AllTime;
            public IScore[] scores { get; private set; } = new IScore[0];
            public IScore localUserScore { get; private set; }
            public void SetUserFilter(string[] userIDs) { mFilter = userIDs; }

            public void LoadScores(Action<bool> callback)
            {
                if (Offline)
                {
                    Debug.Log("[PlayGames] scores of " + id + ": offline");
                    callback(false);
                    return;
                }
                DateTime from = timeScope == TimeScope.Today ? DateTime.Today
                    : timeScope == TimeScope.Week ? DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek) : DateTime.MinValue;
                Dictionary<string, long> best = new Dictionary<string, long>();
                foreach (string[] f in ReadLines("scores.txt").Select(l => l.Split('\t')))
                {
                    if (f.Length < 4 || f[0] != id || DateTime.Parse(f[3], CultureInfo.InvariantCulture) < from) continue;
                    long v = long.Parse(f[2], CultureInfo.InvariantCulture), b;
                    if (!best.TryGetValue(f[1], out b) || v > b) best[f[1]] = v;
                }
                List<Score> ranked = best.OrderByDescending(p => p.Value)
                    .Select((p, i) => new Score { rank = i + 1, value = p.Value, userID = p.Key }).ToList();
                string me = Instance.mUser.id;
                scores = ranked.Where(s => mFilter == null || mFilter.Contains(s.userID)).ToArray();
                localUserScore = ranked.Find(s => s.userID == me) ?? new Score { userID = me };
                Debug.Log("[PlayGames] scores of " + id + " (" + timeScope + "): " + ranked.Count + " player(s), rank " + localUserScore.rank);
                callback(true);
            }
        }

        class Metadata : ISavedGameMetadata
        {
            public string Filename { get; set; }
            public string Description { get; set; }
            public bool IsOpen { get; set; }
        }

        class SavedGameClient : ISavedGameClient
        {
            static string PathOf(string filename) { return Folder + "/saves/" + filename; }

            static Metadata Meta(string filename, bool open)
            {
                string p = PathOf(filename);
                return new Metadata { Filename = filename, IsOpen = open,
                    Description = File.Exists(p + ".txt") ? File.ReadAllText(p + ".txt") : "" };
            }

            // Prints the call; answers the failure status, or Success when the call can go ahead.
            static SavedGameRequestStatus Check(string what, ISavedGameMetadata game)
            {
                SavedGameRequestStatus status = Offline ? SavedGameRequestStatus.TimeoutError
                    : game == null || !game.IsOpen ? SavedGameRequestStatus.BadInputError : SavedGameRequestStatus.Success;
                if (status != SavedGameRequestStatus.Success) Debug.Log("[PlayGames] " + what + ": " + status);
                return status;
            }

            public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
            {
                // The data source and the conflict strategy are ignored: there is no cloud copy
                // here, so no conflict is ever found or resolved, unlike the plug-in.
                Metadata game = Meta(filename, true);
                SavedGameRequestStatus status = Check("open saved game " + filename, game);
                if (status == SavedGameRequestStatus.Success) Debug.Log("[PlayGames] open saved game " + filename);
                // The plug-in answers on a later frame, as the real service does.
                EngineHost.Later(() => completedCallback(status, status == SavedGameRequestStatus.Success ? game : null));
            }

            public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
            {
                SavedGameRequestStatus status = Check("read saved game", metadata);
                if (status != SavedGameRequestStatus.Success) { completedCallback(status, null); return; }
                string p = PathOf(metadata.Filename) + ".bin";
                byte[] data = File.Exists(p) ? File.ReadAllBytes(p) : new byte[0];
                Debug.Log("[PlayGames] read saved game " + metadata.Filename + ": " + data.Length + " bytes");
                completedCallback(status, data);
            }

            public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> completedCallback)
            {
                SavedGameRequestStatus status = Check("write saved game", metadata);
                if (status != SavedGameRequestStatus.Success) { completedCallback(status, null); return; }
                string p = PathOf(metadata.Filename);
                Directory.CreateDirectory(Folder + "/saves");
                File.WriteAllBytes(p + ".bin", updatedBinaryData);
                if (updateForMetadata.UpdatedPngCoverImage != null) File.WriteAllBytes(p + ".png", updateForMetadata.UpdatedPngCoverImage);
                if (updateForMetadata.UpdatedDescription != null) File.WriteAllText(p + ".txt", updateForMetadata.UpdatedDescription);
                Debug.Log("[PlayGames] wrote saved game " + metadata.Filename + ": " + updatedBinaryData.Length + " bytes, \""
                    + Meta(metadata.Filename, false).Description + "\"");
                completedCallback(status, Meta(metadata.Filename, false));
            }
        }
    }
}
