// The world part of the island scene: the group markers with a few world objects for the editor
// tools, the terrain, the pool's prefabs at the paths PullObjects tries, the cell data baked from
// Resources/WorldCells.xml (the editor's "Load from file"), the rain, the water ring and the sky.
using System.Collections.Generic;
using System.Linq;
using BelnoFen.Game.Utility.WorldCell;
using SurvivalClient.EditorHelper;
using UnityEngine;
using WelneTo.Helper;

public static partial class SceneBuilder
{
    static partial void WireWorld()
    {
        var world = Root<WorldToCellLoad>();
        var player = Root<UserControlPerson>().transform;

        var terrain = Child(world.transform, "Terrain");
        terrain.tag = "Map";
        terrain.layer = LayerMask.NameToLayer("Terrain");
        // With its centre at (3000, -0.5, 3000) and a 6000 x 1 x 6000 box, the terrain spans 0 to
        // 6000 on x and z and its top face lies at y = 0.
        terrain.transform.position = new Vector3(3000, -0.5f, 3000);
        terrain.AddComponent<BoxCollider>().size = new Vector3(6000, 1, 6000);

        // The one control pixel is pure red, the channel that the scatter template below names as
        // "R".
        var control = new Texture2D(1, 1);
        control.SetPixel(0, 0, Color.red);
        terrain.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Terrain" };
        terrain.GetComponent<MeshRenderer>().sharedMaterial.SetTexture("_Control", control);
        var scatter = Child(world.transform, "Scatter").AddComponent<SwapPrefabOnIsland>();
        // PointLD stays where Child puts it, while PointRU moves to (1000, 0, 1000); the four
        // polygon points trace that square's corners in order.
        scatter.PointLD = Child(scatter.transform, "LD").transform;
        scatter.PointRU = Child(scatter.transform, "RU").transform;
        scatter.PointRU.position = new Vector3(1000, 0, 1000);
        scatter.PoligonParent = Child(scatter.transform, "Poligon").transform;
        foreach (var (x, z) in new[] { (0, 0), (0, 1000), (1000, 1000), (1000, 0) })
            Child(scatter.PoligonParent, "p").transform.position = new Vector3(x, 0, z);
        scatter.newTestParent = Child(scatter.transform, "Scattered").transform;
        scatter.Templates = new List<PutTemplates> { new PutTemplates { Channel = "R", templates = new List<PutTemplate> { new PutTemplate { Object = Prefab("prefab/Static/palm2") } } } };

        var save = Root<WorldCellSave>();
        // Over the save bounds of 0 to 6000, a cell size of 2000 gives 6000 / 2000 = 3 cells per
        // side, or 9 cells in all.
        save.CELL_SIZE = 2000;
        world.gameObject.AddComponent<SetUniqueIdResources>();
        world.gameObject.AddComponent<SetUniqueIdAnimals>();
        save.vPointLD.position = Vector3.zero;
        save.vPointRU.position = new Vector3(6000, 0, 6000);

        var statics = Child(world.transform, "WorldStatic");
        statics.AddComponent<WorldGroupeStaticObject>();
        statics.AddComponent<SetOnTerrain>();
        statics.AddComponent<ChechPosition>();
        // The plain Place takes x, then z, then height, so ("palm2", 500, 500, 10) stands at (500,
        // 10, 500).
        Place(statics, "palm2", 500, 500, 10); Place(statics, "palm2", 520, 480, 10); Place(statics, "stone1", 5500, 5500, 10);
        Place(statics, "palm2", 500.5f, 500, 10);
        var unsorted = Child(world.transform, "Unsorted");
        var sort = unsorted.AddComponent<SortToGrope>();
        sort.strPrefix = "palm";
        sort.Groupe = statics.transform;
        // "palm2" starts with the sort prefix "palm" and "bush" does not.
        Place(unsorted, "palm2", 540, 520, 10); Place(unsorted, "bush", 560, 520, 10);

        var uniques = Child(world.transform, "WorldUnique");
        uniques.AddComponent<WorldGroupeUniqueObject>();
        uniques.AddComponent<UniqueIdGroupResources>().Type = 1;
        // In the generic Place the last number is the typeId rather than a height, so these trees
        // stand at y = 0 with typeId 1.
        Place<ResourceObject>(uniques, "tree1", 600, 600, 1); Place<ResourceObject>(uniques, "tree1", 5400, 5400, 1);
        Place<ResourceObject>(uniques, "tree1", 3000, 3000, 1);
        // one unique-object group per resource type, as the editor scene holds them
        foreach (var (name, type, x) in new[] { ("bigstone1", 2, 620), ("bush1", 3, 640), ("appletree1", 4, 660) })
        {
            var group = Child(world.transform, "WorldUnique" + type);
            group.AddComponent<WorldGroupeUniqueObject>();
            group.AddComponent<UniqueIdGroupResources>().Type = type;
            Dress(Place<ResourceObject>(group, name, x, 600, type));
        }

        var animals = Child(world.transform, "WorldAnimal");
        animals.AddComponent<WorldGroupeAnimalObject>();
        Place<AnimalObject>(animals, "Stego", 700, 700, 1).uniqueId = 1000001;
        Place<AnimalObject>(animals, "Galimim", 5300, 5300, 2).uniqueId = 2000001;
        // Passing true also dresses inactive animals.
        foreach (var a in animals.GetComponentsInChildren<AnimalObject>(true)) Dress(a);

        Prefab("prefab/Static/Stones/stone1");
        // The tree prefab's typeId 1 matches the tree1 objects placed in WorldUnique.
        var tree = Prefab("prefab/Resources/tree1").AddComponent<ResourceObject>();
        tree.typeId = 1;
        foreach (var (name, id) in new[] { ("bigstone1", 2), ("bush1", 3), ("appletree1", 4) })
        {
            var r = Prefab("prefab/Resources/" + name).AddComponent<ResourceObject>();
            r.typeId = id;
            Dress(r);
        }
        // Append adds the tree prefab to the WorldUnique objects, so a single loop dresses both;
        // neither was dressed earlier.
        foreach (var r in uniques.GetComponentsInChildren<ResourceObject>(true).Append(tree)) Dress(r);
        uniques.AddComponent<SwapOnPrefab>().Template = tree.gameObject;
        foreach (var (name, id) in new[] { ("Stego", 1), ("Galimim", 2) })
        {
            // The prefab typeIds 1 and 2 match the Stego and Galimim placed in WorldAnimal.
            var p = Prefab("prefab/Dinos/" + name);
            var animal = p.AddComponent<AnimalObject>();
            animal.typeId = id;
            Dress(animal);
        }

        world.TargetPoint = player;
        // The cell load runs at this point, after every group, placed object and prefab above
        // exists and the target point is set.
        Engine.Call(world, "WorldCellLoad");

        var rain = Root<RainController>();
        rain.Player = player;
        // SetAsFirstSibling moves the particles to child index 0 of the rain object.
        Child(rain.transform, "RainParticles").AddComponent<ParticleSystem>().transform.SetAsFirstSibling();

        player.gameObject.AddComponent<WaterCollision>();
        var sea = Child(world.transform, "Sea");
        sea.tag = "Water";
        sea.layer = LayerMask.NameToLayer("Water");
        // A 2000 x 2 x 2000 box centred at (5000, 34, 1000) covers x 4000 to 6000, z 0 to 2000 and
        // y 33 to 35; the fish below sits inside that footprint, 13 below its bottom face.
        sea.transform.position = new Vector3(5000, 34, 1000);
        var seaBox = sea.AddComponent<BoxCollider>();
        seaBox.size = new Vector3(2000, 2, 2000);
        seaBox.isTrigger = true;

        var fish = Child(world.transform, "Fish");
        fish.transform.position = new Vector3(5000, 20, 1000);
        var force = fish.AddComponent<FishForce>();
        force.Head = Child(fish.transform, "Head").transform;
        force.Tail = Child(fish.transform, "Tail").transform;

        var wallTorch = Child(world.transform, "WallTorch");
        Child(wallTorch.transform, "Handle");
        var flame = Child(wallTorch.transform, "Flame");
        flame.AddComponent<Light>();
        // Over a span of 0 to 3 the curve dips from 1 to 0.6 and rises back to 1.
        flame.AddComponent<Torch>().ac = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1.5f, 0.6f), new Keyframe(3, 1));
        // The Fire child starts inactive.
        Child(wallTorch.transform, "Fire").SetActive(false);

        var sky = Root<SkyboxSwap>();
        sky.SkyboxMaterial = new Material { name = "Skybox" };
        // Three times of day by six sides add 18 textures to the sky's existing lists, with names
        // such as "DayFront".
        foreach (var (list, time) in new[] { (sky.DayTextures, "Day"), (sky.NightTextures, "Night"), (sky.EveningTextures, "Evening") })
            foreach (var side in new[] { "Front", "Back", "Left", "Right", "Up", "Down" })
                list.Add(new Texture2D(1, 1) { name = time + side });
    }

    private static GameObject Place(GameObject group, string name, float x, float z, float y = 0)
    {
        var go = Child(group.transform, name);
        go.transform.position = new Vector3(x, y, z);
        return go;
    }

    private static T Place<T>(GameObject group, string name, float x, float z, int typeId) where T : UniqueObject
    {
        var u = Place(group, name, x, z).AddComponent<T>();
        u.typeId = typeId;
        return u;
    }

    /// <summary>An animal's manager, the tag and the box that the auto target looks for.</summary>
    private static void Dress(AnimalObject a)
    {
        a.gameObject.AddComponent<AnimalComponentManager>();
        a.gameObject.tag = "Animals";
        a.gameObject.AddComponent<BoxCollider>().size = new Vector3(4, 4, 4);
    }

    /// <summary>A renderer with the static material, the dissolve material beside it, the tag and a box.</summary>
    private static void Dress(ResourceObject r)
    {
        r.gameObject.tag = "Resources";
        r.gameObject.AddComponent<BoxCollider>().size = new Vector3(2, 10, 2);
        r.staticMat = new[] { TreeMat };
        r.dissolvingMat = new[] { TreeDissolve };
        r.gameObject.AddComponent<MeshRenderer>().sharedMaterials = new[] { TreeMat };
    }

    /// <summary>
    /// Every dressed resource shares these two materials.
    /// </summary>
    private static readonly Material TreeMat = new Material { name = "Tree" }, TreeDissolve = new Material { name = "TreeDissolve" };

    private static GameObject Prefab(string path)
    {
        // The name is the path after its last '/', so "prefab/Dinos/Stego" gives "Stego"; a path
        // with no '/' keeps its whole text, because LastIndexOf returns -1.
        var go = Engine.MakePrefab(new GameObject(path.Substring(path.LastIndexOf('/') + 1)));
        Resources.Register(path, go);
        return go;
    }
}
