using UnityEngine;

// A playable world: its file and how the menus show it.
public class WorldInfo
{
    public enum PrecacheState { None, Loading, Precached }

    public TextAsset localFile;
    public bool hasLeaderboards;
    public bool showInMainMenu;
    public bool builtIn;
    public Texture2D previewTexture;
    public PrecacheState precacheMetadataState;
    public ItemID requiredItemID;
    public string displayName;

    public bool IsBuiltInWorld()
    {
        return builtIn;
    }
}
