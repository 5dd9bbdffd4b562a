/*
 * Tests building placement through BuildScript and SpawnBuildingController. Scene rebuilds the
 * world for each test: a flat ground box, both controllers on the island object, a tagged main
 * camera used to aim, four piece prefabs registered as resources, and three of each piece item in
 * the player's inventory. Place aims the camera, starts placing an item and steps one frame so the
 * ghost piece is positioned and judged; Ghost reads BuildScript's private block field by
 * reflection. Confirming goes through BuildObject, which either registers the piece under a unique
 * id and takes one item, or destroys an invalid ghost.
 */
using System.Collections.Generic;
using Survival.Building;
using Survival.Interface.Game.Building;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BuildingTests
{
    /// <summary>
    /// These three fields are set afresh by Scene at the start of every test.
    /// </summary>
    private BuildScript build;
    private SpawnBuildingController spawn;
    private Camera aim;

    /// <summary>Ground, the build controllers, an aiming camera and the piece prefabs at their item names.</summary>
    private void Scene()
    {
        TestEnv.Fresh();
        var island = new GameObject("SceneIsland").AddComponent<SceneIsland>();
        // The island's spawnBuildingController field and the tests' spawn field point at the same
        // component.
        spawn = island.spawnBuildingController = island.gameObject.AddComponent<SpawnBuildingController>();
        build = island.gameObject.AddComponent<BuildScript>();
        aim = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var ground = new GameObject("Terrain");
        ground.transform.position = new Vector3(0, -0.5f, 0);
        // A 100 x 1 x 100 box centred at y -0.5, so its top face, where pieces land, is at y 0.
        ground.AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
        // Floor box is 4 x 0.5 x 4 centred on its origin (top at y 0.25); the walls are 3 high and
        // the door 2.5 high, each box centred at half its height so it stands on the origin.
        Piece<BuildBlockType0>("WoodFloor", 0, new Vector3(4, 0.5f, 4), 0);
        Piece<BuildBlockType1>("WoodWall", 1, new Vector3(0.2f, 3, 4), 1.5f);
        Piece<BuildBlockType1>("WoodWallDoor", 1, new Vector3(0.2f, 3, 4), 1.5f);
        // The door's disableObject list is set to an empty array.
        Piece<BuildBlockType2>("WoodDoor", 2, new Vector3(0.2f, 2.5f, 1.2f), 1.25f).disableObject = new GameObject[0];
        foreach (var name in new[] { "WoodFloor", "WoodWall", "WoodWallDoor", "WoodDoor" })
            MyPlayer.instance.items.AddItem(0, ParseObjects.instance.items.GetIdByName(name), 3);
    }

    private static T Piece<T>(string name, byte type, Vector3 size, float centerY) where T : BuildBlock
    {
        var go = Engine.MakePrefab(new GameObject(name));
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.center = new Vector3(0, centerY, 0);
        var block = go.AddComponent<T>();
        block.buildType = type;
        // Registered under the path SpawnBuildingController loads pieces from, keyed by the item
        // name.
        Resources.Register(SpawnBuildingController.PREFAB_PATH + name, go);
        return block;
    }

    /// <summary>Starts placing the item, looks from eye at the point and lets a frame run; returns the ghost.</summary>
    private BuildBlock Place(string item, Vector3 eye, Vector3 at)
    {
        aim.transform.position = eye;
        aim.transform.LookAt(at);
        build.SetBuildType(item);
        // One frame lets BuildScript move the ghost to where the camera's ray hits.
        Engine.Step();
        return Ghost();
    }

    /// <summary>
    /// Returns whatever BuildScript currently holds as its ghost piece.
    /// </summary>
    private BuildBlock Ghost() => (BuildBlock)typeof(BuildScript).GetField("block", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(build);

    private int Count(string item) => MyPlayer.instance.items.GetItemCountByTemplateId(item);

    [Fact]
    public void FloorSnapsToTheGridValidOnGroundAndInvalidOverAnotherPiece()
    {
        Scene();
        // Cells are as wide on the negative side: -5.5 lies in the cell at -8.
        var floor = Place("WoodFloor", new Vector3(6.5f, 5, -9), new Vector3(6.5f, 0, -5.5f));
        Assert.Equal(new Vector3(4, 0, -8), floor.transform.position);
        Assert.True(floor.canBuild);
        // Confirms the first floor, so the second ghost aimed at the same cell overlaps a built
        // piece.
        build.BuildObject();
        var again = Place("WoodFloor", new Vector3(6.5f, 5, -9), new Vector3(6.5f, 0, -5.5f));
        Assert.Equal(new Vector3(4, 0, -8), again.transform.position);
        Assert.False(again.canBuild);
    }

    [Fact]
    public void ATurnedPieceLooksForObstaclesAtItsBoxsTurnedCenter()
    {
        Scene();
        var bench = new GameObject("Bench");
        bench.AddComponent<BoxCollider>().center = new Vector3(0, 0.5f, 2);
        var block = bench.AddComponent<BuildBlockType6>();
        block.buildType = 6;
        // Turning 180 degrees about y maps the box's local centre (0, 0.5, 2) to world (0, 0.5,
        // -2), exactly where BigStone's box sits, so the check must find it.
        bench.transform.rotation = Quaternion.Euler(0, 180, 0);
        new GameObject("BigStone").AddComponent<BoxCollider>().transform.position = new Vector3(0, 0.5f, -2);
        Assert.True(block.CheckCollision());
    }

    [Fact]
    public void ConfirmKeepsAValidPieceAndDestroysAnInvalidOne()
    {
        Scene();
        var wall = Place("WoodWall", new Vector3(0, 5, -5), Vector3.zero);
        // A wall aimed at bare ground, with no floor under it, is not buildable.
        Assert.False(wall.canBuild);
        build.BuildObject();
        Engine.Step();
        // Compared with == rather than Assert.Null because a destroyed UnityEngine.Object equals
        // null only through its overloaded operator.
        Assert.True(wall == null);
        Assert.Empty(spawn.buildings);
        // The refused wall takes no item: the count stays at the 3 given by Scene.
        Assert.Equal(3, Count("WoodWall"));

        var floor = Place("WoodFloor", new Vector3(0, 5, -5), Vector3.zero);
        build.BuildObject();
        Assert.Same(floor, spawn.GetBuildBlock(floor.uniqueId));
        // The record's buildingId is the item id of WoodFloor, and the count drops from 3 to 2.
        Assert.Equal(2000100, spawn.buildings[floor.uniqueId].buildingId);
        Assert.Equal(2, Count("WoodFloor"));
    }

    [Fact]
    public void WallTakesTheClickedFloorsEdgeAndADoorNeedsADoorWall()
    {
        Scene();
        Place("WoodFloor", new Vector3(0, 5, -5), Vector3.zero);
        build.BuildObject();
        // The click lands on the floor's +x side at its top (y 0.25), so the wall goes to the edge
        // at x 2, turned 180 degrees to face the floor.
        var wall = Place("WoodWall", new Vector3(1.5f, 5, -5), new Vector3(1.5f, 0.25f, 0.5f));
        Assert.Equal(new Vector3(2, 0.25f, 0), wall.transform.position);
        Assert.Equal(180, Mathf.RoundToInt(wall.transform.eulerAngles.y));
        Assert.True(wall.canBuild);
        build.BuildObject();

        // The ray from x -3 toward x 2 at height 1.5 hits the plain wall first, which is no door
        // opening, so the door is refused.
        var door = Place("WoodDoor", new Vector3(-3, 1.5f, 0), new Vector3(2, 1.5f, 0));
        Assert.Equal("WoodWall", door.clickObject.name);
        Assert.False(door.canBuild);

        // A door wall on the floor's -z edge, at z -2, gives the door a valid place.
        Place("WoodWallDoor", new Vector3(0, 5, -5.5f), new Vector3(0, 0.25f, -1.5f));
        build.BuildObject();
        door = Place("WoodDoor", new Vector3(0, 1.5f, -6), new Vector3(0, 1.5f, -2));
        Assert.Equal("WoodWallDoor", door.clickObject.name);
        // The door snaps to the door wall's position rather than to the clicked point.
        Assert.Equal(new Vector3(0, 0.25f, -2), door.transform.position);
        Assert.True(door.canBuild);
    }

    [Fact]
    public void SavedBuildingsComeBackWhereTheyWereAndASecondPickRemovesOne()
    {
        Scene();
        Place("WoodFloor", new Vector3(0, 5, -5), Vector3.zero);
        build.BuildObject();
        Place("WoodWall", new Vector3(1.5f, 5, -5), new Vector3(1.5f, 0.25f, 0.5f));
        build.BuildObject();
        build.SetBuildTypeMove();
        // Copied into a new dictionary, so what Load receives is independent of spawn.buildings
        // while Load rebuilds it.
        var saved = new Dictionary<int, BuildingTemplate>(spawn.buildings);

        spawn.Load(saved);
        Engine.Step();
        // Ids follow build order: the floor got 1 and the wall 2.
        var wall = spawn.GetBuildBlock(2);
        Assert.Equal("WoodWall", wall.name);
        Assert.Equal(new Vector3(2, 0.25f, 0), wall.transform.position);
        Assert.Equal(180, Mathf.RoundToInt(wall.transform.eulerAngles.y));
        Assert.Same(spawn.GetBuildBlock(1), wall.clickObject);
        // Both loaded pieces lie within radius 5 of the origin.
        Assert.Equal(2, spawn.GetBuildBlock(Vector3.zero, 5).Count);

        aim.transform.position = new Vector3(-3, 1.5f, 0);
        aim.transform.LookAt(new Vector3(2, 1.5f, 0));
        build.SelectObject();
        // The first pick only selects the wall; it is still registered.
        Assert.NotNull(spawn.GetBuildBlock(2));
        build.SelectObject();
        Engine.Step();
        // The second pick on the same wall removes it, and after a frame both the object and its
        // saved record are gone.
        Assert.Null(spawn.GetBuildBlock(2));
        Assert.False(spawn.buildings.ContainsKey(2));
    }

    [Fact]
    public void BuildPanelListsStackedBuildableItemsAndASlotClickStartsPlacing()
    {
        Scene();
        // Two more of item 2000100 (WoodFloor), so the floor stack becomes 3 + 2 = 5.
        MyPlayer.instance.items.AddItem(0, 2000100, 2);
        var go = new GameObject("PanelBuilding");
        // The panel object starts inactive so its fields can be set before it runs.
        go.SetActive(false);
        var panel = go.AddComponent<PanelBuilding>();
        panel.buildScript = build;
        panel.toggleGroup = new[] { new GameObject("BuildingsWood").AddComponent<Toggle>() };
        panel.panelContentRectTransform = new GameObject("Content").AddComponent<RectTransform>();
        var slot = Engine.MakePrefab(new GameObject("Slot")).AddComponent<PanelBuildingSlotTemplate>();
        slot.panelBuilding = panel;
        slot.txtCount = slot.gameObject.AddComponent<Text>();
        panel.panelTemplateRectTransform = (RectTransform)slot.transform;

        panel.SetSelectType();
        var row = panel.panelContentRectTransform.GetComponentsInChildren<PanelBuildingSlotTemplate>();
        // One slot per buildable item in Scene's order: floor 5, wall, door wall and door 3 each.
        Assert.Equal(new[] { "5", "3", "3", "3" }, System.Array.ConvertAll(row, s => s.txtCount.text));
        row[0].BtnClick();
        Assert.Equal("WoodFloor", Ghost().name);
    }
}
