using UnityEngine;

// A sound of the asset library: its id and clip.
[System.Serializable]
public class AudioRef
{
    public string id;
    public AudioClip clip;
}
