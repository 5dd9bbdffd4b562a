/*
 * Defines the object graph stored in a save slot: SaveLoad as the root, plus Serializable helper
 * classes for items, weather, pet, difficulty, pet collection, statistics, quest progress and
 * stats. SaveController writes and reads the whole graph with BinaryFormatter, so every type
 * reached from a serialized field must carry [Serializable]. Helpers convert runtime objects
 * through a constructor taking the runtime type, and convert back through a Get method that
 * returns a new one. Several of those conversions hand over dictionary references, so the save and
 * the live object share one dictionary.
 */
using System.Collections.Generic;
using Survival.Building;
using Survival.Data;
using Survival.Interface.Game.Quests;
using Survival.Interface.Game.Tutorial;
using UnityEngine;

/// <summary>
/// BinaryFormatter runs neither field initializers nor constructors when reading, so fields absent
/// from an older stream stay at default values (null, 0, false) rather than the values written
/// here.
/// </summary>
[System.Serializable]
public class SaveLoad
{
    public bool IsPixelMod = false;

    public SerializableVector3 diePosition = Vector3.zero;
    public SerializableVector3 bedPosition;
    public SerializableVector3 playerPosition;
    public SerializableQuaternion playerRotation;

    public List<SavePlayerItems> PlayerItems;
    public int[] fastItems;

    public PlayerSkill[] playerSkills;

    /// <summary>
    /// Skipped by the formatter and null after loading; the saved stats live in playerStatsArray.
    /// </summary>
    [System.NonSerialized]
    public float[] playerStats;
    public int BagSize;

    /// <summary>
    /// Together with DaysCount, Deads, Kills, Builds and CraftItem, this feeds GetStatistic only
    /// when playerStatistic is null.
    /// </summary>
    public long time;
    /// <summary>
    /// Holds DateTime.ToBinary from SetCycle, which DateTime.FromBinary turns back into the same
    /// DateTime.
    /// </summary>
    public long Cycle;

    public SaveWeather Weather;

    public bool isFirst;
    public int Deads;
    public int Kills;
    public int Builds;
    public int DaysCount;
    public int CraftItem;

    public bool QuestFirstLook = false;

    public List<QuestProgress> questProgress;
    public List<ResourceDespawed> despawnResource;
    public List<ResourceDespawed> despawnAnimals;
    public List<ResourceDespawed> despawnBuilding;
    public List<ResourceDespawed> despawnChest;

    /// <summary>
    /// BinaryFormatter stores these dictionaries with their values, so ChestInteract,
    /// BuildingTemplate and DropBox must be serializable too.
    /// </summary>
    public Dictionary<int, ChestInteract> interactChest;
    public Dictionary<int, BuildingTemplate> buildings;
    public Dictionary<int, DropBox> boxs;
    public Dictionary<int, DropBox> chests;

    public SaveGameDifficult gameDifficult;

    public bool TutorialQuest = true;
    public int TutorialStep = -1;

    public AppleQuestTutorialStep 
        AppleQuestTutorialStep  = AppleQuestTutorialStep.None;

    public EnergyQuestTutorialStep 
        EnergyQuestTutorialStep = EnergyQuestTutorialStep.None;

    public RopeQuestTutorialStep 
        RopeQuestTutorialStep   = RopeQuestTutorialStep.None;

    public BonfireQuestTutorialStep 
        BonfireQuestTutorialStep = BonfireQuestTutorialStep.None;

    public HuntQuestTutorialStep 
        HuntQuestTutorialStep = HuntQuestTutorialStep.None;

    public DinoQuestTutorialStep 
        DinoQuestTutorialStep = DinoQuestTutorialStep.None;

    public SavePlayerPet playerPet = new SavePlayerPet();
    public SavePlayerPetCollection petCollection = new SavePlayerPetCollection();
    public SavePlayerStatistic playerStatistic = new SavePlayerStatistic();
    public SavePlayerStats playerStatsArray = new SavePlayerStats();

    public SaveLoad()
    {
    }

    public void SetPlayer(Vector3 pos, Quaternion rotat)
    {
        playerPosition = pos;
        playerRotation = rotat;
    }

    /// <summary>
    /// Rebuilds PlayerItems from scratch on each call, replacing any previous list. Only ids,
    /// count, durability and equipped state are kept; the template is looked up again from
    /// itemTemplateId after loading.
    /// </summary>
    public void SetPlayerItems(List<PlayerItemsTemplate> Items)
    {
        PlayerItems = new List<SavePlayerItems>();
        foreach (PlayerItemsTemplate plItem in Items)
        {
            SavePlayerItems save = new SavePlayerItems();
            save.itemTemplateId = plItem.itemInfo.itemId;

            save.itemObjectId = plItem.itemObjectId;
            save.itemCount = plItem.itemCount;
            save.itemDurability = plItem.itemDurability;
            save.isEquipped = plItem.isEquipped;

            PlayerItems.Add(save);
        }
    }

    public void SetCycle(System.DateTime cycle)
    {
        Cycle = cycle.ToBinary();
    }

