/*
 * Checks persistence and platform hooks through GameHost instances sharing a data directory:
 * progress reloading after restart, cloud saves written and read on focus changes, notification
 * scheduling, analytics order, leaderboards, achievements, and SaveGame's merge, byte conversion
 * and version reset. Starting a second host on the same directory acts as a new launch, and the
 * files written under playgames/ are read back directly. Describe turns a key dictionary into a
 * sorted "key=value:Type" string so two saves compare with their value types, and Progress gathers
 * the numbers a restart must keep.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using NID = NotificationManager.NotificationID;

public class SaveAndPlatformTests
{
    // The game's saved-game name (GooglePlayPlatform.SAVE_NAME) in the Play Games stand-in's folder.
    static readonly string CloudSave = "/playgames/saves/" + typeof(GooglePlayPlatform).GetField("SAVE_NAME", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetRawConstantValue();

    static string Describe(Dictionary<string, object> keys)
    {
        // Ordinal sorting makes the string independent of dictionary order and culture; the type
        // name exposes Int32 versus Int64 differences.
        return string.Join(" ", keys.OrderBy(k => k.Key, StringComparer.Ordinal).Select(k => k.Key + "=" + k.Value + ":" + k.Value.GetType().Name));
    }

    static object[] Progress(GameState g)
    {
        // Tris, level, XP, highscore and demo lives, in that order; the later check indexes into
        // it.
        return new object[] { g.GetTriCount(), g.mStats.Level, g.mStats.XP, SaveGame.GetLong("BasicHighscore"), g.mDemoLives };
    }

    [Fact]
    public void Progress_SurvivesRestart()
    {
        string dir = TestData.NewDir();
        GameHost h = GameHost.Start(dir);
        Assert.True(h.Tap("PLAY"));
        // Two rounds of 70 seconds; the check below needs tris, a level above 1, a highscore and
        // at least one life spent.
        h.Wait(70);
        Assert.True(h.Tap("Play Again"));
        h.Wait(70);
        object[] before = Progress(h.Game);
        Assert.True((int)before[0] > 0 && (int)before[1] > 1 && (long)before[3] > 0 && (int)before[4] < GameState.LIVES, string.Join(",", before));

        // A fresh host on the same directory must load identical values.
        Assert.Equal(before, Progress(GameHost.Start(dir).Game));
    }

    [Fact]
    public void FocusOff_SchedulesNotifications_FocusOn_WritesCloudSave()
    {
        string dir = TestData.NewDir();
        GameHost h = GameHost.Start(dir);
        h.Tap("PLAY");
        h.Hold(KeyCode.LeftArrow, 10);
        // Losing focus schedules notifications, logged as "#id in ...".
        h.Focus(false);
        Assert.Contains("[LocalNotification] #0 in ", h.Output.ToString());

        // Regaining focus clears them and, after a second, writes the cloud save as a .bin file
        // and an image file.
        h.Focus(true);
        h.Wait(1);
        Assert.Contains("[LocalNotification] cleared", h.Output.ToString());
        var cloud = SaveGame.KeyListToDictionary(SaveGame.ParseLoadedBytes(File.ReadAllBytes(dir + CloudSave + ".bin")));
        // One round was played, so RoundsPlayed is 1, stored as a long.
        Assert.Equal(1L, cloud["RoundsPlayed"]);
        // The cloud copy must equal the local save key for key, value types included.
        Assert.Equal(Describe(SaveGame.LocalSaveData()), Describe(cloud));
        // Only the first four bytes of the image file are compared.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(dir + CloudSave + ".png").Take(4));
    }

    [Fact]
    public void FocusOn_LoadsSecondDevicesNewerCloudSave()
    {
        string dir = TestData.NewDir();
        GameHost h = GameHost.Start(dir);
        // The cloud copy is built from the local data with level 7 and 20 rounds, then written
        // where the game reads its cloud save.
        var cloud = SaveGame.LocalSaveData();
        cloud[PlayerStats.STATNAME_LEVEL] = 7;
        cloud["RoundsPlayed"] = 20L;
        Directory.CreateDirectory(dir + "/playgames/saves");
        File.WriteAllBytes(dir + CloudSave + ".bin", SaveGame.ConvertKeysToBytes(cloud));

        // The focus cycle makes the game read it; after a second, level and rounds come from the
        // cloud copy.
        h.Focus(false);
        h.Focus(true);
        h.Wait(1);
        Assert.Equal(7, h.Game.mStats.Level);
        Assert.Equal(20L, SaveGame.GetLong("RoundsPlayed"));
    }

    [Fact]
    public void OpenedFromNotification_SendsClickOnce()
    {
        GameHost h = GameHost.Start(TestData.NewDir());
        const string click = @"\[Analytics\] notification_clickedV2 \{id=DAILY_CHALLENGE\}";
        // Opening from notification 1 logs one click with id DAILY_CHALLENGE.
        h.Notification(1);
        Assert.Single(Regex.Matches(h.Output.ToString(), click));
        // A later focus cycle must not send the click again.
        h.Focus(false);
        h.Focus(true);
        Assert.Single(Regex.Matches(h.Output.ToString(), click));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void GameOver_SubmitsScoreShowsRankAndLeaderboard_WhenWorldHasLeaderboards(bool leaderboards)
    {
        GameHost h = GameHost.Start(TestData.NewDir());
        // Every world's leaderboard flag takes the row's value; submission, rank label, button and
        // leaderboard UI all appear only when it is true.
        h.Game.mAllGameTypes.ForEach(w => w.hasLeaderboards = leaderboards);
        h.Tap("PLAY");
        h.Hold(KeyCode.LeftArrow, 10);
        h.Wait(2);
        Assert.Equal(leaderboards, h.Output.ToString().Contains("[PlayGames] score " + h.Game.mPlayer.Score() + " on CgkI0u3lg7kQEAIQGw"));
        Assert.Equal(leaderboards, h.Show().Contains("rankLabel: Daily Rank: 1"));
        // Tap returns false when no leaderboard button can be hit.
        Assert.Equal(leaderboards, h.Tap("leaderboardBtn"));
        Assert.Equal(leaderboards, h.Output.ToString().Contains("[PlayGames] leaderboard UI CgkI0u3lg7kQEAIQGw"));
    }

    [Fact]
    public void Start_SendsAnalyticsInOrder_StartGameOnFirstStartOnly()
    {
        string dir = TestData.NewDir();
        // The first start sends Start_Game before the session events; a second start on the same
        // directory leaves out Start_Game and Random_Segment.
        foreach (string expected in new[]
        {
            "[Analytics] Start_Game|[Analytics] Start_Session|Enabling data|[Firebase] Start_Game|[Firebase] Random_Segment|[Firebase] start_session",
            "[Analytics] Start_Session|Enabling data|[Firebase] start_session",
        })
        {
            CylelinAnalytics.mFirebaseInitalized = false; // a new process
            GameHost h = GameHost.Start(dir);
            // The regex keeps just the event names at line starts: "[Analytics] Name" before " {",
            // "[Firebase] Name" before " (", and "Enabling data".
            var events = Regex.Matches(h.Output.ToString(), @"^(\[Analytics\] \S+(?= \{)|\[Firebase\] \S+(?= \()|Enabling data)", RegexOptions.Multiline);
            Assert.Equal(expected, string.Join("|", events.Select(m => m.Value)));
            // Accept is tapped after each start; whether a button was hit is not asserted.
            h.Tap("Accept");
        }
    }

    [Fact]
    public void MergeSaveDataDictionary_TakesLargerNumberElseFirstsValue_KeysOfBoth()
    {
        // Per key: n takes 7L over 5, m keeps 9L over 2, equal 3 and 3L keep a's Int32, s keeps
        // a's "a", mix keeps a's string over b's number, and keys in only one side are kept.
        var a = new Dictionary<string, object> { { "n", 5 }, { "m", 9L }, { "eq", 3 }, { "s", "a" }, { "mix", "x" }, { "onlyA", 1 } };
        var b = new Dictionary<string, object> { { "n", 7L }, { "m", 2 }, { "eq", 3L }, { "s", "b" }, { "mix", 8 }, { "onlyB", "z" } };
        Assert.Equal("eq=3:Int32 m=9:Int64 mix=x:String n=7:Int64 onlyA=1:Int32 onlyB=z:String s=a:String",
            Describe(SaveGame.MergeSaveDataDictionary(a, b)));
    }

    [Fact]
    public void FreshSave_KeepsTheCastTypesThroughXml()
    {
        // A fresh save goes to bytes and back, and must still have as many keys as
        // ReadOnlySaveKeys.
        var keys = SaveGame.KeyListToDictionary(SaveGame.ParseLoadedBytes(
            SaveGame.ConvertKeysToBytes(SaveGame.KeyListToDictionary(SaveGame.GetFreshSaveData()))));
        Assert.Equal(SaveGame.ReadOnlySaveKeys.Count, keys.Count);
        // Every stat comes back as long 0, level as int 1 and XP-to-next as int 0, so the casts
        // hold after the round trip.
        Assert.All(Enum.GetValues<PlayerStatType>(), t => Assert.Equal(0L, (long)keys[t.ToString()]));
        Assert.Equal(1, (int)keys[PlayerStats.STATNAME_LEVEL]);
        Assert.Equal(0, (int)keys[PlayerStats.STATNAME_XP_TO_NEXT_LEVEL]);
    }

    [Fact]
    public void LoadLocal_ReplacesSaveOfAnotherVersionWithFresh()
    {
        string dir = TestData.NewDir();
        GameHost.Start(dir);
        var old = SaveGame.LocalSaveData();
        // A save version one above the current one counts as another version.
        old[SaveGame.SAVE_VERSION_KEY] = SaveGame.SAVE_VERSION + 1;
        old[PlayerStats.STATNAME_LEVEL] = 7;
        SaveGame.Load(old);

        // The next start must discard that save: level back to 1, the current version stored, and
        // the reset flag set.
        GameHost h = GameHost.Start(dir);
        Assert.True(SaveGame.saveVersionWasReset);
        Assert.Equal(1, h.Game.mStats.Level);
        Assert.Equal(SaveGame.SAVE_VERSION, SaveGame.GetInt(SaveGame.SAVE_VERSION_KEY));
    }

    /// <summary>
    /// With PortalsEntered at 2, three achievements report progress 100, 50 and 25; RoundsPlayed at
    /// 9 reports none, so the file must stay as before.
    /// </summary>
    [Theory]
    [InlineData(PlayerStatType.PortalsEntered, 2, "QEA=100 QEQ=50 QEg=25")]
    [InlineData(PlayerStatType.RoundsPlayed, 9, "")]
    public void SetStat_ReportsAchievementProgressPerStat(PlayerStatType stat, double value, string expected)
    {
        string dir = TestData.NewDir();
        GameHost h = GameHost.Start(dir);
        string file = dir + "/playgames/achievements.txt";
        string before = File.ReadAllText(file);
        h.Game.mStats.Values[stat] = value;
        h.Game.mStatsLogic.SetStat(stat, true);

        // Each line holds an id and a progress value separated by a tab, parsed with the invariant
        // culture.
        var progress = File.ReadAllLines(file).Select(l => l.Split('\t')).ToDictionary(f => f[0], f => double.Parse(f[1], System.Globalization.CultureInfo.InvariantCulture));
        foreach (string[] e in expected.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(e => e.Split('=')))
        {
            // The row's short suffix is appended to a shared id prefix; values must match to 2
            // decimal places.
            Assert.Equal(double.Parse(e[1], System.Globalization.CultureInfo.InvariantCulture), progress["CgkI0u3lg7kQEAI" + e[0]], 2);
        }
        if (expected == "")
        {
            Assert.Equal(before, File.ReadAllText(file));
        }
    }

    [Theory]
    [InlineData(NID.NEXTDAY_REMINDER, 12)]
    [InlineData(NID.NEXTDAY_REMINDER, 1)]
    [InlineData(NID.NEXTDAY_REMINDER, 25)]
    [InlineData(NID.DAILY_CHALLENGE, 12)]
    [InlineData(NID.DAILY_CHALLENGE, 1)]
    public void ScheduleNotifications_HoursAndSkips(NID id, int resetAfterHours)
    {
        // A reset under 2 hours away counts as near.
        bool nearReset = resetAfterHours < 2;
        GameHost h = GameHost.Start(TestData.NewDir());
        var manager = UnityEngine.Object.FindObjectOfType<NotificationManager>();
        NotificationManager.CancelNotification(NID.NEXTDAY_REMINDER);
        NotificationManager.CancelNotification(NID.DAILY_CHALLENGE);
        for (int hour = 0; hour < 24; hour++)
        {
            // NEXTDAY: the next day, 3 h earlier near the reset; DAILY: today, 2 h before a near reset, not within the hour.
            DateTime desired = DateTime.Today.AddHours(hour);
            h.Game.m_GlobalResetTime = desired.AddHours(resetAfterHours);
            // E.g. hour 10 with the reset 1 hour later: NEXTDAY fires at 07:00 the next day, DAILY
            // at 09:00 today.
            DateTime at = id == NID.NEXTDAY_REMINDER ? desired.AddDays(1).AddHours(nearReset ? -3 : 0) : desired.AddHours(nearReset ? -1 : 0);
            // Times before 08:00 or from 22:00 on are skipped, as are daily ones less than an hour
            // from now.
            bool skip = at.Hour < 8 || at.Hour > 21 || (id == NID.DAILY_CHALLENGE && at < DateTime.Now.AddHours(1));
            NotificationManager.RequestNotification(id, hour, "T", "M");
            int from = h.Output.Length;
            manager.ScheduleNotifications();
            // Each hour's notification is cancelled so the next hour starts with none scheduled.
            NotificationManager.CancelNotification(id);

            string printed = h.Output.ToString(from, h.Output.Length - from);
            Assert.True(skip ? !printed.Contains("[LocalNotification]") : printed.Contains("[LocalNotification] #" + (int)id + " in ")
                && printed.Contains(" at " + at.ToString("yyyy-MM-dd HH:mm") + ": T - M"), hour + ": " + printed);
        }
    }

    [Fact]
    public void Playtime_CountsWhilePlaying_ResetSavesTheKeyItIsReadFrom()
    {
        GameHost h = GameHost.Start(TestData.NewDir());
        GameUtilities.CalculateGenericDateInfo(out int today, out _, out _, out _);
        Assert.Equal(today, h.Game.GetDateSeed()); // the server info of the start
        h.Tap("PLAY");
        h.Wait(45);
        // The 45-second wait must add 38 to 41 seconds of playtime.
        Assert.InRange(SaveGame.GetInt("playtimeSeconds", 0), 38, 41);
        // The reset must write 0 to the same playtimeSeconds key that is read here.
        CylelinAnalytics.ResetPlaytime();
        Assert.Equal(0, SaveGame.GetInt("playtimeSeconds", -1));
    }
}
