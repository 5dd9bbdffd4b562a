/*
 * Persists SaveLoad game state to per-slot binary files under Application.persistentDataPath and,
 * when asked, to Google Play cloud saves. Save serializes with BinaryFormatter on the calling
 * thread. A background thread then writes the bytes to a shared temp file, and MoveTempSave checks
 * that the temp file deserializes before it rotates the slot's current file to its Old copy and
 * moves the temp file into place. Both file steps hold the static _lock, and error popups are
 * queued through DoOnMainThread. Cloud calls first require GPGS authentication and a Google Play
 * build; otherwise they report null and start a login. The active slot number is cached in statics
 * and backed by PlayerPrefs, with separate keys for low quality and normal modes.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Timers;
using Survival.Building;
using Survival.Data;
using UnityEngine;

public class SaveController
{
    private const string SAVE_PREFIX = "Save";

    /// <summary>
    /// Gates the extra MyDebug logging of file and cloud targets in Save.
    /// </summary>
    private static bool isDebug = false;

    /// <summary>
    /// -1 means not yet read from PlayerPrefs. While the stored key is also missing, the getters
    /// read PlayerPrefs again on every access, because the default they pass is -1 as well.
    /// </summary>
    private static int _currentSlot = -1;

    /// <summary>
    /// Uses the same -1 convention as _currentSlot, for the "CurrentPixelSlot" key used when
    /// QualityManager.isLow is set.
    /// </summary>
    private static int _currentPixelSlot = -1;

    /// <summary>
    /// Serializes the temp-file write and the rename step across concurrent save threads.
    /// MoveTempSave takes it again while Save's thread already holds it, which C# lock allows
    /// because Monitor is reentrant.
    /// </summary>
    private static object _lock = new object();

    /// <summary>
    /// Routes to the pixel slot or the normal slot by QualityManager.isLow, so changing quality
    /// between a set and a get reads a different slot. The setter writes PlayerPrefs and flushes it
    /// at once with PlayerPrefs.Save.
    /// </summary>
    public static int CurrentSlot
    {
        get
        {
            if (QualityManager.isLow)
            {
                if (_currentPixelSlot == -1)
                {
                    _currentPixelSlot = PlayerPrefs.GetInt("CurrentPixelSlot", -1);
                }

                return _currentPixelSlot;
            }
            else
            {
                if (_currentSlot == -1)
                {
                    _currentSlot = PlayerPrefs.GetInt("CurrentSlot", -1);
                }

                return _currentSlot;
            }
        }

        set
        {
            if (QualityManager.isLow)
            {
                _currentPixelSlot = value;
                PlayerPrefs.SetInt("CurrentPixelSlot", _currentPixelSlot);
                PlayerPrefs.Save();
            }
            else
            {
                _currentSlot = value;
                PlayerPrefs.SetInt("CurrentSlot", _currentSlot);
                PlayerPrefs.Save();
            }
        }
    }

    /// <summary>
    /// Reads the low-quality slot regardless of the current quality setting. There is no setter, so
    /// it changes only through CurrentSlot while isLow is set.
    /// </summary>
    public static int CurrentPixelSlot
    {
        get
        {
            if (_currentPixelSlot == -1)
            {
                _currentPixelSlot = PlayerPrefs.GetInt("CurrentPixelSlot", -1);
            }

            return _currentPixelSlot;
        }
    }

    /// <summary>
    /// Normal-mode counterpart of CurrentPixelSlot, also unaffected by QualityManager.isLow.
    /// </summary>
    public static int CurrentNormalSlot
    {
        get
        {
            if (_currentSlot == -1)
            {
                _currentSlot = PlayerPrefs.GetInt("CurrentSlot", -1);
            }

            return _currentSlot;
        }
    }

    /// <summary>
    /// A null data returns before anything is written or shown. The toast appears as soon as the
    /// thread starts, before the file write finishes; a later write failure is reported separately
    /// by SaveByte or MoveTempSave.
    /// </summary>
    public static void Save(int selectSlot, SaveLoad data, bool onCloud = false)
    {
        if (data == null)
        {
            return;
        }

        string pathData = GetPathData(selectSlot);
        string pathPNG = GetPathPNG(selectSlot);
        string pathOldData = GetPathOldData(selectSlot);
        if (isDebug)
        {
            MyDebug.Log("Save to data :" + pathData);
            MyDebug.Log("Save to png :" + pathPNG);
        }

        // Serialized here on the calling thread, so the background write and the cloud upload both
        // use these same bytes.
        byte[] saveData = ObjectToByteArray(data);
        // Every slot uses this one temp file, <persistentDataPath>/tempSaveSlot.bin.
        string tempSavePath = string.Format("{0}/{1}.bin", Application.persistentDataPath, "tempSaveSlot");

        // The write runs under the lock too: saves to any slot share the one temp path.
        Thread saveThread = new Thread(() =>
                                {
                                    lock (_lock)
                                    {
                                        SaveByte(saveData, tempSavePath);
                                        MoveTempSave(tempSavePath, pathData, pathOldData);
                                    }
                                })
                                {
                                    // Marked as a background thread so a pending write does not
                                    // keep the process running on exit.
                                    IsBackground = true
                                };
        saveThread.Start();
        PushController.ToastNotification(Localization.GetText("#GameSaved"));
        if (onCloud)
        {
            UnityEngine.Debug.Log("CloudSave");
            // Runs later on the main thread, where the authentication check, the WWW read and the
            // GPGS upload all happen.
            DoOnMainThread.AddAction(() =>
                                {
                                    if (GPGSLogin.authenticated && BuildSettings.Market == Market.GooglePlayStore)
                                    {
                                        var cloudFileName = GetCloudFileName(selectSlot);
                                        UnityEngine.Debug.Log("cloudFileName: " + cloudFileName);
                                        if (isDebug)
                                        {
                                            MyDebug.Log("Save to cloud :" + cloudFileName);
                                        }

                                        // GetCloudFileName returns an empty string when
                                        // SetCloudFileName never stored a name for this slot, and
                                        // in that case nothing is uploaded.
                                        if (cloudFileName != string.Empty)
                                        {                                            
                                            var path = Application.streamingAssetsPath + "/logo_cloud.png";
                                            var request = new WWW(path);
                                            // Spins until the WWW request completes, blocking the
                                            // main thread meanwhile, so the logo bytes are ready
                                            // to pass to SaveToCloud as the save's image.
                                            while (!request.isDone)
                                            ;
                                            var texture = request.bytes;
                                            // GetStatisticTime supplies the played time, read here
                                            // as seconds, that the cloud save records.
                                            TimeSpan time = TimeSpan.FromSeconds(data.GetStatisticTime());
                                            GPGSSave.SaveToCloud(cloudFileName, saveData, texture, time);                                            
                                        }
                                    }
                                });
        }
        else
        {
            UnityEngine.Debug.Log("NonCloudSave");
        }
    }

    /// <summary>
    /// Returns false, with data null, when the slot file is missing or empty, or when
    /// BinaryFormatter fails with a SerializationException.
    /// </summary>
    public static bool LoadFromDisk(int selectSlot, out SaveLoad data)
    {
        string pathData = GetPathData(selectSlot);
        byte[] loadData = LoadByte(pathData);
        data = ByteArrayObjectTo(loadData);
        return data != null;
    }

    /// <summary>
    /// Reads the previous save that MoveTempSave rotated aside (for example Save1Old.bin for slot
    /// 1), with the same false-and-null result on failure.
    /// </summary>
    public static bool LoadFromDiskOld(int selectSlot, out SaveLoad data)
    {
        string pathData = GetPathOldData(selectSlot);
        byte[] loadData = LoadByte(pathData);
        data = ByteArrayObjectTo(loadData);
        return data != null;
    }


    /// <summary>
    /// If the player is not signed in or the build is not for Google Play, both callbacks are
    /// invoked at once with null and a login starts, so callers must handle null. Otherwise the
    /// cloud file name stored for the slot is passed to GPGSSave.
    /// </summary>
    public static void LoadFromCloud(int selectSlot, Action<SaveLoad> callbackData, Action<string> callbackURL)
    {
        if (!GPGSLogin.authenticated || BuildSettings.Market != Market.GooglePlayStore)
        {
            callbackData(null);
            callbackURL(null);
            GPGSLogin.Login();
            return;
        }

        var cloudFileName = GetCloudFileName(selectSlot);
        GPGSSave.LoadFromCloud(cloudFileName, callbackData, callbackURL);
    }

    /// <summary>
    /// Same guard as LoadFromCloud: it passes null to the callback and starts a login, or else
    /// opens GPGSSave's slot picker for saving.
    /// </summary>
    public static void SelectSlotToSave(Action<string> callbackFileName)
    {
        if (!GPGSLogin.authenticated || BuildSettings.Market != Market.GooglePlayStore)
        {
            callbackFileName(null);
            GPGSLogin.Login();
            return;
        }

        GPGSSave.SelectSlotToSave(callbackFileName);
    }

    /// <summary>
    /// Loading counterpart of SelectSlotToSave, with the same guard.
    /// </summary>
    public static void SelectSlotToLoad(Action<string> callbackFileName)
    {
        if (!GPGSLogin.authenticated || BuildSettings.Market != Market.GooglePlayStore)
        {
            callbackFileName(null);
            GPGSLogin.Login();
            return;
        }

        GPGSSave.SelectSlotToLoad(callbackFileName);
    }

    /// <summary>
    /// Deserializes the temp file as a check before using it; a file that SaveByte failed to write
    /// fully, or at all, gives null here. On success the existing slot file becomes the Old copy,
    /// so at most one previous save is kept, and the temp file is renamed into place. On failure
    /// the temp file is removed and the slot files are left untouched.
    /// </summary>
    private static void MoveTempSave(string tempSavePath, string pathData, string pathOldData)
    {
        lock (_lock)
        {            
            var saveData = LoadByte(tempSavePath);
            var loadSave = ByteArrayObjectTo(saveData);
            if (loadSave != null)
            {                
                if (File.Exists(pathData))
                {
                    // File.Move throws when the target exists, so the earlier Old copy is removed
                    // first; File.Delete does nothing for a missing file.
                    File.Delete(pathOldData);
                    File.Move(pathData, pathOldData);
                }

                // Clears the target for the same File.Move reason when the slot had no file to
                // rotate.
                File.Delete(pathData);
                File.Move(tempSavePath, pathData);
            }
            else
            {
                File.Delete(tempSavePath);
                DoOnMainThread.AddAction(() => { WorldEvents.BigSystemMsg(Localization.GetText("#FileSaveErrorMessage")); });   
            }
        }        
    }

    private static bool IsOldDataExists()
    {
        string pathData = GetPathOldData(CurrentSlot);
        return File.Exists(pathData);
    }

    /// <summary>
    /// FileMode.Create creates or truncates the file. Any exception is swallowed: a popup is queued
    /// for the main thread, and WorldEvents.SaveToDiskError is called on the current thread, which
    /// is the background save thread when called from Save.
    /// </summary>
    public static void SaveByte(byte[] data, string path)
    {
        try
        {
            using(FileStream file = new FileStream(path, FileMode.Create))
            {
                BinaryWriter writer = new BinaryWriter(file);
                writer.Write(data);
                writer.Close();
            }
        }
        catch
        {
            DoOnMainThread.AddAction(() => {WorldEvents.BigSystemMsg(Localization.GetText("#FileSaveErrorMessage")); } );

            WorldEvents.SaveToDiskError();
        }
    }

    /// <summary>
    /// Returns null for a missing file, which ByteArrayObjectTo also turns into null, so callers
    /// see a single failure value.
    /// </summary>
    public static byte[] LoadByte(string path)
    {
        if (!File.Exists(path))
        {
            return null;
        }

        return File.ReadAllBytes(path);
    }

    //Превращение класса в массив байт
    private static byte[] ObjectToByteArray(SaveLoad data)
    {
        if (data == null)
        {
            return null;
        }

        // The output can be read back only by BinaryFormatter into the same serializable types, as
        // ByteArrayObjectTo does.
        BinaryFormatter formatter = new BinaryFormatter();

        using (MemoryStream stream = new MemoryStream())
        {
            formatter.Serialize(stream, data);
            return stream.ToArray();
        }
    }

    /// <summary>
    /// Encodes at JPG quality 50 on Unity's 1–100 scale; a null texture yields null.
    /// </summary>
    private static byte[] TexToByteArraJPG(Texture2D icon)
    {
        return icon == null ? null : icon.EncodeToJPG(50);
    }

    private static byte[] TexToByteArraPNG(Texture2D icon)
    {
        return icon == null ? null : icon.EncodeToPNG();
    }

    //Превращение массива байтов в класс
    public static SaveLoad ByteArrayObjectTo(byte[] arrBytes)
    {
        // Null or zero-length input gives null without touching the formatter, which covers a
        // missing file from LoadByte.
        if (arrBytes == null || arrBytes.Length == 0)
        {
            return null;
        }

        MemoryStream memStream = new MemoryStream();
        BinaryFormatter binForm = new BinaryFormatter();
        memStream.Write(arrBytes, 0, arrBytes.Length);
        memStream.Seek(0, SeekOrigin.Begin);
        SaveLoad data = null;
        try
        {
            // Only SerializationException is caught and logged. A stream whose root object is
            // another type throws InvalidCastException from the cast, and that propagates.
            data = (SaveLoad)binForm.Deserialize(memStream);
        }
        catch (System.Runtime.Serialization.SerializationException exception)
        {
            Debug.Log(exception.ToString());
        }

        return data;
    }

    /// <summary>
    /// The texture's starting size does not matter, since Texture2D.LoadImage resizes it to the
    /// decoded PNG or JPG. The sprite covers the whole image with its pivot at the centre.
    /// </summary>
    public static Sprite ByteToSprite(byte[] data)
    {
        if (data == null)
        {
            return null;
        }

        Texture2D texture = new Texture2D(Screen.width, Screen.height);
        texture.LoadImage(data);
        var sprite = Sprite.Create(
                                texture,
                                new Rect(0, 0, texture.width, texture.height),
                                new Vector2(0.5f, 0.5f));
        return sprite;
    }

    /// <summary>
    /// Slot 2 gives "Save2", the stem for every local file of that slot.
    /// </summary>
    public static string GetSlotName(int selectSlot)
    {
        return string.Format("{0}{1}", SAVE_PREFIX, selectSlot);
    }

    /// <summary>
    /// Slot 2 gives "&lt;persistentDataPath&gt;/Save2.bin".
    /// </summary>
    public static string GetPathData(int selectSlot)
    {
        return string.Format("{0}/{1}.bin", Application.persistentDataPath, GetSlotName(selectSlot));
    }

    /// <summary>
    /// Slot 2 gives "&lt;persistentDataPath&gt;/Save2Old.bin", the copy kept by MoveTempSave.
    /// </summary>
    public static string GetPathOldData(int selectSlot)
    {
        return string.Format("{0}/{1}Old.bin", Application.persistentDataPath, GetSlotName(selectSlot));
    }

    /// <summary>
    /// Slot 2 gives "&lt;persistentDataPath&gt;/Save2_Screen.png".
    /// </summary>
    public static string GetPathPNG(int selectSlot)
    {
        return string.Format("{0}/{1}_Screen.png", Application.persistentDataPath, GetSlotName(selectSlot));
    }

    /// <summary>
    /// The key is "CloudFileName_" plus the slot, e.g. "CloudFileName_2"; an unset key returns an
    /// empty string.
    /// </summary>
    public static string GetCloudFileName(int selectSlot)
    {
        return PlayerPrefs.GetString("CloudFileName_" + selectSlot);
    }

    /// <summary>
    /// Flushes PlayerPrefs at once so the name that Save and LoadFromCloud read for this slot
    /// persists.
    /// </summary>
    public static void SetCloudFileName(int selectSlot, string fileName)
    {
        MyDebug.Log("SetCloudFileName " + selectSlot + " " + fileName);
        PlayerPrefs.SetString("CloudFileName_" + selectSlot, fileName);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Formats with the current culture's default DateTime pattern, then turns spaces into
    /// underscores and slashes and colons into dots, leaving none of those three characters.
    /// </summary>
    public static string GetDataTimeToString()
    {
        string timeString = DateTime.Now.ToString();
        timeString = timeString.Replace(' ', '_');
        timeString = timeString.Replace('/', '.');
        timeString = timeString.Replace(':', '.');
        return timeString;
    }

    /// <summary>
    /// Deletes the main .bin and the _Screen.png for slots 0, 1 and 2. Old copies, the temp file
    /// and PlayerPrefs entries stay.
    /// </summary>
    public static void Clear()
    {
        for (int i = 0; i < 3; i++)
        {
            string path = GetPathData(i);
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            path = GetPathPNG(i);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
