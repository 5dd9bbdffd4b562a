/*
 * Tests the player model: bag stacking and overflow drops, equipped-item save and sort order,
 * take-animation values, balance saving and migration, reward granting, pets, stat drain, the food
 * button, auto-targeting, the off-screen marker, chests and a dropped box across a save. Most
 * tests first call Scene, which builds the scene with the player components, resets MyPlayer to a
 * new game and steps the engine once. Several tests read results through the Events bus, so they
 * add listeners before acting and remove them afterwards. Saves run in the background, so those
 * tests poll the files with SpinWait for up to five seconds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Survival.Incendent;
using Survival.Interface.Game.Offer;
using Survival.Save;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    /// <summary>The player's scene parts, and a new game.</summary>
    private static List<Component> Scene(params Type[] more)
    {
        // The player components come first and the caller's extra types follow, so one call builds
        // the whole scene. Clear then NewGame resets the shared MyPlayer.instance, so state left
        // by an earlier test does not carry over.
        var all = TestScene.Build(new[] { typeof(SceneIsland), typeof(UserControlPerson), typeof(ThirdPersonCharacter), typeof(SceneController), typeof(AtomicActionChecker) }.Concat(more).ToArray());
        var p = MyPlayer.instance;
        p.Clear();
        p.NewGame();
        // Both tutorial flags are set to their finished values, so every test runs as if the
        // tutorial were over.
        p.tutorial.tutorialQuest = true;
        p.tutorial.EnergyQuestTutorialStep = Survival.Interface.Game.Tutorial.EnergyQuestTutorialStep.End;
        // No body to move here: the stats and pets only read the character's water flags.
        UserControlPerson.instance.enabled = false;
        // A single step runs start-up on the new components before the test acts on them.
        Engine.Step();
        return all;
    }

    private static float Stat(StatEnum s) => MyPlayer.instance.stats.GetStatValue(s);
    /// <summary>
    /// Builds one reward entry per amount, so Items("Apple", 30, 100) is two separate lots of 30
    /// and 100.
    /// </summary>
    private static ShopTemplateActionsItems[] Items(string name, params int[] amounts) => amounts.Select(a => new ShopTemplateActionsItems(name, a)).ToArray();

    [Fact]
    public void TheBagTopsUpStacksSkipsEquippedOnesAndDropsTheOverflowThroughTheBus()
    {
        Scene();
        var p = MyPlayer.instance;
        // With two bag slots and stacks of 50, 30 + 100 = 130 Apples fill 50 and 50, and the
        // remaining 30 is expected in one drop event.
        p.BagSize = 2;
        List<SavePlayerItems> dropped = null;
        Events.EventDelegate<EventPlayerDropItem> on = e => dropped = e.items;
        Events.instance.AddListener(on);
        p.AddItem(Items("Apple", 30, 100), false);
        Assert.Equal(new[] { 50, 50 }, p.items.Items.Select(i => i.itemCount));
        Assert.Equal(30, dropped.Single().itemCount);

        // An equipped stack is not topped up: the second stack, set to 45, takes 5 of the new 10,
        // and the other 5 opens a third stack, for 50 + 50 + 5 = 105.
        p.items.UpdateItemEquipped(p.items.Items[0], true);
        p.items.UpdateItemCount(p.items.Items[1], 45);
        p.AddItem(Items("Apple", 10), false);
        Assert.Equal(new[] { 50, 50, 5 }, p.items.Items.Select(i => i.itemCount));
        Assert.Equal(105, p.items.GetItemCountByTemplateId("Apple"));

        // With the listener removed, dropped stays null even if an overflow is raised, which shows
        // that removal stops delivery.
        Events.instance.RemoveListener(on);
        dropped = null;
        p.AddItem(Items("Apple", 200), false);
        Assert.Null(dropped);
        // Deleting a stack removes its whole count, leaving 100.
        p.items.DeleteItem(p.items.Items[0]);
        Assert.Equal(100, p.items.GetItemCountByTemplateId("Apple"));
    }

    [Fact]
    public void AnEquippedItemIsSavedAndLoadedEquippedAndSortsFirst()
    {
        TestEnv.Fresh();
        var items = new PlayerItemsColection();
        // The Add helper elsewhere in this class shows the argument order: an id, the template and
        // the count.
        items.UpdateItemEquipped(items.AddItem(1, 20, 1), true);
        items.AddItem(2, 1, 1);
        var loaded = new PlayerItemsColection();
        // Round-trips through GetListForSave and LoadItem, and also checks ItemFoSave directly, so
        // the flag is expected on both paths.
        loaded.LoadItem(items.GetListForSave());
        Assert.Equal(new[] { true, false }, loaded.Items.Select(i => i.isEquipped));
        Assert.Equal(new[] { true, false }, PlayerItemsColection.ItemFoSave(items.Items).Select(i => i.isEquipped));
        // CompareTo returns -1 for equipped before unequipped and 1 the other way round, so
        // sorting puts equipped items first.
        Assert.Equal(-1, loaded.Items[0].CompareTo(loaded.Items[1]));
        Assert.Equal(1, loaded.Items[1].CompareTo(loaded.Items[0]));
    }

    [Fact]
    public void TheTakeAnimationFollowsTheSlotAndTheEquippedState()
    {
        Scene();
        var items = MyPlayer.instance.items;
        PlayerItemsTemplate Add(int template) => items.AddItem(items.Items.Count + 1, template, 1);
        var bow = Add(25);
        items.UpdateItemEquipped(bow, true);
        // Each template maps to its own slot value, 4, 3, 2 and 1, and null maps to 0.
        Assert.Equal(new[] { 4f, 3f, 2f, 1f, 0f }, new[] { bow, Add(24), Add(27), Add(20), null }.Select(ThirdPersonCharacter.GetTakeSlot));
        // The status value is 1 for the equipped item, 2 for an unequipped one and 0 for null.
        Assert.Equal(new[] { 1f, 2f, 0f }, new[] { bow, items.Items[1], null }.Select(ThirdPersonCharacter.GetTakeStatus));
    }

    [Fact]
    public void BalanceIsSavedRaisesItsEventAndMigratesFromPlayerPrefs()
    {
        var dir = TestEnv.Fresh() + "/data";
        // A value stored only in PlayerPrefs is expected to come back from LoadFromPersistentData,
        // so loading picks up the old key.
        PlayerPrefs.SetFloat("BalanceGold", 40);
        Assert.Equal(40, BalanceDataCollection.LoadFromPersistentData(dir).Golds);

        float gold = Balance.golds, eggs = Balance.crystalEgg;
        var raised = new List<Currency>();
        Events.EventDelegate<EventUpdateBalance> on = e => raised.Add(e.currency);
        Events.instance.AddListener(on);
        // DoOnMainThread is added here and the engine stepped, so work passed back to the main
        // thread can run in this test.
        new GameObject("main").AddComponent<DoOnMainThread>();
        Engine.Step();
        var errors = new List<string>();
        Events.EventDelegate<EventBigSystemMsg> error = e => errors.Add(e.msg);
        Events.instance.AddListener(error);
        // Two currencies at once (a reward) start two saves of one file: neither may fail.
        for (int i = 0; i < 10; i++)
        {
            // Each pass adds 10 gold and 1 crystal egg together. After ten passes and the -30,
            // gold is up by 100 - 30 = 70 and eggs by 10. The events number 10 × 2 + 1 = 21.
            Balance.Add(new[] { new ShopTemplateActionsMoney("g", Currency.GOLD, 10), new ShopTemplateActionsMoney("e", Currency.CRYSTAL_EGG, 1) });
            // The short sleep lets each pair of saves start while the previous one may still be
            // writing.
            Thread.Sleep(30);
        }
        Balance.Add(Currency.GOLD, -30);
        Events.instance.RemoveListener(on);
        Assert.Equal(gold + 70, Balance.Get(Currency.GOLD));
        Assert.Equal(21, raised.Count);

        // Returns -1 if the file is locked mid-write, so the poll retries instead of throwing.
        float Saved() { try { return BalanceDataCollection.LoadFromPersistentData(dir).Golds; } catch (IOException) { return -1; } }
        // Waits until the temp file is gone and the saved gold matches, meaning the last write
        // finished.
        Assert.True(SpinWait.SpinUntil(() => !File.Exists(dir + "/balanceTemp.xml") && Saved() == gold + 70, 5000));
        Assert.Equal(eggs + 10, BalanceDataCollection.LoadFromPersistentData(dir).CrystalEggs);
        // The extra step delivers any error message queued for the main thread before errors is
        // checked.
        Engine.Step();
        Events.instance.RemoveListener(error);
        Assert.Empty(errors);
    }

    [Fact]
    public void TheRewardPanelGrantsWhatItShowsAndLogsItInTheSlot()
    {
        var panel = Scene(typeof(RewardPanel)).OfType<RewardPanel>().First();
        var log = AtomicActionChecker.Instance.Log.AtomicActionsSlot;
        // An action is logged into slot 1, and then only slot 0 is cleared, so log[1] must still
        // hold it afterwards.
        SaveController.CurrentSlot = 1;
        AtomicActionChecker.AddAction(new AtomicDeath());
        SaveController.CurrentSlot = 0;
        AtomicActionChecker.Instance.ClearLog(0);
        float gold = Balance.golds;

        panel.Show(Items("Apple", 3), new[] { new ShopTemplateActionsMoney("GOLD", Currency.GOLD, 50) },
            new[] { new ShopTemplateActionsPet("Raptor", NPCColorEnum.RED) }, Currency.REAL, new ActionEntityWhereFromShop());

        Assert.True(panel.panel.activeSelf);
        Assert.Equal(3, MyPlayer.instance.items.GetItemCountByTemplateId("Apple"));
        Assert.Equal(gold + 50, Balance.golds);
        Assert.True(MyPlayer.instance.petCollection.isBuyColor("Raptor", NPCColorEnum.RED));
        // One text line per reward: the item, the gold and the pet.
        Assert.Equal(3, panel.textRewards.text.Split('\n').Length);
        Assert.Equal(3, log[0].Count);
        // Of the three logged actions, two are AtomicGet entries carrying the shop source passed
        // to Show.
        Assert.Equal(2, log[0].OfType<AtomicGet>().Count(a => a.From is ActionEntityWhereFromShop));
        Assert.NotEmpty(log[1]);
    }

    [Fact]
    public void APetIsBoughtCalledOnLandOnlyHurtKilledAndResurrected()
    {
        Scene();
        var p = MyPlayer.instance;
        p.petCollection.Buy(new[] { new ShopTemplateActionsPet("Stego", NPCColorEnum.NORMAL), new ShopTemplateActionsPet("Galimim", NPCColorEnum.NORMAL) });
        p.petCollection.BuyColor("Stego", NPCColorEnum.GOLD);
        Assert.True(p.petCollection.isBuyColor("Stego", NPCColorEnum.GOLD));
        // The 300 is the pet's full HP, which later asserts expect as the cap and as the value
        // after resurrection.
        Assert.Equal(300, p.petCollection.GetHP("Stego"));

        p.petCollection.CallPet("Galimim", NPCColorEnum.NORMAL);
        // Galimim is bought but the call is refused here, and onWater then refuses Stego too. Only
        // a call on land with onWater false initialises the pet.
        Assert.False(p.pet.IsInit);
        UserControlPerson.instance.m_Character.onWater = true;
        p.petCollection.CallPet("Stego", NPCColorEnum.NORMAL);
        Assert.False(p.pet.IsInit);
        UserControlPerson.instance.m_Character.onWater = false;
        p.petCollection.CallPet("Stego", NPCColorEnum.NORMAL);
        Assert.True(p.pet.IsInit);
        // The called pet is placed at (0, 0, 3), with the player's transform presumed at the
        // origin of the test scene.
        Assert.Equal(new Vector3(0, 0, 3), p.pet.position);
        // A call refused here leaves the active pet as it was.
        p.petCollection.CallPet("Galimim", NPCColorEnum.GOLD);
        Assert.True(p.pet.IsInit);
        Assert.Equal(("Stego", NPCColorEnum.NORMAL), (p.pet.template.name, p.pet.color));

        // Healing is capped at the 300 maximum.
        p.pet.AddHP(1000);
        Assert.Equal(300, p.pet.HP);
        p.pet.Attacked(null, 0);
        // One point of damage through Attacked shows up in the collection's HP, so the two stay in
        // step.
        Assert.Equal(299, p.petCollection.GetHP("Stego"));
        // The template is kept while the pet is still active, for the Resurrect call below.
        var stego = p.pet.template;
        p.pet.AddHP(-1000);
        Assert.False(p.pet.IsInit);
        Assert.True(p.petCollection.isDie("Stego"));
        p.petCollection.Resurrect(stego);
        Assert.False(p.petCollection.isDie("Stego"));
        Assert.Equal(300, p.petCollection.GetHP("Stego"));
    }

    [Fact]
    public void StatsDrainEachSecondHurtWhenEmptyAndStopInTheMenu()
    {
        Scene(typeof(StatsCounter));
        var p = MyPlayer.instance;
        // After 10.01 s food is expected at 96.7 to two decimals, a drain of 0.33 per second.
        Engine.Run(10.01f);
        Assert.Equal(100 - 3.3f, Stat(StatEnum.FOOD), 2);
        p.AddFood(-100);
        // With food at 0 and the character in water, 3 s cost 3 HP and 3 oxygen, one point per
        // second each.
        UserControlPerson.instance.m_Character.inWater = true;
        Engine.Run(3);
        Assert.Equal(97, Stat(StatEnum.HP));
        Assert.Equal(97, Stat(StatEnum.OXYGEN));
        // In the menu, 3 more seconds leave HP at 97, so the drain stops.
        p.inMenu = true;
        Engine.Run(3);
        Assert.Equal(97, Stat(StatEnum.HP));
    }

    [Fact]
    public void ThePlusButtonEatsAnOwnedItemElseOffersAVideo()
    {
        var sliders = Scene(typeof(SlidersController)).OfType<SlidersController>().First();
        var p = MyPlayer.instance;
        // Food and HP both drop from 100 to 20. One Apple then raises food by 15 to 35 and HP by 5
        // to 25.
        p.AddFood(-80);
        p.AddHP(-80, true);
        sliders.panelAddStat.SetActive(false);
        p.AddItem(Items("Apple", 2), false);
        sliders.AddFoodButton();
        Assert.Equal(35, Stat(StatEnum.FOOD));
        Assert.Equal(25, Stat(StatEnum.HP));
        Assert.Equal(1, p.items.GetItemCountByTemplateId("Apple"));
        // With the bag empty there is nothing to eat, so the button opens the stat panel instead.
        p.items.Clear();
        sliders.AddFoodButton();
        Assert.True(sliders.panelAddStat.activeSelf);
    }

    [Fact]
    public void TheNearestTargetInTheConeIsPicked()
    {
        TestEnv.Fresh();
        var me = new GameObject("me");
        // Unity raises trigger callbacks only when one side has a Rigidbody, so the player needs
        // one for its large collider to collect targets.
        me.AddComponent<Rigidbody>();
        me.AddComponent<BoxCollider>().size = new Vector3(30, 2, 30);
        var target = me.AddComponent<PlayerAutoTarget>();
        Transform At(float x, float z)
        {
            var go = new GameObject("t") { tag = "Resources" };
            go.transform.position = new Vector3(x, 0, z);
            go.AddComponent<BoxCollider>().isTrigger = true;
            return go.transform;
        }
        var far = At(0, 8);
        // The target at (0, -2) is behind the forward direction. The one at (3, 1) is nearer than
        // (0, 4), at about 3.16, yet is not picked, so it lies outside the cone.
        At(0, -2);
        At(3, 1);
        var gone = At(0, 4);
        Engine.Step();
        Assert.Equal(4, target.Resources.Count);
        Assert.Equal(gone, target.GetResource());
        gone.gameObject.SetActive(false);
        // Once the nearest target is disabled the pick moves to (0, 8), and the inactive entry
        // leaves the list, bringing the count from 4 to 3.
        Assert.Equal(far, target.GetResource());
        Assert.Equal(3, target.Resources.Count);
    }

    [Fact]
    public void TheMarkerShowsItsEdgeArrowOnTheTargetsSideOnceTheTargetIsBehindTheCamera()
    {
        var ui = TestScene.Build(typeof(SceneIsland), typeof(TargetUI)).Get<TargetUI>();
        ui.gameObject.AddComponent<RectTransform>();
        // Sizing the canvas to the screen gives the marker's anchored position a frame to be
        // measured against half the screen width.
        ui.mainCanvas.sizeDelta = new Vector2(Screen.width, Screen.height);
        Engine.Step();
        ui.SetTargetPosition(new Vector3(0, 0, 200), TargetUI.TargetAnimationType.Axe);
        Engine.Step();
        // A target straight ahead is on screen, so the edge marker stays hidden.
        Assert.False(ui.marker.gameObject.activeSelf);
        // Behind the camera and to its right.
        ui.SetTargetPosition(new Vector3(50, 0, -200), TargetUI.TargetAnimationType.Axe);
        Engine.Step();
        Assert.True(ui.marker.gameObject.activeSelf);
        // A target behind and to the right shows the marker on the right half of the screen.
        Assert.True(ui.GetComponent<RectTransform>().anchoredPosition.x > Screen.width / 2);
    }

    [Fact]
    public void ChestStacksFillToTheMaxAndTenStacksAreTheLimit()
    {
        Scene();
        var chests = MyPlayer.instance.chests;
        chests.Add(7, new SavePlayerItems { itemTemplateId = 7, itemCount = 20 });
        // 20 + 450 = 470 makes nine full stacks of 50 and one of 20, the ten-stack limit.
        chests.Add(7, new SavePlayerItems { itemTemplateId = 7, itemCount = 450 });
        Assert.Equal(new[] { 50, 50, 50, 50, 50, 50, 50, 50, 50, 20 }, chests.Get(7).items.Select(i => i.itemCount).OrderByDescending(c => c));
        // 30 more only fills the last stack to 50, but 31 would need an eleventh stack, so it is
        // refused.
        Assert.True(chests.CheckAdd(7, new SavePlayerItems { itemTemplateId = 7, itemCount = 30 }));
        Assert.False(chests.CheckAdd(7, new SavePlayerItems { itemTemplateId = 7, itemCount = 31 }));
    }

    [Fact]
    public void ChestsAndADroppedBoxComeBackAfterSaveAndLoad()
    {
        var all = Scene(typeof(DropItems));
        var drop = all.OfType<DropItems>().First();
        drop.Player = UserControlPerson.instance.transform;
        // MakePrefab supplies the box template that DropItems instantiates when the items are
        // dropped.
        drop.Box = Engine.MakePrefab(new GameObject("box"));
        drop.Box.AddComponent<DropboxController>();
        var p = MyPlayer.instance;
        p.chests.Add(3, new SavePlayerItems { itemTemplateId = 1, itemCount = 5 });
        p.AddItem(Items("Wood", 7), false);
        // The unequipped Wood goes into a dropped box before the save, so both the chest and the
        // box are stored.
        p.DropNotEqip();
        p.Save(false);
        // The save finishes when the slot 0 data file exists and the temp file is gone.
        Assert.True(SpinWait.SpinUntil(() => File.Exists(SaveController.GetPathData(0)) && !File.Exists(Application.persistentDataPath + "/tempSaveSlot.bin"), 5000));

        p.Clear();
        Engine.Step();
        // Clear removes the dropped box from the scene, so the box found after Load must come from
        // the saved data.
        Assert.Null(UnityEngine.Object.FindObjectOfType<DropboxController>());
        Assert.True(SaveController.LoadFromDisk(0, out var data));
        p.Load(ref data);
        Engine.Step();
        Assert.Equal(5, p.chests.Get(3).items.Single().itemCount);
        var box = UnityEngine.Object.FindObjectOfType<DropboxController>();
        Assert.Equal(new Vector3(0, 5, 5), box.transform.position);
        box.Take();
        Assert.Equal(14, p.items.GetItemCountByTemplateId("Wood"));
        // Taking the box empties the player's box list.
        Assert.Empty(p.dropBox.boxs);
    }
}
