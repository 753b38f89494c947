using System.Collections.Generic;

// The player's level, XP within that level and stat values (PlayerStats loads and saves them).
public class PlayerCurrentStats
{
    public int Level = 1;
    public int XP;
    public Dictionary<PlayerStatType, double> Values = new Dictionary<PlayerStatType, double>();
}
