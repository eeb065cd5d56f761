/*
 * Central audio player that one instance keeps alive across scene loads. Callers reach it through
 * the static instance and ask for clips in one of two ways: by name, looked up in musicSounds or
 * sfxSounds, or by passing one of the public Sound arrays so a random entry is picked. Music and
 * ambient playback replace the clip on their source, while effects go through PlayOneShot so they
 * can overlap. Left, right and caller-supplied AudioSources let an effect come from a chosen
 * source, and the volume methods write straight to the sources.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first AudioManager to wake. Bubble, BubblePop and MicheleBolle dereference it in
    /// their Start, so it must already be assigned by then.
    /// </summary>
    public static AudioManager instance;
    
    public Sound[] musicSounds;
    [Space]
    public Sound[] sfxSounds;
    
    /// <summary>
    /// Pools for random picking: scripts pass one of these arrays to PlaySFXRandomized, PlaySFXLeft
    /// or PlaySFXRight, which choose a single entry per call.
    /// </summary>
    [Space]
    public Sound[] BubbleBurst;
    [Space]
    public Sound[] BubbleMerge;
    [Space]
    public Sound[] BubbleSpawn;
    [Space]
    public Sound[] Jump;
    [Space]
    public Sound[] Player1Left;
    [Space]
    public Sound[] Player1Right;
    [Space]
    public Sound[] Player2Left;
    [Space]
    public Sound[] Player2Right;
    [Space]
    public Sound[] PointBlue;
    [Space]
    public Sound[] PointRed;
    [Space]
    public Sound[] CheersLeft;
    [Space]
    public Sound[] CheersRight;
    [Space]
    public Sound[] BlowingSounds;

    public AudioSource musicSource;
    public AudioSource sfxSource;
    /// <summary>
    /// FormerlySerializedAs lets Unity load values saved under the name ambientSoure into this
    /// field.
    /// </summary>
    [FormerlySerializedAs("ambientSoure")] public AudioSource ambientSource;
    public AudioSource sfxSourceLeft;
    public AudioSource sfxSourceRight;

    /// <summary>
    /// Singleton guard: the first instance claims the slot and survives scene loads. Any later copy
    /// destroys its whole GameObject, so only one set of sources exists.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
    
    void Start()
    {
    }
    
    

    public void PlayMusic(string name)
    {
        // Array.Find returns the first Sound whose name matches, or null, so an unknown name plays
        // nothing and raises no error.
        Sound s = Array.Find(musicSounds, x => x.name == name);
        if (s != null)
        {
            musicSource.clip = s.clip;
            musicSource.Play();
        }
    }

    /// <summary>
    /// Looks the name up in sfxSounds rather than a separate ambient list, and replaces whatever
    /// clip ambientSource was playing.
    /// </summary>
    public void PlayAmbient(string name)
    {
        Sound s = Array.Find(sfxSounds, x => x.name == name);
        if (s != null)
        {
            ambientSource.clip = s.clip;
            ambientSource.Play();
        }
    }

    public void PlaySFX(string name)
    {
        Sound s = Array.Find(sfxSounds, x => x.name == name);
        if (s != null)
        {
            // PlayOneShot layers the clip over anything already playing on sfxSource instead of
            // cutting it off.
            sfxSource.PlayOneShot(s.clip);
        }
    }

    public void PlaySFX(string name, float volume)
    {
        Sound s = Array.Find(sfxSounds, x => x.name == name);
        if (s != null)
        {
            sfxSource.PlayOneShot(s.clip, volume);
        }
    }

    /// <summary>
    /// Plays on the caller's own AudioSource, such as one on a bubble, so that source's settings
    /// apply; volume defaults to 1.
    /// </summary>
    public void PlaySFX(AudioSource audioSource, string name, float volume = 1)
    {
        Sound s = Array.Find(sfxSounds, x => x.name == name);
        if (s != null)
        {
            audioSource.PlayOneShot(s.clip, volume);
        }
    }

    public void PlaySFXLeft(Sound[] sounds)
    {
        // The int overload of Random.Range excludes the upper bound, so with 4 sounds the index is
        // 0 to 3. An empty array gives index 0 and throws IndexOutOfRangeException.
        Sound randomSound = sounds[UnityEngine.Random.Range(0, sounds.Length)];
        // Skips a null entry in the array.
        if (randomSound != null)
        {
            sfxSourceLeft.PlayOneShot(randomSound.clip);
        }
    }
    
    public void PlaySFXRight(Sound[] sounds)
    {
        Sound randomSound = sounds[UnityEngine.Random.Range(0, sounds.Length)];
        if (randomSound != null)
        {
            sfxSourceRight.PlayOneShot(randomSound.clip);
        }
    }


    public void PlaySFXLeft(string name)
    {
        Sound s = Array.Find(sfxSounds, x => x.name == name);
        if (s != null)
        {
            sfxSourceLeft.PlayOneShot(s.clip);
        }
    }
    
    public void PlaySFXRight(Sound[] sounds, float volume)
    {
        Sound randomSound = sounds[UnityEngine.Random.Range(0, sounds.Length)];
        if (randomSound != null)
        {
            sfxSourceRight.PlayOneShot(randomSound.clip, volume);
        }
    }

    public void PlaySFXLeft(string name, float volume)
    {
        Sound s = Array.Find(sfxSounds, x => x.name == name);
        if (s != null)
        {
            sfxSourceLeft.PlayOneShot(s.clip, volume);
        }
    }

    public void PlaySFXRight(string name)
    {
        Sound s = Array.Find(sfxSounds, x => x.name == name);
        if (s != null)
        {
            sfxSourceRight.PlayOneShot(s.clip);
        }
    }

    public void PlaySFXRandomized(Sound[] sounds)
    {
        Sound randomSound = sounds[UnityEngine.Random.Range(0, sounds.Length)];
        if (randomSound != null)
        {
            sfxSource.PlayOneShot(randomSound.clip);
        }
    }

    public void PlaySFXRandomized(AudioSource audioSource, Sound[] sounds)
    {
        Sound randomSound = sounds[UnityEngine.Random.Range(0, sounds.Length)];
        if (randomSound != null)
        {
            audioSource.PlayOneShot(randomSound.clip);
        }
    }

    public void ToggleMusic()
    {
        // Mutes only musicSource.
        musicSource.mute = !musicSource.mute;
    }

    public void ToggleSFX()
    {
        // Only sfxSource is muted; the ambient, left and right sources keep playing.
        sfxSource.mute = !sfxSource.mute;
    }

    public void MusicVolume(float volume)
    {
        musicSource.volume = volume;
    }

    /// <summary>
    /// One value drives all four effect sources, so ambient and side effects follow the same level
    /// as sfxSource.
    /// </summary>
    public void SFXVolume(float volume)
    {
        sfxSource.volume = volume;
        ambientSource.volume = volume;
        sfxSourceLeft.volume = volume;
        sfxSourceRight.volume = volume;
    }
}
