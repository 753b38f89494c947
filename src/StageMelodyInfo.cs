using UnityEngine;

// The melody the music generator plays in a region.
[System.Serializable]
public class StageMelodyInfo
{
    public AudioClip mMusicTrack;
}
