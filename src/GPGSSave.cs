/*
 * Wraps Google Play Games saved games in a lazily created object that runs one cloud operation at
 * a time. Saving opens the named snapshot with longest-playtime conflict resolution, then commits
 * the stored bytes, play time and optional PNG cover. Loading opens the snapshot, reports its
 * cover URL, then reads and deserializes the bytes. The slot pickers show the platform's
 * saved-game UI and pass the chosen filename back. Each public method stores its inputs in
 * instance fields for the static callbacks to read, and isBusy blocks overlapping requests until
 * the final callback.
 */
using System;
using UnityEngine;
using GooglePlayGames;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

public class GPGSSave
{
    static GPGSSave _instance;

    /// <summary>
    /// saveData, saveIcon and playedTime carry a pending save from SaveToCloud to SavedGameOpened.
    /// </summary>
    public byte[] saveData = null;
    public byte[] saveIcon = null;
    public TimeSpan playedTime;
    /// <summary>
    /// Set by LoadFromCloud. It receives the deserialized save, or null when opening or reading
    /// fails.
    /// </summary>
    public Action<SaveLoad> callbackData = null;
    /// <summary>
    /// Shared by loading and both slot pickers. During a load it holds the cover-URL callback;
    /// during slot selection it holds the filename callback.
    /// </summary>
    public Action<string> callbackURL = null;
    public Action<string> callbackFileName = null;
    /// <summary>
    /// Set when an operation starts and cleared in its final callback, after a failed open or when
    /// a step throws. While it is set, new save, load and slot-selection requests return at once.
    /// </summary>
    public bool isBusy = false;

