/*
 * Every MySound adds itself to a shared static list on Awake and leaves it on destroy. The static
 * volume setter writes global times local volume to each listed source. pauseAll remembers only
 * the sources it actually paused, so resumeAll unpauses just those.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sound effect on an AudioSource, the counterpart of MyMusic: the static volume (the sound
/// setting) is scaled by each sound's localVolume, and MApplication pauses and resumes them all.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class MySound : MonoBehaviour
{
    private static readonly List<MySound> sounds = new List<MySound>();
    /// <summary>
    /// Holds only sounds paused by pauseAll. resumeAll clears it, and OnDestroy removes a destroyed
    /// sound so that resumeAll never reaches it.
    /// </summary>
    private static readonly List<MySound> soundsResume = new List<MySound>();
    private static float _volume = 1;

    [Range(0.0f, 1.0f)]
    public float localVolume = 1;

    private AudioSource _audio;

    public AudioSource audio
    {
        get
        {
            if (_audio == null)
            {
                // When the AudioSource is missing, one is added, so play, stop and the volume
                // setter always get a source to work on.
                _audio = GetComponent<AudioSource>();
                if (_audio == null)
                    _audio = gameObject.AddComponent<AudioSource>();
            }
            return _audio;
        }
    }

    public static float volume
    {
        get { return _volume; }
        set
        {
            _volume = value;
            foreach (MySound sound in sounds)
                sound.audio.volume = _volume * sound.localVolume;
        }
    }

    void Awake()
    {
        audio.volume = _volume * localVolume;
        // The Contains check keeps a sound from being listed twice.
        if (!sounds.Contains(this))
            sounds.Add(this);
    }

    void OnDestroy()
    {
        sounds.Remove(this);
        soundsResume.Remove(this);
    }

    public void play(float delay)
    {
        // The volume is set again on each play, so a localVolume changed since Awake takes effect.
        audio.volume = _volume * localVolume;
        if (delay > 0)
            audio.PlayDelayed(delay);
        else
            audio.Play();
    }

    public void stop()
    {
        audio.Stop();
    }

    public static void pauseAll()
    {
        foreach (MySound sound in sounds)
        {
            // A paused source does not report isPlaying, so calling pauseAll twice does not add a
            // sound to the list twice.
            if (sound.audio.isPlaying)
            {
                sound.audio.Pause();
                soundsResume.Add(sound);
            }
        }
    }

    public static void resumeAll()
    {
        foreach (MySound sound in soundsResume)
            sound.audio.UnPause();
        soundsResume.Clear();
    }
}
