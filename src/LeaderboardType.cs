/// <summary>
/// Two leaderboard kinds, Daily and AllTime; Daily is the default value 0.
/// </summary>
public enum LeaderboardType { Daily, AllTime }