    /// <summary>
    /// Copies the weather values, plus three rain values from weather.rainController, into a new
    /// SaveWeather that replaces any earlier one.
    /// </summary>
    public void SetWeather(TOD_Weather weather)
    {
        SaveWeather save = new SaveWeather();
        save.Clouds = weather.Clouds;
        save.Weather = weather.Weather;
        save.timer = weather.timer;
        save.isRainNow = weather.isRainNow;
        save.changeWeather = weather.changeWeather;
        save.countWeather = weather.countWeather;
        save.rainRangeIntensity = weather.rainController.Intensity;
        save.rainintensity = weather.rainController.intensity;
        save.rainFogRange = weather.rainController.FogRange;
        Weather = save;
    }

    /// <summary>
    /// Stores the caller's dictionary itself, so changes made to it before serialization end up in
    /// the save.
    /// </summary>
    public void SetBuildings(Dictionary<int, BuildingTemplate> buildings)
    {
        this.buildings = buildings;
    }

    /// <summary>
    /// Prefers playerStatistic. When it is null, as after reading a stream that lacks it, a new one
    /// is built from the flat fields and kept, so later calls skip the fallback. Example: with
    /// Kills 12 and playerStatistic null, the result has Kills 12 and empty dictionaries.
    /// </summary>
    public PlayerStatistic GetStatistic()
    {
        if (playerStatistic != null)
        {
            return playerStatistic.GetStatistic();
        }

        playerStatistic = new SavePlayerStatistic();
        playerStatistic.time = time;
        playerStatistic.daysCount = DaysCount;
        playerStatistic.Deads = Deads;
        playerStatistic.Kills = Kills;
        playerStatistic.Builds = Builds;
        playerStatistic.CraftItem = CraftItem;

        return playerStatistic.GetStatistic();
    }

    /// <summary>
    /// SaveController.Save uses this as the play time for the cloud save.
    /// </summary>
    public long GetStatisticTime()
    {
        var statistic = GetStatistic();
        return statistic.time;
    }
}

[System.Serializable]
public class SavePlayerItems
{
    public int itemTemplateId;
    public int itemObjectId;
    public int itemCount;
    public int itemDurability;
    public bool isEquipped;
    [System.NonSerialized]
    private ItemTemplate _itemInfo;
    [System.NonSerialized]
    private string _itemName = string.Empty;

    public SavePlayerItems()
    {
    }

    /// <summary>
    /// Splits off a copy with a new count. itemObjectId is reset to 0, and the name is carried over
    /// through the itemName getter, which may look up the template.
    /// </summary>
    public SavePlayerItems(SavePlayerItems item, int count)
    {
        itemTemplateId = item.itemTemplateId;
        itemName = item.itemName;
        itemObjectId = 0;
        itemCount = count;
        itemDurability = item.itemDurability;
        isEquipped = item.isEquipped;
    }

    /// <summary>
    /// Returns the stored name when it is neither empty nor null, which covers the null left after
    /// deserialization. Otherwise it reads the template's name on every call without caching it.
    /// </summary>
    public string itemName
    {
        get
        {
            if (_itemName != string.Empty && _itemName != null)
            {
                return _itemName;
            }
            else
            {
                ItemTemplate template = ParseObjects.instance.items.GetTemplate(itemTemplateId);
                return template.itemName;
            }
        }

        set
        {
            _itemName = value;
        }
    }

    /// <summary>
    /// Looks up the template once per object and reuses it; a null result is looked up again on the
    /// next access.
    /// </summary>
    public ItemTemplate itemInfo
    {
        get
        {
            if (_itemInfo == null)
            {
                _itemInfo = ParseObjects.instance.items.GetTemplate(itemTemplateId);
            }

            return _itemInfo;
        }

        set
        {
            _itemInfo = value;
        }
    }

    public override string ToString()
    {
        string text = string.Empty;
        text += " itemTemplateId " + itemTemplateId;
        text += " itemObjectId " + itemObjectId;
        text += " itemCount " + itemCount;
        text += " itemDurability " + itemDurability;
        text += " isEquipped " + isEquipped;
        return text;
    }
}

[System.Serializable]
public class SaveWeather
{
    public TOD_CloudType Clouds;
    public TOD_WeatherType Weather;

    public float timer = 30f; // время генерирования погоды

    public bool isRainNow = false; // идет сейчас дождь?
    public bool changeWeather = false; // текущее состояние погоды 
    public int countWeather = 0;

    //RainController
    public float rainRangeIntensity;
    /// <summary>
    /// These rain values come from weather.rainController in SaveLoad.SetWeather.
    /// </summary>
    public float rainintensity;
    public float rainFogRange;
    //RainEnd
}

[System.Serializable]
public class SavePlayerPet
{
    public NPCColorEnum color;

    public int id = 1007;
    public PlayerPetType type = PlayerPetType.GUARD;

    public SerializableVector3 position;
    public float HP;
    public bool isRiding;

    public SavePlayerPet()
    {

    }

