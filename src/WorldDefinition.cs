// The world being played: its spawn patterns (read from the world file) and music override.
public class WorldDefinition
{
    public bool overrideMusic;
    public string overrideMusicId;
    public SpawnPatternCollection patterns;
}
