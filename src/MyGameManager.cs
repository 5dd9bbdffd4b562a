/*
 * A static front over PlayerPrefs for launch milestones, rating state, game settings and audio
 * volumes. Every setter writes its key and calls save, which flushes PlayerPrefs at once. Most
 * flags are stored inverted: true is saved as 0 and an unset key reads 0, so every such flag is
 * true until it is first set false. autoTarget, fog, autoDistance and cameraDistance also cache
 * their value in fields of the lazily built instance after the first read. After that read, a
 * change to PlayerPrefs made elsewhere is not seen until the setter runs again.
 */
using UnityEngine;
using BelnoFen.Utility;

/// <summary>
///		managment data user
/// </summary>
public class MyGameManager
{
    private static MyGameManager _instance;

    public static MyGameManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new MyGameManager();
            }
            return _instance;
        }
    }

    public MyGameManager()
    {
        
    }
    #region rateUs

    public static int rateUs
    {
        get
        {
            // -1 when nothing has been stored yet.
            return PlayerPrefs.GetInt("rateUs", -1);
        }
        set
        {
            PlayerPrefs.SetInt("rateUs", value);
            save();
        }
    }

    public static bool firstLaunchBegin
    {
        get
        {
            // Inverted storage: reads true until the setter stores false as 1.
            return PlayerPrefs.GetInt("firstLaunchBegin", 0) == 0;
        }
        set
        {
            PlayerPrefs.SetInt("firstLaunchBegin", value ? 0 : 1);
            save();
        }
    }
    public static bool firstLaunchComplete
    {
        get
        {
            return PlayerPrefs.GetInt("firstLaunchComplete", 0) == 0;
        }
        set
        {
            PlayerPrefs.SetInt("firstLaunchComplete", value ? 0 : 1);
            save();
        }
    }

    public static long firstLaunchTime
    {
        get
        {
            // With no stored value this returns MyUtils.getTime() at the moment of reading and
            // does not persist it, so callers must set it to fix a first-launch time.
            return PlayerPrefsX.GetLong("firstLaunchTime", MyUtils.getTime());
        }
        set
        {
            PlayerPrefsX.SetLong("firstLaunchTime", value);
            save();
        }
    }

    public static bool firstLaunch2Days
    {
        get
        {
            return PlayerPrefs.GetInt("firstLaunch2Days", 0) == 0;
        }
        set
        {
            PlayerPrefs.SetInt("firstLaunch2Days", value ? 0 : 1);
            save();
        }
    }
    public static bool firstLaunch7Days
    {
        get
        {
            return PlayerPrefs.GetInt("firstLaunch7Days", 0) == 0;
        }
        set
        {
            PlayerPrefs.SetInt("firstLaunch7Days", value ? 0 : 1);
            save();
        }
    }
    public static bool firstLaunch14Days
    {
        get
        {
            return PlayerPrefs.GetInt("firstLaunch14Days", 0) == 0;
        }
        set
        {
            PlayerPrefs.SetInt("firstLaunch14Days", value ? 0 : 1);
            save();
        }
    }
    public static bool firstLaunch30Days
    {
        get
        {
            return PlayerPrefs.GetInt("firstLaunch30Days", 0) == 0;
        }
        set
        {
            PlayerPrefs.SetInt("firstLaunch30Days", value ? 0 : 1);
            save();
        }
    }
    #endregion
    #region setting
    public static string language
    {
        get
        {
            return PlayerPrefs.GetString("language", string.Empty);
        }
        set
        {
            PlayerPrefs.SetString("language", value);
            save();
        }
    }    
    public static bool autoTarget
    {
        get
        {
            // The first read loads PlayerPrefs into the cached field; later reads return the cache
            // only.
            if (!instance._autoTargetIsInit)
            {
                instance._autoTargetIsInit = true;
                instance._autoTarget = PlayerPrefs.GetInt("autoTarget", 0) == 0;
            }
            return instance._autoTarget;
        }
        set
        {
            instance._autoTarget = value;
            PlayerPrefs.SetInt("autoTarget", value ? 0 : 1);
            save();
        }
    }
    public bool _autoTargetIsInit = false;
    public bool _autoTarget;

    public static bool fog
    {
        get
        {
            if (!instance._fogIsInit)
            {
                instance._fogIsInit = true;
                instance._fog = PlayerPrefs.GetInt("fog", 0) == 0;
            }
            return instance._fog;
        }
        set
        {
            instance._fog = value;
            PlayerPrefs.SetInt("fog", value ? 0 : 1);
            save();
        }
    }
    public bool _fogIsInit = false;
    public bool _fog;

    /// <summary>
    /// On first read the value is derived from the screen size and saved, so the resolution at that
    /// moment decides it for good unless it is set.
    /// </summary>
    public static int qualityLevel
    {
        get
        {
            if (!PlayerPrefs.HasKey("qualityLevel"))
            {
                PlayerPrefs.SetInt("qualityLevel", getQualityLevel());
                save();
            }
            return PlayerPrefs.GetInt("qualityLevel");
        }
        set
        {
            PlayerPrefs.SetInt("qualityLevel", value);
            save();
        }
    }

    private static int getQualityLevel()
    {
        int height = Screen.height;
        int width = Screen.width;
        
        // Both sides must be below the limits, e.g. 1280x720 misses level 0 because the width is
        // not below 1280, and lands on level 1 since 1280<1334 and 720<750; 1920x1080 gives 2.
        if (width < 1280 && height < 720)
        {
            return 0;
        }
        else if (width < 1334 && height < 750)
        {
            return 1;
        }
        else if (width < 1920 && height < 1080)
        {
            return 2;
        }
        else
        {
            return 2;
        }
    }

    /// <summary>
    /// Public static camera limits and defaults, left writable; cameraDistance uses the distance
    /// ones for its default and clamp.
    /// </summary>
    public static int DefaultCameraSesitivity = 50;

    public static int MinCameraSesitivity = 10;

    public static int MaxCameraSesitivity = 200;

    public static int DefaultCameraDistance = 800;

    public static int MinCameraDistance = 600;

    public static int MaxCameraDistance = 2000;

    public static int MaxCameraSKY = 20000;

    /// <summary>
    /// Turns on fog and automatic distance, saving each, which calls save twice.
    /// </summary>
    public static void UpdateQualityLevel()
    {
        fog = true;
        autoDistance = true;
    }

    public static int cameraSesitivity
    {
        get
        {
            // Falls back to DefaultCameraSesitivity (50) when unset, and is stored unclamped.
            return PlayerPrefs.GetInt("cameraSesitivity", DefaultCameraSesitivity);
        }
        set
        {
            PlayerPrefs.SetInt("cameraSesitivity", value);
            save();
        }
    }

    public static bool autoDistance
    {
        get
        {
            if (!instance._autoDistanceIsInit)
            {
                instance._autoDistanceIsInit = true;
                instance._autoDistance = PlayerPrefs.GetInt("autoDistance", 0) == 0;
            }
            return instance._autoDistance;
        }
        set
        {
            instance._autoDistance = value;
            PlayerPrefs.SetInt("autoDistance", value ? 0 : 1);
            save();
        }
    }

    public bool _autoDistanceIsInit = false;
    public bool _autoDistance;
    public static int cameraDistance
    {
        get
        {
            // The cached distance defaults to 800; a stored value is returned as read, with no
            // clamping.
            if (!instance._cameraDistanceIsInit)
            {
                instance._cameraDistanceIsInit = true;
                instance._cameraDistance = PlayerPrefs.GetInt("cameraDistance", DefaultCameraDistance);
            }
            return instance._cameraDistance;
        }
        set
        {
            // Only written values are clamped to 600..2000, e.g. 2500 is saved as 2000 and 300 as
            // 600.
            var clamped = Mathf.Clamp(value, MinCameraDistance, MaxCameraDistance);
            instance._cameraDistance = clamped;
            PlayerPrefs.SetInt("cameraDistance", clamped);
            save();
        }
    }
    public bool _cameraDistanceIsInit = false;
    public int _cameraDistance;
    #endregion
    #region Sound
    const float soundVolumeDefult = 1;

    public static float soundVolume
    {
        get
        {
            return PlayerPrefs.GetFloat("soundVolume", soundVolumeDefult);
        }
        set
        {
            // Reads the current value before overwriting it, e.g. changing 1 to 0 leaves
            // soundVolumeLast at 1. Together with save below, this flushes twice.
            soundVolumeLast = soundVolume;

            PlayerPrefs.SetFloat("soundVolume", value);
            save();
        }
    }

    public static float soundVolumeLast
    {
        get
        {
            return PlayerPrefs.GetFloat("soundVolumeLast", soundVolumeDefult);
        }
        set
        {
            PlayerPrefs.SetFloat("soundVolumeLast", value);
            save();
        }
    }
    
    const float musicVolumeDefult = 1;

    public static float musicVolume
    {
        get
        {
            return PlayerPrefs.GetFloat("musicVolume", musicVolumeDefult);
        }
        set
        {
            // Same ordering as soundVolume: the old music volume goes to musicVolumeLast before
            // the new one is stored.
            musicVolumeLast = musicVolume;

            PlayerPrefs.SetFloat("musicVolume", value);
            save();
        }
    }

    public static float musicVolumeLast
    {
        get
        {
            return PlayerPrefs.GetFloat("musicVolumeLast", musicVolumeDefult);
        }
        set
        {
            PlayerPrefs.SetFloat("musicVolumeLast", value);
            save();
        }
    }
    #endregion
    #region SetData
    public static void save()
    {
        PlayerPrefs.Save();
    }
    #endregion
}