    /// <summary>
    /// position is cast explicitly to SerializableVector3 for storage.
    /// </summary>
    public SavePlayerPet(PlayerPet pet)
    {
        id = pet.id;
        HP = pet.HP;
        type = pet.type;
        position = (SerializableVector3)pet.position;
        isRiding = pet.isRiding;
        color = pet.color;
    }

    /// <summary>
    /// Rotation is not saved, so a restored pet faces Quaternion.identity. An id of 0 leaves
    /// template null; any other id is looked up in the NPC templates.
    /// </summary>
    public PlayerPet GetPet()
    {
        PlayerPet pet = new PlayerPet();
        pet.position = position;
        pet.rotation = Quaternion.identity;
        pet.type = type;
        pet.id = id;
        pet.color = color;
        pet.HP = HP;
        pet.isRiding = isRiding;
        pet.template = id == 0 ? null : ParseObjects.instance.npcs.GetTemplateById(id);
        return pet;

    }

}

[System.Serializable]
public class SaveGameDifficult
{
    /// <summary>
    /// Private, yet still serialized, because BinaryFormatter writes every field not marked
    /// NonSerialized, whatever its access.
    /// </summary>
    private Difficult difficult;

    /// <summary>
    /// Defaults to EASY for new objects; a deserialized one keeps the stored value because this
    /// constructor is not run.
    /// </summary>
    public SaveGameDifficult()
    {
        difficult = Difficult.EASY;
    }

    public SaveGameDifficult(GameDifficult dif)
    {
        difficult = dif.difficult;
    }

    public GameDifficult GetGameDifficult()
    {
        GameDifficult dif = new GameDifficult();
        dif.difficult = difficult;
        return dif;
    }
}

[System.Serializable]
public class SavePlayerPetCollection
{
    public Dictionary<string, TamePetsInfo> pets = new Dictionary<string, TamePetsInfo>();

    public SavePlayerPetCollection()
    {
    }

    /// <summary>
    /// Shares the collection's dictionary instead of copying it, and GetCollection hands that same
    /// dictionary to the new PlayerPetCollection.
    /// </summary>
    public SavePlayerPetCollection(PlayerPetCollection collection)
    {
        pets = collection.pets;
    }

    public PlayerPetCollection GetCollection()
    {
        PlayerPetCollection clt = new PlayerPetCollection();
        clt.pets = pets;
        return clt;
    }
}

[System.Serializable]
public class SavePlayerStatistic
{
    public long time;
    public int daysCount;
    public int Deads;
    public int Kills;
    public int Builds;
    public int CraftItem;
    public float GetDamage;
    public int ShootCount;

    public Dictionary<int, int> KillsDict = new Dictionary<int, int>();

    public Dictionary<string, int> CreateDict = new Dictionary<string, int>();

    public Dictionary<int, int> ResourcesDict = new Dictionary<int, int>();

    public SavePlayerStatistic()
    {
    }

    /// <summary>
    /// Scalars are copied, but the three dictionaries are shared by reference with statistic, as
    /// they are again in GetStatistic.
    /// </summary>
    public SavePlayerStatistic(PlayerStatistic statistic)
    {
        time = statistic.time;
        daysCount = statistic.daysCount;
        Deads = statistic.Deads;
        Kills = statistic.Kills;
        Builds = statistic.Builds;
        CraftItem = statistic.CraftItem;
        GetDamage = statistic.GetDamage;
        ShootCount = statistic.ShootCount;
        KillsDict = statistic.KillsDict;
        CreateDict = statistic.CreateDict;
        ResourcesDict = statistic.ResourcesDict;
    }

    public PlayerStatistic GetStatistic()
    {
        PlayerStatistic statistic = new PlayerStatistic();
        statistic.time = time;
        statistic.daysCount = daysCount;
        statistic.Deads = Deads;
        statistic.Kills = Kills;
        statistic.Builds = Builds;
        statistic.CraftItem = CraftItem;
        statistic.GetDamage = GetDamage;
        statistic.ShootCount = ShootCount;
        statistic.KillsDict = KillsDict;
        statistic.CreateDict = CreateDict;
        statistic.ResourcesDict = ResourcesDict;
        return statistic;
    }
}

namespace Survival.Interface.Game.Quests
{
    [System.Serializable]
    public class QuestProgress
    {
        public int id;
        public int progress;
        public int full;
        public bool completed;

        public override string ToString()
        {
            return "id " + id + " progress " + progress + " full " + full + " completed " + completed;
        }
    }
}

[System.Serializable]
public class SavePlayerStats
{
    /// <summary>
    /// Shared by reference with the PlayerStats passed in or returned by Get; null when built by
    /// the parameterless constructor.
    /// </summary>
    public Dictionary<StatEnum, float> playerStats;

    public SavePlayerStats()
    {
    }

    public SavePlayerStats(PlayerStats stats)
    {
        playerStats = stats.playerStats;
    }

    public PlayerStats Get()
    {
        PlayerStats stats = new PlayerStats();

        stats.playerStats = this.playerStats;
        return stats;
    }
}
