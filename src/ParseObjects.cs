using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Assets.Scripts.Parse.NewsCollection;
using Survival;
using Survival.Incendent;
using Survival.Interface.Game.Offer;
using Survival.Interface.Game.Sales;
using Survival.Interface.RewardedChest;
using UnityEngine;

/// <summary>
/// The game data read from Resources/data on first use, and the player's own quest, offer and
/// sale state kept under persistentDataPath/data: assigning one of those saves it.
/// </summary>
public class ParseObjects
{
    private const string IncendentsPath = "data/incendents";
    private const string RoulettePath = "data/roulette";
    private const string IncendentsSave = "data/currentIncendents";
    private const string OffersSave = "data/currentOffers";

    private static ParseObjects _instance;

    public ItemCollection items;
    public RecipeCollection recipes;
    public NPCCollection npcs;
    public DefaultCollection defaultValue;
    public ResourcesCollection resources;
    public ShopCollection shop;
    public QuestCollection quests;
    public RewardChestAward rewardChest;
    public NewsCollection news;

    public OffersCollections Offers { get; private set; }
    public SalesCollection Sales { get; private set; }

    private IncendentConfigCollection _incendent;
    private RouletteCollection _roulette;
    private CurrentUserIncendents _currentUserIncendents;
    private CurrentUserOffers _currentUserOffers;
    private CurrentUserSale _currentUserSale;

    public static ParseObjects instance
    {
        get
        {
            if (_instance == null)
                _instance = new ParseObjects();
            return _instance;
        }
    }

    private ParseObjects()
    {
        items = ItemCollection.LoadFromTextAsset("data/items");
        recipes = RecipeCollection.LoadFromTextAsset("data/recipes");
        npcs = NPCCollection.LoadFromTextAsset("data/npcs");
        defaultValue = DefaultCollection.LoadFromTextAsset("data/default");
        resources = ResourcesCollection.LoadFromTextAsset("data/resources");
        shop = ShopCollection.LoadFromTextAsset("data/shop");
        quests = QuestCollection.LoadFromTextAsset("data/quests");
        rewardChest = RewardChestAward.LoadFromTextAsset("data/rewardChest");
        news = NewsCollection.LoadFromTextAsset("data/news");
        Offers = OffersCollections.LoadFromTextAsset("data/offers");
        Sales = SalesCollection.LoadFromTextAsset("data/sales");

        string dataPath = Application.persistentDataPath + "/data";
        Directory.CreateDirectory(dataPath);
        _currentUserIncendents = LoadState<CurrentUserIncendents>("current_user_incendents", IncendentsSave);
        _currentUserOffers = LoadState<CurrentUserOffers>("current_user_offers", OffersSave);
        _currentUserSale = CurrentUserSale.LoadFromPersistentData(dataPath);
    }

    /// <summary>
    /// Set to null to have the quest config read again (new game).
    /// </summary>
    public IncendentConfigCollection incendent
    {
        get
        {
            if (_incendent == null)
                _incendent = IncendentConfigCollection.LoadFromTextAsset(IncendentsPath);
            return _incendent;
        }
        set { _incendent = value; }
    }

    public RouletteCollection roulette
    {
        get
        {
            if (_roulette == null)
                _roulette = RouletteCollection.LoadFromTextAsset(RoulettePath);
            return _roulette;
        }
    }

    /// <summary>
    /// Frees the roulette table when its screen closes; it is read again on the next use.
    /// </summary>
    public void ClearRoulette()
    {
        _roulette = null;
    }

    public CurrentUserIncendents CurrentUserIncendents
    {
        get { return _currentUserIncendents; }
        set
        {
            _currentUserIncendents = value;
            LoadSaveHelper.SaveWithBackup("current_user_incendents", Snapshot(value, "current_user_incendents"), IncendentsSave);
        }
    }

    public CurrentUserOffers CurrentUserOffers
    {
        get { return _currentUserOffers; }
        set
        {
            _currentUserOffers = value;
            LoadSaveHelper.SaveWithBackup("current_user_offers", Snapshot(value, "current_user_offers"), OffersSave);
        }
    }

    public CurrentUserSale CurrentUserSale
    {
        get { return _currentUserSale; }
        set
        {
            _currentUserSale = value;
            CurrentUserSale.SaveCurrentUserSales(Snapshot(value, "current_user_sales"));
        }
    }

    /// <summary>
    /// Reads main, then the Old copy; with neither readable the player starts with empty state.
    /// </summary>
    public static T LoadState<T>(string root, string path) where T : class, new()
    {
        var serializer = new XmlSerializer(typeof(T), new XmlRootAttribute(root));
        string actualPath;
        if (!LoadSaveHelper.CheckCurrentAndOld(path, out actualPath, serializer))
            return new T();
        using (XmlReader reader = XmlReader.Create(actualPath))
            return serializer.Deserialize(reader) as T;
    }

    /// <summary>
    /// Written at once (not on a worker thread), so a save made on quit is not lost.
    /// </summary>
    public static void SaveState<T>(string root, string path, T value) where T : class
    {
        Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "data"));
        using (var writer = new StreamWriter($"{Application.persistentDataPath}/{path}.xml", false))
            new XmlSerializer(typeof(T), new XmlRootAttribute(root)).Serialize(writer, value);
    }

    /// <summary>
    /// A copy for the background save, so the game can go on changing the live object.
    /// </summary>
    private static T Snapshot<T>(T value, string root) where T : class
    {
        var serializer = new XmlSerializer(typeof(T), new XmlRootAttribute(root));
        var writer = new StringWriter();
        serializer.Serialize(writer, value);
        return serializer.Deserialize(new StringReader(writer.ToString())) as T;
    }
}
