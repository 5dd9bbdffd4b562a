/*
 * Saves, loads, starts and respawns a single-player session by driving the player singleton, the
 * resource and animal spawners, the world-cell loader and several HUD panels in a fixed order.
 * Saving copies the live player and pet transforms into the player record before it is written.
 * Loading and new game both clear the current state first (unequip, pet, spawners showing
 * despawned objects), then rebuild it and finish with a cell update and a teleport event. Respawn
 * moves the player to the bed or the default spawn point, and on HARD difficulty also strips
 * non-equipped items. Screenshots are captured from a dedicated camera in a coroutine.
 */
using System.Collections;
using System.IO;
using BelnoFen.Game.Utility.WorldCell;
using Survival.Incendent;
using UnityEngine;

public class SaveManager : MonoBehaviour
{
    public WorldToCellLoad cellLoader;
    public SpawnResourceController spawnResourceController;
    public SpawnAnimalController spawnAnimalController;
    /// <summary>
    /// True while a screenshot coroutine is capturing; a call that starts while it is set does
    /// nothing and never invokes its callback.
    /// </summary>
    private bool isSaveScreanShot;
    /// <summary>
    /// Callback kept for the current SaveGame call; it runs once after the player record is saved
    /// and is then cleared, so a later save without a callback does not fire it again.
    /// </summary>
    private System.Action AfterSave;
    private AutoSave autoSave;

    private void Awake()
    {
        // Taken from the same GameObject; LoadGame and NewGame both call its Load, so an AutoSave
        // component must sit beside this one.
        autoSave = GetComponent<AutoSave>();
    }

    public void SaveOffers()
    {
        Survival.Interface.Game.Offer.OfferChecker.Instance.SaveAllOffers();
    }

    public void SavePets()
    {
    }

