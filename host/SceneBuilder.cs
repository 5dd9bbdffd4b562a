// Builds the game's scene as the editor would hold it: each listed object with the game's own
// components; every serialized field left null gets the scene's object of its type, else a child
// object carrying that component (a prefab, kept out of the scene, for fields named *prefab* or
// *template*); serializable settings objects are created. Then the Zenject installers run, the
// objects are activated (Awake, OnEnable) and the start-up runs as the launcher and the menu would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Survival.Interface.Game.Offer;
using Survival.Interface.Game.Sales;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class SceneBuilder
{
    private const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    internal static readonly List<Component> roots = new List<Component>();

    /// <summary>The island scene's objects: name, components, active at start.</summary>
    private static readonly (string name, Type[] types, bool active)[] island =
    {
        ("Main Camera", new[] { typeof(Camera) }, true),
        ("SceneIsland", new[] { typeof(SceneIsland), typeof(AverageFPS) }, true),
        ("Player", new[] { typeof(UserControlPerson), typeof(ThirdPersonCharacter), typeof(Rigidbody), typeof(CapsuleCollider), typeof(Animator), typeof(EquipmentController), typeof(PlayerSound), typeof(PlayerMoveSound) }, true),
        ("SceneController", new[] { typeof(SceneController) }, true),
        ("HUD", new[] { typeof(JoystickController), typeof(SlidersController), typeof(StatsCounter), typeof(UpdateGameTime), typeof(BalanceWindow) }, true),
        ("SaveManager", new[] { typeof(SaveManager), typeof(AutoSave) }, true),
        ("GameManagers", new[] { typeof(DoOnMainThread), typeof(GetSpawnPoint), typeof(MyMusic), typeof(EssencesBonusManager) }, true),
        ("Quests", new[] { typeof(Survival.Incendent.AtomicActionChecker), typeof(Survival.Timer.TimerChecker), typeof(Survival.Incendent.IncendentChecker) }, true),
        ("Offers", new[] { typeof(OfferChecker), typeof(SalesChecker) }, true),
        ("Installers", new[] { typeof(OfferInstaller), typeof(Survival.Incendent.QuestInstaller) }, true),
        ("RewardPanel", new[] { typeof(RewardPanel) }, true),
        ("GoToShop", new[] { typeof(GoToShop) }, false),
        ("SceneQuest", new[] { typeof(SceneQuest) }, true),
        ("SceneOther", new[] { typeof(SceneOther) }, true),
        ("SceneOffer", new[] { typeof(SceneOffer) }, true),
        ("SceneOption", new[] { typeof(SceneOption) }, true),
        ("SceneRoulette", new[] { typeof(SceneRoulette) }, true),
        ("Sounds", new[] { typeof(MenuSound), typeof(ClickSound) }, true),
        ("PushController", new[] { typeof(PushController) }, true),
        ("SceneTutorial", new[] { typeof(SceneTutorial) }, true),
        ("SceneNews", new[] { typeof(SceneNews) }, true),
        ("Building", new[] { typeof(BuildScript), typeof(Survival.Building.SpawnBuildingController) }, true),
        ("PanelBuilding", new[] { typeof(Survival.Interface.Game.Building.PanelBuilding) }, false),
        ("World", new[] { typeof(BelnoFen.Game.Utility.WorldCell.WorldToCellLoad), typeof(BelnoFen.Game.Utility.WorldCell.WorldCellSave), typeof(PullObjects), typeof(SpawnAnimalController), typeof(SpawnResourceController), typeof(TameManager) }, true),
        ("Sky", new[] { typeof(TOD_Sky), typeof(TOD_Weather), typeof(SkyboxSwap) }, true),
        ("Rain", new[] { typeof(RainController) }, true),
        ("Water", new[] { typeof(WaterCircle), typeof(ParticleSystem) }, true),
    };

    public static void Start()
    {
        var instance = MApplication.instance;
        UnityEngine.SceneManagement.SceneManager.LoadScene("Island");
        Engine.Step();
        // What the missing menu does: open a slot (0 unless PROGRAM_SLOT names another), or start a new game there.
        int slot = int.TryParse(Environment.GetEnvironmentVariable("PROGRAM_SLOT"), out var s) ? s : 0;
        SaveController.CurrentSlot = slot;
        var save = Object.FindObjectOfType<SaveManager>();
        Safe(() => { if (!save.LoadGame(slot)) save.NewGame(); });
        Safe(() => Object.FindObjectOfType<OfferChecker>().Init());
        Safe(() => Object.FindObjectOfType<SalesChecker>().Init());
        Engine.Step();
    }

    /// <summary>As in Unity, one script's exception is logged and the others go on.</summary>
    private static void Safe(Action step)
    {
        try { step(); }
        catch (Exception e) { Debug.LogException(e); }
    }

    public static void Quit()
    {
        foreach (var c in Object.FindObjectsOfType<MonoBehaviour>()) Engine.Call(c, "OnApplicationQuit");
        MApplication.instance.OnApplicationQuit();
        Application.Quit();
    }

    public static void Build(string scene)
    {
        var objects = Objects(island.Select(o => (o.name, o.types)));
        WireApp(); WirePlayer(); WireQuests(); WireOffers(); WireRoulette(); WireBuilding(); WireWorld();
        Zenject.SceneContext.Run();
        for (int i = 0; i < objects.Count; i++) if (island[i].active) objects[i].SetActive(true);
    }

    /// <summary>Each object inactive with its components, then their null serialized fields wired: the island's, or a test's few.</summary>
    internal static List<GameObject> Objects(IEnumerable<(string name, Type[] types)> list)
    {
        roots.Clear();
        var objects = new List<GameObject>();
        foreach (var (name, types) in list)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            if (name == "Main Camera") go.tag = "MainCamera";
            foreach (var t in types) roots.Add(go.AddComponent(t));
            objects.Add(go);
        }
        foreach (var c in roots.ToArray()) Wire(c, c.transform, 0);
        return objects;
    }

    // Each part's own scene wiring (array sizes, prefabs, registered resources), in host/Scene<Part>.cs.
    static partial void WireApp();
    static partial void WirePlayer();
    static partial void WireQuests();
    static partial void WireOffers();
    static partial void WireRoulette();
    static partial void WireBuilding();
    static partial void WireWorld();

    /// <summary>The scene's object carrying a component of type T (for the parts' wiring).</summary>
    private static T Root<T>() where T : Component => (T)roots.FirstOrDefault(r => r is T);

    /// <summary>Fills the null serialized fields of a component or settings object.</summary>
    internal static void Wire(object o, Transform owner, int depth)
    {
        for (var type = o.GetType(); type != null && type != typeof(object) && type.Assembly != typeof(GameObject).Assembly; type = type.BaseType)
        {
            foreach (var f in type.GetFields(Inst | BindingFlags.DeclaredOnly))
            {
                if (!(f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) || f.IsInitOnly || f.IsNotSerialized || f.IsStatic) continue;
                var ft = f.FieldType;
                var v = f.GetValue(o);
                if (v != null && !(v is Object uo && !uo)) continue;
                bool prefab = f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 || f.Name.IndexOf("template", StringComparison.OrdinalIgnoreCase) >= 0;
                if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)
                {
                    var existing = roots.FirstOrDefault(b => ft.IsInstanceOfType(b));
                    if (existing != null && !prefab) { f.SetValue(o, existing); continue; }
                    if (depth > 3) continue;
                    var go = prefab ? Engine.MakePrefab(new GameObject(f.Name)) : Child(owner, f.Name);
                    var comp = ft == typeof(Transform) ? go.transform : go.GetComponent(ft) ?? go.AddComponent(ft);
                    f.SetValue(o, comp);
                    Wire(comp, go.transform, depth + 1);
                }
                else if (ft == typeof(GameObject)) f.SetValue(o, prefab ? Engine.MakePrefab(new GameObject(f.Name)) : Child(owner, f.Name));
                else if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(ft));
                else if (ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && ft.IsSerializable && ft != typeof(string)
                         && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null && depth <= 3)
                {
                    var settings = Activator.CreateInstance(ft);
                    f.SetValue(o, settings);
                    Wire(settings, owner, depth + 1);
                }
            }
        }
    }

    private static GameObject Child(Transform owner, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(owner, false);
        return go;
    }
}
