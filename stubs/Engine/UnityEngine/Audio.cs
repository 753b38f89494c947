// Stand-in for the Unity engine's audio: AudioClip, AudioSource, AudioListener. Nothing is heard; what starts is printed.
using System;

namespace UnityEngine;

public sealed class AudioClip : Object
{
    AudioClip() { }
    public float length { get; private set; }

    // A named blank clip of lengthSamples / frequency seconds.
    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
        new AudioClip { name = name, length = (float)lengthSamples / frequency };
}

public class AudioSource : Behaviour
{
    bool m_Playing;
    float m_Start;
    public AudioClip clip { get; set; }
    public bool loop { get; set; }
    public float volume { get; set; } = 1f;
    public int priority { get; set; } = 128;
    public bool ignoreListenerVolume { get; set; }
    // True from Play until the clip's length has run (for ever if it loops).
    public bool isPlaying => m_Playing && clip is not null && (loop || Time.time < m_Start + clip.length);

    public void Play()
    {
        if (clip is null) return;
        m_Playing = true;
        m_Start = Time.time;
        Console.WriteLine("[Audio] " + name + " plays " + clip.name + (loop ? " (loop)" : ""));
    }
    public void Stop() => m_Playing = false;
    public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
    {
        if (clip is not null) Console.WriteLine("[Audio] " + name + " plays " + clip.name + " once");
    }
}

public class AudioListener : Behaviour
{
    public static float volume { get; set; } = 1f;
}
