// The player's volume settings (kept in SaveGame as percentages).
public class GameOptions
{
    public float mMusicVolume = SaveGame.GetInt("MusicVolume", 100) / 100f;
    public float mSfXVolume = SaveGame.GetInt("SfxVolume", 100) / 100f;
}