    public void SaveGame(System.Action afterSave = null, bool onCloud = false)
    {
        if (afterSave != null) AfterSave = afterSave;

        // The pet transform is copied only once the pet is initialised, so a save without a pet
        // keeps whatever pet position was last stored.
        if (MyPlayer.instance.pet.IsInit)
        {
            MyPlayer.instance.pet.position = SceneIsland.instance.tameManager.Pet.transform.position;
            MyPlayer.instance.pet.rotation = SceneIsland.instance.tameManager.Pet.transform.rotation;
        }

        // Position and rotation are written into the player record right before Save so the file
        // holds where the player stands now.
        MyPlayer.instance.savePosition = UserControlPerson.instance.position;
        MyPlayer.instance.saveRotation = UserControlPerson.instance.rotation;

        MyPlayer.instance.Save(onCloud);

        if (AfterSave != null)
        {
            AfterSave();
            AfterSave = null;
        }

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Tries the current save format first, then the older one, and the first that reads is applied
    /// through LoadGame(ref). If both fail but an old-format file exists, an error message is
    /// queued to run on the main thread and false is returned; with no file at all it returns false
    /// silently.
    /// </summary>
    public bool LoadGame(int slot)
    {
        SaveLoad data = new SaveLoad();
        if (SaveController.LoadFromDisk(slot, out data))
        {
            LoadGame(ref data);
            return true;
        }

        if (SaveController.LoadFromDiskOld(slot, out data))
        {
            LoadGame(ref data);
            return true;
        }

        if (File.Exists(SaveController.GetPathOldData(slot)))//сохран есть но его не получилось считать
        {
            DoOnMainThread.AddAction(() =>
            {
                WorldEvents.BigSystemMsg(Localization.GetText("#FileLoadErrorMessage"));
            });
        }

        return false;
    }

    /// <summary>
    /// Runs the same two read attempts and error message as LoadGame(int) but never applies the
    /// data, so it only reports whether the slot can be read.
    /// </summary>
    public bool LoadGameInMenu(int slot)
    {
        SaveLoad data = new SaveLoad();
        if (SaveController.LoadFromDisk(slot, out data))
        {
            return true;
        }

        if (SaveController.LoadFromDiskOld(slot, out data))
        {
            return true;
        }

        if (File.Exists(SaveController.GetPathOldData(slot)))//сохран есть но его не получилось считать
        {
            DoOnMainThread.AddAction(() =>
            {
                WorldEvents.BigSystemMsg(Localization.GetText("#FileLoadErrorMessage"));
            });
        }

        return false;
    }

    /// <summary>
    /// Applies a loaded save: current equipment and pet are closed out and the spawners show their
    /// despawned objects before the player record is overwritten, so nothing from the previous
    /// session stays active.
    /// </summary>
    public void LoadGame(ref SaveLoad data)
    {
        QualityManager.isLow = data.IsPixelMod;

        MyPlayer.instance.UnEquipAll();
        MyPlayer.instance.pet.PetDieClose();

        spawnResourceController.ShowDespawed();
        spawnAnimalController.ShowDespawed();

        SceneController.instance.panelInteraction.OnGroundEnter();
        SceneController.instance.UnderwaterPanel.Hide();

        // The tutorial step and the player position are set after Load so they come from the
        // loaded record, not the old one.
        MyPlayer.instance.Load(ref data);
        SceneTutorial.instance.tutorialController.LoadStep();

        UserControlPerson.instance.SetPosition(MyPlayer.instance.savePosition, MyPlayer.instance.saveRotation);

        // Quick inventory and spawners reload only after the player state is in place; the cell
        // update and teleport event come last so the world around the new position is refreshed.
        SceneController.instance.panelInventoryFast.Load();
        spawnResourceController.Load();
        spawnAnimalController.Load();

        autoSave.Load();
        cellLoader.UpdateCells();
        WorldEvents.PlayerTP();

        // Riding is restored through the saddle button handler once the player already stands at
        // the loaded position.
        if (MyPlayer.instance.pet.isRiding)
        {
            SceneController.instance.panelInteractionTame.BtnSaddleClick();
        }
    }

    public void BtnResurrectClick()
    {
        bool videoIsShow = MyAppodeal.showRewardedVideo("Resurrect");
        if (videoIsShow)
        {
        }
        else
        {
            WorldEvents.VideoNotLoad();
        }
    }

    /// <summary>
    /// On HARD the pet dies and everything not equipped is dropped and deleted before respawn, then
    /// the post-resurrect panel is shown; other difficulties keep the inventory and pet.
    /// </summary>
    public void BtnMoveToBedClick()
    {
        if (MyPlayer.instance.difficult.difficult == Difficult.HARD)
        {
            MyPlayer.instance.pet.PetDie();
            SceneController.instance.panelInteractionTame.PetDie();

            MyPlayer.instance.DropNotEqip();//выкидываем всё из инвентаря кроме оружия/брони
            MyPlayer.instance.DeleteNotEqip();
            SceneController.instance.panelInventoryFast.Load();

            SceneController.instance.panelAfterResurrect.Show();
        }

        // The death position must be read before SetPlayerOnBedPosition moves the player,
        // otherwise the bed position would be stored instead.
        MyPlayer.instance.diePosition = UserControlPerson.instance.position;

        SetPlayerOnBedPosition();
        MyPlayer.instance.Resurrect();

        SceneController.instance.panelDie.Hide();
        cellLoader.UpdateCells();
    }

    public void SetPlayerOnBedPosition()
    {
        SceneOption.instance.panelOption.Hide();
        if (MyPlayer.instance.pet.isRiding)
        {
            SceneController.instance.panelInteractionTame.BtnUnSaddleClick();
        }

        // A bed position of exactly Vector3.zero counts as no bed, so the default spawn point and
        // rotation are used; a bed placed exactly at the origin also takes this branch.
        if (MyPlayer.instance.bedPosition == Vector3.zero)
        {
            UserControlPerson.instance.position = GetSpawnPoint.GetPoint();
            UserControlPerson.instance.rotation = Quaternion.Euler(GetSpawnPoint.GetRotation());
        }
        else
        {
            UserControlPerson.instance.position = MyPlayer.instance.bedPosition;
            UserControlPerson.instance.rotation = Quaternion.Euler(Vector3.zero);
        }

        SceneController.instance.panelInteraction.OnGroundEnter();
        SceneController.instance.UnderwaterPanel.Hide();

        // Water flags and water line are reset so swim or underwater state from where the player
        // was does not carry over to the new position.
        UserControlPerson.instance.m_Character.inWater = false;
        UserControlPerson.instance.m_Character.onWater = false;
        UserControlPerson.instance.m_Character._waterLine = 0;

        WorldEvents.PlayerTP();
    }

    public void SetThirdPerson()
    {
        UserControlPerson.instance.SetAnimator(false);
    }

    /// <summary>
    /// Resets to a fresh game in the same clear-then-rebuild order as LoadGame(ref), placing the
    /// player at the default spawn point and resetting the tutorial.
    /// </summary>
    public void NewGame()
    {
        MyPlayer.instance.Clear();
        MyPlayer.instance.UnEquipAll();
        MyPlayer.instance.pet.PetDie();

        spawnResourceController.ShowDespawed();
        spawnAnimalController.ShowDespawed();

        MyPlayer.instance.NewGame();

        UserControlPerson.instance.SetPosition(GetSpawnPoint.GetPoint(), Quaternion.Euler(GetSpawnPoint.GetRotation()));

        SceneController.instance.panelInteraction.OnGroundEnter();
        SceneController.instance.UnderwaterPanel.Hide();

        SceneController.instance.panelInventoryFast.Load();

        spawnResourceController.Load();
        spawnAnimalController.Load();

        SceneTutorial.instance.tutorialController.ResetStep();

        // FindObjectOfType returns null when no TOD_Weather is in the scene, and Init would then
        // throw, so one must be present.
        TOD_Weather weatherManager = FindObjectOfType<TOD_Weather>();
        weatherManager.Init();
        // The fresh state is saved at once with onCloud set, before the auto-save is reloaded and
        // the slot's incident lists are cleared.
        SaveGame(onCloud: true);

        autoSave.Load();
        AtomicActionChecker.Instance.ClearLog(SaveController.CurrentSlot);

        SceneQuest.Instance.MenuQuest.StartMenuShakeAnimation();
        // Incident lists are indexed by save slot; only the current slot's started, completed and
        // failed entries are cleared.
        ParseObjects.instance.CurrentUserIncendents.Started[SaveController.CurrentSlot].Clear();
        ParseObjects.instance.CurrentUserIncendents.Completed[SaveController.CurrentSlot].Clear();
        ParseObjects.instance.CurrentUserIncendents.Failed[SaveController.CurrentSlot].Clear();
        ParseObjects.instance.incendent = null;

        UserControlPerson.instance.m_Character.inWater = false;
        UserControlPerson.instance.m_Character.onWater = false;
        UserControlPerson.instance.m_Character._waterLine = 0;

        cellLoader.UpdateCells();
        WorldEvents.PlayerTP();
    }

    /// <summary>
    /// Coroutine that renders the screenshot camera into a screen-sized render texture at end of
    /// frame and passes a Texture2D to callback. A resize of 1 returns the full-resolution capture;
    /// other values return the mip level of that number. The texture handed over is destroyed as
    /// soon as the callback returns, so it must be used or copied inside it.
    /// </summary>
    public IEnumerator TakeScreanShot(System.Action<Texture2D> callback, int resize = 2)
    {
        if (!isSaveScreanShot)
        {
            isSaveScreanShot = true;
            // Waits for the end of frame so the capture happens after the frame's rendering.
            yield return new WaitForEndOfFrame();

            int width = Screen.width;
            int height = Screen.height;
            RenderTexture rt = new RenderTexture(width, height, 24, RenderTextureFormat.ARGB32);

            Camera cam = SceneIsland.instance.CameraScreenShot;
            cam.gameObject.SetActive(true);
            cam.targetTexture = rt;
            cam.Render();
            cam.Render();
            // ReadPixels reads from the active render texture, so rt must be active here.
            RenderTexture.active = rt;

            // Created with a mip chain; Apply below rebuilds the mips, which the resize path reads
            // through GetPixels(resize).
            Texture2D TextureScreanShot = new Texture2D(width, height, TextureFormat.RGB24, true);
            TextureScreanShot.ReadPixels(new Rect(0, 0, width, height), 0, 0, false);
            TextureScreanShot.Apply();

            // Camera target and active render texture are cleared before rt is destroyed so
            // nothing keeps pointing at it.
            cam.gameObject.SetActive(false);
            cam.targetTexture = null;
            RenderTexture.active = null;
            Destroy(rt);

            if (resize == 1)
            {
                // The flag is cleared before the callback, so the callback itself may start
                // another capture.
                isSaveScreanShot = false;
                callback(TextureScreanShot);
                Destroy(TextureScreanShot);
            }
            else
            {
                // Output size is divided by 2 to the power resize, which is what GetPixels(resize)
                // returns for mip level resize. Example: 1920x1080 with resize 2 gives mip 2 at
                // 480x270.
                int h = TextureScreanShot.height >> resize;
                int w = TextureScreanShot.width >> resize;
                Texture2D texturePhotoPrev = new Texture2D(w, h, TextureFormat.RGB24, false);        // создаем текстуру 
                // GetPixels(resize) returns exactly w by h pixels for that mip level, matching the
                // size of the new texture.
                texturePhotoPrev.SetPixels(TextureScreanShot.GetPixels(resize));              // задаем пиксели текстуры
                texturePhotoPrev.Apply();
                isSaveScreanShot = false;
                callback(texturePhotoPrev);
                Destroy(texturePhotoPrev);
                Destroy(TextureScreanShot);
            }
        }
    }
}
