/*
 * MyPlayer is a lazily created singleton that owns the player's state, and its fields are reset in
 * place rather than the object being replaced. Item gains go through AddToBag, which fills
 * existing stacks before opening new ones within BagSize, and whatever does not fit is handed to
 * WorldEvents.PlayerDropItem. HP, food and oxygen changes are clamped between zero and their
 * maximum stat, and HP reaching zero leads to Die. Save copies every field into a fresh SaveLoad.
 * Load reverses this, substituting defaults wherever the saved part is null or zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Survival.Incendent;
using UnityEngine;

/// <summary>
/// The player's game state: bag, stats, pet, tutorial, statistic and world records. Changes raise
/// the events the HUD listens to; Save and Load go through SaveLoad and SaveController.
/// </summary>
public class MyPlayer
{
    /// <summary>
    /// AddToBag compares this against the count of unequipped stacks, so equipped items do not take
    /// bag room; Clear restores it, and so does Load when the saved size is zero or less.
    /// </summary>
    public const int DEFAULT_BAG_SIZE = 24;
    /// <summary>
    /// Returned for every animal id by the animals tracker below.
    /// </summary>
    public const long ANIMAL_RESPAWN_TIME = 300;
    /// <summary>
    /// Matched against itemName in UnEquipTorch.
    /// </summary>
    private const string TORCH = "Torch";

    /// <summary>
    /// Created on the first read of instance; Clear and NewGame reset fields but keep this object.
    /// </summary>
    private static MyPlayer _instance;

    public PlayerItemsColection items = new PlayerItemsColection();
    /// <summary>
    /// itemObjectId of the item in each fast-inventory slot, 0 for an empty slot.
    /// </summary>
    public int[] fastItems = new int[0];
    public int BagSize = DEFAULT_BAG_SIZE;

    public PlayerStats stats;
    public PlayerStatistic statistic = new PlayerStatistic();
    public PlayerPet pet = new PlayerPet();
    public PlayerPetCollection petCollection = new PlayerPetCollection();
    public TutorialManager tutorial = new TutorialManager();
    public GameDifficult difficult = new GameDifficult();

    public PlayerDropBoxManager dropBox = new PlayerDropBoxManager();
    public PlayerChestManager chests = new PlayerChestManager();
    /// <summary>
    /// Animals have no respawn time in the data; a resource comes back after its template's, the
    /// template's id being its uniqueId's type (SetUniqueIdResources: 1000000 ids per type).
    /// </summary>
    public DespawnTracker animals = new DespawnTracker(id => ANIMAL_RESPAWN_TIME, WorldEvents.AnimalSpawn, WorldEvents.AnimalDespawn);
    /// <summary>
    /// Example: uniqueId 3000042 gives 3000042 / 1000000 = 3, so the respawn of resource template 3
    /// is used.
    /// </summary>
    public DespawnTracker resources = new DespawnTracker(id => ParseObjects.instance.resources.GetResource(id / 1000000).respawn, WorldEvents.ResourceSpawn, WorldEvents.ResourceDespawn);
    /// <summary>
    /// Keyed by chest uniqueId; OnChestOpen overwrites the entry, so only the latest open time is
    /// kept.
    /// </summary>
    public Dictionary<int, ChestInteract> interactChest = new Dictionary<int, ChestInteract>();

    public bool inMenu;
    /// <summary>
    /// Blocks AddHP and UseItem; set by Die, cleared by Resurrect and NewGame, and recomputed by
    /// Load from saved HP.
    /// </summary>
    public bool isDead;

    /// <summary>
    /// Not changed by this class apart from Clear and Load; Save writes it out as it stands.
    /// </summary>
    public Vector3 savePosition;
    public Quaternion saveRotation = Quaternion.identity;
    public Vector3 bedPosition;
    public Vector3 diePosition;

    public static MyPlayer instance
    {
        get
        {
            if (_instance == null)
                _instance = new MyPlayer();
            return _instance;
        }
    }

    private MyPlayer()
    {
        stats = PlayerStats.GetDefault();
        // Subscribed once, since the constructor runs only for the single instance.
        Events.instance.AddListener<EventPlayerChestOpen>(OnChestOpen);
    }

    private void OnChestOpen(EventPlayerChestOpen e)
    {
        // Indexer assignment, so reopening a chest replaces its entry instead of throwing on a
        // duplicate key.
        interactChest[e.uniqueId] = new ChestInteract { id = e.uniqueId, time = statistic.time };
    }

    public void AddItem(ShopTemplateActionsItems[] list, bool showMessage)
    {
        if (list == null)
            return;

        // Collected over all entries so everything that did not fit is dropped in one event.
        List<SavePlayerItems> overflow = new List<SavePlayerItems>();
        foreach (ShopTemplateActionsItems a in list)
        {
            ItemTemplate template = a.itemInfo;
            // Entries without a template or with an amount of zero or less are skipped and show no
            // message.
            if (template == null || a.amount <= 0)
                continue;

            // New stacks get the template's full durability.
            AddToBag(template, a.amount, template.durability, overflow);
            if (showMessage)
                WorldEvents.SystemMsg(template.GetNameLocalization() + " +" + a.amount);
        }

        if (overflow.Count > 0)
            WorldEvents.PlayerDropItem(overflow);
    }

    /// <summary>
    /// Grants both the items and the money of the awards.
    /// </summary>
    public void AddItem(RouletteAwards awards, bool showMessage)
    {
        AddItem(awards.items.ToArray(), showMessage);
        Balance.Add(awards.moneys.ToArray());
    }

    /// <summary>
    /// Puts saved stacks (e.g. a loot box) into the bag and returns what did not fit.
    /// </summary>
    public List<SavePlayerItems> AddItems(List<SavePlayerItems> list)
    {
        List<SavePlayerItems> overflow = new List<SavePlayerItems>();
        foreach (SavePlayerItems s in list)
        {
            if (s.itemInfo != null)
                AddToBag(s.itemInfo, s.itemCount, s.itemDurability, overflow);
        }
        return overflow;
    }

    /// <summary>
    /// Tops up the unequipped stacks of the template first, then opens new stacks while the bag
    /// has room; the rest goes to overflow.
    /// </summary>
    private void AddToBag(ItemTemplate template, int count, int durability, List<SavePlayerItems> overflow)
    {
        // A max_stack of zero or less counts as 1, so each pass adds at least one and the loops
        // end. Example: max 10, stacks of 7 and 10, count 15: the first stack gets 3 (count 12),
        // the full one is skipped, then new stacks of 10 and 2 are opened if the bag has room.
        int maxStack = Mathf.Max(1, template.max_stack);
        foreach (PlayerItemsTemplate item in items.GetItemsWithName(template.itemName))
        {
            if (count <= 0)
                break;
            // Equipped stacks are never topped up.
            if (item.isEquipped || item.itemCount >= maxStack)
                continue;

            int add = Mathf.Min(count, maxStack - item.itemCount);
            items.UpdateItemCount(item, item.itemCount + add);
            count -= add;
        }

        while (count > 0)
        {
            // The remainder goes out as a single entry, which may exceed max_stack.
            if (items.GetItemsUneqip().Count >= BagSize)
            {
                overflow.Add(new SavePlayerItems { itemTemplateId = template.itemId, itemCount = count, itemDurability = durability });
                return;
            }

            int add = Mathf.Min(count, maxStack);
            PlayerItemsTemplate item = items.AddItem(NextItemId(), template.itemId, add);
            // Durability is set only on new stacks; topped-up stacks keep their own.
            items.UpdateItemDurability(item, durability);
            count -= add;
        }
    }

    private int NextItemId()
    {
        // Ids start at 1 because fastItems uses 0 for an empty slot; taking the maximum plus one
        // never hands out an id still in the bag.
        return items.Items.Count == 0 ? 1 : items.Items.Max(i => i.itemObjectId) + 1;
    }

    /// <summary>
    /// Applies the item's heal actions to the player and uses one up.
    /// </summary>
    public void UseItem(PlayerItemsTemplate item)
    {
        if (item == null || item.itemInfo == null || isDead)
            return;

        // Actions run in order: HP goes through AddHP with isDamage false, so it is not counted as
        // damage taken; food and oxygen are clamped; any other stat is set directly, without
        // clamping or an event.
        foreach (ItemActions action in item.itemInfo.actions)
        {
            switch (action.stat)
            {
                case StatEnum.HP:
                    AddHP(action.value, false);
                    break;
                case StatEnum.FOOD:
                    AddFood(action.value);
                    break;
                case StatEnum.OXYGEN:
                    AddOxygen(action.value);
                    break;
                default:
                    stats.SetStatValue(action.stat, stats.GetStatValue(action.stat) + action.value);
                    break;
            }
        }

        // One unit is used up even when no action changed anything.
        UseOne(item);
    }

    /// <summary>
    /// Heals the active pet by the item's HP actions and uses one up; nothing without a pet.
    /// </summary>
    public void UseItemPet(PlayerItemsTemplate item)
    {
        if (item == null || item.itemInfo == null || !pet.IsInit)
            return;

        // Only HP actions are summed; other stats on the item have no effect on the pet.
        float hp = item.itemInfo.actions.Where(a => a.stat == StatEnum.HP).Sum(a => a.value);
        pet.AddHP(hp);
        UseOne(item);
    }

    private void UseOne(PlayerItemsTemplate item)
    {
        if (item.itemCount > 1)
        {
            items.UpdateItemCount(item, item.itemCount - 1);
        }
        else
        {
            // The last unit removes the stack, so fast slots holding its id are cleared.
            items.DeleteItem(item);
            fastItems = items.CheckItemId(fastItems);
        }

        // Logged only in the island scene, because PlayerCoordinate reads
        // SceneIsland.instance.player.
        if (SceneIsland.instance != null)
        {
            AtomicActionChecker.AddAction(new AtomicUse
            {
                Position = PlayerCoordinate(),
                Time = MyNetworkTime.Instance.GetTimeUTC(),
                What = new ActionEntityWhatItem { Name = item.itemInfo.itemName, Subtype = item.itemInfo.type, Amount = 1 }
            });
        }
    }

    public void UnEquipTorch()
    {
        // Only the first equipped torch is unequipped.
        PlayerItemsTemplate torch = items.GetItemsEqip().Find(i => i.itemInfo != null && i.itemInfo.itemName == TORCH);
        if (torch != null)
            items.UpdateItemEquipped(torch, false);
    }

    public void UnEquipAll()
    {
        foreach (PlayerItemsTemplate item in items.GetItemsEqip())
        {
            items.UpdateItemEquipped(item, false);
        }
    }

    /// <summary>
    /// Drops every item not equipped: DropItems puts them in a loot box ahead of the player.
    /// </summary>
    public void DropNotEqip()
    {
        // The stacks stay in the bag here; DeleteNotEqip removes them.
        WorldEvents.PlayerDropItem(items.GetItemsUneqip().Select(i => i.ItemFoSave()).ToList());
    }

    public void DeleteNotEqip()
    {
        items.DeleteNotEqip();
        // Fast slots that point at deleted stacks are cleared.
        fastItems = items.CheckItemId(fastItems);
    }

    /// <summary>
    /// isDamage counts a loss as damage taken in the statistic. HP 0 is death.
    /// </summary>
    public void AddHP(float value, bool isDamage)
    {
        // The admin infinity flag blocks only losses; gains still apply.
        if (isDead || (value < 0 && PanelAdmin.InfinityStat))
            return;

        float old = stats.GetStatValue(StatEnum.HP);
        // Example: HP 30, max 100, value -50 gives 0; damage counted is 30, not 50, and then Die
        // runs.
        float hp = Mathf.Clamp(old + value, 0, stats.GetStatValue(StatEnum.MAX_HP));
        if (isDamage && hp < old)
            statistic.GetDamage += old - hp;

        stats.SetStatValue(StatEnum.HP, hp);
        WorldEvents.UpdateHP();
        // Die runs once, because isDead makes every later call return early.
        if (hp <= 0)
            Die();
    }

    public void AddFood(float value)
    {
        if (value < 0 && PanelAdmin.InfinityStat)
            return;

        // Food reaching zero does not kill here.
        stats.SetStatValue(StatEnum.FOOD, Mathf.Clamp(stats.GetStatValue(StatEnum.FOOD) + value, 0, stats.GetStatValue(StatEnum.MAX_FOOD)));
        WorldEvents.UpdateFood();
    }

    public void AddOxygen(float value)
    {
        if (value < 0 && PanelAdmin.InfinityStat)
            return;

        // Unlike HP and food, no HUD event is raised for oxygen.
        stats.SetStatValue(StatEnum.OXYGEN, Mathf.Clamp(stats.GetStatValue(StatEnum.OXYGEN) + value, 0, stats.GetStatValue(StatEnum.MAX_OXYGEN)));
    }

    private void Die()
    {
        // Set first so that any HP change during death handling is ignored.
        isDead = true;
        statistic.Deads++;
        Debug.Log("Player died");

        // Each scene object is null-checked, so Die also works outside the game scene.
        if (UserControlPerson.instance != null)
            UserControlPerson.instance.m_Character.SetDeathAnim(1);
        if (SceneController.instance != null)
            SceneController.instance.panelDie.Show();
        if (SceneIsland.instance != null)
            AtomicActionChecker.AddAction(new AtomicDeath { Position = PlayerCoordinate(), Time = MyNetworkTime.Instance.GetTimeUTC() });
    }

    /// <summary>
    /// Back to life with full HP, food and oxygen.
    /// </summary>
    public void Resurrect()
    {
        // The position is left unchanged; only the three stats are refilled and the death
        // animation is reset.
        isDead = false;
        stats.SetStatValue(StatEnum.HP, stats.GetStatValue(StatEnum.MAX_HP));
        stats.SetStatValue(StatEnum.FOOD, stats.GetStatValue(StatEnum.MAX_FOOD));
        stats.SetStatValue(StatEnum.OXYGEN, stats.GetStatValue(StatEnum.MAX_OXYGEN));
        if (UserControlPerson.instance != null)
            UserControlPerson.instance.m_Character.SetDeathAnim(0);
        WorldEvents.UpdateHP();
        WorldEvents.UpdateFood();
    }

    public void BuildingDespawn(int uniqueId)
    {
        // Requires the island scene, because SceneIsland.instance is used without a null check.
        SceneIsland.instance.spawnBuildingController.Despawn(uniqueId);
    }

    private static Coordinate PlayerCoordinate()
    {
        Vector3 p = SceneIsland.instance.player.position;
        // Only X and Z are recorded; height is dropped.
        return new Coordinate { X = p.x, Z = p.z };
    }

    /// <summary>
    /// Empties the bag, boxes, chests, records, pets and places; difficulty is kept.
    /// </summary>
    public void Clear()
    {
        // Stats, statistic, tutorial, pet and the despawn trackers are left here; NewGame resets
        // the first three.
        items.Clear();
        fastItems = new int[0];
        BagSize = DEFAULT_BAG_SIZE;
        dropBox = new PlayerDropBoxManager();
        dropBox.Load();
        chests = new PlayerChestManager();
        interactChest = new Dictionary<int, ChestInteract>();
        petCollection = new PlayerPetCollection();
        savePosition = bedPosition = diePosition = Vector3.zero;
        saveRotation = Quaternion.identity;
        if (SceneIsland.instance != null)
            SceneIsland.instance.spawnBuildingController.Clear();
    }

    /// <summary>
    /// Start values of a new game: default stats, new statistic and tutorial; the despawn lists are
    /// emptied here, after SaveManager.NewGame has shown their objects again.
    /// </summary>
    public void NewGame()
    {
        animals.Load(null);
        resources.Load(null);
        stats = PlayerStats.GetDefault();
        statistic = new PlayerStatistic();
        tutorial = new TutorialManager();
        isDead = false;
        inMenu = false;
        WorldEvents.UpdateHP();
        WorldEvents.UpdateFood();
    }

    public void Save(bool onCloud)
    {
        // A fresh SaveLoad is built on each call, so nothing from an earlier save carries over.
        SaveLoad data = new SaveLoad();
        data.IsPixelMod = QualityManager.isLow;
        data.SetPlayer(savePosition, saveRotation);
        data.bedPosition = bedPosition;
        data.diePosition = diePosition;
        data.SetPlayerItems(items.Items);
        data.fastItems = fastItems;
        data.BagSize = BagSize;
        data.time = statistic.time;
        data.playerStatsArray = new SavePlayerStats(stats);
        data.playerStatistic = new SavePlayerStatistic(statistic);
        // False when no player controller exists.
        data.isFirst = UserControlPerson.instance != null && UserControlPerson.instance.isFirst;

        data.despawnResource = resources.GetDespawed();
        data.despawnAnimals = animals.GetDespawed();
        data.interactChest = interactChest;
        data.boxs = dropBox.boxs;
        data.chests = chests.boxs;
        if (SceneIsland.instance != null)
            data.SetBuildings(SceneIsland.instance.spawnBuildingController.buildings);

        data.gameDifficult = new SaveGameDifficult(difficult);
        data.TutorialQuest = tutorial.tutorialQuest;
        // Stored as an int; Load casts it back and sets both tutorialStep and TutorialStep from
        // it.
        data.TutorialStep = (int)tutorial.TutorialStep;
        data.QuestFirstLook = tutorial.QuestFirstLook;
        data.AppleQuestTutorialStep = tutorial.AppleQuestTutorialStep;
        data.EnergyQuestTutorialStep = tutorial.EnergyQuestTutorialStep;
        data.RopeQuestTutorialStep = tutorial.RopeQuestTutorialStep;
        data.BonfireQuestTutorialStep = tutorial.BonfireQuestTutorialStep;
        data.HuntQuestTutorialStep = tutorial.HuntQuestTutorialStep;
        data.DinoQuestTutorialStep = tutorial.DinoQuestTutorialStep;

        data.playerPet = new SavePlayerPet(pet);
        data.petCollection = new SavePlayerPetCollection(petCollection);

        // Load treats a Cycle of 0 as no time saved.
        if (TOD_Sky.Instance != null)
            data.SetCycle(TOD_Sky.Instance.Cycle.DateTime);
        TOD_Weather weather = UnityEngine.Object.FindObjectOfType<TOD_Weather>();
        if (weather != null)
            data.SetWeather(weather);

        // Written to the current slot; whether a cloud copy is made is left to SaveController.
        SaveController.Save(SaveController.CurrentSlot, data, onCloud);
    }

    public void Load(ref SaveLoad data)
    {
        savePosition = data.playerPosition;
        SerializableQuaternion r = data.playerRotation;
        // An all-zero quaternion is not a valid rotation, so identity is used in its place.
        saveRotation = r.x == 0 && r.y == 0 && r.z == 0 && r.w == 0 ? Quaternion.identity : (Quaternion)r;
        bedPosition = data.bedPosition;
        diePosition = data.diePosition;

        // Null lists load as empty, so a save missing these parts still loads.
        items.LoadItem(data.PlayerItems ?? new List<SavePlayerItems>());
        // Fast slots are checked against the loaded items, so ids with no matching stack are
        // cleared.
        fastItems = items.CheckItemId(data.fastItems ?? new int[0]);
        BagSize = data.BagSize > 0 ? data.BagSize : DEFAULT_BAG_SIZE;

        stats = data.playerStatsArray != null && data.playerStatsArray.playerStats != null
            ? data.playerStatsArray.Get()
            : PlayerStats.GetDefault();
        statistic = data.GetStatistic();
        // A game saved at zero HP loads with the player dead.
        isDead = stats.GetStatValue(StatEnum.HP) <= 0;

        resources.Load(data.despawnResource);
        animals.Load(data.despawnAnimals);
        interactChest = data.interactChest ?? new Dictionary<int, ChestInteract>();
        dropBox.boxs = data.boxs ?? new Dictionary<int, DropBox>();
        chests.boxs = data.chests ?? new Dictionary<int, DropBox>();
        if (SceneIsland.instance != null)
            SceneIsland.instance.spawnBuildingController.Load(data.buildings);

        difficult = data.gameDifficult != null ? data.gameDifficult.GetGameDifficult() : new GameDifficult();
        tutorial = new TutorialManager
        {
            tutorialQuest = data.TutorialQuest,
            tutorialStep = data.TutorialStep,
            TutorialStep = (Survival.Interface.Game.Tutorial.TutorialSteps)data.TutorialStep,
            QuestFirstLook = data.QuestFirstLook,
            AppleQuestTutorialStep = data.AppleQuestTutorialStep,
            EnergyQuestTutorialStep = data.EnergyQuestTutorialStep,
            RopeQuestTutorialStep = data.RopeQuestTutorialStep,
            BonfireQuestTutorialStep = data.BonfireQuestTutorialStep,
            HuntQuestTutorialStep = data.HuntQuestTutorialStep,
            DinoQuestTutorialStep = data.DinoQuestTutorialStep
        };

        petCollection = (data.petCollection ?? new SavePlayerPetCollection()).GetCollection();
        pet = data.playerPet != null ? data.playerPet.GetPet() : new PlayerPet();
        // Only a pet that is initialized is loaded.
        if (pet.IsInit)
            pet.Load();

        // The saved value is a DateTime in binary form; 0 keeps the sky's current time.
        if (data.Cycle != 0 && TOD_Sky.Instance != null)
            TOD_Sky.Instance.Cycle.DateTime = DateTime.FromBinary(data.Cycle);
        TOD_Weather weather = UnityEngine.Object.FindObjectOfType<TOD_Weather>();
        if (weather != null && data.Weather != null)
            LoadWeather(weather, data.Weather);

        if (UserControlPerson.instance != null)
            UserControlPerson.instance.SetAnimator(data.isFirst);

        // Runs after boxs has been assigned from the save.
        dropBox.Load();
        WorldEvents.UpdateHP();
        WorldEvents.UpdateFood();
    }

    private static void LoadWeather(TOD_Weather weather, SaveWeather save)
    {
        weather.Clouds = save.Clouds;
        weather.Weather = save.Weather;
        weather.timer = save.timer;
        weather.isRainNow = save.isRainNow;
        weather.changeWeather = save.changeWeather;
        weather.countWeather = save.countWeather;
        if (weather.rainController != null)
        {
            weather.rainController.Intensity = save.rainRangeIntensity;
            weather.rainController.intensity = save.rainintensity;
            weather.rainController.FogRange = save.rainFogRange;
        }
    }
}
