using System;
using UnityEngine;

/// <summary>
/// A named effect; its AudioSource is created at runtime, so it stays hidden in the Inspector.
/// </summary>
[Serializable]
public class Sound
{
    public string name;
    public AudioClip clip;

    [HideInInspector]
    public AudioSource source;

    [Range(0f, 1f)]
	public float volume = 1f;
    
	[Range(.1f, 3f)]
	public float pitch = 1f;
}

public class SoundMananger : MonoBehaviour
{
    public Sound[] sounds;
    public static SoundMananger instance;

    /// <summary>
    /// Only the first instance survives; later copies destroy themselves before adding any
    /// AudioSources.
    /// </summary>
    void Awake()
    {
        if (instance == null)
           
          instance = this;
        else
        {

            Destroy(gameObject);
            return;
        }

        foreach (Sound s in sounds)
        {
            // One AudioSource per sound lets effects overlap instead of cutting each other off.
            s.source = gameObject.AddComponent<AudioSource>();
            s.source.clip = s.clip;
            s.source.volume = s.volume;
            s.source.pitch = s.pitch;
            
        }
    }

    public void Play(string name, float pitch = 1f)
    {
        // Array.Find returns null for an unknown name, which plays nothing.
        Sound s = Array.Find(sounds, sound => sound.name == name);
        if (s == null) return;
        // The pitch persists on the Sound, so the next Play without a pitch argument resets it to
        // 1. A one-shot also ends a loop that PlayLoop left on this source.
        s.pitch = pitch;
        s.source.pitch = pitch;
        s.source.loop = false;
        s.source.Play();
    }

    /// <summary>
    /// Returns the Sound so the caller can later stop the loop through its source.
    /// </summary>
    public Sound PlayLoop(string name, float pitch = 1f)
    {
        Sound s = Array.Find(sounds, sound => sound.name == name);
        s.pitch = pitch;
        s.source.pitch = pitch;
        s.source.loop = true;
        s.source.Play();

        return s;
    }
}
