/*
 * Checks the world cell streaming and its tools. BakeAndLoad bakes the marker objects under the
 * static, unique and animal groups into the cell file. It then loads that file into a streamer
 * following a target and restores the shipped file. The tests check the baked cells and loading
 * and unloading around a moving player through the PullObjects pool. They also check unique id
 * ranges, respawn of despawned animals and resources as play time passes, and the scatter tool
 * filling its grid.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelnoFen.Data;
using BelnoFen.Game.Utility.WorldCell;
using SurvivalClient.EditorHelper;
using UnityEngine;
using WelneTo.Helper;
using Xunit;

public class WorldTests
{
    /// <summary>
    /// Position is set after parenting, so the object sits at (x, 0, z) whatever the group's scale;
    /// an inactive one shows that hidden markers are skipped.
    /// </summary>
    private static GameObject Put(Transform group, string name, float x, float z, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(group, false);
        go.transform.position = new Vector3(x, 0, z);
        go.SetActive(active);
        return go;
    }

    private static Transform Group<T>(string name) where T : Component => new GameObject(name).AddComponent<T>().transform;

    /// <summary>
    /// Advances n frames so streaming and respawn checks spread over frames can run.
    /// </summary>
    private static void Steps(int n) { for (int i = 0; i < n; i++) Engine.Step(); }

    /// <summary>Bakes the scene's markers into the cell file with 1000-unit cells over 0..6000 and loads it into a streamer
    /// following target; the shipped cell file is put back after.</summary>
    private static WorldToCellLoad BakeAndLoad(Transform target)
    {
        var save = new GameObject("World").AddComponent<WorldCellSave>();
        // Corners at (0, 0, 0) and (6000, 0, 6000) with 1000-unit cells make a 6 × 6 grid of 36
        // cells.
        save.CELL_SIZE = 1000;
        save.vPointLD = new GameObject("LD").transform;
        save.vPointRU = new GameObject("RU").transform;
        save.vPointRU.position = new Vector3(6000, 0, 6000);
        string path = WorldToCellPointCollection.GetPath();
        // The shipped cell file's text, or null when there is none, is kept to be put back.
        string shipped = File.Exists(path) ? File.ReadAllText(path) : null;
        try
        {
            save.SaveWorldPosition();
            var load = save.gameObject.AddComponent<WorldToCellLoad>();
            load.TargetPoint = target;
            load.WorldObject = new GameObject("Cells").transform;
            Engine.Call(load, "WorldCellLoad");
            return load;
        }
        finally
        {
            // The finally block puts the shipped file back even if baking or loading throws; with
            // no shipped file the baked one is deleted.
            if (shipped != null) File.WriteAllText(path, shipped); else File.Delete(path);
        }
    }

    [Fact]
    public void BakedCellFileReadBackHoldsTheSameObjectsPerCell()
    {
        TestEnv.Fresh();
        var statics = Group<WorldGroupeStaticObject>("Static");
        // The group's scale of 2 is expected on each baked object.
        statics.localScale = new Vector3(2, 2, 2);
        Put(statics, "palm2", 500, 500);
        Put(statics, "palm2", 1500, 500);
        Put(statics, "hidden", 500, 600, false);
        var uniques = Group<WorldGroupeUniqueObject>("Unique");
        Put(uniques, "tree1", 2500, 2500).AddComponent<ResourceObject>().uniqueId = 1000007;
        // Only the tree with a ResourceObject is baked as unique; the bare object beside it is
        // not.
        Put(uniques, "notUnique", 2500, 2500);
        var animals = Group<WorldGroupeAnimalObject>("Animals");
        // This animal lies outside the 0..6000 bounds.
        Put(animals, "Stego", 9000, -50).AddComponent<AnimalObject>().uniqueId = 1000001;

        var cells = BakeAndLoad(new GameObject("Player").transform).dictResourcesCell;

        Assert.Equal(36, cells.Length);
        Assert.Null(cells[0].info.staticObjectListTemplate.Find(t => t.name == "hidden"));
        var palm = Assert.Single(cells[0].info.staticObjectListTemplate);
        Assert.Equal(new Vector3(500, 0, 500), (Vector3)palm.position);
        Assert.Equal(new Vector3(2, 2, 2), (Vector3)palm.scale);
        Assert.Equal("palm2", Assert.Single(cells[1].info.staticObjectListTemplate).name);
        // Cells are indexed z × 6 + x: (500, 500) is cell 0, (1500, 500) cell 1 and (2500, 2500)
        // cell 14.
        var tree = Assert.Single(cells[2 * 6 + 2].info.uniqueObjectListTemplate);
        Assert.Equal(("tree1", 1000007), (tree.name, tree.uniqueId));
        // Outside the bounds: the nearest edge cell (x 5, z 0).
        Assert.Equal(1000001, Assert.Single(cells[5].info.animalObjectListTemplate).uniqueId);
        // A cell's RealPos is its centre: cell 2 spans x 2000..3000 and z 0..1000.
        Assert.Equal(new Vector3(2500, 0, 500), (Vector3)cells[2].info.RealPos);
    }

    [Fact]
    public void StreamingLoadsNearCellsAndReturnsFarOnesToThePool()
    {
        TestEnv.Fresh();
        // The prefab is registered so the pool can build palm2 objects when their cell loads.
        Resources.Register("prefab/Static/palm2", Engine.MakePrefab(new GameObject("palm2")));
        new GameObject("Pool").AddComponent<PullObjects>();
        var statics = Group<WorldGroupeStaticObject>("Static");
        Put(statics, "palm2", 500, 500);     // cell centre (500,500)
        Put(statics, "palm2", 2600, 400);    // cell centre (2500,500): 2000 from the player, the load radius
        Put(statics, "palm2", 3600, 500);    // cell centre (3500,500): 3000 away
        var player = new GameObject("Player").transform;
        player.position = new Vector3(500, 0, 500);
        var load = BakeAndLoad(player);
        var loaded = load.WorldObject;

        // After sixty frames the cells 0 and 2000 away are loaded and the one 3000 away is not.
        Steps(60);
        Assert.Equal(2, loaded.childCount);
        Assert.Equal(new[] { 500f, 2600f }, Enumerable.Range(0, 2).Select(i => loaded.GetChild(i).position.x).OrderBy(x => x));

        // 2600 from the first cell: past the load radius but inside the unload radius (3000), so it stays.
        player.position = new Vector3(3100, 0, 500);
        Steps(60);
        // The third palm's cell, now 400 away, loads too.
        Assert.Equal(3, loaded.childCount);

        player.position = new Vector3(5500, 0, 5500);
        Steps(60);
        // At (5500, 5500) every cell is more than 3000 away, so all three palms go back to the
        // pool, inactive and listed under their name.
        Assert.Equal(0, loaded.childCount);
        Assert.All(PullObjects.instance.child["palm2"], o => Assert.False(o.activeSelf));
        Assert.Equal(3, PullObjects.instance.child["palm2"].Count);
    }

    [Fact]
    public void PoolReusesReturnedObjectsAndForgetsDestroyedNames()
    {
        TestEnv.Fresh();
        Resources.Register("prefab/Static/Stones/rock", Engine.MakePrefab(new GameObject("rock")));
        new GameObject("Pool").AddComponent<PullObjects>();
        var a = PullObjects.Get("rock");
        a.SetActive(true);
        // a is active, so Get builds a second object named after the prefab.
        var b = PullObjects.Get("rock");
        Assert.NotSame(a, b);
        Assert.Equal("rock", b.name);
        // Return hides a, and the next Get hands it back; an unregistered name gives null.
        PullObjects.Return(a);
        Assert.False(a.activeSelf);
        Assert.Same(a, PullObjects.Get("rock"));
        Assert.Null(PullObjects.Get("nothing"));

        // Once both objects are returned with true, the pool forgets the name in its object lists
        // and its prefab cache.
        PullObjects.Return(a, true);
        PullObjects.Return(b, true);
        Assert.False(PullObjects.instance.child.ContainsKey("rock"));
        Assert.False(PullObjects.instance.loadPrefab.ContainsKey("rock"));
    }

    [Fact]
    public void UniqueIdsStayInTheirTypeRange()
    {
        TestEnv.Fresh();
        var first = Group<UniqueIdGroupResources>("Trees");
        first.GetComponent<UniqueIdGroupResources>().Type = 2;
        var r1 = Put(first, "tree", 0, 0).AddComponent<ResourceObject>();
        var r2 = Put(first, "tree", 1, 0).AddComponent<ResourceObject>();
        // An id already inside the type's range is kept.
        r2.uniqueId = 2000005;
        var second = Group<UniqueIdGroupResources>("MoreTrees");
        second.GetComponent<UniqueIdGroupResources>().Type = 2;
        var r3 = Put(second, "tree", 2, 0).AddComponent<ResourceObject>();
        var a1 = Put(first, "Stego", 0, 0).AddComponent<AnimalObject>();
        var a2 = Put(first, "Stego", 0, 1).AddComponent<AnimalObject>();
        a1.typeId = a2.typeId = 3;
        var tools = new GameObject("Tools");
        tools.AddComponent<SetUniqueIdResources>().Set();
        tools.AddComponent<SetUniqueIdAnimals>().Set();

        // Kept ids stay; the groups of one type share one count, in whichever order they are found.
        Assert.Equal(2000005, r2.uniqueId);
        // r1 and r3 share one count for type 2, skip r2's 2000005 and land between 2000000 and
        // 2000002 in either order.
        Assert.Contains(2000000, new[] { r1.uniqueId, r3.uniqueId });
        Assert.NotEqual(r1.uniqueId, r3.uniqueId);
        Assert.All(new[] { r1, r3 }, r => Assert.InRange(r.uniqueId, SetUniqueIdResources.GetMinValue(2), 2000002));
        // The group's type is copied onto its resources.
        Assert.Equal(2, r3.typeId);
        // Animals of type 3 get 3000001 and 3000002 in order.
        Assert.Equal(new[] { 3000001, 3000002 }, new[] { a1.uniqueId, a2.uniqueId });
        Assert.Equal((2000000, 2999999), (SetUniqueIdResources.GetMinValue(2), SetUniqueIdResources.GetMaxValue(2)));
    }

    [Fact]
    public void DespawnedAnimalStaysHiddenUntilItsTimeThenComesBack()
    {
        TestEnv.Fresh();
        var tracker = MyPlayer.instance.animals;
        var spawner = new GameObject("Spawn").AddComponent<SpawnAnimalController>();
        // The spawner is loaded so despawned animals are checked for respawn.
        spawner.Load();
        var stego = new GameObject("Stego").AddComponent<AnimalObject>();
        stego.uniqueId = 1000001;
        WorldEvents.UpdateWorldCell(new List<UniqueObject> { stego }, UniqueObjectType.Animal, true);

        tracker.Despawn(1000001);
        Assert.False(stego.gameObject.activeSelf);
        // Show makes it visible again before the cell reload.
        stego.Show();
        // A cell loading it again while it is still despawned hides it.
        WorldEvents.UpdateWorldCell(new List<UniqueObject> { stego }, UniqueObjectType.Animal, true);
        Assert.False(stego.gameObject.activeSelf);

        // One unit of play time before ANIMAL_RESPAWN_TIME it stays hidden; at that time it
        // returns within forty frames and leaves the despawn list.
        MyPlayer.instance.statistic.time = MyPlayer.ANIMAL_RESPAWN_TIME - 1;
        Steps(40);
        Assert.False(stego.gameObject.activeSelf);
        MyPlayer.instance.statistic.time = MyPlayer.ANIMAL_RESPAWN_TIME;
        Steps(40);
        Assert.True(stego.gameObject.activeSelf);
        Assert.True(tracker.isNotDespawned(1000001));
    }

    [Fact]
    public void DespawnedResourceComesBackAfterItsTemplatesTime()
    {
        TestEnv.Fresh();
        new GameObject("Spawn").AddComponent<SpawnResourceController>().Load();
        var stone = new GameObject("BigStone").AddComponent<ResourceObject>();
        stone.uniqueId = 2000000;
        stone.staticMat = stone.dissolvingMat = new Material[0];
        WorldEvents.UpdateWorldCell(new List<UniqueObject> { stone }, UniqueObjectType.Unique, true);
        MyPlayer.instance.resources.Despawn(2000000);

        // BigStone (type 2) has respawn="900" in resources.xml.
        MyPlayer.instance.statistic.time = 899;
        // At 899 it stays hidden for ninety frames; at 900 it is back within forty.
        Steps(90);
        Assert.False(stone.gameObject.activeSelf);
        MyPlayer.instance.statistic.time = 900;
        Steps(40);
        Assert.True(stone.gameObject.activeSelf);
    }

    [Fact]
    public void TheScatterFillsEveryCellOfItsGrid()
    {
        TestEnv.Fresh();
        // The ground is a 100 × 100 box centred at (50, 50), tagged Map, with a 1 × 1 _Control
        // texture on its material.
        var ground = Put(null, "Terrain", 50, 50);
        ground.tag = "Map";
        ground.AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
        ground.AddComponent<MeshRenderer>().sharedMaterial = new Material();
        ground.GetComponent<MeshRenderer>().sharedMaterial.SetTexture("_Control", new Texture2D(1, 1));
        var scatter = new GameObject("Scatter").AddComponent<SwapPrefabOnIsland>();
        // The area runs from (0, 0) to (90, 90), and the polygon's four points are the same
        // square's corners.
        scatter.PointLD = Put(null, "LD", 0, 0).transform;
        scatter.PointRU = Put(null, "RU", 90, 90).transform;
        scatter.PoligonParent = new GameObject("Poligon").transform;
        foreach (var (x, z) in new[] { (0, 0), (0, 90), (90, 90), (90, 0) }) Put(scatter.PoligonParent, "p", x, z);
        scatter.newTestParent = new GameObject("Scattered").transform;
        // One item per cell from the single template on channel R.
        scatter.itemInCell = 1;
        scatter.Templates = new List<PutTemplates> { new PutTemplates { Channel = "R", templates = new List<PutTemplate> { new PutTemplate { Object = Engine.MakePrefab(new GameObject("palm2")) } } } };
        scatter.SwapAround();
        Engine.Step();
        // Nine children show that each cell of the grid got its one item.
        Assert.Equal(9, scatter.newTestParent.childCount);
    }
}
