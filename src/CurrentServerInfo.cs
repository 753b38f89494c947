using System;

// The day's date code, leaderboard index and reset time (GooglePlayPlatform.GetServerInfo fills it).
public class CurrentServerInfo
{
    public int dateCode;
    public DateTime currentLeaderboardDate;
    public DateTime m_GlobalResetTime;
    public int leaderboardIndex;
    public int leaderboardDailyCount;
    public long dateTimeLeft;
}