    /// <summary>
    /// Created on first access. Every static callback reads and writes state through this one
    /// object.
    /// </summary>
    public static GPGSSave instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GPGSSave();
            }
            return _instance;
        }
    }

    //Save to cloud
    public static void SaveToCloud(string filename, byte[] saveData, TimeSpan playedTime)
    {
        try
        {
            // A call made while another operation is running is dropped without any callback, so
            // this data is not saved.
            if (instance.isBusy)
                return;

            instance.isBusy = true;
            instance.saveData = saveData;
            // Clearing the icon stops a cover image from an earlier save being committed with this
            // one.
            instance.saveIcon = null;
            instance.playedTime = playedTime;

            Debug.Log("Saving progress to the cloud... " + filename);

            PlayGamesPlatform savesGameManager = (PlayGamesPlatform)Social.Active;

            // Opening is asynchronous, and SavedGameOpened continues the save. If Social.Active is
            // not a PlayGamesPlatform, the cast throws and the catch clears isBusy.
            savesGameManager.SavedGame.OpenWithAutomaticConflictResolution(filename, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, SavedGameOpened);
        }
        catch
        {
            instance.isBusy = false;
            WorldEvents.LoadfromCloudError();
        }
    }

    //Save to cloud with a cover image
    public static void SaveToCloud(string filename, byte[] saveData, byte[] saveIcon, TimeSpan playedTime)
    {
        try
        {
            if (instance.isBusy)
                return;

            instance.isBusy = true;
            instance.saveData = saveData;
            instance.saveIcon = saveIcon;
            instance.playedTime = playedTime;

            Debug.Log("Saving progress to the cloud... " + filename);

            PlayGamesPlatform savesGameManager = (PlayGamesPlatform)Social.Active;

            savesGameManager.SavedGame.OpenWithAutomaticConflictResolution(filename, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, SavedGameOpened);
        }
        catch
        {
            instance.isBusy = false;
            WorldEvents.LoadfromCloudError();
        }
    }

    //Открытие записи
    static void SavedGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        try
        {
            if (status == SavedGameRequestStatus.Success)
            {
                Debug.Log("Saving to " + game);

                SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
                // The description is the snapshot's filename followed by the local time at which
                // the update is built.
                builder = builder.WithUpdatedPlayedTime(instance.playedTime).WithUpdatedDescription(game.Filename + " at " + System.DateTime.Now);

                if (instance.saveIcon != null)
                {
                    Debug.Log("Save image of len " + instance.saveIcon.Length);
                    builder = builder.WithUpdatedPngCoverImage(instance.saveIcon);
                }
                else
                {
                    Debug.Log("No image avail");
                }

                Debug.Log("Data size " + instance.saveData.Length);
                SavedGameMetadataUpdate updatedMetadata = builder.Build();
                PlayGamesPlatform savesGameManager = (PlayGamesPlatform)Social.Active;
                // isBusy stays set until SavedGameWritten reports the result.
                savesGameManager.SavedGame.CommitUpdate(game, updatedMetadata, instance.saveData, SavedGameWritten);
            }
            else
            {
                // A failed open ends the save here with only a log entry; no error event is
                // raised.
                instance.isBusy = false;
                Debug.LogWarning("Error opening game: " + status);
            }
        }
        catch
        {
            instance.isBusy = false;
            WorldEvents.LoadfromCloudError();
        }
    }

    //Результат записи
    static void SavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        try
        {
            // Cleared before anything that could throw, so later requests are accepted even if
            // logging fails.
            instance.isBusy = false;
            if (status == SavedGameRequestStatus.Success)
            {
                Debug.Log("Game " + game.Description + " written");
            }
            else
            {
                Debug.LogWarning("Error saving game: " + status);
            }
        }
        catch
        {
            WorldEvents.LoadfromCloudError();
        }
    }	

    //Load from cloud
    public static void LoadFromCloud(string saveName, Action<SaveLoad> callbackData, Action<string> callbackURL)
    {
        try
        {
            if (instance.isBusy)
                return;

            instance.isBusy = true;

            instance.callbackData = callbackData;
            instance.callbackURL = callbackURL;

            PlayGamesPlatform savesGameManager = (PlayGamesPlatform)Social.Active;

            // LoadGameOpened continues the load, and isBusy stays set across both asynchronous
            // steps.
            savesGameManager.SavedGame.OpenWithAutomaticConflictResolution(saveName, DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, LoadGameOpened);
        }
        catch
        {
            instance.isBusy = false;
            WorldEvents.LoadfromCloudError();
        }
    }

    //Save select panel
    public static void SelectSlotToSave(Action<string> callbackFileName)
    {
        try
        {
            if (instance.isBusy)
                return;

            instance.isBusy = true;

            MyAppodeal.SetShow(true);

            instance.callbackURL = callbackFileName;

            PlayGamesPlatform savesGameManager = (PlayGamesPlatform)Social.Active;

            // The arguments are the title, at most 4 snapshots shown, creating a new save allowed,
            // and deleting allowed.
            savesGameManager.SavedGame.ShowSelectSavedGameUI(Localization.GetText("#SelectSlotToSave"), 4, true, true, SavedGameSelected);
        }
        catch
        {
            instance.isBusy = false;
            WorldEvents.LoadfromCloudError();
        }
    }

    //Load select panel
    public static void SelectSlotToLoad(Action<string> callbackFileName)
    {
        try
        {
            if (instance.isBusy)
                return;
            
            // Cleared by LoadGameSelected when the picker closes.
            instance.isBusy = true;

            MyAppodeal.SetShow(true);

            instance.callbackURL = callbackFileName;

            PlayGamesPlatform savesGameManager = (PlayGamesPlatform)Social.Active;

            // Same picker as for saving, but with creating a new save disabled.
            savesGameManager.SavedGame.ShowSelectSavedGameUI(Localization.GetText("#SelectSlotFromLoad"), 4, false, true, LoadGameSelected);
        }
        catch
        {
            instance.isBusy = false;
            WorldEvents.LoadfromCloudError();
        }
    }

    //Если выбрали слот для сохранения 
    static void SavedGameSelected(SelectUIStatus status, ISavedGameMetadata game)
    {
        try
        {
            instance.isBusy = false;
            if (status == SelectUIStatus.SavedGameSelected)
            {
                var fileName = game.Filename;

                if (string.IsNullOrEmpty(fileName))
                {
                    // When the selection has no filename, a name is built from the current slot's
                    // name, an underscore and a date-time string.
                    fileName = SaveController.GetSlotName(SaveController.CurrentSlot) + "_" + SaveController.GetDataTimeToString();
                }

                instance.callbackURL(fileName);
            }
            else
            {
                Debug.LogWarning("Error selecting save game: " + status);
                // On cancel or error the callback gets null, so callers must handle a null
                // filename.
                instance.callbackURL(null);
            }
        }
        catch
        {
            WorldEvents.LoadfromCloudError();
        }
    }

    //Если выбрали слот для загрузки 
    public static void LoadGameSelected(SelectUIStatus status, ISavedGameMetadata game)
    {
        try
        {
            instance.isBusy = false;
            if (status == SelectUIStatus.SavedGameSelected)
            {
                instance.callbackURL(game.Filename);
            }
            else
            {
                Debug.LogWarning("Error selecting save game: " + status);
                instance.callbackURL(null);
            }
        }
        catch
        {
            WorldEvents.LoadfromCloudError();
        }
    }

    //Открытие загрузки
    static void LoadGameOpened(SavedGameRequestStatus status, ISavedGameMetadata game)
    {
        try
        {
            if (status == SavedGameRequestStatus.Success)
            {
                // The cover URL is reported before the data is read. The data arrives later
                // through LoadGameLoaded.
                instance.callbackURL(game.CoverImageURL);

                PlayGamesPlatform savesGameManager = (PlayGamesPlatform)Social.Active;
                savesGameManager.SavedGame.ReadBinaryData(game, LoadGameLoaded);
            }
            else
            {
                // A failed open passes null to both callbacks and ends the operation.
                instance.isBusy = false;
                instance.callbackData(null);
                instance.callbackURL(null);

                Debug.LogWarning("Error opening game: " + status);
            }
        }
        catch
        {
            instance.isBusy = false;
            WorldEvents.LoadfromCloudError();
        }
    }

    //Результат загрузки
    static void LoadGameLoaded(SavedGameRequestStatus status, byte[] data)
    {
        try
        {
            instance.isBusy = false;
            if (status == SavedGameRequestStatus.Success)
            {
                // If deserialization throws, callbackData is not called, and only
                // LoadfromCloudError is raised; isBusy is already false.
                instance.callbackData(SaveController.ByteArrayObjectTo(data));
            }
            else
            {
                Debug.LogWarning("Error reading game: " + status);
                instance.callbackData(null);
            }
        }
        catch
        {
            WorldEvents.LoadfromCloudError();
        }
    }
}
