/// <summary>
/// Five browse modes, numbered 0 to 4 in the order declared.
/// </summary>
public enum WorldBrowseMode { Menu, Published, Subscribed, LevelEditor, UserWorlds }
