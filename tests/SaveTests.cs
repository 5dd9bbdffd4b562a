/*
 * Checks saving and loading through SaveManager and SaveController. Scene builds the island parts
 * the save jobs reach and adds the SaveManager and its AutoSave on one object, activating it only
 * after both are wired. It then loads the cells around the player once and sets up the drop box
 * prefab. Saves are written on a background thread, so each test waits on WaitFor before it reads
 * or loads. Filled gives the player known items, a pet, HARD difficulty, a death count and a
 * position, which the tests compare after a load, a death or a new game.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BelnoFen.Game.Utility.WorldCell;
using Survival.Building;
using UnityEngine;
using Xunit;

public class SaveTests
{
    /// <summary>The scene parts the save jobs reach; the save manager shares its object with the autosave.</summary>
    private static SaveManager Scene()
    {
        var all = TestScene.Build(typeof(SceneIsland), typeof(UserControlPerson), typeof(ThirdPersonCharacter), typeof(SceneController), typeof(SceneOption),
            typeof(SpawnBuildingController), typeof(SpawnResourceController), typeof(SpawnAnimalController), typeof(WorldToCellLoad), typeof(SceneTutorial),
            typeof(TOD_Weather), typeof(Survival.Incendent.AtomicActionChecker), typeof(SceneQuest), typeof(DropItems));
        var saves = new GameObject("SaveManager");
        // The object stays inactive until the manager is wired and handed to the autosave.
        saves.SetActive(false);
        var manager = saves.AddComponent<SaveManager>();
        SceneBuilder.Wire(manager, saves.transform, 0);
        saves.AddComponent<AutoSave>().saveManager = manager;
        saves.SetActive(true);
        var cells = all.Get<WorldToCellLoad>();
        // The streamer follows the player and loads its cells once through a direct WorldCellLoad
        // call.
        cells.TargetPoint = UserControlPerson.instance.transform;
        Engine.Call(cells, "WorldCellLoad");
        var drops = all.Get<DropItems>();
        drops.Player = cells.TargetPoint;
        // Drop boxes are made from this prefab near the player; the death test reads their items
        // back.
        drops.Box = Engine.MakePrefab(new GameObject("DropBox"));
        drops.Box.AddComponent<DropboxController>();
        Engine.Step();
        return manager;
    }

    /// <summary>The save is written on a background thread: wait until its file is in place.</summary>
    private static void WaitFor(string path)
    {
        // A save counts as done when the slot file exists and the temporary slot file is gone;
        // after 5000 ms the assert fails.
        Assert.True(SpinWait.SpinUntil(() => File.Exists(path) && !File.Exists(Application.persistentDataPath + "/tempSaveSlot.bin"), 5000));
    }

    private static MyPlayer Filled()
    {
        var p = MyPlayer.instance;
        // Clear then NewGame gives a known starting player before the test values are added.
        p.Clear();
        p.NewGame();
        p.AddItems(PlayerItemsColection.ItemFoSave("Wood", 5));
        p.petCollection.pets["Raptor"] = new TamePetsInfo();
        p.difficult.difficult = Difficult.HARD;
        p.statistic.Deads = 3;
        UserControlPerson.instance.position = new Vector3(10, 2, 30);
        return p;
    }

    [Fact]
    public void SaveAndLoadGiveTheSamePlayerBack()
    {
        var manager = Scene();
        var p = Filled();
        SceneIsland.instance.spawnBuildingController.buildings[1] = new BuildingTemplate { buildingUniqueId = 1, buildingId = 7 };
        manager.SaveGame();
        WaitFor(SaveController.GetPathData(0));

        // The player is reset and moved to the origin so only the load can bring the saved values
        // back.
        p.Clear();
        p.NewGame();
        UserControlPerson.instance.position = Vector3.zero;
        Assert.True(manager.LoadGame(0));

        Assert.Equal(5, p.items.GetItemCountByTemplateId("Wood"));
        Assert.Equal(new Vector3(10, 2, 30), UserControlPerson.instance.position);
        Assert.True(p.petCollection.pets.ContainsKey("Raptor"));
        Assert.Equal(Difficult.HARD, p.difficult.difficult);
        Assert.Equal(3, p.statistic.Deads);
        // The building is checked in the file itself, under its unique id 1.
        Assert.True(SaveController.LoadFromDisk(0, out var data));
        Assert.Equal(7, data.buildings[1].buildingId);
    }

    [Fact]
    public void SavesToTwoSlotsInQuickSuccessionEachKeepTheirOwnData()
    {
        TestEnv.Fresh();
        new GameObject("main").AddComponent<DoOnMainThread>();
        Engine.Step();
        var errors = new List<string>();
        // Every big system message is recorded; the test passes only if none arrives.
        Events.EventDelegate<EventBigSystemMsg> error = e => errors.Add(e.msg);
        Events.instance.AddListener(error);
        // Two hundred saves alternate between slots 0 and 1, each storing slot + 1 as Deads, so a
        // mix-up shows as a wrong count.
        for (int i = 0; i < 100; i++)
            for (int slot = 0; slot < 2; slot++)
                SaveController.Save(slot, new SaveLoad { Deads = slot + 1 });
        // Each slot's file and its previous one hold that slot's data, and no save reported a failure.
        bool Kept(int slot)
        {
            // A read can throw IOException while a write is in progress; that counts as not kept
            // yet and the spin tries again.
            try { return SaveController.LoadFromDisk(slot, out var d) && SaveController.LoadFromDiskOld(slot, out var o) && d.Deads == slot + 1 && o.Deads == slot + 1; }
            catch (IOException) { return false; }
        }
        Assert.True(SpinWait.SpinUntil(() => Kept(0) && Kept(1), 5000));
        // One more step before the error list is checked.
        Engine.Step();
        Assert.Empty(errors);
    }

    [Fact]
    public void TheOldFileIsUsedWhenTheMainOneIsGoneAndABrokenOneIsReported()
    {
        var manager = Scene();
        var p = Filled();
        manager.SaveGame();
        WaitFor(SaveController.GetPathData(0));
        p.AddItems(PlayerItemsColection.ItemFoSave("Wood", 1));
        // The second save, with six wood, leaves an old file; loading from it after the main file
        // is deleted gives back the first save's five.
        manager.SaveGame();
        WaitFor(SaveController.GetPathOldData(0));

        File.Delete(SaveController.GetPathData(0));
        Assert.True(manager.LoadGame(0));
        Assert.Equal(5, p.items.GetItemCountByTemplateId("Wood"));

        // With no main file and an unreadable old one, LoadGameInMenu returns false.
        File.WriteAllText(SaveController.GetPathOldData(0), "broken");
        Assert.False(manager.LoadGameInMenu(0));
    }

    [Fact]
    public void NewGameResetsThePlayerAndSaves()
    {
        var manager = Scene();
        var p = Filled();
        manager.NewGame();
        WaitFor(SaveController.GetPathData(0));
        // NewGame empties items and pets, moves the player to the spawn point and saves the empty
        // item list.
        Assert.Empty(p.items.Items);
        Assert.Empty(p.petCollection.pets);
        Assert.Equal(GetSpawnPoint.GetPoint(), UserControlPerson.instance.position);
        Assert.True(SaveController.LoadFromDisk(0, out var data));
        Assert.Empty(data.PlayerItems);
    }

    [Fact]
    public void ABalanceChangeSavesAfterTheAutosaveIsDisabledAndEnabledAgain()
    {
        var manager = Scene();
        manager.NewGame();
        WaitFor(SaveController.GetPathData(0));
        // The main file is deleted so the wait can succeed only on a new save, which the balance
        // change must trigger after the autosave is turned off and on.
        File.Delete(SaveController.GetPathData(0));
        var auto = manager.GetComponent<AutoSave>();
        auto.enabled = false;
        auto.enabled = true;
        Balance.Add(Currency.GOLD, 10);
        WaitFor(SaveController.GetPathData(0));
    }

    [Fact]
    public void NewGameShowsTheDespawnedObjectsAgain()
    {
        var manager = Scene();
        var stego = new GameObject("Stego").AddComponent<AnimalObject>();
        stego.uniqueId = 1000001;
        WorldEvents.UpdateWorldCell(new List<UniqueObject> { stego }, UniqueObjectType.Animal, true);
        // The animal is registered through a cell update, so despawning it hides it.
        MyPlayer.instance.animals.Despawn(1000001);
        Assert.False(stego.gameObject.activeSelf);

        // NewGame alone, without waiting for its save, shows the animal again and clears its
        // despawn.
        manager.NewGame();
        Assert.True(stego.gameObject.activeSelf);
        Assert.True(MyPlayer.instance.animals.isNotDespawned(1000001));
    }

    [Fact]
    public void ALoadShowsTheCurrentTutorialMessageAgain()
    {
        var manager = Scene();
        var panel = SceneTutorial.instance.tutorialController.messagePanel;
        manager.NewGame();
        WaitFor(SaveController.GetPathData(0));
        Engine.Step();
        Assert.True(panel.gameObject.activeSelf);
        // The game quits with the message open.
        panel.gameObject.SetActive(false);

        // Loading the save reopens the message panel on the start text.
        Assert.True(manager.LoadGame(0));
        Engine.Step();
        Assert.True(panel.gameObject.activeSelf);
        Assert.Equal(Localization.GetText("#TutorialMain_Start"), panel.Message.text);
    }

    [Fact]
    public void DeathOnHardDropsAndDeletesWhatIsNotEquipped()
    {
        var manager = Scene();
        var p = Filled();
        p.AddItems(PlayerItemsColection.ItemFoSave("Leaf", 2));
        // The first item, the wood from Filled, is equipped; the leaves are not.
        p.items.UpdateItemEquipped(p.items.Items[0], true);
        p.bedPosition = new Vector3(3, 0, 4);
        p.AddHP(-10000, true);
        Assert.True(p.isDead);

        // Respawning at the bed on HARD keeps only the equipped wood, puts both leaves into one
        // drop box, records the death at Filled's position and moves the player to the bed.
        manager.BtnMoveToBedClick();
        Assert.False(p.isDead);
        Assert.Equal("Wood", p.items.Items.Single().itemInfo.itemName);
        Assert.Equal(2, p.dropBox.boxs.Values.Single().items.Single().itemCount);
        Assert.Equal(new Vector3(10, 2, 30), p.diePosition);
        Assert.Equal(p.bedPosition, UserControlPerson.instance.position);

        // On EASY the new leaves are kept beside the wood, two items.
        p.difficult.difficult = Difficult.EASY;
        p.AddItems(PlayerItemsColection.ItemFoSave("Leaf", 2));
        manager.BtnMoveToBedClick();
        Assert.Equal(2, p.items.Items.Count);
    }
}
