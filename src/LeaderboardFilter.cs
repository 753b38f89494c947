/// <summary>
/// Two leaderboard filter values, Global and Friends; Global is the default value 0.
/// </summary>
public enum LeaderboardFilter { Global, Friends }
