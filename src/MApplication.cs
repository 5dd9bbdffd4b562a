/*
 * A lazily built singleton that holds app-wide setup and switches. The first read of instance runs
 * the private constructor. It sets the frame rate, keeps the screen awake, resets the time scale
 * and records the screen center. It then starts analytics, purchases, language and both audio
 * volumes from the saved settings. The static pause and fullMenu share one side effect, the main
 * camera's far clip plane through SceneIsland. LoadScene sends every scene change through one
 * fixed loader scene.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;

public class MApplication
{
    private static MApplication _instance;
    /// <summary>
    /// Last name passed to LoadScene; holds "Menu" until the first call.
    /// </summary>
    public string newSceneName = "Menu";

    public Vector3 ScreenCenter;

    private MApplication()
    {       
        Application.targetFrameRate = 30;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        Time.timeScale = 1;
        // Integer division rounds odd sizes down, e.g. a 1335-pixel height gives 667; z stays 0,
        // and the values are read only once.
        ScreenCenter.y = Screen.height / 2;
        ScreenCenter.x = Screen.width / 2;

        //initial time
        Analytics.StartSession();

        MyIAP.instance.Init();

        // Initial Langauage
        Localization.instance.SetLanguage(MyGameManager.language, false);

        MySound.volume = MyGameManager.soundVolume;
        MyMusic.volume = MyGameManager.musicVolume;
        AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionHandler;
    }

    public static MApplication instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new MApplication();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Empty: calling it only forces the constructor to run through the instance getter.
    /// </summary>
    public void Init()
    {
    }

    public void OnApplicationQuit()
    {
        Analytics.EndSession();
    }

    /// <summary>
    /// Paused means Time.timeScale is exactly 0, whoever set it; true cuts the far plane to 20 and
    /// pauses sounds, false restores scale 1, the saved camera distance and the sounds.
    /// </summary>
    public static bool pause
    {
        get
        {
            return Time.timeScale == 0;
        }
        set
        {
            Time.timeScale = value ? 0 : 1;
            if (value)
            {
                SceneIsland.instance.averageFPS.SetMainCameraFarClipPlane(20);
                MySound.pauseAll();
            }
            else
            {
                SceneIsland.instance.averageFPS.SetMainCameraFarClipPlane(MyGameManager.cameraDistance);
                MySound.resumeAll();
            }
        }
    }

    private static bool _fullMenu;
    public static bool fullMenu
    {
        get
        {
            return _fullMenu;
        }
        set
        {
            _fullMenu = value;
            if (value)
            {
                SceneIsland.instance.averageFPS.SetMainCameraFarClipPlane(5);
            }
            else
            {
                SceneIsland.instance.averageFPS.SetMainCameraFarClipPlane(MyGameManager.cameraDistance);
            }
        }
    }

    /// <summary>
    /// Only the loader scene is loaded here; the requested name is just stored.
    /// </summary>
    public void LoadScene(string sceneName)
    {
        newSceneName = sceneName;
        SceneManager.LoadScene("LanchScreenInGame");
    }

    private static void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs args)
    {
        Exception e = (Exception)args.ExceptionObject;
        Console.WriteLine("MyHandler caught : " + e.Message);
        Console.WriteLine("Runtime terminating: {0}", args.IsTerminating);
    }
}
