// The player's lifetime stats, saved under their names in SaveGame.
public enum PlayerStatType { RoundsPlayed, SecondsPlayed, TrisCollected, PortalsEntered, CloudsRun, ApocalypseRegions, TrisAirRun, PerfectRun }
