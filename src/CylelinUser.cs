/*
 * Keeps one lazily created component that tracks the player's login state and, per world or mode
 * id, the best score and rank seen this session. Login state changes go through SetLoginState,
 * which notifies LoginStateChanged subscribers and broadcasts to the NGUI manager. SubmitHighscore
 * compares a score against the session best for its world, records it, and builds a score payload
 * signed with an MD5 key over the score, the current user's objectId and the day's date seed.
 * PopulateHighscoreData turns the highscores_single list into display rows with rank labels.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using System.Globalization;
using System.Runtime.Versioning;

public delegate void UserLoginStateChangedHandler(CylelinUser user);

public class CylelinUser : MonoBehaviour
{
    public class CustomParseUser : ParseClass
    {
        public int cylelin_votes = 0;
        public string username = null;
        public string password = null;
    }

    /// <summary>
    /// Written by SubmitHighscore and read by GetBestKnownScoreForMode; both per-mode maps are
    /// emptied together by ResetDailyHighscoreRecords.
    /// </summary>
    public Dictionary<string, long> thisSessionBestScoresPerMode = new Dictionary<string, long>();
    public Dictionary<string, int> thisSessionRankPerMode = new Dictionary<string, int>();

    /// <summary>
    /// Returns -1 when no score has been recorded for the mode this session.
    /// </summary>
    long GetBestKnownScoreForMode(string mode)
    {
        if (thisSessionBestScoresPerMode.ContainsKey(mode))
        {
            return thisSessionBestScoresPerMode[mode];
        }

        return -1;
    }

    static bool useTestApp = false;
    public static CustomParseUser parseUser = null;
    public LoginState loginState = LoginState.LoggedOut;
    /// <summary>
    /// Goes through Instance(), so checking login state creates the singleton if none exists; the
    /// Unity object bool check is false for destroyed objects.
    /// </summary>
    public static bool LoggedIn()
    {
        return Instance() && Instance().loginState == LoginState.LoggedIn;
    }

    public event UserLoginStateChangedHandler LoginStateChanged;

    static CylelinUser m_Singleton = null;
    /// <summary>
    /// Creates the GameObject on first use and parents it under GameState's persistentObjectRoot
    /// only when a GameState instance exists.
    /// </summary>
    public static CylelinUser Instance()
    {
        if (m_Singleton == null)
        {
            m_Singleton = new GameObject("CylelinUser").AddComponent<CylelinUser>();
            if (GameState.Instance())
            {
                m_Singleton.gameObject.transform.parent = GameState.Instance().persistentObjectRoot;
            }
        }

        return m_Singleton;
    }

    void OnDestroy()
    {
        // Clearing the static reference makes the next Instance() call build a new component
        // instead of returning a destroyed one.
        m_Singleton = null;
    }

    public List<Highscore_Single> highscores_single = new List<Highscore_Single>();
    /// <summary>
    /// list_skip_current offsets the rank labels, so with a skip of 20 the first row is "#21".
    /// Scores use the "n0" format under the current culture, e.g. 1234567 becomes "1,234,567" in
    /// en-US.
    /// </summary>
    public List<Hashtable> PopulateHighscoreData(int list_skip_current)
    {
        List<Hashtable> scores = new List<Hashtable>(highscores_single.Count);

        for (int idx = 0; idx < highscores_single.Count; ++idx)
        {
            Hashtable tmp = new Hashtable();
            tmp.Add("username", highscores_single[idx].username);
            tmp.Add("score", highscores_single[idx].score.ToString("n0") ?? "");
            tmp.Add("ranklabel", "#" + (idx + 1 + list_skip_current));
            scores.Add(tmp);
            Debug.Log("username: " + highscores_single[idx].username + " score: " + highscores_single[idx].score);
        }

        return scores;
    }

    /// <summary>
    /// Returns -1 when no rank is known for the mode this session.
    /// </summary>
    public int GetKnownRank(string mode)
    {
        if (thisSessionRankPerMode.ContainsKey(mode))
        {
            return thisSessionRankPerMode[mode];
        }

        return -1;
    }

    /// <summary>
    /// Produces the lowercase hex MD5 of the UTF-8 bytes; the per-byte padding already gives 32
    /// characters for 16 bytes, so the final PadLeft leaves the string unchanged.
    /// </summary>
    public static string Md5Sum(string strToEncrypt)
    {
        UTF8Encoding ue = new UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);


        // hash bytes
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);
        md5.Dispose();

        // Convert the hash bytes to a string (base 16)
        string hashString = "";

        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Padding keeps each byte at two digits, e.g. 0x0A gives "a" and becomes "0a".
            hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }

    /// <summary>
    /// The field is set before the event fires, so subscribers and receivers of NotifyLoginChange
    /// read the new state.
    /// </summary>
    private void SetLoginState(LoginState state)
    {
        loginState = state;
        if (LoginStateChanged != null)
        {
            LoginStateChanged(this);
        }

        NGUIManager.Instance().BroadcastMessage("NotifyLoginChange", SendMessageOptions.DontRequireReceiver);
    }

    public delegate void OnHighscoresFetched();
    public delegate void OnCommunityWorldsFetched(List<ModWorldData> worldData);
    public delegate void OnCommunityWorldsError();
    public delegate void RankCalculated(int rank);

    public void ResetDailyHighscoreRecords()
    {
        thisSessionBestScoresPerMode.Clear();
        thisSessionRankPerMode.Clear();
    }

    public delegate void HighscoreSubmitted();
    public delegate void HighscoreFailed(string reason);
    /// <summary>
    /// Returns false when not logged in, when GameState says not to submit, or when the session
    /// best for worldId is strictly higher; an equal score passes and is recorded again.
    /// </summary>
    public bool SubmitHighscore(long score, string worldId, HighscoreSubmitted successFunc, HighscoreFailed failedFunc)
    {
        if (LoggedIn() && GameState.Instance().ShouldSubmitHighscore())
        {
            if (thisSessionBestScoresPerMode.ContainsKey(worldId) && thisSessionBestScoresPerMode[worldId] > score)
            {
                return false;
            }

            // Recording the score here means a later, lower score for the same world is rejected
            // for the rest of the session.
            thisSessionBestScoresPerMode[worldId] = score;

            int datecode = GameState.Instance().GetDateSeed();

            Hashtable tmpParseObject = new Hashtable(2);
            string scoreString = score.ToString();
            tmpParseObject["score"] = scoreString;
            tmpParseObject["datecode"] = datecode;
            // The invariant culture makes a version string like "1.5" parse with a dot whatever
            // the device locale.
            tmpParseObject["version"] = float.Parse(GameState.VersionString, CultureInfo.InvariantCulture);
            tmpParseObject["world_id"] = worldId;

            // parseUser must be non-null here, or reading objectId throws.
            string secureKey = Md5Sum("SCORE_SALT_PLACEHOLDER" + scoreString + parseUser.objectId + datecode);

            tmpParseObject["securityKey"] = secureKey;

            if (Debug.isDebugBuild)
                Debug.Log("Submitting score:" + scoreString);

            return true;
        }

        return false;
    }

    public delegate void RankFailed(string msg);
    public void Calculate_Rank_Single(RankCalculated successFunc, RankFailed failedFunc)
    {
        if (Debug.isDebugBuild)
            Debug.Log("Calculating rank...");
    }

    public void GetHighScores(int dayOffset, int listSkip, int limit, OnHighscoresFetched fetchedDelegate)
    {
     
    }

    void GetScoresQueryParms(int dateCode, int skip_num, int limit, string worldId, string orderBy, out object filter, out string extraParms)
    {
        filter = new
        {
            world_id = worldId,
            datecode = dateCode,
        };

        // With orderBy "score", limit 10 and skip 20 this gives "order=-score&limit=10&skip=20",
        // with a minus placed before the field name.
        extraParms = "order=-" + orderBy + "&limit=" + limit + "&skip=" + skip_num;
    }

    public void AttemptLogin(bool rememberLoginInfo, string failedMessage = null)
    {
        // When login details should not be kept, the stored username and password keys are removed
        // before the state changes to WaitingResponse.
        if (!rememberLoginInfo)
        {
            PlayerPrefs.DeleteKey("username");
            PlayerPrefs.DeleteKey("password");
        }

        SetLoginState(LoginState.WaitingResponse);
    }

    public delegate void UserWorldDownloaded();
    public delegate void UserWorldDownloadFailed(string error);

    public static IEnumerator GetCommunityWorlds(string extraParms, OnCommunityWorldsFetched fetchedDelegate, OnCommunityWorldsError errorDelegate = null)
    {
        yield return null;
    }

    public delegate void ModWorldRatingAccepted(string message);
    public delegate void ModWorldRatingFailed(string message);

    public static void SubmitModWorldRating(string worldID, float rating, ModWorldRatingAccepted successCallback, ModWorldRatingFailed failedCallback)
    {
    }

    public class UploadResult : ParseClass
    {
        public string url;
        public string name;
    }

    IEnumerator DownloadWorld(string url, string localFileNameNoExt, int serverFileVersion, bool playWhenFinished, UserWorldDownloaded successFunc, UserWorldDownloadFailed failedFunc, GameEnvironmentOverride overrideParms, bool forceLeaderboards)
    {
        yield break;
    }
}
