// Features unlocked by the player's level (PlayerStats.IsItemUnlocked).
public enum ItemID { None = 0, Feature_UserWorldPortals }
