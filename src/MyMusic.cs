/*
 * Music players that register themselves by GameObject name in a static Hashtable when they wake.
 * The static volume is multiplied by each player's localVolume. pauseAll pauses only the playing
 * sources and records them in musicsResume, and resumeAll plays that list and empties it. The
 * first unloaded scene clears both collections. Each player unsubscribes its own handler when the
 * handler runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(AudioSource))]
public class MyMusic : MonoBehaviour
{
    private static MyMusic _instance;
    public static Hashtable musics;
    public static List<MyMusic> musicsResume;

    private AudioSource _audio;
		
    [Range(0.0f, 1.0f)]
    public float localVolume = 1;

    /// <summary>
    /// Global music level; a set applies it to every registered player at once.
    /// </summary>
    private static float _volume;

    public static MyMusic instance
    {
        get
        {
            // Awake sets the instance, so the search, which also replaces both static collections,
            // runs only when no track is live.
            if (_instance == null || _instance.gameObject == null)
            {
                musics = new Hashtable();
                musicsResume = new List<MyMusic>();
                _instance = FindObjectOfType<MyMusic>();
            }
            return _instance;
        }
    }

    public AudioSource audio
    {
        get
        {
            if (_audio == null)
            {
                if (GetComponent<AudioSource>())
                {
                    _audio = GetComponent<AudioSource>();
                }
            }
            return _audio;
        }
    }

    public static float volume
    {
        get
        {
            return _volume;
        }
        set
        {
            _volume = value;
            if (musics != null)
            {
                foreach (MyMusic sound in musics.Values)
                {
                    // Effective level is global times local, e.g. 0.5 × 0.8 gives 0.4.
                    sound.audio.volume = _volume * sound.localVolume;
                }
            }
        }
    }

    public AudioClip clip
    {
        get
        {
            return this.audio.clip;
        }
        set
        {
            this.audio.clip = value;
        }
    }

    /// <summary>
    /// The first player to wake becomes _instance if none is set.
    /// </summary>
    void Awake()
    {
        if (_instance == null)
            _instance = this;
        this.audio.spatialBlend = 0;
        if (musics == null)
        {
            musics = new Hashtable();
        }
        if (musicsResume == null)
        {
            musicsResume = new List<MyMusic>();
        }
        // Setting the static volume here also re-applies the saved level to all players registered
        // before this one.
        volume = MyGameManager.musicVolume;
        this.audio.volume = _volume * localVolume;
        // A second object with the same name is not registered, so static volume, stop, pause and
        // resume never reach it.
        if (!musics.ContainsKey(this.name))
            musics.Add(this.name, this);
    }

    void Start()
    {
        SceneManager.sceneUnloaded += ClearMusic;
    }

    public void play()
    {
        this.audio.Play();
    }

    public void stop()
    {
        this.audio.Stop();
    }

    public static void stop(string name)
    {
        if (musics == null)
            return;

        // Stops only the first registered player whose GameObject name matches.
        foreach (MyMusic sound in musics.Values)
        {
            if (sound.gameObject.name == name)
            {
                sound.audio.Stop();
                break;
            }
        }
    }

    public static void stopAll()
    {
        if (musics == null)
            return;

        foreach (MyMusic sound in musics.Values)
        {
            sound.audio.Stop();
        }
    }

    public static void pauseAll()
    {
        if (musics == null)
            return;

        foreach (MyMusic sound in musics.Values)
        {
            if (sound.audio.isPlaying)
            {
                sound.audio.Pause();
                musicsResume.Add(sound);
            }
        }
    }

    public static void resumeAll()
    {
        if (musicsResume == null)
            return;

        foreach (MyMusic sound in musicsResume)
        {
            sound.play();
        }
        musicsResume.Clear();
    }

    public static void clearResumeList()
    {
        musicsResume.Clear();
    }

    /// <summary>
    /// Each player subscribed in Start, so every registered player's handler clears the shared
    /// collections when a scene unloads.
    /// </summary>
    void ClearMusic(Scene currentScene)
    {
        musics.Clear();
            musicsResume.Clear();
        SceneManager.sceneUnloaded -= ClearMusic;
    }
}
