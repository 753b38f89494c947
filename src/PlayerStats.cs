/*
 * Keeps one PlayerCurrentStats as the live copy. Load binds it and fills it from SaveGame, and
 * after that AddToStat changes it and reports achievement stats to Platform. AddXP turns XP into
 * levels, and IsItemUnlocked gates the portals feature by level. SaveToDisk writes the level, the
 * XP and every stat back to SaveGame and then saves. AddToStat and SetStat read the bound copy, so
 * Load must run before them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// The stats logic: levels from XP, unlocks by level, stats kept in SaveGame and reported to the platform's achievements.
public class PlayerStats
{
    public const string STATNAME_LEVEL = "PlayerLevel";
    public const string STATNAME_XP_TO_NEXT_LEVEL = "PlayerXP";
    public const int XP_PER_LEVEL = 1000;
    public const int PORTALS_UNLOCK_LEVEL = 5;

    // The platform's achievement stat name of each stat that has achievements.
    private static readonly Dictionary<PlayerStatType, string> AchievementStats = new Dictionary<PlayerStatType, string>
    {
        { PlayerStatType.CloudsRun, "CLOUDS_RUN" },
        { PlayerStatType.ApocalypseRegions, "APOCALYPSE" },
        { PlayerStatType.PortalsEntered, "PORTALS" },
        { PlayerStatType.TrisAirRun, "TRIS_AIR_RUN" },
        { PlayerStatType.PerfectRun, "PERFECT_RUN" },
    };

    private PlayerCurrentStats mStats;

    // The flag is the callers' (lifetime total); the stats kept are lifetime totals.
    public double GetStat(PlayerCurrentStats s, PlayerStatType t, bool total)
    {
        double v;
        // A stat with no entry reads as 0, because TryGetValue leaves v at its default.
        s.Values.TryGetValue(t, out v);
        return v;
    }

    public void SetStat(PlayerStatType t, bool unlock)
    {
        string name;
        // Only stats listed in AchievementStats reach the platform; the others change without a
        // report. The value sent is truncated to an int.
        if (AchievementStats.TryGetValue(t, out name))
        {
            Platform.SetStat(name, (int)GetStat(mStats, t, true), unlock);
        }
    }

    public void AddToStat(PlayerStatType t, double amount)
    {
        mStats.Values[t] = GetStat(mStats, t, true) + amount;
        SetStat(t, true);
    }

    public int AddXP(PlayerCurrentStats s, int xp)
    {
        int levels = 0;
        s.XP += xp;
        // This is a loop, so one large grant can cross several levels. With XP 900 and 2,500
        // added, XP goes 3,400, 2,400, 1,400, 400, Level rises by 3 and 3 is returned.
        while (s.XP >= XP_PER_LEVEL)
        {
            s.XP -= XP_PER_LEVEL;
            s.Level++;
            levels++;
        }
        if (levels > 0)
        {
            Platform.SetStat("FURTHEST", s.Level, true);
        }
        return levels;
    }

    public bool IsItemUnlocked(PlayerCurrentStats s, ItemID id)
    {
        // Every item except the user-world portals feature counts as unlocked; that one needs
        // level 5 or higher.
        return id != ItemID.Feature_UserWorldPortals || s.Level >= PORTALS_UNLOCK_LEVEL;
    }

    public void Load(PlayerCurrentStats s)
    {
        mStats = s;
        s.Level = SaveGame.GetInt(STATNAME_LEVEL, 1);
        s.XP = SaveGame.GetInt(STATNAME_XP_TO_NEXT_LEVEL, 0);
        foreach (PlayerStatType t in Enum.GetValues(typeof(PlayerStatType)))
        {
            // Every stat type gets an entry, and it is 0 when the save lacks that key.
            s.Values[t] = SaveGame.GetLong(t.ToString(), 0);
        }
        Platform.StatsPostLoad(s);
    }

    public void SaveToDisk(PlayerCurrentStats s, bool cloud)
    {
        SaveGame.SetInt(STATNAME_LEVEL, s.Level);
        SaveGame.SetInt(STATNAME_XP_TO_NEXT_LEVEL, s.XP);
        foreach (var kvp in s.Values)
        {
            SaveGame.SetLong(kvp.Key.ToString(), (long)kvp.Value);
        }
        SaveGame.Save(cloud);
    }

    // At a round's end the round's progress is made permanent.
    public void EndRoundFixObjectives(PlayerCurrentStats s)
    {
        SaveToDisk(s, false);
    }
}
